using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Renteria.Ats;
#if Linux
using System.Windows.Forms.PropertyGridInternal;
#else
using System.Drawing.Design;
using LanvaVan.Renteria.RenteriaHardware;
#endif

namespace LanvaVan.Renteria.AutolabHardware
{
    internal abstract class PropertyMapper
    {
        private RenteriaModuleProperties     _moduleProperties = null;
        private bool                        _isDirty = false;

        internal PropertyMapper(RenteriaModuleProperties moduleProperties)
        {
            RenteriaModuleProperties = moduleProperties;
        }

        [Browsable(false)]
        public RenteriaModuleProperties RenteriaModuleProperties
        {
            get { return _moduleProperties; }
            private set { _moduleProperties = value; }
        }

        [Browsable(false)]
        public bool IsDirty
        {
            get { return _isDirty; }
            private set { _isDirty = value; }
        }

        protected void SetDirty()
        {
            IsDirty = true;
        }

        protected KeyValuePairXml<T> GetOrCreateKvp<T>(string key, T value)
        {
            if (! RenteriaModuleProperties.ContainsKeyValuePairXml(key))
            {
                KeyValuePairXml<T> kvp = new KeyValuePairXml<T>(key, value);

                List<KeyValuePairXml> keyValueList = new List<KeyValuePairXml>();
                keyValueList.AddRange(RenteriaModuleProperties.KeyValueTable);
                keyValueList.Add(kvp);

                RenteriaModuleProperties.KeyValueTable = keyValueList.ToArray();
            }

            return RenteriaModuleProperties.GetKeyValuePairXml<T>(key);
        }


        public virtual Control GetEditor()
        {
            
            PropertyGrid propertyGrid = new PropertyGrid()
            {
                PropertySort = PropertySort.Categorized,
                SelectedObject = this,
            };

            return propertyGrid;
        }

        internal static Dictionary<RenteriaModule, Type> GetPropertyMappers ()
        {
            return new Dictionary<RenteriaModule, Type>()
            {
                {RenteriaModule.IME663, typeof(IME663PropertyMapper) },
                {RenteriaModule.IME303, typeof(IME663PropertyMapper) },
                {RenteriaModule.Mux, typeof(MuxPropertyMapper) },
                {RenteriaModule.ADC750r4, typeof(Adc750r4PropertyMapper) },
                {RenteriaModule.BOOSTER10A, typeof(BoosterPropertyMapper) },
                {RenteriaModule.BOOSTER20A, typeof(BoosterPropertyMapper) },
                {RenteriaModule.External, typeof(ExternalPropertyMapper) },
                {RenteriaModule.External_ADC3_DAC3, typeof(ExternalPropertyMapper) },
                {RenteriaModule.PowerPStat, typeof(BoosterPropertyMapper) },
                {RenteriaModule.I20, typeof(I20PropertyMapper) },

                {RenteriaModule.µRenteria_II, typeof(FullRangeSignalModulePropertyMapper) },
                {RenteriaModule.µRenteria_III, typeof(FullRangeSignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT10, typeof(FullRangeSignalModulePropertyMapper) },

                {RenteriaModule.PGSTAT100, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT100N, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT100_9, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT101, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.M101, typeof(M101SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT12, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT128N, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT20, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT204, typeof(M101SignalModulePropertyMapper) },
                {RenteriaModule.M204, typeof(M101SignalModulePropertyMapper) },
                {RenteriaModule.RENTERIA_IMP, typeof(M101SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT30, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT30_9, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT302, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT302N, typeof(SignalModulePropertyMapper) },
                {RenteriaModule.PGSTAT302F, typeof(SignalModulePropertyMapper) },

                
                {RenteriaModule.CBA, typeof(SignalModulePropertyMapper) }
            };
        }
    }
}
