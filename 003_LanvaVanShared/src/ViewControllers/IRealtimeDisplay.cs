using System;
using System.Windows.Forms;

namespace LanvaVan.Shared.ViewControllers
{
    /// <summary>
    /// The view element (role RealtimeDisplay) that hosts the panels realtime behaviors need
    /// during a measurement: it creates a panel of the requested control type, shows it and
    /// removes it again.
    /// </summary>
    public interface IRealtimeDisplay
    {
        Control CreateControl(Type controlType);

        /// <param name="control">A panel made by CreateControl.</param>
        /// <param name="visible">Whether it is shown at once.</param>
        /// <param name="floating">Whether it gets a window of its own instead of a place in the display.</param>
        /// <param name="title">Caption of the panel; null keeps the control's own text.</param>
        void AddControl(Control control, bool visible, bool floating, string title);

        void RemoveControl(Control control);
    }
}
