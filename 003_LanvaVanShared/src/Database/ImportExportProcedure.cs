/*
 * File dialogs that move ProcedureDescription objects to and from disk. Export shows a save dialog
 * and, on OK, writes the procedure to the chosen path through
 * ProcedureDescriptionDatabase.SaveProcedureDescription. Import shows a multi-select open dialog
 * and loads each chosen file with ProcedureDescription.Load, collecting the files that fail on a
 * version mismatch instead of stopping. Procedure and data use the same extension, so they differ
 * only in the labels shown.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Shared.Database
{
    public class ImportExportProcedure
    {
        public const string S_PROCEDURE_EXTENSION = ".nox";
        public const string S_DATA_EXTENSION = ".nox";

        /// <summary>
        /// Saves with the procedure label and suggests the procedure's current file name, unlike
        /// ExportData, which suggests its Text.
        /// </summary>
        public System.Windows.Forms.DialogResult ExportDataLatestDirectory(ProcedureDescription procedure, string title)
        {
            return ExportUserDirectory(procedure, title, S_PROCEDURE_EXTENSION, Properties.Resources.Procedure);
        }

        public static System.Windows.Forms.DialogResult ExportData(ProcedureDescription procedure, string title)
        {
            return Export(procedure, title, S_DATA_EXTENSION, Properties.Resources.Data);
        }

        private System.Windows.Forms.DialogResult ExportUserDirectory(ProcedureDescription procedure, string title, string extension, string type)
        {
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Title = title;
            // The filter string holds pairs of a display text and a pattern separated by '|': the
            // typed entry first, then an entry for all files.
            saveFile.Filter = type + " " + Properties.Resources.Files.ToLower() + " (*" + extension + ")|*" + extension + "|" + Properties.Resources.AllFiles + " (*.*)|*.*";
            // Only the name part of the stored path is suggested, so the dialog opens without the
            // procedure's old directory.
            saveFile.FileName = System.IO.Path.GetFileName(procedure.FileName);
            System.Windows.Forms.DialogResult res = saveFile.ShowDialog();
            // Any result other than OK saves nothing and is returned as is, so the caller can tell
            // a cancel from a save.
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                ProcedureDescriptionDatabase.SaveProcedureDescription(procedure, saveFile.FileName);
            }
            return res;
        }

        private static System.Windows.Forms.DialogResult Export(ProcedureDescription procedure, string title, string extension, string type)
        {
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Title = title;
            saveFile.Filter = type + " " + Properties.Resources.Files.ToLower() + " (*" + extension + ")|*" + extension + "|" + Properties.Resources.AllFiles + " (*.*)|*.*";
            // Suggests the procedure's Text as the file name rather than its stored path.
            saveFile.FileName = procedure.Text;
            System.Windows.Forms.DialogResult res = saveFile.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                ProcedureDescriptionDatabase.SaveProcedureDescription(procedure, saveFile.FileName);
            }
            return res;
        }

        public static List<ProcedureDescription> ImportProcedures(string title, ProcedureDescription.ConvertMethodDelegate convertMethod, out List<string> mismatchList)
        {
            return Import(title, S_PROCEDURE_EXTENSION, Properties.Resources.Procedure, convertMethod, out mismatchList);
        }

        public static List<ProcedureDescription> ImportData(string title, ProcedureDescription.ConvertMethodDelegate convertMethod, out List<string> mismatchList)
        {
            return Import(title, S_DATA_EXTENSION, Properties.Resources.Data, convertMethod, out mismatchList);
        }

        private static List<ProcedureDescription> Import(string title, string extension, string type, ProcedureDescription.ConvertMethodDelegate convertMethod, out List<string> mismatchList)
        {
            // The out list must be assigned before any return, so a cancelled dialog yields two
            // empty lists.
            mismatchList = new List<string>();
            List<ProcedureDescription> procedures = new List<ProcedureDescription>();
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.Multiselect = true;
            openFile.Title = title;
            openFile.Filter = Properties.Resources.FilterNox;
            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The overload creates a new mismatch list of its own, which replaces the one
                // assigned above.
                return Import(new List<string>(openFile.FileNames), convertMethod, out mismatchList);
            }
            return procedures;
        }

        /// <summary>
        /// Loads the files in the given order and returns only the procedures that loaded. An empty
        /// list gives two empty results. Any exception other than a version mismatch leaves the
        /// method, and the procedures loaded so far are lost.
        /// </summary>
        public static List<ProcedureDescription> Import(List<string> fileNames, ProcedureDescription.ConvertMethodDelegate convertMethod, out List<string> mismatchList)
        {
            List<ProcedureDescription> procedures = new List<ProcedureDescription>();
            mismatchList = new List<string>();
            foreach (string fileName in fileNames)
            {
                try
                {
                    procedures.Add(ProcedureDescription.Load(fileName, false, convertMethod, null));
                }
                catch (ProcedureDescriptionVersionMismatchException)
                {
                    // A file with a version mismatch is recorded by its path and skipped, so the
                    // remaining files still load.
                    mismatchList.Add(fileName);
                }
            }
            return procedures;
        }
    }
}
