/*
 * Builds a WinForms editor for one external signal: a group box around a two-column table of label
 * and input pairs, with typed copies of the numeric fields kept next to their text boxes. The
 * property setters write both the copy and the box text without raising the change event. Leaving
 * a text box (Validated) or toggling a check box (CheckedChanged) runs OnFieldChanged, which
 * re-parses every numeric field in the current culture, reverts text that fails, and then raises
 * ExternalPropertiesChanged. The output and input editors add their fields through AddTextBox or
 * AddCheckBox and override OnFieldChanged to parse them before the base raises the event.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace LanvaVan.Renteria.AutolabHardware
{
  /// <summary>
  /// Editor of one external signal in the hardware setup: a titled group of labelled fields.
  /// ExternalPropertiesChanged is raised when a field was changed and left; a number that does not
  /// parse is put back to the last value.
  /// </summary>
  internal class ExternalPropertiesControl : UserControl
  {
    private readonly GroupBox _groupBox;
    private readonly TableLayoutPanel _table;
    private readonly TextBox _signalName;
    private readonly TextBox _unit;
    private readonly TextBox _multiplier;
    private readonly TextBox _offset;
    /// <summary>
    /// The multiplier starts at 1 and the offset at 0; these values are shown in the boxes until
    /// the first edit.
    /// </summary>
    private double _multiplierValue = 1.0;
    private double _offsetValue;

    public event EventHandler ExternalPropertiesChanged;

    public ExternalPropertiesControl()
    {
      // With two columns and the default row growth, each AddField puts its label on the left and
      // its input on the right, one field per row.
      _table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
      _groupBox = new GroupBox { Dock = DockStyle.Fill, AutoSize = true };
      _groupBox.Controls.Add(_table);
      Controls.Add(_groupBox);
      AutoSize = true;

      _signalName = AddTextBox("Signal name");
      _unit = AddTextBox("Unit");
      _multiplier = AddTextBox("Multiplier");
      _offset = AddTextBox("Offset");
      // The boxes are created empty, so the starting values are written in to make the text match
      // the typed copies.
      _multiplier.Text = FormatDouble(_multiplierValue);
      _offset.Text = FormatDouble(_offsetValue);
    }

    public string Title
    {
      get { return _groupBox.Text; }
      set { _groupBox.Text = value; }
    }

    public string SignalName
    {
      get { return _signalName.Text; }
      set { _signalName.Text = value; }
    }

    public string Unit
    {
      get { return _unit.Text; }
      set { _unit.Text = value; }
    }

    public double Multiplier
    {
      get { return _multiplierValue; }
      set
      {
        // Setting Text does not raise Validated, so a value set from code does not raise
        // ExternalPropertiesChanged.
        _multiplierValue = value;
        _multiplier.Text = FormatDouble(value);
      }
    }

    public double Offset
    {
      get { return _offsetValue; }
      set
      {
        _offsetValue = value;
        _offset.Text = FormatDouble(value);
      }
    }

    protected static string FormatDouble(double value)
    {
      // CurrentCulture is used both for formatting and for parsing, so they agree: in a culture
      // with a decimal comma, 1.5 shows as "1,5" and parses back to 1.5.
      return value.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Parses the text of box; on failure the box shows the last value again.
    /// </summary>
    protected static double ParseDouble(TextBox box, double lastValue)
    {
      double value;
      // NumberStyles.Float allows a sign, a decimal point and an exponent but no group separators.
      // In an en-US culture "1e3" gives 1000, while "1,000" or an empty box fails and the box is
      // reset.
      if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
        return value;
      box.Text = FormatDouble(lastValue);
      return lastValue;
    }

    protected static int ParseInt(TextBox box, int lastValue)
    {
      int value;
      // Only integer text passes, so "2.5" or an empty box shows lastValue again.
      if (int.TryParse(box.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
        return value;
      box.Text = lastValue.ToString(CultureInfo.CurrentCulture);
      return lastValue;
    }

    protected TextBox AddTextBox(string label)
    {
      TextBox box = new TextBox { Dock = DockStyle.Fill };
      AddField(label, box);
      // Validated fires when the box loses focus after validating, so a value is taken over on
      // leaving the field, not on each keystroke.
      box.Validated += (sender, e) => OnFieldChanged();
      return box;
    }

    protected CheckBox AddCheckBox(string label)
    {
      CheckBox box = new CheckBox();
      AddField(label, box);
      // A check box has no text to parse. Each toggle, whether by the user or by setting Checked
      // from code, runs OnFieldChanged and raises the event.
      box.CheckedChanged += (sender, e) => OnFieldChanged();
      return box;
    }

    private void AddField(string label, Control control)
    {
      // Adding the label first keeps label and control on the same row in the right columns;
      // reversing the order would swap them.
      _table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
      _table.Controls.Add(control);
    }

    /// <summary>
    /// Takes the numbers over from the fields, then tells the listeners.
    /// </summary>
    protected virtual void OnFieldChanged()
    {
      // Both numbers are re-read on any field's change, so a bad value in one box is reverted even
      // when another field was the one edited.
      _multiplierValue = ParseDouble(_multiplier, _multiplierValue);
      _offsetValue = ParseDouble(_offset, _offsetValue);
      // Copying the delegate first keeps the null test and the call on the same invocation list,
      // even if a listener unsubscribes in between.
      EventHandler handler = ExternalPropertiesChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }

  /// <summary>
  /// Editor of an external output signal; adds the function number.
  /// </summary>
  internal class ExternalOutputPropertiesControl : ExternalPropertiesControl
  {
    private readonly TextBox _function;
    private int _functionValue;

    public ExternalOutputPropertiesControl()
    {
      _function = AddTextBox("Function");
      // The box shows the starting 0 until the first edit.
      _function.Text = _functionValue.ToString(CultureInfo.CurrentCulture);
    }

    public int Function
    {
      get { return _functionValue; }
      set
      {
        _functionValue = value;
        _function.Text = value.ToString(CultureInfo.CurrentCulture);
      }
    }

    protected override void OnFieldChanged()
    {
      // The function number is parsed before base.OnFieldChanged, so listeners already see the new
      // number when the event is raised.
      _functionValue = ParseInt(_function, _functionValue);
      base.OnFieldChanged();
    }
  }

  /// <summary>
  /// Editor of an external input signal; adds the limits and the property type.
  /// </summary>
  internal class ExternalInputPropertiesControl : ExternalPropertiesControl
  {
    private readonly CheckBox _useLimits;
    private readonly TextBox _upperLimit;
    private readonly TextBox _lowerLimit;
    private readonly TextBox _propertyType;
    private double _upperLimitValue;
    private double _lowerLimitValue;
    private int _propertyTypeValue;

    public ExternalInputPropertiesControl()
    {
      // These fields are added after the base fields, so their rows come below Offset, with the
      // check box first.
      _useLimits = AddCheckBox("Use limits");
      _upperLimit = AddTextBox("Upper limit");
      _lowerLimit = AddTextBox("Lower limit");
      _propertyType = AddTextBox("Property type");
      _upperLimit.Text = FormatDouble(_upperLimitValue);
      _lowerLimit.Text = FormatDouble(_lowerLimitValue);
      _propertyType.Text = _propertyTypeValue.ToString(CultureInfo.CurrentCulture);
    }

    public bool UseLimits
    {
      get { return _useLimits.Checked; }
      set { _useLimits.Checked = value; }
    }

    public double UpperLimit
    {
      get { return _upperLimitValue; }
      set
      {
        _upperLimitValue = value;
        _upperLimit.Text = FormatDouble(value);
      }
    }

    public double LowerLimit
    {
      get { return _lowerLimitValue; }
      set
      {
        _lowerLimitValue = value;
        _lowerLimit.Text = FormatDouble(value);
      }
    }

    public int PropertyType
    {
      get { return _propertyTypeValue; }
      set
      {
        _propertyTypeValue = value;
        _propertyType.Text = value.ToString(CultureInfo.CurrentCulture);
      }
    }

    protected override void OnFieldChanged()
    {
      // The fields below are made after the base fields, so they may not exist yet while the
      // base constructor runs.
      if (_propertyType != null)
      {
        _upperLimitValue = ParseDouble(_upperLimit, _upperLimitValue);
        _lowerLimitValue = ParseDouble(_lowerLimit, _lowerLimitValue);
        _propertyTypeValue = ParseInt(_propertyType, _propertyTypeValue);
      }
      // The base call comes last, so the limits and the property type are already taken over when
      // listeners are told.
      base.OnFieldChanged();
    }
  }
}
