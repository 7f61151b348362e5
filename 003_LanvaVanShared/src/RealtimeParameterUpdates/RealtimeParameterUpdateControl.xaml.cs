/*
 * Hosts one child editor per command that currently accepts realtime parameter updates, stacked
 * vertically and keyed by command. Add and remove calls may come from any thread and are
 * marshalled to the dispatcher. After each call the control's height is resized to fit the
 * remaining children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.RealtimeParameterUpdates
{
    /// <summary>
    /// Interaction logic for RealtimeParameterUpdateControl.xaml
    /// </summary>
    public partial class RealtimeParameterUpdateControl : UserControl
    {
        private readonly Dictionary<IRealtimeParameterUpdates, RealtimeParameterUpdateChildControl> children = new Dictionary<IRealtimeParameterUpdates, RealtimeParameterUpdateChildControl>();

        public RealtimeParameterUpdateControl()
        {
            InitializeComponent();
        }

        public void AddCommand(IRealtimeParameterUpdates command)
        {
            // Dispatcher.Invoke blocks the caller until the UI thread has added the child.
            if (Dispatcher.CheckAccess())
                AddCommandSafe(command);
            else
                Dispatcher.Invoke(new Action<IRealtimeParameterUpdates>(AddCommandSafe), command);
        }

        public void RemoveCommand(IRealtimeParameterUpdates command)
        {
            if (Dispatcher.CheckAccess())
                RemoveCommandSafe(command);
            else
                Dispatcher.Invoke(new Action<IRealtimeParameterUpdates>(RemoveCommandSafe), command);
        }

        private void AddCommandSafe(IRealtimeParameterUpdates command)
        {
            // A null or already-present command creates no second editor, but the height is still
            // recomputed.
            if (command != null && !children.ContainsKey(command))
            {
                var control = new RealtimeParameterUpdateChildControl(command);
                stackPanel.Children.Add(control);
                children.Add(command, control);
            }
            UpdateHeight();
        }

        private void RemoveCommandSafe(IRealtimeParameterUpdates command)
        {
            if (command != null && children.ContainsKey(command))
            {
                var control = children[command];
                stackPanel.Children.Remove(control);
                children.Remove(command);
            }
            UpdateHeight();
        }

        /// <summary>
        /// Each child is measured with unbounded space and the desired heights are summed. For
        /// example, children of 80 and 120 give a Height of 200.
        /// </summary>
        private void UpdateHeight()
        {
            double totalHeight = 0.0;

            Size MaxSize = new Size(Double.MaxValue, Double.MaxValue);
            foreach (UIElement element in stackPanel.Children)
            {
                element.Measure(MaxSize);
                totalHeight += element.DesiredSize.Height;
            }
            Height = totalHeight;
        }
    }
}
