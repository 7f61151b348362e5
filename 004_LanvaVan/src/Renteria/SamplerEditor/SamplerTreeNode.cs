/*
 * Builds a TreeNode hierarchy that mirrors an HEISampler. The root is labelled as the sampler and
 * gets one child per segment of a known type, plus a final Time node when the sampler has a time
 * property. Each segment node holds one leaf per segment item. Item labels come from the item's
 * property or, for raw properties, from their calculated property. Errors while naming an item
 * become that leaf's text.
 */
using System;
using System.Windows.Forms;
using LanvaVan.Renteria;

using LanvaVan.Properties;

namespace LanvaVan.Renteria.SamplerEditor
{
    public class SamplerTreeNode : TreeNode
    {
        public SamplerTreeNode(HEISampler sampler)
        {
            Text = Resource.Sampler;
            // Each segment is tested against the three handled types. A segment of any other type
            // adds no node.
            foreach (ISampleSegment sampleSegment in sampler.SampleSegments)
            {
                if (sampleSegment is SampleSegmentAdc164)
                {
                    Nodes.Add(new SampleSegmentNode((SampleSegmentAdc164)sampleSegment));
                }
                if (sampleSegment is SampleSegmentGetValues)
                {
                    Nodes.Add(new SampleSegmentNode((SampleSegmentGetValues)sampleSegment));
                }
                if (sampleSegment is SampleSegmentCalcOnly)
                {
                    Nodes.Add(new SampleSegmentNode((SampleSegmentCalcOnly)sampleSegment));
                }
            }

            // The time node is added after all segment nodes, so it is always the last child.
            if (sampler.HTimeProperty != null)
            {
                // a time axis
                Nodes.Add(Resource.Time);
            }
        }
    }

    public class SampleSegmentNode : TreeNode
    {
        public SampleSegmentNode(SampleSegmentAdc164 adc164Segment)
        {
            // Durations above 1000 µs get the optimized label. For example, 1500 gives
            // OptimizedSegment, while exactly 1000 gives Segment.
            if (adc164Segment.TimeInMicroseconds > 1000)
            {
                Text = Resource.OptimizedSegment;
            }
            else
            {
                Text = Resource.Segment;
            }
            foreach (ISampleSegmentItem sampleSegmentItem in adc164Segment.Adc164SegmentItems)
            {
                Nodes.Add(new SampleSegmentItemNode(sampleSegmentItem));
            }
        }

        public SampleSegmentNode(SampleSegmentCalcOnly calcSegment)
        {
            // This label, like "GetValues" below, is a literal string rather than a resource.
            Text = "Calculated signals";
            foreach (ISampleSegmentItem item in calcSegment.CalcOnlySegmentItems)
            {
                Nodes.Add(new SampleSegmentItemNode(item));
            }
        }

        public SampleSegmentNode(SampleSegmentGetValues segment)
        {
            Text = "GetValues";
            foreach (ISampleSegmentItem item in segment.Items)
            {
                Nodes.Add(new SampleSegmentItemNode(item));
            }
        }
    }

    public class SampleSegmentItemNode : TreeNode
    {
        public SampleSegmentItemNode(ISampleSegmentItem item)
        {
            // Any exception while resolving the name becomes the node text, so one bad item does
            // not stop the tree from being built.
            try
            {
                // Non-raw properties use their own display name.
                HRawProperty rawProperty = item.Property as HRawProperty;
                if (rawProperty == null)
                {
                    Text = ResourceText.GetDisplayName(item.Property);
                }
                else if (rawProperty.CalcProperty != null)
                {
                    // An integrator has two calculated properties and CalcIx chooses one: Charge
                    // shows CalcProperty, and IntegratedCurrent shows CalcICProperty. Any other
                    // index throws, and the catch below turns that into the node text.
                    if (rawProperty is HRawPropertyIntegrator)
                    {
                        HRawPropertyIntegrator rawPropertyIntegrator = rawProperty as HRawPropertyIntegrator;

                        switch (item.CalcIx)
                        {
                            case HRawPropertyIntegrator.CalcTypes.Charge:
                                Text = ResourceText.GetDisplayName(rawPropertyIntegrator.CalcProperty);
                                break;
                            case HRawPropertyIntegrator.CalcTypes.IntegratedCurrent:
                                Text = ResourceText.GetDisplayName(rawPropertyIntegrator.CalcICProperty);
                                break;
                            default:
                                throw new ApkException("Illegal integration calculated type");
                        }
                    }
                    else
                    {
                        Text = ResourceText.GetDisplayName(rawProperty.CalcProperty);
                    }
                }
                else
                {
                    // A raw property without a calculated property shows its own name.
                    Text = ResourceText.GetDisplayName(rawProperty);
                }
            }
            catch (Exception ex)
            {
                Text = ex.Message;
            }
        }
    }
}
