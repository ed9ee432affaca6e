/*
 * Two shortcut overloads of updateChartSel log their arguments through dlog, then call the
 * six-argument overload and pass Double.NaN for each bound the caller did not give.
 */
using System;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace galmeTec {

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 根据选择刷新某个窗口的可见部分
        /// </summary>
        private void updateChartSel(Chart chart, bool clear)
        {
            dlog("updateCharSel called, chart = " + chart.Name + "clear = " + clear);
            // This overload supplies no range, so all four bounds go on as NaN.
            updateChartSel(chart, clear, Double.NaN, Double.NaN, Double.NaN, Double.NaN);
        }

        private void updateChartSel(Chart chartTemp, bool clear, double xmin, double xmax)
        {
            dlog("updateCharSel called, chart = " + chartTemp.Name + "clear = " + clear + " Xmin=" + xmin + " xmax=" + xmax);
            // The caller's xmin and xmax pass through unchanged, and the last two bounds are NaN.
            updateChartSel(chartTemp, clear, xmin, xmax, Double.NaN, Double.NaN);
        }
    }
}
