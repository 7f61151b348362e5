/*
 * Maps three settings onto keyed entries of the wrapped module properties for editing in a
 * property grid: the DIO connector group and port, kept as enum name strings, and the time between
 * drops in milliseconds as an int. Each getter creates its entry with a default on first read, and
 * each setter overwrites the entry and marks the mapper dirty.
 */
using System;
using LanvaVan.Renteria.AutolabHardware;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class IME663PropertyMapper : PropertyMapper
    {
        private const string id0 = "DioGroup";
        private const string id1 = "DioPort";
        private const string id2 = "TimeBetweenNewDrops";

        public IME663PropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        [DisplayName("DIO connector")]
        public DioGroup Group
        {
            get
            {
                // A missing key is added as P1 before the value is parsed back to DioGroup.
                string groupString = this.GetOrCreateKvp<string>(id0, DioGroup.P1.ToString()).Value;
                return (DioGroup)Enum.Parse(typeof(DioGroup), groupString);
                
            }
            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<string>(id0).Value = value.ToString();
                this.SetDirty();
            }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false) and settable only inside this class; reads
        /// default to Port_A.
        /// </summary>
        [DisplayName("Port on the Dio")]
        [Browsable(false)]
        public DioPorts Port
        {
            get
            {
                string portString = this.GetOrCreateKvp<string>(id1, DioPorts.Port_A.ToString()).Value;
                return (DioPorts)Enum.Parse(typeof(DioPorts), portString);
            }
            private set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<string>(id1).Value = value.ToString();
                this.SetDirty();
            }
        }

        [DisplayName("Time between new drops (ms)")]
        public int TimeBetweenNewDrops
        {
            get
            {
                // An unset interval is created and read back as 500 ms.
                return this.GetOrCreateKvp<int>(id2, 500).Value;
            }

            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<int>(id2).Value = value;
                this.SetDirty();
            }
        }
    }
}
