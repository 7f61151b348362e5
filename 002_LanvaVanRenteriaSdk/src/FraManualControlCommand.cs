/*
 * Adds manual control of a single FIA measurement on top of FraCommand. Start triggers the
 * measurement, and the properties read and write its generator frequency, amplitude and wave shape
 * and its minimum integration time and cycles. Results come back as separate arrays of frequencies
 * and of transfer-function real, imaginary, modulus and phase values, each copied into a new array
 * on every read.
 */
using System;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FraManualControlCommand : FraCommand, IFraManualControlCommand
    {
        public FraManualControlCommand(FIAMeasurement fraCommand_eco)
            : base(fraCommand_eco)
        {
        }

        public void Start()
        {
            FIAMeasurement.Start();
        }

        public Double Frequency
        {
            get
            {
                return FIAMeasurement.DsgFrequency;
            }
            set
            {
                FIAMeasurement.DsgFrequency = value;
            }
        }

        public Double Amplitude
        {
            get
            {
                return FIAMeasurement.DsgAmplitude;
            }
            set
            {
                FIAMeasurement.DsgAmplitude = value;
            }
        }

        /// <summary>
        /// FraWaveType and the Fra2 WaveType are cast to each other by number, so their members
        /// must share the same integer values.
        /// </summary>
        public FraWaveType WaveType
        {
            get
            {
                return (FraWaveType)FIAMeasurement.DsgWaveShape;
            }

            set
            {
                FIAMeasurement.DsgWaveShape = (LanvaVan.Renteria.Fra2.WaveType)value;
            }
        }

        public Double MinimumIntegrationTime
        {
            get
            {
                return FIAMeasurement.Smpl_IntegrationTime;
            }
            set
            {
                FIAMeasurement.Smpl_IntegrationTime = value;
            }
        }

        public Int32 MinimumIntegrationCycles
        {
            get
            {
                return FIAMeasurement.Smpl_IntegrationCycles;
            }
            set
            {
                FIAMeasurement.Smpl_IntegrationCycles = value;
            }
        }

        /// <summary>
        /// Each read copies the measurement's current list, so a returned array does not follow
        /// later results.
        /// </summary>
        public Double[] Frequecies //Array of Doubles
        {
            get
            {
                return FIAMeasurement.Frequency.ToArray();
            }

        }
        public Double[] Real
        {
            get
            {
                return FIAMeasurement.H_Real.ToArray();
            }
        }
        public Double[] Imaginary
        {
            get
            {
                return FIAMeasurement.H_Imaginary.ToArray();
            }
        }
        public Double[] Modulus
        {
            get
            {
                return FIAMeasurement.H_Modulus.ToArray();
            }
        }
        public Double[] Phase
        {
            get
            {
                return FIAMeasurement.H_Phase.ToArray();
            }
        }
    }
}
