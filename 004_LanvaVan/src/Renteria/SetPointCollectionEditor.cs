/*
 * A designer collection editor that lets users add only HEISetpointDac164 items, because
 * CreateNewItemTypes returns the single-type array built in the constructor.
 */
using System;
using System.ComponentModel.Design;

namespace LanvaVan.Renteria
{
    public class SetPointCollectionEditor : CollectionEditor
    {
        public SetPointCollectionEditor(Type type)
            : base(type)
        {
            // create the array containing all available datatypes
            _types = new[] {typeof (HEISetpointDac164)};
        }

        #region overrides

        protected override Type[] CreateNewItemTypes()
        {
            return _types;
        }

        #endregion

        #region fields

        private readonly Type[] _types;

        #endregion
    }
}
