/*
 * Drives one embedded DSGS object through numbered value ids and calibrates its timing. Each
 * property reads or writes one ValueId through GetValue or SetValue. The constructor creates the
 * embedded object and two buffer parameters, then writes the buffers' handles into the object.
 * ApplySignalCalculator fills the setpoint buffer from a signal, sizes the ADC buffer to match and
 * sets the interval time, so it must run before Execute. Calibrate measures a baseline time, fits
 * the switch overhead, searches the minimal step and stores the results. The calibration helpers
 * overwrite LoopCycles, StabCycles, AdcStartGain and Tsoh_us on the embedded object as they go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Apk;
using System.ComponentModel;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Maths;

namespace LanvaVan.Renteria.DSGS
{
    class EDSGS: EmbObjectBase
    {
        /// <summary>
        /// Ids shared with the embedded side; Get_ ids are read only, GetSet_ ids are also written,
        /// and 200 and 201 return function pointers.
        /// </summary>
        public enum ValueId: int
        {
            Get_Release = 2,
            Get_DumpData = 3,
            GetSet_DacChannel = 4,
            GetSet_Tint = 5,
            GetSet_AdcChannel = 6,
            GetSet_LoopCycles = 7,
            Get_Execute = 8,

            GetSet_SetpointBuffHndl = 9,
            GetSet_SwOh = 10,
            GetSet_AdcBuffHndl = 11,
            GetSet_StabCycles = 12,
            Get_AdcGain = 13,
            GetSet_AdcStartGain = 14,

            Get_FunctionPointerGetValue = 200,
            Get_FunctionPointerSetValue = 201
        }

        /// <summary>
        /// Order matters: indices come first so later GetValue and SetValue calls are routed, and
        /// the object must exist before the buffer handles are written to it.
        /// </summary>
        public EDSGS(FunctionCallLayer fcl): base(fcl)
        {
            InitializeIndices(FGH.DSGS.GroupId, FGH.DSGS.FunctionId.SetValue, FGH.DSGS.FunctionId.GetValue);
            _handle = CreateEmbeddedObject(FGH.DSGS.FunctionId.Create);
            SetpointBuffer = new HWordBufferParameter(false);
            // Each buffer creates or references its own embedded object on the same call layer;
            // its Handle is then copied into the matching GetSet_ slot.
            SetpointBuffer.CreateOrAddRefEmbObject(fcl);
            SetpointBuffer_Hndl = SetpointBuffer.Handle;
            AdcBuffer = new HLongBufferParameter(false);
            AdcBuffer.CreateOrAddRefEmbObject(fcl);
            AdcBuffer_Hndl = AdcBuffer.Handle;
        }

        #region EmbObjectBase Members

        /// <summary>
        /// Buffer connections are released before the Get_Release call releases the embedded object
        /// itself.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            SetpointBuffer.ReleaseConnection();
            AdcBuffer.ReleaseConnection();
            GetValue((int)ValueId.Get_Release);
        }

        /// <summary>
        /// Function pointer to GetValue method
        /// </summary>
        public override int PointerToMyGetValueMethod
        {
            get { return GetValue((int)ValueId.Get_FunctionPointerGetValue).intVal; }
        }

        /// <summary>
        /// Function pointer to SetValue method
        /// </summary>	
        public override int PointerToMySetValueMethod
        {
            get { return GetValue((int)ValueId.Get_FunctionPointerSetValue).intVal; }
        }

        #endregion

        #region Exported Methods

        /// <summary>
        /// To be called by apc3.Net for method invocation
        /// </summary>
        [Editor(typeof(ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public object Call_DumpData
        {
            get
            {
                return "DumpData();";
            }
            // The assigned value is ignored; any assignment from the editor runs DumpData.
            set
            {
                this.DumpData();
            }
        }
        /// <summary>
        /// DumpTestData
        /// </summary>
        public void DumpData()
        {
            GetValue((int)ValueId.Get_DumpData);
        }

        /// <summary>
        /// To be called by apc3.Net for method invocation
        /// </summary>
        [Editor(typeof(ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public object Call_Execute
        {
            get
            {
                return "Execute();";
            }
            set
            {
                this.Execute();
            }
        }
        /// <summary>
        /// Execute
        /// </summary>
        public uint Execute()
        {
            // The returned count is what the calibration methods use as the measured total time of
            // one run.
            return GetValue((int)ValueId.Get_Execute).UInt32Value;
        }
        #endregion

        #region Get/Set Properties

        /// <summary>
        /// SetGetDacChannel
        /// </summary>
        public int DacChannel
        {
            get { return GetValue((int)ValueId.GetSet_DacChannel).intVal; }
            set { SetValue((int)ValueId.GetSet_DacChannel, value); }
        }
        /// <summary>
        /// SetGetAdcChannel
        /// </summary>
        public int AdcChannel
        {
            get { return GetValue((int)ValueId.GetSet_AdcChannel).intVal; }
            set { SetValue((int)ValueId.GetSet_AdcChannel, value); }
        }
        /// <summary>
        /// SetGetLoopCycles
        /// </summary>
        public int LoopCycles
        {
            get { return GetValue((int)ValueId.GetSet_LoopCycles).intVal; }
            set { SetValue((int)ValueId.GetSet_LoopCycles, value); }
        }

        /// <summary>
        /// SetGetStabCycles
        /// </summary>
        public int StabCycles
        {
            get { return GetValue((int)ValueId.GetSet_StabCycles).intVal; }
            set { SetValue((int)ValueId.GetSet_StabCycles, value); }
        }
        /// <summary>
        /// SetGetIntervalTime_us
        /// </summary>
        public uint IntervalTime_us
        {
            // The value travels under the GetSet_Tint id and is sent as an unsigned 32-bit
            // EmbValue.
            get { return GetValue((int)ValueId.GetSet_Tint).uint32; }
            set { SetValue((int)ValueId.GetSet_Tint, new EmbValue(value)); }
        }
        /// <summary>
        /// SetGetAdcGainUsed
        /// </summary>
        public ADCGain AdcGainUsed
        {
            // Read only: the raw byte is cast to ADC_GAIN and mapped to the host ADCGain enum.
            get { return ADCGainConvert.ToNet((ADCGainConvert.ADC_GAIN)GetValue((int)ValueId.Get_AdcGain).ByteValue); }
        }

        /// <summary>
        /// SetGetAdcStartGain
        /// </summary>
        public ADCGain AdcStartGain
        {
            get { return ADCGainConvert.ToNet((ADCGainConvert.ADC_GAIN)GetValue((int)ValueId.GetSet_AdcStartGain).ByteValue); }
            // The reverse path of the getter: host gain to embedded gain, sent as one byte.
            set { SetValue((int)ValueId.GetSet_AdcStartGain, new EmbValue((byte)ADCGainConvert.ToEmbeddedGain(value))); }
        }

        /// <summary>
        /// SwitchOverheadTime_us
        /// </summary>
        public uint Tsoh_us
        {
            get { return GetValue((int)ValueId.GetSet_SwOh).uint32; }
            set { SetValue((int)ValueId.GetSet_SwOh, new EmbValue(value)); }
        }

        /// <summary>
        /// minimal supported Tstep
        /// </summary>
        public int TstepMin
        {
            // Held on the host only and never sent to the embedded object; Calibrate and
            // CopyCalibration set it.
            get;
            set;
        }

        /// <summary>
        /// get/set HWordBufferParameter for Setpoint values
        /// </summary>
        public HWordBufferParameter SetpointBuffer
        {
            get;
            private set;
        }
        /// <summary>
        /// get/set HLongBufferParameter for Measurements
        /// </summary>
        public HLongBufferParameter AdcBuffer
        {
            get;
            private set;
        }

        /// <summary>
        /// Each get queries the embedded object, so it shows what the object holds rather than
        /// SetpointBuffer.Handle.
        /// </summary>
        public int SetpointBuffer_Hndl
        {
            get { return GetValue((int)ValueId.GetSet_SetpointBuffHndl).intVal; }
            set { SetValue((int)ValueId.GetSet_SetpointBuffHndl, new EmbValue(value)); }
        }
        public int AdcBuffer_Hndl
        {
            get { return GetValue((int)ValueId.GetSet_AdcBuffHndl).intVal; }
            set { SetValue((int)ValueId.GetSet_AdcBuffHndl, new EmbValue(value)); }
        }

        #endregion

        /// <summary>
        /// Tstep_us must not be negative, since Convert.ToUInt32 throws OverflowException for it.
        /// </summary>
        public void ApplySignalCalculator(List<short> dacValues, int Tstep_us)
        {
            // The setpoint buffer is resized to the signal length, filled and synced to the
            // embedded side at once.
            SetpointBuffer.SetRequiredSize = true;
            SetpointBuffer.SizeRequired = dacValues.Count; 
            SetpointBuffer.ValueAsShortArray = dacValues.ToArray();
            SetpointBuffer.SyncHostToEmbedded();
            
            // The ADC buffer only gets the same required size as the setpoint buffer; no data is
            // synced into it here.
            this.AdcBuffer.SetRequiredSize = true;
            this.AdcBuffer.SizeRequired = dacValues.Count; 

            this.IntervalTime_us = Convert.ToUInt32(Tstep_us);
        }
        
        public void Calibrate()
        {
            // Berechnung der Tsetup1-Zeit (Gerätespezifisch, = Baseline)
            var tSetup1List = this.Cal_DetermineTsetup1(true);
            // Average throws InvalidOperationException on an empty list; with the defaults the
            // list holds nine values.
            var Tsetup1 = tSetup1List.Average();

            // Berechnung der Overheadzeit (AMP-Spezifisch, kleiner Overheadanteil der in etwa gleich bei PG/GS)
            double r = 100;
            // r is always overwritten by the out parameter.
            var Tsoh_us = this.Cal_DetermineTsoh_Method1(Tsetup1, out r);
            // The fit is rejected when the magnitude of r exceeds 1.
            if (Math.Abs(r) > 1)
                throw new InvalidOperationException(string.Format("Cannot calibrate with r = ({0})", r));

            // minTstep bestimmen
            var minTstep = this.Cal_DetermineTstepMin(5).Max();

            // Calibrierung speichern
            this.Tsoh_us = Convert.ToUInt32(Math.Ceiling(Tsoh_us));
            this.TstepMin = minTstep;
        }

        /// <summary>
        /// Tsoh_us is read from the source embedded object and written to the destination one;
        /// TstepMin is copied on the host.
        /// </summary>
        static public void CopyCalibration(EDSGS source, EDSGS destination)
        {
            destination.Tsoh_us = source.Tsoh_us;
            destination.TstepMin = source.TstepMin;
        }

        #region calibration methods

        /// <summary>
        /// Returns the smallest loop count, at least 1, whose nominal time Tstep*Npts*loops reaches
        /// 31000. For example, with Tstep*Npts = 1000 it returns 31. Requires Tstep*Npts to be
        /// positive, or the loop does not end.
        /// </summary>
        private int MaxLoopsMeasurable(SinusCalculator sc)
        {
            int loops = 1;
            while (sc.Tstep * sc.Npts * loops < 31000)
            {
                loops++;
            }
            return loops;
        }
        /// <summary>
        /// Loads the signal once and then runs Execute repetitions times, subtracting
        /// correctionTime from each result; zero or fewer repetitions give an empty list.
        /// </summary>
        private List<double> Cal_MeasureTtotal(SinusCalculator sc, int repetitions, double correctionTime=0)
        {
            List<double> Ttotal = new List<double>();

            var dacValues = sc.GetDacValues();
            this.ApplySignalCalculator(dacValues, sc.Tstep);
            while (repetitions-- > 0)
            {
                Ttotal.Add(Convert.ToDouble(this.Execute()) - correctionTime);
            }
            return Ttotal;
        }
        /// <summary>
        /// Methode um Tsetup zu bestimmen (einfachen Signal mit N=9, Tstep=75)
        /// </summary>
        internal List<double> Cal_DetermineTsetup1(bool removeFirst = false, int repetitions = 10)
        {
            // Amplitude 0 gives a flat signal, so the time measured depends on timing rather than
            // on signal shape.
            SinusCalculator sc = new SinusCalculator();
            sc.Amplitude = 0;

            // Zero stabilisation and loop cycles, so one run is the shortest possible baseline.
            this.StabCycles = 0;
            this.LoopCycles = 0;
            this.AdcStartGain = ADCGain.Gain_1;

            sc.Tstep = 75;
            sc.N = 9;

            var Ttotal = Cal_MeasureTtotal(sc, repetitions);
            // Drops the first run; with repetitions 0 and removeFirst true, RemoveAt throws
            // ArgumentOutOfRangeException.
            if (removeFirst)
                Ttotal.RemoveAt(0);
            return Ttotal;
        }

        /// <summary>
        /// Methode um Tsoh zu bestimmen via Fit
        /// </summary>
        internal double Cal_DetermineTsoh_Method1(double Tsetup1, out double correlationCoefficient)
        {
            // Five trial overhead values; each one is set on the device and measured with the
            // single-value overload.
            var TsohValues = new List<int>() { 10, 15, 20, 25, 40 };
            var Tdiff = new List<double>();
            TsohValues.ForEach(t => { Tdiff.Add(Cal_DetermineTsoh_Method1(t, Tsetup1)); });

            var fit = Regression.LinearRegression(TsohValues, Tdiff, false);

            correlationCoefficient = fit.CorrelationCoefficient;
            // Returns -Coefficients[0]/Coefficients[1], the point where the fitted line crosses
            // zero if index 0 is the intercept and 1 the slope; for example -(-6)/0.5 = 12.
            return -1 * fit.Function.Coefficients[0] / fit.Function.Coefficients[1];
        }
        /// <summary>
        /// Methode um Tsoh zu bestimmen via Fit
        /// </summary>
        internal double Cal_DetermineTsoh_Method1(int Tsoh, double Tsetup1)
        {
            AdcStartGain = ADCGain.Gain_1;
            this.Tsoh_us = Convert.ToUInt32(Tsoh);

            SinusCalculator sc = new SinusCalculator();
            sc.Amplitude = 0;
            sc.Tstep = 75;
            sc.N = 8; 
            // The loop count is chosen so the nominal run time just reaches 31000.
            var loops = this.MaxLoopsMeasurable(sc);
            this.LoopCycles = loops;
            var Ttotal = this.Cal_MeasureTtotal(sc, 5, Tsetup1);

            var relsd = Statistics.StdDev_Relative(Ttotal);
            // More than 1 relative standard deviation across the five runs aborts the calibration.
            if (relsd > 1)
                throw new InvalidOperationException(string.Format("Cannot Cal_DetermineTsoh_Method1 with sd = ({0})", relsd));

            var mean = Statistics.Mean(Ttotal);
            // Nominal time minus measured time, for example 31200 - 31000 = 200; this is the y
            // value for the fit above.
            return sc.Tstep * sc.Npts * loops - mean;
        }

        /// <summary>
        /// Methode um Tsoh zu bestimmen via Extrapolation
        /// </summary>
        public double Cal_DetermineTsoh_Method2()
        {
            var tSetup1List = this.Cal_DetermineTsetup1(true);
            var tSetup1sd = Statistics.StdDev(tSetup1List);
            // A baseline spread above 1.5 aborts before any extrapolation runs.
            if (tSetup1sd > 1.5)
                throw new InvalidOperationException(string.Format("Cannot Cal_DetermineTsoh_Method2 with sd = ({0})", tSetup1sd));

            var tSetup1Mean = Statistics.Mean(tSetup1List);
            return Cal_DetermineTsoh_Method2(tSetup1Mean);
        }

        /// <summary>
        /// Methode um Tsoh zu bestimmen via Extrapolation
        /// </summary>
        public double Cal_DetermineTsoh_Method2(double Tsetup1)
        {
            return Cal_DetermineTsoh_Method2b(Tsetup1).Average();
        }

        /// <summary>
        /// Methode um Tsoh zu bestimmen via Extrapolation
        /// z.B. kann die Methode manchmal relativ kleine negative Werte für Tsoh liefern wegen der Outlieranfälligkeit
        /// der Extrapolation. Abhilfe schafft die Bildung eines Mitttelwerts mehrerer Tsoh-Bestimmungen.
        /// </summary>
        public List<double> Cal_DetermineTsoh_Method2b(double Tsetup1)
        {
            List<double> tshos = new List<double>();
            SinusCalculator sc = new SinusCalculator();
            sc.Amplitude = 0;
            
            this.AdcStartGain = ADCGain.Gain_1;
            // Tsoh_us is set to 0 so that the measured times carry the uncompensated overhead.
            this.Tsoh_us = 0;

            sc.Tstep = 50;
            sc.N = 6; tshos.Add(Cal_DetermineTsoh_Method2(sc, Tsetup1));
            sc.Tstep = 50;
            sc.N = 7; tshos.Add(Cal_DetermineTsoh_Method2(sc, Tsetup1));
            sc.Tstep = 100;
            sc.N = 6; tshos.Add(Cal_DetermineTsoh_Method2(sc, Tsetup1));
            sc.Tstep = 100;
            sc.N = 7; tshos.Add(Cal_DetermineTsoh_Method2(sc, Tsetup1));
            sc.Tstep = 200;
            sc.N = 5; tshos.Add(Cal_DetermineTsoh_Method2(sc, Tsetup1));

            return tshos;
        }

        /// <summary>
        /// Methode um Tsoh zu bestimmen via Extrapolation
        /// </summary>
        private double Cal_DetermineTsoh_Method2(SinusCalculator sc, double Tsetup1)
        {
            // Loops run from 1 to maxLoops-1, so maxLoops must be at least 3 for the regression to
            // get two points.
            var maxLoops = MaxLoopsMeasurable(sc);
            
            double sd;
            List<double> ttotal;

            List<int> loop = new List<int>();
            List<double> Ttotal = new List<double>();
            Regression.RegressionResults regResult;

            for (int l = 1; l < maxLoops; l++)
            {
                this.LoopCycles = l;
                ttotal = Cal_MeasureTtotal(sc, 10, Tsetup1);
                sd = Statistics.StdDev_Relative(ttotal);
                if (sd > 1.1)
                    throw new InvalidOperationException(string.Format("Cannot Cal_DetermineTsoh_Method2 with sd = ({0})", sd));

                loop.Add(l);
                Ttotal.Add(Statistics.Mean(ttotal));
            }
            // Mean time is fitted against loop count; r below 0.9 aborts.
            regResult = Regression.LinearRegression(loop, Ttotal, false);
            if (regResult.CorrelationCoefficient < 0.9)
                throw new InvalidOperationException(string.Format("Cannot Cal_DetermineTsoh_Method2 with r = ({0})", regResult.CorrelationCoefficient));

            // The fitted time for one loop is divided by the point count, and Tstep is subtracted,
            // giving the overhead per step; for example, a fit value of 1000 with Npts 8 and Tstep
            // 100 gives 25.
            return regResult.Function.Value(1) / sc.Npts - sc.Tstep;

        }
        #endregion

        #region Tstep determination

        public List<int> Cal_DetermineTstepMin(int nrofTimes)
        {
            var list = new List<int>();
            
            // Each round starts from the previous result; for example, if a search returns 12, the
            // next search gets lower bound 8 and start value 12, and the lower bound never drops
            // below 4.
            int lastOkValue = 5;
            while( nrofTimes-- > 0)
            {
                int lastErrorValue = Math.Max(4, lastOkValue - 4);
                lastOkValue = Cal_FindTstepMin(lastErrorValue, lastOkValue);
                list.Add(lastOkValue);
            }

            return list;
        }

        /// <summary>
        /// Bestimmung des minTstep bei Gerätespezifikationen (MinTstep, maxChannel, ...)
        /// </summary>
        public int Cal_FindTstepMin(int lastErrorValue=4, int lastOkValue=5)
        {
            // Values below 4 are rejected before any device setting is changed.
            if (lastErrorValue < 4)
                throw new ArgumentException("LastError >= 4");

            this.LoopCycles = 1;
            this.StabCycles = 0;
            this.AdcStartGain = ADCGain.Gain_1;

            SinusCalculator sc = new SinusCalculator();
            sc.Amplitude = 1;
            sc.N = 10;
            sc.Tstep = 100;
            this.Tsoh_us = 0;

            var tstep = new Optimizer() { LastErrorValue = lastErrorValue}.Find(v =>
                {
                    // The predicate reloads the buffers at step v and reports success when Execute
                    // finishes; only EmbeddedTimeoutException counts as failure, and other
                    // exceptions propagate out of Find.
                    var b = false;
                    sc.Tstep = v;
                    var dacValues = sc.GetDacValues();
                    this.ApplySignalCalculator(dacValues, sc.Tstep);
                    try
                    {
                        this.Execute();
                        b = true;
                    }
                    catch (EmbeddedTimeoutException)
                    {
                        b = false;
                    }
                    return b;
                }, lastOkValue);

            return tstep;
        }

        #endregion
    }
}
