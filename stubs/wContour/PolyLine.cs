// Stand-in for the wContour library's PolyLine (no registry here serves wContour): a contour line and its level.
using System.Collections.Generic;

namespace wContour
{
    public class PolyLine
    {
        public double Value;
        public List<PointD> PointList = new List<PointD>();
    }
}
