/*
 * Exchanges NUL-terminated text with a device through the USB770 driver wrapper, using the index
 * stored in Settings under "Device". Driver errors here throw from Send and Receive, and
 * connection state is read live from the driver.
 */
using System;
using System.Windows.Controls;
using System.Management;
using Microsoft.Win32;


using System.Windows;
using System.IO.Ports;
using System.Net.NetworkInformation;
using LanvaVan.Utils;


namespace LanvaVan.Communication.External
{
    public class ExternalVelvivelSerialBus : ExternalDeviceBase
    {
        /// <summary>
        /// Writes the stored value, or 0 if there is none, back to Settings so the key is present
        /// before Device reads it.
        /// </summary>
        public ExternalVelvivelSerialBus()
        {
            Settings["Device"] = Settings.GetValue("Device", 0);
        }

        public int Device { get { return (int)Settings.GetValue("Device", 0); } }

        public override bool IsInitialized
        {
            get { return USB770.isConnected(Device); }
        }

        public override void Initialize()
        {
        }

        public override void Close()
        {
            USB770.disconnect(Device);
        }

        public override int Send(string command)
        {
            // A write error throws; the returned count is the full command length once it was sent.
            USB770.USB770_ERR rt = USB770.Write(Device, command);
            if (rt != USB770.USB770_ERR.USB770_OK)
                throw new Exception(String.Format("Sending to {0} returned {1}", Name, rt));
            return command.Length;
        }

        /// <summary>
        /// Read appends to received, so it starts empty; the terminating NUL is not included.
        /// </summary>
        public override string Receive()
        {
            string received = string.Empty;
            USB770.USB770_ERR rt = USB770.Read(Device, ref received);
            if (rt != USB770.USB770_ERR.USB770_OK)
                throw new Exception(String.Format("Receiving from {0} returned {1}", Name, rt));
            return received;
        }

    }
}
