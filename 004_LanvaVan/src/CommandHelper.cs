/*
 * Checks a command tree for broken links and mismatched parameter values, and returns false if any
 * check fails. The public IExecCommand overload is the entry point: it checks the parent link and
 * each command parameter, checks an attached sampler through the private overloads, then recurses
 * into child commands. Results are combined without returning early, so one pass visits the whole
 * tree.
 */
#region Using

using System;

using LanvaVan.Renteria;
using LanvaVan.Utils.Sequencer;


#endregion Using

namespace LanvaVan
{
    class CommandHelper 
    {
        /// <summary>
        /// Prints a console message when the item's Property is null, so callers only combine
        /// results.
        /// </summary>
        static bool CheckIntegrity(ISampleSegmentItem item)
        {
            bool ret = true;
            if (item.Property == null)
            {
                System.Console.WriteLine("ISampleSegmentItem with RawProperty==null");
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// A sampler fails if it has no parent. It also fails if any item in any segment fails, and
        /// the loops keep going so each bad item is printed.
        /// </summary>
        static bool CheckIntegrity(HEISampler sampler)
        {
            bool ret = true;
            if (sampler.Parent == null)
            {
                ret = false;
            }

            foreach (ISampleSegment item in sampler.SampleSegments)
            {
                foreach (ISampleSegmentItem item2 in item.Items)
                {
                    if (!CheckIntegrity(item2))
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        public static bool CheckIntegrity(IExecCommand c)
        {
            bool ret = true;
            try
            {
                // Every command except an ExtendedSequence must have a parent, so the sequence can
                // stand at the top of the tree.
                if (!(c is ExtendedSequence) && c.Parent == null)
                {
                    ret = false;
                }
                foreach (ICommandParameter item in c.CommandParameters13)
                {
                    if (!CheckIntegrity(item))
                    {
                        ret = false;
                    }
                }
                // A null sampler is allowed; only a present one is checked.
                if (c is IGlobalSamplerSupport)
                {
                    if (((IGlobalSamplerSupport)c).Sampler != null)
                    {
                        if (!CheckIntegrity(((IGlobalSamplerSupport)c).Sampler))
                        {
                            ret = false;
                        }
                    }
                }
                // Children that are not IExecCommand are skipped.
                foreach (var item in c.Commands)
                {
                    if (item is IExecCommand)
                    {
                        if (!CheckIntegrity(item as IExecCommand))
                        {
                            ret = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // An exception while reading members counts as a failed check and does not
                // propagate.
                System.Console.WriteLine("CheckIntegrity {0} exception {1}", c.Text, exc.Message);

                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// A null parameter fails without a message. Only a CommandHParameter wrapping an
        /// HBufferParameterBase is compared; any other parameter passes.
        /// </summary>
        public static bool CheckIntegrity(ICommandParameter cp)
        {
            bool ret = true;
            if (cp == null) return false;
            if (cp is CommandHParameter)
            {
                CommandHParameter cph = cp as CommandHParameter;
                if (cph.HParameter is HBufferParameterBase)
                {
                    HBufferParameterBase hbpb = (HBufferParameterBase)cph.HParameter;
                    IParameter param1 = hbpb.InnerParameterObject;
                    IParameter param2 = cph.Parameter;
                    // This else-if chain reports only the first mismatch. It checks the inner
                    // object against Parameter, then their values, then the buffer's own Value.
                    if (!param1.Equals(param2))
                    {
                        System.Console.WriteLine("Error 1 in checking {0}", cph.Text);
                        ret = false;
                    }
                    else if (!Object.Equals(param1.Value, param2.Value))
                    {
                        System.Console.WriteLine("Error 2 in checking {0}", cph.Text);
                        ret = false;
                    }
                    else if (!Object.Equals(hbpb.InnerParameterObject.Value, hbpb.Value))
                    {
                        System.Console.WriteLine("   Error 3 in checking {0}.{1}", cph.Parent.Text, cph.Text);
                        ret = false;
                    }
                }
            }
            return ret;
        }
    }
}
