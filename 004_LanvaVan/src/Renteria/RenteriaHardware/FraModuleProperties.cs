/*
 * Module properties for the FRA2 module. They add offset DAC limits, defaulting to -5 and 5, and
 * an optional calibration object to the base module properties. AutoConfigHardware overwrites the
 * limits according to the module's revision, and Merge combines them from another instance.
 */
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class FraModuleProperties : RenteriaModuleProperties
    {
        /// <summary>
        /// Null until a calibration is assigned or merged in.
        /// </summary>
        private Fra2CalibrationStoreObject _fraCalibration = null;

        private DoubleSpecValue _offsetDacMinValue = new DoubleSpecValue(-5);

        private DoubleSpecValue _offsetDacMaxValue = new DoubleSpecValue(5);

        public FraModuleProperties()
            : base()
        {
            // Fixes the module type and role, so every instance describes an FRA2 module.
            RenteriaModule = RenteriaModule.FRA2;
            ItemRoleAsModuleRole = ModuleRole.Fra;
        }

        /// <summary>
        /// Read-only in the property grid; the value changes only through defaults, merging or
        /// automatic configuration.
        /// </summary>
        [DisplayName("Offset DAC Minimum value")]
        [ReadOnly(true)]
        public DoubleSpecValue OffsetDacMinValue
        {
            get { return _offsetDacMinValue; }
            set { _offsetDacMinValue = value; }
        }

        [DisplayName("Offset DAC Maximum value")]
        [ReadOnly(true)]
        public DoubleSpecValue OffsetDacMaxValue
        {
            get { return _offsetDacMaxValue; }
            set { _offsetDacMaxValue = value; }
        }

        [DisplayName("Calibration")]
        public Fra2CalibrationStoreObject FraCalibration
        {
            get
            {
                return _fraCalibration;
            }
            set
            {
                _fraCalibration = value;
            }
        }

        /// <summary>
        /// The base properties merge first. FRA-specific values merge only when the source is also
        /// FraModuleProperties, and a source with no calibration keeps the current one.
        /// </summary>
        public override void Merge(RenteriaModuleProperties source)
        {
            base.Merge(source);
            FraModuleProperties newsource = source as FraModuleProperties;
            if(newsource != null)
            {
                OffsetDacMinValue.Merge(newsource.OffsetDacMinValue);
                OffsetDacMaxValue.Merge(newsource.OffsetDacMaxValue);
                if(newsource.FraCalibration != null)
                {
                    FraCalibration = newsource.FraCalibration;
                }
            }
        }
    }
}
