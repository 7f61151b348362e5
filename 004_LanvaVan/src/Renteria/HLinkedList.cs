/*
 * Keeps host-side lists and property elements that mirror embedded objects reached through a
 * FunctionCallLayer by integer handles. HLinkedList gathers items locally, and its
 * CreateEmbeddedObject and CreateSubComponents overrides supply a LinkedListEmb and fill it with
 * each item's handle. HPropertyBag specialises the list for HPropertyElement items: it creates,
 * syncs and releases each element's own embedded PropertyElement around the base list work.
 * HPropertyElement caches an index and an EmbValue and writes them through to its PropertyElement
 * while connected. LinkedListEmb and PropertyElement issue numbered get/set calls against fixed
 * function indices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Host-side list whose items are held in a plain List&lt;object&gt; and turned into handles
    /// for an embedded LinkedListEmb; items must be added before the object is connected.
    /// </summary>
    [Serializable, DefaultProperty("HLinkedList")]
    public class HLinkedList : HObjectBase
    {
        public override int CreateOrAddRefEmbObject(FunctionCallLayer fcl)
        {
            return base.CreateOrAddRefEmbObject(fcl);
        }
        /// <summary>
        /// Each host item is turned into a handle by GetHandle and appended to the embedded list in
        /// host-list order, before the base class handles its own sub-components.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            foreach (object o in HostList)
            {
                ListEmbedded.Add(GetHandle(o));
            }
            base.CreateSubComponents(fcl);
        }
        /// <summary>
        /// The LinkedListEmb made here becomes EObjectBase, which ListEmbedded reads back through
        /// an as-cast.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new LinkedListEmb(fcl);
        }

        public override void SyncHostToEmbedded()
        {
            base.SyncHostToEmbedded();
        }

        private readonly List<object> _hostList = new List<object>();

        /// <summary>
        /// Yields null when there is no embedded object yet or when it is not a LinkedListEmb.
        /// </summary>
        private LinkedListEmb ListEmbedded { get { return EObjectBase as LinkedListEmb; } }
        protected List<object> HostList { get { return _hostList; } }

        /// <summary>
        /// The item goes into the host list before the connection check, so adding while connected
        /// still stores it and then throws.
        /// </summary>
        public void Add(object item)
        {
            _hostList.Add(item);
            if (IsConnected)
            {
                throw new Exception("Adding while connected not supported");
            }
        }

        /// <summary>
        /// The base form unboxes the item, so only boxed int items work here; any other type raises
        /// InvalidCastException.
        /// </summary>
        protected virtual int GetHandle(object item)
        {
            return (int)item;
        }

        /// <summary>
        /// While disconnected the answer is the host list size; once connected it walks the
        /// embedded list through LinkedListEmb.Count, which also moves that list's cursor.
        /// </summary>
        public int Count()
        {
            if (!IsConnected)
            {
                return HostList.Count;
            }
            return ListEmbedded.Count();
        }
    }

    /// <summary>
    /// List of HPropertyElement items whose handles are those of the elements' own embedded
    /// objects.
    /// </summary>
    [Serializable, DefaultProperty("HPropertyBag")]
    public class HPropertyBag : HLinkedList
    {
        public void Add(HPropertyElement propertyElement)
        {
            base.Add(propertyElement);
        }

        /// <summary>
        /// Reads the handle of the element's embedded object, so the element must already have one;
        /// CreateSubComponents below ensures this before the base collects handles.
        /// </summary>
        protected override int GetHandle(object item)
        {
            return (item as HPropertyElement).EObjectBase.Handle;
        }

        /// <summary>
        /// Order matters: every element's embedded object is created or add-ref'd first, and only
        /// then does the base call GetHandle on each of them.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            foreach (object o in HostList)
            {
                ((HPropertyElement)o).CreateOrAddRefEmbObject(fcl);
            }
            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// Elements are synced before the bag itself, so the embedded elements hold current values
        /// when the base sync runs.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            foreach (object o in HostList)
            {
                ((HPropertyElement)o).SyncHostToEmbedded();
            }
            base.SyncHostToEmbedded();
        }

        /// <summary>
        /// Drops each element's connection before the base releases the list's own sub-components.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            foreach (object o in HostList)
            {
                ((HPropertyElement)o).ReleaseConnection();
            }
            base.ReleaseSubComponents();
        }
     }

    /// <summary>
    /// Host-side index/value pair backed by an embedded PropertyElement; the cached fields keep
    /// their values while disconnected.
    /// </summary>
    [Serializable]
    public class HPropertyElement : HObjectBase
    {
        private int _index;
        private EmbValue _value;

        /// <summary>
        /// constructor
        /// </summary>
        public HPropertyElement()
        {
        }
        /// <summary>
        /// Only stores the pair; nothing reaches the embedded side until CreateEmbeddedObject or a
        /// sync runs.
        /// </summary>
        public HPropertyElement(int index, EmbValue value)
        {
            _index = index;
            _value = value;
        }


        /// <summary>
        /// Index and Value read the cached fields here, so the new embedded object starts with the
        /// host's current pair.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new PropertyElement(Index, Value, fcl);
        }

        /// <summary>
        /// Pushes both cached values even if they were already written by the setters.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            this.PropertyElement.Index = _index;
            this.PropertyElement.Value = _value;
            base.SyncHostToEmbedded();
        }

        [Category("Embedded"),
        DefaultValue(true),
        Description("PropertyElement EObject")]
        public PropertyElement PropertyElement
        {
            get { return EObjectBase as PropertyElement; }
        }

        public int Index
        {
            get { return _index; }
            // The cached field is always updated; the embedded write only happens while connected.
            set
            {
                _index = value;
                if (IsConnected)
                {
                    PropertyElement.Index = value;
                }
            }
        }

        public EmbValue Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (IsConnected)
                {
                    PropertyElement.Value = value;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("PropertyElement {0} {1}", Index, Value);
        }

    }


    /// <summary>
    /// Embedded linked list driven through one get/set group: set calls add or clear, get calls
    /// move a cursor, read the current handle, add a reference or release.
    /// </summary>
    public class LinkedListEmb : EmbObjectBase
    {
        private const short AST_GRPID_GETSETVALUE = 0;

        /// <summary>
        /// Set and get ids are separate numbering spaces, since they go through different function
        /// indices, so the same number can mean different operations.
        /// </summary>
        private const int LLIST_SetAddEnd = 1;
        private const int LLIST_SetClear = 10;

        private const int LLIST_GetGotoBegin = 1;
        private const int LLIST_GetGotoNext = 2;
        private const int LLIST_GetCurrent = 3;

        private const int LLIST_GetReleaseList = 250;
        private const int LLIST_GetAddRef = 251;

        private const int functionIndex_Create = 22;
        private const int functionIndex_GetValue = 20;  // member offset to indices are given in AdvUnit.adk
        private const int functionIndex_SetValue = 21;

        /// <summary>
        /// Wraps an existing embedded list by handle and takes a reference on it; the indices are
        /// set up before the handle is stored and before the add-ref call.
        /// </summary>
        public LinkedListEmb(int handle, FunctionCallLayer fcl)
            : base(fcl)
        {
            InitializeIndices(AST_GRPID_GETSETVALUE, functionIndex_SetValue, functionIndex_GetValue);
            this._handle = handle;
            AddRefEmbeddedGetSetValue();
        }

        private int AddRefEmbeddedGetSetValue()
        {
            return GetValue(LLIST_GetAddRef).intVal;
        }

        /// <summary>
        /// Creates a new embedded list; the indices are set up before the create call.
        /// </summary>
        public LinkedListEmb(FunctionCallLayer fcl)
            : base(fcl)
        {
            InitializeIndices(AST_GRPID_GETSETVALUE, functionIndex_SetValue, functionIndex_GetValue);
            this._handle = CreateEmbeddedObject(functionIndex_Create);
        }

        /// <summary>
        /// Releases through the list-specific get id instead of a release function index.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            GetValue(LLIST_GetReleaseList);
        }

        public void Add(EObjectBase embObject)
        {
            SetValue(LLIST_SetAddEnd, embObject.Handle);
        }

        public void Add(int i)
        {
            SetValue(LLIST_SetAddEnd, i);
        }

        public void Clear()
        {
            SetValue(LLIST_SetClear, 0);
        }

        /// <summary>
        /// A zero reply means the cursor is on a first element; any other reply means the list is
        /// empty.
        /// </summary>
        public bool GotoBegin()
        {
            if (GetValue(LLIST_GetGotoBegin).intVal == 0)
                return true;
            return false;
        }

        public bool GotoNext()
        {
            return (GetValue(LLIST_GetGotoNext).intVal == 0);
        }

        /// <summary>
        /// Returns the integer at the cursor, which for lists filled by HLinkedList is an item
        /// handle.
        /// </summary>
        public int Current()
        {
            EmbValue val = GetValue(LLIST_GetCurrent);
            return val.intVal;
        }

        /// <summary>
        /// Counts by walking the cursor: a failed GotoBegin gives 0, otherwise each successful step
        /// adds one. With three elements begin succeeds (c=1), next succeeds twice (c=3), the third
        /// next fails and 3 is returned; the cursor is moved, so later Current reads need a fresh
        /// GotoBegin.
        /// </summary>
        public int Count()
        {
            if (!GotoBegin())
            {
                return 0;
            }
            int c = 0;
            do
            {
                c++;
            }
            while (GotoNext());
            return c;
        }
    }

    /// <summary>
    /// Embedded property element exposing an index and a value through value ids 0 and 1 of its own
    /// get/set group.
    /// </summary>
    [DefaultProperty("PropertyElement"), TypeConverter(typeof(ExpandableObjectConverter))]
    public class PropertyElement : EmbObjectBase
    {
        private bool _initialized = false;

        // adkDefines
        private const short ADK_GRPID_PROPERTY_ELEMENT = 6;

        // member offset to indices are given in propertyelement.cpp
        private const short IoIdPropertyElement_Create = 38;
        private const short IoIdPropertyElement_Release = 39;
        private const short IoIdPropertyElement_SetValue = 40;
        private const short IoIdPropertyElement_GetValue = 41;

        // Embedded Value IDs
        private const int ValueId_Index = 0;
        private const int ValueId_Value = 1;

        /// <summary>
        /// Creates the embedded object only while no handle is set (handle 0); any failure in the
        /// create call is rethrown as ApkException with the original as inner exception.
        /// </summary>
        public PropertyElement(FunctionCallLayer fcl)
            : base(fcl)
        {
            if (_handle.Equals(0))
            {
                InitializeIndices(ADK_GRPID_PROPERTY_ELEMENT, IoIdPropertyElement_SetValue, IoIdPropertyElement_GetValue);
                try
                {
                    _handle = CreateEmbeddedObject(IoIdPropertyElement_Create);
                }
                catch (Exception e)
                {
                    throw new ApkException("Error in PropertyElement (interface not created) ", e);
                }
            }
        }

        /// <summary>
        /// Runs the creating constructor first, so the two writes below go to the new embedded
        /// object.
        /// </summary>
        public PropertyElement(int index, EmbValue value, FunctionCallLayer fcl)
            : this(fcl)
        {
            this.Index = index;
            this.Value = value;
        }

        /// <summary>
        /// Release Embedded Objects
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedObject(IoIdPropertyElement_Release);
        }


        public virtual void Initialize()
        {
            _initialized = true;
        }

        [Browsable(false)]
        public bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }

        /// <summary>
        /// Each get and set is a call to the embedded object; nothing is cached on this side.
        /// </summary>
        [Category("Setting"),
        Description("Index of the applicable property")]
        public int Index
        {
            get
            {
                return GetValue(ValueId_Index).IntValue;
            }
            set
            {
                SetValue(ValueId_Index, value);
            }
        }

        [Category("Setting"),
        Description("Value. (several possible type)")]
        public EmbValue Value
        {
            get
            {
                return GetValue(ValueId_Value);
            }
            set
            {
                SetValue(ValueId_Value, value);
            }
        }
    }
}
