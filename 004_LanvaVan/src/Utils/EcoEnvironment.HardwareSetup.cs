using System.IO;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Utils
{
    /// <summary>
    /// The hardware setup file of each instrument, in the hardware setup folder.
    /// </summary>
    public static partial class EcoEnvironment
    {
        /// <summary>
        /// Gets the hardware setup file of one instrument; the file need not exist yet.
        /// </summary>
        public static string GetHardwareSetupFileName(InstrumentId serial)
        {
            if (serial == null)
            {
                return HardwareSetupFileName();
            }
            string name = FilePath.FilterInvalidFileCharacters(serial.SerialUsedInternal);
            return Path.Combine(GetAllUsersApplicationDataHardwareSetupFolder(), "HardwareSetup." + name + ".xml");
        }

        /// <summary>
        /// Gets the hardware setup file of one instrument, with its folder made, ready to be
        /// written.
        /// </summary>
        public static string GetOrCreateHardwareSetupFileName(InstrumentId serial)
        {
            string fileName = GetHardwareSetupFileName(serial);
            FilePath.CreateFolderIfNotExists(fileName);
            return fileName;
        }
    }
}
