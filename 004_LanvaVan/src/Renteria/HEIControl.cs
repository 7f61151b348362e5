using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Host side of the EIControl of an electrochemical interface: knows the main module and hands
	/// the additional modules of the EI to the embedded EIControl. It is never created on its own;
	/// the HEI connects it with the EIControl of its embedded EI.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HEIControl : HEIObjectBase
	{
		private readonly HEI _parent;
		private HEIObjectBase _mainModule;

		/// <summary>
		/// Used when a surrogate is created; such an object has no parent.
		/// </summary>
		protected HEIControl()
			: this(null)
		{
		}

		internal HEIControl(HEI parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// The electrochemical interface this control belongs to.
		/// </summary>
		[Browsable(false)]
		public HEI Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// The main module (potentiostat) of the electrochemical interface.
		/// </summary>
		[Description("The main module of the electrochemical interface.")]
		public HEIObjectBase MainModule
		{
			get { return _mainModule; }
			set { _mainModule = value; }
		}

		/// <summary>
		/// The connected embedded EIControl, or null.
		/// </summary>
		[Browsable(false)]
		public EEIControl EEIControl
		{
			get { return EObjectBase as EEIControl; }
		}

		/// <summary>
		/// Takes over the caller's reference to the embedded EIControl.
		/// </summary>
		public int ConnectWithEmbObject(EEIControl eeiControl)
		{
			int result = base.ConnectWithEmbObject(eeiControl);
			// The base connect took its own reference; the caller's is dropped so this object owns
			// the embedded control.
			eeiControl.Release();
			return result;
		}

		public override int ConnectWithEmbObject(EObjectBase eObject)
		{
			return ConnectWithEmbObject((EEIControl)eObject);
		}

		/// <summary>
		/// The EIControl belongs to the embedded EI and cannot be created on its own.
		/// </summary>
		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			throw new ApkException(String.Format("Cannot CreateTheEmbObject() in {0}", this));
		}

		/// <summary>
		/// Hands a connected additional module to the embedded EIControl.
		/// </summary>
		public void AddModule(HRenteriaModuleBase module)
		{
			if (!IsConnected)
			{
				throw new ApkExceptionNotConnected("HEIControl");
			}
			if (!module.IsConnected)
			{
				throw new ApkExceptionEObjectNotConnected(string.Format("HEIControl.AddModule {0}", module));
			}
			EEIControl.AddModule(module.EObjectBase);
		}

		protected override string GetRoleUri()
		{
			if (_parent == null)
			{
				throw new NullReferenceException("EIControl parent == null");
			}
			return String.Format("{0}.{1}", _parent.RoleUri, "EIControl");
		}

		public override string ToString()
		{
			return "EIControl";
		}
	}
}
