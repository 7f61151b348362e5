/*
 * Tells how X values arise: from a list, from a range, or from other coordinates.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    public enum FunctionRelationX
    {
        List = 0,
        Range, 
        FromY, 
        FromZ , 
        FromYandZ }

}
