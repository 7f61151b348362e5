/*
 * Drives an embedded stream object that reads high speed ADC samples into two parallel lists, X
 * from channel 1 and Y from channel 2. Property setters pass the handles of the ADC and of two
 * word buffers to the embedded side by value ID. Read fetches samples block by block through those
 * buffers, and can stop at a given SoftReg value. ProcessDataArrays splits each sample pair into a
 * SoftReg and masked values, and the remaining methods derive timestamps and property values from
 * the data. References taken in the setters are released again in OnFinalRelease.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// EmbObj for HMemoryStream.
    /// </summary>
    public class HighSpeedMemoryStream : EmbObjectBase
    {
        /// <summary>
        /// Buffer length that Read uses for any channel buffer not assigned beforehand.
        /// </summary>
        private const int DefaultLinearBufferSize = 4000;
        /// <summary>
        /// IDs passed to SetValue and GetValue to select what the embedded object sets, reads or
        /// does.
        /// </summary>
        private const int ValueId_ChannelBuffer1 = 1;
        private const int ValueId_ChannelBuffer2 = 2;
        private const int ValueId_HighSpeedAdc = 3;
        private const int ValueId_Get_Position = 4;
        private const int ValueId_Release = 5;
        private const int ValueId_Read = 6;

        public HAdc750 _highSpeedAdc;
        private HWordBufferParameter _channel1_Buffer;
        private HWordBufferParameter _channel2_Buffer;
        private List<UInt16> _x;
        private List<UInt16> _y;

        //-------------------------------------------------------------------
        #region APK: Basic Datatypes

        protected HighSpeedMemoryStream(int handle, FunctionCallLayer fcl)
            : base(handle, fcl)
        {
            InitializeIndices(FGH.HighSpeedAdc.GroupId, FGH.HighSpeedAdc.FunctionId.HighSpeedMemoryStream_SetValue, FGH.HighSpeedAdc.FunctionId.HighSpeedMemoryStream_GetValue);
        }

        public HighSpeedMemoryStream(FunctionCallLayer fcl)
            : this(0, fcl)
        {
            // The public constructor creates the embedded object and keeps the returned handle;
            // the protected one takes an existing handle.
            _handle = CreateEmbeddedObject(
                (short)FGH.HighSpeedAdc.FunctionId.HighSpeedMemoryStream_Create);
        }

        #endregion // APK: Basic Datatypes


        //-------------------------------------------------------------------
        #region APK: Typenspezifische Datatypes

        /// <summary>
        /// specified default implementation based on FunctionCallLayer. calls only 
        /// if this object is created
        /// </summary>
        /// <exception cref="FclException">if any native error occured while sending 
        ///     cluster messages to server</exception>
        /// <remarks>Override if embedded object has to release other objects manually. E.g. Weighing has to release
        ///     its GeneratorCalls</remarks>
        protected override void ReleaseEmbeddedObjects()
        {
			GetValue(ValueId_Release); /* Release */
        }

        /// <summary>
        /// Releases the references taken by the property setters.
        /// </summary>
        protected override void OnFinalRelease(Boolean disposing)
        {
            // Releases each connection still held from the setters before the base class finishes
            // the release.
            if(Channel1_Buffer != null)
            {
                Channel1_Buffer.ReleaseConnection();
            }
            if (Channel2_Buffer != null)
            {
                Channel2_Buffer.ReleaseConnection();
            }

            if (HighSpeedAdc != null)
            {
                HighSpeedAdc.ReleaseConnection();
            }

            base.OnFinalRelease(disposing);
        }

        #endregion // APK: Typenspezifische Datatypes

        //-----------------------------------------------------------------
        #region contract


        public HAdc750 HighSpeedAdc
        {
            get
            {
                return _highSpeedAdc;
            }
            set
            {
                // The new object is referenced before the old one is released, so assigning the
                // object already held does not release it in between. Unlike the buffer setters, a
                // null value sends nothing to the embedded side.
                if(value != null) value.CreateOrAddRefEmbObject(_fcl);

                if (_highSpeedAdc != null)
                {
                    _highSpeedAdc.ReleaseConnection();
                }    
                _highSpeedAdc = value;

                if (_highSpeedAdc != null)
                {
                    SetValue(ValueId_HighSpeedAdc, _highSpeedAdc.Handle);
                }        
            }
        }


        public HWordBufferParameter Channel1_Buffer
        {
            get
            {
                return _channel1_Buffer;
            }
            set
            {   
                // Same reference order as HighSpeedAdc; null is sent to the embedded side as
                // handle 0.
                if(value != null) value.CreateOrAddRefEmbObject(_fcl);

                if (_channel1_Buffer != null)
                {
                    _channel1_Buffer.ReleaseConnection();
                }    
                _channel1_Buffer = value;

                if (_channel1_Buffer != null)
                {
                    SetValue(ValueId_ChannelBuffer1, _channel1_Buffer.Handle);
                }
                else
                {
                    SetValue(ValueId_ChannelBuffer1, 0);
                }              
            }
        }

        public HWordBufferParameter Channel2_Buffer
        {
            get
            {
                return _channel2_Buffer;
            }
            set
            {
                // As for channel 1, with handle 0 sent when the buffer is cleared.
                if(value != null) value.CreateOrAddRefEmbObject(_fcl);

                if (_channel2_Buffer != null)
                {
                    _channel2_Buffer.ReleaseConnection();
                }    
                _channel2_Buffer = value;
                
                if (_channel2_Buffer != null)
                {
                    SetValue(ValueId_ChannelBuffer2, value.Handle);
                }
                else
                {
                    SetValue(ValueId_ChannelBuffer2, 0);
                }  

            }
        }

        public List<UInt16> X
        {
            get
            {
                // Created on first access and after null is assigned, so the getter never returns
                // null.
                if (_x == null)
                    _x = new List<UInt16>();

                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public List<UInt16> Y
        {
            get
            {
                if (_y == null)
                    _y = new List<UInt16>();

                return _y;
            }
            set
            {
                _y = value;
            }
        }

        public UInt32 Position
        {
            get
            {
                // 4 is ValueId_Get_Position; every read queries the embedded object again rather
                // than caching.
                return GetValue(4 /* GetPosition */).uint32;
            }
        }
        #endregion // contract

        #region private implementation

        private void SetupAnyMissingBuffers(int defaultBufferSize)
        {
            // Only missing buffers are created; buffers assigned by the caller keep their size,
            // which then bounds the block size.
            if (_channel1_Buffer == null)
            {
                Channel1_Buffer = new HWordBufferParameter(defaultBufferSize, false);
            }

            if (_channel2_Buffer == null)
            {
                Channel2_Buffer = new HWordBufferParameter(defaultBufferSize, false);
            }
        }

        /// <summary>
        /// Resets the memory pointer in the instrument and clears the data list.
        /// </summary>
        public void Reset()
        {
            // Requires HighSpeedAdc to be set; the channel buffers stay assigned.
            HighSpeedAdc.HighSpeedAdc.ResetMemoryPointer();

            X.Clear();
            Y.Clear();
        }

        internal int Read(int count)
        {
            // A block is the smaller buffer size, capped at count; buffers of 4000 and a count of
            // 3000 give one ReadBlock(3000).
            SetupAnyMissingBuffers(DefaultLinearBufferSize);
            int totalCount = 0;

            int blockCount = DetermineMaxBlockSize();
            if (count < blockCount)
            {
                blockCount = count;
            }

            while (totalCount < count)
            {
                int blockReadLength = ReadBlock(blockCount);
                totalCount += blockReadLength;

                // A block returning 0 ends the loop, so the result can be below count.
                if (blockReadLength == 0)
                {
                    break;
                }
            }
            return totalCount;
        }

        /// <summary>
        /// Like Read(count), but also stops once the newest sample's SoftReg value equals
        /// stopSoftreg, then trims trailing samples with that value. The result is X's whole count
        /// after trimming, including samples kept from earlier reads.
        /// </summary>
        internal int Read(int maxCount, Byte stopSoftreg)
        {
            SetupAnyMissingBuffers(DefaultLinearBufferSize);
            int totalCount = 0;

            int blockCount = DetermineMaxBlockSize();
            if (maxCount < blockCount)
            {
                blockCount = maxCount;
            }

            while (totalCount < maxCount)
            {
                int blockReadLength = ReadBlock(blockCount);
                totalCount += blockReadLength;

                // _x.Count - 1 indexes the newest sample in _x.
                if ((blockReadLength == 0) || StopRead(_x.Count - 1, stopSoftreg))
                {
                    break;
                }
            }
            
            return RollBackData(stopSoftreg);
        }

        /// <summary>
        /// Walks back from the newest sample while its SoftReg value equals stopSoftreg and removes
        /// that trailing run from both lists. With values 5, 5, 7, 7 and stopSoftreg 7 the walk
        /// stops at index 1, returnIndex is 2 and points is 1, so two samples go and 2 is returned.
        /// Index 0 is never tested, so one sample stays when any exist; an empty list gives points
        /// -1 and nothing is removed.
        /// </summary>
        private int RollBackData(Byte stopSoftreg)
        {
            int i = _x.Count - 1;
            int lastIndex = i;
            for (; i > 0; i--)
            {
                if (new HighSpeedAdc.SoftReg(_x[i], _y[i]).Value != stopSoftreg)
                {
                    break;
                }
            }

            int returnIndex = i + 1;
            int points = lastIndex - returnIndex;

            if (points >= 0)
            {
                _x.RemoveRange(returnIndex, points + 1);
                _y.RemoveRange(returnIndex, points + 1);                
            }

            
            return _x.Count;
        }

        private bool StopRead(int index, Byte stopSoftreg)
        {
            if (new HighSpeedAdc.SoftReg(_x[index], _y[index]).Value != stopSoftreg )
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Both buffers must be assigned; the smaller size bounds every block.
        /// </summary>
        private int DetermineMaxBlockSize()
        {
            return Math.Min(Channel1_Buffer.Size, Channel2_Buffer.Size);
        }

        /// <summary>
        /// It is assumed, that all channels return the same number of samples
        /// These samples must be valid.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public int ReadBlock(int count)
        {
            // count must fit both buffers; a larger one throws before anything is requested from
            // the embedded side.
            if (count > Channel1_Buffer.Size)
            {
                throw new ArgumentOutOfRangeException("count", "Buffer channel1 too small");
            }

            if (count > Channel2_Buffer.Size)
            {
                throw new ArgumentOutOfRangeException("count", "Buffer channel2 too small");
            }

            // The embedded object reports how many samples it actually read. That count, not the
            // requested one, is used to append to _x from channel 1 and to _y from channel 2, and
            // the method returns the channel 2 result.
            count = Convert.ToInt32(ReadData(Convert.ToUInt32(count)));

            Channel1_Buffer.ReadAndAddValues(ref _x, 0, count);
            return Convert.ToInt32(Channel2_Buffer.ReadAndAddValues(ref _y, 0, count));
        }

            
        private UInt32 ReadData(UInt32 count)
        {
            return GetValue(ValueId_Read, new EmbValue(count)).uint32;
        }

        #endregion // private implementation

        public List<HighSpeedAdc.SoftReg> ProcessDataArrays()
        {
            // Masks X and Y in place as a side effect of the static overload.
            return HighSpeedMemoryStream.ProcessDataArrays(X, Y);
        }

        /// <summary>
        /// Keeps only samples whose SoftReg value equals softreg. The SoftRegs are taken first,
        /// which also masks X and Y, and then both lists are replaced by new filtered lists with
        /// matching indices, so references to the old lists still hold every sample.
        /// </summary>
        public void ProcessDataArrays(Byte softreg)
        {
            var softregs = ProcessDataArrays();

            X = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(X, (x, index) => { return softregs[index].Value == softreg; }));
            Y = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(Y, (y, index) => { return softregs[index].Value == softreg; }));
        }

        /// <summary>
        /// y must hold at least as many entries as x. Each SoftReg is built from the unmasked pair,
        /// then the two low bits of both values are cleared in place, so 0x1237 becomes 0x1234.
        /// </summary>
        public static List<HighSpeedAdc.SoftReg> ProcessDataArrays(List<ushort> x, List<ushort> y)
        {
            int count = x.Count;
            List<HighSpeedAdc.SoftReg> resultList = new List<HighSpeedAdc.SoftReg>(count);

            for (int i = 0; i < count; i++)
            {
                resultList.Add(new HighSpeedAdc.SoftReg(x[i], y[i]));
                x[i] &= 0xfffc;
                y[i] &= 0xfffc;
            }
            return resultList;
        }


        /// <summary>
        /// Timestamps start one step after timeStampEmbedded: a start of 100 and a step of 10 for
        /// three samples give 110, 120, 130. Only the count of X is used.
        /// </summary>
        public List<double> CreateTimestamps(double timeStampEmbedded, double sampleTime_µs)
        {
            int count = X.Count;
            List<double> timestamps = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                timeStampEmbedded += sampleTime_µs;
                timestamps.Add(timeStampEmbedded);
            }
            return timestamps;
        }

        /// <summary>
        /// A null property gives null. A current property also needs the current range, so it goes
        /// to the overload that passes cr to GetValue2; any other property maps each raw voltage
        /// through GetValue2.
        /// </summary>
        public List<double> CalculatePropertyValues(List<double> rawVoltage, HCalcProperty p, CurrentRange cr)
        {
            if (p == null)
                return null;

            if (p is HCalcCurrentProperty)
                return CalculatePropertyValues(rawVoltage, (HCalcCurrentProperty)p, cr);

            List<double> values = new List<double>(rawVoltage.Count);
            for (int i = 0; i < rawVoltage.Count; i++)
            {
                values.Add(p.GetValue2(rawVoltage[i]));
            }
            return values;
        }

        List<double> CalculatePropertyValues(List<double> rawVoltage, HCalcCurrentProperty p, CurrentRange cr)
        {
            List<double> values = new List<double>(rawVoltage.Count);
            for (int i = 0; i < rawVoltage.Count; i++)
            {
                values.Add(p.GetValue2(rawVoltage[i], cr));
            }
            return values;
        }
    }
}
