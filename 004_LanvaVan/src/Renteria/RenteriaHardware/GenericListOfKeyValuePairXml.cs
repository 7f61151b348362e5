/*
 * List editor for arrays of KeyValuePairXml entries that offers bool, int, string and double pairs
 * as the item types to add. An array is copied into a list for the base editor, and the edited
 * list is copied back into a new array. Any other value is passed straight to the base editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class GenericListOfKeyValuePairXml : LanvaVan.Utils.ComponentModel.GenericListEditorBase
    {
        public GenericListOfKeyValuePairXml()
            : base()
        {
            Types.Add(typeof(KeyValuePairXml<bool>));
            Types.Add(typeof(KeyValuePairXml<int>));
            Types.Add(typeof(KeyValuePairXml<string>));
            Types.Add(typeof(KeyValuePairXml<double>));
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Array values take the copy path; anything else falls through to the base editor
            // unchanged.
            KeyValuePairXml[] list = value as KeyValuePairXml[];
            if (list != null)
            {
                List<KeyValuePairXml> editList = new List<KeyValuePairXml>();
                editList.AddRange(list);
                IList returnVal = base.EditValue(context, provider, editList) as IList;
                // A new array sized from the returned list, so entries added or removed in the
                // editor change its length.
                KeyValuePairXml[] arr = new KeyValuePairXml[returnVal.Count];
                int index = 0;
                foreach (KeyValuePairXml kvp in returnVal)
                {
                    arr[index++] = kvp;
                }
                return arr;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
