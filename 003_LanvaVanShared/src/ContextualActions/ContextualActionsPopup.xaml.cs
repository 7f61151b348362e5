/*
 * A WPF popup that floats beside a Windows Forms control and offers actions for the selected
 * command. Show converts screen pixels to WPF units and records the context. Button visibility is
 * then computed on a background task (UpdateButtons), which applies the results on the dispatcher
 * and opens the popup only if that context is still current. A change of context closes the popup
 * first, and OnClosed restarts UpdateButtons to reopen it. Focus, activation and mouse events fade
 * the buttons through UpdateOpacity. Clicks open the analysis or plot menus or call
 * ContextualActions, and every added command is forwarded through CommandAdded.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.SamplerEditor;
using LanvaVan.Shared.ProcedureSetup;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using Color = System.Windows.Media.Color;
using Cursor = System.Windows.Forms.Cursor;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Control = System.Windows.Forms.Control;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Shared.ContextualActions
{
    /// <summary>
    /// A popup displaying options for the current command.
    /// </summary>
    public partial class ContextualActionsPopup : Popup
    {
        #region Members

        private readonly System.Windows.Forms.Control _control;
        private readonly System.Windows.Forms.Form _form;
        /// <summary>
        /// The command the popup is currently for. Show sets it, Hide clears it, and UpdateButtons
        /// and OnClosed compare against it to discard stale work.
        /// </summary>
        private IExecCommand _context;
        /// <summary>
        /// Menus built for the current context. They stay null until the first UpdateButtons pass
        /// finishes, which the click handlers check for.
        /// </summary>
        private AnalysisContextMenu _analysisMenu;
        private PlotContextMenu _plotMenu;
        /// <summary>
        /// Offsets in WPF units computed by Show and applied when the popup opens or is
        /// repositioned.
        /// </summary>
        private double _x;
        private double _y;
        private readonly bool _allowUnlinkedParameters;
        #endregion

        #region .ctor

        public ContextualActionsPopup(System.Windows.Forms.Control control, bool allowUnlinkedParameters = false)
        {
            InitializeComponent();
            _allowUnlinkedParameters = allowUnlinkedParameters;

            optionsButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Gear.png");
            samplerButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Pipette.png");
            analysisButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Find.png");
            plotButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Chart XY.png");
            buildSignalButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Filter.png");
            calcSignalButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Calculator.png");
            windowerButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Measure.png");
            saveButton.Content = CreateImage("LanvaVan.Shared.ContextualActions.Images.Floppy.png");

            _control = control;
            // The control must already sit on a form: FindForm returns null otherwise, and
            // subscribing to Deactivate would then throw.
            _form = control.FindForm();

            _control.LostFocus += (sender, e) => UpdateOpacity();
            _control.GotFocus += (sender, e) => UpdateOpacity();
            _form.Deactivate += (sender, e) => UpdateOpacity();
            _form.Activated += (sender, e) => UpdateOpacity();
        }

        private static Image CreateImage(string location)
        {
            var bitmap = new BitmapImage();
            // The stream is disposed once EndInit returns; with the OnLoad cache option the image
            // has loaded by then.
            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(location))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }

            return new Image { Source = bitmap, Stretch = Stretch.None };
        }

        #endregion

        #region Show / Hide

        /// <summary>
        /// Shows the context popup.
        /// </summary>
        /// <param name="context">the procedure row that the popup is for.</param>
        /// <param name="x">the x location for the popup window in screen coordinates.</param>
        /// <param name="y">the y location for the popup window in screen coordinates.</param>
        public void Show(IExecCommand context, double x, double y)
        {
            // windows forms use different coordinates, as of Windows 7 always the actual pixels
            // windows WPF uses DPI scaling, therefore the conversation is necessary;
            var source = PresentationSource.CurrentSources
               .OfType<PresentationSource>()
               .Where(ps => ps.RootVisual != null)
               .FirstOrDefault();
            // Without a presentation source the coordinates cannot be converted, so nothing is
            // shown or updated.
            if (source == null)
            {
                EcoTrace.TraceWarning("Unable to find presentation source for context popup.");
                return;
            }
            var screenPos = source.RootVisual.PointFromScreen(new Point(x, y));
            var screenOrigin = source.RootVisual.PointFromScreen(new Point(0, 0));
            // Subtracting the converted origin removes the root visual's own offset and leaves the
            // screen point in WPF units. With 150% scaling and no other transforms, pixel point
            // (300,150) becomes (200,100), so _x = 225 and _y = 65.
            var movementVector = screenPos - screenOrigin;

            _x = movementVector.X + 25;
            _y = movementVector.Y - 35;

            // A new context is never shown directly. If the popup is open, closing it triggers
            // OnClosed, which starts UpdateButtons with the new context. If it is closed,
            // UpdateButtons starts here, and in both cases UpdateButtons reopens it.
            if (_context != context)
            {
                    _context = context;

                    if (IsOpen)
                        IsOpen = false;
                    else
                        Task.Factory.StartNew(UpdateButtons, _context);

                return;
            }

            // Already on screen, simply reposition.
            HorizontalOffset = _x;
            VerticalOffset = _y;
        }

        /// <summary>
        /// Hides the context popup.
        /// </summary>
        public void Hide()
        {
            // Clearing the context before closing stops OnClosed from restarting UpdateButtons, so
            // the popup stays hidden.
            _context = null;

            IsOpen = false;
        }

        private void UpdateButtons(object state)
        {
            var context = state as IExecCommand;
            if (context is null)
                return;

            // Options and sampler editing are offered only before the command has run, that is, in
            // the Created state. A high-speed measurement never gets the sampler button.
            bool optionsVisible = context.CommandState == CommandState.Created && context is IOptionSupport;
            bool samplerVisible = context.CommandState == CommandState.Created && context is ILocalSamplerSupport && !(context is IHighSpeedMeasurement);
            
            var analysisMenu = new AnalysisContextMenu(context);
            analysisMenu.AnalysisCommandAdded += OnCommandAdded;
            // The menus are built here on the background task, and each button appears only when
            // its menu has at least one entry.
            bool analysisVisible = analysisMenu.Items.Count > 0;
       
            var plotMenu = new PlotContextMenu(context);
            plotMenu.PlotCommandAdded += OnCommandAdded;
            bool plotVisible = plotMenu.Items.Count > 0;

            bool calcVisible = ContextualActions.GetAllLinkableSignals(context).Count() > 0;   //Use 'Count()' instead of 'Any()'.
            // Calculation and windowing need at least one linkable signal. Building a signal and
            // saving are always offered.
            bool windowerVisible = ContextualActions.GetAllLinkableSignals(context).Count() > 0;
            bool buildVisible = true;
            bool saveVisible = true;

            Dispatcher.Invoke(() =>
                                  {
                                      // The user may have moved to another row or hidden the popup
                                      // while this task ran. Results for a context that is no
                                      // longer current are dropped and the popup stays closed.
                                      if (_context == context)
                                      {
                                          _analysisMenu = analysisMenu;
                                          _plotMenu = plotMenu;
                                          optionsButton.Visibility = optionsVisible ? Visibility.Visible : Visibility.Collapsed;
                                          samplerButton.Visibility = samplerVisible ? Visibility.Visible : Visibility.Collapsed;
                                          analysisButton.Visibility = analysisVisible ? Visibility.Visible : Visibility.Collapsed;
                                          plotButton.Visibility = plotVisible ? Visibility.Visible : Visibility.Collapsed;
														buildSignalButton.Visibility = buildVisible ? Visibility.Visible : Visibility.Collapsed;
														calcSignalButton.Visibility = calcVisible ? Visibility.Visible : Visibility.Collapsed;
														windowerButton.Visibility = windowerVisible ? Visibility.Visible : Visibility.Collapsed;
														saveButton.Visibility = saveVisible ? Visibility.Visible : Visibility.Collapsed;

                                          HorizontalOffset = _x;
                                          VerticalOffset = _y;
                                          IsOpen = true;
                                      }
                                  });

        }
        #endregion

        #region Misc

        private void SetOpacity(double opacity)
        {
            grid.BeginAnimation(OpacityProperty, new DoubleAnimation(opacity, TimeSpan.FromSeconds(0.5)));
        }

        private void UpdateOpacity()
        {
            // Stays fully transparent unless the owning form is the active form. With the form
            // active, hovering gives 1, focus on the control gives 0.5, and otherwise 0. Only the
            // grid fades; the popup itself stays open.
            double opacity = 0;
            if (System.Windows.Forms.Form.ActiveForm == _form)
            {
                if (IsMouseOver)
                    opacity = 1;
                else if (_control.Focused)
                    opacity = 0.5;
            }

            SetOpacity(opacity);
        }

        #endregion

        #region Overrides of Popup

        protected override void OnClosed(EventArgs e)
        {
            // Any close while a context is still set rebuilds the buttons and reopens the popup.
            // This is how Show switches to a new context, and only Hide, by clearing the context
            // first, keeps it closed.
            if (_context != null)
                Task.Factory.StartNew(UpdateButtons, _context);
            base.OnClosed(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            UpdateOpacity();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            UpdateOpacity();
            base.OnMouseLeave(e);
        }
        #endregion

        public event ValueEventHandler<IExecCommand> CommandAdded;

        private void OnCommandAdded(object sender, ValueEventArgs<IExecCommand> e)
        {
            if (CommandAdded != null)
                CommandAdded(sender, e);
        }

        private void optionsButton_Click(object sender, RoutedEventArgs e)
        {
            var pscontrol = _control as ProcedureSetupControl;
            if (pscontrol != null)
                pscontrol.IsEditing = true;
            try
            {
                if (_context is IOptionSupport iot)
                {                    
                    // Refrehs required on the global options dialog as well as the row itself.
                    var currentOption = iot.Options;
                    
                    var optionsEditor = new OptionsTypeEditorHelper();
                    var editedOption = optionsEditor.EditOptions(_context, iot.Options);
                    if (optionsEditor.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        iot.SetOption(editedOption);
                        // Avoid resetting parameters to their previous values:
                        // "update" from "old" to "new" (where "update" actually copies parameters only if they specify a "linked parameter" that is present.
                        HOptionCutoffOnCalculatedProperty.CopyParameters(currentOption, iot.Options);
                        if (pscontrol != null)
                        {
                            // A global sequence also tells the setup control that global options
                            // changed; in every case the selected row's children are refreshed.
                            if (_context is ExtendedSequence)
                                pscontrol.OnGlobalOptionsChanged();
                            pscontrol.SelectedRow.UpdateChildren(true, true);
                        }
                    }
                }
            }
            finally 
            {
                if (pscontrol != null)
                    pscontrol.IsEditing = false;
            }
        }

        private void samplerButton_Click(object sender, RoutedEventArgs e)
        {
            var pscontrol = _control as ProcedureSetupControl;
            if (pscontrol != null)
                pscontrol.IsEditing = true;
            try
            {
                if (_context is ILocalSamplerSupport iot)
                {
                    var samplerEditorHelper = new SamplerEditorHelper();
                    var sampler = samplerEditorHelper.EditSampler(iot.Sampler);
                    if (samplerEditorHelper.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        iot.SetSampler(sampler);
                        if (pscontrol != null)
                        {
                            // Mirrors the options flow: a global sequence reports a global sampler
                            // change, then the selected row's children are refreshed.
                            if (_context is ExtendedSequence)
                                pscontrol.OnGlobalSamplerChanged();
                            pscontrol.SelectedRow.UpdateChildren(true, true);
                        }
                    }
                }
            }
            finally 
            {
                if (pscontrol != null)
                    pscontrol.IsEditing = false;
            }
        }

        private void analysisButton_Click(object sender, RoutedEventArgs e)
        {
            if (_analysisMenu != null)
            {
                // The menu opens at the button's bottom-left corner. PointToScreen yields device
                // pixels, which the Windows Forms menu expects, and the cast truncates the
                // fractions.
                var menuPosition = analysisButton.PointToScreen(new Point(0, analysisButton.ActualHeight));
                _analysisMenu.Show(new System.Drawing.Point((int)menuPosition.X, (int)menuPosition.Y));
            }
        }

        private void plotButton_Click(object sender, RoutedEventArgs e)
        {
            if (_plotMenu != null)
            {
                var menuPosition = plotButton.PointToScreen(new Point(0, plotButton.ActualHeight));
                _plotMenu.Show(new System.Drawing.Point((int)menuPosition.X, (int)menuPosition.Y));
            }
        }

        private void buildSignalButton_Click(object sender, RoutedEventArgs e)
        {
            var pscontrol = _control as ProcedureSetupControl;
            if (pscontrol != null)
                pscontrol.IsEditing = true;
            try
            {
                // A null result means the dialog was cancelled or no context was set, so nothing
                // is announced. On success the popup, not the dialog, is reported as the sender.
                IExecCommand command = ContextualActions.AddBuildSignal(_context);
                if (command is not null)
                    OnCommandAdded(this, new ValueEventArgs<IExecCommand>(command));
            }
            finally 
            {
                if (pscontrol != null)
                    pscontrol.IsEditing = false;
            }
        }

        private void calcSignalButton_Click(object sender, RoutedEventArgs e)
        {
            var pscontrol = _control as ProcedureSetupControl;
            if (pscontrol != null)
                pscontrol.IsEditing = true;
            try
            {
                IExecCommand command = ContextualActions.AddCalculateSignal(_context, _allowUnlinkedParameters);
                if (command is not null)
                    OnCommandAdded(this, new ValueEventArgs<IExecCommand>(command));
            }
            finally
            {
                if (pscontrol != null)
                    pscontrol.IsEditing = false;
            }
        }

        private void windowerButton_Click(object sender, RoutedEventArgs e)
        {
            var pscontrol = _control as ProcedureSetupControl;
            if (pscontrol != null)
                pscontrol.IsEditing = true;
            try
            {
                IExecCommand command = ContextualActions.AddWindower(_context, _allowUnlinkedParameters);
                if (command is not null)
                    OnCommandAdded(this, new ValueEventArgs<IExecCommand>(command));
            }
            finally 
            {
                if (pscontrol != null)
                    pscontrol.IsEditing = false;
            }
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current context as it is; with no context this does nothing.
            ContextualActions.SaveInMyCommands(_context);
        }
    }
}
