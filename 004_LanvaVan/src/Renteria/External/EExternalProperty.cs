/*
 * Wraps one embedded external-property object behind typed C# properties. The constructor
 * registers the group and set/get function ids and then creates the embedded object; after that,
 * every property getter or setter is a single GetValue or SetValue call keyed by a ValueId number.
 * Double values are wrapped in a new EmbValue before they are set, while bool and int values go to
 * SetValue as they are. The release and the two function-pointer ids are only read, and reading
 * the release id is how the embedded object is released.
 */
using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;
using System.ComponentModel;

namespace LanvaVan.Renteria.External
{
	public class EExternalProperty : EmbObjectBase
	{
		/// <summary>
		/// These numbers are passed unchanged to GetValue and SetValue, so changing one changes
		/// which embedded value a property reads or writes.
		/// </summary>
		public enum ValueId: int
		{
			ExternalProperty_Get_Release = 1,
			ExternalProperty_GetSet_Multiplier = 10,
			ExternalProperty_GetSet_Offset = 11,
			ExternalProperty_GetSet_UseLimits = 12,
			ExternalProperty_GetSet_UpperLimit = 13,
			ExternalProperty_GetSet_LowerLimit = 14,
			ExternalProperty_GetSet_TargetGetSetValue = 15,
			ExternalProperty_GetSet_TargetChannel = 16,
			ExternalProperty_GetSet_Type = 17,
			ExternalProperty_GetSet_Value = 20,
			ExternalProperty_Get_FunctionPointerGetValue = 200,
			ExternalProperty_Get_FunctionPointerSetValue = 201,
			ExternalProperty_Set_DumpData = 202,
		}

		private const short ExternalPropertyObjectType = 25;

		public EExternalProperty(FunctionCallLayer fcl)
			: base(fcl)
		{
			// Runs before CreateEmbeddedObject, so the set/get function ids are in place before
			// the embedded object is created and its handle is stored in _handle.
			InitializeIndices(FGH.External.GroupId, FGH.External.FunctionId.SetValue, FGH.External.FunctionId.GetValue);  
			_handle = this.CreateEmbeddedObject(ExternalPropertyObjectType);
		}
	


		/// <summary>
		/// Release is a get on the Release id; the returned value is kept in a local and not used
		/// further.
		/// </summary>
		protected override void ReleaseEmbeddedObjects()
		{
			ValueId id;
			EmbValue value;
	
			id = ValueId.ExternalProperty_Get_Release; 
			value = GetValue((int)id); 
		}


		/// <summary>
		/// Both function-pointer properties are read-only queries that return the reply's intVal as
		/// a 32-bit value.
		/// </summary>
		public override Int32 PointerToMyGetValueMethod
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_Get_FunctionPointerGetValue).intVal;
			}
		}

		public override Int32 PointerToMySetValueMethod
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_Get_FunctionPointerSetValue).intVal;
			}
		}

		/// <summary>
		/// The double properties wrap the value in a new EmbValue for SetValue and read it back
		/// through dblVal.
		/// </summary>
		[CategoryAttribute("Properties")]
		public double Multiplier
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_Multiplier).dblVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_Multiplier, new EmbValue(value));
			}
		}
		[CategoryAttribute("Properties")]
		public double Offset
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_Offset).dblVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_Offset, new EmbValue(value));
			}
		}
		/// <summary>
		/// UseLimits and the int properties below hand the raw value to SetValue without wrapping
		/// it in an EmbValue.
		/// </summary>
		[CategoryAttribute("Properties")]
		public bool UseLimits
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_UseLimits).boolVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_UseLimits, value);
			}
		}
		[CategoryAttribute("Properties")]
		public double UpperLimit
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_UpperLimit).dblVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_UpperLimit, new EmbValue(value));
			}
		}
		[CategoryAttribute("Properties")]
		public double LowerLimit
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_LowerLimit).dblVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_LowerLimit, new EmbValue(value));
			}
		}
		/// <summary>
		/// Takes the handle of another embedded object; HExternalProperty writes its
		/// GetSetValue.Handle here.
		/// </summary>
		[CategoryAttribute("Properties")]
		public int TargetGetSetValue
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_TargetGetSetValue).intVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_TargetGetSetValue, value);
			}
		}

		[CategoryAttribute("Properties")]
		public int TargetChannel
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_TargetChannel).intVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_TargetChannel, value);
			}
		}

		[CategoryAttribute("Properties")]
		public int PropertyType
		{
			get
			{
				return GetValue((int)ValueId.ExternalProperty_GetSet_Type).intVal;
			}
			set
			{
				SetValue((int)ValueId.ExternalProperty_GetSet_Type, value);
			}
		}

		/// <summary>
		/// Unlike the other double properties, the getter reads the reply through DoubleValue
		/// rather than dblVal.
		/// </summary>
		[CategoryAttribute("Properties")]
		public double Value
		{
			get
			{
				EmbValue value = GetValue((int)ValueId.ExternalProperty_GetSet_Value);
				double val = value.DoubleValue;
                return val;
			}
			set
			{
				EmbValue newValue = new EmbValue(value);
				SetValue((int)ValueId.ExternalProperty_GetSet_Value, newValue);
			}
		}
	}
}
