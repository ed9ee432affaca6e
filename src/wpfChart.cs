using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using System.Windows.Controls.DataVisualization.Charting;

namespace galmeTec
{
    /// <summary>
    /// Works on the axes and reader handed to the constructor rather than its own controls, so any
    /// change it makes shows up directly in the caller's chart and stats display.
    /// </summary>
    class wpfChart
    {
        LinearAxis ly;
        LinearAxis lx;
        FlowDocumentReader flowDoc2;
        Boolean showData = false;

        /// <summary>
        /// this used to be on mainWindow.cs, this does calc of selection
        /// </summary>
        /// <param name="_lx"></param>
        /// <param name="_ly"></param>
        /// <param name="_fd"></param>
        public wpfChart(LinearAxis _lx, LinearAxis _ly, FlowDocumentReader _fd)
        {
            lx = _lx;
            ly = _ly;
            flowDoc2 = _fd;
        }

        /// <summary>
        /// use this one most of the time
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="clear"></param>
        private void updateChartSel(Chart chart, Boolean clear)
        {
            // NaN in all four bounds tells the six-argument overload that no x or y range was
            // given.
            updateChartSel(chart, clear, Double.NaN, Double.NaN, Double.NaN, Double.NaN);
        }

        /// <summary>
        /// use if you have specify xmin/max in cause its zoomed in, and you need the calc for the current zoom
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="clear"></param>
        /// <param name="xmin"></param>
        /// <param name="xmax"></param>
        private void updateChartSel(Chart chartTemp, Boolean clear, Double xmin, Double xmax)
        {
            // Only the x range is passed through; both y bounds go on as NaN.
            updateChartSel(chartTemp, clear, xmin, xmax, Double.NaN, Double.NaN);
        }

        /// <summary>
        /// updates the selected graph
        /// still don't know if this function is specified for mainwindow or singlewindow,
        /// in any case there should be a way to make this a global function where both can use it 
        /// </summary>
        /// <param name="chartTemp"></param>
        /// <param name="clear"></param>
        /// <param name="xmin"></param>
        /// <param name="xmax"></param>
        /// <param name="ymin"></param>
        /// <param name="ymax"></param>
        private void updateChartSel(Chart chartTemp, Boolean clear, Double xmin, Double xmax, Double ymin, Double ymax)
        {
            // All four stat sets start with max, min, mean, range and stdev at zero, so a set that
            // gets no values reads as zeros rather than leftovers from an earlier call.
            stats_struct info = new stats_struct();
            stats_struct statext = new stats_struct(); 
            stats_struct statint = new stats_struct();
            stats_struct statsel = new stats_struct();

            List<stats> statblock = new List<stats>();

            double amax = 0;
            double amin = 0;
            double atotal = 0;
            int acount = 0;
            int atempcounter = 0;
            double amean = 0;
            int visSel = 0;
            int p = 0;
            String maxText = "";
            String minText = "";
            String meanText = "";

            //reset the axis interval and the stats display
            ly.Interval = null;
            flowDoc2.Document = null;

            info.max = 0;
            info.min = 0;
            info.mean = 0;
            info.range = 0;
            info.stdev = 0;

            statext.max = 0;
            statext.min = 0;
            statext.mean = 0;
            statext.range = 0;
            statext.stdev = 0;

            statint.max = 0;
            statint.min = 0;
            statint.mean = 0;
            statint.range = 0;
            statint.stdev = 0;

            statsel.max = 0;
            statsel.min = 0;
            statsel.mean = 0;
            statsel.range = 0;
            statsel.stdev = 0;

            List<float> prv = new List<float>();
        }
    }
}
