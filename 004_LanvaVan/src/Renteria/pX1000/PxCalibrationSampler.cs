/*
 * Measures a pX module's electrode voltage, optional temperature and the derived pH every 500 ms
 * while a calibration is running. The constructor precalibrates the module and builds a sampler
 * over its pX and temperature signals. StartSampling and a System.Timers timer both run Sample
 * under one shared lock. Sample updates Ph, E and T and pushes the per-interval rates into three
 * queues, and the DpHdt, DEdt and DTdt getters average those queues. Dispose stops sampling,
 * releases the sampler connection and calls PostCalibrate to match the PreCalibrate done in the
 * constructor.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;

#endregion

namespace LanvaVan.Renteria.pX1000
{
    public class PxCalibrationSampler : IDisposable
    {
        #region Constants

        /// <summary>
        /// Each rate queue keeps at most this many entries, so the averages cover about the last 5
        /// s at the 500 ms timer interval.
        /// </summary>
        private const int QUEUE_SIZE = 10;

        #endregion

        #region Variables

        private readonly HRenteriaModuleBase _module;
        private readonly IpX _px;
        private HEISampler _sampler;
        private readonly pXCalibrationData _calibration;

        private readonly HCalcProperty _calcTime;
        private readonly HCalcProperty _calcPx;
        private readonly HCalcProperty _calcTemperature;

        /// <summary>
        /// These hold per-interval rates of change. They are written only by Sample and read by the
        /// averaging getters, always under _lock.
        /// </summary>
        private readonly Queue<double> _dpHdtQueue;
        private readonly Queue<double> _dEdtQueue;
        private readonly Queue<double> _dTdtQueue;

        /// <summary>
        /// Serializes Sample, which runs on the caller's thread from StartSampling and on a pool
        /// thread from the timer, against StopSampling and the averaging getters.
        /// </summary>
        private readonly object _lock = new object();

        private Timer _timer;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ArgumentException if the module is not IpX and ApkExceptionNotConnected if it is
        /// disconnected; both checks run before PreCalibrate, so no PostCalibrate is owed when they
        /// fail.
        /// </summary>
        public PxCalibrationSampler(Instrument instrument, HRenteriaModuleBase module, pXCalibrationData calibration)
        {
            _module = module;
            _px = _module as IpX;
            if (_px == null)
                throw new ArgumentException("Instrument contains no pX module.");
            if (!_module.IsConnected)
                throw new ApkExceptionNotConnected();

            _calibration = calibration;

            // Make sure module is precalibrated
            _px.PreCalibrate();

            // Get px, and temperature properties from module signal group
            HRawPropertyCollection rawProperties = instrument.Signals.CollectModuleSignals(_module).GetRawPropertyCollection();
            HRawProperty pX = rawProperties[SystemSignal.pX];
            HRawProperty temperature = rawProperties[SystemSignal.Temperature];

            // pX is always sampled. Temperature is added only when the module provides it, and
            // otherwise _calcTemperature stays null, which Sample uses to skip T.
            var segment = new SampleSegmentAdc164(100000, false);
            segment.Adc164SegmentItems.Add((HRawPropertyAdc164) pX);
            if (temperature != null)
                segment.Adc164SegmentItems.Add((HRawPropertyAdc164) temperature);

            // Initialize sampler
            _sampler = HEISampler.CreateMultiSegmentSampler(instrument, false, false, true);
            _sampler.SampleSegments.Add(segment);
            _sampler.CreateOrAddRefEmbObject(((EmbObjectBase) _module.EObjectBase).FunctionCallLayer);

            // Get calculated properties
            _calcTime = _sampler.HTimeProperty.CalcProperty;
            _calcPx = pX.CalcProperty;

            if (temperature != null)
                _calcTemperature = temperature.CalcProperty;

            _dpHdtQueue = new Queue<double>(QUEUE_SIZE);
            _dEdtQueue = new Queue<double>(QUEUE_SIZE);
            _dTdtQueue = new Queue<double>(QUEUE_SIZE);
        }

        #endregion

        #region public Methods
        public void StartSampling()
        {
            if (_timer != null)
                throw new InvalidOperationException("PxCalibration.StartSampling called while already sampling.");

            lock (_lock)
            {
                _dpHdtQueue.Clear();
                _dEdtQueue.Clear();
                _dTdtQueue.Clear();

                // Sample runs once right away, so Ph, E and the queues hold values before the
                // first 500 ms tick.
                _timer = new Timer(500);
                _timer.Elapsed += TimerElapsed;
                _timer.Start();

                Sample();
            }

            OnPxSampled();
        }

        public void StopSampling()
        {
            if (_timer == null)
                throw new InvalidOperationException("PxCalibration.StopSampling called while not sampling.");

            lock (_lock)
            {
                // _timer is cleared under the lock, so a tick that is already in flight sees null
                // in TimerElapsed and neither samples nor raises PxSampled.
                _timer.Stop();
                _timer.Elapsed -= TimerElapsed;
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion

        #region Methods
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            bool sampled = false;
            lock (_lock)
            {
                if (_timer != null)
                {
                    Sample();
                    sampled = true;
                }
            }

            // Raised on the timer thread outside the lock; handlers must marshal to the UI thread themselves.
            if (sampled)
                OnPxSampled();
        }

        private void Sample()
        {
            // The previous readings and time are captured before PrepareAndSample; each rate is
            // the change divided by the elapsed time on the sampler's time property. For example,
            // E going from 0.100 to 0.106 over 0.5 gives 0.012.
            double oldpH = Ph;
            double oldPx = E;
            double oldTemperature = T;

            double oldTime = _calcTime.Value;

            _sampler.PrepareAndSample();

            double newTime = _calcTime.Value;
            double deltaTime = newTime - oldTime;

            E = _calcPx.Value;
            double dEdt = (E - oldPx) / deltaTime;

            // This gives a sliding window: once 10 rates are stored, the oldest is dropped before
            // the new one is added, so the count never exceeds QUEUE_SIZE.
            if (_dEdtQueue.Count >= QUEUE_SIZE)
                _dEdtQueue.Dequeue();
            _dEdtQueue.Enqueue(dEdt);

            // Without a temperature signal, T keeps its last value (0 by default) and the DTdt
            // queue stays empty, so DTdt returns 0.
            if (_calcTemperature != null)
            {
                T = _calcTemperature.Value;
                double dTdt = (T - oldTemperature) / deltaTime;

                if (_dTdtQueue.Count >= QUEUE_SIZE)
                    _dTdtQueue.Dequeue();
                _dTdtQueue.Enqueue(dTdt);
            }

            // pH comes from the regression held by the calibration object passed to the
            // constructor, so it follows whatever fit that object holds at each sample.
            Ph = _calibration.RegressionResults.Function.Value(E);
            double dpHdt = (Ph - oldpH) / deltaTime;

            if (_dpHdtQueue.Count >= QUEUE_SIZE)
                _dpHdtQueue.Dequeue();
            _dpHdtQueue.Enqueue(dpHdt);
        }
        #endregion

        #region PhSampled event
        public event EventHandler PxSampled;

        protected void OnPxSampled()
        {
            if (PxSampled != null)
                PxSampled(this, EventArgs.Empty);
        }
        #endregion

        #region Properties
        public double Ph
        {
            get;
            private set;
        }

        public double E
        {
            get;
            private set;
        }

        public double T
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns 0 while the queue is empty; otherwise it returns the mean, for example 0.02 and
        /// 0.04 give 0.03.
        /// </summary>
        public double DpHdt
        {
            get
            {
                lock (_lock)
                {
                    if (_dpHdtQueue.Count == 0)
                        return 0;
                    return _dpHdtQueue.Average();
                }
            }
        }

        public double DEdt
        {
            get
            {
                lock (_lock)
                {
                    if (_dEdtQueue.Count == 0)
                        return 0;
                    return _dEdtQueue.Average();
                }
            }
        }

        public double DTdt
        {
            get
            {
                lock (_lock)
                {
                    if (_dTdtQueue.Count == 0)
                        return 0;
                    return _dTdtQueue.Average();
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stops the timer only if sampling is active, because StopSampling throws otherwise.
        /// PostCalibrate always runs, pairing with the constructor's PreCalibrate.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
                StopSampling();

            if (_sampler != null)
            {
                _sampler.ReleaseConnection();
                _sampler = null;
            }

            _px.PostCalibrate();
        }

        #endregion
    }
}
