/*
 * Lets a sequence set a DAC164 channel in user units. The Value parameter is multiplied by
 * Multiplier, shifted by Offset and clamped to ClipMinimum and ClipMaximum to give the Voltage
 * inherited from FHSetVoltageDac164. Changing Value, Multiplier or Offset recomputes Voltage at
 * once, and SyncHostToEmbedded recomputes it again before sending, so Voltage follows the latest
 * settings.
 */
namespace LanvaVan.Renteria.FunctionHandlers
{
    #region Using directives
    
    using System;
    using System.Runtime.Serialization;
    using LanvaVan.Renteria.Simulation;
    using LanvaVan.Utils.ComponentModel;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Simulation;
    
    #endregion

    [MainParameter("Value", "Value", false)]
    [Serializable]
    public class FHSetValueDac164 : FHSetVoltageDac164
    {
        #region Constants (1) 
        
        /// <summary>
        /// The base constructor adds three parameters at indices 0 to 2, so Value, added first
        /// here, sits at index 3; Unit follows at index 4 but is looked up by name.
        /// </summary>
        private const int Index_Value = 3;

        #endregion Constants 

        #region Fields (4) 

        /// <summary>
        /// The infinite defaults leave the scaled value unclamped until limits are set.
        /// </summary>
        private double _clipMaximum = double.PositiveInfinity;
        private double _clipMinimum = double.NegativeInfinity;
        private double _multiplier = 1;
        private double _offset;

        #endregion Fields 

        #region Constructors (2) 

        public FHSetValueDac164()
        {
            Name = LocalizedText = "FHSetValueDac164";
            ViewDataID = Name;

            CommandParameters13.Add(
                new CommandParameter("Value", "Value", new ParameterObject<double>(0.0), IParameterDirection.InOut));
            CommandParameters13.Add(
                new CommandParameter("Unit", "Unit",
                    new ParameterObject<string>(String.Empty)));
            // Called after both adds so the new parameters also get this handler as their parent.
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Chains to the default constructor first so the parameters exist before the limits are
        /// stored; Voltage is not recomputed here but on the next change of Value, Multiplier or
        /// Offset, or on sync.
        /// </summary>
        public FHSetValueDac164(double clipMinimum, double clipMaximum)
            : this()
        {
            _clipMinimum = clipMinimum;
            _clipMaximum = clipMaximum;
        }

        #endregion Constructors 

        #region Properties (6) 

        public double ClipMaximum
        {
            get { return _clipMaximum; }
            set { _clipMaximum = value; }
        }

        public double ClipMinimum
        {
            get { return _clipMinimum; }
            set { _clipMinimum = value; }
        }

        public double Multiplier
        {
            get { return _multiplier; }
            set
            {
                _multiplier = value;
               
                Voltage = ValueToDacVoltage(Value);
            }
        }

        public double Offset
        {
            get { return _offset; }
            set
            {
                _offset = value;
                Voltage = ValueToDacVoltage(Value);
            }
        }

        public double Value
        {
            get { return CommandParameters13[Index_Value].ValueAsDouble; }
            set
            {
                CommandParameters13[Index_Value].Value = value;
                Voltage = ValueToDacVoltage(value);
            }
        }

        public string Unit
        {
            get { return CommandParameters13["Unit"].ValueAsString; }
            set { CommandParameters13["Unit"].Value = value; }
        }

        #endregion Properties 

        #region Methods (5) 

        // Public Methods (2) 
        public override void SyncHostToEmbedded()
        {
            // Recomputed from the current Value so that a Value written straight into the
            // parameter list, bypassing the Value setter, still reaches the voltage sent by the
            // base.
            Voltage = ValueToDacVoltage(Value);
            base.SyncHostToEmbedded();
        }

        // Private Methods (2) 

        private double DacVoltageToValue(double dacVoltage)
        {
            return (dacVoltage - Offset) / Multiplier;
        }

        private double ValueToDacVoltage(double value)
        {
            // Example: Multiplier 2, Offset 0.5 and Value 1.5 give 3.5; with ClipMaximum 3 the
            // result is 3, and with the default infinite limits it stays 3.5.
            return Math.Max(ClipMinimum, Math.Min(ClipMaximum,
                value * Multiplier + Offset));
        }

        // Adds the Unit parameter to files saved before it existed
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Adds Unit only when it is absent, so files that already have it get no duplicate;
            // Parent is set here because the constructor, and with it SetParent, does not run
            // during deserialization.
            if (!CommandParameters13.Contains("Unit"))
                CommandParameters13.Add(
                    new CommandParameter("Unit", "Unit",
                        new ParameterObject<string>(String.Empty)) {Parent = this});
        }

        #endregion Methods 
    }
}
