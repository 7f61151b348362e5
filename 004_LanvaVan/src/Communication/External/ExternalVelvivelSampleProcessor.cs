/*
 * Drives a sample-processor device with up to two towers, each with a rack shift, lift, swing arm,
 * stirrer, valve and pump. Text commands reach the device through the SpecialsFunctions table, and
 * matching ValidateSpecialsFunctions entries check their arguments first. Each command parses
 * "tower;value" input, passes a zero-based tower index to the device-level calls of
 * ExternalVelvivelOEM, and stores the outcome in LastReturnState. Per-tower arrays hold the last
 * read positions and the last requested targets, and a value-changed event fires when a cached
 * value changes. Per-tower tuning values are kept in Settings under keys such as "Tower1LiftRate".
 * Initialize must run before the specials, because it loads the device configuration and rack file
 * and reads the rack code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using System.Text;
using LanvaVan.Utils.General;
using System.Windows.Forms;


namespace LanvaVan.Communication.External
{
    /// <summary>
    /// Event data for a value change on one tower, so one handler can tell the towers apart; Tower
    /// is the one-based number the callers pass in.
    /// </summary>
    public class SampleProcessorValueChangeEventArgs<T> : ValueChangeEventArgs<T>
    {
        protected int _tower;

        public SampleProcessorValueChangeEventArgs(T oldValue, T newValue, int tower)
            : base(oldValue, newValue)
        {
            _tower = tower;
        }

        public int Tower
        {
            get { return _tower; }
        }
    }

    /// <summary>
    /// Sample-processor device built on ExternalVelvivelOEM. Public tower numbers are one-based
    /// (1..MAX_TOWERS), and every array access subtracts one, so tower 0 or 3 throws
    /// IndexOutOfRangeException unless the matching Validate method has rejected it first.
    /// </summary>
    public class ExternalVelvivelSampleProcessor : ExternalVelvivelOEM
    {
        /// <summary>
        /// Fixes the length of every per-tower array below, so it must grow along with them if more
        /// towers are added.
        /// </summary>
        public const  int MAX_TOWERS = 2;

        /// <summary>
        /// The handler fields are marked NonSerialized so that subscribers are not stored when the
        /// object is serialized; the public events below add and remove handlers through these
        /// fields.
        /// </summary>
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<int> _rackPositionValueChangedEvent;
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<int> _liftPositionValueChangedEvent;
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<float> _swingAngleValueChangedEvent;
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<int> _pumpValueChangedEvent;
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<int> _valveValueChangedEvent;
        [NonSerialized]
        SampleProcessorValueChangeEventHandler<int> _stirrerValueChangedEvent;

        /// <summary>
        /// Last positions read back from the device, one entry per tower; only the Get methods
        /// change them, and only when a read returns RET_STAT_OK.
        /// </summary>
        private readonly int[] _rackPosition = new int[MAX_TOWERS];
        /// <summary>
        /// Last target sent to the device. The Set methods compare the new request with this value,
        /// not with the measured position, so asking again for the same target sends nothing.
        /// </summary>
        private readonly int[] _rackDestination = new int[MAX_TOWERS];
        private readonly int[] _liftPosition = new int[MAX_TOWERS];
        private readonly int[] _liftDestination = new int[MAX_TOWERS];
        private readonly float[] _swingAngle = new float[MAX_TOWERS];
        private readonly float[] _swingAngleDestination = new float[MAX_TOWERS];
        /// <summary>
        /// Stirrer, valve and pump keep only the last commanded value. They are never read back
        /// from the device, so their Get methods return exactly what was last set.
        /// </summary>
        private readonly int[] _stirrer = new int[MAX_TOWERS];
        private readonly int[] _valve = new int[MAX_TOWERS];
        private readonly int[] _pump = new int[MAX_TOWERS]; 

        /// <summary>
        /// Writes defaults for every setting that a public Tower property casts directly. This step
        /// is needed because those getters unbox Settings entries and would fail if the keys were
        /// absent. It then registers the text commands.
        /// </summary>
        public ExternalVelvivelSampleProcessor()
        {
            RackDataFile = "62041360";
            Tower1LiftRate = Tower2LiftRate = 3;
            Tower1ShiftRate = Tower2ShiftRate = 3;
            Tower1SwingRate = Tower2SwingRate = 10;
            Tower1MaxPosition = Tower2MaxPosition = 100;
            Tower1WorkPosition = Tower2WorkPosition = 100;
            Tower1Active = Tower2Active = true;
            Tower1PumpsActive = Tower2PumpsActive = true;
            Tower1ValvesActive = Tower2ValvesActive = true;
            Tower1StirrerActive = Tower2StirrerActive = true;
            // Command names map to handlers that take the raw argument string and return a result
            // string, which is normally an eReturnstate name or a read value.
            SpecialsFunctions.Add("LIFT",this.Lift); 
            SpecialsFunctions.Add("MOVE", this.Move); 
            SpecialsFunctions.Add("VALVE", this.Valve);
            SpecialsFunctions.Add("PUMP", this.Pump);
            SpecialsFunctions.Add("SWING", this.Swing);
            SpecialsFunctions.Add("STIR", Stir);
            SpecialsFunctions.Add("HOME", Home);
            SpecialsFunctions.Add("LIFT_GET", Lift_get);
            SpecialsFunctions.Add("RACK_GET", Rack_get);
            SpecialsFunctions.Add("VALVE_GET", Valve_get);
            SpecialsFunctions.Add("PUMP_GET", Pump_get);
            SpecialsFunctions.Add("ANGLE_GET", Angle_get);
            SpecialsFunctions.Add("STIR_GET", Stir_get);

            // Only the six commands that change the device have validators. Each validator returns
            // an empty string when the input is acceptable, or a message listing every range that
            // was broken.
            ValidateSpecialsFunctions.Add("LIFT", ValidateLift);
            ValidateSpecialsFunctions.Add("MOVE", ValidateMove);
            ValidateSpecialsFunctions.Add("VALVE", ValidateValve);
            ValidateSpecialsFunctions.Add("PUMP", ValidatePump);
            ValidateSpecialsFunctions.Add("SWING", ValidateSwing);
            ValidateSpecialsFunctions.Add("STIR", ValidateStir);
        }

        public override bool IsReady
        {
            get
            {
                // Ready means the device is idle or the last call did not return OK, and the base
                // class must also report ready. A device that is moving after a successful command
                // is therefore not ready, and the wait loops use this to detect that a motion has
                // started.
                return (State == eDeviceState.CHG_STAT_IDLE || LastReturnState != eReturnstate.RET_STAT_OK) && base.IsReady;
            }
        }

        /// <summary>
        /// Upper bound for tower numbers in the validators. It is virtual so a subclass can lower
        /// it, while the per-tower arrays stay MAX_TOWERS long.
        /// </summary>
        protected virtual int MaxTower
        {
            get { return MAX_TOWERS; }
        }

        /// <summary>
        /// Six-character string of '0'/'1' made by ConvertRackCode from the code read in
        /// Initialize; it is empty until Initialize has run.
        /// </summary>
        public string TheRackCode { get; set; }

        #region RackDataFile

        /// <summary>
        /// RackDataFile only for a single tower!
        /// </summary>
        public string RackDataFile
        {
            // The setting is always present after construction, so ToString here does not meet a
            // missing entry in normal use.
            get { return Settings["RackDataFile"].ToString(); }
            set { Settings["RackDataFile"] = value; }
        }
        /// <summary>
        /// MaximumRack only for a single tower!
        /// </summary>
        public int MaximumRack
        {
            get
            {
                // Maps the rack data file name to the highest rack position a tower can reach.
                // With the default file set in the constructor this gives 12, so ValidateMove
                // accepts positions 1..12.
                switch (RackDataFile)
                {
                    case "62041310":
                        return 12;
                    case "62041320":
                        return 16;
                    case "62041340":
                        return 24;
                    case "62041350":
                        return 48;
                    case "62041360":
                        return 12;
                    case "62041370":
                        return 14;
                    case "62041380":
                        return 14;
                    case "62041390":
                        return 16;
                    case "62041400":
                        return 126;
                    case "62041410":
                        return 141;
                    case "62041430":
                        return 127;
                    case "62041440":
                        return 151;
                    case "62041450":
                        return 121;
                    case "62041460":
                        return 21;
                    case "62041470":
                        return 22;
                    case "62041710":
                        return 160;
                    case "62041750":
                        return 36;
                    case "62041760":
                        return 55;
                    case "62041800":
                        return 100;
                    case "62041810":
                        return 34;
                    case "62041820":
                        return 28;
                    case "62041830":
                        return 28;
                    case "62041840":
                        return 59;
                    case "62041900":
                        return 54;
                }
                // An unknown file name gives -1. ValidateMove then rejects every position, because
                // no value can be both at least 1 and at most -1.
                return -1;
            }
        }

        #endregion RackDataFile

        #region Active

        /// <summary>
        /// Reads the setting with a fallback of true. The public properties below unbox the entry
        /// directly and depend on the constructor having written it.
        /// </summary>
        private bool Active(int tower)
        {
            return Convert.ToBoolean(Settings.GetValue("Tower" + tower + "Active", true));
        }
        /// <summary>
        /// The direct cast needs the stored object to be a bool. Storing another type through
        /// Settings would make this getter throw, while the private helper above converts instead.
        /// </summary>
        public bool Tower1Active
        {
            get { return ((bool)Settings["Tower1Active"]); }
            set { Settings["Tower1Active"] = value; }
        }
        public bool Tower2Active
        {
            get { return ((bool)Settings["Tower2Active"]); }
            set { Settings["Tower2Active"] = value; }
        }

        #endregion Active

        #region PumpsActive

        private bool PumpsActive(int tower)
        {
            return Convert.ToBoolean(Settings.GetValue("Tower" + tower + "PumpsActive", true));
        }

        public bool Tower1PumpsActive
        {
            get { return ((bool)Settings["Tower1PumpsActive"]); }
            set { Settings["Tower1PumpsActive"] = value; }
        }
        public bool Tower2PumpsActive
        {
            get { return ((bool)Settings["Tower2PumpsActive"]); }
            set { Settings["Tower2PumpsActive"] = value; }
        }

        #endregion PumpsActive

        #region ValvesActive

        private bool ValvesActive(int tower)
        {
            return Convert.ToBoolean(Settings.GetValue("Tower" + tower + "ValvesActive", true));
        }
        public bool Tower1ValvesActive
        {
            get { return ((bool)Settings["Tower1ValvesActive"]); }
            set { Settings["Tower1ValvesActive"] = value; }
        }
        public bool Tower2ValvesActive
        {
            get { return ((bool)Settings["Tower2ValvesActive"]); }
            set { Settings["Tower2ValvesActive"] = value; }
        }

        #endregion ValvesActive

        #region StirrerActive

        private bool StirrerActive(int tower)
        {
            return Convert.ToBoolean(Settings.GetValue("Tower" + tower + "StirrerActive", true));
        }

        public bool Tower1StirrerActive
        {
            get { return ((bool)Settings["Tower1StirrerActive"]); }
            set { Settings["Tower1StirrerActive"] = value; }
        }
        public bool Tower2StirrerActive
        {
            get { return ((bool)Settings["Tower2StirrerActive"]); }
            set { Settings["Tower2StirrerActive"] = value; }
        }

        #endregion StirrerActive

        #region LiftRate

        private int LiftRate(int tower)
        {
            // The value goes to the device as the lift speed; the inline note gives it as a
            // percentage of maximum speed, with a fallback of 3.
            return Convert.ToInt32(Settings.GetValue("Tower" + tower + "LiftRate", 3)); // % of max speed
        }

        public int Tower1LiftRate
        {
            get { return ((int)Settings["Tower1LiftRate"]); }
            set { Settings["Tower1LiftRate"] = value; }
        }
        public int Tower2LiftRate
        {
            get { return ((int)Settings["Tower2LiftRate"]); }
            set { Settings["Tower2LiftRate"] = value; }
        }

        #endregion LiftRate

        #region ShiftRate

        private int ShiftRate(int tower)
        {
            // Shift rate is used together with SwingRate for every rack move, both in
            // SetRackPosition and in Home.
            return Convert.ToInt32(Settings.GetValue("Tower" + tower + "ShiftRate", 3)); // % of max speed
        }

        public int Tower1ShiftRate
        {
            get { return ((int)Settings["Tower1ShiftRate"]); }
            set { Settings["Tower1ShiftRate"] = value; }
        }
        public int Tower2ShiftRate
        {
            get { return ((int)Settings["Tower2ShiftRate"]); }
            set { Settings["Tower2ShiftRate"] = value; }
        }

        #endregion ShiftRate

        #region SwingRate

        private int SwingRate(int tower)
        {
            // Used both for swing moves and as the last argument of every rack Move call.
            return Convert.ToInt32(Settings.GetValue("Tower" + tower + "SwingRate", 10));
        }

        public int Tower1SwingRate
        {
            get { return ((int)Settings["Tower1SwingRate"]); }
            set { Settings["Tower1SwingRate"] = value; }
        }
        public int Tower2SwingRate
        {
            get { return ((int)Settings["Tower2SwingRate"]); }
            set { Settings["Tower2SwingRate"] = value; }
        }

        #endregion SwingRate

        #region WorkPosition

        public int WorkPosition(int tower)
        {
            // Reads the per-tower work position with a fallback of 100.
            return Convert.ToInt32(Settings.GetValue("Tower" + tower + "WorkPosition", 100));
        }

        public int Tower1WorkPosition
        {
            get { return ((int)Settings["Tower1WorkPosition"]); }
            set { Settings["Tower1WorkPosition"] = value; }
        }
        public int Tower2WorkPosition
        {
            get { return ((int)Settings["Tower2WorkPosition"]); }
            set { Settings["Tower2WorkPosition"] = value; }
        }

        #endregion WorkPosition

        #region MaxPosition

        public int MaxPosition(int tower)
        {
            // Upper limit, in millimetres as the validator message puts it, that ValidateLift
            // accepts for a tower; the fallback is 100.
            return Convert.ToInt32(Settings.GetValue("Tower" + tower + "MaxPosition", 100));
        }

        public int Tower1MaxPosition
        {
            get { return ((int)Settings["Tower1MaxPosition"]); }
            set { Settings["Tower1MaxPosition"] = value; }
        }
        public int Tower2MaxPosition
        {
            get { return ((int)Settings["Tower2MaxPosition"]); }
            set { Settings["Tower2MaxPosition"] = value; }
        }

        #endregion MaxPosition

        /// <summary>
        /// Writes the low six bits of the code, least significant bit first. For example 5 gives
        /// "1","0","1" and then three zeros, so the result is "101000". Bits above the sixth are
        /// dropped, so 64 gives "000000".
        /// </summary>
        private string ConvertRackCode(int rackCode)
        {
            string result = string.Empty;
            for (int i = 6; i > 0; i--)
            {
                // Convert.ToChar(0) is the null character, which compares equal to 0, so a
                // remainder of 0 appends "0" and a remainder of 1 appends "1".
                result += Convert.ToChar(rackCode % 2) == 0 ? "0" : "1";
                rackCode /= 2;
            }
            return result;
        }

        /// <summary>
        /// Sets up the device in a fixed order: read its current config, write the input config
        /// back, load the rack definition, reset the rack, wait, then read the rack code. The same
        /// config and rack file are used for every tower.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // config data for the first (and only) tower
            string configFileIn = Path.Combine(@EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), Serial + "ConfigInput.xml");
            string configFileOut = Path.Combine(@EcoEnvironment.GetAllUsersApplicationDataHardwareSetupFolder(), Serial + "ConfigOutput.xml");
            // The path is relative to the process working directory, so the rack file is looked up
            // under a "Velvivel" folder there.
            string rackFilePath = Path.Combine(".", "Velvivel", RackDataFile + ".mtrf");
            // there is only one tower or all tower are identical (workaround, should better take n similar rack config files)  
            ConfigRead(Device, new StringBuilder(configFileOut));
            // copy once the current input config to the persisted file
            if (!File.Exists(configFileIn))
            {
                // The copy is made only when no input file exists yet. After that the input file
                // keeps any edits and is not overwritten by later device reads.
                File.Copy(configFileOut, configFileIn);
            }
            // write the current input config
            ConfigWrite(Device, new StringBuilder(configFileIn));
            // The rack definition must be loaded before the reset so that the reset works with the
            // selected rack layout.
            RackWrite(Device, new StringBuilder(rackFilePath));
            RackReset(Device);
            DateTime startTime = DateTime.Now;
            // Polls every 250 ms while the device still reports ready and stops after 4000 ms.
            // This gives the reset up to about four seconds to show as running before Wait is
            // called.
            while (IsReady)
            {
                Thread.Sleep(250);
                if ((DateTime.Now - startTime).TotalMilliseconds >= 4000)
                {
                    break;
                }
            }
            // Blocks in the base class until the started operation is finished, so the rack code
            // is read only after the reset.
            Wait(string.Empty);
            int rackCode = 0;
            // The return state is kept even when the read fails. In that case rackCode stays 0 and
            // TheRackCode becomes "000000".
            LastReturnState = RackCode(Device, ref rackCode);
            TheRackCode = ConvertRackCode(rackCode);
        }

        #region Specials

        #region Move

        /// <summary>
        /// Input is "tower;position", for example "1;5" for rack position 5 on tower 1. After
        /// sending, it waits up to four seconds for the motion to start and does not wait for it to
        /// end.
        /// </summary>
        private string Move(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            // If the position equals the last stored destination, nothing is sent, and the
            // returned state is whatever the previous call left.
            SetRackPosition(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
            DateTime startTime = DateTime.Now;
            // Same start-of-motion poll as in Initialize, without the final Wait, so the caller
            // gets control back while the rack may still be moving.
            while (IsReady)
            {
                Thread.Sleep(250);
                if ((DateTime.Now - startTime).TotalMilliseconds >= 4000)
                {
                    break;
                }
            }
            return LastReturnState.ToString();
        }

        /// <summary>
        /// Collects both errors, not just the first. For example "3;0" with the default rack gives
        /// "Tower 3 is out of range [1..2], Position 0 is out of range [1..12]".
        /// </summary>
        private string ValidateMove(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            int position = Convert.ToInt32(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            // Rack positions are one-based, unlike lift positions, which start at 0.
            if ((position < 1) || (position > MaximumRack))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Position {0} is out of range [1..{1}]", position, MaximumRack);
            }
            return errorMessage;
        }

        /// <summary>
        /// Input is just the tower number. The result is the rack position read from the device, or
        /// the cached one if the read fails.
        /// </summary>
        private string Rack_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            return GetRackPosition(Convert.ToInt32(args[0])).ToString();
        }

        #endregion Move

        #region Lift

        /// <summary>
        /// Lift counterpart of Move, using the same destination check and the same four-second
        /// start poll.
        /// </summary>
        private string Lift(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            SetLiftPosition(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
            DateTime startTime = DateTime.Now;
            while (IsReady)
            {
                Thread.Sleep(250);
                if ((DateTime.Now - startTime).TotalMilliseconds >= 4000)
                {
                    break;
                }
            }
            return LastReturnState.ToString();
        }

        /// <summary>
        /// Message pattern as in ValidateMove. The lift limit comes from that tower's MaxPosition
        /// setting, and a position of 0 is allowed.
        /// </summary>
        private string ValidateLift(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            int position = Convert.ToInt32(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            // If the tower is out of range, MaxPosition still looks up a "TowerN" key and falls
            // back to 100, so the position check still runs.
            if ((position < 0) || (position > MaxPosition(tower)))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Position {0} is out of range [0..{1}mm]", position, MaxPosition(tower));
            }
            return errorMessage;
        }


        /// <summary>
        /// Returns the lift position read from the device, or the cached value if the read fails.
        /// </summary>
        private string Lift_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            return GetLiftPosition(Convert.ToInt32(args[0])).ToString();
        }
        #endregion Lift

        #region Swing

        /// <summary>
        /// Unlike Move and Lift, this returns at once after sending, with no start poll.
        /// </summary>
        private string Swing(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            SetSwingAngle(Convert.ToInt32(args[0]), Convert.ToSingle(args[1]));
            return LastReturnState.ToString();
        }

        /// <summary>
        /// The angle is parsed as a float and must lie between -45 and 270 degrees inclusive; the
        /// message shows it with two decimals.
        /// </summary>
        private string ValidateSwing(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            float angle = Convert.ToSingle(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            if ((angle < -45f) || (angle > 270f))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Position {0:F2} is out of range [-45..270.0°]", angle);
            }
            return errorMessage;
        }

        private string Angle_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            // Formatted with two decimals, so a reading of 90 comes back as "90.00" in the current
            // culture.
            return GetSwingAngle(Convert.ToInt32(args[0])).ToString("F2");
        }

        #endregion Swing

        #region Stir

        /// <summary>
        /// Sends a stirrer speed and returns at once. ValidateStir limits the speed to -15..15.
        /// </summary>
        private string Stir(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            SetStirrer(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
            return LastReturnState.ToString();
        }

        /// <summary>
        /// Input is a tower number. Homing lowers the lift to 0, waits until the device is idle,
        /// and then moves the rack to position 1, all as one multi-step operation.
        /// </summary>
        private string Home(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            int tower = Convert.ToInt32(input);
            // MultipleActive stays true for the whole sequence and is reset in finally, so an
            // exception during the sequence cannot leave it set.
            MultipleActive = true;
            try
            {
                // Cleared before the steps so that a stop requested while the lift runs cancels
                // the following rack move.
                StopRequested = false;
                // lift first
                LastReturnState = Lift(Device, tower - 1, 0, LiftRate(tower));
                if (LastReturnState == eReturnstate.RET_STAT_OK)
                {
                    // The destination array is kept in step with the device, so a later LIFT to 0
                    // is treated as a repeat and skipped.
                    _liftDestination[tower - 1] = 0;
                    Thread.Sleep(250);
                    // The short sleep before the loop gives the device time to leave idle. Polling
                    // every 100 ms then ends when the lift stops or a call returns a non-OK state.
                    while (State != eDeviceState.CHG_STAT_IDLE && LastReturnState == eReturnstate.RET_STAT_OK)
                    {
                        Thread.Sleep(100);
                    }
                    // and move once the lift s finished
                    if (LastReturnState == eReturnstate.RET_STAT_OK && !StopRequested)
                    {
                        // Rack position 1 is the lowest value ValidateMove accepts. As with the
                        // lift, the call skips the destination check.
                        LastReturnState = Move(Device, tower - 1, 1, ShiftRate(tower), 2, SwingRate(tower));
                        _rackDestination[tower - 1] = 1;
                    }
                }
            }
            finally
            {
                // Always runs, so MultipleActive is cleared even if the lift step fails or throws.
                MultipleActive = false;
            }
            return LastReturnState.ToString();
        }

        /// <summary>
        /// Stirrer speed may be negative; the accepted range is -15 to 15 inclusive. Tower and
        /// speed errors are joined with ", ".
        /// </summary>
        private string ValidateStir(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            int speed = Convert.ToInt32(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            if ((speed < -15) || (speed > 15))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Speed {0} is out of range [-15..15]", speed);
            }
            return errorMessage;
        }

        /// <summary>
        /// Returns the last commanded stirrer speed from the cache; the device is not asked.
        /// </summary>
        private string Stir_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            return GetStirrer(Convert.ToInt32(args[0])).ToString();
        }
        #endregion Stir

        #region Pump

        /// <summary>
        /// Sends a pump setting and returns at once with the stored return state.
        /// </summary>
        private string Pump(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            SetPump(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
            return LastReturnState.ToString();
        }

        private string ValidatePump(string input)
        {
            // Only these four codes are accepted. Any other integer, such as 2, is rejected with a
            // message listing them in two-digit form.
            List<int> pumpPositions = new List<int>(new int[] {0, 1, 10, 11});
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            int position = Convert.ToInt32(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            if (!pumpPositions.Contains(position))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Position {0} is out of range [00,01,10,11]", position);
            }
            return errorMessage;
        }

        /// <summary>
        /// Returns the last commanded pump value from the cache, not a device reading.
        /// </summary>
        private string Pump_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            return GetPump(Convert.ToInt32(args[0])).ToString();
        }

        #endregion Pump

        #region Valve

        /// <summary>
        /// Valve counterpart of Pump: it sends the setting and returns at once.
        /// </summary>
        private string Valve(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            SetValve(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
            return LastReturnState.ToString();
        }

        /// <summary>
        /// Valves accept the same four codes as pumps, checked the same way.
        /// </summary>
        private string ValidateValve(string input)
        {
            List<int> valvePositions = new List<int>(new int[] { 0, 1, 10, 11 });
            List<object> args = StringParser.Scanf(input, "{0};{1}");
            if (args.Count != 2)
            {
                return @"No valid input found";
            }
            int tower = Convert.ToInt32(args[0]);
            int position = Convert.ToInt32(args[1]);
            string errorMessage = string.Empty;
            if ((tower < 1) || (tower > MaxTower))
            {
                errorMessage = string.Format(@"Tower {0} is out of range [1..{1}]", tower, MaxTower);
            }
            if (!valvePositions.Contains(position))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += @", ";
                }
                errorMessage += string.Format(@"Position {0} is out of range [00,01,10,11]", position);
            }
            return errorMessage;
        }

        /// <summary>
        /// Returns the cached valve value, which is 0 until one has been set.
        /// </summary>
        private string Valve_get(string input)
        {
            List<object> args = StringParser.Scanf(input, "{0}");
            if (args.Count != 1)
            {
                return eReturnstate.RET_STAT_argError.ToString();
            }
            return GetValve(Convert.ToInt32(args[0])).ToString();
        }
        #endregion Valve

        #endregion Specials

        #region Communication helper

        #region Rack and Magazine

        /// <summary>
        /// Reads the rack position for one tower. The cached value is passed by reference, so it is
        /// kept if the device does not overwrite it. The cache and event change only when the read
        /// returns OK and the value differs; otherwise the old cached value is returned.
        /// </summary>
        public int GetRackPosition(int tower)
        {
            int current = _rackPosition[tower - 1];
            int previous = current;
            // The device reads use a zero-based index, while this method takes a one-based tower
            // number.
            LastReturnState = RackPos(Device, tower - 1, ref current);
            if (LastReturnState == eReturnstate.RET_STAT_OK && current != previous)
            {
                _rackPosition[tower - 1] = current;
                OnRackPositionValueChanged(previous, current, tower); 
            }
            // On a failed read the caller still gets a number, so LastReturnState is the only sign
            // that the value may be stale.
            return _rackPosition[tower - 1];
        }

        /// <summary>
        /// Stores the destination before sending, so the stored target changes even when the Move
        /// call then fails.
        /// </summary>
        private void SetRackPosition(int tower, int value)
        {
            int desire = value;
            if (desire != _rackDestination[tower - 1])
            {
                _rackDestination[tower - 1] = desire;
                // The value 2 is passed as given to the device Move call, in the same way as in
                // Home.
                LastReturnState = Move(Device, tower - 1, desire, ShiftRate(tower), 2, SwingRate(tower));
            }
        }

        #endregion Rack and Magazine

        #region Lift

        /// <summary>
        /// Same read, compare and notify pattern as GetRackPosition, applied to the lift.
        /// </summary>
        public int GetLiftPosition(int tower)
        {
            int current = _liftPosition[tower - 1];
            int previous = current;
            LastReturnState = LiftPos(Device, tower - 1, ref current);
            if (LastReturnState == eReturnstate.RET_STAT_OK && current != previous)
            {
                _liftPosition[tower - 1] = current;
                OnLiftPositionValueChanged(previous, current, tower);
            }
            return _liftPosition[tower - 1];
        }

        /// <summary>
        /// Destination check as for the rack. A repeated request for the same height does nothing
        /// and leaves LastReturnState unchanged.
        /// </summary>
        private void SetLiftPosition(int tower, int value)
        {
            int desire = value;
            if (desire != _liftDestination[tower - 1])
            {
                _liftDestination[tower - 1] = desire;
                LastReturnState = Lift(Device, tower - 1, desire, LiftRate(tower));
            }
        }

        #endregion Lift

        #region Swing

        /// <summary>
        /// Same pattern for the swing angle. The comparison is exact float equality, so any
        /// difference in the read value counts as a change and fires the event.
        /// </summary>
        public float GetSwingAngle(int tower)
        {
            float current = _swingAngle[tower - 1];
            float previous = current;
            LastReturnState = SwingAngle(Device, tower - 1, ref current);
            if (LastReturnState == eReturnstate.RET_STAT_OK && current != previous)
            {
                _swingAngle[tower - 1] = current;
                OnSwingAngleValueChanged(previous, current, tower);
            }
            return _swingAngle[tower - 1];
        }

        /// <summary>
        /// Tracks the last requested angle, not the measured one. Sending the same float again is
        /// skipped.
        /// </summary>
        private void SetSwingAngle(int tower, float value)
        {
            float desire = value;
            if (desire != _swingAngleDestination[tower - 1])
            {
                _swingAngleDestination[tower - 1] = desire;
                LastReturnState = Swing(Device, tower - 1, desire, SwingRate(tower));
            }
        }

        #endregion Swing

        #region Stirrer

        /// <summary>
        /// No device read: the result is whatever SetStirrer last stored, starting at 0.
        /// </summary>
        public int GetStirrer(int tower)
        {
            return _stirrer[tower - 1];
        }

        /// <summary>
        /// The cache is updated and the event is raised once the value differs. The returned device
        /// state goes to LastReturnState but does not decide whether the event fires.
        /// </summary>
        private void SetStirrer(int tower, int value)
        {
            int desire = value;
            if (desire != _stirrer[tower - 1])
            {
                int current = _stirrer[tower - 1];
                _stirrer[tower - 1] = desire;
                LastReturnState = StirTower(Device, tower - 1, _stirrer[tower - 1]);
                // The old value passed to the event is the cached value from before this call.
                OnStirrerValueChanged(current, _stirrer[tower - 1], tower);
            }
        }

        #endregion Stirrer

        #region Valve

        /// <summary>
        /// Cached only, like GetStirrer.
        /// </summary>
        public int GetValve(int tower)
        {
            return _valve[tower - 1];
        }

        /// <summary>
        /// Same update-then-notify order as SetStirrer, applied to the valve.
        /// </summary>
        private void SetValve(int tower, int value)
        {
            int desire = value;
            if (desire != _valve[tower - 1])
            {
                int current = _valve[tower - 1];
                _valve[tower - 1] = desire;
                LastReturnState = Valve(Device, tower - 1, _valve[tower - 1]);
                OnValveValueChanged(current, _valve[tower - 1], tower);
            }
        }

        #endregion Valve

        #region Pump

        /// <summary>
        /// Cached only, like GetStirrer.
        /// </summary>
        public int GetPump(int tower)
        {
            return _pump[tower - 1];
        }

        /// <summary>
        /// Same update-then-notify order as SetStirrer. The device call is named through
        /// ExternalVelvivelOEM to reach the device-level Pump rather than the text command of the
        /// same name.
        /// </summary>
        private void SetPump(int tower, int value)
        {
            int desire = value;
            if (desire != _pump[tower - 1])
            {
                int current = _pump[tower - 1];
                _pump[tower - 1] = desire;
                LastReturnState = ExternalVelvivelOEM.Pump(Device, tower - 1, _pump[tower - 1]);
                OnPumpValueChanged(current, _pump[tower - 1], tower);
            }
        }

        #endregion Pump

        #endregion Communication helper

        #region Value changed events

        /// <summary>
        /// A custom accessor pair stores handlers in the NonSerialized field above. The other five
        /// events follow the same pattern.
        /// </summary>
        public event SampleProcessorValueChangeEventHandler<int> RackPositionValueChanged
        {
            add { _rackPositionValueChangedEvent += value; }
            remove { _rackPositionValueChangedEvent -= value; }
        }

        /// <summary>
        /// Raises only when at least one handler is attached. It passes this object as the sender
        /// and the one-based tower number.
        /// </summary>
        protected void OnRackPositionValueChanged(int old, int value, int tower)
        {
            if (_rackPositionValueChangedEvent != null)
            {
                _rackPositionValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<int>(old, value, tower));
            }
        }

        public event SampleProcessorValueChangeEventHandler<int> LiftPositionValueChanged
        {
            add { _liftPositionValueChangedEvent += value; }
            remove { _liftPositionValueChangedEvent -= value; }
        }

        protected void OnLiftPositionValueChanged(int old, int value, int tower)
        {
            if (_liftPositionValueChangedEvent != null)
            {
                _liftPositionValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<int>(old, value, tower));
            }
        }

        public event SampleProcessorValueChangeEventHandler<float> SwingAngleValueChanged
        {
            add { _swingAngleValueChangedEvent += value; }
            remove { _swingAngleValueChangedEvent -= value; }
        }

        protected void OnSwingAngleValueChanged(float old, float value, int tower)
        {
            if (_swingAngleValueChangedEvent != null)
            {
                _swingAngleValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<float>(old, value, tower));
            }
        }

        public event SampleProcessorValueChangeEventHandler<int> PumpValueChanged
        {
            add { _pumpValueChangedEvent += value; }
            remove { _pumpValueChangedEvent -= value; }
        }

        protected void OnPumpValueChanged(int old, int value, int tower)
        {
            if (_pumpValueChangedEvent != null)
            {
                _pumpValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<int>(old, value, tower));
            }
        }

        public event SampleProcessorValueChangeEventHandler<int> ValveValueChanged
        {
            add { _valveValueChangedEvent += value; }
            remove { _valveValueChangedEvent -= value; }
        }

        protected void OnValveValueChanged(int old, int value, int tower)
        {
            if (_valveValueChangedEvent != null)
            {
                _valveValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<int>(old, value, tower));
            }
        }

        public event SampleProcessorValueChangeEventHandler<int> StirrerValueChanged
        {
            add { _stirrerValueChangedEvent += value; }
            remove { _stirrerValueChangedEvent -= value; }
        }

        protected void OnStirrerValueChanged(int old, int value, int tower)
        {
            if (_stirrerValueChangedEvent != null)
            {
                _stirrerValueChangedEvent(this, new SampleProcessorValueChangeEventArgs<int>(old, value, tower));
            }
        }
        #endregion Value changed events
    }

    /// <summary>
    /// Serializable settings table type for this device. It adds no members to SettingsTable.
    /// </summary>
    [Serializable]
    internal class VelvivelSampleProcessorSettings : SettingsTable
    {
    }
}
