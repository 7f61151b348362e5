/*
 * Exposes an embedded wait facility as host objects: Wait is the embedded-side wrapper, HWait is
 * the serializable host handle that creates it, and WaitMicroSeconds and WaitMilliSeconds are
 * value objects that carry a wait time under a value id. A descriptor on HWait lists those two
 * value objects and maps their names to ids for generic get/set tooling. Each value object keeps
 * its HWait's embedded object alive while it is connected, taking a reference before its own
 * creation and dropping it during its own teardown.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.IO
{
    /// <summary>
    /// Class to wait for shortest period (in usec resolution)
    /// </summary>
    unsafe public class Wait : EmbObjectBase
    {
	
		#region Constants

		#region ValueIds for HWait.GetValue / SetValue

        // GetFunctionPointer... are AST_VID_CONSTANT
        private const int ValueId_GetFunctionPointerGetValue = 200;
        private const int ValueId_GetFunctionPointerSetValue = 201;
		#endregion
		
		#region Functions in the module

		private const short AST_GRPID_AUTOLABIO = 2;

		private const int functionIndex_GetValue = 6;

		private const int functionIndex_SetValue = 7;

		#endregion functions in the module
		
		#endregion Constants
		
	    #region Constructor and destructor

		public Wait(FunctionCallLayer fcl)
			:base( fcl )
		{ 
            // InitializeIndices takes the set index before the get index, so function 7 serves
            // writes and 6 serves reads; swapping the arguments would send value writes to the
            // read function.
            InitializeIndices(AST_GRPID_AUTOLABIO, functionIndex_SetValue, functionIndex_GetValue);
		}
        
		protected override void ReleaseEmbeddedObjects()
        {
        }
        #endregion Constructor and destructor


		#region Methods

		#endregion Methods

		#region Properties

		/// <summary>
        /// Returns function pointer for HWait.GetValue method
        /// </summary>
        public override int PointerToMyGetValueMethod
        {
            // Reads constant value id 200 through the ordinary GetValue path and returns its
            // integer field.
            get { return (GetValue(ValueId_GetFunctionPointerGetValue).intVal); }
        }

        /// <summary>
        /// Returns function pointer for HWait.SetValue method
        /// </summary>
        public override int PointerToMySetValueMethod
        {
            // Same lookup as above, for id 201.
            get { return (GetValue(ValueId_GetFunctionPointerSetValue).intVal); }
        }

		#endregion Properties

        #region Nested classes (incl. enums)

        /// <summary>
        /// WaitMicroseconds is 0 and WaitMilliseconds is 1 by implicit numbering, so reordering
        /// these two members changes the ids sent to the embedded side; 200 and 201 match the
        /// private pointer constants.
        /// </summary>
        public enum ValueId
        {
            WaitMicroseconds,
            WaitMilliseconds,
            GetFunctionPointerGetValue = 200,
            GetFunctionPointerSetValue = 201
        }

        #endregion Nested classes (incl. enums)
    }

    [System.Serializable]
    public class HWait:HObjectBase, IGetSetValueDescriptor
    {
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new Wait(fcl);
        }

        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return new WaitGetSetValueDescriptor(this);
        }

        public override string ToString()
        {
            return Properties.Resource.Wait;
        }
        #region NestedClasses

        public class WaitGetSetValueDescriptor: GetSetValueDescriptor
        {
            public WaitGetSetValueDescriptor(HWait w)
                : base(w)
            {
            }

            private HWait HWait
            {
                get { return Target as HWait; }
            }

            public override GetSetValues GetSetValues()
            {
                GetSetValues list = base.GetSetValues();
                // Default waits are 1000 milliseconds and 4000 microseconds; the literals convert
                // to uint and ushort at compile time, and 4000 fits ushort's 0..65535 range.
                list.Add(new WaitMilliSeconds(HWait, 1000, ValueNames.MilliSeconds));
                list.Add(new WaitMicroSeconds(HWait, 4000, ValueNames.MicroSeconds));
                return list;
            }

            /// <summary>
            /// Unknown names fall to -1, and so does null, because a switch on a null string
            /// selects default.
            /// </summary>
            public override int GetValueID(string name)
            {
                switch (name)
                {
                    case ValueNames.MilliSeconds:
                        return (int)Wait.ValueId.WaitMilliseconds;
                    case ValueNames.MicroSeconds:
                        return (int)Wait.ValueId.WaitMicroseconds;
                    default:
                        return -1;
                }
            }
            public override System.Collections.Generic.List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }
            public class ValueNames
            {
                public const string MilliSeconds = "MilliSeconds";
                public const string MicroSeconds = "MicroSeconds";

                internal static System.Collections.Generic.List<string> GetSupportValueNames()
                {
                    return new System.Collections.Generic.List<string>{MilliSeconds, MicroSeconds};
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Base for both wait values: it binds an Int32 get/set value to an HWait and ties the HWait's
    /// embedded lifetime to its own.
    /// </summary>
    [System.Serializable]
    public abstract class WaitSetValue:GetSetValueInt32
    {
        public WaitSetValue(HWait hWait, int valueId, string name)
            :base(hWait, valueId, name)
        {
        }
        public WaitSetValue(HWait hWait, int valueId, string name, int timeToWait)
            : this(hWait, valueId, name)
        {
            ValueT = timeToWait;
        }

        protected HWait HWait
        {
            get { return Target as HWait; }
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // The HWait's embedded object must exist, or gain a reference, before this value's own
            // embedded object is built on it.
            HWait.CreateOrAddRefEmbObject(fcl);
            return base.CreateEmbeddedObject(fcl);
        }

        protected override void ReleaseSubComponents()
        {
            // Teardown mirrors creation: the HWait reference taken in CreateEmbeddedObject is
            // dropped here, then the base releases the rest.
            HWait.ReleaseConnection();
            base.ReleaseSubComponents();
        }
    }

    [System.Serializable]
    public class WaitMicroSeconds: WaitSetValue
    {
        public WaitMicroSeconds(HWait hWait, ushort microsecondsToWait, string name)
            :base(hWait, (int)Wait.ValueId.WaitMicroseconds, name)
        {
            MicrosecondsToWait = microsecondsToWait;
        }

        /// <summary>
        /// This form creates a fresh HWait per instance and uses the standard descriptor name, so
        /// two values built this way do not share a host handle.
        /// </summary>
        public WaitMicroSeconds(ushort microsecondsToWait)
            :this(new HWait(), microsecondsToWait, HWait.WaitGetSetValueDescriptor.ValueNames.MicroSeconds)
        {
        }

        public ushort MicrosecondsToWait
        {
            get
            {
                // Convert.ToUInt16 throws OverflowException if the stored value lies outside
                // 0..65535.
                return System.Convert.ToUInt16(ValueT);
            }
            set
            {
                ValueT = value;
            }
        }
    }

    [System.Serializable]
    public class WaitMilliSeconds: WaitSetValue
    {
        public WaitMilliSeconds(HWait hWait, uint millisecondsToWait, string name)
            :base(hWait, (int)Wait.ValueId.WaitMilliseconds, name)
        {
            MillisecondsToWait = millisecondsToWait;
        }

        public WaitMilliSeconds(uint millisecondsToWait)
            :this(new HWait(), millisecondsToWait, HWait.WaitGetSetValueDescriptor.ValueNames.MilliSeconds)
        {
        }

        public uint MillisecondsToWait
        {
            get
            {
                return System.Convert.ToUInt32(ValueT);
            }
            set
            {
                // Convert.ToInt32 throws OverflowException above 2147483647, so only
                // 0..int.MaxValue can be stored even though the property is uint.
                ValueT = System.Convert.ToInt32(value);
            }
        }
    }
}
