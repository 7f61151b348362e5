/*
 * Wraps a native dosing and changer library, reached by P/Invoke, as an external device addressed
 * by an integer Device index. The private extern declarations are used only through public static
 * wrappers. Each wrapper holds one static lock for the length of its single native call, so calls
 * from every instance and thread are serialized. Instance members pass their Device index to those
 * wrappers and store each result code in LastReturnState instead of throwing. CHECKSTATE is the
 * one place that turns a failing code into an exception, after reading and clearing the device's
 * error stack. Text Send and Receive are inert, so work is driven through named special functions
 * such as WAIT and through the action methods, where Stop continues a held device before stopping
 * it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Management;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace LanvaVan.Communication.External
{
    /// <summary>
    /// Each instance speaks for one unit by its Device index, while the static wrappers and their
    /// lock are shared by all instances.
    /// </summary>
    [Serializable]
    public class ExternalVelvivelOEM : ExternalDeviceBase
    {
        #region ezusb helper functions
        /// <summary>
        /// Marshalled as its underlying int through StateOfDevice, so declaration order fixes the
        /// numbers: DOS_STAT_IDLE is 0, DOS_STAT_HOLD_FILL 12, CHG_STAT_HOLD 25 and STAT_UNDEFINED
        /// 28. Inserting or moving a member shifts every later value.
        /// </summary>
        public enum eDeviceState
        {
            DOS_STAT_IDLE,
            DOS_STAT_FILL,
            DOS_STAT_EXCHANGE,
            DOS_STAT_POSITION,
            DOS_STAT_ZEROADJUST,
            DOS_STAT_ADJUST,
            DOS_STAT_COCK,
            DOS_STAT_TOENDDOS,
            DOS_STAT_DOS,
            DOS_STAT_PREPAR,
            DOS_STAT_EMPTY,
            DOS_STAT_BUSY,
            DOS_STAT_HOLD_FILL,
            DOS_STAT_HOLD_EXCHANGE,
            DOS_STAT_HOLD_POSITION,
            DOS_STAT_HOLD_ZEROADJUST,
            DOS_STAT_HOLD_ADJUST,
            DOS_STAT_HOLD_TOENDDOS,
            DOS_STAT_HOLD_DOS,
            DOS_STAT_HOLD_PREPAR,
            DOS_STAT_HOLD_EMPTY,
            DOS_STAT_TIMEOUT,
            DOS_STAT_UNDEFINED,
            CHG_STAT_IDLE,
            CHG_STAT_INIT,
            CHG_STAT_HOLD,
            CHG_STAT_TIMEOUT,
            CHG_STAT_BUSY,
            STAT_UNDEFINED
        }

        /// <summary>
        /// Passed by value to DU_MakeStep, so DIR_fwd goes over as 0 and DIR_rev as 1.
        /// </summary>
        public enum eDirection
        {
            DIR_fwd,
            DIR_rev
        }

        /// <summary>
        /// Passed by value to DU_Cock; the positions give CK_MV_Asc 0 through CK_MV_NotOver 3.
        /// </summary>
        public enum eCockMove
        {
            CK_MV_Asc,
            CK_MV_Desc,
            CK_MV_Auto,
            CK_MV_NotOver
        }

        /// <summary>
        /// Returned by every native call except the first three declared below. RET_STAT_OK is 0
        /// and is the only value this class treats as success.
        /// </summary>
        public enum eReturnstate
        {
            RET_STAT_OK,
            RET_STAT_nvDevice,
            RET_STAT_commError,
            RET_STAT_argError,
            RET_STAT_nvAction,
            RET_STAT_fileNotFound,
            RET_STAT_corruptConfigData
        }

        #region dll functionas Ex for Ex(tern)
        /// <summary>
        /// EntryPoint names the real export; the Ex suffix only keeps the private declaration apart
        /// from the public locked wrapper that bears the export's name.
        /// </summary>
        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "InitVelvivelOEMInterface", SetLastError = true)]
        private static extern bool InitVelvivelOEMInterfaceEx();

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Shutdown", SetLastError = true)]
        private static extern void ShutdownEx();

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetNumberOfDevices", SetLastError = true)]
        private static extern int GetNumberOfDevicesEx();

        /// <summary>
        /// A StringBuilder with a size argument is a buffer the library writes into; the caller
        /// sizes it and passes its capacity, as CHECKSTATE does with 1024.
        /// </summary>
        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetDeviceType", SetLastError = true)]
        private static extern eReturnstate GetDeviceTypeEx(int Device, StringBuilder Type, int TypeBufSize);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetDeviceSerialNumber", SetLastError = true)]
        private static extern eReturnstate GetDeviceSerialNumberEx(int Device, StringBuilder SerialNumber, int SerialBufSize);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "ClearErrorStack", SetLastError = true)]
        private static extern eReturnstate ClearErrorStackEx(int Device);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetGeneralError", SetLastError = true)]
        private static extern eReturnstate GetGeneralErrorEx(int Device, int ErrorNumber, StringBuilder ErrorCode, int ErrorBufSize);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetSpecificError", SetLastError = true)]
        private static extern eReturnstate GetSpecificErrorEx(int Device, int ErrorNumber, StringBuilder ErrorCode, int ErrorBufSize);

        /// <summary>
        /// The ref argument goes in with the caller's value and comes back with whatever the
        /// library stored, which is how every position, volume and state query returns its reading.
        /// </summary>
        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "StateOfDevice", SetLastError = true)]
        private static extern eReturnstate StateOfDeviceEx(int Device, ref eDeviceState DeviceState);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Stop", SetLastError = true)]
        private static extern eReturnstate StopEx(int Device);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Hold", SetLastError = true)]
        private static extern eReturnstate HoldEx(int Device);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Continue", SetLastError = true)]
        private static extern eReturnstate ContinueEx(int Device);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetCylVolume", SetLastError = true)]
        private static extern eReturnstate GetCylVolumeEx(int Device, ref int Volume);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "PistonPos", SetLastError = true)]
        private static extern eReturnstate PistonPosEx(int Device, ref int Position);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Volume", SetLastError = true)]
        private static extern eReturnstate VolumeEx(int Device, ref float Volume);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "CockPos", SetLastError = true)]
        private static extern eReturnstate CockPosEx(int Device, ref int Position);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_Cock", SetLastError = true)]
        private static extern eReturnstate DU_CockEx(int Device, int Port, eCockMove Move, int NotOver);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_ToEnd", SetLastError = true)]
        private static extern eReturnstate DU_ToEndEx(int Device, float Rate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_MakeStep", SetLastError = true)]
        private static extern eReturnstate DU_MakeStepEx(int Device, int Fillport, float Volume,
                                                          eDirection Direction, float FwdRate, float RevRate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_Fill", SetLastError = true)]
        private static extern eReturnstate DU_FillEx(int Device, int Port, float RevRate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_Exchange", SetLastError = true)]
        private static extern eReturnstate DU_ExchangeEx(int Device, int Port, float RevRate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_Prep", SetLastError = true)]
        private static extern eReturnstate DU_PrepEx(int Device, int InPort, float InVolume, float InRate,
                                    int OutPort, float OutVolume, float OutRate, int SpecPort, float SpecVolume, float SpecRate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "DU_Empty", SetLastError = true)]
        private static extern eReturnstate DU_EmptyEx(int Device, int InPort, float InVolume, float InRate,
                                    int OutPort, float OutVolume, float OutRate, int SpecPort, float SpecVolume, float SpecRate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Stirrer", SetLastError = true)]
        private static extern eReturnstate StirrerEx(int Device, int Speed);

        /// <summary>
        /// No size goes with this builder or with those of the Config and Rack calls; the caller's
        /// text is handed over as it stands.
        /// </summary>
        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "SetDigitalOutputs", SetLastError = true)]
        private static extern eReturnstate SetDigitalOutputsEx(int Device, StringBuilder bitMapString);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "GetDigitalInputs", SetLastError = true)]
        private static extern eReturnstate GetDigitalInputsEx(int Device, StringBuilder bitMapString, int bitMapStringSize);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "ConfigWrite", SetLastError = true)]
        private static extern eReturnstate ConfigWriteEx(int Device, StringBuilder configFullPath);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "ConfigRead", SetLastError = true)]
        private static extern eReturnstate ConfigReadEx(int Device, StringBuilder configFullPath);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "ConfigLog", SetLastError = true)]
        private static extern eReturnstate ConfigLogEx(int Device, StringBuilder configFullPath);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "RackWrite", SetLastError = true)]
        private static extern eReturnstate RackWriteEx(int Device, StringBuilder rackFullPath);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "RackReset", SetLastError = true)]
        private static extern eReturnstate RackResetEx(int Device);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Lift", SetLastError = true)]
        private static extern eReturnstate LiftEx(int Device, int Tower, int Position, int Liftrate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Move", SetLastError = true)]
        private static extern eReturnstate MoveEx(int Device, int Tower, int Position, int Shiftrate,
                           int Direction, int Swingrate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Swing", SetLastError = true)]
        private static extern eReturnstate SwingEx(int Device, int Tower, float Angle, int Swingrate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "StirTower", SetLastError = true)]
        private static extern eReturnstate StirTowerEx(int Device, int Tower, int Stirringrate);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Pump", SetLastError = true)]
        private static extern eReturnstate PumpEx(int Device, int Tower, int Pump);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Valve", SetLastError = true)]
        private static extern eReturnstate ValveEx(int Device, int Tower, int Valve);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "PerPump", SetLastError = true)]
        private static extern eReturnstate PerPumpEx(int Device, int Speed);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "Inject", SetLastError = true)]
        private static extern eReturnstate InjectEx(int Device, int State);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "LiftPos", SetLastError = true)]
        private static extern eReturnstate LiftPosEx(int Device, int Tower, ref int Position);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "SwingAngle", SetLastError = true)]
        private static extern eReturnstate SwingAngleEx(int Device, int Tower, ref float Angle);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "RackPos", SetLastError = true)]
        private static extern eReturnstate RackPosEx(int Device, int Tower, ref int Position);

        [DllImport("VelvivelOEMInterface.dll", EntryPoint = "RackCode", SetLastError = true)]
        private static extern eReturnstate RackCodeEx(int Device, ref int Code);
        #endregion
        #endregion
        #region VelvivelOEM(Ex) interfaces, protectec by stateLock

        /// <summary>
        /// Static, so one lock covers every instance and device. It is held for only one native
        /// call at a time: a sequence such as Continue then Stop is two separate locked calls, and
        /// another thread may call in between.
        /// </summary>
        private static readonly object stateLock = new object();
        /// <summary>
        /// Every wrapper below follows this shape: take the shared lock, forward the arguments
        /// unchanged and return the native result. Nothing here checks the result; callers store or
        /// test it.
        /// </summary>
        public static bool InitVelvivelOEMInterface()
        {
            lock (stateLock) { return InitVelvivelOEMInterfaceEx(); }
        }

        public static void Shutdown()
        {
            lock (stateLock) { ShutdownEx(); }
        }

        /// <summary>
        /// Returns a plain count, not an eReturnstate, so there is no error code to test.
        /// </summary>
        public static int GetNumberOfDevices()
        {
            lock (stateLock) { return GetNumberOfDevicesEx(); }
        }

        /// <summary>
        /// Type must have room for TypeBufSize characters; passing its Capacity, as CHECKSTATE does
        /// for its buffers, keeps the two in step.
        /// </summary>
        public static eReturnstate GetDeviceType(int Device, StringBuilder Type, int TypeBufSize)
        {
            lock (stateLock) { return GetDeviceTypeEx(Device, Type, TypeBufSize); }
        }

        public static eReturnstate GetDeviceSerialNumber(int Device, StringBuilder SerialNumber, int SerialBufSize)
        {
            lock (stateLock) { return GetDeviceSerialNumberEx(Device, SerialNumber, SerialBufSize); }
        }

        public static eReturnstate ClearErrorStack(int Device)
        {
            lock (stateLock) { return ClearErrorStackEx(Device); }
        }

        public static eReturnstate GetGeneralError(int Device, int ErrorNumber, StringBuilder ErrorCode, int ErrorBufSize)
        {
            lock (stateLock) { return GetGeneralErrorEx(Device, ErrorNumber, ErrorCode, ErrorBufSize); }
        }

        public static eReturnstate GetSpecificError(int Device, int ErrorNumber, StringBuilder ErrorCode, int ErrorBufSize)
        {
            lock (stateLock) { return GetSpecificErrorEx(Device, ErrorNumber, ErrorCode, ErrorBufSize); }
        }

        public static eReturnstate StateOfDevice(int Device, ref eDeviceState DeviceState)
        {
            lock (stateLock) { return StateOfDeviceEx(Device, ref DeviceState); }
        }

        /// <summary>
        /// Instance code calling Stop(Device) or Continue(Device) binds to these static int
        /// overloads, not to the parameterless instance methods of the same names.
        /// </summary>
        public static eReturnstate Stop(int Device)
        {
            lock (stateLock) { return StopEx(Device); }
        }

        /// <summary>
        /// The instance Stop sends Continue through the wrapper below when the device reads as
        /// held.
        /// </summary>
        public static eReturnstate Hold(int Device)
        {
            lock (stateLock) { return HoldEx(Device); }
        }

        public static eReturnstate Continue(int Device)
        {
            lock (stateLock) { return ContinueEx(Device); }
        }

        public static eReturnstate GetCylVolume(int Device, ref int Volume)
        {
            lock (stateLock) { return GetCylVolumeEx(Device, ref Volume); }
        }

        public static eReturnstate PistonPos(int Device, ref int Position)
        {
            lock (stateLock) { return PistonPosEx(Device, ref Position); }
        }

        /// <summary>
        /// Volume reports a float, while GetCylVolume and PistonPos report ints.
        /// </summary>
        public static eReturnstate Volume(int Device, ref float Volume)
        {
            lock (stateLock) { return VolumeEx(Device, ref Volume); }
        }

        public static eReturnstate CockPos(int Device, ref int Position)
        {
            lock (stateLock) { return CockPosEx(Device, ref Position); }
        }

        public static eReturnstate DU_Cock(int Device, int Port, eCockMove Move, int NotOver)
        {
            lock (stateLock) { return DU_CockEx(Device, Port, Move, NotOver); }
        }

        public static eReturnstate DU_ToEnd(int Device, float Rate)
        {
            lock (stateLock) { return DU_ToEndEx(Device, Rate); }
        }

        /// <summary>
        /// Volume, FwdRate and RevRate are all floats passed by position, so swapping them compiles
        /// but sends different values.
        /// </summary>
        public static eReturnstate DU_MakeStep(int Device, int Fillport, float Volume,
                                                          eDirection Direction, float FwdRate, float RevRate)
        {
            lock (stateLock) { return DU_MakeStepEx(Device, Fillport, Volume, Direction, FwdRate, RevRate); }
        }

        public static eReturnstate DU_Fill(int Device, int Port, float RevRate)
        {
            lock (stateLock) { return DU_FillEx(Device, Port, RevRate); }
        }

        public static eReturnstate DU_Exchange(int Device, int Port, float RevRate)
        {
            lock (stateLock) { return DU_ExchangeEx(Device, Port, RevRate); }
        }

        /// <summary>
        /// DU_Prep and DU_Empty share one signature of three port, volume and rate groups (in, out,
        /// spec), forwarded in that order; arguments of equal type can be swapped without a compile
        /// error.
        /// </summary>
        public static eReturnstate DU_Prep(int Device, int InPort, float InVolume, float InRate,
                                    int OutPort, float OutVolume, float OutRate, int SpecPort, float SpecVolume, float SpecRate)
        {
            lock (stateLock) { return DU_PrepEx(Device, InPort, InVolume, InRate, OutPort, OutVolume, OutRate, SpecPort, SpecVolume, SpecRate); }
        }

        public static eReturnstate DU_Empty(int Device, int InPort, float InVolume, float InRate,
                                    int OutPort, float OutVolume, float OutRate, int SpecPort, float SpecVolume, float SpecRate)
        {
            lock (stateLock) { return DU_EmptyEx(Device, InPort, InVolume, InRate, OutPort, OutVolume, OutRate, SpecPort, SpecVolume, SpecRate); }
        }

        public static eReturnstate Stirrer(int Device, int Speed)
        {
            lock (stateLock) { return StirrerEx(Device, Speed); }
        }

        public static eReturnstate SetDigitalOutputs(int Device, StringBuilder bitMapString)
        {
            lock (stateLock) { return SetDigitalOutputsEx(Device, bitMapString); }
        }

        public static eReturnstate GetDigitalInputs(int Device, StringBuilder bitMapString, int bitMapStringSize)
        {
            lock (stateLock) { return GetDigitalInputsEx(Device, bitMapString, bitMapStringSize); }
        }

        public static eReturnstate ConfigWrite(int Device, StringBuilder configFullPath)
        {
            lock (stateLock) { return ConfigWriteEx(Device, configFullPath); }
        }

        public static eReturnstate ConfigRead(int Device, StringBuilder configFullPath)
        {
            lock (stateLock) { return ConfigReadEx(Device, configFullPath); }
        }

        public static eReturnstate ConfigLog(int Device, StringBuilder configFullPath)
        {
            lock (stateLock) { return ConfigLogEx(Device, configFullPath); }
        }

        public static eReturnstate RackWrite(int Device, StringBuilder rackFullPath)
        {
            lock (stateLock) { return RackWriteEx(Device, rackFullPath); }
        }

        public static eReturnstate RackReset(int Device)
        {
            lock (stateLock) { return RackResetEx(Device); }
        }

        /// <summary>
        /// The tower calls take the Tower number after Device; the unit-wide calls such as Stirrer,
        /// PerPump and Inject take none.
        /// </summary>
        public static eReturnstate Lift(int Device, int Tower, int Position, int Liftrate)
        {
            lock (stateLock) { return LiftEx(Device, Tower, Position, Liftrate); }
        }

        public static eReturnstate Move(int Device, int Tower, int Position, int Shiftrate,
                           int Direction, int Swingrate)
        {
            lock (stateLock) { return MoveEx(Device, Tower, Position, Shiftrate, Direction, Swingrate); }
        }

        public static eReturnstate Swing(int Device, int Tower, float Angle, int Swingrate)
        {
            lock (stateLock) { return SwingEx(Device, Tower, Angle, Swingrate); }
        }

        public static eReturnstate StirTower(int Device, int Tower, int Stirringrate)
        {
            lock (stateLock) { return StirTowerEx(Device, Tower, Stirringrate); }
        }

        public static eReturnstate Pump(int Device, int Tower, int Pump)
        {
            lock (stateLock) { return PumpEx(Device, Tower, Pump); }
        }

        public static eReturnstate Valve(int Device, int Tower, int Valve)
        {
            lock (stateLock) { return ValveEx(Device, Tower, Valve); }
        }

        public static eReturnstate PerPump(int Device, int Speed)
        {
            lock (stateLock) { return PerPumpEx(Device, Speed); }
        }

        public static eReturnstate Inject(int Device, int State)
        {
            lock (stateLock) { return InjectEx(Device, State); }
        }

        public static eReturnstate LiftPos(int Device, int Tower, ref int Position)
        {
            lock (stateLock) { return LiftPosEx(Device, Tower, ref Position); }
        }

        public static eReturnstate SwingAngle(int Device, int Tower, ref float Angle)
        {
            lock (stateLock) { return SwingAngleEx(Device, Tower, ref Angle); }
        }

        public static eReturnstate RackPos(int Device, int Tower, ref int Position)
        {
            lock (stateLock) { return RackPosEx(Device, Tower, ref Position); }
        }

        public static eReturnstate RackCode(int Device, ref int Code)
        {
            lock (stateLock) { return RackCodeEx(Device, ref Code); }
        }
        #endregion

        /// <summary>
        /// Set by Initialize and cleared by Close; no device query backs it.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// LastReturnState starts as OK so that WAIT reports RET_STAT_OK before any native call.
        /// WAIT is registered here, so subclasses that call base() get it before adding their own
        /// specials.
        /// </summary>
        public ExternalVelvivelOEM()
        {
            LastReturnState = eReturnstate.RET_STAT_OK;
            SpecialsFunctions.Add("WAIT", new DoSpecial(Wait));
        }

        /// <summary>
        /// A device counts as ready only if the base class agrees and no operation has set
        /// MultipleActive.
        /// </summary>
        public override bool IsReady
        {
            get
            {
                return base.IsReady && !MultipleActive;
            }
        }

        /// <summary>
        /// Ignores its input and polls IsReady every 100 ms on the calling thread. It then returns
        /// the name of the last result code, such as RET_STAT_OK.
        /// </summary>
        protected string Wait(string input)
        {
            while (!IsReady) Thread.Sleep(100);
            return LastReturnState.ToString();
        }

        public override bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Does nothing for RET_STAT_OK. For any other code it reads error entry 0 of the general
        /// and specific lists into 1024-character buffers, clears the device's error stack and
        /// throws with Name, the code and both texts. The results of those three calls are not
        /// checked, so an empty text can appear in the message.
        /// </summary>
        protected void CHECKSTATE(eReturnstate rs)
        {
            if (rs != eReturnstate.RET_STAT_OK)
            {
                StringBuilder generalError = new StringBuilder(1024);
                StringBuilder specificError = new StringBuilder(1024);

                // Only ErrorNumber 0 is read from each list.
                GetGeneralError(Device, 0, generalError, generalError.Capacity);
                GetSpecificError(Device, 0, specificError, specificError.Capacity);
                ClearErrorStack(Device);

                // For rs = RET_STAT_commError the message reads "Initialization of", then Name,
                // then RET_STAT_commError and the two error texts.
                throw new Exception(String.Format("Initialization of {0} returned {1} {2} {3}",
                    Name, rs, generalError, specificError));
            }
        }

        /// <summary>
        /// Makes no native call and does not check Device; IsInitialized reports true from here
        /// until Close.
        /// </summary>
        public override void Initialize()
        {
            _isInitialized = true; // nothing required here
        }

        /// <summary>
        /// Stop runs before the flag drops, and its errors land in LastReturnState rather than
        /// being thrown.
        /// </summary>
        public override void Close()
        {
            this.Stop();
            _isInitialized = false; // nothing to do here
        }

        /// <summary>
        /// Text commands are not used by this device: Send reports 0 characters and Receive an
        /// empty string, whatever the input.
        /// </summary>
        public override int Send(string command)
        {
            return 0;// nothing to do here
        }

        public override string Receive()
        {
            return ""; // nothing to do here
        }

        #region Useful actions

        /// <summary>
        /// Reads State first, which queries the device and overwrites LastReturnState. Continue is
        /// sent only when that query succeeds and the state is one of the nine DOS hold states or
        /// CHG_STAT_HOLD. For example, DOS_STAT_HOLD_DOS goes Continue then Stop, DOS_STAT_DOS goes
        /// straight to Stop, and a failed query skips Continue.
        /// </summary>
        public void Stop()
        {
            //This function should be problem independent, we could get a device which is still working (could
            //have been set from outside though).
            eDeviceState ds = State;
            // Two steps: a device on hold is continued first, then stopped.
            if (LastReturnState == eReturnstate.RET_STAT_OK &&
                (ds == eDeviceState.CHG_STAT_HOLD ||
                ds == eDeviceState.DOS_STAT_HOLD_FILL ||
                ds == eDeviceState.DOS_STAT_HOLD_EXCHANGE ||
                ds == eDeviceState.DOS_STAT_HOLD_POSITION ||
                ds == eDeviceState.DOS_STAT_HOLD_ZEROADJUST ||
                ds == eDeviceState.DOS_STAT_HOLD_ADJUST ||
                ds == eDeviceState.DOS_STAT_HOLD_TOENDDOS ||
                ds == eDeviceState.DOS_STAT_HOLD_DOS ||
                ds == eDeviceState.DOS_STAT_HOLD_PREPAR ||
                ds == eDeviceState.DOS_STAT_HOLD_EMPTY))
                LastReturnState = Continue(Device);
            // Flagged before the native Stop is issued, and set even if that call fails.
            StopRequested = true;
            // Always sent; if the state query or Continue failed, the error code from that call is
            // kept rather than overwritten.
            eReturnstate stopState = Stop(Device);
            if (LastReturnState == eReturnstate.RET_STAT_OK)
                LastReturnState = stopState;
        }

        /// <summary>
        /// Hold and Continue store their result instead of throwing, so check LastReturnState after
        /// calling them. The class-qualified name reaches the static int overload.
        /// </summary>
        public void Hold()
        {
            LastReturnState = ExternalVelvivelOEM.Hold(Device);
        }

        public void Continue()
        {
            LastReturnState = ExternalVelvivelOEM.Continue(Device);
        }

        /// <summary>
        /// Every read is a native call, so reading State also replaces LastReturnState, and two
        /// reads can give different answers.
        /// </summary>
        public ExternalVelvivelOEM.eDeviceState State
        {
            get
            {
                // Seeded with STAT_UNDEFINED; because it is passed by ref, that value comes back
                // unchanged if the library writes nothing.
                eDeviceState ds = eDeviceState.STAT_UNDEFINED;
                LastReturnState = StateOfDevice(Device, ref ds);
                return ds;
            }
        }

        /// <summary>
        /// The index handed to every native call and to CHECKSTATE; it defaults to 0 until set.
        /// </summary>
        public int Device { get; set; }
        public String Serial { get; set; }
        public String Type { get; set; }
        /// <summary>
        /// Result of the last native call made by an instance member. Only RET_STAT_OK means
        /// success, and the setter is limited to the class and its subclasses.
        /// </summary>
        public eReturnstate LastReturnState { get; protected set; }
        /// <summary>
        /// Set by Stop before it sends the native stop; this class never clears it.
        /// </summary>
        protected bool StopRequested { get; set; }
        bool _multipleActive = false;
        /// <summary>
        /// Reads and writes lock on the instance itself; IsReady reads it on whatever thread calls
        /// it.
        /// </summary>
        protected bool MultipleActive
        {
            get
            {
                lock (this)
                {
                    return _multipleActive;
                }
            }
            set
            {
                lock (this)
                {
                    _multipleActive = value;
                }
            }
        }
        #endregion
    }
}
