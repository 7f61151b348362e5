// Stand-in for the pX1000 module (pH/pX and temperature; an ATS module, type 8, its embedded object
// in group 27: create 0, release 1, get value 2, set value 3, keeping its mode, reference mode and
// module index as set) with a pH electrode and a temperature sensor in a steady solution: the
// electrode's potential (ideal Nernst slope, 0 V at pH 7) on ADC164 input ADC6 and the sensor's
// 10 mV per degC on ADC7, as the default setup wires them. Its EEPROM (read and written
// through the local device driver like the instrument's) holds the module's factory calibration:
// the digipot at mid scale, calibrated at 25 degC on the program's default points.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short Px1000Group = 27;
        // ATS module type of the pX1000, and the ADC164 channels of its pH and temperature outputs.
        private const long AtsPx1000 = 8;
        private const int AdcPx1000PhChannel = 5, AdcPx1000TemperatureChannel = 6;

        /// <summary>The solution: pH 5 at 25 degC.</summary>
        private const double SolutionPh = 5.0, SolutionTemperature = 25.0;

        private byte[] _px1000Eeprom;

        private void AddPx1000Functions()
        {
            AddCreate(Px1000Group, 0, 0);
            AddRelease(Px1000Group, 1);
            AddGetSet(Px1000Group, 2, 3);
        }

        /// <summary>The pH electrode's potential: -RT ln(10) / F per pH from 0 V at pH 7.</summary>
        private static double Px1000PhPotential()
        {
            double slope = 8.314462618 * (SolutionTemperature + 273.15) * Math.Log(10) / 96485.33212;
            return -slope * (SolutionPh - 7);
        }

        /// <summary>The temperature sensor's output: 10 mV per degC.</summary>
        private static double Px1000TemperatureOutput()
        {
            return SolutionTemperature / 100;
        }

        /// <summary>The pX1000's EEPROM image: header (revision, memory type, vendor as the
        /// instrument's, module type 8, batch, version 1.0, serial 1) and its layout version 0:
        /// digipot 128, calibration temperature 25 degC, the points pH 4, 7, 9 at 0.177, 0, -0.118
        /// V and seven unused (NaN).</summary>
        private byte[] Px1000Eeprom()
        {
            if (_px1000Eeprom != null)
                return _px1000Eeprom;
            byte[] e = new byte[128];
            e[2] = 18;
            e[5] = (byte)AtsPx1000;
            e[6] = 26;
            e[7] = 1;
            e[8] = 1;
            e[10] = 1;
            const int specific = 13;
            e[specific + 2] = 128;
            BitConverter.GetBytes(25f).CopyTo(e, specific + 3);
            float[,] points = { { 4f, 0.177f }, { 7f, 0f }, { 9f, -0.118f } };
            for (int i = 0; i < 10; i++)
            {
                BitConverter.GetBytes(i < 3 ? points[i, 0] : float.NaN).CopyTo(e, specific + 7 + 8 * i);
                BitConverter.GetBytes(i < 3 ? points[i, 1] : float.NaN).CopyTo(e, specific + 7 + 8 * i + 4);
            }
            SetChecksum(e);
            return _px1000Eeprom = e;
        }
    }
}
