namespace RalraLio.Welderen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// An <see cref="List{T}"/> of <see cref="WelderenDevice"/> objects.
    /// </summary>
    public class WelderenDevices : List<WelderenDevice>
    {
        /// <summary>
        /// Delegate prototype for use in device events.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> that raised the event.</param>
        /// <param name="e">A <see cref="DeviceEventArgs"/> containing the device that was added or removed.</param>
        public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

        /// <summary>
        /// Event arguments related to <see cref="WelderenDevice"/> events.
        /// </summary>
        public class DeviceEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the <see cref="WelderenDevice"/> related to the event arguments.
            /// </summary>
            public WelderenDevice Device { get; internal set; }
        }
        /// <summary>
        /// Delegate prototype for use in device events.
        /// </summary>
        /// <param name="sender">The <see cref="WelderenDevices"/> that raised the event.</param>
        /// <param name="e">A <see cref="DeviceMessageEventArgs"/> containing the message that was sent.</param>
        public delegate void DeviceMessageEventHandler(object sender, DeviceMessageEventArgs e);


        /// <summary>
        /// Event arguments related to <see cref="WelderenDevice"/> events.
        /// </summary>
        public class DeviceMessageEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the <see cref="WelderenDevice"/> related to the event arguments.
            /// </summary>
            public WelderenDevice Device { get; internal set; }

            /// <summary>
            /// Gets the <see cref="System.Windows.Forms.Message"/> related to the event arguments.
            /// </summary>
            public Message Message { get; internal set; }
        }

        #region Listener
        /// <summary>
        /// A <see cref="NativeWindow"/> that will listen for USB device changes for Welderen.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        internal class WelderenListener : NativeWindow
        {
            /// <param name="m"><see cref="Message"/>'s associated with Windows USB device changes.</param>
            [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
            protected override void WndProc(ref Message m)
            {
                switch ((int)m.Msg)
                {
                    case WM_DEVICECHANGE:
                        // For WM_DEVICECHANGE the event code is carried in WParam; arrival and
                        // removal both trigger a full re-scan.
                        switch ((int)m.WParam)
                        {
                            case DBT_DEVICEARRIVAL:
                                WelderenDevices.Instance.DevicesChanged();
                                break;
                            case DBT_DEVICEREMOVECOMPLETE:
                                WelderenDevices.Instance.DevicesChanged();
                                break;
                        }
                        break;

                    // These driver messages are forwarded unchanged to DeviceMessage subscribers.
                    case WM_MEAS_READY:         // A new Sensor measurement is available
                    case WM_DBG_INFOAs:         // For debugging
                    case WM_DEVICE_RESET:       // USB Device reset
                        WelderenDevices.Instance.OnDeviceMessage(m);
                        break;
                }
                // Every message, handled or not, still gets default processing.
                base.WndProc(ref m);
            }


            public WelderenListener()
            {
                // The window handle must exist before it is registered for USB notifications.
                // The caption is set because Mono cannot create a window without one.
                CreateHandle(new CreateParams() { Caption = string.Empty });
                UsbNotification.RegisterUsbDeviceNotification(this.Handle);
            }

            private const int WM_DEVICECHANGE = 0x0219;
            private const int DBT_DEVICEARRIVAL = 0x8000;
            private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            private const int WM_APP = 0x8000;
            private const int WM_MEAS_READY = 0x8001;
            private const int WM_DBG_INFOAs = 0x8002;
            private const int WM_DEVICE_RESET = 0x8003;
        }
        #endregion

        private static WelderenDevices _instance = null;
        private WelderenListener Listener { get; set; }

        /// <summary>
        /// Gets the instance of the list of connected Welderen devices.
        /// </summary>
        public static WelderenDevices Instance
        {
            get
            {
                // Created on first access; construction also starts the driver and the listener
                // window.
                if (_instance == null)
                {
                    _instance = new WelderenDevices();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets the <see cref="IntPtr"/> handle to the window that was used to listen for device changes.
        /// </summary>
        public IntPtr Handle
        {
            get { return Listener.Handle; }
        }

        /// <summary>
        /// Gets a <see cref="Dictionary{TKey, TValue}"/> of all connected Welderen devices.
        /// </summary>
        public Dictionary<string, WelderenDevice> Devices { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelderenDevices"/> class.
        /// </summary>
        private WelderenDevices()
            : base()
        {
            Devices = new Dictionary<string, WelderenDevice>();
            Initialize();
        }

        /// <summary>
        /// Ensures cleanup of the resources
        /// </summary>
        ~WelderenDevices()
        {
            this.Close();
        }

        /// <summary>
        /// Initializes the Welderen devices.
        /// </summary>
        /// <remarks>
        /// Adds all currently connected Welderen devices to the collection and begins listening for changes in the connected list of devices.
        /// </remarks>
        public void Initialize()
        {
            // Existing devices are read first, which also runs AVS_Init; then the listener window
            // is created and registered so the driver can post messages to it.
            DevicesChanged();
            Listener = new WelderenListener();
            AVS5216.AVS_Register(this.Listener.Handle);
        }

        /// <summary>
        /// Closes all devices and cleans up resources.
        /// </summary>
        public void Close()
        {
            // Notifications stop first, then each device is removed and disposed, and AVS_Done
            // runs last after all devices are gone.
            UsbNotification.UnregisterUsbDeviceNotification();
            Listener = null;
            DevicesRemoveAll();
            AVS5216.AVS_Done();
        }

        /// <summary>
        /// Return an <see cref="WelderenDevice"/> that matches the specified name; otherwise, return null.
        /// </summary>
        /// <param name="name">The name of the <see cref="WelderenDevice"/> to search.</param>
        /// <returns>An <see cref="WelderenDevice"/> that matches the specified name; otherwise, return null.</returns>
        public WelderenDevice GetWelderenDeviceFromName(string name)
        {
            // Returns null when no name matches; SingleOrDefault throws if more than one device
            // shares the name.
            return Devices.Values.SingleOrDefault(d => d.Name == name);
        }

        /// <summary>
        /// Gets all the connected Welderen devices.
        /// </summary>
        private List<AVS5216.AvsIdentityType> DevicesGetAllConnected()
        {
            List<AVS5216.AvsIdentityType> allAvsDevices = new List<AVS5216.AvsIdentityType>();

            int connectedDevices = AVS5216.AVS_GetNrOfDevices();
            // A negative count is treated as no devices.
            if (connectedDevices < 0)
            {
                connectedDevices = 0;
            }

            // The list arrives as back-to-back identity records; with 3 devices the buffer holds 3
            // * structSize bytes.
            int structSize = Marshal.SizeOf(typeof(AVS5216.AvsIdentityType));
            uint requiredSize = (uint)(connectedDevices * structSize);
            uint providedSize = 0;
            byte[] buffer = new byte[requiredSize];

            // Retries while the driver reports it needs more bytes than were offered, e.g. when a
            // device is plugged in between the count and the list call.
            do
            {
                // At least one byte is allocated so that buffer[0] exists when no devices are
                // connected; passing ref to an element of an empty array would throw.
                buffer = new byte[Math.Max(1U, requiredSize)];
                providedSize = requiredSize;
                requiredSize = 0;
                // The return value replaces the earlier count and bounds the loop below.
                connectedDevices = (int)AVS5216.AVS_GetList(providedSize, ref requiredSize, ref buffer[0]);
            } while (requiredSize > providedSize);

            for (int index = 0; index < connectedDevices; ++index)
            {
                // Each record is copied to unmanaged memory and marshalled from there; the finally
                // frees it even if marshalling throws.
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(structSize);
                try
                {
                    System.Runtime.InteropServices.Marshal.Copy(buffer, index * structSize, ptr, structSize);
                    allAvsDevices.Add((AVS5216.AvsIdentityType)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(AVS5216.AvsIdentityType)));
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
            }
            return allAvsDevices;
        }

        /// <summary>
        /// Adjusts all Welderen devices in the <see cref="WelderenDevices"/> collection based on the connected Welderen devices.
        /// </summary>
        /// <remarks>
        /// Adds any connected Welderen devices that were not previously connected and removes any disconnected Welderen devices from the <see cref="WelderenDevices"/> colleciton.
        /// </remarks>
        private void DevicesChanged()
        {
            // Serializes list changes with DevicesRemoveAll.
            lock (this)
            {
                //Initialize before getting Devices!
                AVS5216.AVS_Init(0);

                // The driver is initialized before the list is read.
                var devices = DevicesGetAllConnected();

                // Devices are matched only by serial number; entries no longer reported are
                // removed before new ones are added.
                var disconnectedList = FindAll(d =>
                {
                    foreach (var type in devices)
                    {
                        if (type.m_SerialNumber.Equals(d.SerialNumber))
                        {
                            return false;
                        }
                    }
                    return true;
                });

                var connectedList = devices.FindAll(type =>
                {
                    foreach (WelderenDevice device in this)
                    {
                        if (type.m_SerialNumber.Equals(device.SerialNumber))
                        {
                            return false;
                        }
                    }
                    return true;
                });

                disconnectedList.ForEach(RemoveDevice);
                connectedList.ForEach(type =>
                {
                    WelderenDevice device = new WelderenDevice(type.m_SerialNumber);
                    AddDevice(device);
                });
            }
        }

        /// <summary>
        /// Add an <see cref="WelderenDevice"/> to the <see cref="WelderenDevices"/> collection.
        /// </summary>
        /// <param name="device">The <see cref="WelderenDevice"/> to add.</param>
        private void AddDevice(WelderenDevice device)
        {
            // The dictionary guard avoids a duplicate-key exception, but the list add below is
            // unconditional.
            if (!Devices.ContainsKey(device.SerialNumber))
            {
                this.Devices.Add(device.SerialNumber, device);
            }
            Add(device);
            // Raised after both collections hold the device, so handlers can look it up.
            OnDeviceArrived(device);
        }

        /// <summary>
        /// Removes an <see cref="WelderenDevice"/> from the <see cref="WelderenDevices"/> collection.
        /// </summary>
        /// <param name="device">The <see cref="WelderenDevice"/> to remove.</param>
        private void RemoveDevice(WelderenDevice device)
        {
            Devices.Remove(device.SerialNumber);
            Remove(device);
            // Handlers see the device after it has left both collections but before it is
            // disposed.
            OnDeviceRemoved(device);
            device.Dispose();
        }

        /// <summary>
        /// Removes all <see cref="WelderenDevice"/> objects from the <see cref="WelderenDevices"/> collection.
        /// </summary>
        private void DevicesRemoveAll()
        {
            lock (this)
            {
                // Always removes the first entry, because RemoveDevice shrinks the list and
                // enumerating it would throw.
                while (this.Count > 0)
                {
                    RemoveDevice(this[0]);
                }
            }
        }

        /// <summary>
        /// Occurs when a new <see cref="WelderenDevice"/> is added.
        /// </summary>
        public event DeviceEventHandler DeviceArrived;
        private void OnDeviceArrived(WelderenDevice device)
        {
            if (DeviceArrived != null)
            {
                DeviceArrived(this, new DeviceEventArgs() { Device = device });
            }
        }

        /// <summary>
        /// Occurs when a new <see cref="WelderenDevice"/> is removed.
        /// </summary>
        public event DeviceEventHandler DeviceRemoved;
        private void OnDeviceRemoved(WelderenDevice device)
        {
            if (DeviceRemoved != null)
            {
                DeviceRemoved(this, new DeviceEventArgs() { Device = device });
            }
        }

        /// <summary>
        /// Occurs when a message about an <see cref="WelderenDevice"/> is sent.
        /// </summary>
        public event DeviceMessageEventHandler DeviceMessage;
        private void OnDeviceMessage(Message msg)
        {
            if (DeviceMessage != null)
            {
                // Device is not set here, so handlers get null for it and must read the Message.
                DeviceMessage(this, new DeviceMessageEventArgs() { Message = msg });
            }
        }

        /// <summary>
        /// Contains the specified Welderen serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number of <see cref="WelderenDevice"/> to search for.</param>
        /// <returns>True if found; otherwise, false.</returns>
        public bool Contains(string serialNumber)
        {
            // A null serialNumber never matches, because CompareTo(null) returns a positive value.
            return Exists(d => d.SerialNumber.CompareTo(serialNumber) == 0);
        }

        /// <summary>
        /// Gets an <see cref="WelderenDevice"/> for the specified Welderen serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number of the <see cref="WelderenDevice"/> to search for.</param>
        public WelderenDevice this[string serialNumber]
        {
            // Returns null when no device has this serial number.
            get { return Find(d => d.SerialNumber.CompareTo(serialNumber) == 0); }
        }
    }
}
