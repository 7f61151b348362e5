/*
 * Hosts in one flow panel the controls that run-time behaviors ask for. Behaviors create controls
 * by type and add them either inline or in a floating window of their own. They also show or hide
 * named value boxes and buttons, which are looked up by Name. Showing a name again therefore
 * reuses and updates the existing control instead of adding a second one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils.Controls;

namespace Start
{
    /// <summary>
    /// The measurement tab's panel for what the realtime behaviors show during a run: the panels
    /// they create (IRealtimeDisplay) and the boxed values and buttons of the manual control
    /// (IAutolabManualControl), side by side.
    /// </summary>
    public class RealtimeDisplay : FlowLayoutPanel, IRealtimeDisplay, IAutolabManualControl
    {
        public Control CreateControl(Type controlType)
        {
            // The type needs a public parameterless constructor, or Activator throws.
            return (Control)Activator.CreateInstance(controlType);
        }

        public void AddControl(Control control, bool visible, bool floating, string title)
        {
            if (title != null)
                control.Text = title;
            control.Visible = visible;
            // A floating control gets a new form owned by this panel, shown without blocking and
            // titled with the control's text.
            if (floating)
                new Form { Text = control.Text, Controls = { control } }.Show(this);
            else
                Controls.Add(control);
        }

        public void RemoveControl(Control control)
        {
            // Only a floating form made by AddControl is closed, never the form this panel sits
            // in; the control is then removed from whatever parent it has.
            if (control.Parent is Form form && form != FindForm())
                form.Close();
            control.Parent?.Controls.Remove(control);
        }

        public BoxedDVMDisplay ShowBoxedDisplay(string name, string label, string unit, double value, int nrOfSignificantDigits)
        {
            var display = Controls.OfType<BoxedDVMDisplay>().FirstOrDefault(c => c.Name == name);
            if (display == null)
                Controls.Add(display = new BoxedDVMDisplay { Name = name, Label = label, Units = new[] { unit } });
            // Label and unit are set only when the box is created; later calls with the same name
            // change only the value.
            display.Value = value;
            return display;
        }

        public void HideBoxedDisplay(BoxedDVMDisplay display)
        {
            Controls.Remove(display);
        }

        public Button ShowBoxedButton(string name, string label)
        {
            var button = Controls.OfType<Button>().FirstOrDefault(c => c.Name == name);
            if (button == null)
                Controls.Add(button = new Button { Name = name, Text = label, AutoSize = true });
            return button;
        }

        public void HideBoxedButton(string name)
        {
            // RemoveByKey matches the Name given in ShowBoxedButton.
            Controls.RemoveByKey(name);
        }
    }
}
