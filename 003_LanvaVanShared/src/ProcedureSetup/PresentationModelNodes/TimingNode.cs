/*
 * Provides a read-only item node with no backing item, since null is passed to the base class. Its
 * text, tooltip and profile item ID are empty strings, and its value is null.
 */
namespace LanvaVan.Shared.ProcedureSetup.PresentationModelNodes
{
    internal class TimingNode : ItemNodeBase
    {
        internal TimingNode()
            : base(null)
        { }

        internal override string Text
        {
            get { return string.Empty; }
        }

        internal override bool ReadOnly
        {
            get { return true; }
        }

        internal override string BuildTextToolTip()
        {
            return string.Empty;
        }

        internal override object Value
        {
            get { return null; }
        }

        public override string ProfileItemID
        {
            get { return string.Empty; }
        }
    }
}
