/*
 * Keeps a stack of strings and mirrors the current text into an optional WinForms control's Text.
 * A push shows the pushed string, and a pop shows whatever Peek then returns. Either step raises
 * TextChanged.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Shared
{
  public class TextControlStack : GenericStack<string>
  {
    public TextControlStack() { }

    readonly Control _control;
    public TextControlStack(Control control)
      : this()
    {
      _control = control;
    }

    string _text;

    protected override void OnPush(string text)
    {
      Text = text;

      base.OnPush(text);
    }

    protected override void OnPop(string text)
    {
      // This shows the value Peek returns at this point, not the popped string, so the text
      // follows whatever the stack reports as its top.
      Text = Peek();

      base.OnPop(text);
    }

    public string Text
    {
      get { return _text; }
      set
      {
        _text = value;
        if (_control != null)
          _control.Text = value;
        // The event is raised on every assignment, even when the new value equals the old one.
        OnTextChanged(EventArgs.Empty);
      }
    }

    public event EventHandler TextChanged;
    protected void OnTextChanged(EventArgs e)
    {
      if (TextChanged != null)
        TextChanged(this, e);
    }
  }
}
