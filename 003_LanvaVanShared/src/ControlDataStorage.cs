/*
 * Keeps a form's or control's size, location and, for forms, window state up to date by listening
 * to its SizeChanged and LocationChanged events, and saves or restores those values as XML through
 * Utils.XmlSerialize. The static Load reads a file named after the control, applies the stored
 * values to the control and then subscribes the returned store, so later moves and resizes keep it
 * current. Save writes the store's current values to the same kind of file.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace LanvaVan.Shared
{
    /// <summary>
    /// A Class to store some generic attributes of a control (E.g. location, size, windowstate)
    /// </summary>
    public class ControlDataStorage
    {
        private FormWindowState _windowState;

        [XmlElement("Name")]
        public string Name { get; set; } = "No Name";
        public ControlDataStorage()
        {
        }
        /// <summary>
        /// Creates a store which will automatically track changes in the size, windowstate and position of the control
        /// </summary>
        /// <param name="control"></param>
        public ControlDataStorage(Control control)
        {
            SetControl(control);
        }
        /// <summary>
        /// Creates a store which will automatically track changes in the size, windowstate and position of the control.
        /// All events are updated when the window size changes.
        /// </summary>
        /// <param name="form"></param>
        public ControlDataStorage(Form form)
        {
            SetControl(form);
        }

        /// <summary>
        /// Takes the control's current size, location and name first and only then subscribes, so
        /// the store already matches the control before any event arrives; window state is read
        /// only when the control is a form.
        /// </summary>
        private void SetControl(Control control)
        {
            NormalSize = control.Size;
            NormalLocation = control.Location;
            Name = control.Name;
            SubscribeToControlEvents(control);
            if (control is Form)
                FormWindowState = ((Form)control).WindowState;
        }

        public void SubscribeToControlEvents(Control control)
        {
            control.SizeChanged += Control_SizeChanged;
            control.LocationChanged += Control_LocationChanged;
        }

        public void CopyDataToControl(Control aControl)
        {
            aControl.Size = new Size(NormalSize.Width, NormalSize.Height);
            aControl.Location = NormalLocation;
            // Window state is applied only to forms, after the normal size and location have been
            // set.
            if (aControl is Form)
                ((Form)aControl).WindowState = FormWindowState;
        }

        [XmlElement("WindowState")]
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
        [XmlElement("NormalSize")]
        public Size NormalSize { get; set; }
        [XmlElement("NormalLocation")]
        public Point NormalLocation { get; set; }

        /// <summary>
        /// For a form, size is recorded only while it is in Normal state, so maximizing or
        /// minimizing keeps the last restorable size, while the window state itself is recorded on
        /// every change. E.g. an 800x600 form that is maximized keeps NormalSize 800x600 and gets
        /// WindowState Maximized.
        /// </summary>
        private void Control_SizeChanged(object sender, EventArgs e)
        {
            if (sender is Form)
            {
                var form = sender as Form;
                if (form.WindowState == FormWindowState.Normal)
                {
                    NormalSize = form.Size;
                }
                FormWindowState = form.WindowState;
            }
            else
            {
                var control = (Control)sender;
                NormalSize = control.Size;
            }
        }

        /// <summary>
        /// Same rule as the size handler: a form's location is kept only in Normal state, but this
        /// handler never changes the stored window state.
        /// </summary>
        private void Control_LocationChanged(object sender, EventArgs e)
        {
            if (sender is Form)
            {
                var form = sender as Form;
                if (form.WindowState == FormWindowState.Normal)
                {
                    NormalLocation = form.Location;
                }
            }
            else
            {
                var control = (Control)sender;
                NormalLocation = control.Location;
            }
        }

        public void Save(Control control)
        {
            var FileName = CreateFileName(control);
            Save(FileName);
        }

        public void Save(string fileName)
        {
            Utils.XmlSerialize.Save(fileName, this);
        }


        /// <summary>
        /// Example: a control named MainForm gives the startup folder followed by
        /// \MainForm.controldatastore.xml, so two controls with the same name map to the same file.
        /// </summary>
        private static string CreateFileName(Control control)
        {
            return Application.StartupPath + "\\" + control.Name + ".controldatastore.xml";
        }

        public static ControlDataStorage Load(Control control)
        {
            var FileName = CreateFileName(control);
            return Load(FileName, control);
        }

        /// <summary>
        /// Returns a store in every case: one read from the file and applied to the control, or one
        /// built from the control's current state when the file is missing or when reading or
        /// applying it throws after the error box.
        /// </summary>
        public static ControlDataStorage Load(string fileName, Control control)
        {
            ControlDataStorage DataStorage=null;
            if (File.Exists(fileName))
            {
                try
                {
                    DataStorage = (ControlDataStorage)Utils.XmlSerialize.Load(fileName, typeof(ControlDataStorage));
                    // The store read from the file has no event subscriptions yet, so the changes
                    // made to the control here do not feed back into it.
                    DataStorage.CopyDataToControl(control);

                    //Return to normal windowstate, when it was minimzed before
                    if ((control is Form) && (((Form)control).WindowState == FormWindowState.Minimized))
                        ((Form)control).WindowState = FormWindowState.Normal;
                }
                catch (Exception ex)
                {
                    Utils.ErrorBox.Show(ex);
                    DataStorage=new ControlDataStorage(control);
                }
            }
            else
            {
                DataStorage = new ControlDataStorage(control);
            }
            DataStorage.SubscribeToControlEvents(control);
            return DataStorage;
        }
    }
}
