/*
 * Represents the software side of an instrument in the host object tree. It holds a reference to
 * its owning HEI and two property collections, raw and calculated, which start empty. It has no
 * embedded counterpart of its own, so the object it creates for the embedded side is an
 * ENullObject. On release it disconnects the connected properties in both collections and then
 * lets base clean up. Its role URI comes from the parent, so the parent must be set before the URI
 * is requested.
 */
namespace LanvaVan.Renteria
{


    using System;
    using System.ComponentModel;
    using System.Design;
    using System.Windows.Forms.Design;
    using LanvaVan.Utils;
    using System.Drawing.Design;


    /// <summary>
    /// Energy Interface Software
    /// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HEISo : HEIObjectBase
	{
        #region constructors
        /// <summary>
        /// protected for serializer access
        /// </summary>
        protected HEISo() : this(null) { }

        /// <summary>
        /// Constructor for the EInSof class which specifies the Owner Instrument
        /// </summary>
        /// <param name="parent">The parent of the EInSoComponent</param>
		public HEISo (HEI parent) 
		{
            // The parent may be null, since the serializer constructor passes null; GetRoleUri
            // then throws.
            Parent = parent;
            HRawPropertyCollection = new HRawPropertyCollection();
            HCalcPropertyCollection = new HCalcPropertyCollection();
		}
        #endregion

        #region HObjectBase overrides
        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
          // The embedded slot gets a null object rather than a live embedded counterpart.
          return new ENullObject();
        }

        protected override void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            base.CreateSubComponents(fcl);
        }

        protected override void ReleaseSubComponents()
        {
            // Calculated properties are released before raw ones, and only those still connected
            // are touched, so properties that never connected are skipped.
            foreach (HCalcProperty property in HCalcPropertyCollection)
            {
                if(property.IsConnected)
                {
                    property.ReleaseConnection();
                }
            }

            foreach (HRawProperty property in HRawPropertyCollection)
            {
                if (property.IsConnected)
                {
                    property.ReleaseConnection();
                }
            }
            // Base release runs last, after the connections of all properties in both collections
            // have been dropped.
            base.ReleaseSubComponents();
        }
        #endregion HObjectBase overrides

        #region public properties
        /// <summary>
        /// Returns the instrument which owns this EinSof
        /// </summary>
        public HEI Parent { get; private set; }

        /// <summary>
        /// The instrument's input properties
        /// </summary>
        [Editor(typeof(HRawPropertyCollectionEditor), typeof(UITypeEditor))]
        [Obsolete("To be removed")]
        public HRawPropertyCollection HRawPropertyCollection { get; private set; }

        /// <summary>
        /// The instrument's calculated properties
        /// </summary>
        [Obsolete("To be removed")]
        public HCalcPropertyCollection HCalcPropertyCollection { get; private set; }

        #endregion public properties

        #region protected methods

        protected override string GetRoleUri()
        {
            if (Parent == null)
            {
                // Thrown on purpose, because without a parent there is no role URI to derive.
                throw new System.NullReferenceException("EISo parent == null");
            }
            return Parent.RoleUri;
        }

        #endregion protected methods

    } // class HEISo

} // namespace LanvaVan.Autolab
