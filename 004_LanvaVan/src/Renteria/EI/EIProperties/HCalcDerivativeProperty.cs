using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.EI.EIProperties
{
    /// <summary>
    /// This class provides the first derivative of data. Currently, only dY/dX is supported. This class requires an x and
    /// a y property. For that purpose, the SourceProperties list has to contain two HCalcProperty instances, the first one 
    /// represents y and the second one x.
    /// </summary>
    [Serializable()]
    public class HCalcDerivativeProperty:HCalcEmbeddedProperty, IReconstructable
    {
        private HCalcDerivativeProperty()
        { }

        /// <summary>
        /// Creates a new derivative property
        /// </summary>
        /// <param name="y">The property that should be derived</param>
        /// <param name="x">The variable of the derivative</param>
        /// <param name="name">The role URI</param>
        /// <param name="unit">The Unit</param>
        public HCalcDerivativeProperty(HCalcProperty y, HCalcProperty x, string name, string unit)
            : base(null, name, unit)
        {
            // The order matters: index 0 is read as y and index 1 as x.
            this.SourceProperties.Add(y);
            this.SourceProperties.Add(x);
        }

        /// <summary>
        /// Used for deserialization.
        /// </summary>
        protected HCalcDerivativeProperty(SerializationInfo info, StreamingContext context) : base(info, context) 
        { }

        /// <summary>
        /// Creates all sub properties and the the EObjectBase and sets its ReleaseBehavior properly.
        /// </summary>
        /// <param name="fcl">The FCL</param>
        /// <returns>The status.</returns>
        public override int CreateTheEmbObject(FunctionCallLayer fcl)
        {
            // Sub components must exist first, because CreateEmbeddedObject throws when a source
            // has no EObjectBase.
            this.CreateSubComponents(fcl);
            this.EObjectBase = this.CreateEmbeddedObject(fcl);
            return 1;
        }

        /// <summary>
        /// Performs the differentiation step by creating an ECalcProperty.
        /// </summary>
        /// <param name="fcl">The FCL</param>
        /// <returns>The new EObjectBase</returns>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            HCalcProperty y = this.SourceProperties[0] as HCalcProperty;
            HCalcProperty x = this.SourceProperties[1] as HCalcProperty;

            if (y == null || y.EObjectBase == null
               || x == null || x.EObjectBase == null)
                throw new InvalidOperationException("Create embedded source properties first.");

            // Time properties pass the handle of their raw property instead of their own.
            int yhandle = (y is HCalcPropertyTime) ? y.HRawProperty.Handle : y.Handle;
            int xhandle = (x is HCalcPropertyTime) ? x.HRawProperty.Handle : x.Handle;

            int internalHandle = 0;

            // first derivative
            object[] args = { yhandle, xhandle, internalHandle };
            fcl.CallEmbeddedFunction(FGH.EI.GroupId, FGH.EI.FunctionId.CreateCalcDerivative, ref args);
            // The embedded call writes the new handle back into the third argument. A handle of
            // zero means no object was created, so null is returned.
            internalHandle = (int)args[2];
            if (internalHandle == 0) return null;
            return new ECalcProperty(internalHandle, fcl);
        }

        /// <summary>
        /// Returns the role URI of a derivative property.
        /// </summary>
        /// <returns>Role URI</returns>
        protected override string GetRoleUri()
        {
            // The name given to the constructor serves as the role URI.
            return this.Name;
        }

        /// <summary>
        /// Used to recreate a property after persistence. 
        /// </summary>
        /// <param name="renteria">The renteria</param>
        /// <returns>A copy of this property</returns>
        public HEIObjectBase Reconstruct(TheRenteria renteria)
        {
            // The role URI has the form "yRole'xRole", so splitting on the apostrophe must give
            // exactly two parts. For example, "I'E" gives "I" and "E". A source role URI that
            // itself contains an apostrophe makes this check fail.
            string[] uris = this.RoleUri.Split('\'');
            if (uris.Length != 2)
                throw new InvalidOperationException("Illegal role URI for derivative property.");

            if (!(renteria.ContainsObjectWithRoleUri(uris[0]) && renteria.ContainsObjectWithRoleUri(uris[1])))
                throw new InvalidOperationException("Source properties not found by role URIs.");

            HCalcProperty y = renteria.FindObjectWithRoleUri(uris[0]) as HCalcProperty;
            HCalcProperty x = renteria.FindObjectWithRoleUri(uris[1]) as HCalcProperty;
            if (y == null || x == null)
                throw new InvalidOperationException("Source properties are not of type HCalcProperty.");

            // The name and unit are rebuilt from the found sources rather than copied from this
            // instance. For example, units "A" and "V" give "A/V".
            string roleUri = String.Format("{0}'{1}", y.RoleUri, x.RoleUri);
            string unit = String.Format("{0}/{1}", y.Unit, x.Unit);

            return new HCalcDerivativeProperty(y, x, roleUri, unit);
        }
    }
}
