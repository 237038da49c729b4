using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace RANGG_V10
{
    public interface IConvexHullAlgorithm
    {
        List<DoublePoint> FindHull(List<DoublePoint> points);
    }
}
