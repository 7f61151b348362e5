
namespace LanvaVan.Renteria
{
    public class HM101 : HSystat
    {
        public HM101(int index) : base(RenteriaModule.M101, index)
        {
        }
    }

    public class HM204 : HSystat
    {
        public HM204(int index) : base(RenteriaModule.M204, index)
        {
        }
    }

    public class HPGSTAT101 : HSystat
    {
        public HPGSTAT101(int index) : base(RenteriaModule.PGSTAT101, index)
        {
        }
    }

    public class HPGSTAT204 : HSystat
    {
        public HPGSTAT204(int index) : base(RenteriaModule.PGSTAT204, index)
        {
        }
    }

    /// <summary>
    /// Built as RENTERIA_IMP, but the identifier comes from the base class, which may report
    /// PGSTAT204.
    /// </summary>
    public class HPGSTATIMP : HSystat
    {
        public HPGSTATIMP(int index)
            : base(RenteriaModule.RENTERIA_IMP, index)
        {
        }

        public override RenteriaModule GetHardwareId()
        {
            var hardwareId = base.GetHardwareId();
            // A PGSTAT204 identifier is reported as RENTERIA_IMP so this module keeps its own
            // identity.
            if (hardwareId == RenteriaModule.PGSTAT204)
                hardwareId = RenteriaModule.RENTERIA_IMP;
            return hardwareId;
        }
    }


}
