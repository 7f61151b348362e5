using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Editing;

namespace LanvaVan.Shared.Windower
{
    /// <summary>
    /// Analysis editor of the signal windower: shows the configuration of the command (the
    /// boundaries, the windowing type and the distinct option) and runs the command again after
    /// each change.
    /// </summary>
    public class WindowerEditorControl : AnalysisEditorUserControl
    {
        private readonly SignalWindowerCommand _windower;
        private readonly PropertyGrid _propertyGrid = new PropertyGrid();

        public WindowerEditorControl(SignalWindowerCommand windower)
            : base(windower)
        {
            _windower = windower;
            _propertyGrid.Dock = DockStyle.Fill;
            _propertyGrid.ToolbarVisible = false;
            _propertyGrid.HelpVisible = false;
            _propertyGrid.BrowsableAttributes = new AttributeCollection(new CategoryAttribute("Configuration"));
            _propertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
            Controls.Add(_propertyGrid);
        }

        public override void Initialize()
        {
            _propertyGrid.SelectedObject = _windower;
            base.Initialize();
        }

        public override void DeInitialize()
        {
            _propertyGrid.SelectedObject = null;
            base.DeInitialize();
        }

        private void PropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Boundaries edited in place are assigned again, so their begin and end parameters
            // follow the list.
            if (e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor.Name == "Boundaries")
            {
                _windower.Boundaries = _windower.Boundaries;
            }
            OnValueChangedEvent(new ValueChangeEventArgs(e.ChangedItem.Value), true);
        }
    }
}
