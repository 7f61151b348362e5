/*
 * For a command that supports a local sampler, shows the sampler's properties on the instrument
 * display and resets the display when the command finishes. Attach takes the first property
 * collected from the sampler, looks up its instance, and gets that instance's main electrochemical
 * interface. Only when that interface and both display controls exist does it build an
 * AutolabDisplayController and show the properties. The state change subscription is made whenever
 * the command exists, so the handler checks for a missing controller. Release unsubscribes and
 * removes the controller.
 */
namespace LanvaVan.Shared.ExperimentMonitor
{
    using LanvaVan.Renteria;
    using LanvaVan.Renteria.Forms;
    using LanvaVan.Shared.ViewControllers;
    using LanvaVan.Utils.Sequencer.Controllers;
    using System;
    using System.Collections.Generic;
    using LanvaVan.Utils.Sequencer;

    internal class RealtimeBehaviorSampler : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorSampler(IExecCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Gets the description of this plugin.
        /// </summary>
        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                var descriptor = new RealtimeBehaviorDescriptor { RealtimeBehaviorProviderType = typeof(RealtimeBehaviorSampler) };

                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(PGDisplayLcdHei), Role = "PGDisplay", CanShare = true });
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IAutolabManualControl), Role = "ManualControl", CanShare = true });
                
                return descriptor;
            }
        }

        /// <summary>
        /// This is null when the command does not implement ILocalSamplerSupport; Attach then does
        /// nothing.
        /// </summary>
        private ILocalSamplerSupport LocalSamplerSupport
        {
            get { return (this.Command as ILocalSamplerSupport); }
        }

        /// <summary>
        /// Returns the command itself; it is used to subscribe to and unsubscribe from state
        /// changes.
        /// </summary>
        private IExecCommand IExecCommand
        {
            get { return this.Command; }
        }

        private AutolabDisplayController AutolabDisplayController { get; set; }

        private PGDisplayLcdHei PGDisplayLcdHei
        {
            get
            {
                foreach (object control in this.Controls)
                {
                    if (control is PGDisplayLcdHei)
                    {
                        return control as PGDisplayLcdHei;
                    }
                }

                return null;
            }
        }

        private IAutolabManualControl IAutolabManualControl
        {
            get
            {
                foreach (object control in this.Controls)
                {
                    if (control is IAutolabManualControl)
                    {
                        return control as IAutolabManualControl;
                    }
                }

                return null;
            }
        }

        protected override void Attach()
        {
            if (this.LocalSamplerSupport == null)
            {
                return;
            }

            // A command with sampler support but no sampler is also skipped.
            if (this.LocalSamplerSupport.Sampler == null)
            {
                return;
            }

            HEI hei = null;
            // Only the first collected property is used to find the instrument; an empty list
            // leaves hei null, and no display is built.
            IList<HProperty> list = this.LocalSamplerSupport.Sampler.CollectProperties();

            if (list.Count > 0)
            {
                hei = TheRenteria.FindInstance(list[0]).GetMainElectrochemicalInterface();
            }

            // The display needs both controls and the electrochemical interface; otherwise the
            // controller stays null.
            if (this.PGDisplayLcdHei != null && this.IAutolabManualControl != null && hei != null)
            {
                this.AutolabDisplayController = new AutolabDisplayController(this.PGDisplayLcdHei, this.IAutolabManualControl, this.LocalSamplerSupport.Sampler);
                this.AutolabDisplayController.ShowPropertiesToShow(hei, this.LocalSamplerSupport as IExecCommand);
            }

            if (this.IExecCommand != null)
            {
                this.IExecCommand.CommandStateChanged += this.IExecCommand_CommandStateChanged;
            }
        }

        private void IExecCommand_CommandStateChanged(object sender, CommandStateEventArgs e)
        {
            // Only finished states reset the display, and only when a controller was built.
            if (CommandStateHelper.IsFinished(e.CommandState))
            {
                if (this.AutolabDisplayController != null)
                {
                    this.AutolabDisplayController.ResetDisplay();
                }
            }
        }

        protected override void Release()
        {
            if (this.IExecCommand != null)
            {
                this.IExecCommand.CommandStateChanged -= this.IExecCommand_CommandStateChanged;
            }

            if (this.AutolabDisplayController != null)
            {
                // The controller is removed from this provider's controls and then asked to remove
                // itself.
                this.Controls.Remove(this.AutolabDisplayController);
                this.AutolabDisplayController.Remove();
            }
        }
    }
}
