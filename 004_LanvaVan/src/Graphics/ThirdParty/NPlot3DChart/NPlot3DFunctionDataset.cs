/*
 * Builds a 3D dataset whose axes come from lists, from ranges or from a function of the other
 * axes. First the list and range axes are filled. Then the derived axes are worked out in X, Y, Z
 * order, and some cases first fill a missing source axis. Axes built from two sources come last,
 * once both inputs can exist.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

using LanvaVan.Utils;
using LanvaVan.Maths;
using LanvaVan.Graphics.Settings;
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;



using LanvaVan.Graphics.ThirdParty.NPlot2DChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    public class NPlot3DFunctionDataset : NPlot3DDataset
    {
        public NPlot3DFunctionDataset(FunctionRelationX relationX, FunctionRelationY relationY, FunctionRelationZ relationZ,
                     IList xList, IList yList, IList zList,
                     ResultFunction<double> function, NPlotDatasetSettingsTable settingsTable)
            : base(settingsTable.PlotStyle)
        {

            // The settings are applied before the arrays are built. The base constructor has
            // already created empty arrays, and the lines below clear them so that a null axis
            // means not set yet.
            settingsTable.ApplyTo(null, this);

            X = null;
            Y = null;
            Z = null;

            // for what array are the values given?
            if (FunctionRelationX.List == relationX)
                X = new DataArray(xList);
            else if (FunctionRelationX.Range == relationX)
                X = new DataRange(function);
            if (FunctionRelationY.List == relationY)
                Y = new DataArray(yList);
            else if (FunctionRelationY.Range == relationY)
                Y = new DataRange(function);
            if (FunctionRelationZ.List == relationZ)
                Z = new DataArray(zList);
            else if (FunctionRelationZ.Range == relationZ)
                Z = new DataRange(function);

            // are other values needed?
            // X
            if (FunctionRelationX.FromY == relationX)
            {
                // maybe Y-values are not given
                if (Y == null && FunctionRelationY.FromZ == relationY && Z != null)
                    Y = new DataFunction(function, (DataArray)Z);

                if (Y != null)
                    X = new DataFunction(function, (DataArray)Y);
            }
            else if (FunctionRelationX.FromZ == relationX)
            {
                if (Z == null && FunctionRelationZ.FromY == relationZ && Y != null)
                    Z = new DataFunction(function, (DataArray)Y);

                if (Z != null)
                    X = new DataFunction(function, (DataArray)Z);
            }

            // Y
            if (FunctionRelationY.FromX == relationY)
            {
                // X is already final here, so Y taken from X can be built directly.
                if (X != null)
                    Y = new DataFunction(function, (DataArray)X);
            }
            else if (FunctionRelationY.FromZ == relationY)
            {
                // maybe Z-values are not given
                if (Z == null && FunctionRelationZ.FromX == relationZ && X != null)
                    Z = new DataFunction(function, (DataArray)X);

                // The Y == null check keeps a Y that was already filled while X was being
                // resolved.
                if (Z != null && Y == null)
                    Y = new DataFunction(function, (DataArray)Z);
            }

            // Z
            if (FunctionRelationZ.FromX == relationZ)
            {
                // Z is built only if no earlier step filled it.
                if (X != null && Z == null)
                    Z = new DataFunction(function, (DataArray)X);
            }
            else if (FunctionRelationZ.FromY == relationZ)
            {
                if (Y != null && Z == null)
                    Z = new DataFunction(function, (DataArray)Y);
            }

            // from two values a third can be calculated
            if (FunctionRelationX.FromYandZ == relationX && Y != null && Z != null)
                X = new DataFunction(function, (DataArray)Y, (DataArray)Z, Y.Values.Count);
            if (FunctionRelationY.FromXandZ == relationY && X != null && Z != null)
                Y = new DataFunction(function, (DataArray)X, (DataArray)Z, X.Values.Count);
            if (FunctionRelationZ.FromXandY == relationZ && X != null && Y != null)
                Z = new DataFunction(function, (DataArray)X, (DataArray)Y, X.Values.Count);
        }


    }
}
