/*
 * A design-time collection editor that lets a property grid add either plain or indexed SCPI
 * commands to a command collection.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Scpi {
    public class ScpiCommandCollectionEditor : CollectionEditor {
        public ScpiCommandCollectionEditor(Type type)
            : base(type) {
            ArrayList alTypes = new ArrayList();
            alTypes.Add(typeof(ScpiCommand));
            alTypes.Add(typeof(ScpiIndexedCommand));
            this.types = (Type[])(alTypes.ToArray(typeof(Type)));
        }

        /// <summary>
        /// The editor calls this to list the types it offers when a new item is added.
        /// </summary>
        protected override Type[] CreateNewItemTypes() {
            return types;
        }
        private readonly Type[] types;
    }
}
