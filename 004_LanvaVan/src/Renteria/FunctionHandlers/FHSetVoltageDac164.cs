/*
 * Sets a voltage on a DAC164 channel. The handler carries three host parameters: the DAC164
 * selector, the channel and the voltage. Channel and Voltage read and write them by fixed index,
 * and FHSetValueDac164 appends its own parameters after these. GetSimulator supplies a SimFHSetDac
 * for simulated runs.
 */
namespace LanvaVan.Renteria.FunctionHandlers
{
    #region Using directives

    using System;
    using LanvaVan.Renteria.Simulation;
    using LanvaVan.Utils.ComponentModel;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Simulation;

    #endregion

    [Serializable]
    public class FHSetVoltageDac164 : FunctionHandler
    {
        #region Constructors (1) 

        public FHSetVoltageDac164()
            : base("FHSetVoltageDac164", 131329)
        {
            // The order of these adds fixes the indices: Dac164 is 0 (default -1), Channel is 1
            // (default 3) and Voltage is 2 (default 0.0), matching the Index_ constants below.
            // Reordering them would break Channel, Voltage and the subclass's Index_Value.
            CommandParameters13.Add(
                new CommandHParameter("Dac164", "null", new HLongParameter(-1)));
            CommandParameters13.Add(
                new CommandHParameter("Channel", "Channel", new HLongParameter(3)));
            CommandParameters13.Add(
                new CommandHParameter("Voltage", "Voltage", new HDoubleParameter(0.0)));

            CommandParameters13.SetParent(this);
        }

        #endregion Constructors 

        #region Properties (4) 

        public int Channel
        {
            get { return CommandParameters13[Index_Channel].ValueAsInt; }
            set { CommandParameters13[Index_Channel].Value = value; }
        }

        public const int Index_Channel = 1;

        public const int Index_Dac164 = 0;

        public const int Index_Voltage = 2;

        public double Voltage
        {
            get { return CommandParameters13[Index_Voltage].ValueAsDouble; }
            set { CommandParameters13[Index_Voltage].Value = value; }
        }

        #endregion Properties 

        #region Methods (1) 
        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHSetDac(this);
        }

        #endregion Methods 
    }
}
