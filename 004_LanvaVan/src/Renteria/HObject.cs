using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  [TypeConverter(typeof(ExpandableObjectConverter) )]
  [Description("HObjectBase.")]
  [Serializable]
  abstract public class HObjectBase : ICustomTypeDescriptor
  {
    /// <summary>
    /// Both fields are non-serialized, so a deserialized copy starts disconnected and not
    /// releasing.
    /// </summary>
    [NonSerialized]
    private bool _isReleasing;

    [NonSerialized]
    private EObjectBase _eObjectBase;

    //////////////////////////////////////////////////////////////////
    //    Some static methods common to most host objects
    //

    /// <summary>
    /// Converts an hObject to an apk-handle
    /// </summary>
    static public int GetHandle(HObjectBase value)
    {
      // A null object maps to handle 0. A non-null but disconnected object throws from Handle
      // instead.
      if (value == null) return 0;
      return value.Handle;
    }


      /// <summary>
      /// Releases the sub-components of a connected host-object class
      /// (virtual: should be overridden by chain-base classes.)
      /// </summary>
    protected virtual void ReleaseSubComponents()
    {
    }

    /// <summary>
    /// Release the connection to an embedded object
    /// </summary>
		virtual public int ReleaseConnection()
		{
			if(_eObjectBase == null)
			{
        EcoTrace.TraceError(string.Format("ReleaseConnection is called while not connected in {0}", this), null, "ReleaseConnection");
				// -1 means "not connected". 0 means released, or a re-entrant call during release.
				return -1;
			}

			// Release all sub-components if this is the last connection to the object
			if(_eObjectBase.ReferenceCount == 1)
			{
				// Guards against a call coming back into this object while its sub-components are
				// being released, as happens with many or cross-referenced sub-components. The
				// nested call returns 0 without releasing, so only the outer call releases the
				// embedded object.
				if(_isReleasing) return 0;							// re-entrant call (many sub-components or cross referenced objects)

				_isReleasing = true;

				// Release all sub-components asscoiated with object
    	    	ReleaseSubComponents();

				_isReleasing = false;
			}

			// A result of 0 means the last reference is gone. Clearing EObjectBase then makes
			// IsConnected false, so the next CreateOrAddRefEmbObject builds a fresh embedded
			// object.
			int rc = _eObjectBase.Release();

			// Delete reference if the host-object
			if(rc == 0) this.EObjectBase = null;

			return rc;
		}



		/// <summary>
		/// Connect to an embedded-object, or creates a new embedded object to connect to
		/// </summary>
        virtual public int CreateOrAddRefEmbObject(FunctionCallLayer fcl)
        {
            return CreateOrAddRefEmbObject(false, fcl);
        }

        /// <summary>
        /// Connect to an embedded-object, or creates a new embedded object to connect to
        /// </summary>
        virtual public int CreateOrAddRefEmbObject(bool syncHostToEmbedded, FunctionCallLayer fcl)
		{
			// Still connected?
			if(IsConnected)
				return AddRefConnection();

			// Not connected.  Create a new embedded object
			CreateTheEmbObject(fcl);

			// Sync host to embedded
            if (syncHostToEmbedded)
                SyncHostToEmbedded();

			// A new connection always reports 1. Reusing an existing connection returns the count
			// from AddRef, and SyncHostToEmbedded is not run.
			return 1;		   // return 1 for a new connection
		}

		/// <summary>
		/// Connect to an embedded-object
		/// </summary>
		/// <remarks>eObject cannot currently be null</remarks>
		/// <returns>Reference count or 0 if not-connected</returns>
		virtual public int ConnectWithEmbObject(EObjectBase eObject)
		{
			if(IsConnected)
				throw new ApkException(String.Format("{0}.HObjectBase.ConnectWithEmbObject - Hobject already connected.", this));

			this.EObjectBase = eObject;

			return eObject.AddRef();
		}


		/// <summary>
		/// Creates a new embedded-object to associate with.
		/// </summary>
		virtual public int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			// The connection is set before the sub-components are created, so they can already see
			// IsConnected and Handle on this object.
			this.EObjectBase = CreateEmbeddedObject(fcl);

			CreateSubComponents(fcl);

			return 1;
		}



        virtual protected EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
            // HObjectBase.CreateEmbeddedObject is not expected to be used, but to be replaced in real objects
            // by the real create embodject operation.
        {
            // Derived classes must override this; otherwise CreateTheEmbObject and
            // CreateOrAddRefEmbObject always throw.
            throw new System.NotSupportedException(string.Format("HObjectBase[{0}].CreateEmbeddedObject", this));
        }

        virtual protected void CreateSubComponents(FunctionCallLayer fcl)
		{
			// Override in object to create sub-components 
		}


		/// <summary>
		/// Increments the ref-count for the embedded object
		/// </summary>
		virtual protected int AddRefConnection()
		{
            // Assumes a connection; the shown caller checks IsConnected first.
            return _eObjectBase.AddRef();
		}

		/// <summary>
		/// Check if currently connected
		/// </summary>
        [Category("Embedded")]
		[Browsable(false), Description("Is an embedded-object currently connected/associated with the HObject")]
        virtual public bool IsConnected
		{
            get { return _eObjectBase != null; }
		}


		/// <summary>
		///  Synchronize this host with the embedded
		/// </summary>
		virtual public void SyncHostToEmbedded()
		{
		}

		/// <summary>
		/// Synchronize the embedded with this host
		/// </summary>
		virtual public void SyncEmbeddedToHost()
		{
		}

        /// <summary>
        /// Returns the connected EObjectBase
        /// </summary>
        /// 
        [Category("Embedded")]
        [Browsable(false), Description("Returns the connected EObjectBase")]
        public EObjectBase EObjectBase
        {
            get { return _eObjectBase; }

            protected set { _eObjectBase = value; }
        }

        [Category("Embedded")]
        [Browsable(false), Description("Handle of the embedded object.")]
        virtual public int Handle
        {
            get
            {
                if (_eObjectBase != null)
                    return _eObjectBase.Handle;
                else
                    throw new ApkExceptionEObjectNotConnected(String.Format("Not connected ({0})", this));
            }
        }

        protected virtual void VerifyIfConnected(string exceptionMessage)
        {
            if (!IsConnected)
                throw new ApkExceptionEObjectNotConnected(exceptionMessage);
        }

        /// <summary>
        /// Overrides should call this base so these names stay hidden. Names must match the
        /// property names exactly.
        /// </summary>
        protected virtual void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("Handle");
            propertiesToHide.Add("EObjectBase");
            propertiesToHide.Add("IsConnected");
            propertiesToHide.Add("GetMethods");
            propertiesToHide.Add("SetMethods");
        }

        private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection pdc)
        {
            bool specialKeyCombinations = EcoEnvironment.IsSpecialKeyCombination();

            List<string> propertiesToHide = new List<string>();
            GetPropertiesToHide(propertiesToHide);

            // Builds a new collection rather than changing the one returned by TypeDescriptor.
            PropertyDescriptorCollection fpdc = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            foreach (PropertyDescriptor pd in pdc)
            {
                // When the special key combination is held at the moment of the query, every
                // property is kept, including the hidden ones. The keys are read again on each
                // property request.
                if (!propertiesToHide.Contains(pd.Name) | specialKeyCombinations)
                {
                    fpdc.Add(pd);
                }
            }
            return fpdc;
        }

        #region ICustomTypeDescriptor methods

        public System.ComponentModel.TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        public virtual PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            // Passing true bypasses this object's own ICustomTypeDescriptor. Without it,
            // TypeDescriptor would call back into GetProperties and never return.
            PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
            return FilterProperties(pdc);
        }
        PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
        {
            PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(this, true);
            return FilterProperties(pdc);
        }
        public object GetEditor(System.Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        #endregion

      }
  /// <summary>
  /// Summary description for HObjectBaseDictionary.
  /// </summary>
  public class HObjectBaseDictionary : System.Collections.DictionaryBase
  {
    public void Add( object key, HObjectBase hobject )
    {
      // A duplicate key throws.
      Dictionary.Add( key, hobject );
    }
    // Override of item get method
    public HObjectBase this[ object key ]
    {
      get
      {
        // A missing key gives null rather than an exception.
        return Dictionary[key] as HObjectBase;
      }
      set
      {
        Dictionary[key] = value;
      }
    }

    public bool ContainsKey(object key)
    {
      return Dictionary.Contains (key);
    }
  }
}
