// Stand-in for the WPF Toolkit DataVisualization charting library, not the real one: it draws nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    // Chart: holds the series; its template may be replaced (parts ChartArea or PlotArea host the series).
    [ContentProperty("Series")]
    public class Chart : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Chart));

        private Panel host;

        static Chart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(typeof(Chart)));
        }

        public Chart()
        {
            Series = new seriesCollection(this);
        }

        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        public Collection<ISeries> Series { get; private set; }

        /// <summary>
        /// Unlike the toolkit's Chart, which lays out its own axes, legend and plot area, this stub
        /// only moves series that are UIElements into the template part named ChartArea, or else
        /// PlotArea. With neither part in the template, no series is ever shown.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (ISeries s in Series)
            {
                show(s, false);
            }
            host = (GetTemplateChild("ChartArea") ?? GetTemplateChild("PlotArea")) as Panel;
            foreach (ISeries s in Series)
            {
                show(s, true);
            }
        }

        // Puts a series into (or takes it out of) the panel that hosts the series.
        private void show(ISeries item, bool on)
        {
            UIElement e = item as UIElement;
            if (host == null || e == null)
            {
                return;
            }
            if (on)
            {
                host.Children.Add(e);
            }
            else
            {
                host.Children.Remove(e);
            }
        }

        private void attach(ISeries item, bool on)
        {
            Series s = item as Series;
            if (s != null)
            {
                s.SeriesHost = on ? this : null;
            }
            show(item, on);
        }

        private class seriesCollection : Collection<ISeries>
        {
            private Chart chart;

            public seriesCollection(Chart chart)
            {
                this.chart = chart;
            }

            protected override void InsertItem(int index, ISeries item)
            {
                base.InsertItem(index, item);
                chart.attach(item, true);
            }

            protected override void SetItem(int index, ISeries item)
            {
                chart.attach(this[index], false);
                base.SetItem(index, item);
                chart.attach(item, true);
            }

            protected override void RemoveItem(int index)
            {
                chart.attach(this[index], false);
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (ISeries s in this)
                {
                    chart.attach(s, false);
                }
                base.ClearItems();
            }
        }
    }

    // Legend of a chart (the real one lives in the DataVisualization namespace).
    public class Legend : HeaderedItemsControl
    {
    }
}
