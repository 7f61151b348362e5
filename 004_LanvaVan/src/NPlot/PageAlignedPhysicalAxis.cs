/*
 * Precomputes a straight-line world-to-pixel mapping for a PhysicalAxis that runs along one page
 * direction, so WorldToPhysical needs only one subtraction, division, multiplication and addition.
 * The constructor picks the pixel coordinate that varies along the axis and swaps its ends when
 * the axis is reversed.
 */
namespace LanvaVan.NPlot
{
    public class PageAlignedPhysicalAxis
    {
        private readonly int _pMin;
        private readonly int _pMax;
        private readonly int _pLength;
        private readonly double _worldMin;
        private readonly double _worldMax;
        private readonly double _worldLength;

        public PageAlignedPhysicalAxis(PhysicalAxis physicalAxis)
        {
            _worldMin = physicalAxis.Axis.WorldMin;
            _worldMax = physicalAxis.Axis.WorldMax;
            _worldLength = _worldMax - _worldMin;

            // Equal X ends mean a vertical axis, so Y carries the position; an axis that is
            // neither vertical nor horizontal throws.
            if (physicalAxis.PhysicalMin.X == physicalAxis.PhysicalMax.X)
            {
                if (physicalAxis.Axis.Reversed)
                {
                    _pMin = physicalAxis.PhysicalMax.Y;
                    _pMax = physicalAxis.PhysicalMin.Y;
                }
                else
                {
                    _pMin = physicalAxis.PhysicalMin.Y;
                    _pMax = physicalAxis.PhysicalMax.Y;
                }
            }
            else if (physicalAxis.PhysicalMin.Y == physicalAxis.PhysicalMax.Y)
            {
                if (physicalAxis.Axis.Reversed)
                {
                    _pMin = physicalAxis.PhysicalMax.X;
                    _pMax = physicalAxis.PhysicalMin.X;
                }
                else
                {
                    _pMin = physicalAxis.PhysicalMin.X;
                    _pMax = physicalAxis.PhysicalMax.X;
                }
            }
            else
            {
                throw new NPlotException("Physical axis is not page aligned");
            }

            _pLength = _pMax - _pMin;
        }

        public float WorldToPhysical(double world)
        {
            // No clipping: with world 0..10 and pixels 100..400, world 5 gives 5/10*300+100 = 250,
            // and world 20 extrapolates to 700.
            return (float)((world - _worldMin) / _worldLength * _pLength + _pMin);
        }
    }
}
