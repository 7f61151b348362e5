using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BRILATO
{
    /// <summary>
    /// The user's settings of one controller, kept as a data contract in the file
    /// "BRILATO.&lt;serial&gt;.xml" of the hardware setup folder: its name and when a temperature
    /// counts as stable on the setpoint.
    /// </summary>
    [DataContract]
    public class BrilatoThermoControllerHardwareSetup
    {
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Deviation from the setpoint that still counts as on the setpoint.
        /// </summary>
        [DataMember]
        public double Tolerance { get; set; }
        /// <summary>
        /// Time the temperature has to stay within the tolerance.
        /// </summary>
        [DataMember]
        public TimeSpan TimeOnSetpoint { get; set; }
        /// <summary>
        /// Time waited after that before the temperature is reported stable.
        /// </summary>
        [DataMember]
        public TimeSpan EquilibrationTime { get; set; }

        /// <summary>
        /// Reads on a worker thread; missing files and bad data surface as faults of the returned
        /// task.
        /// </summary>
        public static Task<BrilatoThermoControllerHardwareSetup> Load(string fileName)
        {
            return Task.Run<BrilatoThermoControllerHardwareSetup>(() =>
            {
                var serializer = new DataContractSerializer(typeof(BrilatoThermoControllerHardwareSetup));
                using (var stream = System.IO.File.OpenRead(fileName))
                {
                    return (BrilatoThermoControllerHardwareSetup)serializer.ReadObject(stream);
                }
            });
        }
    }
}
