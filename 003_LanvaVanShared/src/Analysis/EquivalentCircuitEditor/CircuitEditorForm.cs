/*
 * Hosts an editor for equivalent circuits inside a dialog and turns its menu commands into calls
 * on the hosted editor's Drawing. A circuit comes in through the root Connection passed to the
 * constructor, a library entry, a description code typed by the user, a .ece file or an .ecc file,
 * and leaves through GetConnection or by the OK button closing the dialog. The insert-menu items
 * carry their element or connection type in Tag, and the clipboard menu items follow the Drawing's
 * selection and clipboard events. Fit runs are handed to RunCommand subscribers, and the fitted
 * values of free parameters are written back into the drawing's own models afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

using LanvaVan.Maths.Fit;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;

using Point = System.Windows.Point;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    public partial class CircuitEditorForm : Form
    {
        /// <summary>
        /// Set only by the root-taking constructor and turned into a drawing in OnShown; null when
        /// the form is opened empty.
        /// </summary>
        private readonly FitAndSimulation.Connection _root;

        public CircuitEditorForm()
        {
            // Must run first, because InitializeInsertMenu fills insertToolStripMenuItem, which
            // the designer code creates.
            InitializeComponent();
            InitializeInsertMenu();

            // The CircuitEditor property casts this Child, so it has to be assigned before the
            // Drawing events below are subscribed.
            elementHost1.Child = new CircuitEditor();
            CircuitEditor.Drawing.SelectionChanged += Drawing_SelectionChanged;
            CircuitEditor.Drawing.ClipboardChanged += Drawing_ClipboardChanged;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the menus and editor exist before the root
        /// is stored.
        /// </summary>
        public CircuitEditorForm(FitAndSimulation.Connection root) : this()
        {
            _root = root;
        }

        private void InitializeInsertMenu()
        {
            // Builds one insert entry per ElementType value, with the type's converter supplying
            // the menu text and Tag holding the value that elementItem_Click reads back.
            var converter = TypeDescriptor.GetConverter(typeof (Element.ElementType));

            foreach(Element.ElementType type in Enum.GetValues(typeof(Element.ElementType)))
            {
                var item = new ToolStripMenuItem(converter.ConvertToString(type)) { Tag = type };
                item.Click += elementItem_Click;
                insertToolStripMenuItem.DropDownItems.Add(item);
            }

            insertToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());

            {
                // The three connection entries are added by hand after a separator, and their Tag
                // holds the ConnectionType that connectionItem_Click casts.
                var item = new ToolStripMenuItem("Serial connection") { Tag = Connection.ConnectionType.Serial };
                item.Click += connectionItem_Click;
                insertToolStripMenuItem.DropDownItems.Add(item);
            }
            {
                var item = new ToolStripMenuItem("Parallel split") { Tag = Connection.ConnectionType.ParallelSplit };
                item.Click += connectionItem_Click;
                insertToolStripMenuItem.DropDownItems.Add(item);
            }
            {
                var item = new ToolStripMenuItem("Parallel join") { Tag = Connection.ConnectionType.ParallelJoin };
                item.Click += connectionItem_Click;
                insertToolStripMenuItem.DropDownItems.Add(item);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // Takes the main window's icon when one exists; otherwise the form keeps its default
            // icon.
            var mainForm = EcoEnvironment.MainForm;
            if (mainForm != null)
            {
                Icon = mainForm.Icon;
            }

            if(_root != null)
            {
                // The drawing is built from the root here, when the form is shown, rather than in
                // the constructor.
                DrawingGenerator.GenerateDrawing(CircuitEditor.Drawing, _root);
                CircuitEditor.Drawing.CenterDrawing();
            }

            // Paste starts disabled in the designer and ClipboardChanged fires only on a change,
            // so content already on the clipboard when the form opens has to be checked once here.
            if (CircuitEditor.Drawing.IsClipboardFilled)
            {
                pasteToolStripMenuItem.Enabled = true;
            }

            base.OnShown(e);
        }

        private CircuitEditor CircuitEditor
        {
            // Throws InvalidCastException if elementHost1.Child is ever replaced by something
            // other than a CircuitEditor.
            get { return (CircuitEditor)elementHost1.Child; }
        }

        /// <summary>
        /// Optional fit statistic supplied from outside the form;
        /// generateReportToolStripMenuItem_Click uses it to choose the CircuitReportForm
        /// constructor.
        /// </summary>
        public double? ChiSquare
        {
            get;
            set;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // An invalid circuit can still be accepted after a Yes to the warning; on No the
            // dialog stays open. Setting DialogResult is what closes the modal form, whereas
            // Cancel closes through the DialogResult set in the designer.
            if (CircuitEditor.Drawing.Validate() == false)
            {
                if (MessageBox.Show("The circuit is currently invalid. Do you want to proceed?", Text,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    DialogResult = DialogResult.OK;
            }
            else
                DialogResult = DialogResult.OK;
        }

        private void clearCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The drawing is cleared only on OK; Cancel leaves it unchanged.
            if (MessageBox.Show(Properties.Resources.CircuitEditorClear, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                == DialogResult.OK)
                CircuitEditor.Drawing.ClearCircuit();
        }

        private void generateCDCFromCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // GenerateCDC signals a circuit it cannot describe with InvalidOperationException,
                // and that exception's message is shown in place of the code.
                var cdc = CircuitEditor.Drawing.GenerateCDC();
                var dlg = new MessageWindow { MessageText = cdc, Text = Text };
                dlg.ShowDialog();
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, Text);
            }
        }

        void generateCircuitFromCDCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var infoText = new[]
                               {
                                   "Enter circuit description code.",
                                   string.Empty,
                                   "Items between () are in parallel",
                                   "Items between [] are in series"
                               };
            // The help text lists the syntax: parentheses group parallel items and square brackets
            // group serial items.
            var dlg = new InputBox(string.Join(Environment.NewLine, infoText), string.Empty, Text);
            
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Overwrite confirmation is skipped when the drawing has no shapes. Only
                // ArgumentException from GenerateCircuit is reported as "Invalid CDC."; other
                // exceptions propagate.
                if(CircuitEditor.Drawing.Shapes.Count == 0 ||
                    MessageBox.Show(Properties.Resources.CircuitEditorOverwrite, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    try
                    {
                        CircuitEditor.Drawing.GenerateCircuit(dlg.InputText);
                    }
                    catch(ArgumentException)
                    {
                        MessageBox.Show("Invalid CDC.", Text);
                    }
                }
            }
        }

        private void centerDrawingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.CenterDrawing();
        }

        private void Drawing_ClipboardChanged(object sender, EventArgs e)
        {
            // Keeps Paste in step with the Drawing's clipboard for as long as the form is open.
            pasteToolStripMenuItem.Enabled = CircuitEditor.Drawing.IsClipboardFilled;
        }

        private void Drawing_SelectionChanged(object sender, EventArgs e)
        {
            // Cut and Copy are enabled only while at least one shape is selected; they start
            // disabled in the designer.
            var supportsClipboard = CircuitEditor.Drawing.Selection.Count > 0;
            cutToolStripMenuItem.Enabled = supportsClipboard;
            copyToolStripMenuItem.Enabled = supportsClipboard;
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.Cut();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.Copy();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.Paste();
        }

        /// <summary>
        /// One library instance is shared by the open, insert and save commands.
        /// </summary>
        private readonly Library _library = new Library();

        private void openCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new LibraryForm(_library);
            var result = dlg.ShowDialog();
            if(result == DialogResult.OK)
            {
                // Confirmation is needed only when shapes already exist. If the dialog returns
                // both a description and a name, the description is drawn first and the named
                // user-defined circuit then replaces the shapes.
                if (CircuitEditor.Drawing.Shapes.Count == 0 ||
                    MessageBox.Show(Properties.Resources.CircuitEditorOverwrite, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(dlg.CircuitDescription))
                    {
                        CircuitEditor.Drawing.GenerateCircuit(dlg.CircuitDescription);
                    }
                    if (!string.IsNullOrEmpty(dlg.CircuitName))
                    {
                        var shapes = _library.LoadUserdefinedCircuit(dlg.CircuitName);
                        // Assigning Shapes replaces the whole drawing, so it is then centered and
                        // deselected to match a freshly generated circuit.
                        CircuitEditor.Drawing.Shapes = shapes;
                        CircuitEditor.Drawing.CenterDrawing();
                        CircuitEditor.Drawing.DeselectAllShapes();
                    }
                }
            }
        }

        private void insertCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new LibraryForm(_library);
            if(dlg.ShowDialog() == DialogResult.OK)
            {
                if(!string.IsNullOrEmpty(dlg.CircuitDescription))
                {
                    string circuitDescription = dlg.CircuitDescription;
                    // Only the first and last characters are checked: "(A,B)" becomes "[(A,B)]",
                    // while a code that already starts with '[' and ends with ']' is left as it
                    // is.
                    if(!circuitDescription.StartsWith("[") || !circuitDescription.EndsWith("]"))
                    {
                        circuitDescription = "[" + circuitDescription + "]";
                    }
                    // The code is resolved to connections, and only the first is drawn.
                    var connection = CircuitDescription.Create(circuitDescription).ResolveCircuit();
                    // The generated shapes are selected and passed through Cut then Paste, the
                    // same path the Edit menu uses, so the inserted circuit is placed like pasted
                    // content instead of being left where the generator put it.
                    var shapes = DrawingGenerator.GenerateDrawing(CircuitEditor.Drawing, connection[0]);
                    CircuitEditor.Drawing.Selection = shapes;
                    CircuitEditor.Drawing.Cut();
                    CircuitEditor.Drawing.Paste();
                }
                if(!string.IsNullOrEmpty(dlg.CircuitName))
                {
                    // User-defined circuits are inserted next to the existing shapes, unlike the
                    // open command, which replaces them.
                    var shapes = _library.LoadUserdefinedCircuit(dlg.CircuitName);
                    CircuitEditor.Drawing.InsertShapes(shapes);
                }
            }
        }

        private void saveCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new InputBox("Enter a name for the circuit.", string.Empty, Text);
            // The loop asks again after an ArgumentException from the store, for example a
            // rejected name, and it ends on a successful store or when the user cancels.
            while(dlg.ShowDialog() == DialogResult.OK)
            {
                var name = dlg.InputText;
                // An invalid drawing is still stored with its shapes, but with the fixed text
                // "Incomplete circuit" as its description.
                var description = CircuitEditor.Drawing.Validate() ? CircuitEditor.Drawing.GenerateCDC() : "Incomplete circuit";
                var shapes = CircuitEditor.Drawing.Shapes;
                try
                {
                    _library.StoreUserdefinedCircuit(name, description, shapes);
                    break;
                }
                catch(ArgumentException ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void runFitAndSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (CircuitEditor.Drawing.Validate())
            {
                // OnRunCommand runs synchronously on the UI thread, so the wait cursor covers the
                // whole fit. The editor is refreshed afterwards so it shows the values written
                // back.
                Cursor.Current = Cursors.WaitCursor;
                OnRunCommand();
                CircuitEditor.Refresh();
                Cursor.Current = Cursors.Default;
            }
            else
            {
                MessageBox.Show("Invalid circuit.", Text);
            }
        }

        private void resumeFitAndSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (CircuitEditor.Drawing.Validate())
            {
                // Runs only for a valid drawing. Copying each parameter's current Value into its
                // StartValue makes the next fit start from the last result instead of the earlier
                // start values; for example, a Value of 0.02 becomes the new start.
                var fitParameters = from shape in CircuitEditor.Drawing.Shapes
                                    let element = shape as Element
                                    where element != null
                                    from fitParameter in element.Model.FitParameters
                                    select fitParameter;
                foreach (var fitParameter in fitParameters)
                    fitParameter.StartValue = fitParameter.Value;

                Cursor.Current = Cursors.WaitCursor;
                OnRunCommand();
                CircuitEditor.Refresh();
                Cursor.Current = Cursors.Default;
            }
            else
            {
                MessageBox.Show("Invalid circuit.", Text);
            }
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.SelectAllShapes();
        }

        private void selectNoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CircuitEditor.Drawing.DeselectAllShapes();
        }

        /// <summary>
        /// The enabled state is updated only when the Tools menu opens. Before that, the F5 and F9
        /// shortcuts remain enabled, and OnRunCommand does nothing when no handler is attached.
        /// </summary>
        private void toolsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            runFitAndSimulationToolStripMenuItem.Enabled = RunCommand != null;
            resumeFitAndSimulationToolStripMenuItem.Enabled = RunCommand != null;
        }

        private void generateReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Element models are ordered by X and then by Y; connection shapes are skipped. The
            // query is deferred, so Count() enumerates it once here and the report form enumerates
            // it again.
            var elements = from shape in CircuitEditor.Drawing.Shapes 
                           let element = shape as Element
                           where element != null
                           orderby element.X, element.Y
                           select element.Model;

            if(elements.Count() > 0)
            {
                IWin32Window parent = this;
                CircuitReportForm dlg;
                // The report gets the chi-square value only when one has been set on this form.
                if (ChiSquare.HasValue)
                {
                    dlg = new CircuitReportForm(elements, ChiSquare.Value);
                }
                else
                {
                    dlg = new CircuitReportForm(elements);
                }
                dlg.ShowDialog(parent);
            }
            else
            {
                MessageBox.Show("Empty drawing.", Text, MessageBoxButtons.OK);
            }
        }

        private void connectionItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if(item != null)
            {
                // New connections and elements are placed at the origin, new Point() being (0,0).
                CircuitEditor.Drawing.AddConnection((Connection.ConnectionType) item.Tag, new Point());
            }
        }

        private void elementItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item != null)
            {
                CircuitEditor.Drawing.AddElement((Element.ElementType)item.Tag, new Point());
            }
        }

        private void importCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Overwrite is confirmed before the file dialog appears, so cancelling it leaves the
            // drawing as it is without prompting for a file.
            if (CircuitEditor.Drawing.Shapes.Count > 0)
            {
                var result = MessageBox.Show(Properties.Resources.CircuitEditorOverwrite, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result != DialogResult.OK)
                    return;
            }

            var dlg = new OpenFileDialog { Filter = "Circuit files (*.ece)|*.ece" };
            if(dlg.ShowDialog(this) == DialogResult.OK)
            {
                using (var stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        var assembly = Assembly.GetExecutingAssembly();
                        // The binder is created with the executing assembly and handed to
                        // Deserialize when the shape collection is read back.
                        var binder = new UpgradeSerializationBinder(assembly, null);

                        // Any failure while reading or applying the shapes is traced with its
                        // stack trace and reported with the file name; the drawing is changed only
                        // if deserialization succeeds.
                        var shapes = SerializeHelper.Deserialize<ICollection<Shape>>(stream, binder);
                        CircuitEditor.Drawing.Shapes = shapes;
                        CircuitEditor.Drawing.CenterDrawing();
                        CircuitEditor.Drawing.DeselectAllShapes();
                    }
                    catch (Exception ex)
                    {
                        EcoTrace.TraceError(string.Join(Environment.NewLine, 
                            new[]
                                {
                                    "Error importing circuit.",
                                    ex.Message,
                                    ex.StackTrace
                                }));
                        MessageBox.Show(string.Format(Properties.Resources.CircuitEditorFraImportError, dlg.FileName),
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void exportCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new SaveFileDialog { Filter = "Circuit files (*.ece)|*.ece" };
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // FileMode.Create truncates an existing file of the same name, and the save
                // dialog's own prompt is the only overwrite check.
                using (var stream = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write))
                {
                    SerializeHelper.Serialize(stream, CircuitEditor.Drawing.Shapes);
                }
            }
        }

        private void importFRACircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (CircuitEditor.Drawing.Shapes.Count > 0)
            {
                var result = MessageBox.Show(Properties.Resources.CircuitEditorOverwrite, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if(result != DialogResult.OK)
                    return;
            }

            var dlg = new OpenFileDialog();
            dlg.Filter = "Circuit files (*.ecc)|*.ecc";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                using (var reader = new StreamReader(dlg.FileName))
                {
                    try
                    { 
                        // ReadFraValue only moves forward through the file, so Version, ECCStr and
                        // the FitPar lines must appear in that order.
                        var version = double.Parse(ReadFraValue(reader, "Version"), CultureInfo.InvariantCulture);
                        string cdc = ReadFraValue(reader, "ECCStr");
                        // For version 1 or lower, Q is rewritten to E in cdc, so those elements
                        // receive the Y0 conversion below. replaceCDC always uses Q for parsing:
                        // "[(Q3-Q2)]" gives cdc "[(E3-E2)]" but parses as "[(Q3-Q2)]". In newer
                        // files Q stays Q, and no conversion happens.
                        if(version <= 1)
                        {
                            cdc = cdc.Replace("Q", "E");
                        }
                        var replaceCDC = cdc.Replace("E", "Q");
                        // Wrapped in brackets in the same way as in the insert command, so that
                        // the first resolved connection holds the whole circuit.
                        if(!replaceCDC.StartsWith("[") || !replaceCDC.EndsWith("]"))
                        {
                            replaceCDC = "[" + replaceCDC + "]";
                        }

                        var connection = CircuitDescription.Create(replaceCDC).ResolveCircuit();
                        var elements = connection[0].GetElements();
                        var fitParameters = elements.SelectMany(element => element.FitParameters).ToList();
                        // One FitPar line is read for each fit parameter, in element order. A line
                        // such as "FitPar=1e-6,1,0,1" sets the start value to 1e-6, leaves the
                        // parameter free, and sets limits of 0 and 1. A line with fewer than four
                        // fields aborts the import.
                        foreach (var fitParameter in fitParameters)
                        {
                            var values = ReadFraValue(reader, "FitPar").Split(',');
                            if(values.Length < 4)
                            {
                                throw new ArgumentException("Not enough values for fit parameter.");
                            }

                            fitParameter.StartValue = double.Parse(values[0], CultureInfo.InvariantCulture);
                            fitParameter.Fixed = int.Parse(values[1], CultureInfo.InvariantCulture) == 0; // 1 = Free, 0 = Fixed
                            fitParameter.LowerLimit = double.Parse(values[2], CultureInfo.InvariantCulture);
                            fitParameter.UpperLimit = double.Parse(values[3], CultureInfo.InvariantCulture);
                        }

                        // FRA CDCs:
                        // [(Q3-Q2) (Q4,Q5-Q6)] = [(C1-C2)(E1,E2-C3)]
                        // the cpe's in the file are in Q as is, but differently parameterized:
                        // Q = Y0 * (jw)^n
                        // E = (Y0^n) * (jw)^n
                        // This means if the circuit was read from a file we need to 
                        // convert Y0 as follows:
                        // Y0 = Y0^n
                        // For other elements the CDC/parameters are converted in the properties.
                        var index = 0;
                        foreach (var c in cdc)
                        {
                            if (c == 'E')
                            {
                                var cpe = elements[index] as CPE;
                                if (cpe != null)
                                {
                                    // Worked example: with Y0 = 0.01 and n = 0.5, the start value
                                    // becomes 0.01^0.5 = 0.1.
                                    cpe.Y0.StartValue = Math.Pow(cpe.Y0.StartValue, cpe.N.StartValue);
                                }
                            }

                            switch (c)
                            {
                                case '[':
                                case ']':
                                case '(':
                                case ')':

                                    break;

                                default:
                                    index++;
                                    break;
                            }
                        }

                        // The old drawing is cleared only after the whole file has been read and
                        // converted, so a failed import leaves it untouched.
                        CircuitEditor.Drawing.ClearCircuit();
                        DrawingGenerator.GenerateDrawing(CircuitEditor.Drawing, connection[0]);
                        CircuitEditor.Drawing.CenterDrawing();
                    }
                    catch (Exception ex)
                    {
                        // Every failure, including a missing key, a parse error or an
                        // ArgumentException, ends here: it is traced and the file name is
                        // reported.
                        EcoTrace.TraceError(string.Join(Environment.NewLine,
                            new[]
                                {
                                    "Error importing FRA circuit.",
                                    ex.Message,
                                    ex.StackTrace
                                }));
                        MessageBox.Show(string.Format(Properties.Resources.CircuitEditorFraImportError, dlg.FileName), 
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the trimmed text between the first and second '=' on the next line that starts
        /// with key, skipping every line before it. A matching line without '=' is skipped. Running
        /// out of lines throws KeyNotFoundException, which the import's catch reports.
        /// </summary>
        private static string ReadFraValue(StreamReader reader, string key)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if(line.StartsWith(key))
                {
                    string[] parts = line.Split('=');
                    if (parts.Length > 1)
                        return parts[1].Trim();
                }
            }

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Never returns null. An empty drawing yields a new empty Connection, and a root that is a
        /// Connection shape returns its model directly.
        /// </summary>
        public FitAndSimulation.Connection GetConnection()
        {
            FitAndSimulation.Connection connection = null;
            if(CircuitEditor.Drawing.Shapes.Count > 0)
            {
                // The root is reached from the first shape, so any shape of a connected circuit
                // leads to the same root.
                var root = CircuitEditor.Drawing.Shapes.First().FindRoot();
                var c = root as Connection;
                if (c != null)
                {
                    connection = c.Model;
                }
                var e = root as Element;
                if(e != null)
                {
                    // A lone element at the root is wrapped in a new Connection, and InConnection
                    // is set back to that Connection so the link runs both ways.
                    connection = new FitAndSimulation.Connection();
                    connection.OutElements.Add(e.Model);
                    e.Model.InConnection = connection;
                }
            }
            return connection ?? new FitAndSimulation.Connection();
        }

        /// <summary>
        /// Handlers receive the SerializeHelper.Clone result of GetConnection rather than the
        /// source, so they fit against that object.
        /// </summary>
        public event EventHandler<ValueEventArgs<FitAndSimulation.Connection>> RunCommand;
        protected void OnRunCommand()
        {
            if(RunCommand != null)
            {
                var source = GetConnection();
                var copy = SerializeHelper.Clone(source);

                var sourceElements = source.GetElements();
                var copyElements = copy.GetElements();

                RunCommand(this, new ValueEventArgs<FitAndSimulation.Connection>(copy));

                // After the handlers return, results are copied back by position: element i and
                // parameter j of the source take the Value and EstimatedError of the same position
                // in the copy. This relies on both GetElements calls listing elements in the same
                // order. Fixed parameters keep their values.
                for (var i = 0; i < sourceElements.Count; i++)
                {
                    for (var j = 0; j < sourceElements[i].FitParameters.Count; j++)
                    {
                        if(sourceElements[i].FitParameters[j].Fixed == false)
                        {
                            sourceElements[i].FitParameters[j].Value = copyElements[i].FitParameters[j].Value;
                            sourceElements[i].FitParameters[j].EstimatedError = copyElements[i].FitParameters[j].EstimatedError;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer's component container, when one was created, before the base Form
        /// releases the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
