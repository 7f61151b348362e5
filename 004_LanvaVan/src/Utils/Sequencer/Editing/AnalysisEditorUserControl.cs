using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanvaVan.Utils.Sequencer.Editing
{
	/// <summary>
	/// Base of the editors shown beside the plot of an analysis command. The data display hands
	/// the editor its plot (ValueProvider) through GetControl, calls Initialize and DeInitialize
	/// around its use, tells it about new plot values through ValueChanged, and redraws when the
	/// editor raises ValueChangedEvent.
	/// </summary>
	public class AnalysisEditorUserControl : UserControl, IAnalysisEditor
	{
		private readonly IExecCommand _command;
		private IAnalysisValueProvider _valueProvider;

		/// <summary>
		/// For the forms designer; such an editor has no command.
		/// </summary>
		protected AnalysisEditorUserControl()
		{
		}

		public AnalysisEditorUserControl(IExecCommand command)
		{
			_command = command;
		}

		/// <summary>
		/// The analysis command this editor edits.
		/// </summary>
		public IExecCommand Command
		{
			get { return _command; }
		}

		/// <summary>
		/// The plot the editor takes points and lines from; null until GetControl.
		/// </summary>
		protected IAnalysisValueProvider ValueProvider
		{
			get { return _valueProvider; }
		}

		/// <summary>
		/// Set while the editor fills its own fields, so its field handlers can ignore the changes.
		/// </summary>
		protected bool SuspendEvents { get; set; }

		public Control GetControl(IAnalysisValueProvider valueProvider)
		{
			_valueProvider = valueProvider;
			return this;
		}

		public event ValueChangeEventHandler ValueChangedEvent;

		/// <summary>
		/// A value came from the plot (for example picked positions); editors override this.
		/// </summary>
		public virtual void ValueChanged(ValueChangeEventArgs args)
		{
		}

		public virtual void Initialize()
		{
		}

		public virtual void DeInitialize()
		{
		}

		/// <summary>
		/// Tells the display the command changed. With throwEvent the command runs again first, so
		/// its results follow the change (errors of that run are shown); without it only the
		/// display is refreshed, for example to show a point picked before the command can run.
		/// </summary>
		protected void OnValueChangedEvent(ValueChangeEventArgs args, bool throwEvent)
		{
			if (throwEvent && _command != null)
			{
				foreach (ResultInfo result in CommandModel.ReRun(_command, false))
				{
					if (result.Level == ResultInfo.ResultLevel.Error)
						ErrorBox.Show(_command.Text, result.Message);
				}
			}
			ValueChangeEventHandler handler = ValueChangedEvent;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Icons for the editors' plot menus: index 0 is the remove icon.
		/// </summary>
		public static ImageList AddIconImageList()
		{
			ImageList imageList = new ImageList();
			imageList.ImageSize = new Size(16, 16);
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.Images.Add("Remove", DrawRemoveIcon());
			return imageList;
		}

		private static Bitmap DrawRemoveIcon()
		{
			Bitmap bitmap = new Bitmap(16, 16);
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
			using (Pen pen = new Pen(Color.Firebrick, 2.5f))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.Clear(Color.Transparent);
				g.DrawLine(pen, 3, 3, 12, 12);
				g.DrawLine(pen, 12, 3, 3, 12);
			}
			return bitmap;
		}
	}
}
