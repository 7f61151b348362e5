/*
 * Builds the X, Y and Z data of a 2D dataset plotted from a function, choosing for each axis a
 * supplied list, a range from the function, or values computed from the other axis. Settings are
 * applied first. X defaults to a range and Y to the function of X, and the relations then replace
 * these. The cross-axis cases run last so they use the other axis as already chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot;
using LanvaVan.Graphics.ThirdParty.NPlotChart;

using System.Collections;
using LanvaVan.Utils;
using LanvaVan.Maths;
using LanvaVan.Graphics;
using static LanvaVan.NPlot.PlotSurface;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Graphics.ThirdParty.NPlot2DChart
{
    public class NPlot2DFunctionDataset : NPlot2DDataset
    {
        public NPlot2DFunctionDataset(FunctionRelationX relationX, FunctionRelationY relationY,
           IList xList, IList yList, ResultFunction<double> function, NPlotDatasetSettingsTable settingsTable)
            : base(settingsTable.PlotStyle)
        {
            settingsTable.ApplyTo(null,this);

            X = new DataRange(function);
            Y = new DataFunction(function,(DataArray)X);

            if (relationY == FunctionRelationY.List)
            {
                Y = new DataArray(yList);
            }
            else if (relationY == FunctionRelationY.Range)
            {
                Y = new DataRange(function);
            }

            if (relationX == FunctionRelationX.List)
            {
                X = new DataArray(xList);
            }
            else if (relationX == FunctionRelationX.Range)
            {
                X = new DataRange(function);
            }

            // FromY runs after the List or Range choice for X, so X is computed from whichever Y
            // was selected above.
            if (relationX == FunctionRelationX.FromY)
            {
                X = new DataFunction(function, (DataArray)Y);
            }

            if (relationY == FunctionRelationY.FromX)
            {
                Y = new DataFunction(function, (DataArray)X);
            }

            // Z is sized from the final X value count, so it has to come after every X assignment.
            Z = new DataRange(0, 0, X.Values.Count);

        }
    }
}
