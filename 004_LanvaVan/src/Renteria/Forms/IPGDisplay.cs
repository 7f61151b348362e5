/*
 * State that a PG display shows: mode, current range, bandwidth, iR compensation, cell switch,
 * booster and ECD flags, overload and oscillation flags, and potential and current values. Every
 * member is settable.
 */
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Forms
{
    public interface IPGDisplay
    {
        Mode PGStatMode { get; set; }
        CurrentRange SelectedCurrentRange { get; set; }
        bool ECD { get; set; }
        Bandwidth Bandwidth { get; set; }
        bool iRCompensation { get; set; }
        OnOff CellOnOff { get; set; }
        bool BoosterMode { get; set; }
        bool I_Overload { get; set; }
        bool V_Overload { get; set; }
        bool Oscillation { get; set; }
        bool AutoSelect { get; set; }
        double Potential { get; set; }
        double Current { get; set; }
    }
}
