using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Renteria.Commands;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Renteria.Parameters;

namespace LanvaVan.Renteria.Levels
{
    /// <summary>
    /// A single step that holds a setpoint value for a duration, polling at polltime. It is shown
    /// as "Step", and the setpoint is stored as a command parameter.
    /// </summary>
    [Serializable]
    [DefaultProperty("Setpoint")]
    public class LevelShortSetpoint : LevelShort
    {
        /// <summary>
        /// The name of the setpoint parameter
        /// </summary>
        public const string SetpointParameter = "Setpoint";

        public LevelShortSetpoint(double setpoint, double duration, uint polltime, HEI ei)
            : base(duration, polltime)
        {
            HEI = ei;
            this.Name = this.LocalizedText = "LevelShortSetpoint";
            // A newly constructed step samples by default. Adding it to a LevelsContainer resets
            // this to none through OnLevelItemAdded.
            LevelMonitorType = Renteria.Monitors.MonitorBase.LevelMonitorType.Sample;
            CommandParameters13.Add(new CommandHParameter("Setpoint", "Setpoint", new HSetpointParameter(setpoint)));
            // SetParent must follow the Add so that the new Setpoint parameter gets this step as
            // its parent.
            this.CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Create a LevelShortSetpoint with the given setpoint, duration and polltime.
        /// </summary>
        /// <param name="setpoint">Setpoint of the potential</param>
        /// <param name="duration">Duration in sec</param>
        /// <param name="polltime">Polltime in msec</param>
        public LevelShortSetpoint(double setpoint, double duration, uint polltime)
            : this(setpoint, duration, polltime, TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
        {
        }

        /// <summary>
        /// Create a LevelShortSetpoint with the given setpoint, duration is set to 1 ms,
        /// the polltime is choosen to be 100 ms.
        /// </summary>
        /// <param name="setpoint">Setpoint of the potential</param>
        /// <param name="ei">The electrochemical interface</param>
        public LevelShortSetpoint(double setpoint, HEI ei)
            : this(setpoint, 0.001, 100, ei)
        {
        }

        /// <summary>
        /// Create a LevelShortSetpoint with the given setpoint, duration is set to 1 ms,
        /// the polltime is choosen to be 100 ms.
        /// </summary>
        /// <param name="setpoint">Setpoint of the potential</param>
        public LevelShortSetpoint(double setpoint)
            : this(setpoint, TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
        {
        }

        /// <summary>
        /// Create a LevelShortSetpoint with a setpoint equal to zero and a
        /// duration is set to 1 ms. The polltime is choosen to be 100 ms.
        /// </summary>
        public LevelShortSetpoint(HEI ei)
            : this(0.0, ei)
        {
        }

        /// <summary>
        /// Create a LevelShortSetpoint with a setpoint equal to zero and a
        /// duration is set to 1 ms. The polltime is choosen to be 100 ms.
        /// </summary>
        public LevelShortSetpoint()
            : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface())
        {
        }


        /// <summary>
        /// Marks ApkParameters as non-browsable.
        /// </summary>
        /// <param name="propertiesToHide"></param>
        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("HEI");
            propertiesToHide.Add("HEISetpoint");
            base.GetPropertiesToHide(propertiesToHide);
        }

        /// <summary>
        /// Create an ELevelShortSetpoint.
        /// </summary>
        /// <param name="fcl">The <see cref="FunctionCallLayer"/> used.</param>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // This reads the HEISetpoint getter, which can lazily create a default setpoint from
            // HEI, so the embedded object gets a non-null setpoint whenever HEI is set.
            return new ELevelShortSetpoint(HEI, HEISetpoint, fcl);
        }

        /// <summary>
        /// The connected instance of a embedded item
        /// </summary>
        [Browsable(false)]
        internal ELevelShortSetpoint ELevelShortSetpoint
        {
            get
            {
                return this.EObjectBase as ELevelShortSetpoint;
            }
        }

        /// <summary>
        /// Update the ELevelShortSetpoint with the values in LevelShortSetpoint.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            // Assigning the fields back through their setters pushes the host values to the
            // embedded object before the base class syncs.
            HEI = _hEI;
            HEISetpoint = _heiSetpoint;
            base.SyncHostToEmbedded();
        }

        /// <summary>
        /// The setpoint of the potential
        /// </summary>
        public double Setpoint
        {
            get
            {
                return CommandParameters13[SetpointParameter].ValueAsDouble;
            }
            set
            {
                CommandParameters13[SetpointParameter].Value = value;
            }
        }

        /// <summary>
        /// Set the HEI instance.
        /// </summary>
        public HEI HEI
        {
            get
            {
                return _hEI;
            }
            set
            {
                _hEI = value;
                if (IsConnected)
                    ELevelShortSetpoint.SetEEI(_hEI);
            }
        }

        public HEISetpoint HEISetpoint
        {
            get
            {
                // The default comes from HEI only while no setpoint is stored. Once it is created,
                // it is cached and later HEI changes do not replace it.
                if (_heiSetpoint == null && _hEI != null)
                    _heiSetpoint = _hEI.GetDefaultHEISetpoint();
                return _heiSetpoint;
            }
            set
            {
                _heiSetpoint = value;
                if (IsConnected)
                {
                    ELevelShortSetpoint.SetEEISetpoint(_heiSetpoint);
                }
            }

        }

        /// <summary>
        /// Returns the name of this instance as a string.
        /// </summary>
        /// <returns>Name of this instance as a string.</returns>
        public override string ToString()
        {
            return "Step";
        }

        /// <summary>
        /// Change the display name of the setpoint paramter.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = base.GetProperties(attributes);
            PropertyDescriptor desc = properties.Find(SetpointParameter, false);

            if (desc != null)
            {
                string setpointParamText = SetpointParameter;

                // The label depends on the root level's ViewDataID. Galvanostatic views show a
                // current in A, potentiostatic views a potential in V, and any other view keeps
                // "Setpoint".
                LevelBase parent = FindRootLevel(this);
                if (parent.ViewDataID == "Levels")
                {
                    setpointParamText = "Set potential (V)";
                }
                if (parent.ViewDataID == "LevelsGalvanostatic")
                {
                    setpointParamText = "Set current (A)";
                }
                if (parent.ViewDataID == "HighspeedLevelsContainer")
                {
                    setpointParamText = "Set potential (V)";
                }
                if (parent.ViewDataID == "HighspeedLevelsContainerGalv")
                {
                    setpointParamText = "Set current (A)";
                }

                // The descriptor is replaced at the same index so that the property keeps its
                // position in the grid.
                int setpointIndex = properties.IndexOf(desc);
                properties.RemoveAt(setpointIndex);
                properties.Insert(setpointIndex, new SetpointPropertyDescriptor(setpointParamText));
            }

            return properties;
        }

        /// <summary>
        /// Create an instance of a simulator for this command.
        /// </summary>
        /// <returns>A new <see cref="SimulatorBase"/>.</returns>
        public override SimulatorBase GetSimulator()
        {
            return new SimLevelShortSetpoint(this);
        }

        /// <summary>
        /// Sets the parent on the given parameter.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // for old measurements, where setpoint parameter is missing.
            if (!CommandParameters13.Contains("Setpoint"))
            {
                // Older saved data stores the value in the obsolete _setpoint field. It is turned
                // into a parameter here, and its parent is set by hand because the constructor did
                // not run.
                CommandParameters13.Add((ICommandParameter)new CommandHParameter("Setpoint", "Setpoint", new HSetpointParameter(_setpoint)));
                CommandParameters13["Setpoint"].Parent = this;
            }
        }

        /// <summary>
        /// Replaced by setpoint parameter.
        /// </summary>
        [Obsolete("Replaced by setpoint parameter.")]
        private double _setpoint;

        // These members are shadowed to H-variants.
        private HEI _hEI;
        private HEISetpoint _heiSetpoint;
    }

    /// <summary>
    /// A property descriptor that exposes Setpoint under a display name chosen by the view. It is
    /// always writable, resettable to 0.0, and serialized.
    /// </summary>
    public class SetpointPropertyDescriptor : PropertyDescriptor
    {
        public SetpointPropertyDescriptor(string displayName)
            : base("Setpoint", new Attribute[] { new DisplayNameAttribute(displayName) })
        {
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return typeof(LevelShortSetpoint); }
        }

        public override object GetValue(object component)
        {
            return ((LevelShortSetpoint)component).Setpoint;
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return typeof(double); }
        }

        public override void ResetValue(object component)
        {
            ((LevelShortSetpoint)component).Setpoint = 0.0;
        }

        public override void SetValue(object component, object value)
        {
            ((LevelShortSetpoint)component).Setpoint = Convert.ToDouble(value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
