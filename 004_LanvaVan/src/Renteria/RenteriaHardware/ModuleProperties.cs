using LanvaVan.Renteria.AutolabHardware;
namespace LanvaVan.Renteria.RenteriaHardware
{
    [System.Xml.Serialization.XmlInclude(typeof(SignalModuleProperties))]
    [System.Xml.Serialization.XmlInclude(typeof(Adc164ModuleProperties))]
    [System.Xml.Serialization.XmlInclude(typeof(Dac164ModuleProperties))]
    [System.Xml.Serialization.XmlInclude(typeof(DioModuleProperties))]
    [System.Xml.Serialization.XmlInclude(typeof(RenteriaModuleProperties))] 
    [System.Xml.Serialization.XmlInclude(typeof(FraModuleProperties))]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public abstract class ModuleProperties
    {
        #region Fields

        private ModuleProperties _parent = null;
        private string _role = string.Empty; 
        private string _description = "Description of the item.";
        private System.Version _version = new System.Version("0.0.0.0");

        #endregion

        #region Used by XML Serialization

        /// <summary>
        /// Protected parameterless constructor, needed by XML serialization of derived types.
        /// </summary>
        protected ModuleProperties() { }

        public abstract void Merge(object mergeObject);

        /// <summary>
        /// Virtual so that it doesn't show in the designer.
        /// </summary>
        public virtual string ItemRole
        {
            get 
            {
                return _role; 
            }
            set 
            {
                _role = value; 
            }
        }

        public string Description 
        { 
            get { return _description; }
            set { _description = value; }
        }

        #endregion

        #region Runtime configuration help

        public override string ToString()
        {
            return ItemRoleUri;
        }

        /// <summary>
        /// Use a standard .NET Version Type.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LanvaVan.Utils.ComponentModel.VersionTypeConverter))]
        [System.Xml.Serialization.XmlIgnore]
        public System.Version Version 
        { 
            get { return _version; }
            set { _version = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public string VersionAsString 
        { 
            get { return Version.ToString() ; }
            // XML carries the version as a string. A malformed string makes System.Version throw
            // during deserialization.
            set { Version = new System.Version(value); }
        }


        /// <summary>
        /// Set the parent of some object as "this"
        /// </summary>
        /// <param name="c"></param>
        protected void SetParent(ModuleProperties[] c)
        {
            if (c != null)
            {
                foreach (ModuleProperties ioi in c)
                {
                    ioi.Parent = this;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ModuleProperties Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }


        /// <summary>
        /// Find a module in a list of modules by its ItemRoleUri
        /// </summary>
        /// <param name="list"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        public static ModuleProperties FindModuleByItemRoleUri(ModuleProperties[] list, ModuleProperties module)
        {
            if (module == null)
                throw new System.ArgumentNullException("module");
            return FindModuleByItemRoleUri(list, module.ItemRoleUri);
        }

        /// <summary>
        /// Find a module in a list of modules by its ItemRoleUri
        /// </summary>
        /// <param name="list"></param>
        /// <param name="itemRoleUri"></param>
        /// <returns></returns>
        public static ModuleProperties FindModuleByItemRoleUri(ModuleProperties[] list, string itemRoleUri)
        {
            if (list == null)
                throw new System.ArgumentNullException("list");
            foreach (ModuleProperties mp in list)
                if (mp.ItemRoleUri.Equals(itemRoleUri))
                    return mp;
            return null;
        }

        /// <summary>
        /// Find a module in a list of modules by its ItemRole
        /// </summary>
        /// <param name="list"></param>
        /// <param name="itemRole"></param>
        /// <returns></returns>
        public static ModuleProperties FindModuleByItemRole(ModuleProperties[] list, string itemRole)
        {
            if (list == null)
                throw new System.ArgumentNullException("list");
            foreach (ModuleProperties mp in list)
                if (mp.ItemRole.Equals(itemRole))
                    return mp;
            return null;
        }

        /// <summary>
        /// Matches both module type and Index, so two identical instruments are told apart by
        /// Index.
        /// </summary>
        public static RenteriaModuleProperties FindModuleByRenteriaModule(ModuleProperties[] list, RenteriaModule module, int index)
        {
            if (list == null)
                throw new System.ArgumentNullException("list");
            foreach (ModuleProperties mp in list)
            {
                RenteriaModuleProperties amp = mp as RenteriaModuleProperties;
                if (amp != null)
                {
                    if (amp.RenteriaModule.Equals(module))
                        if (amp.Index.IntValue == index)
                            return amp;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the root for this ModuleProperty
        /// </summary>
        /// <returns></returns>
        public ModuleProperties GetRoot()
        {
            // Follows Parent links upward; a node without a parent is its own root.
            ModuleProperties parent = this;
            while (parent.Parent != null)
                parent = parent.Parent;
            return parent;
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsRoot
        {
            get { return (Parent == null); }
        }

        #endregion

        #region Helper methods to simplify merging, debugging, etc.

        /// <summary>
        /// Add a new item (of any type) to an array (of any type).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="newItem"></param>
        /// <returns></returns>
        internal static T[] AddItem<T>(T[] source, T newItem)
        {
            System.Collections.Generic.List<T> addedList = new System.Collections.Generic.List<T>();
            addedList.AddRange(source);
            addedList.Add(newItem);
            return addedList.ToArray();
        }

        /// <summary>
        /// Merges by position, not by role. Element i of src merges into element i of dst, and
        /// extra src elements are appended. The array returned may differ from dst, so callers must
        /// use it.
        /// </summary>
        internal static T[] MergeArrays<T>(T[] src, T[] dst) where T: ModuleProperties
        {
            int imax = src.Length;
            for (int i = 0; i < imax; i++)
            {
                T mp = src.GetValue(i) as T;
                if (i >= dst.Length)
                    dst = AddItem(dst, mp);
                else
                    (dst.GetValue(i) as T).Merge(mp);
            }
            return dst;
        }

        /// <summary>
        /// Allows the passing of some client specific debug arguments
        /// through the list of Modules defined. Descendants of Properties
        /// can override this method to receive "args".
        /// </summary>
        /// <param name="args"></param>
        /// <remarks>
        /// This method has been introduced to
        /// avoid the use of conditional compilation in some classes.
        /// The same goal could be achieved by "unsafe" casting, but
        /// this way is simpler.
        /// </remarks>
        internal virtual void foo(object[] args)
        {
        }

        #endregion

        #region ItemRoleUri ( contains Parent.ItemRole  + this.ItemRole )
        protected virtual string GetItemRoleUri()
        {
            return this.ItemRole;
        }

        /// <summary>
        /// Joins the roles from just below the root down to this node. For roles "Root", "Module",
        /// "Adc" this gives "Module.Adc", because the root's role is left out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ItemRoleUri
        {
            get
            {
                ModuleProperties node = Parent;
                string rv = GetItemRoleUri();
                while (node != null)
                {
                    if (node.IsRoot)
                        break;
                    rv = string.Format("{0}.{1}", node.GetItemRoleUri(), rv);
                    node = node.Parent;
                }
                return rv;
            }
        }
        #endregion
    }
}
