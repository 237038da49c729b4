// Stand-in for the ALGLIB library's bilinear 2-D spline (no registry here serves ALGLIB).
// Only what Grids calls: spline2dbuildbilinearv and spline2dcalc, written from those callers.
using System;

public class alglib
{
    public class spline2dinterpolant
    {
        public double[] x;
        public double[] y;
        public double[,] f;
    }

    // f[d*(n*j+i)+k] is the value at (x[i], y[j]); the axes may come in any order and are sorted ascending here, d = 1
    public static void spline2dbuildbilinearv(double[] x, int n, double[] y, int m, double[] f, int d, out spline2dinterpolant c)
    {
        int[] xi = new int[n];
        int[] yi = new int[m];
        for (int i = 0; i < n; i++) xi[i] = i;
        for (int j = 0; j < m; j++) yi[j] = j;
        c = new spline2dinterpolant { x = new double[n], y = new double[m], f = new double[n, m] };
        Array.Copy(x, c.x, n);
        Array.Copy(y, c.y, m);
        Array.Sort(c.x, xi);
        Array.Sort(c.y, yi);
        for (int i = 0; i < n; i++)
            for (int j = 0; j < m; j++)
                c.f[i, j] = f[d * (n * yi[j] + xi[i])];
    }

    // Bilinear in the cell that holds (x, y); outside the grid, linear extrapolation from the border cell
    public static double spline2dcalc(spline2dinterpolant c, double x, double y)
    {
        int i = Cell(c.x, x);
        int j = Cell(c.y, y);
        double t = (x - c.x[i]) / (c.x[i + 1] - c.x[i]);
        double u = (y - c.y[j]) / (c.y[j + 1] - c.y[j]);
        return (1 - t) * (1 - u) * c.f[i, j] + t * (1 - u) * c.f[i + 1, j] + t * u * c.f[i + 1, j + 1] + (1 - t) * u * c.f[i, j + 1];
    }

    private static int Cell(double[] axis, double v)
    {
        int i = Array.BinarySearch(axis, v);
        if (i < 0) i = ~i - 1;
        return Math.Max(0, Math.Min(i, axis.Length - 2));
    }
}
