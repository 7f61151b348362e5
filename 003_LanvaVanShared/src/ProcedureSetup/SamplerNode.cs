/*
 * Shows a command's signal sampler as a property row. The value column shows a comma-separated
 * summary of the sampled signals, and the tooltip lists each segment and its items on separate
 * lines. Edits are applied through the command's ILocalSamplerSupport, closing the editor counts
 * only with OK, and a change on the procedure's own sequence raises the global sampler
 * notification.
 */
using System;
using System.ComponentModel;

using Infralution.Controls.VirtualTree;
using LanvaVan.Utils.Sequencer;
using System.Drawing.Design;
using System.Text;
using LanvaVan.Renteria;
using LanvaVan.Renteria.SamplerEditor;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Shared.ProcedureSetup
{
    class SamplerNode : PropertyDescriptorNode
    {
        /// <summary>
        /// Captured at construction. Value returns this instance rather than reading the property
        /// again.
        /// </summary>
        readonly HEISampler _sampler;

        public SamplerNode(IExecCommand execCommand, string propertyName, HEISampler sampler, Shared.ViewData.ViewDataElement viewData)
            : base(execCommand, propertyName, viewData)
        {
            _sampler = sampler;
        }

        internal HEISampler Sampler
        {
            get
            {
                return _sampler;
            }
        }

        internal override string Text
        {
            get
            {
                string localized = null;
                if (ViewDataElement != null)
                {
                    localized = Shared.ViewData.ViewDataElement.GetResourceString(ViewDataElement.RecourceID);
                }
                if (localized != null) return localized;
                return "! " + Shared.Properties.Resources.SignalSampler;
            }
        }
        internal override bool ReadOnly
        {
            get { return false; }
        }

        internal override string BuildTextToolTip()
        {
            return SamplerNode.GetTooltipText(Sampler);
        }

        internal override object Value
        {
            get
            {
                return Sampler;
            }
        }

        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);
            // Cleared format keeps the summary text from being run through a format string.
            cellData.TypeConverter = new SamplerValueTypeConverter();
            cellData.Format = null;
        }

        protected override void OnEditorBox_EditorClosed(EcoUniversalTextboxEditor editor, System.ComponentModel.CancelEventArgs e)
        {
            var samplerEditorHelper = editor.Editor as SamplerEditorHelper;
            // The edit is cancelled unless the sampler editor closed with OK.
            e.Cancel = true;
            if (samplerEditorHelper != null && samplerEditorHelper.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                e.Cancel = false;
            }
            base.OnEditorBox_EditorClosed(editor, e);
        }

        internal override bool SetValue(Row row, object oldValue, object newValue)
        {
            // Commands without local sampler support reject the edit.
            var samplerSupport = ExecCommand as ILocalSamplerSupport;
            if (samplerSupport == null)
            {
                return false;
            }
            samplerSupport.SetSampler(newValue as HEISampler);
            if (ExecCommand is ExtendedSequence)
            {
                ((ProcedureSetupControl)row.Tree).OnGlobalSamplerChanged();
            }
            return true;
        }

        /// <summary>
        /// A time property and items A and B give "Time, A, B", using the resource texts. A sampler
        /// with neither segments nor time shows the no-signals text, while segments with no items
        /// and no time give an empty string.
        /// </summary>
        protected static string GetSignalSummary(HEISampler sampler)
        {
            if (sampler == null) return LanvaVan.Shared.Properties.Resources.Null;
            StringBuilder summary = new StringBuilder();
            if (sampler.SampleSegments.Count == 0 && sampler.HTimeProperty == null)
            {
                summary.Append(Shared.Properties.Resources.NoSignals);
            }
            if (sampler.HTimeProperty != null)
            {
                summary.Append(Shared.Properties.Resources.Time);
            }
            foreach (ISampleSegment segment in sampler.SampleSegments)
            {
                foreach (ISampleSegmentItem item in segment.Items)
                {
                    // A separator is added only once the summary already holds text, so the first
                    // entry has no leading comma.
                    if (!string.IsNullOrEmpty(summary.ToString()))
                    {
                        summary.Append(", ");
                    }
                    summary.Append(SamplerNode.GetTooltipSegmentItem(item));
                }
            }
            return summary.ToString();
        }

        private static string GetTooltipText(HEISampler sampler)
        {
            // Starts with "Sampler", followed by one line for the time property if present and one
            // block per segment.
            StringBuilder tooltip = new StringBuilder();
            tooltip.Append("Sampler");
            if (sampler == null)
            {
                tooltip.AppendFormat("\n{0}", Shared.Properties.Resources.SamplerIsNull);
                return tooltip.ToString();
            }
            if (sampler.HTimeProperty != null)
            {
                tooltip.Append(string.Format("\n{0}", Shared.Properties.Resources.Time));
            }
            foreach (ISampleSegment segment in sampler.SampleSegments)
            {
                tooltip.AppendFormat("\n{0}", GetTooltipSegment(segment));
            }

            return tooltip.ToString();
        }

        private static string GetTooltipSegment(ISampleSegment segment)
        {
            StringBuilder ss = new StringBuilder();

            // ADC segments show their time in microseconds, as "[∑250µs]" when optimized or
            // "[250µs]" when not, with "*" added for DPV. Other segment types show empty brackets.
            if (segment is SampleSegmentAdc164)
            {
                if (((SampleSegmentAdc164)segment).Optimized)
                {
                    ss.AppendFormat("- {0}[∑{1}µs]", Shared.Properties.Resources.Segment, ((SampleSegmentAdc164)segment).TimeInMicroseconds);
                }
                else
                {
                    ss.AppendFormat("- {0}[{1}µs]", Shared.Properties.Resources.Segment, ((SampleSegmentAdc164)segment).TimeInMicroseconds);
                }
                if (((SampleSegmentAdc164)segment).SampleTechnique == SampleTechnique.DPV)
                {
                    ss.Append("*");
                }
            }
            else
            {
                ss.AppendFormat("- {0}[]", Shared.Properties.Resources.Segment);
            }

            foreach (ISampleSegmentItem segmentItem in segment.Items)
            {
                // Each item follows on its own line, indented under its segment.
                ss.AppendFormat("\n   - {0}", GetTooltipSegmentItem(segmentItem));
            }
            return ss.ToString();
        }

        private static string GetTooltipSegmentItem(ISampleSegmentItem item)
        {
            // Raw properties with a calculated property are named by that calculated property, not
            // by the raw one.
            if (item.Property != null && item.Property is HRawProperty && ((HRawProperty)item.Property).CalcProperty != null)
            {
                if (item.Property is HRawPropertyIntegrator)
                {
                    string caption = string.Empty;
                    var hri = item.Property as HRawPropertyIntegrator;
                    // For integrators the calculation index picks charge or integrated current,
                    // NotUsed throws, and any other value leaves the caption empty.
                    switch (item.CalcIx)
                    {
                        case HRawPropertyIntegrator.CalcTypes.Charge:
                            caption = LanvaVan.Renteria.ResourceText.GetDisplayName(hri.CalcProperty);
                            break;
                        case HRawPropertyIntegrator.CalcTypes.IntegratedCurrent:
                            caption = LanvaVan.Renteria.ResourceText.GetDisplayName(hri.CalcICProperty);
                            break;
                        case HRawPropertyIntegrator.CalcTypes.NotUsed:
                            throw new ApkException("Illegal integration calculated type");
                    }
                    return caption;
                }
                else
                {
                    return LanvaVan.Renteria.ResourceText.GetDisplayName(((HRawProperty)item.Property).CalcProperty);
                }
            }
            else if (item.Property != null)
            {
                return LanvaVan.Renteria.ResourceText.GetDisplayName(item.Property);
            }
            // Shown for items that have no property.
            return Shared.Properties.Resources.ErrorExclamation;

        }


        /// <summary>
        /// Turns a sampler into its signal summary when converting to string, and leaves every
        /// other conversion to the default TypeConverter.
        /// </summary>
        internal class SamplerValueTypeConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType.Equals(typeof(string))) return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType.Equals(typeof(string)))
                {
                    return SamplerNode.GetSignalSummary(value as HEISampler);
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
