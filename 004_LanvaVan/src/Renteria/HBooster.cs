/*
 * Abstract booster module base, built from an index, whose subclasses must list their current
 * ranges.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    public abstract class HBooster : HRenteriaModuleBase
    {
        public abstract IEnumerable<CurrentRange> CurrentRanges { get; }

        public HBooster(int index) : base(index) { }
    }
}
