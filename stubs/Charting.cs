// Stand-in for System.Windows.Forms.DataVisualization.Charting, whose Mono build throws NotImplementedException.
// Only what Outputs.PrintCharts uses; a plain renderer, not a Windows Forms control: SaveImage draws each series
// as a line scaled into Width x Height with System.Drawing and saves the image. It needs no display.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// SaveImage ignores its format argument and always writes PNG, and draws no axes or labels, so
    /// ChartAreas and LabelStyle.Format have no effect, unlike the real Chart.
    /// </summary>
    public enum SeriesChartType { Line }

    public enum ChartImageFormat { Png }

    public class LabelStyle
    {
        public string Format;
    }

    public class Axis
    {
        public LabelStyle LabelStyle = new LabelStyle();
    }

    public class ChartArea
    {
        public Axis AxisX = new Axis();
    }

    public class DataPointCollection : List<PointF>
    {
        public void AddXY(double x, double y)
        {
            Add(new PointF((float)x, (float)y));
        }
    }

    public class Series
    {
        public DataPointCollection Points = new DataPointCollection();
        public SeriesChartType ChartType;
    }

    public class Chart : IDisposable
    {
        public List<ChartArea> ChartAreas = new List<ChartArea>();
        public List<Series> Series = new List<Series>();
        public int Width = 300;
        public int Height = 300;

        public void SaveImage(string imageFileName, ChartImageFormat format)
        {
            List<PointF> all = Series.SelectMany(s => s.Points).ToList();
            float xMin = all.Min(p => p.X), xMax = all.Max(p => p.X), yMin = all.Min(p => p.Y), yMax = all.Max(p => p.Y);
            float scaleX = (Width - 1) / Math.Max(xMax - xMin, float.Epsilon), scaleY = (Height - 1) / Math.Max(yMax - yMin, float.Epsilon);
            using (Bitmap image = new Bitmap(Width, Height))
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                foreach (Series s in Series.Where(s => s.Points.Count > 1))
                {
                    PointF[] line = s.Points.Select(p => new PointF((p.X - xMin) * scaleX, (yMax - p.Y) * scaleY)).ToArray();
                    g.DrawLines(Pens.Blue, line);
                }
                image.Save(imageFileName, ImageFormat.Png);
            }
        }

        /// <summary>
        /// This does nothing here, unlike the real Chart, which releases its control's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
