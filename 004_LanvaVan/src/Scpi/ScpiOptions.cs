/*
 * Holds user settings for SCPI work: script and command folders, the default command file, serial
 * port, baud rate and a query filter. They are stored as XML in the local application data folder.
 * TheAppOptions reads that file on every get and falls back to defaults when the file is absent.
 * It writes the file on every set, so edits to a returned instance persist only after that
 * instance is assigned back.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace LanvaVan.Scpi {
    [Serializable]
    [Obsolete("Hier moet wel iets anders voor komen",false)]
    public class ScpiOptions {
        private static readonly string _configPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private static readonly string _configFile = "ScpiOptions.xml";

        public ScpiOptions() {

        }

        /// <summary>
        /// The XML serializer skips read-only properties such as this one and Version, so they are
        /// never stored in the file.
        /// </summary>
        public string ConfigPath {
            get {
                return _configPath;
            }
        }

        public string ConfigFile {
            get {
                return _configFile;
            }
        }

        public string Version {
            get { return System.Windows.Forms.Application.ProductVersion; }
        }

        #region Private fields

        private string _scriptPath = @"S:\TestNew\SCPI\Scripts V5.6";
        private string _commandPath = @"S:\TestNew\SCPI\ScpiCommands";
        private string _defaultCommandFile = "CommonCommands.xml";
        private int _commPort = 1;
        private int _baudRate = 9600;
        private bool _showOnlyQueries = true;

        #endregion

        /// <summary>
        /// The editor attribute makes a property grid open a folder browser for this value.
        /// </summary>
        [Editor(typeof(FolderBrowser), typeof(UITypeEditor))]
        public string CommandPath {
            get { return _commandPath; }
            set { _commandPath = value; }
        }

        [Editor(typeof(FolderBrowser), typeof(UITypeEditor))]
        public string ScriptPath {
            get { return _scriptPath; }
            set { _scriptPath = value; }
        }

        /// <summary>
        /// Only the file name is kept: setting "dir\Common.xml" stores "Common.xml". The folder is
        /// held separately in CommandPath.
        /// </summary>
        [Editor(typeof(FileSelectionEditor), typeof(UITypeEditor))]
        public string DefaultCommand {
            get { return Path.GetFileName(_defaultCommandFile); }
            set { _defaultCommandFile = Path.GetFileName(value); }
        }

        public int Commport
        {
            get { return _commPort; }
            set { _commPort = value; }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public bool ShowOnlyQueries
        {
            get { return _showOnlyQueries; }
            set { _showOnlyQueries = value; }
        }

        #region Singleton

        public static ScpiOptions TheAppOptions {
            get {
                string configFile = _configPath + "\\" + _configFile;
                if (File.Exists(configFile))
                    return (ScpiOptions)XmlSerialize.Load(configFile, typeof(ScpiOptions));
                else
                    return new ScpiOptions();
            }
            set {
                XmlSerialize.Save(_configPath + "\\" + _configFile, value);
            }
        }

        #endregion
    }
}
