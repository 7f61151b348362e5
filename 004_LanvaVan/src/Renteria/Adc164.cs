/*
 * Wraps an embedded ADC object that is reached through a function call layer. Each embedded call
 * packs its inputs and zeroed output slots into an object array and passes it by reference to
 * CallEmbeddedFunction. It then reads the status from the last slot, throws ApkException unless
 * that status is S_OK, and converts the output slots. The constructor gets the embedded handle
 * through Create before it builds sixteen channel objects, and ReleaseEmbeddedObjects deletes that
 * handle again, so the handle-based calls need it to be live between those two points. The
 * sampling calls return Adc164Sample values that pair a gain with a raw AD word, and AllTheSamples
 * decodes a whole sample buffer that is fetched as one byte block.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class Adc164 : EmbObjectBase
    {
        /// <summary>
        /// Samples a channel repeatedly and lets the embedded side choose the gain. The argument
        /// slots are channel, loop count, per-loop delay, AD word, gain, total microseconds and
        /// status, so the outputs come back in slots 3 to 5 and the status in slot 6.
        /// </summary>
        internal Adc164Sample SampleMeanGainSwitching(byte channel,
                                                    int nLoops,
                                                    UInt16 µsPerLoop)
        {
            // The delay slot holds a short, so the unsigned microsecond value goes through
            // EcoConvert.ToShort before it is packed.
            short delay = EcoConvert.ToShort(µsPerLoop);
            UInt16 adWord = 0;
            byte gain = 0;
            int µsTotal = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	channel,nLoops,delay,adWord,gain,µsTotal,(int)retVal};
            _fcl.CallEmbeddedFunction(GroupId, FGH.Adc164.FunctionId.SampleMeanGainSwitching, ref args);
			// The status comes back boxed; parsing its text turns any boxed integer into an
			// EmbRetVal.
			retVal				= (EmbRetVal)int.Parse(args[6].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleMeanGainSwitching returned error");
            return new Adc164Sample( Convert.ToByte(args[4]), // gain
									 Convert.ToUInt16(args[3]), // adWord
									 Convert.ToInt32(args[5]) // µsDelay
										);
        }


        /// <summary>
        /// Allocates the embedded ADC object. The handle comes back in slot 0 and is read only
        /// after the status check passes, so a failed call never yields a handle.
        /// </summary>
        private int Create()
        {
            int handle    = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.Create, ref args);
			retVal				= (EmbRetVal)int.Parse(args[1].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("Adc_New()");
			handle	=		Convert.ToInt32(args[0]);
			return handle;
		} // Create


        /// <summary>
        /// Frees the embedded object identified by Handle; it is called only from
        /// ReleaseEmbeddedObjects.
        /// </summary>
        private void Delete()
        {
            int handle= Handle;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.Delete, ref args);
			retVal				= (EmbRetVal)int.Parse(args[1].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("Adc_Delete()");
		} // Delete


        /// <summary>
        /// Runs the embedded initialization for this handle and throws on any status other than
        /// S_OK.
        /// </summary>
        public void Initialize()
        {
            int handle = Handle;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.Initialize, ref args);
			retVal				= (EmbRetVal)int.Parse(args[1].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("Adc_Initialize()");
		} // Initialize


        /// <summary>
        /// Asks the embedded object whether the ADC is connected. Slot 1 returns a byte and any
        /// non-zero value counts as connected, so 0 gives false while 1 or 255 give true.
        /// </summary>
        private bool Call_IsConnected()
        {
            int handle = Handle;
            byte retVal = 0;
            EmbRetVal appRetVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,retVal,(int)appRetVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.IsConnected, ref args);
			appRetVal				= (EmbRetVal)int.Parse(args[2].ToString());
			if (appRetVal != EmbRetVal.S_OK) throw new ApkException("Adc_Initialize()");
			retVal		=		Convert.ToByte(args[1]);
			return (retVal!=0);
		} // Call_IsConnected



        /// <summary>
        /// Takes one sample at a gain the caller fixes. The gain enum is passed as a byte, and the
        /// result uses the gain reported back in slot 4 and the AD word from slot 3.
        /// </summary>
        internal Adc164Sample SampleOneFixed(byte channel,ADCGain gain)
        {
            int handle= Handle;
            UInt16 adWord = 0;
            byte gotGain = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,channel,(byte) gain,adWord,gotGain,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleOneFixed, ref args);
			retVal				= (EmbRetVal)int.Parse(args[5].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleOneFixed returned error");
            return new Adc164Sample(Convert.ToByte(args[4]), Convert.ToUInt16(args[3]));
        }

        /// <summary>
        /// Averaged form of SampleOneFixed. The slots are handle, channel, gain, loops, delay, AD
        /// word, gain, total microseconds and status, so the result reads slots 6, 5 and 7 and the
        /// status sits in slot 8.
        /// </summary>
        internal Adc164Sample SampleMeanFixed(byte channel, ADCGain gain, int loops, UInt16 µsPerLoop)
        {
            int handle = Handle;
            short delay = EcoConvert.ToShort(µsPerLoop);
            UInt16 adWord = 0;
            byte gotGain = 0;
            int µsTotal = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,channel,(byte) gain,loops,delay,adWord,gotGain,µsTotal,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleMeanFixed, ref args);
			retVal				= (EmbRetVal)int.Parse(args[8].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleMeanFixed returned error");
            return new Adc164Sample(Convert.ToByte(args[6]), Convert.ToUInt16(args[5]), Convert.ToInt32(args[7]));
        }

        /// <summary>
        /// Takes a single sample with the gain picked by the embedded side; the gain returned in
        /// slot 3 tells the caller which range was used.
        /// </summary>
        internal Adc164Sample SampleOneGain(byte channel)
        {
            int handle = Handle;
            UInt16 adWord = 0;
            byte gotGain = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,channel,adWord,gotGain,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleOneGain, ref args);
			retVal				= (EmbRetVal)int.Parse(args[4].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleOneGain returned error");
            return new Adc164Sample(Convert.ToByte(args[3]), Convert.ToUInt16(args[2]));
        }

        /// <summary>
        /// Averages over the loops with automatic gain; the three-argument Adc164Sample also
        /// carries the total microseconds from slot 6.
        /// </summary>
        internal Adc164Sample SampleMeanGain(byte channel, int loops, UInt16 µsPerLoop)
        {
            int handle = Handle;
            short delay = EcoConvert.ToShort(µsPerLoop);
            UInt16 adWord = 0;
            byte gotGain = 0;
            int µsTotal = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,channel,loops,delay,adWord,gotGain,µsTotal,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleMeanGain, ref args);
			retVal				= (EmbRetVal)int.Parse(args[7].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleMeanFixed returned error");
            return new Adc164Sample(Convert.ToByte(args[5]), Convert.ToUInt16(args[4]), Convert.ToInt32(args[6]));
        }

        /// <summary>
        /// Calls SampleSD with zero mean inputs and returns both the mean pair and the standard
        /// deviation pair through the out parameters. The returned sample holds only the standard
        /// deviation word and gain.
        /// </summary>
        internal Adc164Sample SampleSD(byte channel, int loops, UInt16 µsPerLoop,
                                     out UInt16 sampleMeanADWord, out ADCGain sampleMeanGain,
                                     out UInt16 sampleSDADWord, out ADCGain sampleSDGain)
        {
            int handle = Handle;
            short delay = EcoConvert.ToShort(µsPerLoop);
            UInt16 meanADWord = 0;
            UInt16 sdADWord = 0;
            byte gain = 0;
            byte sdGain = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
			object[] args = new object[]{	handle,channel,loops,delay,meanADWord,gain,sdADWord,sdGain,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleSD, ref args);
			retVal				= (EmbRetVal)int.Parse(args[8].ToString());
			if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleSD returned error");
            sampleMeanADWord = Convert.ToUInt16(args[4]);
            // The gains come back as boxed bytes; parsing their text allows the cast to ADCGain.
            sampleMeanGain = (ADCGain) int.Parse(args[5].ToString());
            sampleSDADWord = Convert.ToUInt16(args[6]);
            sampleSDGain = (ADCGain) int.Parse(args[7].ToString());
            return new Adc164Sample(sampleSDGain, sampleSDADWord);
        }


        /// <summary>
        /// Uses the same embedded function, but the caller supplies a mean AD word and gain in
        /// slots 4 and 5 instead of zeros. Only the standard deviation pair from slots 6 and 7 is
        /// returned.
        /// </summary>
        internal Adc164Sample SampleSD(byte channel, int loops, UInt16 µsPerLoop, UInt16 sampleMeanADWord, ADCGain sampleMeanGain)
        {
            int handle = Handle;
            short delay = EcoConvert.ToShort(µsPerLoop);
            UInt16 sampleSDADWord = 0;
            byte sdGain = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            object[] args = new object[]{	handle,channel,loops,delay,sampleMeanADWord,(byte)sampleMeanGain,sampleSDADWord,sdGain,(int)retVal};
            _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.SampleSD, ref args);
            retVal = (EmbRetVal)int.Parse(args[8].ToString());
            if (retVal != EmbRetVal.S_OK) throw new ApkException("SampleSD returned error");
            sampleSDADWord = Convert.ToUInt16(args[6]);
            return new Adc164Sample((ADCGain)int.Parse(args[7].ToString()), sampleSDADWord);
        }

		

        public Adc164(FunctionCallLayer fcl) : base(fcl)
        {
			// The handle has to exist before the channels are built, because each channel keeps
			// this object and samples through it.
			_handle     = Create();
            #region Initialize Adc Channels
			// Channel numbers are one-based: index 0 holds channel 1 and index 15 holds channel
			// 16, which also passes Adc164Channel's rejection of channel 0.
			for (int i = 0; i < AdcChannels.Length; i++)
				AdcChannels[i] = new Adc164Channel(this, i + 1);
			#endregion
			InitializeIndices(FGH.Adc164.GroupId, -1, -1);
        }

		/// <summary>
		/// Fixed at sixteen entries, all filled by the constructor.
		/// </summary>
		public Adc164Channel[] AdcChannels { get; } = new Adc164Channel[16];

        /// <summary>
        /// Deleting the embedded object here pairs with the Create call in the constructor.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
			Delete();
        }

        /// <summary>
        /// Each read makes a fresh embedded call, so the value is never cached and reading it can
        /// throw ApkException.
        /// </summary>
        public bool IsConnected
        {
            get { return Call_IsConnected(); }
        }

        public class AllSamples
        {
            /// <summary>
            /// Decodes one 6-byte record at offset and moves offset past it. Bytes 0–1 are the AD
            /// word, the top two bits of byte 2 (mask 0xc0) select the gain, byte 3 is not read,
            /// and bytes 4–5 are a signed time. A record starting at offset 6 spans bytes 6 to 11
            /// and leaves offset at 12. BitConverter reads in the machine's byte order.
            /// </summary>
            public AllSamples(byte[] data, ref int offset)
            {
                AdWord = BitConverter.ToUInt16(data, offset);
                Gain = ADCGainConvert.ToNet((ADCGainConvert.ADC_GAIN)(data[offset + 2] & 0xc0));
                Time = BitConverter.ToInt16(data, offset + 4);
                // Value is computed from the decoded gain and word through Adc164Sample.ToVoltage.
                Value = Adc164Sample.ToVoltage(new Adc164Sample(Gain, AdWord));
                offset += 6;
            }
            /// <summary>
            /// Leaves every property at its default value.
            /// </summary>
            public AllSamples()
            {
            }
            
    		public short Time { get; set; }
    		public double Value { get; set; }
    		public ADCGain Gain { get; set; }
    		public UInt16 AdWord { get; set; }

        }
        
        /// <summary>
        /// Asks the embedded side for the address and length of its sample buffer, reads that block
        /// through the data transfer layer, and decodes it record by record.
        /// </summary>
        internal List<AllSamples> AllTheSamples
        {
            get
            {
				int Address =0 ;
				int Length=0;
                EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
                List<AllSamples> list = new List<AllSamples>();
    			object[] args = new object[]{	Address,Length,(int)retVal};
                _fcl.CallEmbeddedFunction(FGH.Adc164.GroupId, FGH.Adc164.FunctionId.GetSampleBuffers, ref args);
    			Address				= (int)            int.Parse(args[0].ToString());
    			Length              = (int)            int.Parse(args[1].ToString());
    			retVal			    = (EmbRetVal)      int.Parse(args[2].ToString());
				// A zero length also counts as failure, so this property never returns an empty
				// list.
				if ((retVal != EmbRetVal.S_OK) || (Length==0)) throw new ApkException("Getting AllSamples");
				byte[] returnVal = _fcl.GetDataTransferLayer().RetrieveDataBlock(Address, Length);
                int i = 0;
                // The AllSamples constructor advances i by 6 for each record, so a 12-byte block
                // yields two entries.
                while (i < returnVal.GetLength(0))
                    list.Add(new AllSamples(returnVal, ref i));

				return list;
            }
        }
    }
}
