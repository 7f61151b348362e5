using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace LanvaVan.Utils
{
    /// <summary>
    /// The program's environment: its main window, the switches set at start and the folders and
    /// files it keeps its data in. The folder getters make the folder when it is missing, so it
    /// can be written to; where that is not allowed they still give the path, and reading from or
    /// writing to it then fails where the caller does it.
    /// </summary>
    public static partial class EcoEnvironment
    {
        private const string HardwareSetupFolderName = "Hardware setup library";
        private const string HardwareSetupFile = "HardwareSetup.xml";

        /// <summary>
        /// Gets or sets the main window; dialogs use it as their owner. The start sets it before
        /// showing the window.
        /// </summary>
        public static Form MainForm { get; set; }

        /// <summary>
        /// Gets or sets whether modules and commands that are normally hidden are offered.
        /// </summary>
        public static bool ShowHiddenModules { get; set; }

        /// <summary>
        /// Gets whether the special key combination (Ctrl+Shift) is held right now; it opens the
        /// raw views of objects instead of their normal editors.
        /// </summary>
        public static bool IsSpecialKeyCombination()
        {
            Keys special = Keys.Control | Keys.Shift;
            return (Control.ModifierKeys & special) == special;
        }

        /// <summary>
        /// The folder name the program's data goes under: the program's name with the major and
        /// minor version of the entry assembly.
        /// </summary>
        private static string ApplicationFolderName
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                Version version = assembly.GetName().Version;
                return string.Format("LanvaVan {0}.{1}", version.Major, version.Minor);
            }
        }

        public static string GetUserLocalApplicationDataFolder()
        {
            return GetFolder(Environment.SpecialFolder.LocalApplicationData, ApplicationFolderName);
        }

        public static string GetAllUsersApplicationDataFolder()
        {
            return GetFolder(Environment.SpecialFolder.CommonApplicationData, ApplicationFolderName);
        }

        public static string GetAllUsersApplicationDataHardwareSetupFolder()
        {
            return GetFolder(Environment.SpecialFolder.CommonApplicationData, ApplicationFolderName, HardwareSetupFolderName);
        }

        public static string GetUserMyDocumentsFolder()
        {
            return GetFolder(Environment.SpecialFolder.Personal, ApplicationFolderName);
        }

        /// <summary>
        /// Gets the default hardware setup file.
        /// </summary>
        public static string HardwareSetupFileName()
        {
            return Path.Combine(GetAllUsersApplicationDataHardwareSetupFolder(), HardwareSetupFile);
        }

        public static string NovaReadyFileName()
        {
            return Path.Combine(GetAllUsersApplicationDataFolder(), "Ready.dat");
        }

        /// <summary>
        /// The second place the ready table is looked for: the user's own data folder.
        /// </summary>
        public static string NovaReadyFileNameAlternate()
        {
            return Path.Combine(GetUserLocalApplicationDataFolder(), "Ready.dat");
        }

        public static string NovaRegisteredFileName()
        {
            return Path.Combine(GetAllUsersApplicationDataFolder(), "Registered.dat");
        }

        private static string GetFolder(Environment.SpecialFolder root, params string[] parts)
        {
            string folder = Environment.GetFolderPath(root);
            foreach (string part in parts)
            {
                folder = Path.Combine(folder, part);
            }
            try
            {
                FilePath.CreateFolderIfNotExists(folder, false);
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            return folder;
        }
    }
}
