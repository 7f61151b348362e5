/*
 * Holds FormDataStorage2 objects in a CollectionBase list and finds them by Name, the name of the
 * control each one tracks. Add rejects an entry whose name is already present, and the string and
 * object indexers do the same linear, case-sensitive search.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Controls
{
    public class FormDataStorage2Collection : CollectionBase
    {
        public int Add(FormDataStorage2 formDatastore)
        {
            // Names compare case-sensitively, so "Main" and "main" can both be added; a store
            // whose Control was cleared has an empty Name, and only one such store fits.
            if (Contains(formDatastore.Name))
            {
                // The exception leaves the collection unchanged.
                throw new ArgumentException(string.Format("Control with name '{0}' already exists in the collection", formDatastore.Name));
            }
            return List.Add(formDatastore);
        }

        public void AddRange(FormDataStorage2Collection formDataStorageCollection)
        {
            foreach (FormDataStorage2 store in formDataStorageCollection)
            {
                // Stops at the first duplicate, and the stores added before it stay in place.
                Add(store);
            }
        }

        public FormDataStorage2 this[int index]
        {
            get
            {
                return List[index] as FormDataStorage2;
            }
            set
            {
                // Assigning by index skips the duplicate-name check.
                List[index] = value;
            }
        }

        [XmlIgnore]
        public FormDataStorage2 this[string controlName]
        {
            get
            {
                foreach (FormDataStorage2 fds in this)
                {
                    // Returns the first match, or null when none matches.
                    if (fds.Name.Equals(controlName))
                    {
                        return fds;
                    }
                }
                return null;
            }
        }

        [XmlIgnore]
        public FormDataStorage2 this[object control]
        {
            get
            {
                // Anything that is not a Control, including null, gives null.
                if (control is Control)
                {
                    return this[((Control)control).Name];
                }
                return null;
            }
            // Values assigned through this indexer are discarded.
            set
            {
            }
        }

        public bool Contains(string controlName)
        {
            if (this[controlName] != null)
            {
                return true;
            }
            return false;
        }

        public bool Contains(Control control)
        {
            // Uses the control's current Name, so a control renamed after its store was added is
            // no longer found.
            return Contains(control.Name);
        }
    }
}
