/*
 * Declares procedure control: Measure, Hold, Continue, Skip and Abort, file handling through Load,
 * Save, SaveAs and FileName, Clone, Edit, and the command and FRA command lists.
 */
using LanvaVan.Shared;

namespace LanvaVan.Renteria.Sdk
{
    public interface IProcedure
    {
        void Abort();
        void Edit();
        void Skip();
        ProcedureCommandList Commands { get; }
        void Continue();
        string FileName { get; set; }
        FraCommandList FraCommands { get; }
        void Hold();
        bool IsMeasuring { get; }
        IProcedure Load(string fileName);
        void Measure();
        void Save();
        void SaveAs(string fileName);
        IProcedure Clone();
    }
}
