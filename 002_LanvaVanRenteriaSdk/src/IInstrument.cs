/*
 * Declares the instrument facade: module accessors (Adc, Dac, Dio, Mux, Ei, Fra, BAModule), the
 * connection, three Connect overloads with Disconnect and Dispose, sampler creation from Signal
 * objects or signal name strings, signal lookup by display name, the hardware setup file, and
 * procedure loading.
 */
using System.Collections.Generic;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// An Renteria instrument.
    /// </summary>
    public interface IInstrument
    {

        ADC Adc { get; }
        RenteriaConnection RenteriaConnection { get; }
        BAModule BAModule { get; }
        void Connect(string serial, bool showNoCalibrationFound);
        void Connect(string serial);
        void Connect();

        Sampler CreateSampler(List<Signal> signals, double optimizedTime, bool optimized);
        Sampler CreateSampler(string[] signals, double optimizedTime, bool optimized);

        DAC Dac { get; }
        DIO Dio { get; }
        MUX Mux { get; }
        FraManualControlCommand Fra { get; }

        void Disconnect();
        void Dispose();
        EI Ei { get; }
        Signal GetSignal(string displayName);
        string[] GetSignals { get; }
        string HardwareSetupFile { get; set; }
        IProcedure LoadProcedure(string fileName);
    }
}
