/*
 * Tree node for one registered default command, identified by its ViewData key. Its text comes
 * from resources, and each read of Command builds a new command through the factory. On opening,
 * the context menu gains either Hide or Unhide, depending on the current profile, and both write
 * to the manual profile. The favorites key is the key of the ViewData element.
 */
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    /// <summary>
    /// Class that contains commands. The commands are accessible thru a tree
    /// structure.
    /// </summary>
    public class DefaultCommandTreeNode : CommandTreeNode
    {
        /// <summary>
        /// The creator is only kept to be handed to clones; Command goes through
        /// DefaultCommandFactory.DefaultFromFactory.
        /// </summary>
        private DefaultCommandFactory.CommandCreator _creator;
        private string _viewData;

        /// <summary>
        /// Initializes a new instance of the DefaultCommandTreeNode Class.
        /// </summary>
        /// <param name="viewdata">string representing command</param>
        public DefaultCommandTreeNode(string viewdata, DefaultCommandFactory.CommandCreator creator)
        {
            Creator = creator;
            ViewData = viewdata;
            // The text comes from the ViewData resource, replaced by the element's resource ID
            // text when an element exists. If that second lookup returns null, the node still
            // falls back to the raw ViewData in red.
            string name = ViewDataElement.GetResourceString(ViewData);
            ViewDataElement vde = ViewDataElementHelper.FindViewDataElement(ViewData);
            if (vde != null)
                name = ViewDataElement.GetResourceString(vde.RecourceID);
            Text = name != null ? name : ViewData;
            ForeColor = (name == null) ? Color.Red : ForeColor;
            ToolTipText = ViewDataElement.GetResourceDescription(ViewData);
            // Name joins key and text, e.g. "Cmd" and "Run" give "Cmd+Run"; DefaultCommandsNodes
            // uses it as the collection key.
            Name = viewdata + "+" + Text;
            ContextMenuStrip.Opening += (sender, e) =>
                                            {
                                                // Both entries are removed first, so repeated
                                                // openings show exactly one entry that matches the
                                                // current visibility.
                                                ContextMenuStrip.Items.RemoveByKey("Hide");
                                                ContextMenuStrip.Items.RemoveByKey("Unhide");
                                                if (ProfileStack.Current.IsVisible(
                                                    ClassViewDataElement.Key))
                                                {
                                                    var item = new ToolStripMenuItem(
                                                        "Hide", null, Hide)
                                                                   {Name = "Hide"};
                                                    ContextMenuStrip.Items.Add(item);
                                                }
                                                else
                                                {
                                                    var item = new ToolStripMenuItem(
                                                        "Unhide", null, Unhide)
                                                                   {Name = "Unhide"};
                                                    ContextMenuStrip.Items.Add(item);
                                                }
                                                e.Cancel = false;
                                            };
        }

        private void Hide(object sender, System.EventArgs e)
        {
            Profile.Manual.HideItem(ClassViewDataElement.Key, true);
        }

        private void Unhide(object sender, System.EventArgs e)
        {
            Profile.Manual.UnhideItem(ClassViewDataElement.Key, true);
        }

        private DefaultCommandFactory.CommandCreator Creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        /// <summary>
        /// Gets and sets ViewData.
        /// </summary>
        public string ViewData
        {
            get { return _viewData; }
            private set { _viewData = value; }
        }

        /// <summary>
        /// Gets the ViewDataElement.
        /// </summary>
        public ClassViewDataElement ClassViewDataElement
        {
            // Looked up on every access; null when the element is missing or is not a class
            // element.
            get { return ViewDataElementHelper.FindViewDataElement(ViewData) as ClassViewDataElement; }
        }

        #region ICommandTreeNode Members

        /// <summary>
        /// Создает команду.
        /// </summary>
        public override ICommand Command
        {
            get { return DefaultCommandFactory.DefaultFromFactory(ViewData); }
        }

        public override CommandTreeNode Clone()
        {
            // The constructor sets only red or the default colour, so the clone copies ForeColor
            // to keep DarkSeaGreen and the like.
            return new DefaultCommandTreeNode(ViewData, Creator) { ForeColor = ForeColor };
        }

        public override string FavoritesKey
        {
            get
            {
                var element = ClassViewDataElement;
                // No element means no favorites key.
                return element != null ? element.Key : null;
            }
        }
        #endregion

    }
}
