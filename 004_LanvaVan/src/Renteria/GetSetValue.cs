/*
 * Wraps one readable and/or writable value of a target host object and mirrors it into an embedded
 * GetSetValueEmb that runs the actual get or set. Each Execute method creates or add-refs the
 * embedded object on the target's FunctionCallLayer, and CreateEmbeddedObject links it to the
 * target's embedded object. The Execute method then calls the embedded object, pulls its results
 * back with SyncEmbeddedToHost and calls ReleaseConnection. The ValueId and EmbValue properties
 * keep cached copies that are refreshed from, or forwarded to, the embedded object whenever
 * IsConnected is true. The ReadWriteMode rejects disallowed calls on the host side and, on sync,
 * also clears the matching method pointer on the embedded side.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using LanvaVan.Renteria.Apk;
using LanvaVan.Properties;
using LanvaVan.Utils;

using SysDesign = System.Drawing.Design;
using S = System;
using SR = System.Reflection;
using SC = System.ComponentModel;

namespace LanvaVan.Renteria
{
	[Serializable]
	public class GetSetValue
		: LanvaVan.Renteria.HObjectBase
		, ICloneable
	{
		#region c'tors
		/// <summary>
		/// The constructors chain down to the name-only one, so each fills one more field; values
		/// not passed stay at ReadWrite mode, ValueId 0 and a null Target.
		/// </summary>
		public GetSetValue(HObjectBase target, int valueId, string name, EnumReadWriteMode mode)
			: this(target,valueId,name)
		{
			ReadWriteMode = mode;
		}

		public GetSetValue(HObjectBase target, int valueId, string name)
			: this(target, name)
		{
			ValueId = valueId;
		}

		public GetSetValue(HObjectBase target, string name)
			: this(name)
		{
			Target = target;
		}

		EnumReadWriteMode _readWriteMode = EnumReadWriteMode.ReadWrite;
		public GetSetValue(string name)
		{
			_name = name;
		}
		#endregion

		public enum EnumReadWriteMode
		{
			Read, Write, ReadWrite
		};

		string _name;
		public string Name
		{
			get { return _name; }
			protected set { _name = value; }
		}

		protected override void  GetPropertiesToHide(List<string> propertiesToHide)
		{
 			 // Appends these names before the base class adds its own to the same list.
 			 propertiesToHide.Add("ValueId");
			 propertiesToHide.Add("Target");
			 propertiesToHide.Add("EmbValue");
			 propertiesToHide.Add("GetSetValueEmb");
			 base.GetPropertiesToHide(propertiesToHide);
		}

		protected virtual EmbObjectBase GetIGetSetValueInterface()
		{
			return Target.EObjectBase as EmbObjectBase;
		}

		protected void ConnectTarget(GetSetValueEmb gsValEmbedded)
		{
			// A null Target leaves the embedded Target unset. A Target equal to this makes the
			// embedded object point at itself. Any other Target must already be connected, or this
			// throws.
			if (Target != null)
			{
				if (!Target.Equals(this))
				{
					if (!Target.IsConnected)
						throw new ApkExceptionNotConnected(String.Format("GetSetValue.Target [{0}] not connected", _target));
					gsValEmbedded.Target = GetIGetSetValueInterface();
				}
				else
				{
					gsValEmbedded.Target = gsValEmbedded;
				}
			}
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			GetSetValueEmb embObj = new GetSetValueEmb(fcl);

			ConnectTarget(embObj);

			return embObj;
		}

		public GetSetValueEmb GetSetValueEmb
		{
			get
			{
				return EObjectBase as GetSetValueEmb;
			}
		}

		#region sync

		public override void SyncHostToEmbedded()
		{
			// These go through the property setters, which forward the cached values to the
			// embedded object when connected.
			EmbValue = _embValue;
			ValueId = _valueId;

			if (GetSetValueEmb == null)
				throw new Exception(String.Format("GetSetValue, method not supported. ({0})", Name));

			// Limits the embedded object to the allowed direction: Write mode zeroes the get
			// pointer, Read mode zeroes the set pointer, and ReadWrite keeps both.
			switch (ReadWriteMode)
			{
				case EnumReadWriteMode.Write: GetSetValueEmb.TargetsGetValueMethodptr = 0; break;
				case EnumReadWriteMode.Read: GetSetValueEmb.TargetsSetValueMethodptr = 0; break;
				default: break;

			}
		}
		#endregion

		public EnumReadWriteMode ReadWriteMode
		{
			get { return _readWriteMode; }
			set { _readWriteMode = value; }
		}

		int _valueId = 0;
		public int ValueId
		{
			get
			{
				// While connected, the embedded object holds the authoritative id, so each read
				// refreshes the cache from it.
				if (IsConnected)
				{
					_valueId = GetSetValueEmb.ValueId;
				}
				return _valueId;
			}
			set
			{
				_valueId = value;
				if (IsConnected)
					GetSetValueEmb.ValueId = _valueId;
			}
		}
		[NonSerialized]
		ValueChangeEventHandler<EmbValue> _embValueChanged;
		public event ValueChangeEventHandler<EmbValue> EmbValueChanged
		{
			add { _embValueChanged += value; }
			remove { _embValueChanged -= value; }
		}

		/// <summary>
		/// The sender is this GetSetValue, and the args carry the value before and after the
		/// change.
		/// </summary>
		void OnEmbValueChanged(EmbValue oldValue, EmbValue value)
		{
			if (_embValueChanged != null)
				_embValueChanged(this, new ValueChangeEventArgs<EmbValue>(oldValue, value));
		}


		EmbValue _embValue = default(EmbValue);
		[NonSerialized]
		bool _embValueEditing = false;

		#region EmbValue
		[S.ComponentModel.TypeConverter(typeof(S.ComponentModel.ExpandableObjectConverter))]
		[S.ComponentModel.Editor(typeof(EmbValueEditor), typeof(SysDesign.UITypeEditor))]
		public virtual EmbValue EmbValue
		{
			get
			{
				EmbValue oldValue = _embValue;
				if (IsConnected)
				{
					if (!_embValueEditing)
					{
						try
						{
							_embValueEditing = true;
							_embValue = GetSetValueEmb.Value;

							// The event fires only when the fetched value differs from the cached
							// one, so repeated reads of an unchanged value raise nothing.
							if (!_embValue.Equals(oldValue))
							{
								OnEmbValueChanged(oldValue, _embValue);
							}
						}
						finally
						{
							_embValueEditing = false;
						}
					}
				}
				return _embValue;
			}
			set
			{
				EmbValue oldValue = _embValue;

				// The cache is updated even when disconnected, so a value set beforehand is pushed
				// later by SyncHostToEmbedded.
				_embValue = value;
				if (IsConnected)
				{
					GetSetValueEmb.Value = _embValue;
				}
				try
				{
					_embValueEditing = true;
					if (!_embValue.Equals(oldValue))
					{
						OnEmbValueChanged(oldValue, _embValue);
					}
				}
				finally
				{
					_embValueEditing = false;
				}
			}
		}
		#endregion

		#region Value, ValueId, embedded and host objects

		public virtual void CopyValueFrom(GetSetValue getSetvalue)
		{
			EmbValue = getSetvalue.EmbValue;
		}

		/// <summary>
		/// read writes the EmbValue property
		/// </summary>
		public virtual object Value
		{
			get
			{
				return EmbValue;
			}
			set
			{
				// A direct cast, so anything that is not an EmbValue throws InvalidCastException.
				EmbValue = (EmbValue)value;
			}
		}
		#endregion

		#region Target
		HObjectBase _target;

		[S.ComponentModel.Editor(typeof(HObjectSelectionDialogEditor),typeof(SysDesign.UITypeEditor))]
		public HObjectBase Target
		{
			get { return _target; }
			set { _target = value; }
		}

		#endregion


		#region Communication
		
		public override void SyncEmbeddedToHost()
		{
			// The property reads are kept for their side effect: while connected, each getter
			// copies the embedded value or id into its cache, and EmbValue may raise
			// EmbValueChanged.
			EmbValue e = EmbValue;
			int i = ValueId;
			base.SyncEmbeddedToHost();
		}


		public void Execute()
		{
			EmbObjectBase embObj = Target.EObjectBase as EmbObjectBase;
			if (embObj == null)
			{
				throw new ApkExceptionNotConnected();
			}
			Execute(embObj.FunctionCallLayer);
		}

		public void Execute(FunctionCallLayer fcl)
		{
			// Must precede the embedded call so GetSetValueEmb exists. The trailing
			// ReleaseConnection balances it.
			CreateOrAddRefEmbObject(true, fcl);
			GetSetValueEmb.Execute();
			SyncEmbeddedToHost();
			ReleaseConnection();
		}

		public virtual EmbValue Execute_GetValue()
		{
			// Only ReadWrite and Read mode may get.
			if (ReadWriteMode == EnumReadWriteMode.Write)
				throw new S.InvalidOperationException(String.Format("Cannot perform GetValue for writeonly GetSetValue {0}.{1}", Target, Name));

			// The current value is passed to the embedded get as its input, and the returned value
			// becomes the result.
			EmbValue e = EmbValue;

			EmbObjectBase embObj = Target.EObjectBase as EmbObjectBase;
			if (embObj == null)
			{
				throw new ApkExceptionNotConnected();
			}
			CreateOrAddRefEmbObject(true, embObj.FunctionCallLayer);
			try
			{
				e = GetSetValueEmb.Execute_GetValue(e);
				SyncEmbeddedToHost();
			}
			catch
			{
				throw;
			}
			finally
			{
				// Runs even when the embedded call throws, so the add-ref from
				// CreateOrAddRefEmbObject is always balanced.
				ReleaseConnection();
			}
			return e;
		}

		public EmbValue Execute_GetValue(EmbValue e)
		{
			EmbValue = e;
			return Execute_GetValue();
		}

		public virtual void Execute_SetValue(EmbValue e)
		{
			EmbValue = e;
			Execute_SetValue();
		}

		public void Execute_SetValue()
		{
			// Only ReadWrite and Write mode may set.
			if (ReadWriteMode == EnumReadWriteMode.Read)
				throw new S.InvalidOperationException(String.Format("Cannot perform SetValue for readonly GetSetValue {0}.{1}", Target, Name));

			EmbObjectBase embObj = Target.EObjectBase as EmbObjectBase;
			if (embObj == null)
			{
				throw new ApkExceptionNotConnected();
			}
			CreateOrAddRefEmbObject(true, embObj.FunctionCallLayer);
			try
			{
				GetSetValueEmb.Execute_SetValue(EmbValue);
				SyncEmbeddedToHost();
			}
			catch
			{
				throw;
			}
			finally
			{
				ReleaseConnection();
			}
		}

		#endregion
		#region Clone

		public object Clone()
		{
			// Cloning is only allowed while disconnected, so the embedded object is not part of
			// the copy.
			if (IsConnected)
				throw new ApkException("Cannot copy GetSetValue when connected");

			HObjectBase hostTarget = Target;
			// Target is cleared for the serialization clone so the copy does not duplicate the
			// target object graph. Afterwards, the copy and the original share the same target
			// reference again.
			Target = null;

			GetSetValue ret = null;
			ret = SerializeHelper.Clone<GetSetValue>(this);
		
			ret.Target = hostTarget;

			Target = hostTarget;
			return ret;
		}
		#endregion

		#region Checks
		public virtual bool IsSupportedByTarget()
		{
			// Requires a Target that implements IGetSetValueDescriptor. The descriptor decides
			// support, ranking and duration for this value.
			return (Target as IGetSetValueDescriptor).GetGetSetValueDescriptor().SupportsValue(this);
		}

		public int GetExecutionRanking()
		{
			return (Target as IGetSetValueDescriptor).GetGetSetValueDescriptor().GetExecutionRanking(this); ;
		}
		#endregion

		#region Text
		public virtual string DisplayText()
		{
			// The display text is looked up in the resources with Name as the key. For a missing
			// key, the result is "!" plus the name, for example "!Speed" for Name "Speed".
			string t = Resource.ResourceManager.GetString(Name);
			if (t != null)
				return t;
			return "!" + Name;
		}
		#endregion

		#region Utilities
		/// <summary>
		///  property of an extended class */
		/// </summary>
		/// <param name="gsv"></param>
		/// <returns></returns>
		public static Type GetTypeOfValue(GetSetValue gsv)
		{
			// Found by reflection on the runtime type, so only subclasses that declare a public
			// ValueT property give a real type. Otherwise this returns typeof(void).
			PropertyInfo pi = gsv.GetType().GetProperty("ValueT");

			if (pi == null)
			{
				return typeof(void);
			}
			return pi.PropertyType;
		}

		/// <summary>
		///  property of an extended class */
		/// </summary>
		/// <param name="gsv"></param>
		public static object GetValue(GetSetValue gsv)
		{
			PropertyInfo pi = gsv.GetType().GetProperty("ValueT");

			if (pi == null)
			{
				return null;
			}
			return pi.GetValue(gsv, null);
		}

		public static void SetValue(GetSetValue gsv, object value)
		{
			// Requires the runtime type to declare a writable ValueT property that accepts the
			// passed value.
			PropertyInfo pi = gsv.GetType().GetProperty("ValueT");
			pi.SetValue(gsv, value, null);
		}
		#endregion

		#region list operations
		public static List<GetSetValue> FindGetSetValuesWithName(List<GetSetValue> getsetValues, string name)
		{
			return getsetValues.FindAll(
				delegate(GetSetValue gsValue)
				{
					// The match is exact and case-sensitive through string.Equals, and all matches
					// are returned in list order.
					return gsValue.Name.Equals(name);
				}
			);
		}

		public static List<GetSetValue> FindGetSetValuesWithName(IList<GetSetValue> getsetValues, string name)
		{
			List<GetSetValue> l = new List<GetSetValue>();
			foreach (GetSetValue gsv in getsetValues)
				if (gsv.Name.Equals(name))
					l.Add(gsv);
			return l;
		}


		public static GetSetValue FindGetSetValueWithTarget(List<GetSetValue> getsetValues, HObjectBase target)
		{
			// Returns the first match or null. The target comparison uses the Target's own Equals.
			return getsetValues.Find(
				delegate(GetSetValue gsValue)
				{
					return gsValue.Target.Equals(target);
				}
			);
		}

		public static List<GetSetValue> FindGetSetValuesWithTarget(List<GetSetValue> getsetValues, HObjectBase target)
		{
			return getsetValues.FindAll(
				delegate(GetSetValue gsValue)
				{
					return gsValue.Target.Equals(target);
				}
			);
		}

		public static IEnumerable<GetSetValue> GetSetValuesSupportedByTarget(IList<GetSetValue> list)
		{
			// Lazy: IsSupportedByTarget runs per element only as the caller enumerates the result.
			foreach (GetSetValue gsv in list)
			{
				if(gsv.IsSupportedByTarget())
					yield return gsv;
			}
		}
		#endregion

		#region Performance data
		public double GetEstimatedDuration()
		{
			return ((IGetSetValueDescriptor)Target).GetGetSetValueDescriptor().GetEstimatedDuration(this);
		}
		#endregion


		[OnDeserialized()]
		void OnDeserialized(StreamingContext context)
		{
			// After deserialization, the id is resolved again from the target's descriptor by
			// Name. A negative id leaves the deserialized ValueId as it was.
			IGetSetValueDescriptor getsetValueDescriptor = Target as IGetSetValueDescriptor;
			if (getsetValueDescriptor != null)
			{
				int id = getsetValueDescriptor.GetGetSetValueDescriptor().GetValueID(Name);
				if (id >= 0)
				{
					ValueId = id;
				}
			}
		}
	}
}
