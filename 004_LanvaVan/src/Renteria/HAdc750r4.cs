/*
 * Describes the r4 revision of the high-speed ADC module, choosing between its 1 Mb and 4 Mb
 * internal-memory variants. The constructor reads the module's key-value properties, stores the
 * matching HighSpeedAdcType, and CreateEmbeddedObject later stamps that type onto each Adc750 it
 * builds.
 */
using System;
using System.ComponentModel;
using LanvaVan.Utils;
using RenteriaHw = LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    internal class HAdc750r4 : HAdc750
    {
        public enum MemorySizeType
        {
            Internal_1Mb = 0,
            Internal_4Mb = 1
        }

        public HAdc750r4(int index)
            : base(index)
        {
            // Any result other than Internal_1Mb selects the 4 Mb type, including a numeric value
            // the enum does not name.
            if(GetMemorySize() == MemorySizeType.Internal_1Mb)
                HighSpeedAdcType = Adc750.HighSpeedAdcType.Adc750r4_1Mb;
            else
                HighSpeedAdcType = Adc750.HighSpeedAdcType.Adc750r4_4Mb;
        }

        public HAdc750r4()
            : this(0)
        {
        }

        public override bool IsAvailable()
        {
            return true;
        }

        public MemorySizeType GetMemorySize()
        {
            RenteriaHw.RenteriaModuleProperties prop = GetRenteriaModuleProperties();
            // This default is kept when there are no properties, the table is empty, or no
            // "MemorySize" key exists.
            MemorySizeType memorySize = MemorySizeType.Internal_1Mb;
            if((null != prop) && (0 < prop.KeyValueTable.Length))
                foreach(KeyValuePairXml<string> kvp in prop.KeyValueTable)
                    if(kvp.Key == "MemorySize")
                    {
                        string memorySizeText = kvp.Value;
                        // Enum.Parse is case-sensitive here and throws ArgumentException for
                        // unknown names. Numeric text such as "1" also parses, giving
                        // Internal_4Mb. If the key appears more than once, the last entry wins.
                        memorySize = (MemorySizeType)System.Enum.Parse(typeof(MemorySizeType), memorySizeText);
                    }
            return memorySize;
        }

        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            return new Adc750(fcl) { Type = HighSpeedAdcType };
        }

        public override string ToString()
        {
            return "HAdc750r4";
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.ADC750r4; }
        }
    }
}
