/*
 * Rebuilds the statistics chart, its caption and its side panel from the logs selected in listBox1
 * and the tests listed in testSelDataGrid. The method first copies the option controls into window
 * fields and checks the selection. It then branches on chartType. Line, scatter and histogram
 * charts loop over every log-test pair; the X-vs-Y and delta charts match exactly two series by
 * part index or by device number. Each drawn series goes into the chart, a stats paragraph goes
 * into a shared FlowDocument shown in flowDoc2, and a caption goes into textBlock1. It shares
 * window fields such as the lx/ly axes, chData, chDataXY, tdatChart and the sBrush palette.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls.DataVisualization.Charting;
using System.Drawing;
using System.Windows.Controls.DataVisualization;
using System.Windows.Markup;
using System.Drawing.Printing;
using System.Windows.Controls.DataVisualization.Charting.Primitives;
using System.Windows.Xps.Packaging;
using System.Windows.Controls.Primitives;
namespace galmeTec
{
    /// <summary>
    /// Interaction logic for statWindow.xaml
    /// </summary>
    public partial class statWindow : Window
    {
        /// <summary>
        /// Series are added to chartTemp, while titles, the series clear at the start and axis
        /// setup go through chart1 and the lx/ly fields. clear decides whether chartTemp's existing
        /// series are removed first. xmin/xmax bound device numbers for line and scatter charts and
        /// measured values for histograms; ymin/ymax bound the value axis of the non-histogram
        /// charts. NaN in a bound means no limit, and infinities are narrowed right below.
        /// Exceptions thrown inside the try block end in one of the two catch handlers at the
        /// bottom.
        /// </summary>
        private void updateChartSel(System.Windows.Controls.DataVisualization.Charting.Chart chartTemp, bool clear, double xmin, double xmax, double ymin, double ymax)
        {
            
            stats_struct tempStats1 = new stats_struct();
            stats_struct tempStatsB = new stats_struct();
            stats_struct tempStatsSum = new stats_struct();
            stats_struct tstats2 = new stats_struct();
            // Per-pair statistics, appended in step with the cw counter: one stats object for each
            // log-test pair that has values and a null for a pair with none, so temps[cw] belongs
            // to the pair being drawn. Pairs skipped by continue add neither an entry nor a cw
            // step.
            List<stats> temps = new List<stats>();
            double sum = 0, tempy = 0, size = 0;
            int maxDevNum = 0;
            string tempTitle = "", chartTitle = "", tempTitle2 = "";
            // Counts the pairs drawn so far and picks the palette brush sBrush[drawings] for each
            // new series and its side-panel text; only the per-pair loop advances it, so the
            // X-vs-Y and delta charts draw with sBrush[0].
            int drawings = 0;
            // Cleared before any validation so an early return leaves the side panel empty and the
            // value axis on automatic tick spacing.
            ly.Interval = null;
            flowDoc2.Document = null;
            // Infinite window bounds are narrowed to the finite double range, so a caller passing
            // -∞..+∞ gets double.MinValue..double.MaxValue and the filters below accept every
            // device number. NaN passes through unchanged and is treated at each use as no bound.
            if (double.IsInfinity(xmin)) { xmin = double.MinValue; }
            if (double.IsInfinity(xmax)) { xmax = double.MaxValue; }
            tempStats1.max = tempStats1.min = tempStats1.mean = tempStats1.range = tempStats1.stdev = 0;
            tempStatsB.max = tempStatsB.min = tempStatsB.mean = tempStatsB.range = tempStatsB.stdev = 0;
            tempStatsSum.max = tempStatsSum.min = tempStatsSum.mean = tempStatsSum.range = tempStatsSum.stdev = 0;
            tstats2.max = tstats2.min = tstats2.mean = tstats2.range = tstats2.stdev = 0;
            // Status messages from the previous call are removed, and chart1 is cleared
            // unconditionally; chartTemp is cleared further down only when clear is true.
            statusBar1.Items.Clear();
            chart1.Series.Clear();

            // Option controls are copied into window fields on every redraw, and the rest of the
            // method reads these fields, not the controls. The (bool) casts unwrap the nullable
            // IsChecked values.
            showXAxisGridlines = (bool)CB_showXAxisGridlines.IsChecked;
            showYAxisGridlines = (bool)CB_showYAxisGridLines.IsChecked;
            showLimitsMarkers = (bool)CB_showLimitsMarkers.IsChecked;
            numBins = Convert.ToInt32(UD_numBins.Value);
            dpDynamic = (bool)RB_dynamicDataPoints.IsChecked;
            dpNever = (bool)RB_noDataPoints.IsChecked;
            maxDataPoints = Convert.ToInt32(UD_maxDataPoints.Value);
            // Both a test and a log must be selected; otherwise the method returns with chart1
            // already emptied by the clear above.
            if (testSelDataGrid.Items.Count > 0 && listBox1.SelectedItems.Count > 0)
            {
                // The bin count from the up-down control is shared out across the log-test pairs
                // with integer division: 60 bins, 2 tests and 3 logs give 60 / 2 = 30, then 30 / 3
                // = 10 bins per histogram.
                if (zoomToLimits) { numBins /= (testSelDataGrid.Items.Count); numBins /= (listBox1.SelectedItems.Count); }
                else { numBins /= (testSelDataGrid.Items.Count); numBins /= listBox1.SelectedItems.Count; }
                // Integer division can reach zero, e.g. 5 bins over 2 tests and 3 logs gives 5 / 2
                // = 2, then 2 / 3 = 0; at least one bin is kept so the bin width computed later is
                // never a division by zero.
                if (numBins < 1)
                    numBins = 1;
            }
            else
            {
                return;
            }
            // Sum of selected logs and tests. Both are at least one at this point, so a total of 3
            // means one side holds exactly one item and the other exactly two.
            int testSelCount = listBox1.SelectedItems.Count + testSelDataGrid.Items.Count;
            //If selected chart type is X vs. Y or Delta, verify only 2 tests or 2 parts are selected
            if (chartType == 4 || chartType == 5)
            {
                // The two-series charts need exactly two things to compare: one log with two
                // tests, or two logs with one test. Any other mix stops here with a status
                // message.
                if (testSelCount != 3)
                {
                    statusBar1.Items.Clear();
                    // The count shown subtracts one for the side that holds the single item, e.g.
                    // one log with four tests gives 1 + 4 - 1 and reports 4 item(s).
                    if (chartType == 4) statusBar1.Items.Add("XvY Chart selected.  Please select two items.  You currently have " + (testSelCount - 1).ToString() + " item(s) selected.");
                    else statusBar1.Items.Add("Delta Chart selected.  Please select two data series.  You currently have " + (testSelCount - 1).ToString() + " item(s) selected.");
                    statusBar1.FontSize = 12;
                    statusBar1.FontWeight = FontWeights.Normal;
                    // Red foreground marks the status text as a selection error.
                    statusBar1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    return;
                }
            }
            // Filled only by the histogram pre-pass below. When it holds values, every histogram
            // takes its bin range from the min and max of all selected pairs instead of its own
            // data, so bars from different logs and tests line up on common bins.
            List<float> allValues=new List<float>();
            try
            {
                
                // The product is the number of log-test pairs. At 40 or more the code falls
                // through to the Too many plots message: 5 logs with 8 tests gives 40 and is
                // refused, while 4 logs with 9 tests gives 36 and is drawn.
                if (listBox1.SelectedItems.Count * testSelDataGrid.Items.Count < 40)     //Don't draw 40 or more combinations
                {
                    // While openDlg is set, the whole drawing body is skipped and nothing is added
                    // to the chart.
                    if (!openDlg)
                    {
                        //Clear out charting window for update
                        if (clear) chartTemp.Series.Clear();
                        // One FlowDocument collects a paragraph per drawn series and is reassigned
                        // to flowDoc2 after each addition, so the panel ends up showing every
                        // paragraph of this redraw.
                        FlowDocument FD = new FlowDocument();
                        FD.FontFamily = new System.Windows.Media.FontFamily("Garamond");
                        FD.FontSize = 10;
                        if (chartType < 4)
                        {
                            // A selected DataGrid new-row placeholder converts to the string
                            // {NewItemPlaceholder}; when that row is the selected item, the redraw
                            // is abandoned before any series is built.
                            if (testSelDataGrid.SelectedItems.Count > 0)
                            {
                                string temp = testSelDataGrid.SelectedItem.ToString();
                                if (temp == "{NewItemPlaceholder}") return;
                            }
                            // Histogram pre-pass, run only when not zoomed to limits. It walks
                            // every log-test pair with the same header lookup and value filter as
                            // the main loop and pools the surviving values in allValues. That way
                            // the common bin range is known before the first histogram is drawn.
                            if (chartType == 2 && !zoomToLimits)
                            {
                                foreach (logData ld in listBox1.SelectedItems)
                                {
                                    foreach (headerData hd in testSelDataGrid.Items)
                                    {
                                        headerData head = new headerData();
                                        // The header is first taken by the grid row's index in
                                        // this log's headers. If the index is past the end, the
                                        // first header with the same test number is used instead;
                                        // if none matches, head stays a fresh headerData.
                                        if (hd.index < ld.headers.Count()) 
                                            head = ld.headers[hd.index];
                                        else
                                        {
                                            List<headerData> tempHeaders = new List<headerData>();
                                            tempHeaders = ld.headers.Where(header => header.tnum == (hd.tnum)).ToList();
                                            if (tempHeaders.Count > 0)
                                                head = tempHeaders[0];
                                            
                                        }
                                        // A header found by position can carry a different test
                                        // number, so a tnum mismatch triggers the search by tnum;
                                        // without it a pair could show another test's data.
                                        if (head.tnum != hd.tnum)
                                        {
                                            List<headerData> tempHeaders = new List<headerData>();
                                            tempHeaders = ld.headers.Where(header => header.tnum == (hd.tnum)).ToList();
                                            if (tempHeaders.Count > 0)
                                                head = tempHeaders[0];
                                        }

                                        List<float> newValues = new List<float>();
                                        List<testData3> newValue = new List<testData3>();

                                        double xmin_temp = 0;
                                        double xmax_temp = 0;

                                        // NaN in either bound disables the value window by
                                        // widening it to the full double range.
                                        if(!double.IsNaN(xmin) && !double.IsNaN(xmax))
                                        {
                                            xmin_temp = xmin;
                                            xmax_temp = xmax;
                                        }
                                        else
                                        {
                                            xmin_temp = double.MinValue;
                                            xmax_temp = double.MaxValue;
                                        }
                                        // A zero-width window such as xmin = xmax = 5 is replaced
                                        // by -1..1, so in that example results equal to 5 are not
                                        // kept.
                                        if(xmax_temp - xmin_temp == 0.0)
                                        {
                                            xmin_temp = -1;
                                            xmax_temp = 1;
                                        }

                                        try
                                        {
                                            // Keeps results of parts not filtered in pdata and not
                                            // test-filtered whose value lies in the closed window.
                                            // Any exception while filtering, for instance from
                                            // indexing pdata, leaves this pair with no values
                                            // instead of aborting the pre-pass.
                                            newValue = head.testdata.Where(part => !ld.pdata[(int)part.index].filtered && part.testFiltered == false && part.value >= xmin_temp && part.value <= xmax_temp).ToList();
                                        }
                                        catch
                                        {
                                            newValue.Clear();
                                        }

                                        if (newValue.Count > 0)
                                        {
                                            foreach (testData3 value in newValue)
                                            {
                                                float newValue1 = value.value;
                                                allValues.Add(newValue1);
                                            }
                                        }
                                        
                                    }
                                }
                            }
                            // Index into temps for the current pair; it is advanced together with
                            // drawings at the end of each pair that was not skipped.
                            int cw = 0;
                            foreach (logData ld in listBox1.SelectedItems)
                            {
                                foreach (headerData hd in testSelDataGrid.Items)
                                {
                                    headerData head = new headerData();
                                    // Same position-then-tnum header lookup as the pre-pass,
                                    // except that a log without the test is skipped with continue.
                                    // That happens before temps, cw and drawings change, so their
                                    // alignment holds.
                                    if (hd.index < ld.headers.Count()) 
                                        head = ld.headers[hd.index];
                                    else
                                    {
                                        List<headerData> tempHeaders = new List<headerData>();
                                        tempHeaders = ld.headers.Where(header => header.tnum == (hd.tnum)).ToList();
                                        if (tempHeaders.Count > 0)
                                            head = tempHeaders[0];
                                        else
                                            continue;
                                    }
                                    if (head.tnum != hd.tnum)
                                    {
                                        List<headerData> tempHeaders = new List<headerData>();
                                        tempHeaders = ld.headers.Where(header => header.tnum == (hd.tnum)).ToList();
                                        if (tempHeaders.Count > 0)
                                            head = tempHeaders[0];
                                        else
                                            continue;
                                    }
                                    
                                    
                                    List<float> newValues = new List<float>();
                                    List<testData3> newValue = new List<testData3>();
                                    // chData is a window field rebuilt for each pair. Clearing the
                                    // old list instead would empty the points of the series
                                    // already added for the previous pair, which still uses that
                                    // list as its ItemsSource.
                                    chData = new List<chartData>();
                                    double xmin_temp = 0;
                                    double xmax_temp = 0;
                                    //COMPUTE COMBINED STATS
                                    if (chartType == 1 || chartType == 3)
                                    {
                                        if (!double.IsNaN(xmin) && !double.IsNaN(xmax))
                                        {
                                            xmin_temp = xmin;
                                            xmax_temp = xmax;
                                        }
                                        else
                                        {
                                            xmin_temp = double.MinValue;
                                            xmax_temp = double.MaxValue;
                                        }

                                        newValue = head.testdata.Where(part => !ld.pdata[(int)part.index].filtered && part.testFiltered == false && ld.pdata[(int)part.index].deviceNum >= xmin_temp && ld.pdata[(int)part.index].deviceNum < xmax_temp && !float.IsNaN(part.value)).ToList();
                                    }
                                    else if (chartType == 2)
                                    {
                                        // For histograms, the window applies to the measured value
                                        // instead and is closed at both ends, with the same NaN
                                        // and zero-width handling as the pre-pass.
                                        if (!double.IsNaN(xmin) && !double.IsNaN(xmax))
                                        {
                                            xmin_temp = xmin;
                                            xmax_temp = xmax;
                                        }
                                        else
                                        {
                                            xmin_temp = double.MinValue;
                                            xmax_temp = double.MaxValue;
                                        }

                                        if(xmax_temp - xmin_temp == 0.0)
                                        {
                                            xmin_temp = -1;
                                            xmax_temp = 1;
                                        }

                                        // An exception here leaves newValue as the empty list
                                        // created above, so the pair is recorded as a null in
                                        // temps and draws nothing.
                                        try
                                        {
                                            newValue = head.testdata.Where(part => !ld.pdata[(int)part.index].filtered && part.testFiltered == false && part.value >= xmin_temp && part.value <= xmax_temp).ToList();
                                        }
                                        catch
                                        { }
                                    }
                                    // Statistics are computed only for pairs with data, because
                                    // Average, Min and Max throw on an empty sequence.
                                    if (newValue.Count > 0)
                                    {
                                        stats tempStats = new stats();
                                        // newValues holds the bare float results in the same order
                                        // as newValue; the histogram code later bins this list.
                                        newValues = newValue.Select(part => part.value).ToList();
                                        tempStats.mean = newValues.Average();
                                        tempStats.min = newValues.Min();
                                        tempStats.max = newValues.Max();
                                        tempStats.range = tempStats.max - tempStats.min;
                                        tempStats.count = newValues.Count();

                                        //Calculate stdDev
                                        List<double> statValues = new List<double>();
                                        // sum is reset per pair and accumulates squared deviations
                                        // from the mean, so it depends on the mean computed above.
                                        sum = 0;
                                        foreach (testData3 tp in newValue)
                                        {
                                            chartData tempData = new chartData();
                                            testData2 tempTDat = new testData2();
                                            // Each plotted point carries the device number from
                                            // the part's pdata entry plus the part, header and log
                                            // indices that identify where it came from.
                                            tempData.deviceNum = ld.pdata[(int)tp.index].deviceNum;
                                            // A float exceeds double.MaxValue only when it is
                                            // positive infinity, so this clamps +∞ to
                                            // double.MaxValue before plotting; other values,
                                            // including -∞ and NaN, are copied as they are.
                                            if (tp.value > double.MaxValue) tempData.value = double.MaxValue;
                                            else tempData.value = tp.value;
                                            tempData.partIndex = (int)tp.index;
                                            tempData.headerIndex = head.index;
                                            tempData.lfIndex = ld.id;
                                            chData.Add(tempData);

                                            // Squared deviation for the variance: with values 1, 2
                                            // and 3 the mean is 2, the entries are 1, 0 and 1, and
                                            // sum grows by 2.
                                            statValues.Add(Math.Pow(tp.value - tempStats.mean, 2.0));
                                            sum += statValues[statValues.Count - 1];

                                            //insert test data to testdat collectionl
                                            tempTDat.tname = head.tName;
                                            tempTDat.tnum = head.tnum;

                                            // The record takes its pass/fail result from the
                                            // part's own testResult and its limits from the
                                            // header's vrLo/vrHi range.
                                            tempTDat.result = tp.testResult;
                                            tempTDat.llim = head.vrLo;
                                            tempTDat.ulim = head.vrHi;
                                            tempTDat.units = head.units;
                                            tempTDat.value = tp.value;
                                            tempTDat.dnum = tp.deviceNumber;

                                            // dnum is first set from the result's own deviceNumber
                                            // and then replaced by the device number held in
                                            // pdata, so the pdata value is the one stored.
                                            tempTDat.dnum = ld.pdata[(int)tp.index].deviceNum;
                                            tempTDat.pindex = ld.pdata[(int)tp.index].index;
                                            tempTDat.lindex = (uint)ld.id;
                                            tempTDat.hindex = (uint)head.index;

                                            // The log is labelled by its user-given name when one
                                            // is set, otherwise by its file name.
                                            if (!string.IsNullOrEmpty(ld.userName)) tempTDat.lfile = ld.userName;
                                            else tempTDat.lfile = ld.logFileName;
                                            // Records are added only while showData is on; this
                                            // method does not clear tdatChart, so within one call
                                            // rows accumulate over all pairs.
                                            if (showData) tdatChart.Add(tempTDat);
                                        }
                                        // Sample standard deviation, dividing by n - 1: the values
                                        // 1, 2, 3 give sqrt(2 / 2) = 1. A pair with a single value
                                        // divides 0 by 0 in double arithmetic and stores NaN.
                                        tempStats.stdev = Math.Sqrt(sum / (statValues.Count() - 1));
                                        // sum here is the sum of squared deviations, not the sum
                                        // of the values.
                                        tempStats.sum = sum;
                                        // Stored at position cw so the histogram and the side
                                        // panel can read this pair's figures as temps[cw].
                                        temps.Add(tempStats);
                                        stats ts = tempStats;




                                        gstats gTmp = new gstats();
                                        gTmp.dataSet = ld.userName;
                                        gTmp.tNum = ts.tNum;
                                        gTmp.index = head.index;
                                        gTmp.tName = ts.tName;
                                        gTmp.units = ts.units;
                                        gTmp.ulim = ts.ulim;
                                        gTmp.llim = ts.llim;
                                        gTmp.min = ts.min;
                                        gTmp.max = ts.max;
                                        gTmp.range = ts.range;
                                        gTmp.gb_sigma = 6;
                                        gTmp.fails = ts.fails;
                                        gTmp.pctFails = ts.pctFails;
                                        gTmp.mean = ts.mean;
                                        gTmp.stdev_max = ts.stdev;
                                        gTmp.stdev_max_mean = ts.mean;
                                        gTmp.stdev = ts.stdev;
                                        gTmp.gb = gTmp.stdev_max * gTmp.gb_sigma;
                                        gTmp.sum = ts.sum;
                                        gTmp.count = ts.count;
                                        gTmp.mean_max = gTmp.mean;
                                        gTmp.mean_min = gTmp.mean;
                                        gTmp.range_sum = ts.range;
                                        gTmp.stdev_sum = ts.stdev;
                                        gTmp.rBar = ts.range;
                                        gTmp.sBar = ts.stdev;
                                        gTmp.stdev_sum = ts.stdev;
                                        gTmp.stdev_sum_sqr = Math.Pow(ts.stdev, 2.0);
                                        #region ADVGB
                                        int sampleMinusOne = 0;
                                        gTmp.rBar = gTmp.range_sum / (sampleMinusOne + 1);
                                        gTmp.sBar = gTmp.stdev_sum / (sampleMinusOne + 1);

                                        gTmp.sigma_est = gTmp.rBar / d2[sampleMinusOne];
                                        gTmp.xBar = gTmp.mean;
                                        gTmp.ulim = head.vrHi;
                                        gTmp.llim = head.vrLo;
                                        gTmp.cp = (gTmp.ulim - gTmp.llim) / (gTmp.gb_sigma * gTmp.sigma_est);
                                        #region CPU/CPL/CPK
                                        gTmp.cpu = (gTmp.ulim - gTmp.xBar) / ((gTmp.gb_sigma / 2) * gTmp.sigma_est);
                                        gTmp.cpl = (gTmp.xBar - gTmp.llim) / ((gTmp.gb_sigma / 2) * gTmp.sigma_est);
                                        if (gTmp.cpu < gTmp.cpl) gTmp.cpk = gTmp.cpu;
                                        else gTmp.cpk = gTmp.cpl;

                                        gTmp.pp = (gTmp.ulim - gTmp.llim) / (gTmp.gb_sigma * gTmp.stdev_max);
                                        gTmp.ppu = (gTmp.ulim - gTmp.xBar) / ((gTmp.gb_sigma / 2) * gTmp.stdev_max);
                                        gTmp.ppl = (gTmp.xBar - gTmp.llim) / ((gTmp.gb_sigma / 2) * gTmp.stdev_max);
                                        if (gTmp.ppu < gTmp.ppl) gTmp.ppk = gTmp.ppu;
                                        else gTmp.ppk = gTmp.ppl;
                                        #endregion

                                        gTmp.range_max = gTmp.mean_max - gTmp.mean_min;
                                        gTmp.gb = (gTmp.stdev_max * gTmp.gb_sigma) + gTmp.range_max;

                                        gTmp.r1 = gTmp.gb_sigma * Math.Sqrt((gTmp.stdev_sum_sqr) / (sampleMinusOne + 1));

                                        double d2_temp = d2_x[sampleMinusOne];
                                        if (Math.Pow((gTmp.gb_sigma * d2_temp * gTmp.range_max), 2) - (Math.Pow(gTmp.r1, 2) / gTmp.count) > 0)
                                            gTmp.r2 = Math.Sqrt(Math.Pow((gTmp.gb_sigma * d2_temp * gTmp.range_max), 2) - (Math.Pow(gTmp.r1, 2) / gTmp.count));
                                        else
                                            gTmp.r2 = 0;

                                        gTmp.rr = Math.Sqrt(Math.Pow(gTmp.r1, 2) + Math.Pow(gTmp.r2, 2));

                                        gTmp.rr_check = (gTmp.rr / (gTmp.ulim - gTmp.llim)) * 100;    //Added line for RR%
                                        gTmp.mean_nxsig = gTmp.mean - (gTmp.gb_sigma * gTmp.stdev);
                                        gTmp.mean_pxsig = gTmp.xBar + (gTmp.gb_sigma * gTmp.stdev);
                                        #endregion

                                    }
                                    else
                                    {
                                        // A null keeps temps in step with cw for a pair without
                                        // data. Every read of temps[cw] sits inside a branch that
                                        // also requires values, so the null is not dereferenced
                                        // there.
                                        temps.Add(null);
                                    }
                                    if (newValue.Count > 0)
                                    {
                                        // Line chart: values against device number, one LineSeries
                                        // per pair.
                                        if (chartType == 1)
                                        {
                                            chart1.Title = head.tnum + " " + head.tName;
                                            ly.Maximum = null;
                                            ly.Minimum = null;
                                            // Y bounds: NaN leaves that end automatic.
                                            // zoomToLimits pads each end by 8 % of the span, so
                                            // ymin 0 and ymax 10 become -0.8 and 10.8; without
                                            // zoom the bounds are used exactly.
                                            if (double.IsNaN(ymax)) ly.Maximum = null;
                                            else if (zoomToLimits) ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08;
                                            else ly.Maximum = ymax;
                                            if (double.IsNaN(ymin)) ly.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits) ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08;
                                                else ly.Minimum = ymin;
                                                // Equal bounds would give an empty axis, so both
                                                // ends go back to automatic. If Maximum is null, the
                                                // nullable difference is null rather than zero and
                                                // the bounds are kept as set.
                                                if (ly.Maximum - ly.Minimum == 0.0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }
                                            }
                                            var byTest = new LineSeries();         //Create Line Series for Chart Control
                                            // Titles follow three cases. With several logs and one
                                            // test, each series is named by the test and the chart
                                            // by the log. With several logs and several tests,
                                            // each series is named by log plus test. With a single
                                            // log, the series is named by test and the chart by
                                            // the log. Since pairs are drawn in order, a log-based
                                            // chart title ends up naming the last log drawn.
                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            {
                                                byTest.Title = head.tnum + " " + head.tName;
                                                if (ld.userName != null) chart1.Title = ld.userName;
                                                else chart1.Title = ld.logFileName;
                                                // tempTitle and tempTitle2 become the two headline
                                                // lines of this pair's side-panel paragraph.
                                                tempTitle = ld.userName;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                string temp;
                                                int temp3 = testSelDataGrid.Items.Count;
                                                if (ld.userName != null) temp = ld.userName;
                                                else temp = ld.logFileName;
                                                byTest.Title = temp + " " + head.tnum + " " + head.tName;
                                                // chartTitle keeps its empty initial value
                                                // throughout this method, so the chart title is
                                                // blank when several logs and several tests are
                                                // selected.
                                                chart1.Title = chartTitle;
                                                tempTitle = temp;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            else
                                            {
                                                byTest.Title = head.tnum + " " + head.tName;
                                                if (ld.userName != null) chart1.Title = ld.userName;
                                                else chart1.Title = ld.logFileName;
                                                tempTitle = ld.userName;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            // The series binds y to each chartData item's value
                                            // and x to its deviceNum by property name, so renaming
                                            // those properties breaks the plot.
                                            byTest.DependentValuePath = "value";
                                            byTest.IndependentValuePath = "deviceNum";
                                            byTest.ItemsSource = chData;
                                            var dataPointStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.LineDataPoint));
                                            // A log's own seriesColor is used only when a single
                                            // test is selected; with several tests, each pair
                                            // takes the next palette brush so the tests of one log
                                            // can be told apart.
                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count <2) dataPointStyle.Setters.Add(new Setter(BackgroundProperty, ld.seriesColor));
                                            else dataPointStyle.Setters.Add(new Setter(BackgroundProperty, sBrush[drawings]));
                                            // A null Template removes the point markers, leaving
                                            // only the connecting line.
                                            if (dpNever)
                                            {
                                                dataPointStyle.Setters.Add(new Setter(TemplateProperty, null));
                                            }
                                            else if (dpDynamic)
                                            {
                                                // In dynamic mode, the points inside the current
                                                // axis window are counted; if any bound of lx or ly
                                                // is automatic, all of chData counts. With
                                                // maxDataPoints 500, 800 visible points hide the
                                                // markers and 400 keep them.
                                                int dataPoints = 0;
                                                if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null) dataPoints = chData.Count;
                                                else
                                                {
                                                    var valList = chData.Where(values => (values.value >= ly.Minimum && values.value <= ly.Maximum && values.deviceNum >= lx.Minimum && values.deviceNum <= lx.Maximum)).ToList();
                                                    dataPoints = valList.Count;
                                                }
                                                if (dataPoints > maxDataPoints) dataPointStyle.Setters.Add(new Setter(TemplateProperty, null));
                                            }
                                            byTest.DataPointStyle = dataPointStyle;
                                            // The y axis shows the test's units and uses the
                                            // shared axis font size, style, weight and family.
                                            ly.Orientation = AxisOrientation.Y;
                                            ly.FontSize = axFontSize;
                                            ly.Title = head.units;
                                            var titleStyle2 = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            ly.TitleStyle = titleStyle2;
                                            var axisStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            // Labels switch to scientific notation with three
                                            // decimals when a set bound lies beyond ±1000. A null
                                            // bound makes the lifted comparison false, so
                                            // automatic axes keep the fixed format with three to
                                            // four decimals.
                                            if (ly.Maximum > 1000.0 || ly.Minimum < -1000.0)
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            ly.AxisLabelStyle = axisStyle;
                                            byTest.DependentRangeAxis = ly;
                                            byTest.FontStyle = FontStyles.Normal;
                                            lx.Orientation = AxisOrientation.X;
                                            lx.Title = ("Device Number");
                                            // Tick spacing comes from this pair's span of device
                                            // numbers: devices 3 to 9 (span 6) get a tick for
                                            // every device, 100 to 115 (span 15) get one every 5,
                                            // and larger spans are left to the axis.
                                            double min = chData.Select(parts => parts.deviceNum).Min();
                                            double max = chData.Select(parts => parts.deviceNum).Max();
                                            double i = max - min;
                                            if (i < 10)
                                            {
                                                lx.Interval = 1;
                                            }
                                            else if (i < 20)
                                            {
                                                lx.Interval = 5;
                                            }
                                            else
                                            {
                                                lx.Interval = null;
                                            }
                                            if (i < 10)
                                            {
                                                lx.Interval = 1;
                                            }
                                            // The x axis title is bold with normal style, and
                                            // device numbers are labelled as whole numbers.
                                            var xTitleStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, FontStyles.Normal));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            lx.TitleStyle = xTitleStyle;
                                            var axisXStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            lx.AxisLabelStyle = axisXStyle;
                                            // Gridline flags come from the snapshot taken at the
                                            // start of the call.
                                            if (showXAxisGridlines) lx.ShowGridLines = true;
                                            else lx.ShowGridLines = false;
                                            if (showYAxisGridlines) ly.ShowGridLines = true;
                                            else ly.ShowGridLines = false;
                                            ly.Interval = null;
                                            byTest.IndependentAxis = lx;
                                            // A zero transition makes the points appear at once
                                            // instead of animating into place.
                                            byTest.TransitionDuration = System.TimeSpan.Zero;
                                            byTest.IsSelectionEnabled = true;
                                            // Each redraw creates a new series, so the selection
                                            // and mouse handlers are attached to that new object;
                                            // IsSelectionEnabled lets its points be selected.
                                            byTest.SelectionChanged += new SelectionChangedEventHandler(lineseries_SelectionChanged);
                                            chartTemp.Series.Add(byTest);
                                            byTest.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(LineSeries_MouseDown);
                                        }
                                        else if (chartType == 3)
                                        {
                                            // Scatter chart: same bounds, colouring and axis setup
                                            // as the line chart, with a ScatterSeries and its own
                                            // selection handler.
                                            chart1.Title = head.tnum + " " + head.tName;
                                            ly.Maximum = null;
                                            ly.Minimum = null;
                                            if (double.IsNaN(ymax)) ly.Maximum = null;
                                            else if (zoomToLimits) ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08;
                                            else ly.Maximum = ymax;
                                            if (double.IsNaN(ymin)) ly.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits) ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08;
                                                else ly.Minimum = ymin;
                                                if (ly.Maximum - ly.Minimum == 0.0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }
                                            }
                                            var byTestSP = new ScatterSeries();
                                            // In this first branch, tempTitle2 is the test name.
                                            // In the other two it is empty, so their side-panel
                                            // paragraph shows only the series title line.
                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            {
                                                if (ld.userName != null) byTestSP.Title = ld.userName;
                                                else byTestSP.Title = ld.logFileName;
                                                // Title is an object property, so ToString turns it
                                                // back into text for the side panel.
                                                tempTitle = byTestSP.Title.ToString();
                                                tempTitle2 = head.tName;
                                                chart1.Title = head.tnum + " " + head.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                string temp;
                                                int temp3 = testSelDataGrid.Items.Count;
                                                if (ld.userName != null) temp = ld.userName; 
                                                else temp = ld.logFileName;
                                                byTestSP.Title = temp + " " + head.tnum + " " + head.tName;
                                                chart1.Title = chartTitle;
                                                tempTitle = byTestSP.Title.ToString();
                                                tempTitle2 = "";
                                            }
                                            else
                                            {
                                                byTestSP.Title = head.tnum + " " + head.tName;
                                                if (ld.userName != null) chart1.Title = ld.userName;
                                                else chart1.Title = ld.logFileName;
                                                tempTitle = byTestSP.Title.ToString();
                                                tempTitle2 = "";
                                            }
                                            byTestSP.DependentValuePath = "value";
                                            byTestSP.IndependentValuePath = "deviceNum";
                                            byTestSP.ItemsSource = chData;
                                            var dataPointStyleSP = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.ScatterDataPoint));
                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count < 2) dataPointStyleSP.Setters.Add(new Setter(BackgroundProperty, ld.seriesColor));
                                            else dataPointStyleSP.Setters.Add(new Setter(BackgroundProperty, sBrush[drawings]));
                                            if (dpNever)
                                            {
                                                dataPointStyleSP.Setters.Add(new Setter(TemplateProperty, null));
                                            }
                                            else if (dpDynamic)
                                            {
                                                int dataPoints = 0;
                                                if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null) dataPoints = chData.Count;
                                                else
                                                {
                                                    var valList = chData.Where(values => (values.value >= ly.Minimum && values.value <= ly.Maximum && values.deviceNum >= lx.Minimum && values.deviceNum <= lx.Maximum)).ToList();
                                                    dataPoints = valList.Count;
                                                }
                                                // Unlike the line chart, going over the limit also
                                                // opens a message box, once for each pair over the
                                                // limit, before the markers are hidden.
                                                if (dataPoints > maxDataPoints)
                                                {
                                                    System.Windows.MessageBox.Show("Too many datapoints to show.  Try using different chart type.", "Charting Error", MessageBoxButton.OK);
                                                    dataPointStyleSP.Setters.Add(new Setter(TemplateProperty, null));
                                                }
                                            }
                                            byTestSP.DataPointStyle = dataPointStyleSP;
                                            ly.Orientation = AxisOrientation.Y;
                                            ly.Title = head.units;
                                            var titleStyle2 = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            ly.TitleStyle = titleStyle2;
                                            var axisStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            if (ly.Maximum > 1000.0 || ly.Minimum < -1000.0)
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            ly.AxisLabelStyle = axisStyle;
                                            byTestSP.DependentRangeAxis = ly;
                                            lx.Orientation = AxisOrientation.X;
                                            lx.Title = ("Device Number");
                                            var xTitleStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, FontStyles.Normal));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            lx.TitleStyle = xTitleStyle;
                                            var axisXStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            lx.AxisLabelStyle = axisXStyle;
                                            byTestSP.IndependentAxis = lx;
                                            byTestSP.IsSelectionEnabled = true;
                                            byTestSP.SelectionChanged += new SelectionChangedEventHandler(scatterseries_SelectionChanged);
                                            if (showXAxisGridlines) lx.ShowGridLines = true;
                                            else lx.ShowGridLines = false;
                                            if (showYAxisGridlines) ly.ShowGridLines = true;
                                            else ly.ShowGridLines = false;
                                            chartTemp.Series.Add(byTestSP);
                                            // tempTitle is set to the series title again, which is
                                            // the headline the side-panel paragraph below shows.
                                            tempTitle = byTestSP.Title.ToString();
                                        }

                                        else if (chartType == 2)
                                        {
                                            // Histogram: x is the measured value, so the x axis
                                            // bounds are reset and then rebuilt from xmin/xmax.
                                            // Any exception from the reset is ignored.
                                            try
                                            {
                                                lx.Maximum = null;
                                                lx.Minimum = null;
                                            }
                                            catch
                                            { }
                                            // With zoomToLimits, the upper bound is padded by 8 %
                                            // of the span, but only below float.MaxValue. An xmax
                                            // of +∞, already turned into double.MaxValue, fails
                                            // that test and leaves the axis automatic.
                                            if (double.IsNaN(xmax)) lx.Maximum = null;
                                            else if (zoomToLimits)
                                            {
                                                if (xmax < float.MaxValue) lx.Maximum = xmax + Math.Abs(xmax - xmin) * 0.08;
                                                else lx.Maximum = null;
                                            }
                                            else lx.Maximum = xmax;
                                            if (double.IsNaN(xmin)) lx.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits)
                                                {
                                                    // The lower bound is padded the same way only when
                                                    // it lies inside the tested interval. An xmin of -∞,
                                                    // now double.MinValue, is not above float.MinValue
                                                    // and leaves the axis automatic.
                                                    if (xmin < 3.4e+34 && xmin > float.MinValue) lx.Minimum = xmin - Math.Abs(xmax - xmin) * 0.08;
                                                    else lx.Minimum = null;
                                                }
                                                else lx.Minimum = xmin;
                                                // A zero-width x range falls back to automatic
                                                // bounds, as the y axis does in the other charts.
                                                if (lx.Maximum - lx.Minimum == 0.0)
                                                {
                                                    lx.Minimum = null;
                                                    lx.Maximum = null;
                                                }
                                            }
                                            List<double> stats = new List<double>();
                                            List<chartDataHisto> chData1 = new List<chartDataHisto>();
                                            chData1.Clear();
                                            List<double> binCounts = new List<double>();
                                            List<int> freqCounts = new List<int>();
                                            // The constructor argument only reserves capacity; the
                                            // per-bin counts themselves are added in the loop
                                            // below.
                                            List<int> binCountsNum = new List<int>(numBins);
                                            double tempMaxVal;
                                            double tempMinVal;
                                            // Without an xmax, the upper bin edge is this pair's
                                            // maximum, read from temps when stats are shown or
                                            // from newValues otherwise; both hold the same figure.
                                            // It is replaced by the pooled maximum of all pairs
                                            // when the pre-pass collected values. With an xmax,
                                            // the window bound is used directly.
                                            if (double.IsNaN(xmax))
                                            {
                                                if (showStats) tempMaxVal = temps[cw].max;
                                                else tempMaxVal = newValues.Max();
                                                if (allValues.Count > 0)
                                                {
                                                    tempMaxVal = allValues.Max();
                                                }
                                            }
                                            else
                                            {
                                                tempMaxVal = xmax;
                                            }
                                            // The lower bin edge is chosen the same way from the
                                            // minimum.
                                            if (double.IsNaN(xmin))
                                            {
                                                if (showStats) tempMinVal = temps[cw].min;
                                                else tempMinVal = newValues.Min();
                                                if (allValues.Count > 0)
                                                {
                                                    tempMinVal = allValues.Min();
                                                }
                                            }
                                            else
                                            {
                                                tempMinVal = xmin;
                                            }
                                            double range = tempMaxVal - tempMinVal;
                                            // If every value is equal, e.g. every result is 5, the
                                            // bins would have zero width, so the range is widened
                                            // to 4..6.
                                            if (range == 0)
                                            {
                                                tempMinVal--;
                                                tempMaxVal++;
                                                range = tempMaxVal - tempMinVal;

                                            }
                                            // Without zoom, the range is stretched by 5 % past the
                                            // maximum only, since bins still start at tempMinVal:
                                            // 0..10 becomes a span 10.5 wide.
                                            if (!zoomToLimits)
                                            {
                                                range *= 1.05;
                                            }
                                            // Width of one bin: a span of 10.5 over 5 bins gives
                                            // 2.1.
                                            double binRange = range / (numBins);
                                            if (binRange == 0) binRange = 1;
                                            // Bin centers sit at tempMinVal + binRange·(k + 0.5);
                                            // with 0 and 2.1 these are 1.05, 3.15, 5.25, 7.35 and
                                            // 9.45. Every count starts at zero.
                                            for (double ystats = 0.0; ystats < numBins; ystats = ystats + 1)
                                            {
                                                binCounts.Add(tempMinVal + (binRange * (ystats + 0.5)));
                                                binCountsNum.Add(0);
                                            }
                                            for (int ps = 0; ps < newValues.Count(); ps++)
                                            {
                                                double tempVal = newValues[ps];
                                                for (int count = 0; count < numBins; count++)
                                                {
                                                    // A value belongs to bin k when it is above the
                                                    // lower edge and at or below the upper edge. The
                                                    // first bin also takes a value equal to tempMinVal,
                                                    // and the last bin anything up to tempMaxVal. With
                                                    // centers 1, 3, 5, 7 and width 2, 0 lands in bin 0,
                                                    // 2 in bin 0 only, and 8 in bin 3. Values outside
                                                    // the range are not counted in any bin.
                                                    if ((tempVal <= binCounts[count] + (0.5 * binRange) || (count == numBins - 1 && tempVal <= tempMaxVal)) && (tempVal > binCounts[count] - (0.5 * binRange) || (count == 0 && tempVal >= tempMinVal)))
                                                    {
                                                        binCountsNum[count]++;
                                                    }
                                                }
                                            }
                                            // chData1 pairs each bin center with its count for the
                                            // column series.
                                            for (int w = 0; w < numBins; w++)
                                            {
                                                chartDataHisto chDatH = new chartDataHisto();
                                                chDatH.bin = binCounts[w];
                                                chDatH.count = binCountsNum[w];
                                                chData1.Add(chDatH);
                                            }
                                            // One column series per pair; the title branches match
                                            // the line chart's.
                                            var byTest = new ColumnSeries();
                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            {
                                                byTest.Title = head.tnum + " " + head.tName;
                                                if (ld.userName != null) chart1.Title = ld.userName;
                                                else chart1.Title = ld.logFileName;
                                                tempTitle = ld.userName;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                int temp3 = testSelDataGrid.Items.Count;
                                                string temp;
                                                if (ld.userName != null) temp = ld.userName;
                                                else temp = ld.logFileName;
                                                byTest.Title = temp + " " + head.tnum + " " + head.tName;
                                                chart1.Title = chartTitle;
                                                tempTitle = temp;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            else
                                            {
                                                byTest.Title = head.tnum + " " + head.tName;
                                                if (ld.userName != null) chart1.Title = ld.userName;
                                                else chart1.Title = ld.logFileName;
                                                tempTitle = ld.userName;
                                                tempTitle2 = head.tnum + " " + head.tName;
                                            }
                                            // The series binds x to the bin center and y to the
                                            // count.
                                            byTest.DependentValuePath = "count";
                                            byTest.IndependentValuePath = "bin";
                                            byTest.ItemsSource = chData1;
                                            // The palette is reloaded from the application object
                                            // before a brush is picked for this series.
                                            sBrush = ((App)System.Windows.Application.Current).sBrush;
                                            var dataPointStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.ColumnDataPoint));
                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count < 2) dataPointStyle.Setters.Add(new Setter(BackgroundProperty, ld.seriesColor));
                                            else dataPointStyle.Setters.Add(new Setter(BackgroundProperty, sBrush[drawings]));
                                            byTest.DataPointStyle = dataPointStyle;
                                            ly.Orientation = AxisOrientation.Y;
                                            // Y shows counts. Its bounds are not set in this
                                            // branch; only its tick interval is set below.
                                            ly.Title = ("Count");
                                            ly.FontSize = axFontSize;
                                            var titleStyle2 = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            ly.TitleStyle = titleStyle2;
                                            var axisStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            // Counts get integer labels; a set bound beyond ±1000
                                            // switches them to scientific notation.
                                            if (ly.Maximum > 1000.0 || ly.Minimum < -1000.0)
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            ly.AxisLabelStyle = axisStyle;
                                            // The tick step is a tenth of the tallest bar, rounded
                                            // by Math.Round's default to-even rule, and is kept
                                            // only if it is 1 or 2. A peak of 14 gives round(1.4)
                                            // = 1 and a peak of 25 gives round(2.5) = 2. A peak of
                                            // 35 gives round(3.5) = 4, so the axis picks its own
                                            // spacing.
                                            ly.Interval = Convert.ToDouble(Math.Round(binCountsNum.Max() / 10.0));
                                            if ((double)ly.Interval < 1) ly.Interval = 1;
                                            if ((double)ly.Interval > 2) ly.Interval = null;
                                            byTest.DependentRangeAxis = ly;
                                            lx.Orientation = AxisOrientation.X;
                                            lx.Title = (head.units);
                                            lx.FontSize = axFontSize;
                                            var xTitleStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            lx.TitleStyle = xTitleStyle;
                                            var axisXStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                            // Bin centers or the axis's actual bounds beyond
                                            // ±1,000,000 switch the x labels to scientific
                                            // notation with two decimals; otherwise up to four
                                            // decimals are shown.
                                            double xmaxTemp = chData1.Select(data => data.bin).Max();
                                            double xminTemp = chData1.Select(data => data.bin).Min();
                                            if (xmaxTemp > 1000000.0 || xminTemp < -1000000.0 || lx.ActualMaximum > 1000000.0 || lx.ActualMaximum < -1000000.0 || lx.ActualMinimum < -1000000.0 || lx.ActualMinimum > 1000000.0) axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:e2}"));
                                            else axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.####}"));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                            lx.AxisLabelStyle = axisXStyle;
                                            lx.AxisLabelStyle = axisXStyle;

                                            byTest.IndependentAxis = lx;
                                            byTest.TransitionDuration = System.TimeSpan.Zero;
                                            if (showXAxisGridlines) lx.ShowGridLines = true;
                                            else lx.ShowGridLines = false;
                                            if (showYAxisGridlines) ly.ShowGridLines = true;
                                            else ly.ShowGridLines = false;
                                            chartTemp.Series.Add(byTest);
                                            // Caption under the chart: a single test shows its
                                            // number and name at size 18.
                                            int tSize, minSize;
                                            tSize = 18;
                                            minSize = 6;
                                            if (testSelDataGrid.Items.Count == 1)
                                            {
                                                textBlock1.FontSize = tSize;
                                                textBlock1.Text = ((headerData)testSelDataGrid.Items[0]).tnum + " " + ((headerData)testSelDataGrid.Items[0]).tName;
                                            }
                                            else if (testSelDataGrid.Items.Count > 1)
                                            {
                                                double tempTSize = (double)tSize;
                                                textBlock1.FontSize = tSize;
                                                textBlock1.Text = "";
                                                textBlock1.TextWrapping = TextWrapping.Wrap;
                                                int i = 0;
                                                // With several tests, the names are joined by " + "
                                                // and the font shrinks by 10 % per test, with a
                                                // floor of 6. Three tests give 18·0.9³ ≈ 13.1;
                                                // eleven or more reach the floor, since 18·0.9¹¹ ≈
                                                // 5.6.
                                                foreach (headerData temp in testSelDataGrid.Items)
                                                {
                                                    if (i > 0) textBlock1.Text += " + ";
                                                    textBlock1.Text += temp.tnum + " " + temp.tName;
                                                    tempTSize = tempTSize * 0.9;
                                                    if (tempTSize < minSize) tempTSize = minSize;
                                                    i++;
                                                }
                                                textBlock1.FontSize = tempTSize;
                                            }
                                            // Side-panel paragraph for this pair: the underlined
                                            // series title, then the second title line when there
                                            // is one.
                                            Paragraph temp1 = new Paragraph();

                                            Run temp1_1 = new Run(tempTitle + "\n");

                                            temp1_1.TextDecorations = System.Windows.TextDecorations.Underline;
                                            temp1_1.FontStyle = FontStyles.Normal;
                                            // The text uses the same brush as the series: the
                                            // log's seriesColor for a single test, otherwise this
                                            // pair's palette entry.
                                            if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1) temp1_1.Foreground = sBrush[drawings];
                                            else temp1_1.Foreground = ld.seriesColor;
                                            temp1.Inlines.Add(temp1_1);
                                            if (tempTitle2.Count() > 0)
                                            {
                                                Run temp1_2 = new Run(tempTitle2 + "\n");
                                                temp1_2.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1) temp1_2.Foreground = sBrush[drawings];
                                                else temp1_2.Foreground = ld.seriesColor;
                                                temp1.Inlines.Add(temp1_2);
                                            }
                                            // The figures come from temps[cw], the entry added for
                                            // this pair, formatted with up to six significant
                                            // digits.
                                            if (showStats)
                                            {
                                                temp1.Inlines.Add(new Run("Mean : " + temps[cw].mean.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("STDEV : " + temps[cw].stdev.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Minimum : " + temps[cw].min.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Maximum : " + temps[cw].max.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Range : " + temps[cw].range.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Count : " + temps[cw].count.ToString("G6") + "\n"));
                                                // The limits shown here are the header's ftLow/ftHi,
                                                // not the vrLo/vrHi copied into the data records
                                                // above.
                                                temp1.Inlines.Add(new Run("llim : " + head.ftLow.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Ulim : " + head.ftHi.ToString("G6") + "\n\n"));
                                            }
                                            FD.Blocks.Add(temp1);
                                            // Reassigning the same document after each paragraph
                                            // keeps the panel showing everything added so far.
                                            flowDoc2.Document = FD;
                                        }
                                        
                                        
                                        //Handles the bottom description on the chart control
                                        if (chartType != 2)
                                        {
                                            
                                            // Same caption and side-panel paragraph as the
                                            // histogram branch, built here for the line and
                                            // scatter charts.
                                            int tSize, minSize;
                                            tSize = 18;
                                            minSize = 6;
                                            if (testSelDataGrid.Items.Count == 1)
                                            {
                                                textBlock1.FontSize = tSize;
                                                textBlock1.Text = ((headerData)testSelDataGrid.Items[0]).tnum + " " + ((headerData)testSelDataGrid.Items[0]).tName;
                                            }
                                            else if (testSelDataGrid.Items.Count > 1)
                                            {
                                                double tempTSize = (double)tSize;
                                                textBlock1.FontSize = tSize;
                                                textBlock1.Text = "";
                                                textBlock1.TextWrapping = TextWrapping.Wrap;
                                                int i = 0;
                                                foreach (headerData temp in testSelDataGrid.Items)
                                                {
                                                    if (i > 0) textBlock1.Text += " + ";
                                                    textBlock1.Text += temp.tnum + " " + temp.tName;
                                                    tempTSize = tempTSize * 0.9;
                                                    if (tempTSize < minSize) tempTSize = minSize;
                                                    i++;
                                                }
                                                textBlock1.FontSize = tempTSize;
                                            }
                                            Paragraph temp1 = new Paragraph();
                                            Run temp1_1 = new Run(tempTitle + "\n");
                                            temp1_1.TextDecorations = System.Windows.TextDecorations.Underline;
                                            temp1_1.FontStyle = FontStyles.Normal;
                                            if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1) temp1_1.Foreground = sBrush[drawings];
                                            else temp1_1.Foreground = ld.seriesColor;
                                            temp1.Inlines.Add(temp1_1);
                                            // When tempTitle2 is empty, as for scatter charts in
                                            // two of their title cases, only the underlined title
                                            // and the stats appear.
                                            if (tempTitle2.Count() > 0)
                                            {
                                                Run temp1_2 = new Run(tempTitle2 + "\n");
                                                temp1_2.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1) temp1_2.Foreground = sBrush[drawings];
                                                else temp1_2.Foreground = ld.seriesColor;
                                                temp1.Inlines.Add(temp1_2);
                                            }
                                            if (showStats)
                                            {
                                                temp1.Inlines.Add(new Run("Mean : " + temps[cw].mean.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("STDEV : " + temps[cw].stdev.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Minimum : " + temps[cw].min.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Maximum : " + temps[cw].max.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Range : " + temps[cw].range.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Count : " + temps[cw].count.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("llim : " + head.ftLow.ToString("G6") + "\n"));
                                                temp1.Inlines.Add(new Run("Ulim : " + head.ftHi.ToString("G6") + "\n\n"));
                                            }
                                            FD.Blocks.Add(temp1);
                                            
                                            flowDoc2.Document = FD;
                                        }
                                    }
                                    // Both counters step once for each pair that got past the
                                    // header lookup, whether or not it had data.
                                    cw++;
                                    drawings++;
                                }
                            }
                            openDlg = false;
                        }

                        //X vs Y chart - if exactly 2 logs or 2 parts selected, do X vs Y plot
                        else if (chartType == 4)
                        {
                            // X vs Y chart: matches the results of two series point by point and
                            // plots one against the other as a scatter.
                            List<float> xAxisValues = new List<float>();
                            List<float> yAxisValues = new List<float>();
                            // chDataXY is a window field shared with the delta chart and emptied
                            // before each rebuild.
                            chDataXY.Clear();
                            List<string> yTitle = new List<string>();
                            List<string> xTitle = new List<string>();

                            // Repeats the two-series check with a message box; the status-bar
                            // check near the start already returns for any total other than 3.
                            if ((listBox1.SelectedItems.Count + testSelDataGrid.Items.Count) > 3)
                            {
                                System.Windows.MessageBox.Show("Please limit selected combinations to 2 for X vs. Y chart", "File Selection Error", MessageBoxButton.OK);
                                return;
                            }
                            if (listBox1.SelectedItems.Count > 0)
                            {
                                if (listBox1.SelectedItems.Count == 1)
                                {
                                    logData ld = (logData)listBox1.SelectedItem;
                                    if (testSelDataGrid.Items.Count > 1)
                                    {   //COMPARE TEST#.testdata TO TEST#.testdata => SELECT ONLY FIRST TWO TEST#
                                        
                                        // One log, two tests: the first test's results from parts
                                        // not filtered in pdata are joined to the last test's
                                        // results on part index, so each point is one part
                                        // measured by both tests. The grid rows' own testdata is
                                        // used here, not this log's headers.
                                        var pairs = ((headerData)testSelDataGrid.Items[0]).testdata.Where(values => (!ld.pdata[(int)values.index].filtered)).Join(((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).testdata, values => values.index, values => values.index, (xv, yv) => new { xv, yv }).ToList();
                                        xAxisValues = pairs.Select(values => values.xv.value).ToList();
                                        yAxisValues = pairs.Select(values => values.yv.value).ToList();
                                    }
                                }
                                else if (listBox1.SelectedItems.Count > 1)
                                {
                                    // Two logs, one test: the header at the test's index is taken
                                    // from the first and the last selected log, and results are
                                    // joined on device number, so each point is the same device in
                                    // both logs. A join yields every matching combination, so a
                                    // device number present twice in each log gives four points.
                                    logData ld1 = (logData)listBox1.SelectedItems[0];
                                    logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                    //COMPARE TEST1.TESTDATA VS LASTLOG.TEST1.TESTDATA
                                    int lastIndex = ((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).index;
                                    var pairs = ld1.headers[lastIndex].testdata.Where(values => (!ld1.pdata[(int)values.index].filtered)).Join(ld2.headers[lastIndex].testdata.Where(values => (!ld2.pdata[(int)values.index].filtered)), values => ld1.pdata[(int)values.index].deviceNum, values => ld2.pdata[(int)values.index].deviceNum, (xv, yv) => new { xv, yv }).ToList();
                                    xAxisValues = pairs.Select(values => values.xv.value).ToList();
                                    yAxisValues = pairs.Select(values => values.yv.value).ToList();
                                }
                            }
                            else
                            {
                                return;
                            }
                            // Both lists come from the same join result, so they have equal length
                            // and each chartDataXY gets both an x and a y.
                            int x = 0;
                            foreach (float temp in xAxisValues)
                            {
                                double tempXAxis = (double)temp;
                                chartDataXY data = new chartDataXY();
                                if (x < yAxisValues.Count)
                                {
                                    data.xaxis = xAxisValues[x];
                                    data.yaxis = yAxisValues[x];
                                }
                                chDataXY.Add(data);
                                x++;
                            }
                            List<stats> tempStats2 = new List<stats>();
                            // Statistics for each axis are built only when matched points exist;
                            // with none, tempStats2 stays empty.
                            if (xAxisValues.Count > 0 && yAxisValues.Count > 0)
                            {
                                stats se1 = new stats();
                                se1.mean = xAxisValues.Average();
                                se1.min = xAxisValues.Min();
                                se1.max = xAxisValues.Max();
                                se1.range = se1.max - se1.min;
                                se1.count = xAxisValues.Count();

                                //Calculate stdDev
                                List<double> statValues = new List<double>();
                                // Population standard deviation, dividing by n: values 1, 2, 3
                                // give sqrt(2 / 3) ≈ 0.816. sum still holds its initial 0 here, as
                                // only the per-pair branch changes it.
                                foreach (float tp in xAxisValues)
                                {
                                    statValues.Add(Math.Pow(tp - se1.mean, 2.0));
                                    sum += statValues[statValues.Count - 1];
                                }
                                se1.stdev = Math.Sqrt(sum / (statValues.Count()));
                                tempStats2.Add(se1);


                                stats se2 = new stats();
                                List<double> stats2 = new List<double>();
                                se2.mean = yAxisValues.Average();
                                se2.min = yAxisValues.Min();
                                se2.max = yAxisValues.Max();
                                se2.range = se2.max - se2.min;
                                se2.count = yAxisValues.Count();

                                //Calculate stdDev
                                sum = 0;
                                // sum was reset just above, so the y deviations start from zero.
                                foreach (float tp in yAxisValues)
                                {
                                    stats2.Add(Math.Pow(tp - se2.mean, 2.0));
                                    sum += stats2[stats2.Count - 1];
                                }
                                se2.stdev = Math.Sqrt(sum / (stats2.Count()));
                                tempStats2.Add(se2);
                            }

                            var byTestXY = new ScatterSeries();
                            string axisTempTitle = "";
                            string axisTempTitle2 =  "";
                            headerData head = new headerData();
                            // head is the first selected test and supplies the chart title, the
                            // caption and, in the two-test case, part of each axis title.
                            head = (headerData)testSelDataGrid.Items[0];
                            chart1.Title = head.tnum + " " + head.tName;
                            ly.Maximum = null;
                            ly.Minimum = null;
                            // Y bounds use the same 8 % zoom padding and equal-bounds fallback as
                            // the line chart; this branch leaves the x axis bounds as they are.
                            if (double.IsNaN(ymax)) ly.Maximum = null;
                            else if (zoomToLimits) ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08;
                            else ly.Maximum = ymax;
                            if (double.IsNaN(ymin)) ly.Minimum = null;
                            else
                            {
                                if (zoomToLimits) ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08;
                                else ly.Minimum = ymin;
                                if (ly.Maximum - ly.Minimum == 0.0)
                                {
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                }
                            }
                            ly.Interval = null;
                            // Two logs, one test: both header variables refer to the first test,
                            // so the title reads test vs. test. The x axis is labelled with the
                            // first log's name and the y axis with the last log's, each followed
                            // by the test and units.
                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                            {
                                headerData tempHead = new headerData();
                                tempHead = (headerData)testSelDataGrid.Items[0];
                                headerData tempHead1 = new headerData();
                                tempHead1 = (headerData)testSelDataGrid.Items[0];
                                byTestXY.Title = tempHead1.tnum + " " + tempHead1.tName + " vs. " + tempHead.tnum + " " + tempHead.tName;
                                chart1.Title = byTestXY.Title;
                                // xTitle and yTitle feed the two side-panel paragraphs: the
                                // headline lines take the log names, the second lines the test
                                // names and units.
                                xTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                xTitle.Add(((logData)(listBox1.SelectedItems[1])).userName);
                                yTitle.Add(tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units);
                                yTitle.Add(tempHead1.tnum + " " + tempHead1.tName + " : " + tempHead1.units);
                                byTestXY.Title = chart1.Title;
                                axisTempTitle = ((logData)listBox1.SelectedItems[0]).userName;
                                axisTempTitle2 = ((logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1]).userName;
                                axisTempTitle += " : " + tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units;
                                axisTempTitle2 += " : " + tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units;
                            }
                            else
                            {
                                // One log, two tests: the title puts the second test against the
                                // first.
                                headerData tempHead = new headerData();
                                tempHead = (headerData)testSelDataGrid.Items[0];
                                headerData tempHead1 = new headerData();
                                tempHead1 = (headerData)testSelDataGrid.Items[1];
                                byTestXY.Title = tempHead1.tnum + " " + tempHead1.tName + " vs. " + tempHead.tnum + " " + tempHead.tName;
                                chart1.Title = byTestXY.Title;
                                xTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                xTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                yTitle.Add(tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units);
                                yTitle.Add(tempHead1.tnum + " " + tempHead1.tName + " : " + tempHead1.units);
                                byTestXY.Title = chart1.Title;
                                // Each axis title starts with its own test's name and then appends
                                // the first test's number, name and units.
                                axisTempTitle = tempHead.tName;
                                axisTempTitle2 = tempHead1.tName;
                                axisTempTitle += " : " + head.tnum + " " + head.tName + " : " + head.units;
                                axisTempTitle2 += " : " + head.tnum + " " + head.tName + " : " + head.units;
                            }
                            // The caption shows the first test; it is overwritten with the series
                            // title when the side panel is filled.
                            textBlock1.Text = head.tnum + " " + head.tName + " : " + head.units;
                            byTestXY.DependentValuePath = "yaxis";
                            byTestXY.IndependentValuePath = "xaxis";
                            byTestXY.ItemsSource = chDataXY;
                            var dataPointStyleSP = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.ScatterDataPoint));
                            // drawings is still 0 on this path, so the series uses the first
                            // palette brush.
                            dataPointStyleSP.Setters.Add(new Setter(BackgroundProperty, sBrush[drawings]));
                            byTestXY.DataPointStyle = dataPointStyleSP;
                            ly.Orientation = AxisOrientation.Y;
                            // The y axis title describes the second series (last log or second
                            // test) and the x axis title the first.
                            ly.Title = (axisTempTitle2);
                            var titleStyle2 = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                            titleStyle2.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                            ly.TitleStyle = titleStyle2;
                            var axisStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                            // The label format follows the y-series statistics. If no points were
                            // matched, tempStats2 is empty, the index throws
                            // ArgumentOutOfRangeException, and the method returns through the
                            // first catch without a message.
                            if (tempStats2[1].max > 1000.0 || tempStats2[1].min < -1000.0)
                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            else
                                axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                            axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                            ly.AxisLabelStyle = axisStyle;
                            byTestXY.DependentRangeAxis = ly;
                            lx.Orientation = AxisOrientation.X;
                            lx.Title = (axisTempTitle);
                            var xTitleStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, FontStyles.Normal));
                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
                            xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                            lx.TitleStyle = xTitleStyle;
                            var axisXStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                            // The x labels follow the x-series statistics in the same way.
                            if (tempStats2[0].max > 1000.0 || tempStats2[0].min < -1000.0)
                                axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            else
                                axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                            axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                            lx.AxisLabelStyle = axisXStyle;
                            byTestXY.IndependentAxis = lx;
                            if (showXAxisGridlines) lx.ShowGridLines = true;
                            else lx.ShowGridLines = false;
                            if (showYAxisGridlines) ly.ShowGridLines = true;
                            else ly.ShowGridLines = false;
                            chartTemp.Series.Add(byTestXY);
                            tempTitle = byTestXY.Title.ToString();
                            // Two paragraphs, one per series, coloured with the first two palette
                            // brushes; their stats appear when showStats is on and include no
                            // limit lines.
                            if (tempStats2.Count == 2)
                            {
                                for (int q = 0; q < 2; q++)
                                {
                                    // The caption is set to the series title on each pass.
                                    textBlock1.Text = (tempTitle);
                                    Paragraph temp1 = new Paragraph();
                                    Run temp1_1 = new Run(xTitle[q] + "\n");
                                    temp1_1.TextDecorations = System.Windows.TextDecorations.Underline;
                                    temp1_1.FontStyle = FontStyles.Normal;
                                    temp1_1.Foreground = sBrush[q];
                                    temp1.Inlines.Add(temp1_1);
                                    Run temp1_2 = new Run(yTitle[q] + "\n");
                                    temp1_2.FontStyle = FontStyles.Normal;
                                    temp1_2.Foreground = sBrush[q];
                                    temp1.Inlines.Add(temp1_2);
                                    if (showStats)
                                    {
                                        temp1.Inlines.Add(new Run("Mean : " + tempStats2[q].mean.ToString("G6") + "\n"));
                                        temp1.Inlines.Add(new Run("STDEV : " + tempStats2[q].stdev.ToString("G6") + "\n"));
                                        temp1.Inlines.Add(new Run("Minimum : " + tempStats2[q].min.ToString("G6") + "\n"));
                                        temp1.Inlines.Add(new Run("Maximum : " + tempStats2[q].max.ToString("G6") + "\n"));
                                        temp1.Inlines.Add(new Run("Range : " + tempStats2[q].range.ToString("G6") + "\n"));
                                        temp1.Inlines.Add(new Run("Count : " + tempStats2[q].count.ToString("G6") + "\n"));
                                    }
                                    FD.Blocks.Add(temp1);
                                    flowDoc2.Document = FD;
                                }
                            }
                        }
                        else if (chartType == 5)
                        {
                            // Delta chart: the difference between two series, plotted against
                            // device number as a line. After the check near the start, one side
                            // holds two items, so this condition holds.
                            if ((listBox1.SelectedItems.Count > 1 || testSelDataGrid.Items.Count > 1))
                            {
                                List<int> deviceNum = new List<int>();
                                List<float> val1 = new List<float>();
                                List<float> val2 = new List<float>();
                                List<float> val3 = new List<float>();
                                chDataXY.Clear();
                                List<string> diffTitle = new List<string>();
                                List<string> diffVals = new List<string>();
                                if (listBox1.SelectedItems.Count > 0)
                                {
                                    if (listBox1.SelectedItems.Count == 1)
                                    {
                                        logData ld = (logData)listBox1.SelectedItem;
                                        if (testSelDataGrid.Items.Count > 1)
                                        {
                                            // Same matching as the X vs Y chart: one log, with the
                                            // first and last test joined on part index.
                                            var pairs = ((headerData)testSelDataGrid.Items[0]).testdata.Where(values => (!ld.pdata[(int)values.index].filtered)).Join(((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).testdata, values => values.index, values => values.index, (xv, yv) => new { xv, yv }).ToList();
                                            // The x values use the deviceNumber stored on the
                                            // first test's results, not the pdata device number.
                                            deviceNum = pairs.Select(values => values.xv.deviceNumber).ToList();
                                            val1 = pairs.Select(values => values.xv.value).ToList();
                                            val2 = pairs.Select(values => values.yv.value).ToList();

                                            int count = 0;
                                            foreach (float tempD in val1)
                                            {
                                                try
                                                {
                                                    // The delta is last minus first: 5.0 on the first
                                                    // test and 5.2 on the last give about +0.2 in float
                                                    // arithmetic.
                                                    float tempVal = val2[count] - tempD;
                                                    val3.Add(tempVal);
                                                }
                                                catch (Exception) { continue; }
                                                count++;
                                            }
                                        }
                                    }
                                    else if (listBox1.SelectedItems.Count > 1)
                                    {
                                        logData ld1 = (logData)listBox1.SelectedItems[0];
                                        logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                        // Two logs: one test joined on device number, and the
                                        // delta is the last log's value minus the first log's.
                                        int lastIndex = ((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).index;
                                        var pairs = ld1.headers[lastIndex].testdata.Where(values => (!ld1.pdata[(int)values.index].filtered)).Join(ld2.headers[lastIndex].testdata.Where(values => (!ld2.pdata[(int)values.index].filtered)), values => ld1.pdata[(int)values.index].deviceNum, values => ld2.pdata[(int)values.index].deviceNum, (xv, yv) => new { xv, yv }).ToList();
                                        // Device numbers again come from the first log's result
                                        // records.
                                        deviceNum = pairs.Select(values => values.xv.deviceNumber).ToList();
                                        val1 = pairs.Select(values => values.xv.value).ToList();
                                        val2 = pairs.Select(values => values.yv.value).ToList();


                                        int count = 0;
                                        foreach (float tempD in val1)
                                        {
                                            try
                                            {
                                                float tempVal = val2[count] - tempD;
                                                val3.Add(tempVal);
                                            }
                                            catch { }
                                            count++;
                                        }
                                    }
                                }
                                else
                                {
                                    return;
                                }
                                // One point per device: x is the device number and y the delta at
                                // the same position.
                                int i = 0;
                                foreach (int temp in deviceNum)
                                {
                                    double tempXAxis = (double)temp;
                                    chartDataXY data = new chartDataXY();
                                    if (i < val3.Count)
                                    {
                                        data.xaxis = deviceNum[i];
                                        data.yaxis = val3[i];
                                    }
                                    chDataXY.Add(data);
                                    i++;
                                }
                                List<stats> tempStats2 = new List<stats>();
                                // The first statistics block describes the first series' raw
                                // values (val1) and the second the deltas. Both divide by n, and
                                // sum still starts from its initial 0 for the first block.
                                if (deviceNum.Count > 0)
                                {
                                    stats se1 = new stats();
                                    se1.mean = val1.Average();
                                    se1.min = val1.Min();
                                    se1.max = val1.Max();
                                    se1.range = se1.max - se1.min;
                                    se1.count = val1.Count();

                                    //Calculate stdDev
                                    List<double> statValues = new List<double>();
                                    foreach (float tp in val1)
                                    {
                                        statValues.Add(Math.Pow(tp - se1.mean, 2.0));
                                        sum += statValues[statValues.Count - 1];
                                    }
                                    se1.stdev = Math.Sqrt(sum / (statValues.Count()));
                                    tempStats2.Add(se1);

                                    stats se2 = new stats();
                                    List<double> stats2 = new List<double>();
                                    // Without deltas only one entry is stored, so tempStats2[1]
                                    // below throws into the silent ArgumentOutOfRangeException
                                    // handler.
                                    if (val3.Count > 0)
                                    {
                                        se2.mean = val3.Average();
                                        se2.min = val3.Min();
                                        se2.max = val3.Max();
                                        se2.range = se2.max - se2.min;
                                        se2.count = val3.Count();

                                        //Calculate stdDev
                                        sum = 0;
                                        foreach (float tp in val3)
                                        {
                                            stats2.Add(Math.Pow(tp - se2.mean, 2.0));
                                            sum += stats2[stats2.Count - 1];
                                        }
                                        se2.stdev = Math.Sqrt(sum / (stats2.Count()));

                                        tempStats2.Add(se2);
                                    }
                                }
                                string xAxisString1 = "";
                                string xAxisString2 = "";
                                headerData head = new headerData();
                                head = (headerData)testSelDataGrid.Items[0];
                                // A LineSeries joins the delta points in list order.
                                var byTestXY = new LineSeries();
                                chart1.Title = head.tnum + " " + head.tName;
                                ly.Maximum = null;
                                ly.Minimum = null;
                                if (double.IsNaN(ymax)) ly.Maximum = null;
                                else if (zoomToLimits) ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08;
                                else ly.Maximum = ymax;
                                if (double.IsNaN(ymin)) ly.Minimum = null;
                                else
                                {
                                    if (zoomToLimits) ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08;
                                    else ly.Minimum = ymin;
                                    if (ly.Maximum - ly.Minimum == 0.0)
                                    {
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                    }
                                }
                                ly.Interval = null;
                                // The title cases mirror the X vs Y chart with " - " between the
                                // names; two logs and one test give test - test, with the two log
                                // names in the side panel.
                                if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                {
                                    headerData tempHead = new headerData();
                                    tempHead = (headerData)testSelDataGrid.Items[0];
                                    headerData tempHead1 = new headerData();
                                    tempHead1 = (headerData)testSelDataGrid.Items[0];
                                    byTestXY.Title = tempHead1.tnum + " " + tempHead1.tName + " - " + tempHead.tnum + " " + tempHead.tName;
                                    chart1.Title = byTestXY.Title;
                                    diffTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                    diffTitle.Add(((logData)(listBox1.SelectedItems[1])).userName);
                                    diffVals.Add(tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units);
                                    diffVals.Add(tempHead1.tnum + " " + tempHead1.tName + " : " + tempHead1.units);
                                    byTestXY.Title = chart1.Title;
                                }
                                else
                                {
                                    headerData tempHead = new headerData();
                                    tempHead = (headerData)testSelDataGrid.Items[0];
                                    headerData tempHead1 = new headerData();
                                    tempHead1 = (headerData)testSelDataGrid.Items[1];
                                    byTestXY.Title = tempHead1.tnum + " " + tempHead1.tName + " - " + tempHead.tnum + " " + tempHead.tName;
                                    chart1.Title = byTestXY.Title;
                                    diffTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                    diffTitle.Add(((logData)(listBox1.SelectedItems[0])).userName);
                                    diffVals.Add(tempHead.tnum + " " + tempHead.tName + " : " + tempHead.units);
                                    diffVals.Add(tempHead1.tnum + " " + tempHead1.tName + " : " + tempHead1.units);
                                    byTestXY.Title = chart1.Title;
                                }
                                headerData tempHead2 = new headerData();
                                tempHead2 = (headerData)testSelDataGrid.Items[0];
                                // The caption and the y axis title come from the first selected
                                // test.
                                textBlock1.Text = head.tnum + " " + head.tName + " : " + head.units;
                                byTestXY.DependentValuePath = "yaxis";
                                byTestXY.IndependentValuePath = "xaxis";
                                byTestXY.ItemsSource = chDataXY;
                                var dataPointStyleSP = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.LineDataPoint));
                                dataPointStyleSP.Setters.Add(new Setter(BackgroundProperty, sBrush[drawings]));
                                byTestXY.DataPointStyle = dataPointStyleSP;
                                ly.Orientation = AxisOrientation.Y;
                                ly.Title = (tempHead2.units);
                                ly.FontSize = axFontSize;
                                var axisStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                // The y labels follow the delta statistics in tempStats2[1].
                                if (tempStats2[1].max > 1000.0 || tempStats2[1].min < -1000.0)
                                    axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                                else
                                    axisStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                axisStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                ly.AxisLabelStyle = axisStyle;
                                byTestXY.DependentRangeAxis = ly;
                                lx.Orientation = AxisOrientation.X;
                                lx.Title = ("Device Number");
                                lx.FontSize = axFontSize;
                                var xTitleStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, FontStyles.Normal));
                                xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
                                xTitleStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                lx.TitleStyle = xTitleStyle;
                                var axisXStyle = new System.Windows.Style(typeof(System.Windows.Controls.DataVisualization.Charting.AxisLabel));
                                // The x labels switch to scientific notation when a device number
                                // lies beyond ±1000; otherwise they show three to four decimals.
                                if (deviceNum.Max() > 1000.0 || deviceNum.Min() < -1000.0)
                                    axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                                else
                                    axisXStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontStyleProperty, axFontStyle));
                                axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontFamilyProperty, axFontFamily));
                                axisXStyle.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, axFontWeight));
                                lx.AxisLabelStyle = axisXStyle;
                                lx.AxisLabelStyle = axisXStyle;
                                ly.Interval = null;
                                byTestXY.IndependentAxis = lx;
                                chartTemp.Series.Add(byTestXY);
                                tempTitle = byTestXY.Title.ToString();
                                // Side panel: one paragraph for the first series' values and one
                                // for the deltas, each with its stats when enabled.
                                if (tempStats2.Count == 2)
                                {
                                    for (int q = 0; q < 2; q++)
                                    {
                                        textBlock1.Text = (tempTitle);
                                        
                                        Paragraph temp1 = new Paragraph();
                                        Run temp1_1 = new Run(diffTitle[q] + "\n");
                                        temp1_1.TextDecorations = System.Windows.TextDecorations.Underline;
                                        temp1_1.FontStyle = FontStyles.Normal;
                                        temp1_1.Foreground = sBrush[q];
                                        temp1.Inlines.Add(temp1_1);
                                        Run temp1_2 = new Run(diffVals[q] + "\n");
                                        temp1_2.FontStyle = FontStyles.Normal;
                                        temp1_2.Foreground = sBrush[q];
                                        temp1.Inlines.Add(temp1_2);
                                        if (showStats)
                                        {
                                            temp1.Inlines.Add(new Run("Mean : " + tempStats2[q].mean.ToString("G6") + "\n"));
                                            temp1.Inlines.Add(new Run("STDEV : " + tempStats2[q].stdev.ToString("G6") + "\n"));
                                            temp1.Inlines.Add(new Run("Minimum : " + tempStats2[q].min.ToString("G6") + "\n"));
                                            temp1.Inlines.Add(new Run("Maximum : " + tempStats2[q].max.ToString("G6") + "\n"));
                                            temp1.Inlines.Add(new Run("Range : " + tempStats2[q].range.ToString("G6") + "\n"));
                                            temp1.Inlines.Add(new Run("Count : " + tempStats2[q].count.ToString("G6") + "\n"));
                                        }
                                        FD.Blocks.Add(temp1);
                                        flowDoc2.Document = FD;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when there are 40 or more log-test pairs; nothing is drawn.
                    System.Windows.MessageBox.Show("Too many plots chosen, please reduce number of selections and try again.", "Selection Error", MessageBoxButton.OK);
                }
                
            }
            catch (ArgumentOutOfRangeException)
            {
                // Index errors, such as reading a missing second entry of tempStats2, end the
                // redraw silently and keep whatever was already added.
                return;
            }
            catch (Exception ex)
            {

                // Any other failure is reported in a toolkit message box with the exception text;
                // series added before the failure stay on the chart.
                Xceed.Wpf.Toolkit.MessageBox.Show("Error Updating Chart." + "\nException details:\n" + ex.Message, "Charting Error", MessageBoxButton.OK);
                return;
            }
        }

    }
}
