using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace LanvaVan.Shared.Commands.Editors
{
    /// <summary>
    /// Editor for <see cref="ExecCommandWelderenStart"/>.
    /// </summary>
    public class ExecCommandWelderenStartEditor : UITypeEditor
    {
        #region Methods (2) 

        // Public Methods (2) 

        /// <summary>
        /// Presents a dialog in which the settings of a spectrometer start
        /// command can be edited.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <param name="provider">Service provider for the editor service.</param>
        /// <param name="value">Command to be edited.</param>
        /// <returns>The edited command.</returns>
        public override object
        EditValue(System.ComponentModel.ITypeDescriptorContext context,
                  System.IServiceProvider provider, object value)
        {
            // Without a context or provider there is no editor service to host the dialog, so the
            // base editor handles the value.
            if (context == null || provider == null)
                return base.EditValue(context, provider, value);

            IWindowsFormsEditorService edSvc =
                provider.GetService(typeof(IWindowsFormsEditorService))
                as IWindowsFormsEditorService;

            // The host offers no Windows Forms editor service, so a modal dialog cannot be shown.
            if (edSvc == null)
                return base.EditValue(context, provider, value);

            // A value that is not an ExecCommandWelderenStart becomes null here, and the prefill
            // below then throws a NullReferenceException.
            ExecCommandWelderenStart oldCommand = value as ExecCommandWelderenStart;
            // A fresh dialog is built on every edit, so it holds no state from an earlier edit
            // beyond what is copied in from the command.
            WelderenStartEditorDialog dlg = new WelderenStartEditorDialog();
            dlg.SerialNumber = oldCommand.SerialNumber;
            dlg.StartWaveLength = oldCommand.StartWaveLength;
            dlg.StopWaveLength = oldCommand.StopWaveLength;
            dlg.IntegrationTime = oldCommand.IntegrationTime;
            dlg.IntegrationDelay = oldCommand.IntegrationDelay;
            dlg.DarkCorrectionEnable = oldCommand.DarkCorrectionEnable;
            dlg.DarkCorrectionForgetPercentage = oldCommand.DarkCorrectionForgetPercentage;
            dlg.SmoothingSmoothModel = oldCommand.SmoothingSmoothModel;
            dlg.SmoothingSmoothPix = oldCommand.SmoothingSmoothPix;
            dlg.UseHighResAdc = oldCommand.UseHighResAdc;

            // Fields are copied back only on OK; Cancel or closing the dialog leaves the command
            // exactly as it was.
            if (edSvc.ShowDialog(dlg) == System.Windows.Forms.DialogResult.OK)
            {
                oldCommand.SerialNumber = dlg.SerialNumber;
                oldCommand.StartWaveLength = dlg.StartWaveLength;
                oldCommand.StopWaveLength = dlg.StopWaveLength;
                oldCommand.IntegrationTime = dlg.IntegrationTime;
                oldCommand.IntegrationDelay = dlg.IntegrationDelay;
                oldCommand.DarkCorrectionEnable = dlg.DarkCorrectionEnable;
                oldCommand.DarkCorrectionForgetPercentage = dlg.DarkCorrectionForgetPercentage;
                oldCommand.SmoothingSmoothModel = dlg.SmoothingSmoothModel;
                oldCommand.SmoothingSmoothPix = dlg.SmoothingSmoothPix;
                oldCommand.UseHighResAdc = dlg.UseHighResAdc;

            }
            // The same instance is returned, edited in place, so the property grid sees an
            // unchanged reference even when the fields changed.
            return oldCommand;
        }

        /// <summary>
        /// Returns the <see cref="UITypeEditorEditStyle"/> for <see cref="ExecCommandWelderenStart"/>.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <returns>UITypeEditorEditStyle.Modal when a context is given.</returns>
        public override UITypeEditorEditStyle
        GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the grid show the ellipsis button that calls EditValue.
            return context != null ?
                UITypeEditorEditStyle.Modal :
                base.GetEditStyle(context);
        }

        #endregion Methods 
    }
}
