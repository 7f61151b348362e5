/*
 * Collects settings for generating a range of frequencies: first and last frequency, how many
 * points, the step type, amplitude with its unit and RMS flag, and a wave type. The dialog is its
 * own binding source. The OK handler closes it with a true result only when no element in its
 * logical tree reports a validation error.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaVan.Shared.Editors.FraEditor
{
	using System.Linq;

	using static LanvaVan.Renteria.Fra2;
	using LanvaVan.Maths.Generators;

	public partial class AddRangeDialog
	{
		public AddRangeDialog()
		{
			InitializeComponent();

			// Bindings without an explicit source resolve against the properties below.
			DataContext = this;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// On any error the dialog stays open and its result stays unset.
			if (!HasErrors(this))
			{
				DialogResult = true;
			}
		}

		/// <summary>
		/// Checks the element itself, then recurses depth-first through its logical children; Any
		/// stops at the first child subtree that has an error.
		/// </summary>
		private static bool HasErrors(DependencyObject element)
		{
			return System.Windows.Controls.Validation.GetHasError(element)
		           || LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Any(HasErrors);
		}

		public double FirstFrequency { get; set; }
		public double LastFrequency { get; set; }
		public int NumberOfFrequencies { get; set; }

		public RangeGenerator.RangeType RangeType { get; set; }

		/// <summary>
		/// Each of these flags reads true only when RangeType equals its option. Setting one to
		/// false is ignored, so only the newly chosen option changes RangeType.
		/// </summary>
		public bool LinearStep
		{
			get { return RangeType == RangeGenerator.RangeType.Linear; }
			set { if (value) RangeType = RangeGenerator.RangeType.Linear; }
		}

		public bool LogarithmicStep
		{
			get { return RangeType == RangeGenerator.RangeType.Log; }
			set { if (value) RangeType = RangeGenerator.RangeType.Log; }
		}

		public bool SquareRootStep
		{
			get { return RangeType == RangeGenerator.RangeType.Sqrt; }
			set { if (value) RangeType = RangeGenerator.RangeType.Sqrt; }
		}

		public bool DecadeStep
		{
			get { return RangeType == RangeGenerator.RangeType.Decade; }
			set { if (value) RangeType = RangeGenerator.RangeType.Decade; }
		}

		public double Amplitude { get; set; }
		public string AmplitudeUnit { get; set; }

		public bool AmplitudeRms { get; set; }

		public WaveType WaveType { get; set; }

		/// <summary>
		/// Mirrors the step flags for WaveType: true selects the option, and false is ignored.
		/// </summary>
		public bool Wave1
		{
			get { return WaveType == WaveType.Sine; }
			set { if (value) WaveType = WaveType.Sine; }
		}

		public bool Wave5
		{
			get { return WaveType == WaveType.MultiSine5; }
			set { if (value) WaveType = WaveType.MultiSine5; }
		}

		public bool Wave15
		{
			get { return WaveType == WaveType.MultiSine15; }
			set { if (value) WaveType = WaveType.MultiSine15; }
		}
	}
}
