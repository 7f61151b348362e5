using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// A sampler to sample realtime signals on the Renteria.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class Sampler : EcoObjectBase<HEISampler>, ISampler
    {

        /// <summary>
        /// Constructor of the sampler, based on a connection with an instrument.
        /// </summary>
        /// <param name="hSampleSignals_sdk">The HEISamplerD object.</param>
        /// <param name="instrument">The instrument on which the connection is based.</param>
        public Sampler(HEISampler hSampleSignals_sdk, Instrument instrument)
            : base(hSampleSignals_sdk)
        {
            _instrument = instrument;
        }

        /// <summary>
        /// Sample the signals.
        /// </summary>
        public void Sample()
        {
            // Sampling requires a live connection; a sampler without an instrument throws instead
            // of sampling.
            if (_instrument == null || !_instrument.RenteriaConnection.IsConnected)
                throw new ApplicationException("No connection with device");
            this.EcoObject.Sample(_instrument.RenteriaConnection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer);
        }


        /// <summary>
        /// Release the connection.
        /// </summary>
        public void Release()
        {
            this.EcoObject.ReleaseConnection();
        }

        /// <summary>
        /// Collect the properties of the sampler.
        /// </summary>
        /// <returns>A module signal.</returns>
        private ModuleSignals CollectProperties()
        {
            // Returns the signals available on the instrument minus the sampler's own properties.
            var properties = this.EcoObject.CollectProperties();

            var signals = this._instrument.RenteriaInstrument.Signals.CollectExistingSignals(properties);

            foreach (var p in properties)
            {
                signals.Remove(p);
            }
            return signals;
        }

        /// <summary>
        /// Returns the signals of the sampler.
        /// </summary>
        public string[] GetSignals
        {
            get
            {
                var signals = CollectProperties();
                var names = new List<string>();
                foreach (var h in signals)
                {
                    names.Add(h.GetDisplayName());
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// Retrieves the signal with a given name.
        /// </summary>
        /// <param name="displayName">The name of the signal.</param>
        /// <returns>The wanted signal.</returns>
        public Signal GetSignal(string displayName)
        {
            var signals = CollectProperties();
            foreach (var h in signals)
            {
                if (h.GetDisplayName().Equals(displayName))
                    return new Signal(h);
            }
            // Returns null, not an exception, when no signal has this display name.
            return null;
        }

        /// <summary>
        /// Check wheter the sampler contais a signal.
        /// </summary>
        /// <param name="displayName">The name of the signal.</param>
        /// <returns>TRUE if the signal is present.</returns>
        public bool Contains(string displayName)
        {
            var signals = CollectProperties();
            foreach (var h in signals)
            {
                if (h.GetDisplayName().Equals(displayName))
                    return true;
            }
            return false;
        }


        private Instrument _instrument;

        private double CurrentTime
        {
            get
            {
                // Reads 0.0 when the sampler has no current-time signal.
                if (Contains(SystemSignal.Time.ToString()))
                    return this.GetSignal(SystemSignal.Time.ToString()).Value;

                return 0.0;
            }
        }

        private double _time;

        private int _count = 1;

        /// <summary>
        /// The first call with true latches the current time as the start time and keeps it until a
        /// call with false resets it to 0.0.
        /// </summary>
        private double StartTime(bool startSignal)
        {
            if (startSignal && this._count == 1)
            {
                this._count++;
                this._time = CurrentTime;
                return this._time;

            }
            else if (startSignal == false)
            {
                this._count = 1;
                this._time = 0.0;
                return this._time;
            }
            else
            {
                return this._time;
            }
        }


        private bool _resetPulse;
        private int _counter = 1;
        /// <summary>
        /// Returns true once per measurement: on the first call in which the current time is below
        /// the latched start time, for example when the instrument clock restarts. A call with
        /// false rearms it.
        /// </summary>
        public bool Reset(bool isMeasuring)
        {
            if (isMeasuring && this._counter == 1)
            {
                // StartTime latches on this first call, so that comparison normally does not fire
                // until a later call.
                if (CurrentTime < StartTime(isMeasuring))
                {
                    this._resetPulse = true;
                    this._counter++;
                    return this._resetPulse;
                }
 
                    return this._resetPulse;

            }
            else if (isMeasuring == false)
            {
                this._counter = 1;
                this._resetPulse = false;
                return this._resetPulse;
            }
            else
            {
                // After a pulse has fired, later calls during the same measurement always return
                // false.
                this._resetPulse = false;
                return this._resetPulse;
            }
        }



    }
}
