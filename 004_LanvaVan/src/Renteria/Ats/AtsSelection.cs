/*
 * Holds which ATS module, module index and local device to address, and turns that choice into a
 * live IRWAts accessor through the FunctionCallLayer it carries. The constructors store the
 * selection and pick the DIO bus for PowerPStat modules, and ISA otherwise. CreateAts builds a
 * fresh ISA or DIO accessor and pushes the selection into it. ApplyAts reuses an existing accessor
 * while its bus kind and Fcl still match, and rebuilds it otherwise. The _fclChanged flag links
 * the two: the Fcl setter raises it and a successful build clears it.
 */
using System;
using LanvaVan.Renteria.Apk;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Interface ATS and Local Device selection.
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class AtsSelectionData : System.ICloneable
	{
		#region Global constants

		/// <summary>
		/// Minus one marks a field as not yet set; every constructor path overwrites all three
		/// before use.
		/// </summary>
		short _moduleIndex = -1;
		int _moduleType = -1;
		short _localDeviceSelect = -1;
		/// <summary>
		/// The bus stays ISA unless the constructor finds a DIO module type.
		/// </summary>
		ATSBusSelect _busSelect = ATSBusSelect.ATS_ISA;

        #endregion

		#region Construction

	    public AtsSelectionData(
	        ATSModuleType moduleType,
	        int moduleIndex,
	        ATSLocalDeviceSelect localDeviceSelect,
	        FunctionCallLayer fcl
	        )
            : this((int)moduleType, moduleIndex, (int)localDeviceSelect, fcl)
	    {
	    }

	    public AtsSelectionData()
            : this(ATSModuleType.MainInstrument, 0, ATSLocalDeviceSelect.EEProm_InstrumentAdc750r5, null)
	    {
	    }

	    /// <summary>
	    /// Module type and device are taken as raw integers, so values outside the enums still
	    /// pass. The bus is derived only after the module type is stored, because IsDioModule reads
	    /// it.
	    /// </summary>
	    internal AtsSelectionData(
	        int moduleType,
	        int moduleIndex,
	        int localDeviceSelect,
	        FunctionCallLayer fcl
	        )
	    {
	        ModuleTypeAsInteger = moduleType;
	        ModuleIndex = (short) moduleIndex;
	        LocalDeviceSelectAsShort = (short) localDeviceSelect;

	        if (IsDioModule())
	        {
	            BusSelect = ATSBusSelect.ATS_DIO;
	        }

	        // Assigning through the property sets _fclChanged whenever fcl is not null, so a
	        // freshly built selection makes the first ApplyAts rebuild the accessor.
	        Fcl = fcl;
	    }
        #endregion


        #region Use

        public short ModuleIndex
        {
            get
            {
                return _moduleIndex;
            }
            set
            {
                // Example: 15 is accepted, while 16 or -1 throws and leaves the previous index in
                // place.
                if (value < 0 || value > 15)
                {
                    throw new ArgumentOutOfRangeException("ModuleIndex must be between 0-15");
                }

                _moduleIndex = value;
            }
        }

        public ATSModuleType ModuleType
        {
            get
            {
                return (ATSModuleType)_moduleType;
            }
            set
            {
                _moduleType = (int)value;
            }
		}

        public int ModuleTypeAsInteger
        {
            get
            {
                return _moduleType;
            }
            set
            {
                _moduleType = value;
            }
        }

        public ATSLocalDeviceSelect LocalDeviceSelect
		{
			get
			{
				return (ATSLocalDeviceSelect)_localDeviceSelect;
			}
			set
			{
				_localDeviceSelect = (short) value;
			}
		}

		public short LocalDeviceSelectAsShort
		{
			get
			{
				return _localDeviceSelect;
			}
			set
			{
				_localDeviceSelect = value;
			}
		}

        public ATSBusSelect BusSelect { get { return _busSelect; } set { _busSelect = value; } }

	    /// <summary>
	    /// Excluded from binary serialization, and from XML by XmlIgnore below, so a deserialized
	    /// selection has no Fcl until one is assigned.
	    /// </summary>
	    [field: NonSerialized]
	    FunctionCallLayer _fcl;
	    bool _fclChanged;

        [XmlIgnore]
        public FunctionCallLayer Fcl
        {
            get
            {
                return _fcl;
            }
            set
            {
                // Only a different reference counts as a change; reassigning the same layer keeps
                // the current accessor valid for ApplyAts.
                if (_fcl != value)
                {
                    _fcl = value;
                    _fclChanged = true;
                }
            }
        }

        public IRWAts CreateAts()
        {
            HDio hdio = null;
            IRWAts ats = null;

            try
            {
                if (BusSelect == ATSBusSelect.ATS_ISA)
                {
                    ats = new EAtsIsa(Fcl);
                }
                else if (BusSelect == ATSBusSelect.ATS_DIO)
                {
                    // The DIO accessor needs the HDio object registered under the Dio role with
                    // suffix _0 on the instance that owns this Fcl.
                    var renteria = TheRenteria.FindInstance(Fcl);

                    if (renteria != null)
                    {
                        hdio = renteria.FindObjectWithRoleUri(ModuleRole.Dio + "_0") as HDio;
                    }

                    // The reference taken here is held only while EAtsDio is constructed and is
                    // dropped right after.
                    hdio.CreateOrAddRefEmbObject(Fcl);

                    ats = new EAtsDio(hdio, Fcl);

                    hdio.ReleaseConnection();
                }

                ats.ModuleIndex = ModuleIndex;
                ats.ModuleType = ModuleType;
                ats.LocalDeviceIndex = LocalDeviceSelectAsShort;

                _fclChanged = false;
            }
            catch (Exception e)
            {
                // On failure the partly set up accessor is deselected, device before module, and
                // the exception is rethrown to the caller.
                if (ats != null)
                {
                    ats.DeSelectLocalDevice();
                    ats.DeSelectModule();
                    ats = null;
                }

                if (hdio != null)
                {
                    hdio.ReleaseConnection();
                }

                throw e;
            }

            return ats;
        }

        public void ApplyAts(ref IRWAts ats)
        {
            // Rebuild when the existing accessor is of the wrong bus kind or the layer changed.
            // The new one is created before the old is released, so a throwing CreateAts leaves
            // the caller's ats untouched.
            if ((BusSelect != ATSBusSelect.ATS_ISA && ats is EAtsIsa) ||
                (BusSelect != ATSBusSelect.ATS_DIO && ats is EAtsDio) ||
                _fclChanged)
            {
                var newAts = CreateAts();
                ats.Release();
                ats = newAts;
                _fclChanged = false;
            }
            else
            {
                // Same bus and same layer: only the addressing is updated on the existing
                // accessor.
                ats.ModuleIndex = ModuleIndex;
                ats.ModuleType = ModuleType;
                ats.LocalDeviceIndex = LocalDeviceSelectAsShort;
            }
        }

        public AtsSelectionData Clone()
        {
            // MemberwiseClone copies the layer reference and the change flag. Clearing _fcl first
            // makes the setter see a change when Fcl is set, so the clone's flag is raised and it
            // adds its own reference to the layer.
            var cloned_obj = (AtsSelectionData)MemberwiseClone();
            cloned_obj._fcl = null;
            cloned_obj.Fcl = Fcl;
            if (cloned_obj.Fcl != null)
                cloned_obj.Fcl.AddRef();

            return cloned_obj;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        internal bool IsDioModule()
        {
            return (ModuleType == ATSModuleType.PowerPStat);
        }
        #endregion


        #region Implementation

        /// <summary>
        /// Keeps the module type, index and layer but swaps the local device; the bus is recomputed
        /// from the module type rather than copied.
        /// </summary>
        public AtsSelectionData CreateAtsSelectionData(int localDeviceSelect)
		{
			return new AtsSelectionData(ModuleTypeAsInteger, ModuleIndex, localDeviceSelect, _fcl);
		}
		#endregion
	}
}
