/*
 * Wraps a DeviceSpecification and exposes its name and a serial number cleaned so it can serve as
 * a dictionary key and as part of a setup file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BRILATO
{
    public class BrilatoDevice
    {
        private readonly DeviceSpecification specification;

        public BrilatoDevice(DeviceSpecification specification)
        {
            this.specification = specification;
            this.SerialNumber = BrilatoToNovaSerial(specification.SerialNumber);
            this.Name = specification.Name;
        }

        public DeviceSpecification Device
        {
            get { return specification; }
        }

        public string SerialNumber { get; private set; }
        public string Name { get; set; }

        /// <summary>
        /// Removes every character the platform forbids in file names, e.g. "AB/12" becomes "AB12";
        /// null or empty input yields an empty string.
        /// </summary>
        private static string BrilatoToNovaSerial(string serial)
        {
            if (string.IsNullOrEmpty(serial)) { return string.Empty; }
            HashSet<char> invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());            
            return new string(serial.Where(c => !invalidChars.Contains(c)).ToArray());
        }
    }
}
