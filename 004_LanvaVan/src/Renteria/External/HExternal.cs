#region using

using System.Collections.Generic;
using LanvaVan.Renteria.Apk;

#endregion

namespace LanvaVan.Renteria.External
{
    /// <summary>
    /// Represents the external box module in the Autolab hardware.
    /// </summary>
    [System.Serializable]
    public class HExternal : HRenteriaModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HExternal"/> class.
        /// </summary>
        public HExternal()
            : this(0)
        { }

        /// <summary>
        /// Only properties passed to Add are kept here; Add ignores a second Add of the same
        /// instance, so each property is connected at most once per connection.
        /// </summary>
        private readonly List<HExternalProperty> HExternalProperties = new List<HExternalProperty>();


        /// <summary>
        /// Initializes a new instance of the <see cref="HExternal"/> class at a certain index.
        /// </summary>
        /// <param name="index">The index.</param>
        public HExternal(int index)
            : base(index)
        {

        }

        /// <summary>
        /// Called after a property has been changed from its default value.
        /// </summary>
        protected override void OnInitialize()
        {
        }


        /// <summary>
        /// Set only by CreateEmbeddedObject and cleared by ReleaseConnection, so it is null while
        /// the module is not connected.
        /// </summary>
        private FunctionCallLayer FCL
        {
            get; set;
        }

        /// <summary>
        /// Add a specific property
        /// </summary>
        /// <param name="externalProperty">A <see cref="HExternalProperty"/>, an instance of the object class HLEDProperty, AIProperty, AOProperty </param>
        public void Add(HExternalProperty externalProperty)
        {
            // A duplicate Add is a no-op, so the property's Parent and connection are not touched
            // twice.
            if (!HExternalProperties.Contains(externalProperty))
            {
                // Parent is set before connecting so the property can reach this module while it
                // creates its embedded object.
                externalProperty.Parent = this;
                // When not connected, the property is only stored; CreateSubComponents connects it
                // later with the FCL given at connect time.
                if (IsConnected)
                {
                    externalProperty.CreateOrAddRefEmbObject(true, FCL);
                }
                HExternalProperties.Add(externalProperty);
            }
        }

        /// <summary>
        /// Removes the specified external property from the external module
        /// </summary>
        /// <param name="externalProperty">A <see cref="HExternalProperty"/> insatnce of the object, LEDProperty, AIProperty, CIProperty, CIProperty or AOProperty class.</param>
        public void Remove(HExternalProperty externalProperty)
        {
            // Removing a property that was never added does nothing, including leaving its Parent
            // unchanged.
            if (HExternalProperties.Contains(externalProperty))
            {
                HExternalProperties.Remove(externalProperty);

                // Only a connected module holds a connection on the property, so releasing it
                // otherwise would unbalance the reference count.
                if (IsConnected)
                {
                    externalProperty.ReleaseConnection();
                }

                externalProperty.Parent = null;

            }
        }

        /// <summary>
        /// Gets a list of the embeddeded external modules properties. Like the <see cref="P:AIProperty"/> the <see cref="P:AOProperty"/> the <see cref="P:CIProperty"/> or <see cref="P:AOProperty"/>.
        /// </summary>
        public IEnumerable<HExternalProperty> ExternalProperties
        {
            get
            {
                // Yields one item at a time over the live list, so callers cannot change the list,
                // and calling Add or Remove while iterating throws.
                foreach (HExternalProperty externalProperty in HExternalProperties)
                {
                    yield return externalProperty;
                }

            }
        }


        /// <summary>
        /// Gets the module type
        /// </summary>
        public override RenteriaModule RenteriaModule
        {
            get { return LanvaVan.Renteria.RenteriaModule.External; }
        }

        /// <summary>
        /// Returns the module role of the external opject;
        /// </summary>
        /// <returns>ModuleRole.External</returns>
        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.External;
        }

        /// <summary>
        /// Creates the embedded object.
        /// </summary>
        /// <param name="fcl">The FCL.</param>
        /// <returns>
        /// The external class itself as an embeddeded object
        /// </returns>
        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            // The FCL is kept for properties added later while connected; the module itself has no
            // embedded counterpart, hence the null object.
            FCL = fcl;
            return new ENullObject();
        }

        /// <summary>
        /// Releases the embedded object.
        /// </summary>
        public override int ReleaseConnection()
        {
            // The base release runs first, which is expected to release the sub components while
            // FCL is still set; FCL is cleared after.
            int res = base.ReleaseConnection();
            FCL = null;
            return res;
        }

        /// <summary>
        /// Creates the embedded sub components.
        /// </summary>
        /// <param name="fcl">The FCL.</param>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            base.CreateSubComponents(fcl);
            // Properties are connected after the base sub components, mirroring
            // ReleaseSubComponents, which releases them first.
            HExternalProperties.ForEach(ep => ep.CreateOrAddRefEmbObject(true, fcl));
        }

        /// <summary>
        /// Release the embedded sub components.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            // Reverse order of CreateSubComponents: properties are released before the base
            // components they may rely on.
            HExternalProperties.ForEach(ep => ep.ReleaseConnection());
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// External module does not support Handle Not Supported Exception will be thrown
        /// </summary>
        public override int Handle
        {
            get
            {
                // The module has no embedded handle of its own, so any caller reading Handle must
                // not treat HExternal like other modules.
                throw new System.NotSupportedException("No handle for HExternal instances");
            }
        }
    }
}
