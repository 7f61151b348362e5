// Stand-in for HorizontalToggleSwitch of the RalraLio.UI.Controls library, which is not in the
// repository: a toggle button that shows its checked or unchecked content.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace RalraLio.UI.Controls
{
    /// <summary>
    /// An on/off switch. IsChecked is the state; Content follows it, showing CheckedContent when
    /// on and UncheckedContent when off.
    /// </summary>
    public class HorizontalToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty CheckedContentProperty =
            DependencyProperty.Register("CheckedContent", typeof(object), typeof(HorizontalToggleSwitch),
                new PropertyMetadata("ON", OnStateContentChanged));

        public static readonly DependencyProperty UncheckedContentProperty =
            DependencyProperty.Register("UncheckedContent", typeof(object), typeof(HorizontalToggleSwitch),
                new PropertyMetadata("OFF", OnStateContentChanged));

        public HorizontalToggleSwitch()
        {
            MinWidth = 48;
            UpdateContent();
        }

        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            UpdateContent();
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            UpdateContent();
            base.OnUnchecked(e);
        }

        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            UpdateContent();
            base.OnIndeterminate(e);
        }

        private static void OnStateContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HorizontalToggleSwitch)d).UpdateContent();
        }

        /// <summary>
        /// An undetermined state shows as off.
        /// </summary>
        private void UpdateContent()
        {
            Content = IsChecked == true ? CheckedContent : UncheckedContent;
        }
    }
}
