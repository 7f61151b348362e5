/*
 * Wraps a label and progress bar in properties that read and write the controls directly, so
 * callers set message, bar visibility and progress value without touching them.
 */
using System.Windows.Controls;
using System.Windows;

namespace LanvaVan.Renteria.RenteriaConnectionService {
	/// <summary>
	/// Interaction logic for PopupWindowItem.xaml
	/// </summary>
	public partial class PopupWindowItem : UserControl {
		public PopupWindowItem() {
			InitializeComponent();
		}

		public string Message {
			get {
				// Returns null if the label holds non-string content.
				return label.Content as string;
			}

			set {
				label.Content = value;
			}
		}

		public bool ProgressVisible {
			get {
				return (progress.Visibility == System.Windows.Visibility.Visible);
			}
			set {
				// Collapsed, unlike Hidden, frees the bar's layout space.
				progress.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
			}
		}

		public double Percentage {
			get {
				return progress.Value;
			}
			set {
				progress.Value = value;
			}
		}
	}
}
