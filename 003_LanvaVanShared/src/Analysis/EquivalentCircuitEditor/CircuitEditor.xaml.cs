/*
 * Shows a drawing surface next to a side tab panel that slides open and closed and lists editable
 * properties for the current selection. The selection handler rebuilds the properties panel with a
 * name box and one FitParameterGrid per fit parameter, and both redraw the drawing after an edit.
 * The panel opens on mouse hover or keyboard focus. It closes only when both are gone and the pin
 * toggle is unchecked. The pin state is static, so new instances start with it, and dragging the
 * gripper resizes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Input;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    /// <summary>
    /// Interaction logic for CircuitEditor.xaml
    /// </summary>
    public partial class CircuitEditor : UserControl
    {
        /// <summary>
        /// Hover and focus are tracked separately so the panel closes only once neither remains.
        /// </summary>
        private bool _tabMouseOver;
        private bool _tabFocused;
        /// <summary>
        /// Drag anchor in this control's coordinates; the move handler shifts it by each width
        /// change it applies.
        /// </summary>
        private Point _mouseDown;

        /// <summary>
        /// Static, so every editor instance shares one pinned state and a new editor opens already
        /// pinned if the last click checked the toggle.
        /// </summary>
        private static bool _toggleButtonChecked;

        public CircuitEditor()
        {
            InitializeComponent();
            // Fills the properties panel for the drawing's selection at construction time.
            drawing_SelectionChanged(this, EventArgs.Empty);

            // A restored pin sets the open margin directly, with no slide animation.
            if (_toggleButtonChecked)
            {
                toggleButton.IsChecked = true;
                tabControl.Margin = new Thickness(0);
            }
        }

        internal Drawing Drawing
        {
            get { return drawing; }
        }

        private void drawing_SelectionChanged(object sender, EventArgs e)
        {
            stackPanel1.Children.Clear();

            var elements = drawing.SelectedElements;
            if (elements.Count > 1)
            {
                propertiesLabel.Content = "Multiple elements";
                propertiesLabel.FontWeight = FontWeights.Normal;
                propertiesLabel.IsEnabled = false;
            }
            else if (elements.Count == 1)
            {
                var element = elements.First();
                // The display name comes from the TypeDescriptor converter for the element's type
                // value, not from the model name.
                var elementName = TypeDescriptor.GetConverter(element.Type).ConvertToString(element.Type);
                propertiesLabel.Content = elementName;
                propertiesLabel.FontWeight = FontWeights.Bold;
                propertiesLabel.IsEnabled = true;

                var namePanel = new DockPanel();
                var nameLabel = new Label { Content = "Name" };
                namePanel.Children.Add(nameLabel);
                DockPanel.SetDock(nameLabel, Dock.Left);

                var nameTextBox = new TextBox();
                // The Tag tells the shared TextChanged handler which element to rename.
                nameTextBox.Tag = element;
                nameTextBox.Margin = new Thickness(4, 0, 0, 0);
                nameTextBox.VerticalAlignment = VerticalAlignment.Center;
                nameTextBox.Text = element.Model.Name;
                nameTextBox.TextChanged += nameTextBox_TextChanged;
                namePanel.Children.Add(nameTextBox);

                stackPanel1.Children.Add(namePanel);

                foreach (var parameter in element.Model.FitParameters)
                {
                    var grid = new FitParameterGrid(parameter);
                    grid.Margin = new Thickness(5, 10, 0, 0);
                    // A parameter edit changes what the drawing renders, so it is redrawn.
                    grid.ParameterChanged += (c, d) => Drawing.InvalidateVisual();
                    stackPanel1.Children.Add(grid);
                }
            }
            else
            {
                propertiesLabel.Content = "No element selected";
                propertiesLabel.FontWeight = FontWeights.Normal;
                propertiesLabel.IsEnabled = false;
            }
        }

        private void nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = (TextBox)sender;
            var element = (Element)textbox.Tag;
            // Gathers the names of every other element, leaving out unnamed ones. Empty text
            // therefore never counts as a clash and is always accepted.
            var otherElementNames = drawing
                .Shapes
                .Select(shape => new { shape, otherElement = shape as Element })
                .Where(c => c.otherElement != null && c.otherElement != element && !string.IsNullOrEmpty(c.otherElement.Model.Name))
                .Select(c => c.otherElement.Model.Name);

            // A duplicate turns the text red and leaves the model unchanged, so the model keeps
            // its last unique name. With others named R1 and C1, typing R1 is rejected while R12
            // is stored.
            if (otherElementNames.Contains(textbox.Text))
            {
                textbox.Foreground = Brushes.Red;
            }
            else
            {
                element.Model.Name = textbox.Text;
                textbox.Foreground = Brushes.Black;
                Drawing.InvalidateVisual();
            }
        }

        private void tabControl_MouseEnter(object sender, MouseEventArgs e)
        {
            _tabMouseOver = true;
            SlideTabOpen();
        }

        private void tabControl_MouseLeave(object sender, MouseEventArgs e)
        {
            _tabMouseOver = false;

            // Stays open while focused or pinned.
            if (!_tabFocused)
            {
                if(!toggleButton.IsChecked.GetValueOrDefault())
                {
                    SlideTabClosed();
                }
            }
        }

        private void tabControl_GotFocus(object sender, RoutedEventArgs e)
        {
            _tabFocused = true;
            SlideTabOpen();
        }

        private void tabControl_LostFocus(object sender, RoutedEventArgs e)
        {
            _tabFocused = false;

            // Stays open while hovered or pinned.
            if (!_tabMouseOver)
            {
                if (!toggleButton.IsChecked.GetValueOrDefault())
                {
                    SlideTabClosed();
                }
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Rounds both scroll offsets to whole units.
            scrollViewer.ScrollToHorizontalOffset(Math.Round(scrollViewer.HorizontalOffset));
            scrollViewer.ScrollToVerticalOffset(Math.Round(scrollViewer.VerticalOffset));
        }

        private void gripper_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = e.GetPosition(this);
            gripper.CaptureMouse();
        }

        private void gripper_MouseMove(object sender, MouseEventArgs e)
        {
            if (gripper.IsMouseCaptured)
            {
                var delta = e.GetPosition(this) - _mouseDown;
                var oldWidth = tabControl.Width;

                // Moving left gives a negative delta.X and widens the panel. From width 300, a
                // 50-unit move left gives 350. The result is clamped between 220 and this
                // control's width.
                var newWidth = oldWidth - delta.X;
                if (newWidth < 220)
                    newWidth = 220;
                if (newWidth > ActualWidth)
                    newWidth = ActualWidth;
                tabControl.Width = newWidth;
                // Moves the anchor by the width actually applied. From width 300, a 100-unit move
                // right is clamped to 220, so the anchor advances only 80 and the extra 20 must be
                // undone before the panel grows again.
                _mouseDown += new Vector(oldWidth - newWidth, 0);
            }
        }

        private void gripper_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gripper.ReleaseMouseCapture();
        }

        private void toggleButton_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as unpinned.
            _toggleButtonChecked = toggleButton.IsChecked ?? false;
        }

        private void SlideTabOpen()
        {
            // Waits 500 ms, then animates the margin to zero over 500 ms; a new margin animation
            // replaces one still running.
            var animation = new ThicknessAnimation
            {
                To = new Thickness(0, 0, 0, 0),
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromMilliseconds(500),
            };
            tabControl.BeginAnimation(FrameworkElement.MarginProperty, animation);
        }

        private void SlideTabClosed()
        {
            var animation = new ThicknessAnimation
            {
                To = new Thickness(0, 0, 20 - tabControl.Width, 0),
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromMilliseconds(500),
            };
            tabControl.BeginAnimation(FrameworkElement.MarginProperty, animation);
        }

        /// <summary>
        /// Redraws the drawing and rebuilds the properties panel from the current selection.
        /// </summary>
        public void Refresh()
        {
            drawing.InvalidateVisual();
            drawing_SelectionChanged(this, EventArgs.Empty);
        }
    }
}
