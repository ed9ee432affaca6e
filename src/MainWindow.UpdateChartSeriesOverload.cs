/*
 * Adds a four-argument updateChartSeries overload that logs the chart name, clear flag and x
 * range, then forwards to the six-argument overload with NaN as its last two arguments.
 */
#pragma warning disable 1591

namespace galmeTec {
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using System.Drawing.Imaging;
    using System.Windows.Interop;

    public partial class MainWindow : Window {

        /// <summary>
        /// chartTemp must not be null, because its Name is read for the log message before the call
        /// is forwarded.
        /// </summary>
        private void updateChartSeries(Chart chartTemp, Boolean clear, double xmin, double xmax) {
            dlog("updateCharSel called, chart = " + chartTemp.Name +
                "clear = " + clear.ToString() + " Xmin=" + xmin + " xmax=" + xmax);
            updateChartSeries(chartTemp, clear, xmin, xmax, double.NaN, double.NaN);
        }
    }
}
