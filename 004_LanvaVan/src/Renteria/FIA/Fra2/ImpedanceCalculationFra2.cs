/*
 * Computes one impedance snapshot for the Fra2 module by reading raw data for both channels into
 * two embedded-backed buffers and passing the values to the channel calculations. Sample connects
 * the buffers to the analyzer's function call layer, reads, and copies the returned number of
 * entries. It then samples each channel with its BNC offset and releases the buffers, and only
 * then runs the base calculation. The constructor also registers a Fra2HCalibration keyed by its
 * type name.
 */
using System.Collections.Generic;

using LanvaVan.Utils;

using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

using LanvaVan.Renteria.RenteriaHardware;
using static LanvaVan.Renteria.Fra2;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FIA.Fra2;


namespace LanvaVan.Renteria.FIA.Fra2
{
    class ImpedanceCalculationFra2 : ImpedanceCalculation
    {
        private HLongBufferParameter _bufferX;
        private HLongBufferParameter _bufferY;

        public ImpedanceCalculationFra2(
            FraModuleProperties properties)
        {
            // One path object is shared by both channels, so changing a flag on it changes both;
            // only raw ADC sampling is switched on.
            CalculationPath cp = new CalculationPath();
            cp.SampleRawAdcData = true;
            cp.SampleRawAdcDataMinMaxMean = false;
            cp.SampleRawAdcData_fft = false;
            cp.SampleRawAdcData_fft_of_Interest = false;

            ChannelX = new ImpedanceChannelCalculationFra2(properties, cp);
            ChannelY = new ImpedanceChannelCalculationFra2(properties, cp);

            // The copy loop in OnSampling indexes these buffers directly, so the count ReadRawdata
            // returns must not exceed the length of ValueAsIntArray.
            BufferChannelX = new HLongBufferParameter(4096, false);
            BufferChannelY = new HLongBufferParameter(4096, false);

            Fra2HCalibration clbRaw2V = new Fra2HCalibration(properties);

            // Keyed by the type's simple name, i.e. "Fra2HCalibration".
            CalibrationCalculators.Add(typeof(Fra2HCalibration).Name, clbRaw2V);

        }

        public override void SetFcl(FunctionCallLayer fcl)
        {
            // Attaches both buffers through fcl; OnSampling calls this itself and pairs it with
            // ReleaseFcl after the read.
            BufferChannelX.CreateOrAddRefEmbObject(fcl);
            BufferChannelY.CreateOrAddRefEmbObject(fcl);
        }

        public override void ReleaseFcl()
        {
            BufferChannelX.ReleaseConnection();
            BufferChannelY.ReleaseConnection();
        }

        internal override void Sample(ImpedanceAnalyzer ia, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY)
        {
            // With any analyzer other than ImpedanceAnalyzerFra2 the as-cast yields null, and
            // OnSampling fails on its first access to it.
            OnSampling(ia as ImpedanceAnalyzerFra2, snapshot, bncOffsetChannelX, bncOffsetChannelY);
            base.Sample(ia, snapshot, bncOffsetChannelX, bncOffsetChannelY);
        }

        private void OnSampling(ImpedanceAnalyzerFra2 fra2, ImpedanceCalculation snapshot, double bncOffsetChannelX, double bncOffsetChannelY)
        {
            SetFcl(fra2.FunctionCallLayer);
            // The return value, named cycles, is the number of entries taken from each buffer
            // below.
            int cycles = fra2.ReadRawdata(BufferChannelX, BufferChannelY, snapshot.PointsInAverageData);

            List<int> rawDataX = new List<int>();
            List<int> rawDataY = new List<int>();

            int[] bufferX = BufferChannelX.ValueAsIntArray;
            int[] bufferY = BufferChannelY.ValueAsIntArray;

            // Copies only the filled part, e.g. a return of 512 gives a 512-entry list per
            // channel, and 0 gives empty lists.
            for (int i = 0; i < cycles; i++)
            {
                rawDataX.Add(bufferX[i]);
                rawDataY.Add(bufferY[i]);
            }

            ImpedanceChannelFra2 channelX = fra2.ChannelX as ImpedanceChannelFra2;
            ImpedanceChannelFra2 channelY = fra2.ChannelY as ImpedanceChannelFra2;

            ImpedanceChannelCalculationFra2 calcChannelX = ChannelX as ImpedanceChannelCalculationFra2;
            ImpedanceChannelCalculationFra2 calcChannelY = ChannelY as ImpedanceChannelCalculationFra2;

            calcChannelX.Sample(fra2, snapshot, channelX, bncOffsetChannelX, rawDataX);
            calcChannelY.Sample(fra2, snapshot, channelY, bncOffsetChannelY, rawDataY);

            // Releasing here keeps the buffers connected only for the duration of one read, before
            // base.Sample runs.
            ReleaseFcl();
        }

        public HLongBufferParameter BufferChannelX
        {
            get { return _bufferX; }
            set { _bufferX = value; }
        }
        public HLongBufferParameter BufferChannelY
        {
            get { return _bufferY; }
            set { _bufferY = value; }
        }

        protected override IList<double> GetFrequenciesOfInterest()
        {
            return FrequenciesOfInterestStatic(FrequencyApplied, WaveType);
        }
    }
}
