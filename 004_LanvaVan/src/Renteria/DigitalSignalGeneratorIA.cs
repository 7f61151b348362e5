/*
 * Exposes the IA's digital signal generator settings. Termination, bias level and bias offset read
 * and write device values directly on each access. Initialize loads the VGA offset polynomial and
 * the output amplifier offset from EEPROM, and it must be called before those two hold device
 * data. OutputAmpOffset is only a stored field afterwards, and nothing here writes it back.
 */
using System.ComponentModel;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DigitalSignalGeneratorIA
    {
        IA _ia;
        internal DigitalSignalGeneratorIA(IA ia)
        {
            this.IA = ia;
            // The polynomial gets the same IA, so its EEPROM reads go to the same module as the
            // properties here.
            VGAOffsetPolynomial = new DSGVGAOffsetCorrectionPolynomial(ia);
        }



        IA IA
        {
            get { return _ia; }
            set { _ia = value; }
        }

        internal void Initialize()
        {
            VGAOffsetPolynomial.ReadFromEEprom();
            // Address 30 lies outside the polynomial's block at 54 to 73, so the two reads do not
            // overlap.
            OutputAmpOffset = IA.EEPROMReadFloat(30);
        }

        [Description("Set of Get the 50 Ohm termination On/Off")]
        public bool OutputTermination50Ohm
        {
            // Getters read through the EmbObjectBase view of the IA and take the typed field of
            // the result, while setters call IA.SetValue directly.
            get { return ((EmbObjectBase)IA).GetValue((int)IA.ValueId.DSG_GetSet_50OhmTermination).boolVal; }
            set { IA.SetValue((int)IA.ValueId.DSG_GetSet_50OhmTermination, value); }
        }

        [Description("Get or set the DSG bias level in V ")]
        public float BiasLevel
        {
            get { return ((EmbObjectBase)IA).GetValue((int)IA.ValueId.DsgBiasLevel).fltVal; }
            set { IA.SetValue((int)IA.ValueId.DsgBiasLevel, new EmbValue(value)); }
        }


        [Description("Get or set the DSG bias Offset in Volt ")]
        public float BiasOffset
        {
            get { return ((EmbObjectBase)IA).GetValue((int)IA.ValueId.IA_GetSet_DSGBiasOffset).fltVal; }
            set { IA.SetValue((int)IA.ValueId.IA_GetSet_DSGBiasOffset, new EmbValue(value)); }
        }

        public DSGVGAOffsetCorrectionPolynomial VGAOffsetPolynomial { get; set; }

        public float OutputAmpOffset { get; set; }
    }
}
