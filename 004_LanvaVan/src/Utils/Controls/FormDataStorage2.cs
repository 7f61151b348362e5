/*
 * Tracks the restore size, location and window state of one control or form, and applies the
 * stored values when the owning form loads; unlike FormDataStorage it never reads or writes files
 * itself. Stores can be kept by name in FormDataStorage2Collection. Assigning Control hooks size,
 * location and disposal events on the control, plus Load and Closed on the form that FindForm
 * returns. IsFormLoaded is true between Load and Closed, and size and location changes on a form
 * are recorded only during that time, so values set before Load are not overwritten before they
 * are applied. GetControlsToPersist recursively collects the controls that IFormDataStorage2
 * implementers report.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace LanvaVan.Utils.Controls
{
    /// <summary>
    /// Datastructure to store windowsstate and location of controls and forms in window or cluster
    /// </summary>
    public class FormDataStorage2
    {
        private Control _control;
        private FormWindowState _windowState;
        /// <summary>
        /// False until the form's Load has run; Closed resets it.
        /// </summary>
        private bool _isFormLoaded = false;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public FormDataStorage2()
        {
            // Defaults for a store read from XML: XmlSerializer creates objects through this
            // constructor, so any element missing from the data leaves Maximized and 600x600 in
            // place.
            FormWindowState = FormWindowState.Maximized;
            NormalSize = new Size(600, 600);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="control"></param>
        public FormDataStorage2(Control control)
        {
            // The setter runs first for Name and subscriptions, then the size is taken from the
            // live control; NormalLocation stays (0,0) until a location change or loaded data sets
            // it.
            Control = control;
            TakeOverControl(control);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="form"></param>
        public FormDataStorage2(Form form)
        {
            Control = form;
            TakeOverForm(form);
        }

        private void TakeOverForm(Form form)
        {
            // Only forms supply a window state.
            FormWindowState = form.WindowState;
            TakeOverControl(form);
        }

        private void TakeOverControl(Control control)
        {
            NormalSize = control.Size;
        }
        #endregion

        [System.Xml.Serialization.XmlElement("Name")]
        public string Name { get; set; } = "No Name";

        [XmlIgnore]
        public Control Control
        {
            get
            {
                return _control;
            }
            set
            {
                // object.Equals treats two nulls as equal, and assigning the same control again
                // does nothing, so events are hooked once per control.
                if (!object.Equals(_control, value))
                {
                    if (_control != null)
                    {
                        UnSetControl(_control);
                    }
                    // Cleared so that after Control is set to null, for example on Disposed, the
                    // store no longer carries the old control's name.
                    Name = "";
                    _control = value;

                    if (_control != null)
                    {
                        SetControl(_control);
                    }
                }
            }
        }

        private void SetControl(Control control)
        {
            Name = control.Name;
            SubscribeToControlEvents(control);
            // FindForm returns the form itself, or the control's nearest parent form, or null when
            // the control is not yet on a form; with null no Load handler runs and nothing is
            // applied.
            SubscribeToFormEvents(FindForm(control));
            _control = control;
        }

        private void UnSetControl(Control control)
        {
            UnsubscribeToControlEvents(control);
            // Relies on the same parent chain as at subscription to find the same form.
            UnsubscribeToFormEvents(FindForm(control));
        }


        private void SubscribeToControlEvents(Control control)
        {
            control.SizeChanged += Control_SizeChanged;
            control.LocationChanged += Control_LocationChanged;
            control.Disposed += control_Disposed;
        }
        private void SubscribeToFormEvents(Form form)
        {
            if (form == null)
            {
                return;
            }

            form.Load += ControlsForm_Load;
            form.Closed += ControlsForm_Closed;
        }

        private void UnsubscribeToControlEvents(Control control)
        {
            control.SizeChanged -= Control_SizeChanged;
            control.LocationChanged -= Control_LocationChanged;
            control.Disposed -= control_Disposed;
        }

        private void UnsubscribeToFormEvents(Form form)
        {
            if (form == null)
            {
                return;
            }

            form.Load -= ControlsForm_Load;
            form.Closed -= ControlsForm_Closed;
        }

        private Form FindForm(Control control)
        {
            // Example: a TextBox in a Panel on Form1 walks TextBox, Panel, Form1 and returns
            // Form1; a detached TextBox walks to null and returns null.
            if (!(control is Form))
            {
                while (control != null)
                {
                    control = control.Parent;
                    if (control is Form)
                    {
                        break;
                    }
                }
            }
            return control as Form;
        }

        [System.Xml.Serialization.XmlElement("WindowState")]
        public FormWindowState FormWindowState
        {
            get
            {
                return _windowState;
            }
            set
            {
                _windowState = value;
            }
        }

        [System.Xml.Serialization.XmlElement("NormalSize")]
        public Size NormalSize { get; set; }

        [System.Xml.Serialization.XmlElement("NormalLocation")]
        public Point NormalLocation { get; set; }

        private bool IsFormLoaded
        {
            get
            {
                return _isFormLoaded;
            }
            set
            {
                _isFormLoaded = value;
            }
        }

        #region update size and location
        private void Control_SizeChanged(object sender, System.EventArgs e)
        {
            Form frm = sender as Form;
            if (frm != null)
            {
                // Before Load and after Closed, changes on a form are ignored, so layout during
                // construction or closing does not replace the stored values.
                if (!IsFormLoaded)
                {
                    return;
                }
                if (frm.WindowState == FormWindowState.Normal)
                {
                    NormalSize = frm.Size;
                }
                // The window state is recorded in any state, but the size only in Normal, so a
                // maximized form keeps its earlier restore size.
                FormWindowState = frm.WindowState;
            }
            else
            {
                Control control = sender as Control;
                // Child controls are not gated by IsFormLoaded and record every change.
                NormalSize = control.Size;
            }
        }

        private void Control_LocationChanged(object sender, System.EventArgs e)
        {
            Form frm = sender as Form;
            if (frm != null)
            {
                if (!IsFormLoaded)
                {
                    return;
                }
                if (frm.WindowState == FormWindowState.Normal)
                {
                    NormalLocation = frm.Location;
                }
            }
            else
            {
                Control control = sender as Control;
                NormalLocation = control.Location;
            }
        }
        #endregion

        #region handle persistence
        private void ControlsForm_Load(object sender, System.EventArgs e)
        {
            // Applying before the flag is set means the changes it triggers on a form are not
            // recorded; child controls do record them, which stores the same values.
            ApplyDataToControl(_control);
            IsFormLoaded = true;
        }

        private void ControlsForm_Closed(object sender, EventArgs e)
        {
            // Stops recording so changes during closing do not alter the stored values.
            IsFormLoaded = false;
        }

        private void control_Disposed(object sender, EventArgs e)
        {
            // Going through the setter unhooks the events and clears Name.
            Control = null;
        }
        #endregion        

        private void ApplyDataToControl(Control aControl)
        {
            // The window state is set before Size and Location; child controls receive only size
            // and location.
            if (aControl is Form)
            {
                ((Form)aControl).WindowState = FormWindowState;
            }
            aControl.Size = new Size(NormalSize.Width, NormalSize.Height);
            aControl.Location = NormalLocation;
        }

        /// <summary>
        /// Returns a flat, depth-first list: a control's own reported controls come before those
        /// found under its children. The passed control is included only if its own
        /// IFormDataStorage2 list contains it, and a control reported at two levels appears twice.
        /// </summary>
        public static Control.ControlCollection GetControlsToPersist(Control control)
        {
            // The collection only holds references, so adding to it does not give the controls a parent.
            Control.ControlCollection controlCollection = new PersistControlCollection();

            if (control is IFormDataStorage2)
            {
                IFormDataStorage2 iStorage = (IFormDataStorage2)control;

                Control[] controlsInStorage = iStorage.GetControlsToPersist();

                foreach (var cNew in controlsInStorage)
                {
                    controlCollection.Add(cNew);
                }
            }

            foreach (var cc in control.Controls)
            {
                // The recursion reaches every descendant through Controls.
                Control.ControlCollection childControls = GetControlsToPersist((Control)cc);
                foreach (var cNew in childControls)
                {
                    controlCollection.Add((Control)cNew);
                }

            }
            return controlCollection;
        }

        private class PersistControlCollection : Control.ControlCollection
        {
            private readonly List<Control> _items = new List<Control>();

            /// <summary>
            /// The base class needs an owner control; a new Control is passed, and items never go
            /// into its Controls.
            /// </summary>
            public PersistControlCollection() : base(new Control()) { }

            /// <summary>
            /// Add, Count, the indexer and GetEnumerator all work on _items, so the owner's child
            /// list stays empty.
            /// </summary>
            public override void Add(Control value) { _items.Add(value); }

            public override int Count { get { return _items.Count; } }

            public override Control this[int index] { get { return _items[index]; } }

            public override System.Collections.IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        }
    }
}
