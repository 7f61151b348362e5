/*
 * Runs an interactive EQCM offset step. ActOnCommandInHold2 first checks that an EQCM module
 * exists and that its instrument is connected, then prepares the module's embedded object. It then
 * opens a non-modal EqcmOffsetDialog, owned by the WinForms main form or, if there is none, by the
 * WPF main window. Closing the dialog releases the connection; if the command is still running, OK
 * finishes it with Done and any other result aborts it with AbortTotal. Stopping or aborting the
 * command from outside closes the dialog instead. The dialog field is shared by these paths and is
 * null whenever no dialog is open.
 */
namespace LanvaVan.Renteria.FunctionHandlers
{
    #region Using directives
    
    using System;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using LanvaVan.Renteria.Simulation;
    using LanvaVan.Utils;
    using LanvaVan.Utils.ComponentModel;
    using LanvaVan.Utils.Controls;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Simulation;
    
    #endregion

    [Serializable]
    public class FHEqcmOffset : FHHold, IDeserializationCallback, ISimulatable
    {
        /// <summary>
        /// Not serialized because it lives only while the dialog is open; ActOnCommandInHold2 sets
        /// it and the FormClosed handler clears it.
        /// </summary>
        [NonSerialized]
        private EqcmOffsetDialog _eqcmOffsetDialog;
        #region Fields (1) 
        private HEqcm _hEqcm;


        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Looks the EQCM up on the default instrument; if no module has that role or it is not an
        /// HEqcm, Eqcm stays null and ActOnCommandInHold2 throws.
        /// </summary>
        public FHEqcmOffset()
            : this(TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.Eqcm) as HEqcm)
        {
        }

        public FHEqcmOffset(HEqcm hEqcm)
        {
            Eqcm = hEqcm;
            LocalizedText = Name = "FHEqcmOffset";
        }

        #endregion Constructors 

        #region Properties (2) 

        public HEqcm Eqcm
        {
            get { return _hEqcm; }
            set { _hEqcm = value; }
        }

        #endregion Properties 

        #region Methods (10) 

        // Public Methods (6) 

        public override void ActOnCommandInHold2()
        {
            if (Eqcm == null)
            {
                throw new ApkException("No EQCM available");
            }


            var renteria = TheRenteria.FindInstance(Eqcm);
            if (renteria == null || renteria.Connection == null)
            {
                throw new ApkException("Renteria not connected.");
            }

            // The embedded object is built, or its reference added, on this instrument's function
            // call layer before any Initialize; the close handler later calls
            // Eqcm.ReleaseConnection.
            Eqcm.CreateOrAddRefEmbObject(renteria.Connection.Ast.Communication.FunctionCallLayer);
            if (!Eqcm.IsInitialized)
            {
                Eqcm.Initialize();
            }

            _eqcmOffsetDialog = new EqcmOffsetDialog(Eqcm, 10);
            // Appends the instrument's UI serial to the dialog title so it shows which unit is
            // being adjusted.
            _eqcmOffsetDialog.Text = string.Format("{0} ({1})", _eqcmOffsetDialog.Text, renteria.GetSerial().SerialUsedInUI);
            _eqcmOffsetDialog.FormClosed += (s, e) =>
            {
                // The result is read before Dispose, because the form cannot be used after it.
                var dialogResult = _eqcmOffsetDialog.DialogResult;
                _eqcmOffsetDialog.Dispose();
                _eqcmOffsetDialog = null;

                Eqcm.ReleaseConnection();

                // If the command has already left Running when the dialog closes, for example
                // after an external stop, neither Done nor AbortTotal is called.
                if (CommandState == CommandState.Running)
                {
                    // Done or AbortTotal runs on a separate task rather than inline in the
                    // FormClosed handler on the dialog's UI thread.
                    System.Threading.Tasks.Task.Factory.StartNew(
                        () =>
                        {
                            if (dialogResult == DialogResult.OK)
                            {
                                Done();
                            }
                            else
                            {
                                AbortTotal();
                            }
                        });
                }
            };
            var mainForm = EcoEnvironment.MainForm;
            if (mainForm != null)
            {
                // Invoke puts Show on the main form's UI thread, so the dialog belongs to that
                // thread and its message loop.
                mainForm.Invoke(new MethodInvoker(
                    () => _eqcmOffsetDialog.Show(mainForm)));
            }
            else
            {
                ShowOnWpfMainWindow();
            }

            if (!RunsInSequence)
            {
                // Outside a sequence the call blocks here, polling every 100 ms, until the close
                // handler or an external stop moves the command out of Running.
                while (CommandState == CommandState.Running)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Shows the dialog over the WPF main window; a method of its own, so the step runs where
        /// WPF cannot load (compiling it loads PresentationFramework).
        /// </summary>
        private void ShowOnWpfMainWindow()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        System.Windows.Window mainWindow = System.Windows.Application.Current.MainWindow;
                        _eqcmOffsetDialog.Show(new WpfWindowWrapper(new WindowInteropHelper(mainWindow).Handle));
                    }));
        }

        protected override void OnCommandStateChange(CommandStateEventArgs e)
        {
            if (_eqcmOffsetDialog != null)
            {
                if (CommandStateHelper.IsStoppedOrAborted(e.CommandState))
                {
                    // Close is marshalled to the dialog's own thread; the FormClosed it raises
                    // clears the field and releases the connection before the base class handles
                    // the change.
                    _eqcmOffsetDialog.Invoke(new MethodInvoker(_eqcmOffsetDialog.Close));
                }
            }
            
            base.OnCommandStateChange(e);
        }

        protected override LanvaVan.Renteria.FunctionHandlers.CommandUpdaters.CommandUpdater CreateCommandUpdater()
        {
            return new LanvaVan.Renteria.FunctionHandlers.CommandUpdaters.CommandUpdater(this, 1000.0);
        }

        // Public Properties (1) 

        public override bool AlwaysNeedsEmbeddedObject
        {
            get { return true; }
        }

        // Public Methods (1) 
        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHEqcmOffset(this);
        }

        // Private Methods (1) 

        void IDeserializationCallback.OnDeserialization(Object sender)
        {
            // The EQCM reference is looked up again from the default instrument, as the default
            // constructor does, only when the deserialized object has none.
            if (_hEqcm == null)
            {
                Eqcm =
                    TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.Eqcm) as HEqcm;
            }
        }

        #endregion Methods 
    }
}
