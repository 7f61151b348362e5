/*
 * Chooses between the 2D and 3D plot surfaces, with numbering starting at 1.
 */
using LanvaVan.NPlot;
using System.Drawing;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Graphics
{
    public enum PlotLibrary { NPlot2D = 1, NPlot3D }
}
