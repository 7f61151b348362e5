/*
 * A serializable DataTable whose serialization constructor and GetObjectData pass on a new
 * StreamingContext built from only the incoming context's State, leaving out its additional
 * context object.
 */
using System;
using System.Data;
using System.Runtime.Serialization;


namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    public class MultiParamDataTable : DataTable
    {
        #region Constructor

        public MultiParamDataTable()
        { }

        protected MultiParamDataTable(SerializationInfo info, StreamingContext context)
            : base(info, new StreamingContext(context.State))
        {
        }
        #endregion

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, new StreamingContext(context.State));
        }
    }
}
