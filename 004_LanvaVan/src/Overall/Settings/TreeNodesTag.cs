/*
 * Tags identifying settings tree nodes, grouped under Graphics, Analysis and Advanced, plus
 * JustAContainerNode.
 */
namespace LanvaVan.Overall.Settings
{
    public enum TreeNodesTag
    {
        Graphics_Overall,
        Graphics_Measurement,
        Graphics_Plot2D,
        Graphics_Plot3D,
        Graphics_CyclicVoltammetry,
        Analysis_PeakSearch,
        Analysis_Regression,
        Advanced,
        JustAContainerNode
    }
}
