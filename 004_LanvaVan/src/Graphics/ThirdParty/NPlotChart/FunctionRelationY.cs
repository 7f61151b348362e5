/*
 * Tells how Y values arise: from a list, from a range, or from other coordinates.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    public enum FunctionRelationY
    {
        List = 0,
        Range, 
        FromX, 
        FromZ , 
        FromXandZ }
}
