/*
 * Edits one FitParameter: it shows name and unit, start value, fitted result with estimated error,
 * the fixed flag, lower and upper limits, and input/output flags. User edits are written straight
 * back into the parameter. Text handlers colour a box red when its text doesn't parse or is out of
 * range; in that case the parameter keeps its old value. Changing the start value, the fixed flag
 * or the limit mode clears any fit result, and accepted changes raise ParameterChanged.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
	#region Using directives

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;

	using LanvaVan.Maths;
	using LanvaVan.Maths.Fit;

	#endregion

	public partial class FitParameterGrid : UserControl
	{
		private readonly FitParameter _parameter;

		/// <summary>
		/// True only while InitializeParameter fills the controls. Their TextChanged handlers fire
		/// during that, and this flag stops them from resetting a fit result that is just being
		/// displayed.
		/// </summary>
		private bool _initializing;
		private bool _collapsed;

		public FitParameterGrid(FitParameter parameter)
		{
		InitializeComponent();

		_parameter = parameter;
		InitializeParameter();

		_collapsed = true;
		// The grid starts collapsed; expander_MouseDown toggles between the two visual states.
		VisualStateManager.GoToState(this, "Collapsed", false);
		}

		private void InitializeParameter()
		{
			_initializing = true;

			if (string.IsNullOrEmpty(_parameter.Unit))
			{
				nameLabel.Content = _parameter.Name;
			}
			else
			{
				nameLabel.Content = string.Format("{0} ({1})", _parameter.Name, _parameter.Unit);
			}

			valueTextBox.Text = _parameter.StartValue.ToString("G6");

			if (_parameter.Fitted)
			{
				// For example, Value 1234.5678 with error 2.5 shows "1234.6 (2.50%)".
				fittedTextBox.Text = string.Format("{0:G5} ({1:#0.00}%)", _parameter.Value, _parameter.EstimatedError);
			}
			else
			{
				fittedTextBox.Text = string.Empty;
				fittedLabel.IsEnabled = false;
				fittedTextBox.IsEnabled = false;
				copyButton.IsEnabled = false;
			}

			fixedCheckBox.IsChecked = _parameter.Fixed;

			minTextBox.Text = _parameter.LowerLimit.ToString("G6");
			maxTextBox.Text = _parameter.UpperLimit.ToString("G6");

			limitsCheckBox.IsChecked = _parameter.UserLimitsApplied == FitParameter.enumUserLimitsApplied.UIUX;

			inputCheckBox.IsChecked = _parameter.UseAsInputParameter;
			outputCheckBox.IsChecked = _parameter.UseAsOutputParameter;

			_initializing = false;
		}

		private void valueTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			double value;

			// Text that doesn't parse only turns red; the last parsed start value stays.
			if (double.TryParse(valueTextBox.Text, out value))
			{
				_parameter.StartValue = value;

				if (!_initializing)
				{
					ResetParameter();
				}

				// The range check runs only when user limits are on. With limits 1 to 10, a start
				// value of 12 shows red but is still stored.
				if (_parameter.UserLimitsApplied == FitParameter.enumUserLimitsApplied.UIUX)
				{
					if (_parameter.StartValue >= _parameter.LowerLimit && _parameter.StartValue <= _parameter.UpperLimit)
					{
						valueTextBox.Foreground = Brushes.Black;
					}
					else
					{
						valueTextBox.Foreground = Brushes.Red;
					}
				}
				else
				{
					valueTextBox.Foreground = Brushes.Black;
				}

				OnParameterChanged();
			}
			else
			{
				valueTextBox.Foreground = Brushes.Red;
			}
		}

		private void fixedCheckBox_Click(object sender, RoutedEventArgs e)
		{
			_parameter.Fixed = fixedCheckBox.IsChecked ?? false;

			if (!_initializing)
			{
				ResetParameter();
			}

			OnParameterChanged();
		}

		private void minTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			double value;

			// A value is accepted only between AbsoluteLowerLimit and the current UpperLimit.
			if (double.TryParse(minTextBox.Text, out value) && _parameter.AbsoluteLowerLimit <= value && value <= _parameter.UpperLimit)
			{
				_parameter.LowerLimit = value;
				minTextBox.Foreground = Brushes.Black;

				// After a direct edit, the max and start boxes are rechecked because their
				// validity depends on the new lower limit. When maxTextBox_TextChanged calls this
				// method, the sender is the max box, so the calls don't bounce back.
				if (sender == minTextBox)
				{
					maxTextBox_TextChanged(sender, e);
					valueTextBox_TextChanged(sender, e);
				}

				OnParameterChanged();
			}
			else
			{
				minTextBox.Foreground = Brushes.Red;
			}
		}

		private void maxTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			double value;

			if (double.TryParse(maxTextBox.Text, out value) && _parameter.LowerLimit <= value && value <= _parameter.AbsoluteUpperLimit)
			{
				_parameter.UpperLimit = value;
				maxTextBox.Foreground = Brushes.Black;

				// Mirror of the min handler: sender is the max box only after a direct edit, which
				// stops the mutual calls from recursing.
				if (sender == maxTextBox)
				{
					minTextBox_TextChanged(sender, e);
					valueTextBox_TextChanged(sender, e);
				}

				OnParameterChanged();
			}
			else
			{
				maxTextBox.Foreground = Brushes.Red;
			}
		}

		private void copyButton_Click(object sender, RoutedEventArgs e)
		{
			// Goes through valueTextBox_TextChanged, which stores the fitted value as the new
			// start value and therefore clears the fit.
			valueTextBox.Text = _parameter.Value.ToString();
		}

		private void limitsCheckBox_Click(object sender, RoutedEventArgs e)
		{
			_parameter.UserLimitsApplied = (limitsCheckBox.IsChecked ?? false) 
				? FitParameter.enumUserLimitsApplied.UIUX 
				: FitParameter.enumUserLimitsApplied.None;

			// Rechecks the start value's colour under the new limit mode. This also calls
			// ResetParameter, so toggling limits clears an existing fit.
			valueTextBox_TextChanged(sender, null);
			OnParameterChanged();
		}

		private void inputCheckBox_Click(object sender, RoutedEventArgs e)
		{
			_parameter.UseAsInputParameter = inputCheckBox.IsChecked ?? false;
			OnParameterChanged();
		}

		private void outputCheckBox_Click(object sender, RoutedEventArgs e)
		{
			_parameter.UseAsOutputParameter = outputCheckBox.IsChecked ?? false;
			OnParameterChanged();
		}

		private void expander_MouseDown(object sender, MouseButtonEventArgs e)
		{
			_collapsed = !_collapsed;
			if (_collapsed)
			{
				VisualStateManager.GoToState(this, "Collapsed", false);
			}
			else
			{
				VisualStateManager.GoToState(this, "Expanded", false);
			}
		}

		public event EventHandler ParameterChanged;

		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate",
			Justification = "Raise event not used.")]
		protected void OnParameterChanged()
		{
			if (ParameterChanged != null)
			{
				ParameterChanged(this, EventArgs.Empty);
			}
		}

		private void ResetParameter()
		{
			// Clears only an existing fit result. The fitted display and copy button are disabled,
			// and nothing in this control enables them again.
			if (_parameter.Fitted)
			{
				_parameter.Reset();
				fittedTextBox.Text = string.Empty;
				fittedLabel.IsEnabled = false;
				fittedTextBox.IsEnabled = false;
				copyButton.IsEnabled = false;
			}
		}
	}
}
