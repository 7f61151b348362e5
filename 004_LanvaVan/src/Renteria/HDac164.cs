using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// Host representation for a dac164
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability",
        "CA1501:AvoidExcessiveInheritance")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CS1591")]
    public class HDac164 : HRenteriaModuleBase, IGetSetValueDescriptor {
        /// <summary>
        /// Number of channel for this device.
        /// </summary>
        readonly int _nrofChannels = 4;

        /// <summary>
        /// Initializes a new instance of the <see cref="HDac164"/> class.
        /// </summary>
        /// <param name="nrofChannels">Number of channels of the DAC.
        /// </param>
        /// <param name="index">
        /// The serial number of the DAC 
        /// </param>
        public HDac164(int index, int nrofChannels)
            : base(index) {
            // The channel count is not checked here. It is passed to Dac164 when the embedded
            // object is created.
            _nrofChannels = nrofChannels;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HDac164"/> class.
        /// </summary>
        /// <param name="index">
        /// The serial number of the DAC 
        /// </param>
        public HDac164(int index)
            : this(index, 4) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HDac164"/> class.
        /// </summary>
        public HDac164()
            : this(0) {
        }

        #region Module base implementation
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl) {
            // Only the channel count and call layer are passed to Dac164.
            return new Dac164(NrOfChannels, fcl);
        }

        protected override ModuleRole GetModuleRole() {
            return ModuleRole.Dac;
        }

        /// <summary>
        /// Gets the <see cref="Dac164"/> object.
        /// </summary>
        public Dac164 Dac164 {
            get { return EObjectBase as Dac164; }
        }

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        protected override void OnInitialize() {
            // Every channel is driven to 0 V on initialize, so outputs start from a known level. 0
            // V is raw 0.
            foreach (Dac164Channel dc in Dac164.DacChannels) {
                dc.Voltage = 0;
            }
        }

        #region IRenteriaModuleBaseImplementation Members
        public override RenteriaModule RenteriaModule {
            get { return RenteriaModule.DAC164; }
        }
        #endregion
        #endregion

        /// <summary>
        /// The number of channels available on the device.
        /// </summary>
        public int NrOfChannels {
            get { return _nrofChannels; }
        }

        #region IGetSetValueDescriptor
        public GetSetValueDescriptor GetGetSetValueDescriptor() {
            return new Dac164GetSetValueDescriptor(this);
        }

        public class Dac164GetSetValueDescriptor : GetSetValueDescriptor {
            public Dac164GetSetValueDescriptor(HDac164 dac)
                : base(dac) {
            }

            HDac164 HDac164 {
                get { return Target as HDac164; }
            }

            /// <summary>
            /// Gets the get/set values supported by the DAC.
            /// </summary>
            /// <returns></returns>
            public override GetSetValues GetSetValues() {
                GetSetValues result = base.GetSetValues();
                // Value id 1 must equal what GetValueID returns for SetVoltage. The initial value
                // is 0 V.
                result.Add(new GetSetValueDac(HDac164, 1, ValueNames.SetVoltage, 0));
                return result;
            }

            /// <summary>
            /// Names are compared exactly and case-sensitively. Unknown names give -1.
            /// </summary>
            public override int GetValueID(string name) {
                if (name == ValueNames.SetVoltage)
                    return 1;
                return -1;
            }

            /// <summary>
            /// Must list the same names that GetSetValues adds. Keep it in step with
            /// ValueNames.GetSupportValueNames.
            /// </summary>
            public override List<string> GetSupportValueNames() {
                return new List<string>(new string[] {
                        ValueNames.SetVoltage
                });
            }

            public class ValueNames {
                public const string SetVoltage = "SetVoltage";

                /// <summary>
                /// Second copy of the supported names. Keep it in step with the descriptor list.
                /// </summary>
                internal static List<string> GetSupportValueNames() {
                    return new List<string>(new string[] {
                        SetVoltage
                    });
                }
            }
        }

        #endregion
    }
}
