#region Using

using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;

#endregion

namespace LanvaVan.Renteria.IO
{    
	/// <summary>
    /// little class for using instance variables 
    /// for getter- and setter-functions
	/// </summary>
    unsafe public class AutolabIO : EmbObjectBase
    {
		
		#region Constants
        // ValueIds for HAutolabIO.GetValue / SetValue
        internal const int ValueId_GetSetByte = 0;
        /// <summary>
        /// The value ids must match the ids the device module uses for GetValue and SetValue.
        /// </summary>
        internal const int ValueId_GetSetWord = 1;
		
        // AST_VID_CONSTANT
        private const int ValueId_GetFunctionPointerGetValue = 200;
        private const int ValueId_GetFunctionPointerSetValue = 201;
		#endregion

		public enum ValueId
        {
            Byte = ValueId_GetSetByte,
            Word = ValueId_GetSetWord
        }

        #region Constructor and Destructor

        public AutolabIO(FunctionCallLayer fcl)
			:base( fcl )
		{ 
            // EmbWait's Wait names the same group, 2, but uses set and get indices 7 and 6.
            InitializeIndices(FGH.RenteriaIO.GroupId, FGH.RenteriaIO.FunctionId.SetValue, FGH.RenteriaIO.FunctionId.GetValue);
		}

        protected override void ReleaseEmbeddedObjects()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// For the editing of Out 
        /// (can't get back - therefore no "MySetValue)
        /// Two variables get the addresses and the value to write.
        /// With the function IOOut two variables will write at addr. and value.
        /// </summary>
        /// <param name="addressOffset">memory address</param>
        /// <param name="value">value to write on address</param>
        public void OutByte(int addressOffset, byte value)
        {
            // The address and the data are packed into one EmbValue in that order.
            // GetSetValueAddressData reads them back as lowInt32 and highInt32.
            EmbValue setValue = new EmbValue(addressOffset, value);
            SetValue((int)ValueId.Byte, setValue);
        }

        /// <summary>
        /// equivalent to OutByte()
        /// </summary>
        /// <param name="addressOffset">memory address</param>
        /// <param name="value">value to write on address</param>
        public void OutWord(int addressOffset, UInt16 value)
        {
            EmbValue setValue = new EmbValue(addressOffset, value);
            SetValue((int)ValueId.Word, setValue);
        }

        /// <summary>
        /// returns one Byte from fpga
        /// </summary>
        /// <param name="adr">memory address from where to read</param>
        /// <returns></returns>
        public byte InByte(int adr)
        {
            // The address goes in as a one-part value, and the result comes back in highInt32.
            // Convert.ToByte throws OverflowException if the device returns more than 255.
            return Convert.ToByte(GetValue((int)ValueId.Byte, new EmbValue(Convert.ToInt32(adr))).highInt32);
        }

        /// <summary>
        /// returns one Word from fpga
        /// </summary>
        public UInt16 InWord(int adr)
        {
            // Convert.ToUInt16 throws if highInt32 lies outside 0 to 65535.
            return Convert.ToUInt16(GetValue((int)ValueId.Word, new EmbValue(Convert.ToInt32(adr))).highInt32);
        }

        #endregion

		#region Properties

		/// <summary>
        /// Returns function pointer for HAutolabIO.GetValue method
        /// </summary>
        public override int PointerToMyGetValueMethod
        {
            get { return (GetValue(ValueId_GetFunctionPointerGetValue).intVal); }
        }

        /// <summary>
        /// Returns function pointer for HAutolabIO.SetValue method
        /// </summary>
        public override int PointerToMySetValueMethod
        {
            get { return (GetValue(ValueId_GetFunctionPointerSetValue).intVal); }
        }

		#endregion

    }

	[Serializable]
	unsafe public class HAutolabIO : HObjectBase, IGetSetValueDescriptor
	{
		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new AutolabIO( fcl );
		}

        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return new AutolabIOGetSetValueDescriptor(this);
        }
	}

    internal class AutolabIOGetSetValueDescriptor : GetSetValueDescriptor
    {
        public AutolabIOGetSetValueDescriptor(HAutolabIO myModule)
            : base(myModule)
        {
        }

        private HAutolabIO HAutolabIO
        {
            get { return Target as HAutolabIO; }
        }

        public override GetSetValues GetSetValues()
        {
            GetSetValues list = base.GetSetValues();
            // Exposes Byte and Word as editable address/data pairs for sequence editors.
            list.Add(new GetSetValueAddressData(HAutolabIO, (int)AutolabIO.ValueId.Byte, ValueNames.Byte));
            list.Add(new GetSetValueAddressData(HAutolabIO, (int)AutolabIO.ValueId.Word, ValueNames.Word));
            return list;
        }

        /// <summary>
        /// Returns -1 for any name outside ValueNames, including null.
        /// </summary>
        public override int GetValueID(string name)
        {
            switch (name)
            {
                case ValueNames.Byte:
                    return (int)AutolabIO.ValueId.Byte;
                case ValueNames.Word:
                    return (int)AutolabIO.ValueId.Word;
                default:
                    return -1;
            }
        }
        public override List<string> GetSupportValueNames()
        {
            return ValueNames.GetSupportValueNames();
        }
        public class ValueNames
        {
            public const string Byte = "Byte";
            public const string Word = "Word";

            internal static List<string> GetSupportValueNames()
            {
                return new List<string>{Byte, Word};
            }
        }
    }

    public class GetSetValueAddressData : GetSetValueEmbValue
    {
        public GetSetValueAddressData(HObjectBase target, int valueId, string name)
            : base(target, valueId, name)
        {

        }

        /// <summary>
        /// The address is held in lowInt32. Setting it keeps the data in highInt32.
        /// </summary>
        public int Address
        {
            get
            {
                return EmbValue.lowInt32;
            }
            set
            {
                EmbValue = new EmbValue(value, EmbValue.highInt32);
            }
        }

        /// <summary>
        /// The data is held in highInt32, and setting it keeps the address. No width check is made
        /// for the Byte id.
        /// </summary>
        public int Data
        {
            get
            {
                return EmbValue.highInt32;
            }
            set
            {
                EmbValue = new EmbValue(EmbValue.lowInt32, value);
            }
        }

        public void AddressAndData(int address, int data)
        {
            EmbValue = new EmbValue(address, data);
        }
        
    }
}
