/*
 * Runs a tray-icon front end for a FirmwareUploadManager: the constructor builds the popup window,
 * the tray icon and the manager, and the FirmwareUploadManager setter wires the manager's device
 * events to handlers here. Each handler turns an event into a short text and hands it to the popup
 * through ShowInPopup, which also absorbs the type-load failures raised when the WPF popup cannot
 * load. NotifyIconKey swaps the tray icon as devices connect and disconnect. Callers call Start
 * after construction to begin automatic upload, and Stop or Dispose to end it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Interop;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaConnectionService;
using LanvaVan.Properties;


namespace LanvaVan.Renteria.AutolabConnectionService
{
    /// <summary>
    /// Points the designer toolbox at an icon embedded as a resource of this assembly.
    /// </summary>
    [ToolboxBitmap(typeof(AutolabFirmwareUploadControl), "Resources.Autolab16_32.ico")]
    public class AutolabFirmwareUploadControl : Component
    {

        public AutolabFirmwareUploadControl()
        {
            // Creating the popup inside ShowInPopup means a missing WPF runtime is only traced,
            // and _popupWindow then stays null.
            ShowInPopup(null, () => _popupWindow = new PopupWindow());
            // Must run before InitializeMyStuff, because setting NotifyIconKey writes to
            // notifyIcon, which is created here.
            InitializeComponent();
            InitializeMyStuff();
            // Assigning the property also subscribes the event handlers.
            InitializeFirmwareUpload();
        }

        public AutolabFirmwareUploadControl(System.ComponentModel.IContainer container)
            : this()
        {
            // Registering with the container lets the container dispose this component along with
            // its other members.
            container.Add(this);
        }

        private void InitializeMyStuff()
        {
            NotifyIconKey = IconKeys.AutolabNotConnected;
            ShowUploadProgress = true;
        }

        private void InitializeFirmwareUpload()
        {
            // Must come before the settings lines below, because FirmwareUploadSettings reads
            // through FirmwareUploadManager.
            FirmwareUploadManager = new FirmwareUploadManager();
            FirmwareUploadSettings.RequiredAppName      = @"Adk";
            FirmwareUploadSettings.RequiredVersion      = new Version(1, 0);
            FirmwareUploadSettings.ResetAtStartup       = true;
        }

        private void _fwUploadManager_DeviceException(object sender, ValueEventArgs<RenteriaConnectionException> e)
        {
            SetAutolabError(e.Value.ConnectionInfo);
        }

        private void _fwUploadManager_DeviceConnected(object sender, ValueEventArgs<RenteriaConnectionInfo> e)
        {
            // Only connections on the ECOLOAD driver get the USB-initializing message; other
            // drivers show nothing at this stage.
            if (e.Value.Driver == UsbDriverType.ECOLOAD)
            {
                SetUsbInitializing(e.Value);
            }
        }

        private void _fwUploadManager_DeviceUploaded(object sender, ValueEventArgs<RenteriaConnectionInfo> e)
        {
            // Builds a two-line text from the Version resource, the application version and the
            // serial.
            string msg = string.Format("{0} {1}\nSerial no.: {2}", Properties.Resource.Version, e.Value.ApplicationVersion, e.Value.InstrumentId.SerialUsedInUI);
            // Passes 5 as the last argument to ShowMessage, where the other messages here pass 2.
            ShowInPopup(msg, () => _popup.ShowMessage(e.Value, msg, 5));
            NotifyIconKey = IconKeys.AutolabConnected;
            SetConnectedDevices();
        }

        private void _fwUploadManager_DeviceDisconnected(object sender, ValueEventArgs<RenteriaConnectionInfo> e)
        {
            // The resource is used as a format string with one placeholder, filled with the serial
            // when the instrument is known and otherwise with the translated driver name.
            string strMsg = Properties.Resource.InstrumentDisconnected;
            if (e.Value.InstrumentId != null)
            {
                strMsg = String.Format(strMsg, e.Value.InstrumentId.SerialUsedInUI);
            }
            else
            {
                strMsg = String.Format(strMsg, ConvertDriver(e.Value));
            }

            ShowInPopup(strMsg, () => _popup.ShowMessage(e.Value, strMsg, 2));
            SetConnectedDevices();
            // The icon goes back to not-connected only once the last device has gone.
            if (_fwUploadManager.ConnectedDevices.Count == 0)
                NotifyIconKey = IconKeys.AutolabNotConnected;
        }

        /// <summary>
        /// Event handler that displays the current upload progress in the popup window.
        /// </summary>
        /// <param name="sender">The firmware upload manager.</param>
        /// <param name="e">Additional information (<see cref="AutolabConnectionUploadProgress"/>)</param>
        private void _fwUploadManager_DeviceUploadProgress(object sender, LanvaVan.Utils.ValueEventArgs<RenteriaConnectionUploadProgress> e)
        {
            if (this.ShowUploadProgress == true)
            {
                string title = string.Format("{0} - {1}", ConvertDriver(e.Value.ConnectionInfo), Properties.Resource.UploadingFirmware);
                // Convert.ToInt32 turns the manager's percentage into the integer the progress
                // display takes.
                ShowInPopup(title, () => _popup.ShowProgress(e.Value.ConnectionInfo, title, Convert.ToInt32(e.Value.Percentage), 2));
            }
        }

        void _fwUploadManager_DeviceResetProgress(object sender, ValueEventArgs<RenteriaConnectionInfo> e)
        {
            if (this.ShowUploadProgress == true)
            {
                string title = string.Format("{0} - {1}", ConvertDriver(e.Value), Properties.Resource.Reset);
                ShowInPopup(title, () => _popup.ShowMessage(e.Value, title, 2));
            }
        }

        private void _fwUploadManager_DeviceInitializing(object sender, ValueEventArgs<RenteriaConnectionInfo> e)
        {
            SetAutolabInitializing(e.Value);
        }

        /// <summary>
        /// Subscribed, but leaves the CancelEventArgs as it arrives.
        /// </summary>
        private void _fwUploadManager_AutolabConflictingProcesses(object sender, CancelEventArgs e)
        {
        }

        private void notifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            ShowInPopup(null, () =>
            {
                // Hovering over the tray icon opens the popup only when it is not already showing,
                // so repeated mouse moves do not reopen it.
                if (_popup.IsVisible == false)
                {
                    _popup.Popup();
                }
            });
        }

        /// <summary>
        /// Gets or sets the owner of control. Needed for correct hide/close operations.
        /// </summary>
        public Form Owner
        {
            set
            {
                ShowInPopup(null, () =>
                {
                    WindowInteropHelper iOwner = new WindowInteropHelper(_popup);
                    // Gives the WPF popup the form's native handle as owner, so it minimizes and
                    // closes with the form; value must not be null.
                    iOwner.Owner = value.Handle;
                });
            }
        }

        // The popup is a WPF window: held as object so this component loads where WPF is missing
        // (Mono); there what it would show is only traced.
        private object _popupWindow;
        /// <summary>
        /// Yields null when creating the popup failed, so later calls through it fail inside
        /// ShowInPopup.
        /// </summary>
        private PopupWindow _popup { get { return (PopupWindow)_popupWindow; } }

        /// <summary>
        /// Only TypeLoadException and FileNotFoundException are caught; any other exception from
        /// show propagates to the caller. text is used only for the trace line, so callers pass
        /// null when there is nothing to log.
        /// </summary>
        private void ShowInPopup(string text, Action show)
        {
            try
            {
                show();
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                EcoTrace.TraceInfo("Connection service (no popup: {0}): {1}", e.Message, text, "AutolabFirmwareUploadControl");
            }
        }

        private FirmwareUploadManager _fwUploadManager;
        /// <summary>
        /// Gets the firmware upload manager.
        /// </summary>
        public FirmwareUploadManager FirmwareUploadManager 
        { 
            get
            {
                return this._fwUploadManager;
            }
            // Detaches every handler from the old manager before attaching to the new one, so
            // reassigning never leaves handlers subscribed twice or still firing from a replaced
            // manager.
            private set 
            {
                if (_fwUploadManager != null) 
                {
                    _fwUploadManager.RenteriaConflictingProcesses -= _fwUploadManager_AutolabConflictingProcesses;
                    _fwUploadManager.DeviceConnected             -= _fwUploadManager_DeviceConnected;
                    _fwUploadManager.DeviceException             -= _fwUploadManager_DeviceException;
                    _fwUploadManager.DeviceInitializing          -= _fwUploadManager_DeviceInitializing;
                    _fwUploadManager.DeviceUploadProgress        -= _fwUploadManager_DeviceUploadProgress;
                    _fwUploadManager.DeviceResetProgress         -= _fwUploadManager_DeviceResetProgress;
                    _fwUploadManager.DeviceUploaded              -= _fwUploadManager_DeviceUploaded;
                    _fwUploadManager.DeviceDisconnected          -= _fwUploadManager_DeviceDisconnected;
                }

                this._fwUploadManager = value;

                if (_fwUploadManager != null) 
                {
                    _fwUploadManager.RenteriaConflictingProcesses += _fwUploadManager_AutolabConflictingProcesses;
                    _fwUploadManager.DeviceConnected             += _fwUploadManager_DeviceConnected;
                    _fwUploadManager.DeviceException             += _fwUploadManager_DeviceException;
                    _fwUploadManager.DeviceInitializing          += _fwUploadManager_DeviceInitializing;
                    _fwUploadManager.DeviceResetProgress         += _fwUploadManager_DeviceResetProgress;
                    _fwUploadManager.DeviceUploadProgress        += _fwUploadManager_DeviceUploadProgress;
                    _fwUploadManager.DeviceUploaded              += _fwUploadManager_DeviceUploaded;
                    _fwUploadManager.DeviceDisconnected          += _fwUploadManager_DeviceDisconnected;
                }
            }
        }

        /// <summary>
        /// Gets or sets the upload settings.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FirmwareUploadSettings FirmwareUploadSettings
        {
           get
            {
                // Throws if the manager is null; the constructor assigns it before anything reads
                // this.
                return FirmwareUploadManager.FirmwareUploadSettings;
            }
            set
            {
               FirmwareUploadManager.FirmwareUploadSettings = value;
            }
        }

        /// <summary>
        /// Set to true at construction; it gates only the upload and reset progress popups, not
        /// connect, disconnect or error messages.
        /// </summary>
        public bool ShowUploadProgress { get; set; }

        public void Start()
        {
            // Automatic upload is switched on before Start so devices already present are handled
            // by the first scan.
            FirmwareUploadManager.AutomaticUpload = true;
            FirmwareUploadManager.Start();
            // Checked right after Start; an empty list shows the not-connected message without any
            // connection info.
            if (FirmwareUploadManager.ConnectedDevices.Count == 0)
                ShowInPopup(Properties.Resource.NotConnected, () => _popup.ShowMessage(Properties.Resource.NotConnected, 2));
        }

        public void Stop()
        {
            FirmwareUploadManager.Stop();
        }

        /// <summary>
        /// Selects the tray icon; GetIcon maps each member to its resource.
        /// </summary>
        enum IconKeys
        {
            AutolabConnected,
            AutolabNotInitialized,
            AutolabNotConnected,
            AutolabBusy,
            AutolabUpdate
        }



        /// <summary>
        /// Write-only: the chosen key is not stored, only the icon it maps to.
        /// </summary>
        private IconKeys NotifyIconKey
        {
            set
            {
                notifyIcon.Icon = GetIcon(value);
            }
        }

        private static Icon GetIcon(IconKeys key)
        {
            if (key == IconKeys.AutolabUpdate)
                return Resource.AutolabUpdate16_32;

            if (key == IconKeys.AutolabConnected)
                return Resource.Autolab16_32;

            if (key == IconKeys.AutolabBusy)
                return Resource.AutolabBusy16_32;

            if (key == IconKeys.AutolabNotConnected)
                return Resource.AutolabNoConnect16_32;

            if (key == IconKeys.AutolabNotInitialized)
                return Resource.AutolabNotInit16_32;

            // Reached only for a value outside the five named members.
            return Resource.notOK16_32;
        }

        private void SetUsbInitializing(RenteriaConnectionInfo info)
        {
              string title = string.Format("{0} - {1}", ConvertDriver(info), Properties.Resource.InitializingUsb);
              ShowInPopup(title, () => _popup.ShowMessage(info, title, 2));
        }

        private void SetAutolabInitializing(RenteriaConnectionInfo info)
        {
            string title = string.Format("{0} - {1}", ConvertDriver(info), Properties.Resource.InitializingInterface);
            ShowInPopup(title, () => _popup.ShowMessage(info, title, 2));
        }

        private void SetAutolabError(RenteriaConnectionInfo info)
        {
            string title = string.Format("{0} - {1}", ConvertDriver(info), Properties.Resource.ErrorInConnection);
            ShowInPopup(title, () => _popup.ShowMessage(info, title, 2));
        }

        private void SetAutolabReset(RenteriaConnectionInfo info)
        {
            string title = string.Format("{0} - {1}", ConvertDriver(info), Properties.Resource.ResetInterface);
            ShowInPopup(title, () => _popup.ShowMessage(info, title, 2));
        }

        private void SetConnectedDevices()
        {
            // Devices without an InstrumentId are left out, since the popup lists them by serial;
            // the rest are sorted with RenteriaConnectionInfoComparer.
            List<RenteriaConnectionInfo> list = _fwUploadManager.ConnectedDevices.Where(i => i.InstrumentId != null).ToList();
            list.Sort(new RenteriaConnectionInfoComparer());
            // The traced text joins the serials with commas, for example "A1, B2" for two devices.
            ShowInPopup(string.Join(", ", list.Select(i => i.InstrumentId.SerialUsedInUI)), () => _popup.SetConnectedDevices(list));
        }

        private string ConvertDriver(RenteriaConnectionInfo info)
        {
            // Works on the connection's ToString text, replacing each driver token inside it.
            string value = info.ToString();

            // Both CYUSB and WINUSB map to the same label, so two drivers read the same in the
            // popup.
            return value.Replace("ECOUSB", "GPES").Replace("CYUSB", "NOVA").Replace("WINUSB", "NOVA");
        }

        public void NewVersionAvailable(VersionData data)
        {
            // Has no text to trace, so a missing popup leaves only the exception message in the
            // log.
            ShowInPopup(null, () => _popup.NewVersionAvailable(data));
        }

        protected override void Dispose(bool disposing)
        {
            // Both the tray icon and the manager are released only on an explicit dispose while
            // components exists.
            if (disposing && components != null)
            {
                // Disposes notifyIcon too, because InitializeComponent registered it in this
                // container, which removes the icon from the tray.
                components.Dispose();
                // The manager this component made goes with it (its USB watchers).
                FirmwareUploadManager.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon is visible at once but has no image until InitializeMyStuff sets NotifyIconKey.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.notifyIcon = new NotifyIcon(this.components);
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
        }

        /// <summary>
        /// Owns notifyIcon, so disposing it in Dispose releases the tray icon.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Its MouseMove opens the popup and its Icon is set through NotifyIconKey.
        /// </summary>
        private NotifyIcon notifyIcon;
    }
}
