using System.Windows.Forms;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Shared.ViewControllers
{
    /// <summary>
    /// The manual control view of the instrument (role "ManualControl") as the realtime behaviors
    /// use it: it shows extra values and buttons in boxes beside the PG display while a command
    /// runs.
    /// </summary>
    public interface IAutolabManualControl
    {
        /// <summary>
        /// Returns the box named <paramref name="name"/>, creating and showing it if it is not
        /// there yet, set to <paramref name="value"/>.
        /// </summary>
        BoxedDVMDisplay ShowBoxedDisplay(string name, string label, string unit, double value, int nrOfSignificantDigits);

        void HideBoxedDisplay(BoxedDVMDisplay display);

        /// <summary>
        /// Returns the button named <paramref name="name"/>, creating and showing it if it is not
        /// there yet.
        /// </summary>
        Button ShowBoxedButton(string name, string label);

        void HideBoxedButton(string name);
    }
}
