/*
 * Wraps an HEI instrument module for COM clients. Most properties forward to the handle,
 * converting between the public enums declared here and the library's enums by integer cast.
 * Status flags and the DSG input switch check the module's get/set descriptor first, so a module
 * lacking a value gives a fixed default instead of touching the handle. Setting Sampler resolves
 * the module's current and potential signals in that sampler, and the Potential and Current
 * properties then read them.
 */
using System;
using System.Runtime.InteropServices;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;
using System.Linq;

namespace LanvaVan.Renteria.Sdk
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EI : EcoObjectBase<HEI>, IEI
    {
        public EI(HEI hEI_eco)
            : base(hEI_eco)
        {
        }

        /// <summary>
        /// Builds a new array from the descriptor's supported value names on each read.
        /// </summary>
        public String[] EiStatusSupportedFor
        {
            get
            {
                return EcoObject.GetGetSetValueDescriptor().GetSupportValueNames().ToArray();
            }
        }

        /// <summary>
        /// Values are cast straight to Renteria.Bandwidth, so each number must equal its counterpart in
        /// that enum.
        /// </summary>
        public enum EIBandwidth : int
        {
            UltraHigh_Speed = 0,
            High_Speed = 1,
            High_Stability = 2
        }

        /// <summary>
        /// Enum casts do no range check, so a number outside EIBandwidth passes through unchanged
        /// in both directions.
        /// </summary>
        public EIBandwidth Bandwidth
        {
            get
            {
                return (EIBandwidth)EcoObject.Bandwidth;
            }
            set
            {
                EcoObject.Bandwidth = (Bandwidth)value;
            }
        }

        public enum EICellOnOff : int
        {
            Off = 0,
            On = 1
        }

        /// <summary>
        /// EICellOnOff is cast to OnOff by number, so Off and On must stay 0 and 1 to match it.
        /// </summary>
        public EICellOnOff CellOnOff
        {
            get
            {
                return (EICellOnOff)EcoObject.Cell;
            }
            set
            {
                EcoObject.Cell = (OnOff)value;
            }
        }

        public enum EIMode : int
        {
            Potentiostatic = 0,
            Galvanostatic = 1
        }

        /// <summary>
        /// The cast to Mode keeps the number, so EIMode and Mode must agree value by value.
        /// </summary>
        public EIMode Mode
        {
            get
            {
                return (EIMode)EcoObject.Mode;
            }
            set
            {
                EcoObject.Mode = (Mode)value;
            }
        }

        /// <summary>
        /// A module whose descriptor lacks E_Dsg reports false and ignores writes without error.
        /// Reading back after setting true can therefore still give false.
        /// </summary>
        public Boolean EnableDsgInput
        {
            get
            {
                return (EcoObject.GetGetSetValueDescriptor().SupportsValue("E_Dsg") && EcoObject.EnableDsgInput == OnOff.On);
            }
            set
            {
                if(EcoObject.GetGetSetValueDescriptor().SupportsValue("E_Dsg"))
                {
                    EcoObject.EnableDsgInput = value ? OnOff.On : OnOff.Off;
                }
            }
        }

        /// <summary>
        /// Cast straight to Utils.CurrentRange. The decade ranges use the power of ten in amperes,
        /// e.g. CR10_1mA = -3 gives 10^-3 A. The 20 to 80 entries follow no such rule, so never
        /// compute a range arithmetically.
        /// </summary>
        public enum EICurrentRange : int
        {
            CR19_1pA = -12,
            CR18_10pA = -11,
            CR17_100pA = -10,
            CR16_1nA = -9,
            CR15_10nA = -8,
            CR14_100nA = -7,
            CR13_1uA = -6,
            CR12_10uA = -5,
            CR11_100uA = -4,
            CR10_1mA = -3,
            CR09_10mA = -2,
            CR08_100mA = -1,
            CR07_1A = 0,
            CR06_10A = 1,
            CR01_100A = 2,
            CR00_1000A = 3,
            CR05_20A = 20,
            CR04_40A = 40,
            CR03_50A = 60,
            CR02_80A = 80
        } 

        public EICurrentRange CurrentRange
        {
            get
            {
                return (EICurrentRange)EcoObject.CurrentRange;
            }
            set
            {
                EcoObject.CurrentRange = (LanvaVan.Utils.CurrentRange)value;
            }
        }

        public Double Setpoint
        {
            get
            {
                return EcoObject.Setpoint;
            }
            set
            {
                EcoObject.Setpoint = value;
            }
        }

        public Double IRCompensationValue
        {
            get
            {
                return EcoObject.IRCompensationValue;
            }
            set
            {
                EcoObject.IRCompensationValue = value;
            }
        }

        public enum IRCompOnOff
        {
            Off = 0,
            On = 1
        }
 
        /// <summary>
        /// Maps the module's boolean flag to the enum: true gives On and false gives Off, and only
        /// On writes true.
        /// </summary>
        public IRCompOnOff IRCompensation
        {
            get
            {
                return EcoObject.IrCompensation ? IRCompOnOff.On : IRCompOnOff.Off;
            }

            set
            {
                EcoObject.IrCompensation = value == IRCompOnOff.On;
            }
        }

        /// <summary>
        /// Takes its value from GetSetpoint() on the module, not from the Setpoint property.
        /// </summary>
        public Double PotentialApplied
        {
            get
            {
                return EcoObject.GetSetpoint();
            }
        }

        /// <summary>
        /// This flag and the three below read false on a module whose descriptor does not list
        /// them, without touching the underlying property.
        /// </summary>
        public Boolean CurrentOverload
        {
            get
            {
                return EcoObject.GetGetSetValueDescriptor().SupportsValue("CurrentOverload") && EcoObject.CurrentOverload;
            }
        }

        public Boolean PotentialOverload
        {
            get
            {
                return EcoObject.GetGetSetValueDescriptor().SupportsValue("PotentialOverload") && EcoObject.PotentialOverload;
            }
        }

        public Boolean Oscillation
        {
            get
            {
                return EcoObject.GetGetSetValueDescriptor().SupportsValue("Oscillation") && EcoObject.Oscillation;
            }
        }

        public Boolean TemperatureOverload
        {
            get
            {
                return EcoObject.GetGetSetValueDescriptor().SupportsValue("TemperatureOverload") && EcoObject.TemperatureOverload;
            }
        }

        /// <summary>
        /// Has the opposite default to the flags above: a module without ManualCellswitch reports
        /// true. Note the lowercase s in the descriptor name.
        /// </summary>
        public bool ManualCellSwitch
        {
            get
            {
                return !EcoObject.GetGetSetValueDescriptor().SupportsValue("ManualCellswitch") || EcoObject.ManualCellswitch;
            }
        }

        public Boolean Cell
        {
            get
            {
                return EcoObject.CellOn;
            }
        }

        private Sampler _sampler_sdk;
        public Sampler Sampler
        {
            get
            {
                return _sampler_sdk;
            }

            // Clears both cached signals first, so assigning null leaves Potential and Current
            // throwing until a sampler is set again. Each signal is found by asking the
            // instrument's module signals for the calc property with the Current or Potential
            // role, then looking up its display name in the sampler.
            internal set
            {
                _current = null;
                _potential = null;
                _sampler_sdk = value;
                if (_sampler_sdk == null)
                    return;
                ModuleSignals moduleSignals = TheRenteria.FindInstance(EcoObject).GetInstrument().Signals.CollectModuleSignals(EcoObject);
                HCalcProperty property = moduleSignals.GetCalcPropertyCollection().FindPropertyByRole(EcoObject.RoleUri, SystemSignal.Current);
                // A missing current signal leaves _current null without an error; only a missing
                // potential throws.
                _current = _sampler_sdk.GetSignal(property.GetDisplayName());
                property = moduleSignals.GetCalcPropertyCollection().FindPropertyByRole(EcoObject.RoleUri, SystemSignal.Potential);
                _potential = _sampler_sdk.GetSignal(property.GetDisplayName());
                if (_potential == null)
                {
                    // Thrown after _sampler_sdk and _current are already assigned, so the new
                    // sampler stays in place even though the setter failed.
                    throw new ArgumentNullException("_potential == null");
                }
            }
        }

        private Signal _potential;
        /// <summary>
        /// Returns the resolved signal's Value. With no signal resolved it throws
        /// NullReferenceException instead of returning a default.
        /// </summary>
        public Double Potential
        {
            get
            {
                if (_potential != null)
                {
                    return _potential.Value;
                }
                else
                {
                    throw new NullReferenceException("Potential not sampled");
                }
            }
        }

        private Signal _current;
        /// <summary>
        /// Follows the same rule as Potential, but _current can also be null while a sampler is
        /// set, when no current signal was found.
        /// </summary>
        public Double Current
        {
            get
            {
                if (_current != null)
                {
                    return _current.Value;
                }
                else
                {
                    throw new NullReferenceException("Current not sampled");
                }
            }
        }
    }
}
