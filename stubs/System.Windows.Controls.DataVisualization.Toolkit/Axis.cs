// Stand-in for the WPF Toolkit DataVisualization charting library, not the real one: it draws nothing.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Axes here only store their settings and map numbers linearly onto the pixel size of the
    /// first series registered with them, and nothing is drawn. Interval, ShowGridLines, the title
    /// and label styles and AxisLabel.StringFormat are stored but never read, unlike the toolkit,
    /// which lays out and draws ticks, labels and grid lines from them.
    /// </summary>
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    public interface IAxis
    {
        UnitValue GetPlotAreaCoordinate(object value);
    }

    public interface IRangeAxis : IAxis
    {
        IComparable GetValueAtPosition(UnitValue value);
    }

    // Label of an axis (target of label styles).
    public class AxisLabel : Control
    {
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(AxisLabel));

        public string StringFormat { get { return (string)GetValue(StringFormatProperty); } set { SetValue(StringFormatProperty, value); } }
    }

    public abstract class Axis : Control, IAxis
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Axis));
        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register("TitleStyle", typeof(Style), typeof(Axis));
        public static readonly DependencyProperty AxisLabelStyleProperty = DependencyProperty.Register("AxisLabelStyle", typeof(Style), typeof(Axis));
        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(Axis));

        // Series in a chart that use this axis.
        internal List<Series> series = new List<Series>();

        public AxisOrientation Orientation { get { return (AxisOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Style TitleStyle { get { return (Style)GetValue(TitleStyleProperty); } set { SetValue(TitleStyleProperty, value); } }
        public Style AxisLabelStyle { get { return (Style)GetValue(AxisLabelStyleProperty); } set { SetValue(AxisLabelStyleProperty, value); } }
        public bool ShowGridLines { get { return (bool)GetValue(ShowGridLinesProperty); } set { SetValue(ShowGridLinesProperty, value); } }

        public abstract UnitValue GetPlotAreaCoordinate(object value);

        // Length of the plot area along this axis: the size of the series, which fill the plot area.
        protected double length()
        {
            Series s = series.FirstOrDefault();
            if (s == null)
            {
                return 0;
            }
            return Orientation == AxisOrientation.Y ? s.ActualHeight : s.ActualWidth;
        }
    }

    // Numeric axis: maps values linearly over ActualMinimum..ActualMaximum.
    public abstract class NumericAxis : Axis, IRangeAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double?), typeof(NumericAxis));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double?), typeof(NumericAxis));

        public double? Minimum { get { return (double?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double? Maximum { get { return (double?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double? ActualMinimum { get { return range()[0]; } }
        public double? ActualMaximum { get { return range()[1]; } }

        // Minimum/Maximum when set, else the range of the data of the series, else 0..1.
        private double[] range()
        {
            List<double> v = new List<double>();
            foreach (Series s in series)
            {
                v.AddRange(s.values(s.IndependentAxis == this ? s.IndependentValuePath : s.DependentValuePath));
            }
            // With no data and no Minimum or Maximum the range is 0..1; equal ends are widened by
            // 1 each way, so data all equal to 5 gives 4..6.
            double min = Minimum ?? (v.Count > 0 ? v.Min() : 0);
            double max = Maximum ?? (v.Count > 0 ? v.Max() : 1);
            if (min == max)
            {
                min -= 1;
                max += 1;
            }
            return new double[] { min, max };
        }

        public override UnitValue GetPlotAreaCoordinate(object value)
        {
            double[] r = range();
            double v = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return new UnitValue((v - r[0]) / (r[1] - r[0]) * length(), Unit.Pixels);
        }

        public IComparable GetValueAtPosition(UnitValue value)
        {
            double[] r = range();
            return r[0] + value.Value / length() * (r[1] - r[0]);
        }
    }

    public class LinearAxis : NumericAxis
    {
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(double?), typeof(LinearAxis));

        public double? Interval { get { return (double?)GetValue(IntervalProperty); } set { SetValue(IntervalProperty, value); } }
    }
}
