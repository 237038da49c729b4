// Stand-in for the wContour library's PointD (no registry here serves wContour): a point of a contour line.
namespace wContour
{
    public class PointD
    {
        public double X;
        public double Y;
    }
}
