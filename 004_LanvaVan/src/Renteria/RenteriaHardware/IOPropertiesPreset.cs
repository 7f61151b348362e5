/*
 * Loads and saves lists of IOProperties presets as XML in the all-users hardware setup folder.
 * ExternalPresets.xml is only read, while ExternalUserPresets.xml is also written. Adding and
 * deleting each load the user list, change it, save it and then raise UserPresetChanged with the
 * new list. Read and write failures are traced, not thrown.
 */
using System.IO;
using System.Collections.Generic;

using LanvaVan.Utils;
using System;


namespace LanvaVan.Renteria.RenteriaHardware
{
	
	public static class IOPropertiesPreset
	{
        public static List<IOProperties> LoadPresetsPersistent()
		{
            String fileName = Path.Combine(EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), "ExternalPresets.xml");
            // A missing file means no presets, and an unreadable one also gives an empty list
            // here.
            if (!File.Exists(fileName))
            {
                return new List<IOProperties>();
            }
            else
            {
                return LoadPresets(fileName, new List<IOProperties>());
            }
			
		}

		public static List<IOProperties> LoadPresetsUser()
		{
			return LoadPresetsUser(new List<IOProperties>());
		}

        /// <summary>
        /// A missing file gives an empty list; a file that cannot be read gives onFailure.
        /// </summary>
		private static List<IOProperties> LoadPresetsUser(List<IOProperties> onFailure)
		{
            String fileName = Path.Combine(EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), "ExternalUserPresets.xml");
            if (!File.Exists(fileName))
            {
                return new List<IOProperties>();
            }
            else
            {
                return LoadPresets(fileName, onFailure);
            }
		}

        /// <summary>
        /// Any read or parse failure is logged and gives onFailure; with an empty list a corrupt
        /// file looks the same as no presets.
        /// </summary>
        private static List<IOProperties> LoadPresets(String fileName, List<IOProperties> onFailure)
        {
            try
            {
                return XmlSerialize.Load<List<IOProperties>>(fileName);
            }
            catch (Exception e)
            {
                EcoTrace.TraceError("Loading external presets {0} -> {1}", fileName, e);
                return onFailure;
            }
        }

		private static void SavePresetsUser(List<IOProperties> presets)
		{
            String fileName = Path.Combine(EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), "ExternalUserPresets.xml");
			SavePresets(presets, fileName);
		}

        private static void SavePresets(List<IOProperties> presets, String fileName)
        {
            String path = Path.GetFullPath(fileName);

            // Folder preparation and the write share one try block. A failure in either is traced
            // and swallowed, and the caller gets no signal.
            try
            {
                FilePath.CreateFolderIfNotExists(path);
                XmlSerialize.Save(fileName, presets);
            }
            catch (Exception e)
            {
                EcoTrace.TraceError("Saving external presets {0} -> {1}", fileName, e);
            }
        }

		public static void AddUserPreset(IOProperties preset)
		{
			// Passing null as onFailure makes an unreadable file stop the update, so the file
			// isn't overwritten by a list holding only this preset. A missing file still gives an
			// empty list, and the save then creates the file.
			List<IOProperties> presets = LoadPresetsUser(null);
			if (presets == null)
				return;

			// A preset is replaced only when both its Name text and its runtime type match.
			// Presets of different IOProperties subclasses can therefore share a name.
			presets.RemoveAll(delegate(IOProperties p)
			{
				return
					p.Name.StringValue.Equals(preset.Name.StringValue) &&
					p.GetType().Equals(preset.GetType());

			});
			presets.Add(preset);
			SavePresetsUser(presets);
			OnUserPresetChanged(presets);
		}

		public static void DeleteUserPreset(IOProperties preset)
		{
			List<IOProperties> presets = LoadPresetsUser(null);
			if (presets == null)
				return;

			presets.RemoveAll(delegate(IOProperties p)
			{
				return
					p.Name.StringValue.Equals(preset.Name.StringValue) &&
					p.GetType().Equals(preset.GetType());

			});
			SavePresetsUser(presets);
			OnUserPresetChanged(presets);
		}

		public static event EventHandler UserPresetChanged;

		private static void OnUserPresetChanged(List<IOProperties> presets)
		{
			// The updated list is passed as sender, so handlers cast sender to read it.
			if (UserPresetChanged != null)
				UserPresetChanged(presets, new System.EventArgs());				
		}
	}
}
