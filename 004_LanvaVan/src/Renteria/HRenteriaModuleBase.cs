using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Host side of one hardware module of the instrument (DAC, ADC, potentiostat, FRA, ...). A
	/// module is known by its <see cref="RenteriaModule"/> type, its role and its index among the
	/// modules of that role; its role uri is "Role_Index", e.g. "Dac_0". While connected it wraps
	/// the embedded module object created by <see cref="HObjectBase.CreateEmbeddedObject"/>.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class HRenteriaModuleBase : HEIObjectBase
	{
		protected int _index;

		/// <summary>
		/// The embedded object on which the module was initialized; a new connection needs a new
		/// initialization.
		/// </summary>
		[NonSerialized]
		private EObjectBase _initializedEObject;

		[NonSerialized]
		private HRedirectDictionary _redirections;

		protected HRenteriaModuleBase()
			: this(0)
		{
		}

		protected HRenteriaModuleBase(int index)
		{
			_index = index;
		}

		protected HRenteriaModuleBase(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The module type.
		/// </summary>
		[Browsable(false)]
		public abstract RenteriaModule RenteriaModule { get; }

		/// <summary>
		/// The role the module plays in the instrument.
		/// </summary>
		protected abstract ModuleRole GetModuleRole();

		/// <summary>
		/// Index of the module among the modules with the same role.
		/// </summary>
		[Category("Configuration")]
		public int Index
		{
			get { return _index; }
			internal set { _index = value; }
		}

		/// <summary>
		/// E.g. role Dac and index 1 give "Dac_1".
		/// </summary>
		protected override string GetRoleUri()
		{
			return GetModuleRole().ToModuleRoleUri(_index);
		}

		/// <summary>
		/// The hardware setup entry of this module.
		/// </summary>
		public RenteriaModuleProperties GetRenteriaModuleProperties()
		{
			return RenteriaFactory.FindRenteriaModuleProperties(this);
		}

		#region initialization
		/// <summary>
		/// True once <see cref="Initialize"/> has run on the current connection.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsInitialized
		{
			get { return IsConnected && ReferenceEquals(_initializedEObject, EObjectBase); }
		}

		/// <summary>
		/// Brings the connected module into its default state.
		/// </summary>
		public virtual void Initialize()
		{
			VerifyIfConnected(string.Format("{0}.Initialize: not connected", this));
			OnInitialize();
			_initializedEObject = EObjectBase;
		}

		/// <summary>
		/// The module specific part of <see cref="Initialize"/>.
		/// </summary>
		protected virtual void OnInitialize()
		{
		}

		/// <summary>
		/// The least a connected module needs to be in a safe state, run when the instrument is
		/// opened; modules that need it override this.
		/// </summary>
		internal virtual void InitializeMinimal()
		{
		}

		/// <summary>
		/// True when the connected module is present: a module with ATS support is asked through
		/// its ATS (its EEPROM answers); a module without it is present when connected.
		/// </summary>
		public virtual bool IsAvailable()
		{
			if (!IsConnected)
				return false;
			IAtsSupport atsSupport = this as IAtsSupport;
			if (atsSupport == null)
				return true;
			AtsSupport ats = atsSupport.GetAtsSupport();
			try
			{
				return ats.IsAvailable();
			}
			finally
			{
				ats.Release();
			}
		}
		#endregion

		/// <summary>
		/// Which calculated properties this module's signals stand in for (used by modules that
		/// redirect a signal, <see cref="IRedirection"/>).
		/// </summary>
		[Browsable(false)]
		public HRedirectDictionary Redirections
		{
			get
			{
				if (_redirections == null)
					_redirections = new HRedirectDictionary();
				return _redirections;
			}
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", RenteriaModule, RoleUri);
		}
	}

	/// <summary>
	/// Embedded side of a module. Besides its own values every module takes the handle of the
	/// redirect dictionary its host module fills.
	/// </summary>
	public abstract class ERenteriaModuleBase : EmbObjectBase
	{
		/// <summary>
		/// Value index shared by all modules, next to the shared function pointer indices 200-202.
		/// </summary>
		internal const int Index_Set_RedirectDictionaryHandle = 203;

		protected ERenteriaModuleBase(FunctionCallLayer fcl)
			: base(fcl)
		{
		}

		protected ERenteriaModuleBase(int handle, FunctionCallLayer fcl)
			: base(handle, fcl)
		{
		}

		/// <summary>
		/// Handle of the embedded redirect dictionary of this module (write only).
		/// </summary>
		public int ERedirectDictionaryHandle
		{
			set { SetValue(Index_Set_RedirectDictionaryHandle, value); }
		}
	}

	/// <summary>
	/// Maps calculated properties to the calculated property that replaces them, e.g. the current of
	/// an electrochemical interface to the current measured by a module that redirects it. The map
	/// is kept on the host and copied to an embedded dictionary when connected.
	/// </summary>
	public class HRedirectDictionary : HObjectBase
	{
		private readonly List<KeyValuePair<HCalcProperty, HCalcProperty>> _redirections = new List<KeyValuePair<HCalcProperty, HCalcProperty>>();

		/// <summary>
		/// Redirects <paramref name="source"/> to <paramref name="replacement"/>; a second entry for
		/// the same source replaces the first.
		/// </summary>
		public void Add(HCalcProperty source, HCalcProperty replacement)
		{
			_redirections.RemoveAll(kv => ReferenceEquals(kv.Key, source));
			_redirections.Add(new KeyValuePair<HCalcProperty, HCalcProperty>(source, replacement));
			if (IsConnected)
				SyncHostToEmbedded();
		}

		/// <summary>
		/// The replacement of a property, null when it is not redirected.
		/// </summary>
		public HCalcProperty this[HCalcProperty source]
		{
			get
			{
				foreach (KeyValuePair<HCalcProperty, HCalcProperty> kv in _redirections)
					if (ReferenceEquals(kv.Key, source))
						return kv.Value;
				return null;
			}
		}

		public int Count
		{
			get { return _redirections.Count; }
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new ERedirectDictionary(fcl);
		}

		/// <summary>
		/// Writes every pair whose properties are connected (by their handles) to the embedded
		/// dictionary.
		/// </summary>
		public override void SyncHostToEmbedded()
		{
			ERedirectDictionary e = EObjectBase as ERedirectDictionary;
			if (e == null)
				return;
			e.Clear();
			foreach (KeyValuePair<HCalcProperty, HCalcProperty> kv in _redirections)
			{
				if (kv.Key != null && kv.Value != null && kv.Key.IsConnected && kv.Value.IsConnected)
					e.Add(kv.Key.Handle, kv.Value.Handle);
			}
		}
	}

	/// <summary>
	/// Embedded redirect dictionary (RedirectDictionary group: create 22, get 16, set 17).
	/// </summary>
	public class ERedirectDictionary : EmbObjectBase
	{
		internal const int Index_Get_Release = 1;
		internal const int Index_Set_Clear = 2;
		/// <summary>
		/// Adds a pair: source handle in the low, replacement handle in the high 32 bits.
		/// </summary>
		internal const int Index_Set_Add = 3;
		internal const int Index_Get_Count = 4;
		internal const int Index_Get_FunctionPointerGetValue = 200;
		internal const int Index_Get_FunctionPointerSetValue = 201;

		public ERedirectDictionary(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.RedirectDictionary.GroupId, (short)FGH.RedirectDictionary.FunctionId.SetValue, (short)FGH.RedirectDictionary.FunctionId.GetValue);
			_handle = CreateEmbeddedObject((short)FGH.RedirectDictionary.FunctionId.Create);
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue(Index_Get_Release);
		}

		public void Clear()
		{
			CallFunction(Index_Set_Clear);
		}

		public void Add(int sourceHandle, int replacementHandle)
		{
			SetValue(Index_Set_Add, new EmbValue(sourceHandle, replacementHandle));
		}

		public int Count
		{
			get { return GetValue(Index_Get_Count).intVal; }
		}

		public override int PointerToMyGetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerGetValue).intVal; }
		}

		public override int PointerToMySetValueMethod
		{
			get { return GetValue(Index_Get_FunctionPointerSetValue).intVal; }
		}
	}
}
