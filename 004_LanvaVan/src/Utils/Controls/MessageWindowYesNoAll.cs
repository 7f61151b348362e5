using System.Windows;
using System.Windows.Controls;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// A WPF dialog asking a yes/no question with a "for all" check box: ShowDialog gives true for
	/// Yes and false for No; ToAll tells whether the answer is to be used for the coming questions
	/// of the same kind as well.
	/// </summary>
	public class MessageWindowYesNoAll : Window
	{
		private readonly TextBlock _questionText;
		private readonly CheckBox _toAllCheckBox;

		public MessageWindowYesNoAll()
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ShowInTaskbar = false;
			MinWidth = 300;
			MaxWidth = 600;

			_questionText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12) };
			_toAllCheckBox = new CheckBox { Content = "Apply to all", Margin = new Thickness(12, 0, 12, 12) };

			Button yesButton = new Button { Content = "_Yes", MinWidth = 75, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
			yesButton.Click += delegate { DialogResult = true; };
			Button noButton = new Button { Content = "_No", MinWidth = 75, IsCancel = true };
			noButton.Click += delegate { DialogResult = false; };

			StackPanel buttons = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Thickness(12, 0, 12, 12)
			};
			buttons.Children.Add(yesButton);
			buttons.Children.Add(noButton);

			StackPanel panel = new StackPanel();
			panel.Children.Add(_questionText);
			panel.Children.Add(_toAllCheckBox);
			panel.Children.Add(buttons);
			Content = panel;
		}

		/// <summary>
		/// Gets or sets the question shown.
		/// </summary>
		public string Question
		{
			get { return _questionText.Text; }
			set { _questionText.Text = value; }
		}

		/// <summary>
		/// Gets whether the user ticked that the answer holds for all.
		/// </summary>
		public bool ToAll
		{
			get { return _toAllCheckBox.IsChecked == true; }
		}
	}
}
