/*
 * Rebuilds a sequence's sampler so that it samples the signals of one instrument module, then
 * orders what it samples. AddModuleSignalsToSampler copies the sampler's segments aside and
 * empties the sampler. It then adds the module's raw signals, either as one segment per signal
 * (optimized) or merged into one get-values segment and one non-optimized Adc164 segment. Next it
 * sorts the segments and their items with the two private comparers and puts back only the
 * segments that hold items. Finally it hands the rebuilt sampler to each sampler-supporting
 * command in the procedure that is flagged as global.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.EI.EISampler
{
    /// <summary>
    /// Sampler editing
    /// </summary>
    public class SamplerEdit
    {
        /// <summary>
        /// The procedure is passed by ref but is only read here; the sampler object is changed in
        /// place.
        /// </summary>
        public static void AddModuleSignalsToSampler(ref ExtendedSequence procedure, ModuleRole moduleRole, bool optimized)
        {
            // get optional sampler
            HEISampler sampler = procedure.Sampler;
            if (sampler == null)
            {
                // Without a sampler there is nothing to fill, and no command is touched.
                return;
            }

            // The module is looked up by role on the default instance's instrument, and its raw
            // signal properties are copied into a working list.
            Instrument ic = TheRenteria.DefaultInstance.GetInstrument();
            HRenteriaModuleBase autolabModule = ic.FindModuleWithRole(moduleRole);
            var signals = ic.Signals.CollectModuleSignals(autolabModule);
            List<HRawProperty> signalList = new List<HRawProperty>(signals.RawProperties);
            List<ISampleSegment> segments = new List<ISampleSegment>();

            // backup

            foreach (ISampleSegment segment in sampler.SampleSegments)
            {
                // The old segments are copied aside because the sampler's own collection is
                // emptied next. They stay in the working list and are put back at the end if they
                // still hold items.
                segments.Add(segment);
            }

            // clear sampler

            sampler.SampleSegments.Clear();

            // fill from sampler

            if (optimized)
            {
                // Optimized mode gives each get-value signal its own get-values segment and each
                // Adc164 signal its own optimized Adc164 segment. Raw signals of any other type
                // are skipped.
                foreach (HRawProperty hp in signalList)
                {
                    if (hp is HRawPropertyGetValue)
                    {
                        SampleSegmentGetValues vSeg = new SampleSegmentGetValues();

                        vSeg.SampleSegmentGetValueItems.Add(new HSampleSegmentGetValueItem(((HRawPropertyGetValue)hp)));

                        segments.Add(vSeg);
                    }
                    else if (hp is HRawPropertyAdc164)
                    {
                        SampleSegmentAdc164 cSeg = new SampleSegmentAdc164();

                        cSeg.SampleTechnique = SampleTechnique.FixedAutoGain;
                        cSeg.SetOptimized(optimized);
                        cSeg.Adc164SegmentItems.Add((HRawPropertyAdc164)hp);

                        segments.Add(cSeg);
                    }
                }
            }
            else
            {
                // in case of non optimized we prefer using the IDAQchannel to set the condition (minimize labour)
                SampleSegmentGetValues vSeg = null;
                // Non-optimized mode merges all signals into one get-values segment and one
                // non-optimized Adc164 segment, reusing existing ones where possible.
                SampleSegmentAdc164 cSeg = null;

                // The loop keeps overwriting, so the last matching segment of each kind in the old
                // list is the one reused. Optimized Adc164 segments are never reused here.
                foreach (ISampleSegment seg in segments)
                {
                    if (seg is SampleSegmentGetValues)
                    {
                        vSeg = seg as SampleSegmentGetValues;
                    }
                    else if (seg is SampleSegmentAdc164 && ((SampleSegmentAdc164)seg).Optimized == false)
                    {
                        cSeg = (SampleSegmentAdc164)seg;
                    }
                }

                // New segments are only added to the working list; if they stay empty, the
                // non-empty filter below drops them.
                if (vSeg == null)
                {
                    vSeg = new SampleSegmentGetValues();
                    segments.Add(vSeg);
                }
                if (cSeg == null)
                {
                    cSeg = new SampleSegmentAdc164();
                    segments.Add(cSeg);
                }

                // The technique and flag are set even on a reused segment, so any earlier setting
                // is overwritten.
                cSeg.SampleTechnique = SampleTechnique.FixedAutoGain;
                cSeg.SetOptimized(optimized);

                foreach (HRawProperty hp in signalList)
                {
                    if (hp is HRawPropertyGetValue)
                    {
                        vSeg.SampleSegmentGetValueItems.Add(new HSampleSegmentGetValueItem(((HRawPropertyGetValue)hp)));
                    }
                    else if (hp is HRawPropertyAdc164)
                    {
                        cSeg.Adc164SegmentItems.Add((HRawPropertyAdc164)hp);
                    }
                }
            }


            // sort segments and items within each segment
            segments.Sort(CompareByPosition_ISampleSegment);
            // sorting segment items:
            foreach (ISampleSegment seg in segments)
            {
                // Items are sorted in a copy and written back because seg.Items is refilled in
                // place. Segments with a single item need no sort.
                if (seg.Items.Count > 1)
                {
                    List<ISampleSegmentItem> items = new List<ISampleSegmentItem>(seg.Items);
                    items.Sort(CompareByPosition_ISampleSegmentItem);
                    seg.Items.Clear();
                    foreach (ISampleSegmentItem item in items)
                    {
                        seg.Items.Add(item);
                    }
                }
            }

            // Segments without items are not put back into the sampler, for example a new Adc164
            // segment when the module has no Adc164 signals.
            foreach (ISampleSegment seg in segments)
            {
                if (seg.Items.Count > 0)
                {
                    sampler.SampleSegments.Add(seg);
                }
            }
            segments.Clear();

            // Only commands whose IsGlobalSampler flag is already set receive the rebuilt sampler;
            // the others keep their own.
            var allSamplerCommands = CommandModel.CollectCommands<IGlobalSamplerSupport>(
                procedure,
                GlobalSamplerSupport.FilterSamplerCommands,
                null);

            foreach (IGlobalSamplerSupport item in allSamplerCommands)
            {
                if (item.IsGlobalSampler)
                {
                    item.SetSampler(sampler);
                    item.IsGlobalSampler = true; // to be sure
                }
            }
        }

        /// <summary>
        /// Compares by position_ s sample segment item.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private static int CompareByPosition_ISampleSegmentItem(ISampleSegmentItem x, ISampleSegmentItem y)
        {
            //we need current
            bool currentX = false;
            // Items are sorted so that those whose role URI contains "Current" come after the
            // rest. Among items equal on that test, those whose role contains "EI_0" go last, and
            // all other pairs compare equal.
            bool currentI0X = false;

            bool currentY = false;
            bool currentI0Y = false;

            HCalcProperty xp = x.Property as HCalcProperty;
            if (xp == null)
            {
                // An item whose property is not a calculated property is cast to a raw property,
                // and its role is read from the linked calculated property.
                xp = ((HRawProperty)x.Property).CalcProperty;
            }
            string rs = xp.RoleUri;
            if (rs.Contains("Current"))
            {
                currentX = true;
            }
            // Unlike in the segment comparer, the "EI_0" test here does not require "Current" in
            // the role.
            if (rs.Contains("EI_0"))
            {
                currentI0X = true;
            }
            HCalcProperty yp = y.Property as HCalcProperty;
            if (yp == null)
            {
                yp = ((HRawProperty)y.Property).CalcProperty;
            }
            rs = yp.RoleUri;
            if (rs.Contains("Current"))
            {
                currentY = true;
            }
            if (rs.Contains("EI_0"))
            {
                currentI0Y = true;
            }
            // current last if contained
            if (currentX != currentY)
            {
                // Example: x with role "...Current" and y with role "...Potential" give currentX
                // true and currentY false, so the result is 1 and x sorts after y.
                if (currentX)
                {
                    return 1;
                }
                else if (currentY)
                {
                    return -1;
                }
            }
            if (currentI0X != currentI0Y)
            {
                if (currentI0X)
                {
                    return 1;
                }
                else if (currentI0Y)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares by position_ ISamples the segment.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private static int CompareByPosition_ISampleSegment(ISampleSegment x, ISampleSegment y)
        {
            // Optimized Adc164 last
            bool optX = false;
            // Segments are ordered by three keys in priority: optimized Adc164 segments go last,
            // then segments holding any current item, then segments holding a current item whose
            // role also contains "EI_0".
            bool optY = false;

            if (x is SampleSegmentAdc164)
            {
                optX = ((SampleSegmentAdc164)x).Optimized;
            }

            if (y is SampleSegmentAdc164)
            {
                optY = ((SampleSegmentAdc164)y).Optimized;
            }

            if (optX != optY)
            {
                if (optX)
                {
                    return 1;
                }
                else if (optY)
                {
                    return -1;
                }
            }

            // cyclic voltammetry on current last
            bool currentX = false;
            // A segment counts as current if any item's role contains "Current". The scan stops at
            // the first item that also contains "EI_0", since both flags are then set.
            bool currentY = false;
            bool currentI0X = false;
            bool currentI0Y = false;

            foreach (ISampleSegmentItem item in x.Items)
            {
                string rs = null;


                // Raw items take the role of their calculated property; other items use their own
                // role.
                if (item.Property is HRawProperty)
                {
                    rs = ((HRawProperty)item.Property).CalcProperty.RoleUri;
                }
                else
                {
                    rs = item.Property.RoleUri;
                }

                if (rs.Contains("Current"))
                {
                    currentX = true;
                    if (rs.Contains("EI_0"))
                    {
                        currentI0X = true;
                        break;
                    }
                }
            }
            foreach (ISampleSegmentItem item in y.Items)
            {
                string rs = null;
                if (item.Property is HRawProperty)
                {
                    rs = ((HRawProperty)item.Property).CalcProperty.RoleUri;
                }
                else
                {
                    rs = item.Property.RoleUri;
                }
                if (rs.Contains("Current"))
                {
                    currentY = true;
                    if (rs.Contains("EI_0"))
                    {
                        currentI0Y = true;
                        break;
                    }
                }
            }
            // current last if contained
            if (currentX != currentY)
            {
                if (currentX)
                {
                    return 1;
                }
                else if (currentY)
                {
                    return -1;
                }
            }
            // This test is reached only when both segments or neither hold current items.
            if (currentI0X != currentI0Y)
            {
                if (currentI0X)
                {
                    return 1;
                }
                else if (currentI0Y)
                {
                    return -1;
                }
            }
            // Equal segments return 0, and List.Sort is not stable, so their relative order is not
            // guaranteed.
            return 0;
        }

        /// <summary>
        /// Compares the by position_ h property.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public static int CompareByPosition_HProperty(HProperty x, HProperty y)
        {
            string rx = x.RoleUri; ;
            string ry = y.RoleUri;
            // Unequal roles never return 0; roles of the same kind are ordered by ordinal
            // string comparison.
            if (rx == ry) return 0;
            // Example: roles "A" and "B Current" give cx false and cy true, so the result is -1
            // and "A" sorts first.
            bool cx = rx.Contains("Current"), cy = ry.Contains("Current");
            if (cx != cy) return cx ? 1 : -1; // current last
            // "EI_0" only counts for roles that contain "Current", so this test only separates two
            // current roles.
            bool ix = cx && rx.Contains("EI_0"), iy = cy && ry.Contains("EI_0");
            if (ix != iy) return ix ? 1 : -1; // I 0 last
            return string.CompareOrdinal(rx, ry);
        }
    }
}
