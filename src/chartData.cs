/*
 * Plain data holders for chart points, histogram bins, x–y pairs, axis extremes, and wafer-map
 * dies and legend entries, with no logic of their own.
 */
namespace galmeTec
{
    // one chart point
    public class chartData
    {
        public double value { get; set; }
        public int deviceNum { get; set; }
        public int partIndex { get; set; }
        public int headerIndex { get; set; }
        public int lfIndex { get; set; }
        /// <summary>
        /// Nullable, so a point can carry no value here, while the other int fields default to 0.
        /// </summary>
        public int? dev { get; set; }
    }

    // histogram bin
    public class chartDataHisto
    {
        public double bin { get; set; }
        public int count { get; set; }
    }

    // x versus y point
    public class chartDataXY
    {
        public float xaxis { get; set; }
        public float yaxis { get; set; }
    }

    public class chartDataText
    {
    }

    public class chart_stats
    {
        public double xmax { get; set; }
        public double xmin { get; set; }
    }

    // one die of the wafer map
    public class waferData
    {
        public double value { get; set; }
        public long x_coord { get; set; }
        public long y_coord { get; set; }
        public int index { get; set; }
    }

    // legend entry of the wafer map
    public class waferLegend
    {
        public string value { get; set; }
        /// <summary>
        /// A System.Drawing (GDI+) colour, not the System.Windows.Media colour the WPF windows use,
        /// so it has to be converted before it can make a WPF brush.
        /// </summary>
        public System.Drawing.Color legendColor { get; set; }
    }
}
