using System;
using System.Collections.Generic;
using wContour;
using Xunit;

namespace RANGG_V10.Tests
{
    // ShapeMetrics on contour lines made by hand, of shapes that the example's contours do not have
    public class ShapeMetricsTests
    {
        static List<PolyLine> Line(params double[] xy)
        {
            PolyLine line = new PolyLine { Value = 60 };
            // Arguments are x, y pairs; an odd count throws when reading the last y.
            for (int i = 0; i < xy.Length; i += 2)
                line.PointList.Add(new PointD { X = xy[i], Y = xy[i + 1] });
            return new List<PolyLine> { line };
        }

        [Fact]
        public void LengthAndWidthAreTheExtentsOfALineOffTheAxes()
        {
            // A closed 3 by 1 rectangle with corners at (1, 2) and (4, 3), so its extents differ
            // from its largest coordinates.
            List<PolyLine> line = Line(1, 2, 4, 2, 4, 3, 1, 3, 1, 2);
            ShapeMetrics sm = new ShapeMetrics(new double[1, 4]);
            Assert.Equal(3, sm.ComputeLength(line, 1, new int[,] { { 1, 0, 5 } }));
            Assert.Equal(1, sm.ComputeWidth(line, 1, new int[,] { { 1, 0, 5 } }));
        }

        [Fact]
        public void DetourOfALineAlongOneRayUsesTheHullOfItsEnds()
        {
            // Out and back along the diagonal: the hull is the segment from (0, 0) to (2, 2), walked both ways
            List<PolyLine> line = Line(0, 0, 1, 1, 2, 2, 1, 1, 0, 0);
            ShapeMetrics sm = new ShapeMetrics(new double[1, 4]) { area = new[] { Math.PI } };
            // The expected value is 2π, the perimeter of a circle of area π, over 4√2, the
            // perimeter of that hull walked both ways.
            Assert.Equal(2 * Math.PI / (4 * Math.Sqrt(2)), sm.CalcDetour(line, 1, new int[,] { { 1, 0, 5 } }, 0), 12);
        }
    }
}
