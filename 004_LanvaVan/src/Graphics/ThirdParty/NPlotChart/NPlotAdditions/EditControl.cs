using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions
{
  /// <summary>
  /// Small in-place editor the context menus put on the plot: a caption and one text box. Key
  /// handlers added through KeyUp are attached to the text box, so they receive the TextBox as
  /// sender (the menus react only to keys from a TextBox).
  /// </summary>
  public class EditControl : UserControl
  {
    private readonly Label _label;
    private readonly TextBox _textBox;

    public EditControl()
    {
      _label = new Label { AutoSize = true, Location = new Point(3, 3) };
      _textBox = new TextBox { Location = new Point(3, 20), Width = 200 };
      Controls.Add(_label);
      Controls.Add(_textBox);
      BorderStyle = BorderStyle.FixedSingle;
      Size = new Size(210, 46);
    }

    /// <summary>
    /// Caption above the text box.
    /// </summary>
    public string LabelText
    {
      get { return _label.Text; }
      set { _label.Text = value; }
    }

    /// <summary>
    /// The edited text.
    /// </summary>
    public override string Text
    {
      get { return _textBox.Text; }
      set { _textBox.Text = value; }
    }

    public new event KeyEventHandler KeyUp
    {
      add { _textBox.KeyUp += value; }
      remove { _textBox.KeyUp -= value; }
    }

    protected override void OnGotFocus(System.EventArgs e)
    {
      base.OnGotFocus(e);
      _textBox.Focus();
    }
  }

  /// <summary>
  /// In-place editor with a caption and two text boxes side by side (e.g. low and high value).
  /// </summary>
  public class EditControl2 : UserControl
  {
    private readonly Label _label;
    protected readonly TextBox _textBox1;
    protected readonly TextBox _textBox2;

    public EditControl2()
      : this(false)
    {
    }

    /// <param name="stacked">Second box below the first instead of beside it.</param>
    protected EditControl2(bool stacked)
    {
      _label = new Label { AutoSize = true, Location = new Point(3, 3) };
      _textBox1 = new TextBox { Location = new Point(3, 20), Width = stacked ? 250 : 100 };
      _textBox2 = new TextBox { Location = stacked ? new Point(3, 44) : new Point(108, 20), Width = stacked ? 250 : 100 };
      Controls.Add(_label);
      Controls.Add(_textBox1);
      Controls.Add(_textBox2);
      BorderStyle = BorderStyle.FixedSingle;
      Size = stacked ? new Size(260, 70) : new Size(214, 46);
    }

    public string LabelText
    {
      get { return _label.Text; }
      set { _label.Text = value; }
    }

    public string Text1
    {
      get { return _textBox1.Text; }
      set { _textBox1.Text = value; }
    }

    public string Text2
    {
      get { return _textBox2.Text; }
      set { _textBox2.Text = value; }
    }

    public new event KeyEventHandler KeyUp
    {
      add { _textBox1.KeyUp += value; _textBox2.KeyUp += value; }
      remove { _textBox1.KeyUp -= value; _textBox2.KeyUp -= value; }
    }

    protected override void OnGotFocus(System.EventArgs e)
    {
      base.OnGotFocus(e);
      _textBox1.Focus();
    }
  }

  /// <summary>
  /// In-place editor with a caption and two text boxes one below the other (title and
  /// subtitle).
  /// </summary>
  public class EditControl2Lines : EditControl2
  {
    public EditControl2Lines()
      : base(true)
    {
    }
  }
}
