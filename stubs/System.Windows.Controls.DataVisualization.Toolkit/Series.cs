// Stand-in for the WPF Toolkit DataVisualization charting library, not the real one: it draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Series here hold their data and axes but draw nothing: a series joins its axes' lists only
    /// while it has a SeriesHost, and the axes read its ItemsSource by reflection to find their
    /// range. SelectionChanged fires only when code changes SelectedItem, unlike the toolkit, which
    /// renders data points and can select them on a click.
    /// </summary>
    public interface ISeries
    {
    }

    // A series: an element covering the plot area, holding its data and axes (draws nothing).
    public abstract class Series : Control, ISeries
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Series));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(Series));
        public static readonly DependencyProperty DependentValuePathProperty = DependencyProperty.Register("DependentValuePath", typeof(string), typeof(Series));
        public static readonly DependencyProperty IndependentValuePathProperty = DependencyProperty.Register("IndependentValuePath", typeof(string), typeof(Series));
        public static readonly DependencyProperty DataPointStyleProperty = DependencyProperty.Register("DataPointStyle", typeof(Style), typeof(Series));
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register("TransitionDuration", typeof(TimeSpan), typeof(Series), new PropertyMetadata(TimeSpan.FromSeconds(0.5)));
        public static readonly DependencyProperty IsSelectionEnabledProperty = DependencyProperty.Register("IsSelectionEnabled", typeof(bool), typeof(Series));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Series), new PropertyMetadata(selectedItemChanged));
        public static readonly DependencyProperty DependentRangeAxisProperty = DependencyProperty.Register("DependentRangeAxis", typeof(IRangeAxis), typeof(Series), new PropertyMetadata(axisChanged));
        public static readonly DependencyProperty IndependentAxisProperty = DependencyProperty.Register("IndependentAxis", typeof(IRangeAxis), typeof(Series), new PropertyMetadata(axisChanged));

        private Chart host;

        public event SelectionChangedEventHandler SelectionChanged;

        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DependentValuePath { get { return (string)GetValue(DependentValuePathProperty); } set { SetValue(DependentValuePathProperty, value); } }
        public string IndependentValuePath { get { return (string)GetValue(IndependentValuePathProperty); } set { SetValue(IndependentValuePathProperty, value); } }
        public Style DataPointStyle { get { return (Style)GetValue(DataPointStyleProperty); } set { SetValue(DataPointStyleProperty, value); } }
        public TimeSpan TransitionDuration { get { return (TimeSpan)GetValue(TransitionDurationProperty); } set { SetValue(TransitionDurationProperty, value); } }
        public bool IsSelectionEnabled { get { return (bool)GetValue(IsSelectionEnabledProperty); } set { SetValue(IsSelectionEnabledProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public IRangeAxis DependentRangeAxis { get { return (IRangeAxis)GetValue(DependentRangeAxisProperty); } set { SetValue(DependentRangeAxisProperty, value); } }
        public IRangeAxis IndependentAxis { get { return (IRangeAxis)GetValue(IndependentAxisProperty); } set { SetValue(IndependentAxisProperty, value); } }

        // The chart that holds the series; while it is set, the axes know the series.
        internal Chart SeriesHost
        {
            get
            {
                return host;
            }
            set
            {
                register(DependentRangeAxis, false);
                register(IndependentAxis, false);
                host = value;
                register(DependentRangeAxis, true);
                register(IndependentAxis, true);
            }
        }

        private void register(object axis, bool on)
        {
            Axis a = axis as Axis;
            if (host == null || a == null)
            {
                return;
            }
            if (on)
            {
                a.series.Add(this);
            }
            else
            {
                a.series.Remove(this);
            }
        }

        private static void axisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Series s = (Series)d;
            Axis a = e.NewValue as Axis;
            if (a != null && a.Orientation == AxisOrientation.None)
            {
                a.Orientation = e.Property == IndependentAxisProperty ? AxisOrientation.X : AxisOrientation.Y;
            }
            s.register(e.OldValue, false);
            s.register(e.NewValue, true);
        }

        private static void selectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Series s = (Series)d;
            if (s.SelectionChanged != null)
            {
                s.SelectionChanged(s, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, items(e.OldValue), items(e.NewValue)));
            }
        }

        private static object[] items(object item)
        {
            return item == null ? new object[0] : new object[] { item };
        }

        // The finite values of the items at the given property path.
        internal List<double> values(string path)
        {
            List<double> v = new List<double>();
            if (ItemsSource == null || string.IsNullOrEmpty(path))
            {
                return v;
            }
            foreach (object item in ItemsSource)
            {
                // Only a plain property name is looked up, not a binding path as in the toolkit,
                // so a dotted path or a missing property gives no value; a value that cannot be
                // converted to double throws.
                PropertyInfo p = item == null ? null : item.GetType().GetProperty(path);
                double d = p == null ? double.NaN : Convert.ToDouble(p.GetValue(item), CultureInfo.InvariantCulture);
                if (double.IsFinite(d))
                {
                    v.Add(d);
                }
            }
            return v;
        }
    }

    public abstract class LineAreaBaseSeries<T> : Series where T : DataPoint, new()
    {
    }

    public abstract class ColumnBarBaseSeries<T> : Series where T : DataPoint, new()
    {
    }

    public class LineSeries : LineAreaBaseSeries<LineDataPoint>
    {
    }

    public class ScatterSeries : Series
    {
    }

    public class ColumnSeries : ColumnBarBaseSeries<ColumnDataPoint>
    {
    }

    // Data points: only targets of the data point styles here.
    public abstract class DataPoint : Control
    {
    }

    public class LineDataPoint : DataPoint
    {
    }

    public class ScatterDataPoint : DataPoint
    {
    }

    public class ColumnDataPoint : DataPoint
    {
    }
}
