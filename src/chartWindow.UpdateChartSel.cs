/*
 * Rebuilds the chart window's plot and its statistics pane from the current selection by pairing
 * each selected log in listBox1 with each test row in testSelDataGrid. Line, histogram and scatter
 * charts turn each pair into one series, while the X-vs-Y and delta charts join exactly two data
 * sets into a single series. Checkbox, radio button and up-down values are copied into window
 * fields at the start, so later code reads those fields rather than the controls. Per-pair
 * statistics go into a list kept in step with the pairs being drawn, and each series appends a
 * legend paragraph to one FlowDocument shown in flowDoc2. The axes lx and ly are shared by every
 * series and reconfigured by each one, so the last series drawn decides their titles, bounds and
 * label formats. Errors inside the drawing block end the call: out-of-range index errors silently,
 * anything else with a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.IO;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Documents;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Resources;
using System.Data;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for chartWindow.xaml
    /// </summary>
    public partial class chartWindow : Window
    {
        #region Charting Function

        /// <summary>
        /// This updates the chart when it is loaded, a new chart type is selected, filtering selections are changed,
        /// or when the Plot button is pressed.  It also updates the the statistics shown at the bottom left of the chart.
        /// 
        /// The selected log files (i.e. items in listbox1) are plotted against the selected test data (i.e. items in 
        /// the DataGrid).  The chart type and other settings are determined as described below:
        /// - chartType = 1 : Line Chart
        /// - chartType = 2 : Histogram
        /// - chartType = 3 : Scatter Plot
        /// - chartType = 4 : X vs. Y
        /// - chartType = 5 : Delta
        /// - showXAxisGridlines : checkbox shows/hides Gridlines from X axis
        /// - showLimitsMarkers : checkbox shows/hides the red limits markers
        /// - showStats : checkbox shows/hides the statistics in the lower left corner
        /// - numBins : number of bins on Histogram chart (Note that this number is divided by the number of tests chosen
        ///             as well as the number of log files selected so you get * total * number of bins resulting)
        /// - dpNever : radio button you can select if you wish to not show datapoints
        /// - dpDynamic : radio button you can select if you want it to dynamically show datapoints that are within the zoom area
        /// - maxDataPoints : number you can enter to set maximum number of datapoints to show in within zoom
        /// 
        /// Note that for charting, the logging software used to export the data in bulk, and thus added error-checking for possibilities
        /// of irregularities that may come from different databases.  This includes having different numbers of parts in different log
        /// files as well as different tests being selected for each log file.
        /// 
        /// If one file is selected but has multiple tests chosen, the Delta chart takes the delta of the tests.
        /// </summary>
        /// <param name="chartTemp"></param>
        /// <param name="clear"></param>
        /// <param name="xmin"></param>
        /// <param name="xmax"></param>
        /// <param name="ymin"></param>
        /// <param name="ymax"></param>
        private void updateChartSel(Chart chartTemp, bool clear, double xmin, double xmax, double ymin, double ymax)
        {

            stats_struct stats_chart = new stats_struct();
            stats_struct stats_hist = new stats_struct();
            stats_struct stats_XvY_x = new stats_struct();
            stats_struct stats_XvY_y = new stats_struct();
            // Holds one entry per log/test pair that gets past the header lookup, in the same
            // order as logSelIndex. A pair with no matching points gets a null entry, so later
            // pairs still find their own statistics at their own index.
            List<stats> stats_list = new List<stats>();
            double count = 0.0;
            // cSum is the running sum of squared deviations from the mean. The per-pair loop
            // resets it for every pair. The X-vs-Y and delta branches start from its declared
            // zero, because the pair loop never runs in those branches.
            double xval = 0.0, cSum = 0.0;
            // i advances once per log/test pair that passes the header lookup and indexes the
            // brush palette sBrush, so the first drawn series uses sBrush[0], the next sBrush[1],
            // and so on. It is still 0 in the X-vs-Y and delta branches.
            int i = 0, j = 0;

            // log1 and test1 hold the first two lines of each series' paragraph in the statistics
            // pane. logTitle is not reassigned anywhere in this method, so the branches that copy
            // it into chart1.Title set an empty title.
            string log1 = "", test1 = "", logTitle = "";

            // The histogram branch sets a fixed y step. Clearing it first returns the shared y
            // axis to automatic steps for every other chart type.
            ly.Interval = null;

            // The statistics pane is emptied up front, so any early return below leaves it blank
            // instead of showing figures for an older selection.
            flowDoc2.Document = null;

            //this shouldn't happen but this should fix it just in case if the values farr below the minimum.
            if (double.IsInfinity(xmin))
                xmin = double.MinValue;
            // IsInfinity matches both signs, so an infinite xmin becomes double.MinValue and an
            // infinite xmax becomes double.MaxValue whatever their sign. NaN is left alone,
            // because the code below treats a NaN bound as "no limit".
            if (double.IsInfinity(xmax))
                xmax = double.MaxValue;

            stats_chart.max = 0.0; stats_chart.min = 0.0; stats_chart.mean = 0.0; stats_chart.range = 0.0; stats_chart.stdev = 0.0;
            stats_hist.max = 0.0; stats_hist.min = 0.0; stats_hist.mean = 0.0; stats_hist.range = 0.0; stats_hist.stdev = 0.0;
            stats_XvY_x.max = 0.0; stats_XvY_x.min = 0.0; stats_XvY_x.mean = 0.0; stats_XvY_x.range = 0.0; stats_XvY_x.stdev = 0.0;
            stats_XvY_y.max = 0.0; stats_XvY_y.min = 0.0; stats_XvY_y.mean = 0.0; stats_XvY_y.range = 0.0; stats_XvY_y.stdev = 0.0;

            // The status bar loses any earlier warning before the new checks run. chart1 is
            // cleared here on every call, while the chartTemp argument is cleared further down
            // only when clear is true.
            statusBar1.Items.Clear();
            chart1.Series.Clear();

            // The UI state is copied into window fields once per call, so every branch below reads
            // the same snapshot even if a control changes while the chart is being built.
            showXAxisGridlines = CB_showXAxisGridlines.IsChecked.Value;
            showYAxisGridlines = CB_showYAxisGridLines.IsChecked.Value;
            showLimitsMarkers = CB_showLimitsMarkers.IsChecked.Value;

            numBins = Convert.ToInt32(UD_numBins.Value);

            // dpNever and dpDynamic come from two radio buttons. When neither is set, every point
            // keeps its marker, because no template setter is added to the point style.
            dpDynamic = RB_dynamicDataPoints.IsChecked.Value;
            dpNever = RB_noDataPoints.IsChecked.Value;

            // maxDataPoints is the threshold for the dynamic data-point mode. A line or scatter
            // series with more points than this inside the visible axes is drawn without markers.
            maxDataPoints = Convert.ToInt32(UD_maxDataPoints.Value);

            // Both a log and a test must be selected. Otherwise the method returns after the chart
            // and status bar have already been cleared, which leaves an empty chart.
            if (testSelDataGrid.Items.Count > 0 && listBox1.SelectedItems.Count > 0)
            {
                if (zoomToLimits)
                {
                    // Integer division shares the requested bins among all series. For example,
                    // 100 bins with 3 tests and 2 logs gives 100/3 = 33, then 33/2 = 16 bins per
                    // histogram series. A result below 1 is raised to 1, so the bin width computed
                    // later always divides by at least one bin.
                    numBins /= (testSelDataGrid.Items.Count);
                    numBins /= (listBox1.SelectedItems.Count);
                }
                else
                {
                    numBins /= (testSelDataGrid.Items.Count);
                    numBins /= (listBox1.SelectedItems.Count);
                }
                if (numBins < 1)
                    numBins = 1;
            }
            else
            {
                return;
            }
            // A log and a test are both guaranteed at this point, so a sum of exactly 3 means
            // either one log with two tests or two logs with one test. These are the only
            // selection shapes the X-vs-Y and delta charts accept.
            int iLogTestSelCount = (listBox1.SelectedItems.Count + testSelDataGrid.Items.Count);
            if ((chartType == 4) || (chartType == 5))
            {
                if (iLogTestSelCount != 3)
                {
                    // The message counts selections as the sum minus one, so two logs and two
                    // tests report 3 items. The red status text is the only feedback, and nothing
                    // is drawn.
                    statusBar1.Items.Clear();
                    if (chartType == 4)
                        statusBar1.Items.Add("XvY Chart selected.  Please select two items.  You currently have " +
                            (listBox1.SelectedItems.Count + testSelDataGrid.Items.Count - 1) + " item(s) selected.");
                    else
                        statusBar1.Items.Add("Delta Chart selected.  Please select two data series.  You currently have " +
                            (listBox1.SelectedItems.Count + testSelDataGrid.Items.Count - 1) + " item(s) selected.");
                    statusBar1.FontSize = 12;
                    statusBar1.FontWeight = FontWeights.Normal;
                    statusBar1.Foreground = new SolidColorBrush(Colors.Red);
                    return;
                }
            }
            // Collects the in-window values of every selected log and test for an unzoomed
            // histogram. Each histogram series can then take its bin range from the pooled minimum
            // and maximum, so all series share the same bin edges.
            List<float> historange = new List<float>();


            stats stat_temp = new stats();

            try
            {
                // The product is the number of log/test pairs. For example, 5 logs with 8 tests is
                // 40 and is refused with a message, while 39 or fewer pairs go ahead.
                if (((listBox1.SelectedItems.Count) * (testSelDataGrid.Items.Count)) < 40)
                {
                    // While openDlg is set, the whole drawing block is skipped, so the call only
                    // clears the chart, the status bar and the statistics pane.
                    if (!openDlg)
                    {
                        // Series are removed from chartTemp only on request. Without clear, the
                        // new series are added beside whatever chartTemp already holds, unless
                        // chartTemp is chart1, which was cleared above.
                        if (clear)
                            chartTemp.Series.Clear();

                        // One FlowDocument collects a paragraph per drawn series in the order the
                        // series are drawn. It is reassigned to flowDoc2 after each paragraph, so
                        // the pane grows as the series are added.
                        FlowDocument doc2 = new FlowDocument();
                        doc2.FontFamily = new FontFamily("Garamond");
                        doc2.FontSize = 10;


                        // Chart types 1 to 3 run the per-pair loop below and add one series per
                        // pair. Types 4 and 5 each build a single series from two joined data
                        // sets.
                        if (chartType < 4)
                        {
                            // A selected row whose string form is {NewItemPlaceholder} is the
                            // DataGrid's blank new-row entry and holds no test. The method stops
                            // rather than trying to chart it.
                            if (testSelDataGrid.SelectedItems.Count > 0)
                            {
                                string temp = testSelDataGrid.SelectedItem.ToString();
                                if (temp == "{NewItemPlaceholder}")
                                    return;
                            }
                            // 2: Histogram over the entire range.
                            if (chartType == 2)
                            {
                                // Only an unzoomed histogram needs this pooling pass. It walks
                                // every log/test pair once to fill historange before any series is
                                // drawn, because each series' bin range depends on the values of
                                // all the pairs.
                                if (!zoomToLimits)
                                    foreach (logData ld in listBox1.SelectedItems)
                                    {
                                        foreach (headerData hd in testSelDataGrid.Items)
                                        {
                                            // The grid row's index is tried as a position in this
                                            // log's header list first. When that position is out
                                            // of range, or lands on a header with a different
                                            // tnum, the header is searched by tnum instead.
                                            headerData htemp = new headerData();
                                            if (hd.index < ld.headers.Count())
                                                htemp = ld.headers[hd.index];
                                            else
                                            {
                                                List<headerData> temp = new List<headerData>();
                                                temp = ld.headers.Where(header => header.tnum == hd.tnum).ToList();
                                                if (temp.Count > 0)
                                                    htemp = temp[0];
                                            }
                                            // If nothing with this tnum exists in the log, htemp
                                            // stays a freshly constructed headerData. Any
                                            // exception raised while filtering it is caught below,
                                            // so that pair simply adds no values to the pooled
                                            // range.
                                            if (htemp.tnum != hd.tnum)
                                            {
                                                //if the index didn't work, try searching for the tnum, it must be in here somewhere!
                                                List<headerData> temp = new List<headerData>();
                                                temp = ld.headers.Where(header => header.tnum == hd.tnum).ToList();
                                                if (temp.Count > 0)
                                                    htemp = temp[0];
                                            }
                                            List<float> vData = new List<float>();
                                            List<testData3> lTest3 = new List<testData3>();
                                            // A NaN on either x bound means no value limit, so the
                                            // filter accepts the whole double range.
                                            double xmin_temp = 0, xmax_temp = 0;
                                            if (!(Double.IsNaN(xmin)) && !(Double.IsNaN(xmax)))
                                            {
                                                xmin_temp = xmin;
                                                xmax_temp = xmax;
                                            }
                                            else
                                            {
                                                xmin_temp = Double.MinValue;
                                                xmax_temp = Double.MaxValue;
                                            }

                                            //for X axis = 0. has no histogram. Min/max are same does not draw
                                            if (xmax_temp - xmin_temp == 0)
                                            {
                                                // A zero-width window is replaced by the fixed
                                                // window -1 to 1. For example, xmin = xmax = 0 keeps
                                                // values from -1 to 1 inclusive.
                                                xmin_temp = -1;
                                                xmax_temp = 1;
                                            }

                                            try
                                            {
                                                // A part counts only if three conditions hold: its
                                                // device is not filtered out in the log's pdata, the
                                                // test result itself is not filtered, and its value
                                                // lies inside the window, inclusive at both ends.
                                                // part.index is the part's position in ld.pdata.
                                                lTest3 = htemp.testdata.Where(part => !ld.pdata[(int)part.index].filtered &&
                                                !part.testFiltered && part.value >= xmin_temp && part.value <= xmax_temp).ToList();
                                            }
                                            catch
                                            {
                                                // Any exception while filtering, for example an
                                                // index outside pdata, drops this pair from the
                                                // pooled range instead of aborting the whole chart.
                                                lTest3.Clear();
                                            }
                                            if (lTest3.Count > 0)
                                            {

                                                foreach (testData3 part_value in lTest3)
                                                {
                                                    float value = part_value.value;
                                                    // historange keeps the raw float values. Only its
                                                    // Max and Min are read later, when the bin range of
                                                    // each histogram series is chosen.
                                                    historange.Add(value);
                                                }
                                            }
                                        }
                                    }
                            }

                            // logSelIndex is the position of the current pair in stats_list. It
                            // advances together with i only for pairs that pass the header lookup,
                            // so stats_list[logSelIndex] is the entry added for the pair being
                            // drawn.
                            int logSelIndex = 0;
                            foreach (logData ld in listBox1.SelectedItems)
                            {
                                foreach (headerData hd in testSelDataGrid.Items)
                                {
                                    headerData htemp = new headerData();
                                    // This is the same lookup as in the pooling pass, except that
                                    // a test missing from this log is skipped with continue. A
                                    // skipped pair adds no statistics entry, advances neither
                                    // counter and uses no palette colour.
                                    if (hd.index < ld.headers.Count())
                                        htemp = ld.headers[hd.index];
                                    else
                                    {
                                        List<headerData> temp = new List<headerData>();
                                        temp = ld.headers.Where(header => header.tnum == hd.tnum).ToList();
                                        if (temp.Count > 0)
                                            htemp = temp[0];
                                        else
                                            continue;
                                    }

                                    if (htemp.tnum != hd.tnum)
                                    {
                                        //if the index didn't work, try searching for the tnum, it must be in here somewhere!
                                        List<headerData> temp = new List<headerData>();
                                        temp = ld.headers.Where(header => header.tnum == hd.tnum).ToList();
                                        if (temp.Count > 0)
                                            htemp = temp[0];
                                        else
                                            continue;
                                    }

                                    // vData receives the kept values for the statistics and the
                                    // histogram bins. chData is a window field and is replaced
                                    // with a new list for every pair, so each series keeps its own
                                    // ItemsSource.
                                    List<float> vData = new List<float>();
                                    List<testData3> lTest3 = new List<testData3>();
                                    chData = new List<chartData>();

                                    double xmin_temp = 0, xmax_temp = 0;

                                    // Line and scatter charts plot values against device number,
                                    // so xmin and xmax limit the device number here, as a
                                    // half-open range [xmin, xmax), and NaN values are dropped.
                                    // This filter has no local catch, so any exception goes to the
                                    // outer handlers.
                                    if (chartType == 1 || chartType == 3)
                                    {
                                        if (!(Double.IsNaN(xmin)) && !(Double.IsNaN(xmax)))
                                        {
                                            xmin_temp = xmin;
                                            xmax_temp = xmax;
                                        }
                                        else
                                        {
                                            xmin_temp = Double.MinValue;
                                            xmax_temp = Double.MaxValue;
                                        }

                                        lTest3 = htemp.testdata.Where(part => !ld.pdata[(int)part.index].filtered &&
                                                    !part.testFiltered && ld.pdata[(int)part.index].deviceNum >= xmin_temp
                                                    && ld.pdata[(int)part.index].deviceNum < xmax_temp && !float.IsNaN(part.value)).ToList();

                                    }
                                    else if (chartType == 2)
                                    {
                                        // For a histogram the x axis is the measured value, so the
                                        // same bounds limit part.value instead, inclusive at both
                                        // ends. NaN bounds and zero-width windows are handled by
                                        // the same rules as in the pooling pass.
                                        if (!(Double.IsNaN(xmin)) && !(Double.IsNaN(xmax)))
                                        {
                                            xmin_temp = xmin;
                                            xmax_temp = xmax;
                                        }
                                        else
                                        {
                                            xmin_temp = Double.MinValue;
                                            xmax_temp = Double.MaxValue;
                                        }

                                        //if X axis has no range, min/max are same does not draw
                                        if (xmax_temp - xmin_temp == 0)
                                        {
                                            xmin_temp = -1;
                                            xmax_temp = 1;
                                        }

                                        // An exception here leaves lTest3 as the empty list
                                        // created above. The pair then records a null statistics
                                        // entry and draws nothing.
                                        try
                                        {
                                            lTest3 = htemp.testdata.Where(part => !ld.pdata[(int)part.index].filtered &&
                                          !part.testFiltered && part.value >= xmin_temp && part.value <= xmax_temp).ToList();
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // Statistics come from the kept values only. For example,
                                    // values 1, 2 and 3 give mean 2, min 1, max 3, range 2 and
                                    // count 3.
                                    if (lTest3.Count > 0)
                                    {
                                        stat_temp = new stats();
                                        // vData keeps the order of htemp.testdata. The histogram
                                        // branch later bins these same values, so its counts
                                        // always describe the filtered data.
                                        vData = lTest3.Select(part => part.value).ToList();
                                        stat_temp.mean = vData.Average();
                                        stat_temp.min = vData.Min();
                                        stat_temp.max = vData.Max();
                                        stat_temp.range = stat_temp.max - stat_temp.min;
                                        stat_temp.count = vData.Count;

                                        List<double> sumList = new List<double>();

                                        // Resetting cSum for each pair makes each series' standard
                                        // deviation use only its own squared deviations.
                                        cSum = 0;

                                        //This goes to a datagrid to show data points
                                        foreach (testData3 d in lTest3)
                                        {
                                            // Each kept part yields a chartData point for the
                                            // series and a testData2 row for the data table. Both
                                            // record which part, header and log the value came
                                            // from.
                                            chartData cd = new chartData();
                                            testData2 td2 = new testData2();
                                            // The x coordinate comes from the log's part record,
                                            // the same deviceNum the device-number filter tested.
                                            // A float is greater than double.MaxValue only when it
                                            // is positive infinity, so the check below turns
                                            // +Infinity into double.MaxValue and leaves every
                                            // other value unchanged.
                                            cd.deviceNum = ld.pdata[(int)d.index].deviceNum;

                                            //Lush of data log will cause issue where data does not show on chart
                                            if (d.value > double.MaxValue)
                                                cd.value = double.MaxValue;
                                            else
                                                cd.value = d.value;

                                            cd.partIndex = (int)d.index;
                                            // headerIndex stores the matched header's own index,
                                            // which can differ from the grid row's index when the
                                            // tnum search found the header.
                                            cd.headerIndex = htemp.index;
                                            cd.lfIndex = ld.id;

                                            chData.Add(cd);
                                            // Adds the squared deviation from the mean computed
                                            // above. The values are summed into cSum for the
                                            // standard deviation taken after the loop.
                                            sumList.Add(Math.Pow(d.value - stat_temp.mean, 2));
                                            cSum = cSum + sumList[sumList.Count - 1];
                                            td2.tname = htemp.tName;
                                            td2.tnum = htemp.tnum;
                                            td2.result = d.testResult;
                                            td2.llim = htemp.ftLow;
                                            td2.ulim = htemp.ftHi;
                                            td2.units = htemp.units;
                                            td2.value = d.value;
                                            // dnum is written twice, and the device number taken
                                            // from the log's pdata is the value that is kept.
                                            td2.dnum = d.deviceNumber;
                                            td2.dnum = ld.pdata[(int)d.index].deviceNum;
                                            // pindex copies the part record's own index field,
                                            // while lindex and hindex store the log id and the
                                            // matched header index as unsigned numbers.
                                            td2.pindex = ld.pdata[(int)d.index].index;
                                            td2.lindex = (uint)ld.id;
                                            td2.hindex = (uint)htemp.index;
                                            // The table shows the log's user-given name when it is
                                            // set and not empty, otherwise the file name. The
                                            // title code further down checks userName only for
                                            // null.
                                            if (!string.IsNullOrEmpty(ld.userName))
                                                td2.lfile = ld.userName;
                                            else
                                                td2.lfile = ld.logFileName;

                                            // Rows go into tdatChart only while showData is set.
                                            // This method adds rows to tdatChart but never clears
                                            // it.
                                            if (showData)
                                                tdatChart.Add(td2);
                                        }
                                        // This is the sample standard deviation, dividing by n -
                                        // 1. For 1, 2 and 3 the squared deviations sum to 2, and
                                        // 2/2 gives a stdev of 1. A single point gives 0/0, which
                                        // is NaN.
                                        stat_temp.stdev = Math.Sqrt(cSum / (sumList.Count - 1));
                                        stats_list.Add(stat_temp);
                                    }
                                    else
                                        stats_list.Add(null);

                                    if (lTest3.Count > 0)
                                    {
                                        if (chartType == 1)
                                        {
                                            // Each drawn pair overwrites the chart title, so with
                                            // several pairs the last one decides it. The naming
                                            // branches below may replace this title again.
                                            chart1.Title = htemp.tnum + " " + htemp.tName;
                                            // The y bounds are cleared and then rebuilt. A NaN
                                            // bound means automatic. With zoomToLimits each side
                                            // is padded by 8% of |ymax - ymin|, so ymin 0 and ymax
                                            // 10 give an axis from -0.8 to 10.8.
                                            ly.Maximum = null;
                                            ly.Minimum = null;

                                            if (Double.IsNaN(ymax))
                                            {
                                                ly.Maximum = null;
                                            }
                                            else
                                            {
                                                if (zoomToLimits)
                                                    ly.Maximum = ymax + Math.Abs(ymax - ymin) * .08;
                                                else
                                                    ly.Maximum = ymax; //sets maxY
                                            }

                                            if (Double.IsNaN(ymin))
                                                ly.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits)
                                                    ly.Minimum = ymin - Math.Abs(ymax - ymin) * .08;
                                                else
                                                    ly.Minimum = ymin;//sets minY

                                                // Equal bounds would give the axis no height, so
                                                // both return to automatic. This check runs only
                                                // when ymin is a number.
                                                if ((ly.Maximum - ly.Minimum) == 0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }
                                            }

                                            LineSeries lineseries = new LineSeries();
                                            // Series naming depends on the selection shape:
                                            // several logs with one test, several logs with
                                            // several tests, or a single log. In the first and
                                            // last shapes, chart1.Title takes the log's user name
                                            // or, when that is null, its file name.
                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            {
                                                //User wants to plot multiple log files on the same chart:
                                                lineseries.Title = htemp.tnum + " " + htemp.tName;
                                                //Help fix issue where user name disappers when used at datalog name:
                                                if (ld.userName != null)
                                                    chart1.Title = ld.userName;
                                                else
                                                    chart1.Title = ld.logFileName;

                                                // log1 and test1 feed the pane paragraph built after
                                                // the series. log1 takes userName directly, so a
                                                // null user name gives an empty underlined first
                                                // line.
                                                log1 = ld.userName; //these are for text display in FlowDocument2
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                string tempLogName;
                                                int iTempTestCount = testSelDataGrid.Items.Count;
                                                if (ld.userName != null)
                                                    tempLogName = ld.userName;
                                                else
                                                    tempLogName = ld.logFileName;

                                                // The series title combines log name, tnum and test
                                                // name. For example, a log named A with test 12 Vdd
                                                // gives "A 12 Vdd".
                                                lineseries.Title =
                                                    tempLogName + " " + htemp.tnum + " " + htemp.tName;

                                                chart1.Title = logTitle;

                                                log1 = tempLogName;
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }
                                            else
                                            {
                                                //If only one log file is selected, use the tests as the seriesTitle:
                                                lineseries.Title = htemp.tnum + " " + htemp.tName;

                                                //Help fix issue where user name disappers when used at datalog name:
                                                if (ld.userName != null)
                                                    chart1.Title = ld.userName;
                                                else
                                                    chart1.Title = ld.logFileName;

                                                log1 = ld.userName; //these are for text display in FlowDocument2
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }

                                            // Points bind by property name: value on the y axis
                                            // and deviceNum on the x axis of each chartData.
                                            lineseries.DependentValuePath = "value";
                                            lineseries.IndependentValuePath = "deviceNum";

                                            // ItemsSource is the list created for this pair, so
                                            // later pairs replacing the chData field leave this
                                            // series' points untouched.
                                            lineseries.ItemsSource = chData; // actual data in here

                                            Style sLine = new Style(typeof(LineDataPoint));
                                            // The log's own colour is used only when fewer than
                                            // two tests are selected. Otherwise the series takes
                                            // the palette brush at i, which gives one colour per
                                            // pair.
                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count < 2)
                                                sLine.Setters.Add(new Setter(LineDataPoint.BackgroundProperty,
                                                    ld.seriesColor));
                                            else
                                                sLine.Setters.Add(new Setter(LineDataPoint.BackgroundProperty, sBrush[i]));

                                            // A null point template removes the markers from the
                                            // drawn series.
                                            if (dpNever)
                                                sLine.Setters.Add(new Setter(Control.TemplateProperty, null));
                                            else if (dpDynamic)
                                            {
                                                // In dynamic mode the markers are hidden when more
                                                // than maxDataPoints points fall in the count. For
                                                // example, 600 counted points with maxDataPoints 500
                                                // gives a series without markers. The x bounds
                                                // tested here are whatever lx holds from earlier
                                                // settings, while the y bounds were just set above.
                                                int iMinMaxDateCount = 0;
                                                // when all axis bounds are set, count only the points inside them
                                                if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null)
                                                {
                                                    iMinMaxDateCount = chData.Count;
                                                }
                                                else
                                                {
                                                    List<chartData> temp = new List<chartData>();
                                                    temp = chData.Where(values => (
                                                        (values.value >= ly.Minimum) &&
                                                        (values.value <= ly.Maximum) &&
                                                        (values.deviceNum >= lx.Minimum) &&
                                                        (values.deviceNum <= lx.Maximum)
                                                        )).ToList();

                                                    iMinMaxDateCount = temp.Count;
                                                }
                                                if (iMinMaxDateCount > maxDataPoints)
                                                    sLine.Setters.Add(new Setter(Control.TemplateProperty, null));
                                            }

                                            lineseries.DataPointStyle = sLine;

                                            // ly and lx are shared by all series, so every pair
                                            // reapplies orientation, titles and styles. The last
                                            // series drawn decides the axis title, here the test's
                                            // units.
                                            ly.Orientation = AxisOrientation.Y;
                                            ly.FontSize = axFontSize;
                                            ly.Title = htemp.units;

                                            Style sYTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sYTitle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sYTitle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            sYTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                                            ly.TitleStyle = sYTitle;

                                            Style sYLabel = new Style(typeof(AxisLabel));

                                            // Scientific labels are used when a y bound exceeds
                                            // ±1000, so 1500 shows as 1.500E+003. With automatic
                                            // (null) bounds both comparisons are false, and the
                                            // fixed format with three or four decimals is used, so
                                            // 1.2 shows as 1.200.
                                            if ((ly.Maximum > 1000) || (ly.Minimum < -1000))
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));

                                            sYLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sYLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sYLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                                            ly.AxisLabelStyle = sYLabel;

                                            // Every series on the chart points to the same ly, so
                                            // the values from all pairs are drawn on one shared
                                            // scale.
                                            lineseries.DependentRangeAxis = ly;

                                            lineseries.FontStyle = FontStyles.Normal;

                                            lx.Orientation = AxisOrientation.X;
                                            lx.Title = "Device Number";

                                            double axisMin, axisMax, axisDiff;

                                            // The x step follows this series' device-number
                                            // spread. A spread under 10 gives a tick per device,
                                            // for example devices 1 to 8. A spread under 20 gives
                                            // steps of 5, for example devices 1 to 15. Wider
                                            // spreads use automatic ticks.
                                            axisMin = chData.Select(parts => parts.deviceNum).Min();
                                            axisMax = chData.Select(parts => parts.deviceNum).Max();
                                            axisDiff = axisMax - axisMin;

                                            if (axisDiff < 10)
                                                lx.Interval = 1;
                                            else if (axisDiff < 20)
                                                lx.Interval = 5;
                                            else
                                                lx.Interval = null;


                                            if (axisDiff < 10)
                                                lx.Interval = 1;

                                            Style sXTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sXTitle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                                            sXTitle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                                            sXTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            lx.TitleStyle = sXTitle;

                                            Style sXLabel = new Style(typeof(AxisLabel));
                                            // Device numbers are labelled as whole numbers.
                                            sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                            sXLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sXLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sXLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            lx.AxisLabelStyle = sXLabel;

                                            if (showXAxisGridlines)
                                                lx.ShowGridLines = true;
                                            else
                                                lx.ShowGridLines = false;

                                            if (showYAxisGridlines)
                                                ly.ShowGridLines = true;
                                            else
                                                ly.ShowGridLines = false;

                                            // Clears any fixed y step so the value axis picks its
                                            // own steps for this series.
                                            ly.Interval = null;

                                            lineseries.IndependentAxis = lx;
                                            // A zero transition makes the series appear without
                                            // animation on every redraw.
                                            lineseries.TransitionDuration = TimeSpan.Zero;
                                            lineseries.IsSelectionEnabled = true;
                                            // Each call wires lineseries_SelectionChanged and
                                            // LineSeries_MouseDown to the newly created series,
                                            // one handler pair per series.
                                            lineseries.SelectionChanged += new SelectionChangedEventHandler(lineseries_SelectionChanged);
                                            chartTemp.Series.Add(lineseries);

                                            lineseries.MouseLeftButtonDown += new MouseButtonEventHandler(LineSeries_MouseDown);
                                        }
                                        else if (chartType == 3)
                                        {
                                            // Scatter charts repeat the line chart's title and
                                            // y-bound rules, including the 8% padding under
                                            // zoomToLimits and the reset of equal bounds.
                                            chart1.Title = htemp.tnum + " " + htemp.tName;
                                            ly.Maximum = null;
                                            ly.Minimum = null;

                                            if (Double.IsNaN(ymax))
                                            {
                                                ly.Maximum = null;
                                            }
                                            else
                                            {
                                                if (zoomToLimits)
                                                    ly.Maximum = ymax + Math.Abs(ymax - ymin) * .08;
                                                else
                                                    ly.Maximum = ymax; //sets maxY
                                            }

                                            if (Double.IsNaN(ymin))
                                                ly.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits)
                                                    ly.Minimum = ymin - Math.Abs(ymax - ymin) * .08;
                                                else
                                                    ly.Minimum = ymin;//sets minY

                                                if ((ly.Maximum - ly.Minimum) == 0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }
                                            }
                                            ScatterSeries sctSeries = new ScatterSeries();

                                            // With several logs and one test, each scatter series
                                            // is named after its log, and the pane's second line
                                            // shows only the test name. In the other two shapes
                                            // test1 is empty, so the pane shows just the series
                                            // title line.
                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            { //User wants to plot multiple log files on the same chart:
                                                if (ld.userName != null)
                                                {
                                                    sctSeries.Title = ld.userName;
                                                }
                                                else
                                                    sctSeries.Title = ld.logFileName;

                                                // log1 takes the series title here and again after
                                                // the series is added, so the pane's first line
                                                // matches the legend entry.
                                                log1 = sctSeries.Title.ToString(); //these are for text display in FlowDocument2
                                                test1 = htemp.tName;

                                                chart1.Title = htemp.tnum + " " + htemp.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                string tempLogName;
                                                int tempTestCount = testSelDataGrid.Items.Count;
                                                if (ld.userName != null)
                                                    tempLogName = ld.userName;
                                                else
                                                    tempLogName = ld.logFileName;

                                                sctSeries.Title = tempLogName + " " + htemp.tnum + " " + htemp.tName;

                                                chart1.Title = logTitle;

                                                log1 = (sctSeries.Title.ToString());
                                                test1 = "";
                                            }
                                            else
                                            {
                                                //If only one log file is selected, use the tests as the seriesTitle:
                                                sctSeries.Title = htemp.tnum + " " + htemp.tName;
                                                if (ld.userName != null)
                                                    chart1.Title = ld.userName;
                                                else
                                                    chart1.Title = ld.logFileName;

                                                log1 = (sctSeries.Title.ToString());
                                                test1 = "";
                                            }
                                            sctSeries.DependentValuePath = "value";
                                            sctSeries.IndependentValuePath = "deviceNum";
                                            sctSeries.ItemsSource = chData;

                                            Style sSct = new Style(typeof(ScatterDataPoint));
                                            // Point colour follows the same rule as the line
                                            // chart: the log's colour when fewer than two tests
                                            // are selected, otherwise the palette brush at i.
                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count < 2)
                                                sSct.Setters.Add(new Setter(ScatterDataPoint.BackgroundProperty,
                                                    ld.seriesColor));
                                            else
                                                sSct.Setters.Add(new Setter(ScatterDataPoint.BackgroundProperty, sBrush[i]));
                                            if (dpNever)
                                                sSct.Setters.Add(new Setter(Control.TemplateProperty, null));
                                            else if (dpDynamic)
                                            {
                                                // Unlike the line chart, going over maxDataPoints
                                                // here also shows a message box before the markers
                                                // are hidden, once for each scatter series that is
                                                // over the limit.
                                                int iMinMaxDateCount = 0;
                                                // when all axis bounds are set, count only the points inside them
                                                if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null)
                                                {
                                                    iMinMaxDateCount = chData.Count;
                                                }
                                                else
                                                {
                                                    List<chartData> temp = new List<chartData>();
                                                    temp = chData.Where(values => (
                                                        (values.value >= ly.Minimum) &&
                                                        (values.value <= ly.Maximum) &&
                                                        (values.deviceNum >= lx.Minimum) &&
                                                        (values.deviceNum <= lx.Maximum)
                                                        )).ToList();

                                                    iMinMaxDateCount = temp.Count;
                                                }
                                                if (iMinMaxDateCount > maxDataPoints)
                                                {
                                                    MessageBox.Show("Too many datapoints to show.  Try using different chart type.", "Charting Error", MessageBoxButton.OK);
                                                    sSct.Setters.Add(new Setter(Control.TemplateProperty, null));
                                                }

                                            }
                                            sctSeries.DataPointStyle = sSct;

                                            ly.Orientation = AxisOrientation.Y;
                                            ly.Title = htemp.units;

                                            Style sYTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sYTitle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sYTitle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            sYTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            ly.TitleStyle = sYTitle;

                                            Style sYLabel = new Style(typeof(AxisLabel));

                                            if ((ly.Maximum > 1000) || (ly.Minimum < -1000))
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                            sYLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sYLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sYLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            ly.AxisLabelStyle = sYLabel;

                                            sctSeries.DependentRangeAxis = ly;

                                            lx.Orientation = AxisOrientation.X;
                                            lx.Title = "Device Number";
                                            Style sXTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sXTitle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                                            sXTitle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                                            sXTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                                            lx.TitleStyle = sXTitle;

                                            Style sXLabel = new Style(typeof(AxisLabel));
                                            sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                            sXLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sXLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sXLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                                            lx.AxisLabelStyle = sXLabel;

                                            sctSeries.IndependentAxis = lx;
                                            sctSeries.IsSelectionEnabled = true;
                                            sctSeries.SelectionChanged += new SelectionChangedEventHandler(scatterseries_SelectionChanged);

                                            if (showXAxisGridlines)
                                                lx.ShowGridLines = true;
                                            else
                                                lx.ShowGridLines = false;

                                            if (showYAxisGridlines)
                                                ly.ShowGridLines = true;
                                            else
                                                ly.ShowGridLines = false;

                                            chartTemp.Series.Add(sctSeries);

                                            log1 = sctSeries.Title.ToString();


                                        }
                                        else if (chartType == 2)
                                        {
                                            // On a histogram the x axis carries values, so its
                                            // bounds come from xmin and xmax. Any exception from
                                            // clearing the old lx bounds is swallowed so the
                                            // rebuild below still runs.
                                            try
                                            {
                                                lx.Maximum = null;
                                                lx.Minimum = null;
                                            }
                                            catch
                                            {
                                            }
                                            if (Double.IsNaN(xmax))
                                            {
                                                lx.Maximum = null;
                                            }
                                            else
                                            {
                                                // Under zoomToLimits the axis is padded by 8% of the
                                                // window width on each side, so xmin 2 and xmax 4
                                                // give 1.84 to 4.16. xmax is padded only while it is
                                                // below float.MaxValue, and xmin only inside the
                                                // range tested below; outside them the bound is
                                                // automatic. Without zoom the bounds are used as
                                                // given.
                                                if (zoomToLimits)
                                                {
                                                    if (xmax < float.MaxValue)
                                                        lx.Maximum = xmax + Math.Abs(xmax - xmin) * .08;
                                                    else
                                                        lx.Maximum = null;
                                                }

                                                else
                                                    lx.Maximum = xmax; //sets maxX
                                            }

                                            if (Double.IsNaN(xmin))
                                                lx.Minimum = null;
                                            else
                                            {
                                                if (zoomToLimits)
                                                {
                                                    if (xmin < 3.4e+34 && xmin > float.MinValue)
                                                        lx.Minimum = xmin - Math.Abs(xmax - xmin) * .08;
                                                    else
                                                        lx.Minimum = null;
                                                }
                                                else
                                                    lx.Minimum = xmin;//sets minX

                                                // Equal x bounds return both bounds to automatic.
                                                // This check runs only when xmin is a number.
                                                if ((lx.Maximum - lx.Minimum) == 0)
                                                {
                                                    lx.Minimum = null;
                                                    lx.Maximum = null;
                                                }
                                            }

                                            //Rebuild:
                                            List<double> listResults = new List<double>();

                                            List<chartDataHisto> histotest = new List<chartDataHisto>();
                                            histotest.Clear();
                                            List<double> binwidths = new List<double>();
                                            List<int> bincount = new List<int>();
                                            // tempResultsCount is created with capacity numBins
                                            // but empty. The loop below adds one zero per bin, so
                                            // tempResultsCount[x] can be used only after that
                                            // loop.
                                            List<int> tempResultsCount = new List<int>(numBins);
                                            double min2, max2, range, binwidth;
                                            // This sets the top of the bin range. With no xmax, it
                                            // starts from this pair's maximum, which both choices
                                            // give because stat_temp.max is vData.Max(). It is
                                            // then replaced by the pooled historange maximum when
                                            // the pooling pass collected values, so unzoomed
                                            // histograms of different pairs share one range.
                                            if (Double.IsNaN(xmax))
                                            {
                                                if (showStats)
                                                    max2 = stats_list[logSelIndex].max;
                                                else
                                                    max2 = vData.Max();
                                                if (historange.Count > 0)
                                                    max2 = historange.Max();
                                            }
                                            else
                                                max2 = xmax;

                                            // The bottom of the range follows the same rule, using
                                            // minimums. When xmin is given, it is used directly.
                                            if (Double.IsNaN(xmin))
                                            {
                                                if (showStats)
                                                    min2 = stats_list[logSelIndex].min;
                                                else
                                                    min2 = vData.Min();
                                                if (historange.Count > 0)
                                                    min2 = historange.Min();
                                            }
                                            else
                                                min2 = xmin;


                                            // A zero range would give zero-width bins, so it is
                                            // widened by 1 on each side. For example, every value
                                            // 3 gives bins spanning 2 to 4.
                                            range = max2 - min2;
                                            if (range == 0)
                                            {
                                                min2 = min2 - 1;
                                                max2 = max2 + 1;
                                                range = max2 - min2;
                                            }
                                            // Without zoom the range grows by 5% while min2 stays
                                            // put, which adds room only above the largest value.
                                            // For example, 0 to 10 becomes a range of 10.5.
                                            if (!zoomToLimits)
                                                range = range * 1.05;

                                            binwidth = range / numBins;
                                            if (binwidth == 0)
                                                binwidth = 1;

                                            // Each entry is a bin centre. Range 10.5 with 10 bins
                                            // gives binwidth 1.05 and centres 0.525, 1.575 and so
                                            // on up to 9.975.
                                            for (double bin = 0; bin < numBins; bin++)
                                            {
                                                binwidths.Add(min2 + binwidth * (bin + 0.5));
                                                tempResultsCount.Add(0);
                                            }

                                            // Each value is counted in the bin whose interval
                                            // (centre - w/2, centre + w/2] holds it. The first bin
                                            // also takes values equal to min2, and the last bin
                                            // anything up to max2. With min2 0, max2 10 and 10
                                            // bins of width 1, the value 0 falls in bin 0 through
                                            // the min2 rule, and 1 falls in bin 0 but not bin 1.
                                            // Values outside the range are not counted.
                                            for (int k = 0; k < vData.Count(); k++)
                                            {
                                                float tempResult = vData[k];

                                                for (int x = 0; x < numBins; x++)
                                                {
                                                    if ((tempResult <= binwidths[x] + 0.5 * binwidth || (x == numBins - 1 && tempResult <= max2)) &&
                                                        (tempResult > binwidths[x] - 0.5 * binwidth || (x == 0 && tempResult >= min2)))
                                                    {
                                                        tempResultsCount[x]++;
                                                    }
                                                }

                                            }

                                            // histotest gets exactly numBins entries, in bin order
                                            // from the lowest centre upward.
                                            for (int x = 0; x < numBins; x++)
                                            {
                                                chartDataHisto chtemp = new chartDataHisto();

                                                chtemp.bin = binwidths[x];
                                                chtemp.count = tempResultsCount[x];
                                                histotest.Add(chtemp);
                                            }

                                            // Column naming follows the same three selection
                                            // shapes as the line chart.
                                            ColumnSeries cseries = new ColumnSeries();

                                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                            {
                                                //User wants to plot multiple log files on the same chart:
                                                cseries.Title = htemp.tnum + " " + htemp.tName;
                                                //Help fix issue where user name disappers when used at datalog name:
                                                if (ld.userName != null)
                                                    chart1.Title = ld.userName;
                                                else
                                                    chart1.Title = ld.logFileName;

                                                log1 = ld.userName; //these are for text display in FlowDocument2
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }
                                            else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count > 1)
                                            {
                                                string tempLogName;
                                                int tempTestCount = testSelDataGrid.Items.Count;
                                                if (ld.userName != null)
                                                    tempLogName = ld.userName;
                                                else
                                                    tempLogName = ld.logFileName;

                                                cseries.Title = tempLogName + " " + htemp.tnum + " " + htemp.tName;

                                                chart1.Title = logTitle;

                                                log1 = tempLogName;
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }
                                            else
                                            {
                                                //If only one log file is selected, use the tests as the seriesTitle:
                                                cseries.Title = htemp.tnum + " " + htemp.tName;
                                                if (ld.userName != null)
                                                    chart1.Title = ld.userName;
                                                else
                                                    chart1.Title = ld.logFileName;
                                                log1 = ld.userName; //these are for text display in FlowDocument2
                                                test1 = htemp.tnum + " " + htemp.tName;
                                            }

                                            // Columns bind to chartDataHisto, with count on the y
                                            // axis and the bin centre on the x axis.
                                            cseries.DependentValuePath = "count";
                                            cseries.IndependentValuePath = "bin";
                                            cseries.ItemsSource = histotest;

                                            // The palette is refreshed from the application object
                                            // before it is indexed at i.
                                            sBrush = ((App)Application.Current).sBrush;

                                            Style sCol = new Style(typeof(ColumnDataPoint));

                                            if (ld.seriesColor != null && testSelDataGrid.Items.Count < 2)
                                                sCol.Setters.Add(new Setter(ColumnDataPoint.BackgroundProperty,
                                                    ld.seriesColor));
                                            else
                                            {
                                                sCol.Setters.Add(new Setter(ColumnDataPoint.BackgroundProperty, sBrush[i]));

                                            }
                                            cseries.DataPointStyle = sCol;

                                            ly.Orientation = AxisOrientation.Y;
                                            ly.Title = "Count";
                                            ly.FontSize = axFontSize;

                                            Style sYTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sYTitle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sYTitle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            sYTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            ly.TitleStyle = sYTitle;

                                            Style sYLabel = new Style(typeof(AxisLabel));
                                            // Count labels are whole numbers. The switch to
                                            // scientific form looks at the shared y bounds as they
                                            // stand at this point.
                                            if ((ly.Maximum > 1000) || (ly.Minimum < -1000))
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                            else
                                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));

                                            sYLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            sYLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sYLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));

                                            ly.AxisLabelStyle = sYLabel;

                                            // The y step is a tenth of the tallest bin, rounded. A
                                            // result below 1 becomes 1 and one above 2 becomes
                                            // automatic, so only 1, 2 or automatic remain. For
                                            // example, a tallest bin of 4 gives 0 and then 1; 18
                                            // gives 2; 25 gives 2.5, which Math.Round takes to the
                                            // even 2; 40 gives 4 and then automatic.
                                            ly.Interval = Convert.ToDouble(Math.Round(tempResultsCount.Max() / 10.0));

                                            if (ly.Interval < 1)
                                            {
                                                ly.Interval = 1;
                                            }
                                            else if (ly.Interval > 2)
                                            {
                                                ly.Interval = null;
                                            }

                                            cseries.DependentRangeAxis = ly;

                                            lx.Orientation = AxisOrientation.X;
                                            // On a histogram the x axis carries the test's units,
                                            // and the y axis carries the count.
                                            lx.Title = htemp.units;
                                            lx.FontSize = axFontSize;

                                            Style sXTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                            sXTitle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sXTitle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                            sXTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                                            lx.TitleStyle = sXTitle;

                                            Style sXLabel = new Style(typeof(AxisLabel));
                                            //Use exponent labels if the bins or the axis go beyond +/-1000000
                                            double temp_Maximum = histotest.Select(data => data.bin).Max();
                                            double temp_Minimum = histotest.Select(data => data.bin).Min();

                                            // Exponent labels have two decimals, so 2500000 shows
                                            // as 2.50e+006. Otherwise up to four decimals are
                                            // shown, so 1.23456 shows as 1.2346. ActualMaximum and
                                            // ActualMinimum reflect the axis range already in
                                            // effect before this series is added.
                                            if ((temp_Maximum > 1000000 || temp_Minimum < -1000000) || (lx.ActualMaximum > 1000000 ||
                                                lx.ActualMaximum < -1000000 || lx.ActualMinimum < -1000000 || lx.ActualMinimum > 1000000))

                                                sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:e2}"));

                                            else

                                                sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.####}"));

                                            sXLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                            sXLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                            sXLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                                            lx.AxisLabelStyle = sXLabel;

                                            lx.AxisLabelStyle = sXLabel;

                                            cseries.IndependentAxis = lx;
                                            cseries.TransitionDuration = TimeSpan.Zero;


                                            if (showXAxisGridlines)
                                                lx.ShowGridLines = true;
                                            else
                                                lx.ShowGridLines = false;

                                            if (showYAxisGridlines)
                                                ly.ShowGridLines = true;
                                            else
                                                ly.ShowGridLines = false;

                                            chartTemp.Series.Add(cseries);

                                            // The heading above the chart lists the selected
                                            // tests. With several tests it joins them with " + "
                                            // and shrinks the font from 18 by 10% per test, down
                                            // to a floor of 6. For example, three tests give 18 ×
                                            // 0.9³ ≈ 13.1, and eleven or more give 6.
                                            int iStatFont = 18;   //font size
                                            int iStatFontMin = 6;//minimum smallest size text

                                            if (testSelDataGrid.Items.Count == 1)
                                            {
                                                textBlock1.FontSize = iStatFont;
                                                textBlock1.Text = ((headerData)testSelDataGrid.Items[0]).tnum + " " + ((headerData)testSelDataGrid.Items[0]).tName;
                                            }
                                            else if (testSelDataGrid.Items.Count > 1)
                                            {
                                                //Reduce Font by 10 percent for each file selected
                                                double temp_stat_font = iStatFont;
                                                textBlock1.FontSize = iStatFont;
                                                textBlock1.Text = "";
                                                textBlock1.TextWrapping = TextWrapping.Wrap;
                                                int k = 0;
                                                foreach (headerData header in testSelDataGrid.Items)
                                                {
                                                    if (k > 0)
                                                        textBlock1.Text += " + ";
                                                    textBlock1.Text += header.tnum + " " + header.tName;
                                                    temp_stat_font *= 0.9;
                                                    if (temp_stat_font < iStatFontMin)
                                                        temp_stat_font = iStatFontMin;
                                                    k++;
                                                }
                                                textBlock1.FontSize = temp_stat_font;
                                            }

                                            // The pane paragraph opens with log1 underlined,
                                            // followed by the test line when test1 is not empty.
                                            // Both lines use the same colour choice as the series:
                                            // the palette brush at i unless the log has its own
                                            // colour and only one test is selected.
                                            Paragraph logTest = new Paragraph();
                                            Run logName = new Run(log1 + '\n');
                                            logName.TextDecorations = TextDecorations.Underline;

                                            logName.FontStyle = FontStyles.Normal;
                                            if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1)
                                                logName.Foreground = sBrush[i];
                                            else
                                                logName.Foreground = ld.seriesColor;
                                            logTest.Inlines.Add(logName);

                                            if (test1.Count() > 0)
                                            {
                                                Run testName = new Run(test1 + '\n');

                                                testName.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1)
                                                    testName.Foreground = sBrush[i];
                                                else
                                                    testName.Foreground = ld.seriesColor;
                                                logTest.Inlines.Add(testName);
                                            }

                                            // With showStats, the paragraph lists this pair's
                                            // statistics from stats_list in G6 format, which keeps
                                            // six significant digits, so 3.14159265 shows as
                                            // 3.14159. The header's low and high limits ftLow and
                                            // ftHi follow.
                                            if (showStats)
                                            {
                                                logTest.Inlines.Add(new Run("Mean : " + stats_list[logSelIndex].mean.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("STDEV : " + stats_list[logSelIndex].stdev.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Minimum : " + stats_list[logSelIndex].min.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Maximum : " + stats_list[logSelIndex].max.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Range : " + stats_list[logSelIndex].range.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Count : " + stats_list[logSelIndex].count.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("llim : " + htemp.ftLow.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Ulim : " + htemp.ftHi.ToString("G6") + '\n' + '\n'));
                                            }

                                            // The shared document is reassigned after each
                                            // paragraph, so flowDoc2 shows every pair added so
                                            // far.
                                            doc2.Blocks.Add(logTest);
                                            flowDoc2.Document = doc2;
                                        }

                                        // Line and scatter charts build the same heading and pane
                                        // paragraph after their series, while the histogram did
                                        // this inside its own branch.
                                        if (chartType != 2)
                                        {
                                            int iStatFont = 18;   //font size
                                            int iStatFontMin = 6;//minimum smallest size text

                                            if (testSelDataGrid.Items.Count == 1)
                                            {
                                                textBlock1.FontSize = iStatFont;
                                                textBlock1.Text = ((headerData)testSelDataGrid.Items[0]).tnum + " " + ((headerData)testSelDataGrid.Items[0]).tName;
                                            }
                                            else if (testSelDataGrid.Items.Count > 1)
                                            {
                                                //Reduce Font by 10 percent for each file selected
                                                double temp_stat_font = iStatFont;
                                                textBlock1.FontSize = iStatFont;
                                                textBlock1.Text = "";
                                                textBlock1.TextWrapping = TextWrapping.Wrap;
                                                int k = 0;
                                                foreach (headerData header in testSelDataGrid.Items)
                                                {
                                                    if (k > 0)
                                                        textBlock1.Text += " + ";
                                                    textBlock1.Text += header.tnum + " " + header.tName;
                                                    temp_stat_font *= 0.9;
                                                    if (temp_stat_font < iStatFontMin)
                                                        temp_stat_font = iStatFontMin;
                                                    k++;
                                                }
                                                textBlock1.FontSize = temp_stat_font;
                                            }

                                            Paragraph logTest = new Paragraph();


                                            Run logName = new Run(log1 + '\n');
                                            logName.TextDecorations = TextDecorations.Underline;
                                            logName.FontStyle = FontStyles.Normal;
                                            if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1)
                                                logName.Foreground = sBrush[i];
                                            else
                                                logName.Foreground = ld.seriesColor;

                                            logTest.Inlines.Add(logName);

                                            // Count() here counts characters, so the empty test1
                                            // of two scatter shapes leaves the paragraph with only
                                            // its underlined first line.
                                            if (test1.Count() > 0)
                                            {
                                                Run testName = new Run(test1 + '\n');

                                                testName.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.Items.Count > 1)
                                                    testName.Foreground = sBrush[i];
                                                else
                                                    testName.Foreground = ld.seriesColor;

                                                logTest.Inlines.Add(testName);
                                            }

                                            if (showStats)
                                            {
                                                logTest.Inlines.Add(new Run("Mean : " + stats_list[logSelIndex].mean.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("STDEV : " + stats_list[logSelIndex].stdev.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Minimum : " + stats_list[logSelIndex].min.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Maximum : " + stats_list[logSelIndex].max.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Range : " + stats_list[logSelIndex].range.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Count : " + stats_list[logSelIndex].count.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("llim : " + htemp.ftLow.ToString("G6") + '\n'));
                                                logTest.Inlines.Add(new Run("Ulim : " + htemp.ftHi.ToString("G6") + '\n' + '\n'));
                                            }

                                            doc2.Blocks.Add(logTest);
                                            flowDoc2.Document = doc2;
                                        }
                                    }
                                    // Both counters move together, which keeps the stats_list
                                    // position and the palette index in step. openDlg is cleared
                                    // once a pair has been handled.
                                    logSelIndex++;
                                    i++;
                                    openDlg = false;
                                }
                                j++;
                            }
                        }
                        else if (chartType == 4)
                        {
                            // X-vs-Y pairs two data sets point by point. The x list holds one
                            // set's values and the y list the other's, matched either by part (one
                            // log, two tests) or by device number (two logs, one test).
                            List<float> xData = new List<float>();
                            List<float> yData = new List<float>();
                            // chDataXY is a window field shared by the X-vs-Y and delta charts,
                            // and it is emptied before it is refilled.
                            chDataXY.Clear();
                            List<string> yLabels = new List<string>();
                            List<string> xLabels = new List<string>();
                            if (listBox1.SelectedItems.Count + testSelDataGrid.Items.Count > 3)
                            {
                                MessageBox.Show("Please limit selected combinations to 2 for X vs. Y chart", "File Selection Error", MessageBoxButton.OK);
                                return;
                            }

                            if (listBox1.SelectedItems.Count > 0)
                            {
                                if (listBox1.SelectedItems.Count == 1)
                                {
                                    logData ld = (logData)listBox1.SelectedItem;
                                    if (testSelDataGrid.Items.Count > 1)
                                    {
                                        // With one log, the first and last grid tests are joined
                                        // on part index, so each point pairs two results of the
                                        // same part. Only parts not filtered in this log's pdata
                                        // are kept, and the test data comes from the grid rows
                                        // themselves.
                                        var pairs = ((headerData)testSelDataGrid.Items[0]).testdata.Where(
                                        values => (!ld.pdata[(int)values.index].filtered))
                                            .Join(((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).testdata,
                                            values => values.index, values => values.index, (xv, yv) => new { xv, yv }).ToList();
                                        xData = pairs.Select(values => values.xv.value).ToList();
                                        yData = pairs.Select(values => values.yv.value).ToList();
                                    }
                                }
                                else if (listBox1.SelectedItems.Count > 1)
                                {
                                    // With several logs, the last grid test is read at the same
                                    // header position in the first and last selected logs. Each
                                    // side drops its filtered parts, and the two sides are joined
                                    // on device number. As with any inner join, a device number
                                    // appearing twice on both sides yields four pairs, and
                                    // unmatched devices are dropped.
                                    logData ld1 = (logData)listBox1.SelectedItems[0];
                                    logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                    int indexTemp = ((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).index;
                                    var pairs = ld1.headers[indexTemp].testdata
                                        .Where(values => (!ld1.pdata[(int)values.index].filtered))
                                        .Join(ld2.headers[indexTemp].testdata.Where(values => (!ld2.pdata[(int)values.index].filtered)),
                                        values => ld1.pdata[(int)values.index].deviceNum, values => ld2.pdata[(int)values.index].deviceNum, (xv, yv) => new { xv, yv }).ToList();
                                    xData = pairs.Select(values => values.xv.value).ToList();
                                    yData = pairs.Select(values => values.yv.value).ToList();
                                }
                            }
                            else
                            {
                                //no logs selected, stop
                                return;
                            }

                            // xData and yData come from the same join and have equal length, so
                            // each chartDataXY gets both coordinates. A point beyond the end of
                            // yData would keep its default values.
                            int iPData = 0;
                            foreach (float x in xData)
                            {
                                float num = x;
                                chartDataXY pd = new chartDataXY();
                                if (iPData < yData.Count)
                                {
                                    pd.xaxis = xData[iPData];
                                    pd.yaxis = yData[iPData];
                                }
                                chDataXY.Add(pd);
                                iPData++;
                            }
                            // If the join produced nothing, test stays empty. The later test[1]
                            // lookup then throws ArgumentOutOfRangeException, which the outer
                            // handler turns into a silent return before the series is added.
                            List<stats> test = new List<stats>();

                            // The first entry describes the x set and the second the y set. Both
                            // use the population standard deviation, dividing by n, so 1, 2 and 3
                            // give sqrt(2/3) ≈ 0.816. This differs from the n - 1 used for line,
                            // scatter and histogram statistics.
                            if (xData.Count > 0 && yData.Count > 0)
                            {
                                stats temp = new stats();
                                temp.mean = xData.Average();
                                temp.min = xData.Min();
                                temp.max = xData.Max();
                                temp.range = temp.max - temp.min;
                                temp.count = xData.Count();
                                List<double> sumList = new List<double>();
                                foreach (float num in xData)
                                {
                                    sumList.Add(Math.Pow(num - temp.mean, 2));
                                    cSum = cSum + sumList[sumList.Count - 1];
                                }
                                temp.stdev = Math.Sqrt(cSum / sumList.Count());
                                test.Add(temp);

                                stats temp2 = new stats();
                                temp2.mean = yData.Average();
                                temp2.min = yData.Min();
                                temp2.max = yData.Max();
                                temp2.range = temp2.max - temp2.min;
                                temp2.count = yData.Count();
                                List<double> sumList2 = new List<double>();
                                cSum = 0;
                                foreach (float num in yData)
                                {
                                    sumList2.Add(Math.Pow(num - temp2.mean, 2));
                                    cSum = cSum + sumList2[sumList2.Count - 1];
                                }
                                temp2.stdev = Math.Sqrt(cSum / sumList2.Count());
                                test.Add(temp2);
                            }

                            string xLabel = "";
                            string yLabel = "";
                            // The chart title and the heading come from the first grid test. The
                            // axis titles are built below for each selection shape.
                            headerData htemp = new headerData();
                            htemp = (headerData)testSelDataGrid.Items[0];

                            ScatterSeries sctSeries = new ScatterSeries();
                            chart1.Title = htemp.tnum + " " + htemp.tName;
                            ly.Maximum = null;
                            ly.Minimum = null;

                            if (Double.IsNaN(ymax))
                            {
                                ly.Maximum = null;
                            }
                            else
                            {
                                if (zoomToLimits)
                                    ly.Maximum = ymax + Math.Abs(ymax - ymin) * .08;
                                else
                                    ly.Maximum = ymax; //sets maxY
                            }

                            if (Double.IsNaN(ymin))
                                ly.Minimum = null;
                            else
                            {
                                if (zoomToLimits)
                                    ly.Minimum = ymin - Math.Abs(ymax - ymin) * .08;
                                else
                                    ly.Minimum = ymin;//sets minY

                                if ((ly.Maximum - ly.Minimum) == 0)
                                {
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                }
                            }

                            ly.Interval = null;

                            // Two logs with one test: both headers are the single grid row, so the
                            // title reads "test vs. test". The axis titles and pane labels carry
                            // the user names of the first two selected logs.
                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                            {
                                headerData htemp2 = new headerData();
                                htemp2 = (headerData)testSelDataGrid.Items[0];
                                headerData htemp1 = new headerData();
                                htemp1 = (headerData)testSelDataGrid.Items[0];
                                sctSeries.Title = htemp1.tnum + " " + htemp1.tName + " vs. " + htemp2.tnum + " " + htemp2.tName;
                                chart1.Title = sctSeries.Title;
                                xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                xLabels.Add(((logData)listBox1.SelectedItems[1]).userName);
                                yLabels.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                                yLabels.Add(htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units);
                                sctSeries.Title = chart1.Title;
                                xLabel = ((logData)listBox1.SelectedItems[0]).userName;
                                yLabel = ((logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1]).userName;
                                xLabel += " : " + htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units;
                                yLabel += " : " + htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units;

                            }
                            else
                            {
                                // One log with two tests: the series title puts the second test
                                // first, in the form y versus x.
                                headerData htemp1 = new headerData();
                                htemp1 = (headerData)testSelDataGrid.Items[0];
                                headerData htemp2 = new headerData();
                                htemp2 = (headerData)testSelDataGrid.Items[1];
                                sctSeries.Title = htemp2.tnum + " " + htemp2.tName + " vs. " + htemp1.tnum + " " + htemp1.tName;
                                chart1.Title = sctSeries.Title;
                                xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                yLabels.Add(htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units);
                                yLabels.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                                sctSeries.Title = chart1.Title;
                                xLabel = htemp1.tName;
                                yLabel = htemp2.tName;

                                xLabel += " : " + htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units;
                                yLabel += " : " + htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units;
                            }
                            // The heading set here is replaced by the series title when both
                            // statistic sets exist.
                            textBlock1.Text = htemp.tnum + " " + htemp.tName + " : " + htemp.units;
                            // Points bind xaxis and yaxis of each chartDataXY. Unlike the line
                            // chart, x here is the first set's value, not a device number.
                            sctSeries.DependentValuePath = "yaxis";
                            sctSeries.IndependentValuePath = "xaxis";
                            sctSeries.ItemsSource = chDataXY;

                            Style sSct = new Style(typeof(ScatterDataPoint));

                            // i is still 0 here because the pair loop did not run, so the series
                            // uses the first palette brush.
                            sSct.Setters.Add(new Setter(ScatterDataPoint.BackgroundProperty, sBrush[i]));

                            sctSeries.DataPointStyle = sSct;

                            ly.Orientation = AxisOrientation.Y;
                            ly.Title = yLabel;

                            Style sYTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            sYTitle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            sYTitle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            sYTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                            ly.TitleStyle = sYTitle;

                            Style sYLabel = new Style(typeof(AxisLabel));

                            // Label formats are chosen from the data rather than the axis. The y
                            // labels switch to two-decimal scientific form when the y set goes
                            // past ±1000, so 2500 shows as 2.50E+003.
                            if ((test[1].max > 1000) || (test[1].min < -1000))
                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            else
                                sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));

                            sYLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            sYLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            sYLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                            ly.AxisLabelStyle = sYLabel;

                            sctSeries.DependentRangeAxis = ly;

                            lx.Orientation = AxisOrientation.X;
                            lx.Title = xLabel;
                            Style sXTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            sXTitle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                            sXTitle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                            sXTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                            lx.TitleStyle = sXTitle;

                            Style sXLabel = new Style(typeof(AxisLabel));
                            // The x labels apply the same ±1000 rule to the statistics of the x
                            // set.
                            if ((test[0].max > 1000) || (test[0].min < -1000))
                                sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            else
                                sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            sXLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            sXLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            sXLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                            lx.AxisLabelStyle = sXLabel;

                            sctSeries.IndependentAxis = lx;

                            if (showXAxisGridlines)
                                lx.ShowGridLines = true;
                            else
                                lx.ShowGridLines = false;

                            if (showYAxisGridlines)
                                ly.ShowGridLines = true;
                            else
                                ly.ShowGridLines = false;
                            chartTemp.Series.Add(sctSeries);
                            log1 = sctSeries.Title.ToString();
                            // Two pane paragraphs follow: the first for the x set in sBrush[0],
                            // the second for the y set in sBrush[1]. Each is headed by a log name
                            // from xLabels and a test line from yLabels.
                            if (test.Count == 2)
                            {
                                for (int x = 0; x < 2; x++)
                                {
                                    textBlock1.Text = log1;
                                    Paragraph logTest = new Paragraph();
                                    Run logName = new Run(xLabels[x] + '\n');
                                    logName.TextDecorations = TextDecorations.Underline;
                                    logName.FontStyle = FontStyles.Normal;
                                    logName.Foreground = sBrush[x];
                                    logTest.Inlines.Add(logName);

                                    Run testName = new Run(yLabels[x] + '\n');
                                    testName.FontStyle = FontStyles.Normal;
                                    testName.Foreground = sBrush[x];
                                    logTest.Inlines.Add(testName);

                                    if (showStats)
                                    {
                                        logTest.Inlines.Add(new Run("Mean : " + test[x].mean.ToString("G6") + '\n'));
                                        logTest.Inlines.Add(new Run("STDEV : " + test[x].stdev.ToString("G6") + '\n'));
                                        logTest.Inlines.Add(new Run("Minimum : " + test[x].min.ToString("G6") + '\n'));
                                        logTest.Inlines.Add(new Run("Maximum : " + test[x].max.ToString("G6") + '\n'));
                                        logTest.Inlines.Add(new Run("Range : " + test[x].range.ToString("G6") + '\n'));
                                        logTest.Inlines.Add(new Run("Count : " + test[x].count.ToString("G6") + '\n'));
                                    }

                                    doc2.Blocks.Add(logTest);
                                    flowDoc2.Document = doc2;
                                }
                            }
                        }
                        else if (chartType == 5)
                        {
                            // Delta needs two data sets. After the earlier count check this always
                            // holds, with either several logs or several tests selected.
                            if ((listBox1.SelectedItems.Count > 1) || (testSelDataGrid.Items.Count > 1))
                            {
                                List<int> xData = new List<int>();
                                List<float> yData = new List<float>();
                                List<float> yData1 = new List<float>();
                                List<float> yDataDiff = new List<float>();
                                chDataXY.Clear();
                                List<string> yLabels = new List<string>();
                                List<string> xLabels = new List<string>();

                                if (listBox1.SelectedItems.Count > 0)
                                {
                                    if (listBox1.SelectedItems.Count == 1)
                                    {
                                        logData ld = (logData)listBox1.SelectedItem;
                                        if (testSelDataGrid.Items.Count > 1)
                                        {
                                            // One log: the first and last grid tests are joined on
                                            // part index as in X-vs-Y, and x takes the first
                                            // test's deviceNumber. Each delta is the last test
                                            // minus the first, so 1.2 followed by 1.5 gives 0.3.
                                            var pairs = ((headerData)testSelDataGrid.Items[0]).testdata.Where(
                                            values => (!ld.pdata[(int)values.index].filtered))
                                                .Join(((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).testdata,
                                                values => values.index, values => values.index, (xv, yv) => new { xv, yv }).ToList();
                                            xData = pairs.Select(values => values.xv.deviceNumber).ToList();
                                            yData1 = pairs.Select(values => values.xv.value).ToList();
                                            yData = pairs.Select(values => values.yv.value).ToList();
                                            int iDiff = 0;
                                            foreach (float num in yData1)
                                            {
                                                try
                                                {
                                                    float diff = yData[iDiff] - num;
                                                    yDataDiff.Add(diff);
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                                iDiff++;
                                            }
                                        }
                                    }
                                    else if (listBox1.SelectedItems.Count > 1)
                                    {
                                        // Several logs: the same header position is joined across
                                        // the first and last logs by device number. Each delta is
                                        // the last log's value minus the first log's value for the
                                        // same device.
                                        logData ld1 = (logData)listBox1.SelectedItems[0];
                                        logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                        int indexTemp = ((headerData)testSelDataGrid.Items[testSelDataGrid.Items.Count - 1]).index;
                                        var pairs = ld1.headers[indexTemp].testdata
                                            .Where(values => (!ld1.pdata[(int)values.index].filtered))
                                            .Join(ld2.headers[indexTemp].testdata.Where(values => (!ld2.pdata[(int)values.index].filtered)),
                                            values => ld1.pdata[(int)values.index].deviceNum, values => ld2.pdata[(int)values.index].deviceNum, (xv, yv) => new { xv, yv }).ToList();
                                        xData = pairs.Select(values => values.xv.deviceNumber).ToList();
                                        yData1 = pairs.Select(values => values.xv.value).ToList();
                                        yData = pairs.Select(values => values.yv.value).ToList();
                                        int iDiff = 0;
                                        foreach (float num in yData1)
                                        {
                                            try
                                            {
                                                float diff = yData[iDiff] - num;
                                                yDataDiff.Add(diff);
                                            }
                                            catch
                                            {
                                            }
                                            iDiff++;
                                        }
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                // Each point plots a device number against its delta.
                                int iPData = 0;
                                foreach (int x in xData)
                                {
                                    double xtemp = (double)x;
                                    chartDataXY pd = new chartDataXY();
                                    if (iPData < yDataDiff.Count)
                                    {
                                        pd.xaxis = xData[iPData];
                                        pd.yaxis = yDataDiff[iPData];
                                    }
                                    chDataXY.Add(pd);
                                    iPData++;
                                }
                                // test[0] describes the first data set's raw values and test[1]
                                // the deltas, both with the population standard deviation. With no
                                // joined points, test stays empty and the test[1] lookup below
                                // throws ArgumentOutOfRangeException, which ends the call
                                // silently.
                                List<stats> test = new List<stats>();
                                if (xData.Count > 0)
                                {
                                    stats temp = new stats();
                                    temp.mean = yData1.Average();
                                    temp.min = yData1.Min();
                                    temp.max = yData1.Max();
                                    temp.range = temp.max - temp.min;
                                    temp.count = yData1.Count();
                                    List<double> sumList = new List<double>();
                                    foreach (float num in yData1)
                                    {
                                        sumList.Add(Math.Pow(num - temp.mean, 2));
                                        cSum = cSum + sumList[sumList.Count - 1];
                                    }
                                    temp.stdev = Math.Sqrt(cSum / sumList.Count());
                                    test.Add(temp);

                                    stats temp2 = new stats();
                                    List<double> sumList2 = new List<double>();
                                    if (yDataDiff.Count > 0)
                                    {
                                        temp2.mean = yDataDiff.Average();
                                        temp2.min = yDataDiff.Min();
                                        temp2.max = yDataDiff.Max();
                                        temp2.range = temp2.max - temp2.min;
                                        temp2.count = yDataDiff.Count();
                                        cSum = 0;
                                        foreach (float num in yDataDiff)
                                        {
                                            sumList2.Add(Math.Pow(num - temp2.mean, 2));
                                            cSum = cSum + sumList2[sumList2.Count - 1];
                                        }
                                        temp2.stdev = Math.Sqrt(cSum / sumList2.Count());
                                        test.Add(temp2);
                                    }
                                }

                                string xLabel = "";
                                string yLabel = "";
                                headerData htemp = new headerData();
                                htemp = (headerData)testSelDataGrid.Items[0];
                                LineSeries lineseries = new LineSeries();

                                // Title and y-bound rules match the other charts, including the
                                // zoom padding.
                                chart1.Title = htemp.tnum + " " + htemp.tName;
                                ly.Maximum = null;
                                ly.Minimum = null;

                                if (Double.IsNaN(ymax))
                                {
                                    ly.Maximum = null;
                                }
                                else
                                {
                                    if (zoomToLimits)
                                        ly.Maximum = ymax + Math.Abs(ymax - ymin) * .08;
                                    else
                                        ly.Maximum = ymax; //sets maxY
                                }

                                if (Double.IsNaN(ymin))
                                    ly.Minimum = null;
                                else
                                {
                                    if (zoomToLimits)
                                        ly.Minimum = ymin - Math.Abs(ymax - ymin) * .08;
                                    else
                                        ly.Minimum = ymin;//sets minY

                                    if ((ly.Maximum - ly.Minimum) == 0)
                                    {
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                    }
                                }

                                ly.Interval = null;

                                // Two logs with one test: both headers are the single grid row, so
                                // the title reads "test - test", and the pane labels carry the two
                                // logs' user names. One log with two tests: the title reads
                                // "second test - first test", matching the sign of the deltas.
                                if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.Items.Count <= 1)
                                {
                                    headerData htemp1 = new headerData();
                                    htemp1 = (headerData)testSelDataGrid.Items[0];
                                    headerData htemp2 = new headerData();
                                    htemp2 = (headerData)testSelDataGrid.Items[0];
                                    lineseries.Title = htemp2.tnum + " " + htemp2.tName + " - " + htemp1.tnum + " " + htemp1.tName;
                                    chart1.Title = lineseries.Title;
                                    xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                    xLabels.Add(((logData)listBox1.SelectedItems[1]).userName);
                                    yLabels.Add(htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units);
                                    yLabels.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                                    lineseries.Title = chart1.Title;
                                }
                                else
                                {
                                    headerData htemp1 = new headerData();
                                    htemp1 = (headerData)testSelDataGrid.Items[0];
                                    headerData htemp2 = new headerData();
                                    htemp2 = (headerData)testSelDataGrid.Items[1];
                                    lineseries.Title = htemp2.tnum + " " + htemp2.tName + " - " + htemp1.tnum + " " + htemp1.tName;
                                    chart1.Title = lineseries.Title;

                                    xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                    xLabels.Add(((logData)listBox1.SelectedItems[0]).userName);
                                    yLabels.Add(htemp1.tnum + " " + htemp1.tName + " : " + htemp1.units);
                                    yLabels.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                                    lineseries.Title = chart1.Title;
                                }
                                // The y axis title takes the first grid test's units, so the
                                // deltas are shown in that test's units.
                                headerData htemp3 = new headerData();
                                htemp3 = (headerData)testSelDataGrid.Items[0];
                                textBlock1.Text = htemp.tnum + " " + htemp.tName + " : " + htemp.units;
                                lineseries.DependentValuePath = "yaxis";
                                lineseries.IndependentValuePath = "xaxis";
                                lineseries.ItemsSource = chDataXY;

                                Style sLine = new Style(typeof(LineDataPoint));

                                // As in X-vs-Y, i is 0 here, so the series takes sBrush[0].
                                sLine.Setters.Add(new Setter(LineDataPoint.BackgroundProperty, sBrush[i]));

                                lineseries.DataPointStyle = sLine;

                                ly.Orientation = AxisOrientation.Y;
                                ly.Title = htemp3.units;
                                ly.FontSize = axFontSize;

                                Style sYLabel = new Style(typeof(AxisLabel));

                                if ((test[1].max > 1000) || (test[1].min < -1000))
                                    sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                                else
                                    sYLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));

                                sYLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                sYLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                sYLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                                ly.AxisLabelStyle = sYLabel;

                                lineseries.DependentRangeAxis = ly;

                                lx.Orientation = AxisOrientation.X;
                                lx.Title = "Device Number";
                                lx.FontSize = axFontSize;

                                Style sXTitle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                sXTitle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                                sXTitle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                                sXTitle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));

                                lx.TitleStyle = sXTitle;

                                Style sXLabel = new Style(typeof(AxisLabel));
                                // Device numbers above 1000 switch the x labels to scientific
                                // form, so 1500 shows as 1.50E+003. Smaller device numbers show
                                // three or four decimals, so 12 shows as 12.000. The y labels
                                // above follow the same rule using the delta statistics.
                                if ((xData.Max() > 1000) || (xData.Min() < -1000))
                                    sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                                else
                                    sXLabel.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));

                                sXLabel.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                sXLabel.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                sXLabel.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));

                                lx.AxisLabelStyle = sXLabel;

                                lx.AxisLabelStyle = sXLabel;

                                ly.Interval = null;

                                lineseries.IndependentAxis = lx;
                                chartTemp.Series.Add(lineseries);
                                log1 = lineseries.Title.ToString();
                                // The first paragraph shows the first set's raw statistics. The
                                // second shows the delta statistics under the second log or test
                                // label.
                                if (test.Count == 2)
                                {
                                    for (int x = 0; x < 2; x++)
                                    {
                                        textBlock1.Text = log1;
                                        Paragraph logTest = new Paragraph();
                                        Run logName = new Run(xLabels[x] + '\n');
                                        logName.TextDecorations = TextDecorations.Underline;
                                        logName.FontStyle = FontStyles.Normal;
                                        logName.Foreground = sBrush[x];
                                        logTest.Inlines.Add(logName);

                                        Run testName = new Run(yLabels[x] + '\n');
                                        testName.FontStyle = FontStyles.Normal;
                                        testName.Foreground = sBrush[x];
                                        logTest.Inlines.Add(testName);

                                        if (showStats)
                                        {
                                            logTest.Inlines.Add(new Run("Mean : " + test[x].mean.ToString("G6") + '\n'));
                                            logTest.Inlines.Add(new Run("STDEV : " + test[x].stdev.ToString("G6") + '\n'));
                                            logTest.Inlines.Add(new Run("Minimum : " + test[x].min.ToString("G6") + '\n'));
                                            logTest.Inlines.Add(new Run("Maximum : " + test[x].max.ToString("G6") + '\n'));
                                            logTest.Inlines.Add(new Run("Range : " + test[x].range.ToString("G6") + '\n'));
                                            logTest.Inlines.Add(new Run("Count : " + test[x].count.ToString("G6") + '\n'));
                                        }

                                        doc2.Blocks.Add(logTest);
                                        flowDoc2.Document = doc2;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Too many plots chosen, please reduce number of selections and try again.",
                        "Selection Error", MessageBoxButton.OK);
                    return;
                }
            }

            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            catch (Exception e)
            {
                // Any other exception is reported in the toolkit's message box with its message
                // text. Series already added stay on the chart.
                Xceed.Wpf.Toolkit.MessageBox.Show("Error Updating Chart.\nException details:\n" + e.Message,
                    "Charting Error", MessageBoxButton.OK);
                return;
            }
        }
        #endregion
    }
}
