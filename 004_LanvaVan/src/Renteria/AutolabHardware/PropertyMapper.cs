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
#endif

namespace LanvaVan.Renteria.AutolabHardware
{
    internal abstract class PropertyMapper
    {
        private AutolabModuleProperties     _moduleProperties = null;
        private bool                        _isDirty = false;

        internal PropertyMapper(AutolabModuleProperties moduleProperties)
        {
            AutolabModuleProperties = moduleProperties;
        }

        [Browsable(false)]
        public AutolabModuleProperties AutolabModuleProperties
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
            if (! AutolabModuleProperties.ContainsKeyValuePairXml(key))
            {
                KeyValuePairXml<T> kvp = new KeyValuePairXml<T>(key, value);

                List<KeyValuePairXml> keyValueList = new List<KeyValuePairXml>();
                keyValueList.AddRange(AutolabModuleProperties.KeyValueTable);
                keyValueList.Add(kvp);

                AutolabModuleProperties.KeyValueTable = keyValueList.ToArray();
            }

            return AutolabModuleProperties.GetKeyValuePairXml<T>(key);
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

        internal static Dictionary<AutolabModule, Type> GetPropertyMappers ()
        {
            return new Dictionary<AutolabModule, Type>()
            {
                {AutolabModule.IME663, typeof(IME663PropertyMapper) },
                {AutolabModule.IME303, typeof(IME663PropertyMapper) },
                {AutolabModule.Mux, typeof(MuxPropertyMapper) },
                {AutolabModule.ADC750r4, typeof(Adc750r4PropertyMapper) },
                {AutolabModule.BOOSTER10A, typeof(BoosterPropertyMapper) },
                {AutolabModule.BOOSTER20A, typeof(BoosterPropertyMapper) },
                {AutolabModule.External, typeof(ExternalPropertyMapper) },
                {AutolabModule.External_ADC3_DAC3, typeof(ExternalPropertyMapper) },
                {AutolabModule.PowerPStat, typeof(BoosterPropertyMapper) },
                {AutolabModule.I20, typeof(I20PropertyMapper) },

                {AutolabModule.µAutolab_II, typeof(FullRangeSignalModulePropertyMapper) },
                {AutolabModule.µAutolab_III, typeof(FullRangeSignalModulePropertyMapper) },
                {AutolabModule.PGSTAT10, typeof(FullRangeSignalModulePropertyMapper) },

                {AutolabModule.PGSTAT100, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT100N, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT100_9, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT101, typeof(SignalModulePropertyMapper) },
                {AutolabModule.M101, typeof(M101SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT12, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT128N, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT20, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT204, typeof(M101SignalModulePropertyMapper) },
                {AutolabModule.M204, typeof(M101SignalModulePropertyMapper) },
                {AutolabModule.AUTOLAB_IMP, typeof(M101SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT30, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT30_9, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT302, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT302N, typeof(SignalModulePropertyMapper) },
                {AutolabModule.PGSTAT302F, typeof(SignalModulePropertyMapper) },

                
                {AutolabModule.CBA, typeof(SignalModulePropertyMapper) }
            };
        }
    }
}
