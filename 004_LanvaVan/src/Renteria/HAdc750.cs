/*
 * Host-side handle for an ADC750 high-speed ADC module. It creates an Adc750 embedded object that
 * carries the chosen hardware type and forwards memory reads, settings application and
 * initialization to it. For each call it attaches the host parameter object to the embedded
 * function call layer and releases it afterwards. It also maps settings selectors to calculation
 * properties of an instrument and reports memory capacity per hardware type. HAdc750Data unpacks
 * raw 32-bit memory words into per-channel sample points, up to a size cap.
 */
using System;
using System.Collections;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HAdc750 : HighSpeedAdc
    {
        /// <summary>
        /// Defaults to Adc750r5; the value is copied into the embedded object on creation and
        /// passed to Initialize.
        /// </summary>
        private Adc750.HighSpeedAdcType _highSpeedAdcType = Adc750.HighSpeedAdcType.Adc750r5;

        #region Constructors
        public HAdc750(int index) : base(index)
        {
        }

        public HAdc750():this(0)
        {
        }
        
        /// <summary>
        /// The index constructor runs first, and the type is set afterwards.
        /// </summary>
        public HAdc750(Adc750.HighSpeedAdcType highSpeedAdcType, int index) :this(index)
        {
            HighSpeedAdcType = highSpeedAdcType;
        }

        public HAdc750(Adc750.HighSpeedAdcType highSpeedAdcType) : this(highSpeedAdcType,0)
        {
        }
        #endregion
        #region Embedded data access
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            // The type is copied into the object at creation, and OnInitialize passes the current
            // value again when initializing.
            return new Adc750(fcl) { Type = HighSpeedAdcType };
        }

        /// <summary>
        /// Read a stream of data from the adc's memory. The starting location equals the startIndex of the hostBuffer
        /// and setter only reads till startIndex + count. If start index + count is larger then hostbuffer pointcount, only the rest of the hostbuffer points will be read.
        /// </summary>
        /// <param name="startIndex">Start index of the host buffer</param>
        /// <param name="count">Count of memory locations that will be read</param>
        public int MemoryReadBlock(HLongBufferParameter hBufLongParam, int startIndex, int count)
        {
            // The host buffer first gets its embedded counterpart on this ADC's function call
            // layer. The host copy is updated only when the read returned points, and the
            // connection is released before the count is returned.
            hBufLongParam.CreateOrAddRefEmbObject(this.HighSpeedAdc.FunctionCallLayer);
            int points = HighSpeedAdc.MemoryReadBlock(hBufLongParam.EParameter, startIndex, count);
            if (points != 0)
            {
                hBufLongParam.SyncEmbeddedToHost(startIndex, points);
            }
            hBufLongParam.ReleaseConnection();
            return points;
        }

        public int MemoryReadBlock(HLongBufferParameter hBufLongParam)
        {
            // Reads from index 0 across the full host size.
            return MemoryReadBlock(hBufLongParam, 0, hBufLongParam.SizeHost);
        }

        public int MemoryReadBlock(HLongBufferParameter hBufLongParam, int startIndex)
        {
            // SizeHost is passed as the count whatever the start index, so every point from
            // startIndex to the end of the host buffer is requested.
            return MemoryReadBlock(hBufLongParam, startIndex, hBufLongParam.SizeHost);
        }

        #endregion
        #region Embedded object

        [Category("Embedded"), Description("Adc750")]
        public Adc750 HighSpeedAdc
        {
            // Null when there is no embedded object or it is not an Adc750.
            get { return EObjectBase as Adc750; }
        }

        public override bool IsInitialized
        {
            get 
            {
                // The && short-circuit keeps HighSpeedAdc from being read while the module is not
                // connected.
                return (IsConnected && HighSpeedAdc.IsInitialized);    
            }
        }

        protected override void OnInitialize()
        {
            HighSpeedAdc.Initialize(_highSpeedAdcType);
        }

        internal override void InitializeMinimal()
        {
            HighSpeedAdc.InitializeMinimal();
        }

        public override bool IsAvailable()
        {
            return IsAvailable(3);
        }

        #endregion

        #region settings
        public override HighSpeedSettingsConverter GetSettingsConverter()
        {
            // Returns a new converter on each call, with 20000 as the minimum AD frequency.
            return new Adc750SettingsConverter(20000);
        }

        public override HighSpeedAdcSettings CreateHighSpeedSettings()
        {
            return new HAdc750Settings();
        }

        /// <summary>
        /// Builds a stream on the embedded object's function call layer, resets it, reads
        /// nrOfPoints with stopSoftreg, releases it and returns it. Returns null when the embedded
        /// object is not an EmbObjectBase.
        /// </summary>
        public HighSpeedMemoryStream ReadAdcMemoryData(int nrOfPoints, byte stopSoftreg)
        {
            EmbObjectBase eObject = EObjectBase as EmbObjectBase;
            if (eObject != null)
            {
                HighSpeedMemoryStream dataStream = new HighSpeedMemoryStream(eObject.FunctionCallLayer);
                dataStream.HighSpeedAdc = this;
                dataStream.Reset();
                // Read the adc data
                dataStream.Read(nrOfPoints, stopSoftreg);
                dataStream.Release();
                return dataStream;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same sequence as the overload above, but without a stop soft register value.
        /// </summary>
        public HighSpeedMemoryStream ReadAdcMemoryData(int nrOfPoints)
        {
            EmbObjectBase eObject = EObjectBase as EmbObjectBase;
            if (eObject != null)
            {
                HighSpeedMemoryStream dataStream = new HighSpeedMemoryStream(eObject.FunctionCallLayer);
                dataStream.HighSpeedAdc = this;
                dataStream.Reset();
                // Read the adc data
                dataStream.Read(nrOfPoints);
               dataStream.Release();
                return dataStream;
            }
            else
            {
                return null;
            }
        }

        public Adc750.HighSpeedAdcType HighSpeedAdcType
        {
            get { return _highSpeedAdcType; }
            protected set { _highSpeedAdcType = value; }
        }

        public virtual double MaxConversionFrequency
        {
            // For this class the converter comes from GetSettingsConverter above, which ignores
            // the adds-per-point argument, so the result is 750000 Hz.
            get { return GetSettingsConverter().MaxAdFrequencyForAddition(Adc750.AdcAddsPerPoint.Adds_0001); }
        }

        #endregion
        #region Load

        /// <summary>
        /// Apply HighSpeedAdc settings
        /// </summary>
        public void ApplySettings(HighSpeedAdcSettings highSpeedAdcSettings)
        {
            // Follows the same attach, call and release pattern as MemoryReadBlock; when not
            // connected it throws ApkExceptionNotConnected instead.
            if (IsConnected)
            {
                highSpeedAdcSettings.CreateOrAddRefEmbObject(HighSpeedAdc.FunctionCallLayer);
                HighSpeedAdc.ApplySettings(highSpeedAdcSettings);
                highSpeedAdcSettings.ReleaseConnection();
            }
            else
            {
                throw new ApkExceptionNotConnected("HighSpeed adc is not connected. Cannot appliy settings");
            }
        }

        #endregion

        public override LanvaVan.Renteria.RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.ADC750; }
        }

        public override string ToString()
        {
            return "HAdc750";
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.HighSpeedAdc;
        }

        public HCalcProperty[] FindCalcProperties(HEI hei, HighSpeedAdcSettings settings, Instrument instrument = null)
        {
            // Slot 0 is for the channel-1 selector's input role and slot 1 for channel 2. A null
            // hei, no module for RoleUri or no signal module properties leaves both slots null,
            // while a missing input or output leaves just that slot null. The instrument is looked
            // up from hei when none is passed.
            HCalcProperty[] res = new HCalcProperty[2];
            if (hei == null)
                return res;
            if (instrument == null)
                instrument = TheRenteria.GetInstrument(hei);
            string gainRole = settings.GetGainChannel1Selector().ItemRole;
            string chanRole = settings.GetGainChannel2Selector().ItemRole;
            Renteria.RenteriaHardware.RenteriaModuleProperties moduleProperties = instrument.RenteriaModules.FindAvailableModuleByItemRoleUri(RoleUri);
            if (moduleProperties == null)
                return res;
            Renteria.RenteriaHardware.InputProperties gainModProp = moduleProperties.FindInputWithRole(gainRole);
            Renteria.RenteriaHardware.InputProperties chanModProp = moduleProperties.FindInputWithRole(chanRole);
            Renteria.RenteriaHardware.SignalModuleProperties signalModuleProp = hei.GetSignalModuleProperties();
            if (signalModuleProp == null)
                return res;
            HCalcPropertyCollection calcProperties = instrument.Signals.CollectModuleSignals(hei).GetCalcPropertyCollection();
            if (gainModProp != null)
            {
                // Follows this module's input back to the signal output wired to it, then searches
                // the calc properties for that output's role as an item role URI of hei.
                Renteria.RenteriaHardware.OutputProperties signalOut = signalModuleProp.FindOutputWithConnector(gainModProp.ItemRoleUri);
                if (signalOut != null)
                {
                    string jteRole = ItemRole.ToItemRoleUri(hei, ItemRole.ToRole(signalOut.ItemRole, false));
                    res[0] = calcProperties.SearchProperty(jteRole);
                }
            }
            if (chanModProp != null)
            {
                Renteria.RenteriaHardware.OutputProperties signalOut = signalModuleProp.FindOutputWithConnector(chanModProp.ItemRoleUri);
                if (signalOut != null)
                {
                    string jteRole = ItemRole.ToRole(signalOut.ItemRole, false);
                    jteRole = ItemRole.ToItemRoleUri(hei, ItemRole.ToRole(signalOut.ItemRole, false));
                    res[1] = calcProperties.SearchProperty(jteRole);
                }
            }
            return res;
        }

        public override ushort MaxAdWord
        {
            get { return 65520; }
        }

        public override int MaxPointsMemory
        {
            get 
            {
                // Adc750r4_1Mb gives 98304 / 3 = 32768 points, Adc750r4_4Mb gives 393216 / 3 =
                // 131072, and any other type gives 1048576.
                switch (HighSpeedAdcType)
                {
                    case Adc750.HighSpeedAdcType.Adc750r4_1Mb:
                        return 98304 / 3;
                        
                    case Adc750.HighSpeedAdcType.Adc750r4_4Mb:
                        return 393216 / 3;
                       
                    default:
                        return 1048576;
                }
            }
            
        }
    }
    
    [Serializable]
    public class HAdc750Data :CollectionBase
    {
        private int _maxSize;

        #region Constructors

        /// <summary>
        /// Creates an empty HDataCollection. maxSize is set to 1048576
        /// </summary>
        public HAdc750Data() : this(1048576)
        {
        }

        /// <summary>
        /// Creates an empty HDataCollection with a specified maximum size to contain elements
        /// </summary>
        /// <param name="maxSize">maxSize of the collection</param>
        public HAdc750Data(int maxSize)
        {
            MaxSize = maxSize;
        }

        #endregion
        #region Collection members

        /// <summary>
        /// Adds the data points held by the host buffer parameter to the collection.
        /// </summary>
        /// <param name="dataParam"></param>
        public void Add(HLongBufferParameter dataParam)
        {
            // A null dataParam adds nothing. The limit applies to the total Count, so Add on a
            // full collection adds nothing and an Add that would overflow is cut off.
            EmbAdcDataPoint dp = new EmbAdcDataPoint(0.0d);
            if (dataParam!=null)
            {
                for (int i = 0; i < dataParam.SizeHost && Count < _maxSize; i++)
                {
                    ConvertToAdcData(dataParam.GetHostValue(i), ref dp);
                    List.Add(dp);
                }
            }
        }

        private  void ConvertToAdcData(int singleVal, ref EmbAdcDataPoint dp)
        {
            // Unpacks one 32-bit word. The low half with its two low bits cleared is ADC1, the
            // high half with its two low bits cleared is ADC2, and the four cleared bits form
            // softRegVal: bits 0-1 from bits 0-1 and bits 2-3 from bits 16-17. For example,
            // 0x12375679 gives adc1 0x5678, adc2 0x1234 and softRegVal 0xD.
            dp.adc1Val = (ushort)(singleVal & 0xfffc);
            // 0xfffc0000 is a uint literal, so the mask is applied in long arithmetic and the
            // shifted result stays within 0..0xfffc, even for negative words.
            dp.adc2Val = (ushort)((singleVal & 0xfffc0000) >> 16);
            dp.softRegVal = (byte)((singleVal & 0x3) | ((singleVal & 0x30000) >> 14));
        }

        /// <summary>
        ///  Gets or sets an element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        /// <returns>The element at the specified index</returns>
        public EmbAdcDataPoint this[int index]
        {
            get { return ((EmbAdcDataPoint)List[index]); }
            // The setter does not check MaxSize.
            set { List[index] = value; }
        }

        /// <summary>
        /// Maximum size of the HDataCollection.
        /// Minimum value is 1
        /// </summary>
        public int MaxSize
        {
            get
            {
                return _maxSize;
            }
            set
            {
                // Zero and negative values become 1; lowering MaxSize does not remove items
                // already in the list.
                if (value<1)
                {
                    value = 1;
                }
                _maxSize = value;
            }
        }
        #endregion

    }
}
