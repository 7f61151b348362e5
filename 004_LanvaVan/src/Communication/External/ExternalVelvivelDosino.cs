/*
 * Drives a dosing unit through device calls inherited from ExternalVelvivelOEM, exposing named
 * text commands such as DOSE, PREPARE and TOEND that are looked up in SpecialsFunctions, with
 * optional checks in ValidateSpecialsFunctions that return an empty string when input is
 * acceptable. Port numbers, tube sizes and rates live in Settings, and the Properties snapshot
 * turns them into tube volumes and rates before each device call. Cock position, piston position
 * and dosed volume are cached in fields and refreshed by querying the device on every property
 * read, which also overwrites LastReturnState and raises a change event when the value moved. Most
 * commands re-read CockPosition after success, so the status string they return comes from that
 * query.
 */
namespace LanvaVan.Communication.External
{
    using System;
    using System.Threading;
    using LanvaVan.Communication.External;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Datastore;
    using LanvaVan.Utils.General;


    /// <summary>
    /// Serializable, so the cached positions and volume travel with the object while the event
    /// handlers do not.
    /// </summary>
    [Serializable]
    public class ExternalVelvivelDosino : ExternalVelvivelOEM
    {


        /// <summary>
        /// Snapshot of the in, out and special port numbers with each port's tube volume and rate,
        /// built fresh by Properties; IfNo and MsbNo are not filled there and stay zero.
        /// </summary>
        public struct DosinoProperties
        {
            public int IfNo;
            public int MsbNo;
            public int InPort;
            public float InVolume;
            public float InRate;
            public int OutPort;
            public float OutVolume;
            public float OutRate;
            public int SpecPort;
            public float SpecVolume;
            public float SpecRate;
        }

        /// <summary>
        /// Last dosed volume read from the device; returned unchanged when a query fails.
        /// </summary>
        private float _dosedVolume;

        private int _pistonPosition;

        /// <summary>
        /// Starts at 2, the same as the default InPort; the CockPosition getter keeps this value
        /// whenever the device reports 0.
        /// </summary>
        private int _cockPosition = 2;

        /// <summary>
        /// Event delegates marked NonSerialized are not carried through serialisation. Each
        /// handler field below has this mark.
        /// </summary>
        [NonSerialized]
        private LanvaVan.Utils.ValueChangeEventHandler<float> _dosedVolumeValueChangedEvent; 

        [NonSerialized]
        private LanvaVan.Utils.ValueChangeEventHandler<int> _cockPositionValueChangedEvent; 

        [NonSerialized]
        private LanvaVan.Utils.ValueChangeEventHandler<int> _pistonPositionValueChangedEvent;

        /// <summary>
        /// Writes default port settings through the Settings-backed properties, then maps each
        /// command name to its handler and three of them to validators. Port 4 gets only a rate and
        /// a use flag, since TubeVolume treats it as having no tube.
        /// </summary>
        public ExternalVelvivelDosino()
        {
            InPort = 2;
            OutPort = 1;
            SpecPort = 3;
            Port1Used = true;
            Port1TubeDiameter = 2.0;
            Port1TubeLength = 330.0;
            Port1Rate = 20.0;
            Port2Used = true;
            Port2TubeDiameter = 2.0;
            Port2TubeLength = 200.0;
            Port2Rate = 150.0;
            Port3Used = true;
            Port3TubeDiameter = 2.0;
            Port3TubeLength = 330.0;
            Port3Rate = 20.0;
            Port4Used = true;
            Port4Rate = 20.0;
            SpecialsFunctions.Add("EXCHANGE", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Exchange));
            SpecialsFunctions.Add("PREPARE", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Prepare));
            SpecialsFunctions.Add("EMPTY", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Empty));
            SpecialsFunctions.Add("FILL", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Fill));
            SpecialsFunctions.Add("TOEND", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(ToEnd));
            SpecialsFunctions.Add("DOSE", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Dose));
            SpecialsFunctions.Add("PORT_GET", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Port_get));
            SpecialsFunctions.Add("PISTION_GET", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Piston_get));
            SpecialsFunctions.Add("VOLUME_GET", new LanvaVan.Communication.External.ExternalDeviceBase.DoSpecial(Volume_get));
            ValidateSpecialsFunctions.Add("PREPARE", new LanvaVan.Communication.External.ExternalDeviceBase.DoValidateSpecial(ValidatePrepare));
            ValidateSpecialsFunctions.Add("DOSE", new LanvaVan.Communication.External.ExternalDeviceBase.DoValidateSpecial(ValidateDose));
            ValidateSpecialsFunctions.Add("TOEND", new LanvaVan.Communication.External.ExternalDeviceBase.DoValidateSpecial(ValidateToEnd));
            // Reading the three device-backed properties seeds the cached fields from the device
            // at construction; no handlers can be attached yet, so any change events raised here
            // reach nobody.
            var cockPosition = CockPosition;
            var pistonPosition = PistonPosition;
            var dosedVolume = DosedVolume;
        }

        /// <summary>
        /// Ready when the base reports ready and the unit is either idle or the last call failed,
        /// so after a failed call the device reports ready even if State is not idle.
        /// </summary>
        public override bool IsReady
        {
            get { return (State == eDeviceState.DOS_STAT_IDLE || LastReturnState != eReturnstate.RET_STAT_OK) && base.IsReady; }
        }

        public int CylinderVolume { get; set; }

        /// <summary>
        /// Settings-backed accessors; these getters cast the stored object directly, while PortRate
        /// and TubeVolume read the same keys through GetValue with fallbacks and Convert.
        /// </summary>
        public int InPort
        {
            get { return (int)Settings["InPort"]; }
            set { Settings["InPort"] = value; }
        }

        public int OutPort
        {
            get { return (int)Settings["OutPort"]; }
            set { Settings["OutPort"] = value; }
        }

        public int SpecPort
        {
            get { return (int)Settings["SpecPort"]; }
            set { Settings["SpecPort"] = value; }
        }

        public bool Port1Used
        {
            get { return (bool)Settings["Port1Used"]; }
            set { Settings["Port1Used"] = value; }
        }

        public double Port1TubeDiameter
        {
            get { return (double)Settings["Port1TubeDiameter"]; }
            set { Settings["Port1TubeDiameter"] = value; }
        }

        public double Port1TubeLength
        {
            get { return (double)Settings["Port1TubeLength"]; }
            set { Settings["Port1TubeLength"] = value; }
        }

        public double Port1Rate
        {
            get { return (double)Settings["Port1Rate"]; }
            set { Settings["Port1Rate"] = value; }
        }

        public bool Port2Used
        {
            get { return (bool)Settings["Port2Used"]; }
            set { Settings["Port2Used"] = value; }
        }

        public double Port2TubeDiameter
        {
            get { return (double)Settings["Port2TubeDiameter"]; }
            set { Settings["Port2TubeDiameter"] = value; }
        }

        public double Port2TubeLength
        {
            get { return (double)Settings["Port2TubeLength"]; }
            set { Settings["Port2TubeLength"] = value; }
        }

        public double Port2Rate
        {
            get { return (double)Settings["Port2Rate"]; }
            set { Settings["Port2Rate"] = value; }
        }

        public bool Port3Used
        {
            get { return (bool)Settings["Port3Used"]; }
            set { Settings["Port3Used"] = value; }
        }

        public double Port3TubeDiameter
        {
            get { return (double)Settings["Port3TubeDiameter"]; }
            set { Settings["Port3TubeDiameter"] = value; }
        }

        public double Port3TubeLength
        {
            get { return (double)Settings["Port3TubeLength"]; }
            set { Settings["Port3TubeLength"] = value; }
        }

        public double Port3Rate
        {
            get { return (double)Settings["Port3Rate"]; }
            set { Settings["Port3Rate"] = value; }
        }

        public bool Port4Used
        {
            get { return (bool)Settings["Port4Used"]; }
            set { Settings["Port4Used"] = value; }
        }

        public double Port4Rate
        {
            get { return (double)Settings["Port4Rate"]; }
            set { Settings["Port4Rate"] = value; }
        }

        /// <summary>
        /// Asks the device for its cylinder volume after base initialisation; v starts at 0, so
        /// CylinderVolume becomes 0 if the call leaves it untouched, and the call's status is kept
        /// in LastReturnState.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var v = 0;
            LastReturnState = GetCylVolume(Device, ref v);
            CylinderVolume = v;
        }

        /// <summary>
        /// Reads Port{n}Rate with a 20.0 fallback and narrows it to float; with the constructor
        /// defaults, port 2 gives 150 and ports 1, 3 and 4 give 20.
        /// </summary>
        private float PortRate(int port)
        {
            return Convert.ToSingle(Settings.GetValue(string.Format("Port{0}Rate", port), 20.0));
        }

        /// <summary>
        /// Tube volume as a cylinder, pi times radius squared times length. Port 4 and any port
        /// whose Used flag is false give 0. With the defaults for port 1, diameter 2.0 and length
        /// 330.0, this is pi * 1 * 1 * 330, about 1036.7.
        /// </summary>
        private float TubeVolume(int port)
        {
            if (port == 4) return 0f;
            bool used = Convert.ToBoolean(Settings.GetValue(string.Format("Port{0}Used", port), true));
            float diameter = Convert.ToSingle(Settings.GetValue(string.Format("Port{0}TubeDiameter", port), 20.0));
            float length = Convert.ToSingle(Settings.GetValue(string.Format("Port{0}TubeLength", port), 20.0));
            if (!used) return 0f;
            return (Convert.ToSingle(Math.PI) * (diameter / 2f) * (diameter / 2f)) * length;
        }

        /// <summary>
        /// Built on each read, so changes to Settings take effect at the next command that reads
        /// it.
        /// </summary>
        private DosinoProperties Properties
        {
            get
            {
                var result = new DosinoProperties();
                result.InPort = Convert.ToInt32(Settings.GetValue("InPort", 2));
                result.InVolume = TubeVolume(result.InPort);
                result.InRate = PortRate(result.InPort);
                result.OutPort = Convert.ToInt32(Settings.GetValue("OutPort", 1));
                result.OutVolume = TubeVolume(result.OutPort);
                result.OutRate = PortRate(result.OutPort);
                result.SpecPort = Convert.ToInt32(Settings.GetValue("SpecPort", 3));
                result.SpecVolume = TubeVolume(result.SpecPort);
                result.SpecRate = PortRate(result.SpecPort);
                return result;
            }
        }

        /// <summary>
        /// Checks that the input parses as a single value and converts the whole input to a
        /// positive cycle count; an empty return means valid, so "3" passes and "0" yields the
        /// cycles message.
        /// </summary>
        private string ValidatePrepare(string input)
        {
            var values = StringParser.Scanf(input, "{0}");
            if ((values.Count != 1)) return "No valid input found";
            var cycles = Convert.ToInt32(input);
            if ((cycles <= 0)) return "Cycles must be greater or equal to 1";
            return string.Empty;
        }

        /// <summary>
        /// Runs DU_Prep cycles times, waiting between runs; MultipleActive stays true for the whole
        /// loop and is cleared in finally even when a call throws.
        /// </summary>
        private string Prepare(string input)
        {
            // Read once before the loop, so every cycle uses the settings as they were when the
            // command started.
            var p = Properties;
            var values = StringParser.Scanf(input, "{0}");
            if ((values.Count != 1)) return eReturnstate.RET_STAT_argError.ToString();
            int cycles = Convert.ToInt32(input);
            MultipleActive = true;
            try
            {
                // Cleared first so a stop request from before this command does not end it;
                // setting StopRequested during a wait ends the loop after that wait.
                StopRequested = false;
                do
                {
                    LastReturnState = DU_Prep(Device, p.InPort, p.InVolume, p.InRate, p.OutPort, p.OutVolume, p.OutRate, p.SpecPort, p.SpecVolume, p.SpecRate);
                    if ((LastReturnState != eReturnstate.RET_STAT_OK)) break;
                    // The decrement comes before the wait, so the last run is not waited for.
                    // Tracing cycles = 3: run, 2, wait, run, 1, wait, run, 0, break, giving three
                    // DU_Prep calls and two waits.
                    if ((cycles = (cycles - 1)) <= 0) break;
                    // Polls every 100 ms; nothing in the loop body changes State or
                    // LastReturnState, so it ends only when reading them shows idle or a non-OK
                    // status.
                    while ((State != eDeviceState.DOS_STAT_IDLE && LastReturnState == eReturnstate.RET_STAT_OK))
                    {
                        Thread.Sleep(100);
                    }

                    if ((LastReturnState != eReturnstate.RET_STAT_OK)) break;
                } while ((StopRequested == false));
            }
            finally
            {
                MultipleActive = false;
            }

            // Refreshes the cached cock position; this read replaces LastReturnState with the
            // CockPos status, which is what the method returns.
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Input is ignored; runs DU_Empty with all three ports' tube volumes and rates.
        /// </summary>
        private string Empty(string input)
        {
            var p = Properties;
            LastReturnState = DU_Empty(Device, p.InPort, p.InVolume, p.InRate, p.OutPort, p.OutVolume, p.OutRate, p.SpecPort, p.SpecVolume, p.SpecRate);
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Input is ignored; fills through the in port at its rate.
        /// </summary>
        private string Fill(string input)
        {
            var p = Properties;
            LastReturnState = DU_Fill(Device, p.InPort, p.InRate);
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Moves the cock to the port given as input, then runs DU_ToEnd at that port's rate.
        /// ValidateToEnd limits the port to 1 to 4, and the CockPosition setter also clamps it.
        /// </summary>
        private string ToEnd(string input)
        {
            var p = Properties;
            int port = Convert.ToInt32(input);
            var rate = PortRate(port);
            // The setter only calls DU_Cock when the cached position differs, so LastReturnState
            // is left as it was when the cock is already there.
            CockPosition = port;
            // Called between the cock move and DU_ToEnd, which runs only if LastReturnState is OK
            // afterwards.
            Wait("");
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                LastReturnState = DU_ToEnd(Device, rate);
            }

            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Returns an error text for ports outside 1 to 4, else empty; non-numeric input makes
        /// Convert.ToInt32 throw rather than return a message.
        /// </summary>
        private string ValidateToEnd(string input)
        {
            int port = Convert.ToInt32(input);
            string result = string.Empty;
            if (((port < 1) || (port > 4)))
            {
                result = string.Format("Port {0} is out of range [1..4]", port);
            }

            return result;
        }

        /// <summary>
        /// Input is ignored; runs DU_Exchange through the in port at its rate.
        /// </summary>
        private string Exchange(string input)
        {
            var p = Properties;
            LastReturnState = DU_Exchange(Device, p.InPort, p.InRate);
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Input is "volume;port". The sign of volume picks the direction and its magnitude is
        /// dosed; the cock is moved to the port before DU_MakeStep runs with the in port.
        /// </summary>
        private string Dose(string input)
        {
            var p = Properties;
            var values = StringParser.Scanf(input, "{0};{1}");
            if ((values.Count != 2)) return eReturnstate.RET_STAT_argError.ToString();
            float volume = Convert.ToSingle(values[0]);
            int port = Convert.ToInt32(values[1]);
            // Example with defaults: "5;1" gives forward with rates (20, 150); "-5;1" gives
            // reverse, volume 5, with rates (150, 20).
            eDirection dir = (volume < 0d) ? eDirection.DIR_rev : eDirection.DIR_fwd;
            volume = Math.Abs(volume);
            var portrate = PortRate(port);
            var inRate = p.InRate;
            CockPosition = port;
            Wait(string.Empty);
            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                // The port's rate and the in rate swap places depending on direction.
                LastReturnState = DU_MakeStep(Device, p.InPort, volume, dir, (dir == eDirection.DIR_fwd) ? portrate : inRate, (dir == eDirection.DIR_fwd) ? inRate : portrate);
            }

            if ((LastReturnState == eReturnstate.RET_STAT_OK))
            {
                var cockPosition = CockPosition;
            }

            return LastReturnState.ToString();
        }

        /// <summary>
        /// Collects both errors joined by ", " instead of stopping at the first; for "100000;5" it
        /// returns the port message followed by the volume message showing 100000.00.
        /// </summary>
        private string ValidateDose(string input)
        {
            var values = StringParser.Scanf(input, "{0};{1}");
            if ((values.Count != 2)) return "No valid input found";
            int port = Convert.ToInt32(values[1]);
            float volume = Convert.ToSingle(values[0]);
            string result = string.Empty;
            if (((port < 1) || (port > 4)))
            {
                result = string.Format("Port {0} is out of range [1..4]", port);
            }

            if (((volume < -99999.99f)
                || (volume > 99999.99f)))
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result = (result + ", ");
                }

                result = (result
                            + string.Format("Volume {0:F2} is out of range [-99999.99..99999.99]", volume));
            }

            return result;
        }

        /// <summary>
        /// Each of these getters reads fresh from the device through its property, so it also
        /// updates LastReturnState and may raise a change event.
        /// </summary>
        private string Port_get(string input)
        {
            return CockPosition.ToString();
        }

        private string Piston_get(string input)
        {
            return PistonPosition.ToString();
        }

        private string Volume_get(string input)
        {
            // Formatted with two decimals using the current culture.
            return DosedVolume.ToString("F2");
        }

        /// <summary>
        /// Queries the device with v seeded from the cache; the cache and event are updated only
        /// when the call is OK and the value differs, so a failed query returns the last known
        /// volume.
        /// </summary>
        public float DosedVolume
        {
            get
            {
                float old = _dosedVolume;
                float v = old;
                LastReturnState = Volume(Device, ref v);
                if (((LastReturnState == eReturnstate.RET_STAT_OK) 
                            && (old != v)))
                {
                    _dosedVolume = v;
                    OnDosedVolumeValueChanged(old, v);
                }

                return _dosedVolume;
            }
        }

        /// <summary>
        /// Works the same way as DosedVolume, using PistonPos.
        /// </summary>
        public int PistonPosition
        {
            get
            {
                var old = _pistonPosition;
                int v = old;
                LastReturnState = PistonPos(Device, ref v);
                if (((LastReturnState == eReturnstate.RET_STAT_OK) 
                            && (old != v)))
                {
                    _pistonPosition = v;
                    OnPistonPositionValueChanged(old, v);
                }

                return _pistonPosition;
            }
        }

        /// <summary>
        /// The getter works like DosedVolume but also ignores a reported 0, keeping the last
        /// non-zero position.
        /// </summary>
        public int CockPosition
        {
            get
            {
                int old = _cockPosition;
                int v = old;
                LastReturnState = CockPos(Device, ref v);
                if (((LastReturnState == eReturnstate.RET_STAT_OK) 
                            && ((old != v) 
                            && (v != 0))))
                {
                    _cockPosition = v;
                    OnCockPositionValueChanged(old, v);
                }

                return _cockPosition;
            }
            // Clamps to 1..4, so 7 becomes 4 and 0 becomes 1. The cache and event are updated
            // before DU_Cock and whatever its status, and an unchanged value makes no device call.
            set
            {
                var old = _cockPosition;
                int v = Math.Max(Math.Min(value, 4), 1);
                if ((old != v))
                {
                    _cockPosition = v;
                    // Passes InPort from Settings and the NotOver move mode along with the target
                    // position.
                    LastReturnState = DU_Cock(Device, v, eCockMove.CK_MV_NotOver, InPort);
                    OnCockPositionValueChanged(old, v);
                }
            }
        }

        public event ValueChangeEventHandler<float> DosedVolumeValueChanged
        {
            add { _dosedVolumeValueChangedEvent += value; }
            remove { _dosedVolumeValueChangedEvent -= value; }
        }

        /// <summary>
        /// Raises with the previous and new value; does nothing when no handler is attached.
        /// </summary>
        protected void OnDosedVolumeValueChanged(float old, float value)
        {
            if (_dosedVolumeValueChangedEvent != null)
            {
                _dosedVolumeValueChangedEvent(this, new ValueChangeEventArgs<float>(old, value));
            }
        }

        public event ValueChangeEventHandler<int> CockPositionValueChanged
        {
            add { _cockPositionValueChangedEvent += value; }
            remove { _cockPositionValueChangedEvent -= value; }
        }

        protected void OnCockPositionValueChanged(int old, int value)
        {
            if (_cockPositionValueChangedEvent != null)
            {
                _cockPositionValueChangedEvent(this, new ValueChangeEventArgs<int>(old, value));
            }
        }

        public event ValueChangeEventHandler<int> PistonPositionValueChanged
        {
            add { _pistonPositionValueChangedEvent += value; }
            remove { _pistonPositionValueChangedEvent -= value; }
        }

        protected void OnPistonPositionValueChanged(int old, int value)
        {
            if (_pistonPositionValueChangedEvent != null)
            {
                _pistonPositionValueChangedEvent(this, new ValueChangeEventArgs<int>(old, value));
            }
        }
    }

    /// <summary>
    /// Adds no members to SettingsTable.
    /// </summary>
    [Serializable]
    internal class VelvivelDosinoSettings : SettingsTable
    {
    }
}
