using System;

namespace LanvaVan.Shared
{
    /// <summary>
    /// One saved earlier version of a procedure, as listed in the procedure's repository: its
    /// text, the time stamp it is kept under, its remarks and the instrument it was made for.
    /// Summaries sort by time stamp; two summaries are equal when they describe the same version
    /// (same time stamp, text and instrument), so a summary from one list finds its equal in
    /// another.
    /// </summary>
    [Serializable]
    public class ProcedureDescriptionSummary : IComparable<ProcedureDescriptionSummary>
    {
        private readonly string _text;
        private readonly DateTime _timeStamp;
        private readonly string[] _remarks;
        private readonly string _instrument;
        private readonly string _instrumentDescription;

        public ProcedureDescriptionSummary(string text, DateTime timeStamp, string[] remarks, string instrument, string instrumentDescription)
        {
            _text = text;
            _timeStamp = timeStamp;
            _remarks = remarks;
            _instrument = instrument;
            _instrumentDescription = instrumentDescription;
        }

        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// The key of the version in the procedure's repository.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        public string[] Remarks
        {
            get { return _remarks; }
        }

        public string Instrument
        {
            get { return _instrument; }
        }

        public string InstrumentDescription
        {
            get { return _instrumentDescription; }
        }

        public int CompareTo(ProcedureDescriptionSummary other)
        {
            if (other == null)
                return 1;
            return _timeStamp.CompareTo(other._timeStamp);
        }

        public override bool Equals(object obj)
        {
            ProcedureDescriptionSummary other = obj as ProcedureDescriptionSummary;
            if (other == null)
                return false;
            return _timeStamp == other._timeStamp
                && string.Equals(_text, other._text)
                && string.Equals(_instrument, other._instrument);
        }

        public override int GetHashCode()
        {
            return _timeStamp.GetHashCode();
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
