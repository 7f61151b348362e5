/*
 * Shows a notification window at the top right of the primary screen. It holds a connected-devices
 * label, a new-version link and one row per connection for messages or progress. Public methods
 * can be called from any thread and marshal to the WPF dispatcher, where all state is touched.
 * Each update fades the window in. After a 6-second pause it fades out over 3 seconds unless the
 * mouse is over it. Rows grow when shown and shrink back to zero after their duration. Zero-height
 * rows are removed once the window has fully faded out and hidden.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using Application = System.Windows.Forms.Application;
using Screen = System.Windows.Forms.Screen;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    internal partial class PopupWindow
    {
        /// <summary>
        /// One row per connection key; a call with an equal key updates that row instead of adding
        /// another. Only the dispatcher thread reads or changes this dictionary.
        /// </summary>
        private readonly Dictionary<RenteriaConnectionInfo, PopupWindowItem> _items = new Dictionary<RenteriaConnectionInfo, PopupWindowItem>();

        public PopupWindow()
        {
            InitializeComponent();
        }

        public void ShowMessage(string message, double duration)
        {
            // A default RenteriaConnectionInfo acts as the key for messages not tied to an
            // instrument.
            ShowMessage(new RenteriaConnectionInfo(), message, duration);
        }

        public void ShowMessage(RenteriaConnectionInfo info, string message, double duration)
        {
            // On the UI thread the work runs directly. Otherwise Dispatcher.Invoke runs it there
            // and blocks the caller until it finishes.
            if (Dispatcher.CheckAccess())
            {
                ShowMessageThreadSafe(info, message, duration);
            }
            else
            {
                Dispatcher.Invoke(new Action<RenteriaConnectionInfo, string, double>(ShowMessageThreadSafe), info, message, duration);
            }
        }

        public void ShowProgress(RenteriaConnectionInfo info, string message, int percentage, double duration)
        {
            if (Dispatcher.CheckAccess())
            {
                ShowProgressThreadSafe(info, message, percentage, duration);
            }
            else
            {
                Dispatcher.Invoke(new Action<RenteriaConnectionInfo, string, int, double>(ShowProgressThreadSafe), info, message, percentage, duration);
            }
        }

        public void SetConnectedDevices(IList<RenteriaConnectionInfo> devices)
        {
            if (Dispatcher.CheckAccess())
            {
                SetConnectedDevicesThreadSafe(devices);
            }
            else
            {
                Dispatcher.Invoke(new Action<IList<RenteriaConnectionInfo>>(SetConnectedDevicesThreadSafe), devices);
            }
        }

        public void Popup()
        {
            if (Dispatcher.CheckAccess())
            {
                EnsureVisible();
            }
            else
            {
                Dispatcher.Invoke(new Action(EnsureVisible));
            }
        }

        public void NewVersionAvailable(VersionData data)
        {
            if (Dispatcher.CheckAccess())
            {
                // Shows the version text and link, then grows the block from height 0 to 43 over
                // half a second. It first re-invokes itself on the dispatcher when called from
                // another thread.
                versionRun.Text = string.Format("A new version of Nova is available ({0}).", data.DisplayVersion);
                versionHyperlink.NavigateUri = new UriBuilder(data.Path).Uri;
                versionTextBlock.Height = 0;
                versionTextBlock.Visibility = Visibility.Visible;
                EnsureVisible();
                var animation = new DoubleAnimation(43, TimeSpan.FromSeconds(0.5));
                versionTextBlock.BeginAnimation(HeightProperty, animation);
            }
            else
            {
                Dispatcher.Invoke(new Action<VersionData>(NewVersionAvailable), data);
            }
        }

        private void ShowMessageThreadSafe(RenteriaConnectionInfo info, string message, double duration)
        {
            var item = GetItem(info);
            // Hides the progress bar in case the row last showed progress.
            item.ProgressVisible = false;
            item.Message = message;

            ShowItem(item, duration);
        }

        private void ShowProgressThreadSafe(RenteriaConnectionInfo info, string message, int percentage, double duration)
        {
            var item = GetItem(info);
            item.ProgressVisible = true;
            item.Message = message;
            item.Percentage = percentage;

            ShowItem(item, duration);
        }

        // Always run on WPF dispatcher thread
        private PopupWindowItem GetItem(RenteriaConnectionInfo info)
        {
            // Runs only on the dispatcher thread, through the ThreadSafe methods. A new row starts
            // at height 0 so ShowItem can animate it open.
            if (_items.ContainsKey(info))
            {
                return _items[info];
            }

            // item doesn't exits yet: create new item and add it
            var item = new PopupWindowItem { Height = 0 };
            stackPanel.Children.Add(item);
            _items.Add(info, item);

            return item;
        }

        private void ShowItem(PopupWindowItem item, double duration)
        {
            EnsureVisible();

            // The row height follows the message's line count: "a\nb" has 2 lines, so it expands
            // to 11 + 2*16 = 43.
            var numberOfLines = item.Message.Split('\n').Count();

            var expandAnimation = new DoubleAnimation { To = 11 + numberOfLines * 16, Duration = TimeSpan.FromSeconds(0.5) };
            var shrinkAnimation = new DoubleAnimation { To = 0, Duration = TimeSpan.FromSeconds(0.5), BeginTime = TimeSpan.FromSeconds(duration) };
            // The shrink starts only after the expand completes, and its BeginTime delays it by
            // duration seconds, so a row stays fully open for about that long. Showing the row
            // again replaces both animations and restarts the timing.
            expandAnimation.Completed += (a, b) => item.BeginAnimation(HeightProperty, shrinkAnimation);
            item.BeginAnimation(HeightProperty, expandAnimation);
        }

        /// <summary>
        /// Every call restarts the fade-in, which replaces any pending fade-out. The fade-out is
        /// scheduled again only when that fade-in completes.
        /// </summary>
        private void EnsureVisible()
        {
            if (!IsVisible)
            {
                // A hidden window is shown fully transparent so the fade-in starts from 0.
                Opacity = 0;
                Show();
            }

            var onAnimation = new DoubleAnimation { To = 1, Duration = TimeSpan.FromSeconds(0.5) };

            var offAnimation = new DoubleAnimation { To = 0, Duration = TimeSpan.FromSeconds(3), BeginTime = TimeSpan.FromSeconds(6) };
            offAnimation.Completed += (a, b) =>
            {
                // The check skips hiding when the fade-out was interrupted before reaching 0. Only
                // then are collapsed rows dropped, so rows still open survive.
                if (Opacity == 0)
                {
                    Hide();

                    // clean up items
                    foreach (var info in _items.Where(item => item.Value.Height == 0).Select(item => item.Key).ToList())
                    {
                        stackPanel.Children.Remove(_items[info]);
                        _items.Remove(info);
                    }
                }
            };

            onAnimation.Completed += (a, b) =>
            {
                if (!IsMouseOver)
                {
                    // Compose hands off from the current opacity instead of snapping, and the
                    // 6-second BeginTime is the time the window stays fully visible.
                    BeginAnimation(OpacityProperty, offAnimation, HandoffBehavior.Compose);
                }
            };

            BeginAnimation(OpacityProperty, onAnimation);
        }

        /// <summary>
        /// Builds the label text and resizes it. Multi-stat instruments are grouped by cabinet with
        /// positions joined, giving "• C1 (1, 3)", and other instruments show only their serial.
        /// With an empty list the label reads "Connected devices: 0" at height 26.
        /// </summary>
        private void SetConnectedDevicesThreadSafe(IList<RenteriaConnectionInfo> devices)
        {
            var devicesText = new Dictionary<string, string>();
            EnsureVisible();
            string connectedDevices = "Connected devices: ";
            if (devices.Count == 0)
            {
                connectedDevices += "0";

            }
            else
            {
                foreach (var device in devices)
                {
                    if (device.InstrumentId.IsMultiStat)
                    {
                        var key = device.InstrumentId.CabinetUsedInUI;
                        var value = device.InstrumentId.CabinetPosition;
                        if (devicesText.ContainsKey(key))
                        {
                            devicesText[key] += ", " + value;
                        }
                        else
                        {
                            devicesText.Add(key, value.ToString());
                        }
                    }
                    else
                    {
                        var key = device.InstrumentId.SerialUsedInUI;
                        // Two non-multi-stat devices with the same serial make Add throw
                        // ArgumentException.
                        devicesText.Add(key, string.Empty);
                    }
                }
                foreach (var cabinet in devicesText.Keys)
                {
                    connectedDevices += Environment.NewLine;
                    connectedDevices += "• " + cabinet;
                    if (devicesText[cabinet] != string.Empty)
                    {
                        connectedDevices += string.Format(" ({0})", devicesText[cabinet]);
                    }
                }
            }
            topLabel.Content = connectedDevices;
            // Each listed cabinet or serial adds 16 to the base 26, so two entries give 58.
            var heightAnimation = new DoubleAnimation { To = 26 + (devicesText.Count) * 16, Duration = TimeSpan.FromSeconds(0.5) };
            topLabel.BeginAnimation(HeightProperty, heightAnimation);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var workingArea = Screen.PrimaryScreen.WorkingArea;

            // Converts the working area's bottom-right pixel corner with PointFromScreen, then
            // aligns the window's right edge to it and sizes its height to reach it from the top.
            Point corner = PointFromScreen(new Point(workingArea.Width, workingArea.Height));

            // Set the window's location.
            Left = corner.X - Width;

            Height = corner.Y;
            Top = 0;
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // when mouse is on window opacity animation is turned off
            var onAnimation = new DoubleAnimation { To = 1, Duration = TimeSpan.FromSeconds(0.5) };
            // This replaces any pending fade-out, so the window stays visible while the mouse is
            // over it.
            BeginAnimation(OpacityProperty, onAnimation);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // when mouse leaves window: turn opacity animation back on
            var offAnimation = new DoubleAnimation { To = 0, Duration = TimeSpan.FromSeconds(3), BeginTime = TimeSpan.FromSeconds(6) };
            offAnimation.Completed += (a, b) =>
                {
                    if (Opacity == 0)
                    {
                        Hide();
                    }
                };

            // After leaving, the window stays visible 6 seconds, then fades for 3 seconds and
            // hides. Unlike the EnsureVisible path it removes no rows.
            BeginAnimation(OpacityProperty, offAnimation, HandoffBehavior.Compose);
        }

        private void versionHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the update link by passing its URI to Process.Start.
            Process.Start(e.Uri.ToString());
        }
    }
}
