/*
 * Keeps the restore size, location and window state of one control or form, writes them to an XML
 * file when its form closes, and reads and applies them when the form loads again. Assigning
 * Control records the control's current values and hooks SizeChanged, LocationChanged and Disposed
 * on it. It also hooks Load and Closed on the form itself or, for a child control, on the nearest
 * parent form found at that moment. The change handlers keep the stored values current while the
 * form is shown. Closed saves this object through XmlSerialize, and Load deserializes a separate
 * instance from the file and applies its values to the live control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.IO;

namespace LanvaVan.Utils.Controls
{
    /// <summary>
    /// Datastructure to store windowsstate and location of controls and forms in window or cluster
    /// </summary>
    public class FormDataStorage
    {
        /// <summary>
        /// The tracked control; the event handlers and the file name both read it.
        /// </summary>
        private Control _control;
        private FormWindowState _windowState;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public FormDataStorage()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="control"></param>
        public FormDataStorage(Control control)
        {
            // Goes through the property setter so the values are captured and the events hooked.
            Control = control;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="form"></param>
        public FormDataStorage(Form form)
        {
            Control = form;
        }
        #endregion

        /// <summary>
        /// Stays "No Name" until a control is assigned; SetControl then replaces it with the
        /// control's Name.
        /// </summary>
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
                // The old control is unhooked only when a different value arrives; assigning null,
                // as the Disposed handler does, also unhooks it.
                if (_control != null && !_control.Equals(value))
                {
                    UnSetControl(_control);
                }

                _control = value;

                if (_control != null)
                {
                    SetControl(_control);
                }
            }
        }

        private void SetControl(Control control)
        {
            // Captures the current bounds so the object holds usable values before any file is
            // read.
            NormalSize = control.Size;
            NormalLocation = control.Location;
            Name = control.Name;
            SubscribeToControlEvents(control);
            SubscribeToFormEvents(control as Form);
            // Only forms have a window state; for other controls the field keeps its last value.
            if (control is Form) { FormWindowState = ((Form)control).WindowState; }
            _control = control;
        }

        private void UnSetControl(Control control)
        {
            UnsubscribeToControlEvents(control);
            UnsubscribeToFormEvents(control as Form);
        }


        private void SubscribeToControlEvents(Control control)
        {
            control.SizeChanged += Control_SizeChanged;
            control.LocationChanged += Control_LocationChanged;
            control.Disposed += control_Disposed;
            if (control is Form)
            {
                return;
            }

            // Walks up Parent until it reaches a Form or the top; for a control not yet placed on
            // a form the walk ends at null and no Load or Closed handlers are added, so assign the
            // control after it has a parent.
            while (control != null)
            {
                control = control.Parent;
                if (control is Form)
                {
                    break;
                }
            }
            // At this point control is the nearest ancestor form.
            if (control != null)
            {
                ((Form)control).Load += ControlsForm_Load;
                ((Form)control).Closed += ControlsForm_Closed;
            }
        }

        private void UnsubscribeToControlEvents(Control control)
        {
            control.SizeChanged -= Control_SizeChanged;
            control.LocationChanged -= Control_LocationChanged;
            control.Disposed -= control_Disposed;
            if (control is Form)
            {
                return;
            }

            // Repeats the walk from subscription so the handlers come off the same form, as long
            // as the parent chain has not changed.
            while (control != null)
            {
                control = control.Parent;
                if (control is Form)
                {
                    break;
                }
            }
            if (control != null)
            {
                ((Form)control).Load -= ControlsForm_Load;
                ((Form)control).Closed -= ControlsForm_Closed;
            }
        }
        private void SubscribeToFormEvents(Form form)
        {
            // Null for non-form controls, whose form events were already handled by the parent
            // walk.
            if (form == null) return;
            form.Load += ControlsForm_Load;
            form.Closed += ControlsForm_Closed;
        }

        private void UnsubscribeToFormEvents(Form form)
        {
            if (form == null) return;
            form.Load -= ControlsForm_Load;
            form.Closed -= ControlsForm_Closed;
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


        #region update size and location
        private void Control_SizeChanged(object sender, System.EventArgs e)
        {
            Form frm = sender as Form;
            if (frm != null)
            {
                // Size is recorded only in the Normal state, so maximizing a 600x600 form keeps
                // NormalSize at 600x600 while FormWindowState becomes Maximized.
                if (frm.WindowState == FormWindowState.Normal)
                {
                    NormalSize = frm.Size;
                }
                // Recorded in every state, so a minimized or maximized form is saved as such.
                FormWindowState = frm.WindowState;
            }
            else
            {
                Control control = sender as Control;
                // Plain controls have no window state, so every size change is kept.
                NormalSize = control.Size;
            }
        }

        private void Control_LocationChanged(object sender, System.EventArgs e)
        {
            Form frm = sender as Form;
            if (frm != null)
            {
                // Same rule as for size: positions taken while minimized or maximized are not
                // stored.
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
            // With no file the current values stay, and the first Closed creates the file.
            if (!File.Exists(FileName))
            {
                return;
            }
            // The deserialized copy has no control attached and only carries values; applying them
            // raises SizeChanged and LocationChanged on the control, and the handlers copy the
            // values into this instance.
            FormDataStorage saved = LoadSettings(FileName);
            saved.ApplyDataToControl(_control);
        }

        private void ControlsForm_Closed(object sender, EventArgs e)
        {
            // Saves on every close, overwriting the previous file.
            Save(FileName);
        }

        private void control_Disposed(object sender, EventArgs e)
        {
            // Clearing through the setter unhooks every handler from the disposed control and its
            // form.
            Control = null;
        }
        #endregion        

        private void Save(string fileName)
        {
            XmlSerialize.Save(fileName, this);
        }

        private static string CreateFileName(Control control)
        {
            // Example: a control named MainForm gives StartupPath followed by
            // \MainForm.controldatastore.xml; controls with the same Name share one file.
            return Application.StartupPath + "\\" + control.Name + ".controldatastore.xml";
        }

        private static FormDataStorage LoadSettings(string fileName)
        {
            return (FormDataStorage)XmlSerialize.Load(fileName, typeof(FormDataStorage));
        }


        private void ApplyDataToControl(Control aControl)
        {
            aControl.Size = new Size(NormalSize.Width, NormalSize.Height);
            aControl.Location = NormalLocation;
            // Only forms receive the saved window state; for a child control it is ignored.
            if (aControl is Form)
            {
                ((Form)aControl).WindowState = FormWindowState;
            }
        }
        private string FileName
        {
            get
            {
                // Needs an attached control; with Control null, CreateFileName throws
                // NullReferenceException.
                return CreateFileName(_control);
            }
        }
    }
}
