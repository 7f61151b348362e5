/*
 * A fixed-size axis settings dialog built in code. Fonts and colours are not held in fields. The
 * label and tick sample labels store them in their own Font and ForeColor, and the axis colour
 * lives in the colour button's ForeColor, so every choice shows on the control as soon as it is
 * made. The Font and Colour buttons open the standard font and colour dialogs and write the result
 * back through these properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions
{
  /// <summary>
  /// Dialog for the look of one axis: label text, label font and colour, tick text font, colour
  /// and angle, axis colour. The caller fills the properties, shows the dialog and reads them
  /// back after OK.
  /// </summary>
  public class NPlotAxisSettingsDialog : Form
  {
    private readonly TextBox _labelText = new TextBox();
    private readonly NumericUpDown _tickAngle = new NumericUpDown();
    private readonly Label _labelSample = new Label();
    private readonly Label _tickSample = new Label();
    private readonly Button _axisColorButton = new Button();

    public NPlotAxisSettingsDialog()
    {
      Text = "Axis";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(330, 230);

      // Rows are laid out 32 pixels apart from y = 10; labels sit 3 pixels lower to line up with
      // the boxes and buttons beside them.
      int y = 10;
      Controls.Add(new Label { Text = "Label", Location = new Point(10, y + 3), AutoSize = true });
      _labelText.Location = new Point(110, y);
      _labelText.Width = 210;
      Controls.Add(_labelText);

      y += 32;
      _labelSample.Text = "Label font";
      _labelSample.Location = new Point(10, y + 3);
      _labelSample.AutoSize = true;
      Controls.Add(_labelSample);
      Controls.Add(MakeButton("Font...", new Point(110, y), (s, e) => { LabelFont = PickFont(LabelFont, LabelColor); }));
      Controls.Add(MakeButton("Colour...", new Point(215, y), (s, e) => { LabelColor = PickColor(LabelColor); }));

      y += 32;
      _tickSample.Text = "Tick text font";
      _tickSample.Location = new Point(10, y + 3);
      _tickSample.AutoSize = true;
      Controls.Add(_tickSample);
      Controls.Add(MakeButton("Font...", new Point(110, y), (s, e) => { TickFont = PickFont(TickFont, TickColor); }));
      Controls.Add(MakeButton("Colour...", new Point(215, y), (s, e) => { TickColor = PickColor(TickColor); }));

      y += 32;
      Controls.Add(new Label { Text = "Tick text angle", Location = new Point(10, y + 3), AutoSize = true });
      _tickAngle.Location = new Point(110, y);
      // Range -360 to 360 with one decimal place, matching the clamp in TickAngle.
      _tickAngle.Minimum = -360;
      _tickAngle.Maximum = 360;
      _tickAngle.DecimalPlaces = 1;
      Controls.Add(_tickAngle);

      y += 32;
      Controls.Add(new Label { Text = "Axis colour", Location = new Point(10, y + 3), AutoSize = true });
      _axisColorButton.Text = "Colour...";
      _axisColorButton.Location = new Point(110, y);
      _axisColorButton.Click += (s, e) => { AxisColor = PickColor(AxisColor); };
      Controls.Add(_axisColorButton);

      // DialogResult on each button closes the form with that result, and Enter and Esc trigger
      // them through AcceptButton and CancelButton.
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(160, 195) };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(245, 195) };
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;

      // Defaults are set after all controls exist, since the properties write into those controls.
      // The fonts start as the dialog's own font and all colours as black.
      LabelFont = Font;
      TickFont = Font;
      LabelColor = Color.Black;
      TickColor = Color.Black;
      AxisColor = Color.Black;
    }

    private static Button MakeButton(string text, Point location, EventHandler click)
    {
      var b = new Button { Text = text, Location = location, Width = 100 };
      b.Click += click;
      return b;
    }

    /// <summary>
    /// Returns the given font unchanged when the user cancels, so callers can assign the result
    /// directly.
    /// </summary>
    private Font PickFont(Font font, Color color)
    {
      using (var dialog = new FontDialog { Font = font, Color = color })
      {
        return dialog.ShowDialog(this) == DialogResult.OK ? dialog.Font : font;
      }
    }

    /// <summary>
    /// Same cancel rule as PickFont: the old colour comes back.
    /// </summary>
    private Color PickColor(Color color)
    {
      using (var dialog = new ColorDialog { Color = color })
      {
        return dialog.ShowDialog(this) == DialogResult.OK ? dialog.Color : color;
      }
    }

    public string LabelText
    {
      get { return _labelText.Text; }
      // Null is stored as an empty string, so LabelText never returns null.
      set { _labelText.Text = value ?? string.Empty; }
    }

    public Font LabelFont
    {
      get { return _labelSample.Font; }
      set { _labelSample.Font = value; }
    }

    public Color LabelColor
    {
      get { return _labelSample.ForeColor; }
      set { _labelSample.ForeColor = value; }
    }

    public Font TickFont
    {
      get { return _tickSample.Font; }
      set { _tickSample.Font = value; }
    }

    public Color TickColor
    {
      get { return _tickSample.ForeColor; }
      set { _tickSample.ForeColor = value; }
    }

    public float TickAngle
    {
      get { return (float)_tickAngle.Value; }
      // Clamped before assignment because NumericUpDown.Value throws outside Minimum and Maximum;
      // for example, 400 becomes 360 and -500 becomes -360.
      set { _tickAngle.Value = (decimal)Math.Max(-360f, Math.Min(360f, value)); }
    }

    /// <summary>
    /// The tick angle can be edited (2D plots only).
    /// </summary>
    public bool TickAngleEnabled
    {
      get { return _tickAngle.Enabled; }
      set { _tickAngle.Enabled = value; }
    }

    public Color AxisColor
    {
      // The colour is kept as the button's text colour, so the button shows the current axis
      // colour.
      get { return _axisColorButton.ForeColor; }
      set { _axisColorButton.ForeColor = value; }
    }
  }
}
