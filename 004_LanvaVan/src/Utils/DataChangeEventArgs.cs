using System;

namespace LanvaVan.Utils {

    /// <summary>
    /// Carries any changed object. Data is null with the parameterless constructor and can be
    /// replaced later.
    /// </summary>
    public class DataChangeEventArgs : EventArgs {
        private object _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DataChangeEventArgs"/> class.
        /// </summary>
        /// <param name="changedData">The changed data.</param>
        public DataChangeEventArgs(object changedData) {
            _data = changedData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataChangeEventArgs"/> class.
        /// </summary>
        public DataChangeEventArgs()
            : this(null) {
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public object Data {
            get { return _data; }
            set { _data = value; }
        }
    }

}
