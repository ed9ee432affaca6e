/*
 * Rebuilds a chart and its side legend from the selected log files (listBox1) and tests
 * (testSelDataGrid). Chart types 1 to 3 draw one line, scatter or histogram series per
 * file-and-test pair, type 4 draws one X-versus-Y scatter, and type 5 draws one
 * delta-versus-device line. Points are kept only when neither their part nor their result is
 * flagged filtered, and they are bounded by the x limits given; the y limits and zoomToLimits set
 * the value axis. The shared axes lx and ly are restyled for each series, and Stats, statsIndex
 * and seriesIndex advance together so each series' statistics, sBrush colour and legend paragraph
 * match. Legend text collects in one FlowDocument shown by flowDoc2, and point rows for dataGrid3
 * collect in tdatChart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace galmeTec
{
    public partial class MainWindow : Window
    {
        // Update the chart for selected lot and sublot
        private void updateChartSel(Chart chartTemp, bool clear, double xmin, double xmax, double ymin, double ymax)
        {
            // Find the statistics
            stats_struct a, b, e, i;
            // Running sum of squared deviations from the mean. It is reset before each series'
            // statistics. The XvY and delta statistics also use it and start from zero, because
            // only the per-pair loop for chart types below 4 changes it.
            double v = 0;
            // Holds one entry per processed file-and-test pair, in loop order, or null when the
            // pair kept no points, so Stats[statsIndex] is the entry for the pair being drawn.
            List<stats> Stats = new List<stats>();
            // seriesIndex picks the sBrush colour for the next series in the per-pair loop and
            // stays 0 for chart types 4 and 5.
            int seriesIndex = 0, fileCount = 0;
            // seriesName and seriesName2 become the first two lines of each legend paragraph.
            // seriesName3 is only ever read after this, so the branches that copy it into the
            // chart title set an empty title.
            string seriesName = "", seriesName2 = "", seriesName3 = "";
            // Nothing is redrawn while filtering is active. The return comes before any chart,
            // status bar or legend state is touched, so whatever is on screen stays.
            if (filteringActive == true) return;


            // Clears the tick interval that the histogram branch sets on ly from bin counts, and
            // detaches the old legend document before anything is rebuilt.
            ly.Interval = null;
            flowDoc2.Document = null;
            // An infinite xmin becomes Double.MinValue and an infinite xmax becomes
            // Double.MaxValue, whatever the sign, so later span arithmetic stays finite. The
            // histogram axis code treats these extremes as no explicit limit, because they fall
            // outside the float range it checks against.
            if (double.IsInfinity(xmin))
            {
                dlog("xmin=Infinity, xmin set to Double max=" + xmin);
                xmin = Double.MinValue;
            }
            else
                dlog("xmin=" + xmin);
            if (double.IsInfinity(xmax))
            {
                xmax = Double.MaxValue;
                dlog("xmax=Infinity, xmax set to Double max=" + xmax);
            }
            else
                dlog("xmax=" + xmax);

            // Setup statistics
            a.max = 0;
            a.min = 0;
            a.mean = 0;
            a.range = 0;
            a.stdev = 0;
            b.max = 0;
            b.min = 0;
            b.mean = 0;
            b.range = 0;
            b.stdev = 0;
            e.max = 0;
            e.min = 0;
            e.mean = 0;
            e.range = 0;
            e.stdev = 0;
            i.max = 0;
            i.min = 0;
            i.mean = 0;
            i.range = 0;
            i.stdev = 0;
            // The visible outputs are reset first, so every early return below leaves an empty
            // chart, a blank title and a blank x-axis caption. chart1 is cleared here even when
            // the caller passed a different chart as chartTemp.
            statusBar1.Items.Clear();
            chart1.Series.Clear();
            chart1.Title = ""; // chart title
            textBlock1.Text = ""; // x-axis label
            // With no test selected there is nothing to plot, and the chart stays empty.
            if (testSelDataGrid.SelectedItems.Count < 1) return;
            // clear selection
            Canvas chartSelectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            // ChartSelectCanvas is looked up in chart1's control template. When the template has
            // no element of that name, FindName returns null and the clear is skipped.
            if (chartSelectCanvas != null)
                chartSelectCanvas.Children.Clear();


            // Empties the rows behind dataGrid3 before new rows are gathered, and refreshes so the
            // grid drops the old rows at once.
            if (dataGrid3 != null)
            {
                tdatChart.Clear();
                dataGrid3.Items.Refresh();
            }

            // Chart types 4 and 5 need exactly three selections in total: one file with two tests,
            // or two files with one test. The message reports scount - 1, so one file with one
            // test (scount 2) is reported as 1 item.
            int scount = listBox1.SelectedItems.Count + testSelDataGrid.SelectedItems.Count;

            dlog("scount=" + scount);

            // Check to make sure correct selection for chosen plot type
            switch (chartType)
            {
                // Chart types 0 to 3 put no limit on the selection here; their limit is the pair
                // cap further down.
                case 0:
                    break;
                case 1:
                    break;
                case 2:

                    break;
                case 3:
                    break;
                case 4:
                    if (scount != 3)
                    {
                        statusBar1.Items.Clear();
                        statusBar1.Items.Add("XvY Chart selected.  Please select two items.  You currently have " + (scount - 1) + " item(s) selected.");
                        statusBar1.FontSize = 12;
                        statusBar1.FontWeight = FontWeights.Normal;
                        statusBar1.Foreground = new SolidColorBrush(Colors.Red);
                        return;
                    }
                    break;
                case 5:
                    if (scount != 3)
                    {
                        statusBar1.Items.Clear();
                        statusBar1.Items.Add("Delta Chart selected.  Please select two data series.  You currently have " + (scount - 1) + " item(s) selected.");
                        statusBar1.FontSize = 12;
                        statusBar1.FontWeight = FontWeights.Normal;
                        statusBar1.Foreground = new SolidColorBrush(Colors.Red);
                        return;
                    }
                    break;
                default:
                    break;
            }

            // Pools the in-range values of every selected file and test. When zoomToLimits is off,
            // all histogram series then share one set of bin bounds taken from this list.
            List<float> histodata = new List<float>();

            // Clear show data list when chart selection changes
            if (showDataCB.IsChecked == true)
            {
                // When showing data, the row list and the grid source are emptied now. The grid is
                // rebound to tdatChart after each pair is processed.
                dlog("show data=true");
                tdatChart.Clear();
                dataGrid3.ItemsSource = null;
            }



            // An ArgumentOutOfRangeException anywhere in this block, for example from indexing a
            // list past its end, ends the update without a message. Any other exception is shown
            // in a message box. In both cases the dispatcher call after the catches still runs.
            try
            {

                dlog("datalog files selected=" + listBox1.SelectedItems.Count);
                dlog("tests selected=" + testSelDataGrid.SelectedItems.Count);
                // The number of file-and-test pairs must stay below a cap: 1024 for line and
                // scatter charts and 40 for all other types. For example, 5 files and 8 tests give
                // 40 pairs, which is not below 40, so a histogram is refused and a status bar
                // message is shown.
                int maxChCount = 0;
                if (chartType == 1 || chartType == 3)
                {
                    maxChCount = 1024;
                }
                else
                {
                    maxChCount = 40;
                }
                if (listBox1.SelectedItems.Count * testSelDataGrid.SelectedItems.Count < maxChCount)
                {
                    // Drawing only happens while openDlg is false. The flag is set back to false
                    // after every processed pair.
                    if (openDlg == false)
                    {
                        // When clear is set, earlier series on the target chart are removed;
                        // otherwise the new series are added next to them.
                        if (clear == true)
                            chartTemp.Series.Clear();

                        // One legend document serves the whole call. Each drawn series appends a
                        // paragraph, and the document is reassigned to flowDoc2 each time, so the
                        // legend grows as series are added.
                        FlowDocument mflowDoc = new FlowDocument();
                        mflowDoc.FontFamily = new FontFamily("Garamond");
                        mflowDoc.FontSize = 10;
                        // Types 0 to 3 share the per-pair loop below. Type 0 matches none of its
                        // filtering branches, so each of its pairs gets an empty point list, a
                        // null Stats entry and no series.
                        if (chartType < 4)
                        {
                            if (chartType == 2)
                            {
                                // The first histogram pass only gathers pooled values; nothing is
                                // drawn until the second loop.
                                dlog("chart type = histo, calculating stats");
                                if (testSelDataGrid.SelectedItems.Count > 0)
                                {
                                    string sname;
                                    // A WPF DataGrid reports its new-row placeholder with this
                                    // text. When the current item is that placeholder, the update
                                    // stops before any series is built.
                                    sname = testSelDataGrid.SelectedItem.ToString();
                                    dlog("testSelDataGrid.selectedItem name = " + sname);
                                    if (sname == "{NewItemPlaceholder}") return;
                                }
                                // Values are pooled only when zoomToLimits is off. With it on,
                                // histodata stays empty and each series later bins on its own
                                // bounds.
                                if (zoomToLimits == false)
                                {
                                    foreach (logData ld in listBox1.SelectedItems)
                                    {
                                        dlog("logfile loop, name = " + ld.logFileName);
                                        foreach (headerData hd2 in testSelDataGrid.SelectedItems)
                                        { 
                                            { 
                                                dlog("Header file loop, test name = " + hd2.tnum + " " + hd2.tName);
                                                // The selected test's index is tried first as a
                                                // position in this file's header list. If it is out
                                                // of range, or the header found there has a
                                                // different test number, the file's first header
                                                // with the same tnum is used instead. If neither
                                                // lookup matches, hd1 stays a freshly constructed
                                                // header.
                                                headerData hd1 = new headerData();
                                                // Check if index is less than count.  We can have a mismatch if the lot contains files with different tests.

                                                if (hd2.index < ld.headers.Count())
                                                    hd1 = ld.headers[hd2.index];
                                                else
                                                {
                                                      List<headerData> header = new List<headerData>();
                                                      header = ld.headers.Where(part => part.tnum == hd2.tnum).ToList();
                                                    if (header.Count > 0)
                                                    {
                                                        hd1 = header[0];
                                                    }
                                                }
                                                    

                                                if (hd1.tnum != hd2.tnum)
                                                {
                                                      List<headerData> header = new List<headerData>();
                                                      header = ld.headers.Where(part => part.tnum == hd2.tnum).ToList();
                                                    if (header.Count > 0)
                                                    {
                                                        hd1 = header[0];
                                                    }
                                                }
                                                List<float> histodata2 = new List<float>();
                                                List<testData3> vtd = new List<testData3>();
                                                // The value window is inclusive at both ends. NaN
                                                // bounds open it to the full double range. Equal
                                                // bounds are replaced by -1 to 1, so xmin = xmax = 5
                                                // gives a window of -1 to 1, not one around 5.
                                                double xmin_temp = 0.0f;
                                                double xmax_temp = 0.0f;
                                                if (!(double.IsNaN(xmin)) && !(double.IsNaN(xmax)))
                                                {
                                                    xmin_temp = xmin;
                                                    xmax_temp = xmax;
                                                }
                                                else
                                                {
                                                    xmin_temp = double.MinValue;
                                                    xmax_temp = double.MaxValue;
                                                }
                                                if ((xmax_temp - xmin_temp) == 0.0f)
                                                {
                                                    xmin_temp = -1.0f;
                                                    xmax_temp = 1.0f;
                                                }
                                                // Any exception while filtering leaves vtd empty, so
                                                // this pair adds nothing to the pool. Examples are a
                                                // part index outside ld.pdata or a header without
                                                // test data.
                                                try 
                                                {
                                                    vtd = hd1.testdata.Where(part => ld.pdata[(int)part.index].filtered == false 
                                                                                   && part.testFiltered == false
                                                                                   && part.value >= xmin_temp  && part.value <= xmax_temp).ToList();
                                                } catch 
                                                      {
                                                          vtd.Clear();
                                                      }



                                                dlog("vtd count = " + vtd.Count);


                                                // Values are pooled as floats in file-then-test
                                                // order. Only their minimum and maximum are read
                                                // later.
                                                if (vtd.Count > 0)
                                                {
                                                    foreach (testData3 data in vtd)
                                                    {
                                                        float ftemp = data.value;
                                                        histodata.Add(ftemp);
                                                    }
                                                }
                                            }
                                            dlog("done calculating histo stats");
                                        }
                                    }
                                }
                            }
                            // statsIndex tracks the Stats entry of the current pair. It and
                            // seriesIndex are bumped together at the end of each pair. Pairs
                            // skipped with continue bump neither, so colours and Stats entries
                            // stay contiguous.
                            int statsIndex = 0;
                            foreach (logData ld in listBox1.SelectedItems)
                            {
                                dlog("chart update main log file loop, name = " + ld.logFileName);

                                foreach (headerData hd3 in testSelDataGrid.SelectedItems)
                                {
                                    {
                                        dlog("header data loop, name = " + hd3.tnum + " " + hd3.tName);
                                        // Uses the same header lookup as the pooling pass, except
                                        // that a test this file lacks is skipped with continue.
                                        // The skipped pair uses no Stats entry, colour or legend
                                        // paragraph.
                                        headerData hd1 = new headerData();
                                        if (hd3.index < ld.headers.Count())
                                            hd1 = ld.headers[hd3.index];
                                        else
                                        {
                                            List<headerData> header = new List<headerData>();
                                            header = ld.headers.Where(part => part.tnum == hd3.tnum).ToList();
                                            if (header.Count > 0)
                                            {
                                                hd1 = header[0];
                                            }
                                            else
                                                continue;
                                        }
                                            

                                        if (hd1.tnum != hd3.tnum)
                                        {
                                            List<headerData> header = new List<headerData>();
                                            header = ld.headers.Where(part => part.tnum == hd3.tnum).ToList();
                                            if (header.Count > 0)
                                            {
                                                hd1 = header[0];
                                            }
                                            else
                                                continue;
                                        }

                                        // chData is a field that gets a new list for each pair, so
                                        // every series keeps its own items source. tdata later
                                        // receives the plain values of the kept points.
                                        List<float> tdata = new List<float>();
                                        List<testData3> vtd = new List<testData3>();
                                        chData = new List<chartData>();
                                        double xmin_temp = 0.0f;
                                        double xmax_temp = 0.0f;

                                        // Line and scatter charts filter on device number instead
                                        // of value. The part's deviceNum must lie in [xmin, xmax),
                                        // and NaN results are dropped; bounds 10 and 20 keep
                                        // devices 10 through 19. Unlike the histogram branch,
                                        // equal bounds are not widened and the filter has no try
                                        // of its own.
                                        if (chartType == 1 || chartType == 3)
                                        {
                                            // NaN bounds open the device window to the full double
                                            // range.
                                            if (!(double.IsNaN(xmin)) && !(double.IsNaN(xmax)))
                                            {
                                                xmin_temp = xmin;
                                                xmax_temp = xmax;
                                            }
                                            else
                                            {
                                                xmin_temp = double.MinValue;
                                                xmax_temp = double.MaxValue;
                                            }

                                            vtd = hd1.testdata.Where(part => ld.pdata[(int)part.index].filtered == false 
                                                                           && part.testFiltered == false
                                                                           && ld.pdata[(int)part.index].deviceNum >= xmin_temp 
                                                                           && ld.pdata[(int)part.index].deviceNum < xmax_temp
                                                                           && float.IsNaN(part.value) == false).ToList();
   
                                            dlog("vtd count = " + vtd.Count);
                                        }
                                        else if (chartType == 2)
                                        {

                                            // Histogram filtering uses the same inclusive value
                                            // window as the pooling pass, including the -1 to 1
                                            // substitution for equal bounds.
                                            if (!(double.IsNaN(xmin)) && !(double.IsNaN(xmax)))
                                            {
                                                xmin_temp = xmin;
                                                xmax_temp = xmax;
                                            }
                                            else
                                            {
                                                xmin_temp = double.MinValue;
                                                xmax_temp = double.MaxValue;
                                            }
                                            if ((xmax_temp - xmin_temp) == 0.0f)
                                            {
                                                xmin_temp = -1.0f;
                                                xmax_temp = 1.0f;
                                            }

                                            // An exception here is ignored. vtd then stays the
                                            // empty list it started as, so the pair gets a null
                                            // Stats entry and no series.
                                            try
                                            {
                                                vtd = hd1.testdata.Where(part => ld.pdata[(int)part.index].filtered == false 
                                                                               && part.testFiltered == false
                                                                               && part.value >= xmin_temp 
                                                                               && part.value <= xmax_temp).ToList();
                                            }
                                            catch { }

                                        }

                                        // Statistics come from the kept values: mean, min, max,
                                        // range, count and a sample standard deviation, sqrt(sum
                                        // of squared deviations / (n - 1)). For values 1, 2 and 3
                                        // the mean is 2, the squared deviations sum to 2, and the
                                        // deviation is sqrt(2 / 2) = 1. With a single value the
                                        // division is 0 / 0, which gives NaN.
                                        if (vtd.Count > 0)
                                        {
                                            stats newStats = new stats();
                                            // The float values are kept in tdata in filter order;
                                            // the histogram branch bins them later.
                                            tdata = vtd.Select(part => part.value).ToList();
                                            newStats.mean = tdata.Average();
                                            newStats.min = tdata.Min();
                                            newStats.max = tdata.Max();
                                            newStats.range = newStats.max - newStats.min;
                                            newStats.count = tdata.Count();
                                            List<double> sqr_terms = new List<double>();
                                            // v must be reset here because it still holds the
                                            // previous pair's sum.
                                            v = 0;
                                            foreach (testData3 pd in vtd)
                                            {
                                                chartData newData = new chartData();
                                                testData2 td2 = new testData2();
                                                newData.deviceNum = ld.pdata[(int)pd.index].deviceNum;
                                                // A float positive infinity, once widened, compares
                                                // greater than Double.MaxValue, so it is stored as
                                                // Double.MaxValue. Every other value is copied as it
                                                // is.
                                                if (pd.value > Double.MaxValue)
                                                    newData.value = Double.MaxValue;
                                                else
                                                    newData.value = pd.value;
                                                // partIndex, headerIndex and lfIndex tie each
                                                // plotted point to its part, header and log file.
                                                newData.partIndex = (int)pd.index;
                                                newData.headerIndex = hd1.index;
                                                newData.lfIndex = ld.id;
                                                chData.Add(newData);
                                                sqr_terms.Add(Math.Pow((pd.value - newStats.mean), 2));
                                                v = v + sqr_terms[sqr_terms.Count - 1];
                                                // td2 is the dataGrid3 row for this point. Its
                                                // limits come from vrLo and vrHi, while the legend
                                                // further down prints ftLow and ftHi.
                                                td2.tname = hd1.tName;
                                                td2.tnum = hd1.tnum;
                                                td2.result = pd.testResult;
                                                td2.llim = hd1.vrLo;
                                                td2.ulim = hd1.vrHi;
                                                td2.units = hd1.units;
                                                td2.value = pd.value;
                                                td2.dnum = pd.deviceNumber;
                                                // dnum is first set from the result's own device
                                                // number and then overwritten with the part's, so
                                                // the grid shows the part's device number.
                                                td2.dnum = ld.pdata[(int)pd.index].deviceNum;
                                                td2.pindex = ld.pdata[(int)pd.index].index;
                                                td2.lindex = (uint)ld.id;
                                                td2.hindex = (uint)hd1.index;
                                                // The file label prefers the user-given name and
                                                // falls back to the log file name when that name is
                                                // null or empty.
                                                if (!string.IsNullOrEmpty(ld.userName))
                                                {
                                                    td2.lfile = ld.userName;
                                                }
                                                else
                                                {
                                                    td2.lfile = ld.logFileName;
                                                }
                                                // Rows are gathered only while showDataCB is
                                                // checked; otherwise the grid's list stays empty.
                                                if (showDataCB.IsChecked == true)
                                                {
                                                    tdatChart.Add(td2);
                                                }
                                            }
                                            // The divisor is the point count minus one, the sample
                                            // form. The XvY and delta charts divide by the full
                                            // count instead.
                                            newStats.stdev = Math.Sqrt(v / (sqr_terms.Count() - 1));

                                            Stats.Add(newStats);
                                        }
                                        else Stats.Add(null);

                                        // Series and legend work happens only for pairs with
                                        // points. An empty pair still advances statsIndex and
                                        // seriesIndex, so its colour is skipped.
                                        if (vtd.Count > 0)
                                        {
                                            if (chartType == 1)
                                            {

                                                // This title is provisional; each naming branch
                                                // below sets the chart title again.
                                                chart1.Title = hd1.tnum + " " + hd1.tName;
                                                dlog("chart title = " + chart1.Title);
                                                // Y range: a NaN bound leaves that end automatic.
                                                // With zoomToLimits, each explicit end is pushed out
                                                // by 8% of the span, so ymin 0 and ymax 10 give an
                                                // axis from -0.8 to 10.8. Without zoom, the bounds
                                                // are used as given.
                                                ly.Maximum = null;
                                                ly.Minimum = null;
                                                if (double.IsNaN(ymax))
                                                {
                                                    ly.Maximum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                        ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08f;
                                                    else
                                                        ly.Maximum = ymax;
                                                }
                                                if (double.IsNaN(ymin))
                                                {
                                                    ly.Minimum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                        ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08f;
                                                    else
                                                        ly.Minimum = ymin;
                                                }

                                                // Subtracting nullable doubles gives null when
                                                // either end is automatic, and null never equals 0.
                                                // Only an explicit zero-width range, such as ymin =
                                                // ymax = 3 without zoom, is reset to automatic.
                                                if ((ly.Maximum - ly.Minimum) == 0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }

                                                if (ly.Minimum == null)
                                                    dlog("ly minimum = null");
                                                else
                                                    dlog("ly minimum = " + ly.Minimum);
                                                if (ly.Maximum == null)
                                                    dlog("ly maximum = null");
                                                else
                                                    dlog("ly maximum = " + ly.Maximum);
                                                if (lx.Minimum == null)
                                                    dlog("lx minimum = null");
                                                else
                                                    dlog("lx minimum = " + lx.Minimum);
                                                if (lx.Maximum == null)
                                                    dlog("lx maximum = null");
                                                else
                                                    dlog("lz maximum = " + lx.Maximum);

                                                LineSeries lineseries;
                                                lineseries = new LineSeries();
                                                // Naming depends on the selection shape. With
                                                // several files and at most one test, the series is
                                                // named by test and the chart by file, so the title
                                                // ends as the last file drawn. With several files
                                                // and tests, the series carries both names and the
                                                // chart title is emptied. With one file, the series
                                                // is named by test and the chart by file.
                                                if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                                {
                                                    lineseries.Title = hd1.tnum + " " + hd1.tName;
                                                    if (ld.userName != null)
                                                    {
                                                        chart1.Title = ld.userName;
                                                    }
                                                    else
                                                        chart1.Title = ld.logFileName;
                                                    // seriesName takes userName even when it is null.
                                                    // Concatenating null later gives an empty legend
                                                    // heading.
                                                    seriesName = ld.userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }
                                                else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    int co = testSelDataGrid.SelectedItems.Count;
                                                    string userName;
                                                    if (ld.userName != null)
                                                    {
                                                        userName = ld.userName;
                                                    }
                                                    else
                                                        userName = ld.logFileName;
                                                    lineseries.Title = userName + " " + hd1.tnum + " " + hd1.tName;
                                                    chart1.Title = seriesName3;
                                                    seriesName = userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }

                                                else
                                                {
                                                    lineseries.Title = hd1.tnum + " " + hd1.tName;
                                                    if (ld.userName != null)
                                                    {
                                                        chart1.Title = ld.userName;
                                                    }
                                                    else
                                                        chart1.Title = ld.logFileName;
                                                    seriesName = ld.userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }
                                                dlog("seriesName = " + seriesName + " seriesName2 = " + seriesName2);
                                                // The line binds by property name, with value on the
                                                // y axis against deviceNum on the x axis.
                                                lineseries.DependentValuePath = "value";
                                                lineseries.IndependentValuePath = "deviceNum";
                                                lineseries.ItemsSource = chData;
                                                Style lineDataPointStyle1 = new Style(typeof(LineDataPoint));
                                                // A file's own seriesColor is used only when a
                                                // single test is selected. With several tests, each
                                                // series takes the sBrush colour at seriesIndex, so
                                                // the tests are told apart. The legend text further
                                                // down follows the same rule.
                                                if (ld.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                                    lineDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, ld.seriesColor));
                                                else
                                                    lineDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, sBrush[seriesIndex]));

                                                dlog("series index = " + seriesIndex);
                                                dlog("series color = " + sBrush[seriesIndex].ToString());

                                                // Marker rules: 'Never' removes the data point
                                                // template, so only the line is drawn. 'Dynamic'
                                                // counts the points inside the current explicit axis
                                                // limits and drops the markers when that count
                                                // exceeds maxDataPoints.
                                                if (RB_dpNever.IsChecked == true)
                                                {
                                                    lineDataPointStyle1.Setters.Add(new Setter(Control.TemplateProperty, null));
                                                    dlog("data points disabled");
                                                }
                                                else if (RB_dpDynamic.IsChecked == true)
                                                {
                                                    int vcount = 0;
    
                                                    dlog("dynamic data points enabled");
                                                    // The comparisons with the axis limits are lifted
                                                    // nullable comparisons, which is why all four limits
                                                    // are checked for null first.
                                                    if(lx.Maximum != null && lx.Minimum != null && ly.Maximum != null && ly.Minimum != null)
                                                    {
                                                        List<chartData> vchData = chData.Where(values => values.value >= ly.Minimum && values.value <= ly.Maximum && values.deviceNum >= lx.Minimum && values.deviceNum <= lx.Maximum).ToList();
                                                        vcount = vchData.Count;
                                                        dlog("visible count = " + vcount);
                                                    }
                                                    else
                                                    {
                                                        List<chartData> vchData = chData.Where(values => values.value >= (double)ly.ActualMinimum && values.value <= (double)ly.ActualMaximum && values.deviceNum >= (double)lx.ActualMinimum && values.deviceNum <= (double)lx.ActualMaximum).ToList();
                                                        // When any limit is automatic, the count used is the
                                                        // total number of points in the series.
                                                        vcount = chData.Count;
                                                        dlog("visible count = " + vcount);
                                                    }


                                                        
                                                    if (vcount > maxDataPoints)
                                                    {
                                                        dlog("visible count exceeded max data points");
                                                        lineDataPointStyle1.Setters.Add(new Setter(Control.TemplateProperty, null));
                                                    }
                                                }

                                                lineseries.DataPointStyle = lineDataPointStyle1;
                                                // lx and ly are shared by all series, so each series
                                                // reapplies orientation, titles and styles. The last
                                                // series drawn leaves its own units as the y title.
                                                ly.Orientation = AxisOrientation.Y;
                                                ly.FontSize = axFontSize;
                                                ly.Title = hd1.units;
                                                Style yaxtitleStyle1 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                ly.TitleStyle = yaxtitleStyle1;
                                                Style yaxlabelStyle1 = new Style(typeof(AxisLabel));
                                                // Labels switch to scientific notation with three
                                                // decimals when an explicit limit lies beyond ±1000.
                                                // A lifted comparison with a null limit is false, so
                                                // an automatic axis always gets the fixed format;
                                                // 12.5, for example, shows as 12.500.
                                                if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                                {
                                                    yaxlabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                                    dlog("ly axis format = {0:E3}");
                                                }
                                                else
                                                {
                                                    dlog("ly axis format = {0:0.000#}");
                                                    yaxlabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                                }
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                ly.AxisLabelStyle = yaxlabelStyle1;
                                                // The series is tied to the shared ly, so every line
                                                // series in this call plots against the same value
                                                // axis.
                                                lineseries.DependentRangeAxis = ly;
                                                lineseries.FontStyle = FontStyles.Normal;
                                                lx.Orientation = AxisOrientation.X;
                                                lx.Title = "Device Number";
                                                // x-axis scaling
                                                double dmin, dmax, dint;
                                                // The device-axis tick step follows the span of
                                                // device numbers. Devices 1 to 8 (span 7) tick every
                                                // 1, devices 1 to 16 (span 15) tick every 5, and a
                                                // span of 0 or of 20 and more is left to the axis.
                                                dmin = chData.Select(parts => parts.deviceNum).Min();
                                                dmax = chData.Select(parts => parts.deviceNum).Max();
                                                dint = dmax - dmin;
                                                if (dint <= 0)
                                                    lx.Interval = null;
                                                else if (dint < 10)
                                                    lx.Interval = 1;
                                                else if (dint < 20)
                                                    lx.Interval = 5;
                                                else
                                                    lx.Interval = null;
                                                dlog("Interval : " + dmin + " " + dmax + " " + dint);
                                                if (lx.Interval == null)
                                                    dlog("lx interval = null");
                                                else
                                                    dlog("lx interval = " + lx.Interval);
                                                Style xaxtitleStyle1 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                xaxtitleStyle1.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                                                xaxtitleStyle1.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                                                xaxtitleStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                lx.TitleStyle = xaxtitleStyle1;
                                                Style xaxlabelStyle1 = new Style(typeof(AxisLabel));
                                                // Device numbers are labelled as whole numbers.
                                                xaxlabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                                xaxlabelStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                xaxlabelStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                xaxlabelStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                lx.AxisLabelStyle = xaxlabelStyle1;
                                                // The gridline check boxes are reread on every
                                                // update, so toggling one takes effect at the next
                                                // redraw.
                                                if (CB_xAxisGridlines.IsChecked == true)
                                                {
                                                    lx.ShowGridLines = true;
                                                    dlog("lx show grid lines = true");
                                                }
                                                else
                                                {
                                                    lx.ShowGridLines = false;
                                                    dlog("lx show gridlines = false");
                                                }

                                                if (CB_yAxisGridLines.IsChecked == true)
                                                {
                                                    ly.ShowGridLines = true;
                                                    dlog("ly show grid lines = true");
                                                }
                                                else
                                                {
                                                    ly.ShowGridLines = false;
                                                    dlog("ly show gridlines = false");
                                                }
                                                // Resets any tick step left on ly by a histogram so
                                                // it does not apply to this value axis.
                                                ly.Interval = null;
                                                lineseries.IndependentAxis = lx;
                                                lineseries.TransitionDuration = TimeSpan.Zero; // Sets up instantaneous animation

                                                lineseries.IsSelectionEnabled = true;
                                                // The handlers are attached to a series object
                                                // created in this call, so each handler is added
                                                // once per series.
                                                lineseries.SelectionChanged += new SelectionChangedEventHandler(lineseries_SelectionChanged);
                                                chartTemp.Series.Add(lineseries);
                                                LineSeries selectionSeries;
                                                // selectionSeries refers to the same object as
                                                // lineseries, so the mouse handler is on the line
                                                // series itself.
                                                selectionSeries = lineseries;
                                                selectionSeries.MouseLeftButtonDown += new MouseButtonEventHandler(LineSeries_MouseDown);
                                            }

                                            else if (chartType == 3)
                                            {

                                                // Scatter charts repeat the line chart's y-range
                                                // rules: 8% zoom padding, NaN for automatic, and
                                                // reset of a zero-width range.
                                                chart1.Title = hd1.tnum + " " + hd1.tName;
                                                ly.Maximum = null;
                                                ly.Minimum = null;
                                                if (double.IsNaN(ymax))
                                                {
                                                    ly.Maximum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                        ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08f;
                                                    else
                                                        ly.Maximum = ymax;
                                                }
                                                if (double.IsNaN(ymin))
                                                {
                                                    ly.Minimum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                        ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08f;
                                                    else
                                                        ly.Minimum = ymin;
                                                }


                                                if ((ly.Maximum - ly.Minimum) == 0)
                                                {
                                                    ly.Minimum = null;
                                                    ly.Maximum = null;
                                                }

                                                ScatterSeries scatterseries;
                                                scatterseries = new ScatterSeries();
                                                // Scatter naming differs from the line chart. With
                                                // several files and one test, the series is named by
                                                // file and the chart by test. In the other two
                                                // shapes seriesName2 is empty, so the legend shows
                                                // only the series title.
                                                if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                                {
                                                    if (ld.userName != null)
                                                    {
                                                        scatterseries.Title = ld.userName;
                                                    }
                                                    else
                                                        scatterseries.Title = ld.logFileName;
                                                    seriesName = scatterseries.Title.ToString();
                                                    seriesName2 = hd1.tName;
                                                    chart1.Title = hd1.tnum + " " + hd1.tName;
                                                }
                                                else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    int co = testSelDataGrid.SelectedItems.Count;
                                                    string userName;
                                                    if (ld.userName != null)
                                                    {
                                                        userName = ld.userName;
                                                    }
                                                    else
                                                        userName = ld.logFileName;
                                                    scatterseries.Title = userName + " " + hd1.tnum + " " + hd1.tName;
                                                    chart1.Title = seriesName3;
                                                    seriesName = scatterseries.Title.ToString();
                                                    seriesName2 = "";
                                                }
                                                else
                                                {
                                                    scatterseries.Title = hd1.tnum + " " + hd1.tName;
                                                    if (ld.userName != null)
                                                    {
                                                        chart1.Title = ld.userName;
                                                    }
                                                    else
                                                        chart1.Title = ld.logFileName;
                                                    seriesName = scatterseries.Title.ToString();
                                                    seriesName2 = "";
                                                }
                                                scatterseries.DependentValuePath = "value";
                                                scatterseries.IndependentValuePath = "deviceNum";
                                                scatterseries.ItemsSource = chData;
                                                Style scatterDataPointStyle1 = new Style(typeof(ScatterDataPoint));
                                                // The same colour rule as the line chart applies:
                                                // the file colour with one test, otherwise the
                                                // sBrush colour at seriesIndex.
                                                if (ld.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                                    scatterDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, ld.seriesColor));
                                                else
                                                    scatterDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, sBrush[seriesIndex]));
                                                // The 'Never' and 'Dynamic' marker rules match the
                                                // line chart. Here an automatic limit also counts
                                                // every point.
                                                if (RB_dpNever.IsChecked == true)
                                                {
                                                    scatterDataPointStyle1.Setters.Add(new Setter(Control.TemplateProperty, null));
                                                }
                                                else if (RB_dpDynamic.IsChecked == true)
                                                {
                                                    int vcount = 0;

                                                    if (lx.Maximum != null && lx.Minimum != null && ly.Maximum != null && ly.Minimum != null)
                                                    {

                                                        List<chartData> vchData = chData.Where(values => values.value >= ly.Minimum && values.value <= ly.Maximum && values.deviceNum >= lx.Minimum && values.deviceNum <= lx.Maximum).ToList();
                                                        vcount = vchData.Count;
                                                    }
                                                    else
                                                    {
                                                        vcount = chData.Count;
                                                    }

                                                    // A scatter series that exceeds maxDataPoints also
                                                    // shows a message box, once for each such series.
                                                    if (vcount > maxDataPoints)
                                                    {
                                                        MessageBox.Show("Too many datapoints to show.  Try using different chart type.", "Charting Error", MessageBoxButton.OK);
                                                        scatterDataPointStyle1.Setters.Add(new Setter(Control.TemplateProperty, null));
                                                    }

                                                }

                                                scatterseries.DataPointStyle = scatterDataPointStyle1;
                                                ly.Orientation = AxisOrientation.Y;
                                                ly.Title = hd1.units;
                                                Style yaxtitleStyle1 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                yaxtitleStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                ly.TitleStyle = yaxtitleStyle1;
                                                Style yaxlabelStyle1 = new Style(typeof(AxisLabel));
                                                // Uses the same ±1000 rule as the line chart, so an
                                                // automatic axis keeps the fixed four-place format.
                                                if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                                    yaxlabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                                else
                                                    yaxlabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                yaxlabelStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                ly.AxisLabelStyle = yaxlabelStyle1;

                                                scatterseries.DependentRangeAxis = ly;

                                                lx.Orientation = AxisOrientation.X;
                                                lx.Title = "Device Number";
                                                Style xaxtitleStyle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                xaxtitleStyle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                                                xaxtitleStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                                                xaxtitleStyle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                lx.TitleStyle = xaxtitleStyle;
                                                Style xaxlabelStyle = new Style(typeof(AxisLabel));
                                                xaxlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                                xaxlabelStyle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                xaxlabelStyle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                xaxlabelStyle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                lx.AxisLabelStyle = xaxlabelStyle;
                                                // The scatter series gets a SelectionChanged handler
                                                // but no mouse handler and no transition setting.
                                                scatterseries.IndependentAxis = lx;
                                                scatterseries.IsSelectionEnabled = true;
                                                scatterseries.SelectionChanged += new SelectionChangedEventHandler(scatterseries_SelectionChanged);
                                                if (CB_xAxisGridlines.IsChecked == true)
                                                {
                                                    lx.ShowGridLines = true;
                                                }
                                                else
                                                {
                                                    lx.ShowGridLines = false;
                                                }

                                                if (CB_yAxisGridLines.IsChecked == true)
                                                {
                                                    ly.ShowGridLines = true;
                                                }
                                                else
                                                {
                                                    ly.ShowGridLines = false;
                                                }
                                                // seriesName is set again to the series title, which
                                                // is the value every naming branch above already
                                                // gave it except the several-files-one-test case,
                                                // where it is the file name.
                                                chartTemp.Series.Add(scatterseries);
                                                seriesName = scatterseries.Title.ToString();





                                            } // end of chartType = 3 block
                                            else if (chartType == 2)
                                            {
                                                try
                                                {
                                                    // For histograms the value axis is lx. Both limits
                                                    // are cleared first so the assignments below start
                                                    // from automatic, and any exception from clearing is
                                                    // ignored.
                                                    lx.Maximum = null;
                                                    lx.Minimum = null;
                                                }
                                                catch { }
                                                // Upper limit: NaN leaves it automatic. With
                                                // zoomToLimits it is padded by 8% of the span,
                                                // unless xmax is at least float.MaxValue, as
                                                // Double.MaxValue from an infinite bound is, in
                                                // which case it stays automatic. Without zoom, xmax
                                                // is used directly. For xmin 0 and xmax 50 with
                                                // zoom, the axis ends at 54.
                                                if (double.IsNaN(xmax))
                                                {
                                                    lx.Maximum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                    {
                                                        if (xmax < float.MaxValue)
                                                        {
                                                            lx.Maximum = xmax + Math.Abs(xmax - xmin) * 0.08f;
                                                        }
                                                        else
                                                        {
                                                            lx.Maximum = null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lx.Maximum = xmax;
                                                    }
                                                }
                                                if (double.IsNaN(xmin))
                                                {
                                                    lx.Minimum = null;
                                                }
                                                else
                                                {
                                                    if (zoomToLimits == true)
                                                    {
                                                        // The lower limit is padded only when xmin lies
                                                        // strictly between float.MinValue and 3.4E34, so
                                                        // Double.MinValue from an infinite bound leaves it
                                                        // automatic.
                                                        if (xmin < 3.4E34 && xmin > float.MinValue)
                                                        {
                                                            lx.Minimum = xmin - Math.Abs(xmax - xmin) * 0.08f;
                                                        }
                                                        else
                                                        {
                                                            lx.Minimum = null;
                                                        }
                                                    }
                                                    else
                                                        lx.Minimum = xmin;
                                                }

                                                // As with ly, a null end makes the difference null,
                                                // so only explicit equal limits are reset to
                                                // automatic.
                                                if ((lx.Maximum - lx.Minimum) == 0)
                                                {
                                                    lx.Minimum = null;
                                                    lx.Maximum = null;
                                                }

                                                List<double> samples = new List<double>();
                                                List<chartDataHisto> cdh = new List<chartDataHisto>();
                                                cdh.Clear();
                                                // numBinsUD gives the total bin budget, which is
                                                // divided among the series further down.
                                                int bins = Convert.ToInt32(numBinsUD.Value);
                                                List<double> bin = new List<double>();
                                                List<int> count = new List<int>();
                                                // counts is created with a capacity but stays empty;
                                                // the per-bin tallies live in count.
                                                List<int> counts = new List<int>(bins);
                                                double xmax1, xmin1, range, lbin;
                                                // When a bound is NaN, it comes from this series'
                                                // own data: its Stats maximum when statistics are
                                                // shown, otherwise the maximum of tdata, which is
                                                // the same value. The pooled histodata bound
                                                // replaces either one whenever values were pooled,
                                                // which happens only with zoomToLimits off.
                                                if (double.IsNaN(xmax))
                                                {
                                                    if (showStatsCB.IsChecked == true)
                                                    {
                                                        xmax1 = Stats[statsIndex].max;
                                                    }
                                                    else
                                                    {
                                                        xmax1 = tdata.Max();
                                                    }
                                                    if (histodata.Count > 0)
                                                    {
                                                        xmax1 = histodata.Max(); // Use max histodata for histo bounds
                                                    }
                                                }
                                                else
                                                {
                                                    // An explicit bound is used as given, even if the
                                                    // series has values beyond it; those values are left
                                                    // out of every bin.
                                                    xmax1 = xmax;
                                                }
                                                if (double.IsNaN(xmin))
                                                {
                                                    if (showStatsCB.IsChecked == true)
                                                    {
                                                        xmin1 = Stats[statsIndex].min;
                                                    }
                                                    else
                                                    {
                                                        xmin1 = tdata.Min();
                                                    }
                                                    if (histodata.Count > 0)
                                                    {
                                                        xmin1 = histodata.Min(); // Use min histodata for histo bounds
                                                    }
                                                }
                                                else
                                                {
                                                    xmin1 = xmin;
                                                }
                                                // A zero range would give zero-width bins, so the
                                                // bounds are widened by 1 each way; values all equal
                                                // to 5 give bounds 4 to 6.
                                                range = xmax1 - xmin1;
                                                if (range == 0)
                                                {
                                                    xmin1 = xmin1 - 1;
                                                    xmax1 = xmax1 + 1;
                                                    range = xmax1 - xmin1;
                                                }


                                                // The bin budget is split by integer division among
                                                // the tests and then among the files. For example,
                                                // 20 bins with 2 tests and 3 files give 20 / 2 = 10,
                                                // then 10 / 3 = 3 bins per series. If the split
                                                // reaches 0, no bins are built.
                                                if (zoomToLimits == true)
                                                {
                                                    bins = bins / (testSelDataGrid.SelectedItems.Count);
                                                    bins = bins / (listBox1.SelectedItems.Count);
                                                }
                                                else
                                                {
                                                    bins = bins / (testSelDataGrid.SelectedItems.Count);
                                                    bins = bins / (listBox1.SelectedItems.Count);
                                                    // Without zoomToLimits the range is stretched by 5%
                                                    // while xmin1 stays fixed, which moves the top bin
                                                    // edge above the largest value.
                                                    range = range * 1.05;
                                                }
                                                double binsize = range / bins;



                                                // Keeps the bin width from being zero before the
                                                // edges are computed.
                                                if (binsize == 0)
                                                {
                                                    binsize = 1;
                                                }
                                                for (lbin = 0; lbin < bins; lbin++)
                                                {
                                                    // Each bin is stored by its centre. With xmin1 0, a
                                                    // range of 10 and 5 bins, the width is 2 and the
                                                    // centres are 1, 3, 5, 7 and 9.
                                                    bin.Add(xmin1 + binsize * (lbin + 0.5));
                                                    count.Add(0);
                                                }
                                                // Every value of this series is tested against every
                                                // bin, so the work grows with values times bins.
                                                for (int n = 0; n < tdata.Count(); n++)
                                                {
                                                    float pval = tdata[n];
                                                    for (int j1 = 0; j1 < bins; j1++)
                                                    {
                                                        // A value belongs to bin j when it is at least the
                                                        // lower edge and below the upper edge. The last bin
                                                        // also takes values up to and including xmax1, so
                                                        // with edges ending at 10 a value of exactly 10
                                                        // lands in the last bin. Values below xmin1 or above
                                                        // the top edge are counted nowhere.
                                                        if ((pval < (xmin1 + binsize * (j1 + 1)) || (j1 == bins - 1 && pval <= xmax1)) && pval >= (xmin1 + binsize * j1))
                                                        {
                                                            count[j1]++;
                                                        }
                                                    }
                                                }
                                                // cdh pairs each bin centre with its count for the
                                                // column series to bind.
                                                for (int j1 = 0; j1 < bins; j1++)
                                                {
                                                    chartDataHisto chData1 = new chartDataHisto();
                                                    chData1.bin = bin[j1];
                                                    chData1.count = count[j1];
                                                    cdh.Add(chData1);
                                                }


                                                ColumnSeries columnseries;
                                                columnseries = new ColumnSeries();
                                                // Column series naming follows the line chart's
                                                // three selection shapes.
                                                if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                                {
                                                    columnseries.Title = hd1.tnum + " " + hd1.tName;
                                                    if (ld.userName != null)
                                                    {
                                                        chart1.Title = ld.userName;
                                                    }
                                                    else
                                                        chart1.Title = ld.logFileName;
                                                    seriesName = ld.userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }
                                                else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    int co = testSelDataGrid.SelectedItems.Count;
                                                    string userName;
                                                    if (ld.userName != null)
                                                    {
                                                        userName = ld.userName;
                                                    }
                                                    else
                                                        userName = ld.logFileName;
                                                    columnseries.Title = userName + " " + hd1.tnum + " " + hd1.tName;
                                                    chart1.Title = seriesName3;
                                                    seriesName = userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }
                                                else
                                                {
                                                    columnseries.Title = hd1.tnum + " " + hd1.tName;
                                                    if (ld.userName != null)
                                                    {
                                                        chart1.Title = ld.userName;
                                                    }
                                                    else
                                                        chart1.Title = ld.logFileName;
                                                    seriesName = ld.userName;
                                                    seriesName2 = hd1.tnum + " " + hd1.tName;
                                                }
                                                // Column heights bind to count, placed at each bin
                                                // centre.
                                                columnseries.DependentValuePath = "count";
                                                columnseries.IndependentValuePath = "bin";

                                                columnseries.ItemsSource = cdh;
                                                Style columnDataPointStyle1 = new Style(typeof(ColumnDataPoint));
                                                if (ld.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                                    columnDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, ld.seriesColor));
                                                else
                                                    columnDataPointStyle1.Setters.Add(new Setter(Control.BackgroundProperty, sBrush[seriesIndex]));
                                                columnseries.DataPointStyle = columnDataPointStyle1;
                                                ly.Orientation = AxisOrientation.Y;
                                                // The value axis of a histogram is titled Count; the
                                                // test's units go on lx below.
                                                ly.Title = "Count";
                                                ly.FontSize = axFontSize;
                                                Style aaxisTitleStyle1 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                aaxisTitleStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                aaxisTitleStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                aaxisTitleStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                ly.TitleStyle = aaxisTitleStyle1;
                                                Style aaxislabelStyle1 = new Style(typeof(AxisLabel));
                                                // The histogram branch never sets ly.Maximum or
                                                // ly.Minimum, so this check sees whatever limits ly
                                                // last held. With automatic limits, the labels are
                                                // whole numbers.
                                                if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                                    aaxislabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                                else
                                                    aaxislabelStyle1.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                                aaxislabelStyle1.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                aaxislabelStyle1.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                aaxislabelStyle1.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                ly.AxisLabelStyle = aaxislabelStyle1;
                                                // The count axis ticks every round(max count / 10),
                                                // raised to at least 1 and left automatic above 2. A
                                                // tallest bar of 4 gives 0.4, rounded to 0 and
                                                // raised to 1; 15 gives 1.5, rounded to 2; 40 gives
                                                // 4, so the axis picks its own step. Math.Round
                                                // rounds halves to even, so 25 gives 2.
                                                ly.Interval = Convert.ToDouble(Math.Round(cdh.Select(data => data.count).Max() / 10.0f));
                                                if (ly.Interval < 1.0f)
                                                {
                                                    ly.Interval = 1;
                                                }
                                                if (ly.Interval > 2.0f)
                                                {
                                                    ly.Interval = null;
                                                }

                                                columnseries.DependentRangeAxis = ly;

                                                lx.Orientation = AxisOrientation.X;
                                                // The x axis of a histogram is titled with this
                                                // test's units; the last series drawn decides the
                                                // final title.
                                                lx.Title = hd1.units;
                                                lx.FontSize = axFontSize;
                                                Style xaxisTitleStyle = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                                xaxisTitleStyle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                xaxisTitleStyle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                xaxisTitleStyle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                lx.TitleStyle = xaxisTitleStyle;
                                                Style xaxislabelStyle = new Style(typeof(AxisLabel));
                                                // Bin-centre labels use two-decimal scientific form
                                                // when any centre lies beyond ±1,000,000. Otherwise
                                                // up to four decimals are shown, so 2.5 prints as
                                                // 2.5 and 3 as 3.
                                                double abin_max = cdh.Select(data => data.bin).Max();
                                                double abin_min = cdh.Select(data => data.bin).Min();
                                                if (abin_max > (1.0E6) || abin_min < (-1.0E6))
                                                    xaxislabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:e2}"));
                                                else
                                                {
                                                    // The axis' current ActualMaximum and ActualMinimum
                                                    // are read before this series is added, and they can
                                                    // also switch the format to scientific.
                                                    if (lx.ActualMaximum > (1.0E6) || lx.ActualMaximum < -1.0E6 || lx.ActualMinimum < -1.0E6 || lx.ActualMinimum > 1.0E6)
                                                        xaxislabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:e2}"));
                                                    else
                                                        xaxislabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.####}"));
                                                }
                                                xaxislabelStyle.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                                                xaxislabelStyle.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                                                xaxislabelStyle.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                                                lx.AxisLabelStyle = xaxislabelStyle;
                                                lx.AxisLabelStyle = xaxislabelStyle;

                                                // The series is tied to the shared lx and shows
                                                // changes without animation.
                                                columnseries.IndependentAxis = lx;
                                                columnseries.TransitionDuration = TimeSpan.Zero; // Sets up instantaneous animation
                                                if (CB_xAxisGridlines.IsChecked == true)
                                                {
                                                    lx.ShowGridLines = true;
                                                }
                                                else
                                                {
                                                    lx.ShowGridLines = false;
                                                }

                                                if (CB_yAxisGridLines.IsChecked == true)
                                                {
                                                    ly.ShowGridLines = true;
                                                }
                                                else
                                                {
                                                    ly.ShowGridLines = false;
                                                }
                                                chartTemp.Series.Add(columnseries);

                                                // The x-axis caption lists the selected tests. With
                                                // several, they are joined by ' + ' and the font
                                                // shrinks by 10% per test down to 6 points, so three
                                                // tests give 18 × 0.9³ ≈ 13.1 points.
                                                int scale1 = 18;
                                                int minsize = 6;
                                                if (testSelDataGrid.SelectedItems.Count == 1)
                                                {
                                                    textBlock1.FontSize = scale1;
                                                    textBlock1.Text = ((headerData)testSelDataGrid.SelectedItem).tnum + " " + ((headerData)testSelDataGrid.SelectedItem).tName;
                                                }
                                                else if (testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    double fsize = scale1;
                                                    textBlock1.FontSize = scale1;
                                                    textBlock1.Text = "";
                                                    textBlock1.TextWrapping = TextWrapping.Wrap;
                                                    int ct = 0;
                                                    foreach (object selItem in testSelDataGrid.SelectedItems)
                                                    {
                                                        // The braced block below is not governed by this if:
                                                        // it runs for every test, and only the ' + '
                                                        // separator is skipped for the first one.
                                                        if(ct > 0)
                                                           textBlock1.Text = textBlock1.Text + " + ";
                                                        {
                                                            headerData hitem = (headerData)selItem;
                                                            textBlock1.Text = textBlock1.Text + hitem.tnum + " " + hitem.tName;
                                                            fsize = fsize * 0.9;
                                                            if (fsize < minsize)
                                                                fsize = minsize;
                                                        }
                                                        ct++;
                                                    }
                                                    textBlock1.FontSize = fsize;
                                                }


                                                // Legend paragraph for this series. The underlined
                                                // heading and the optional second line use the same
                                                // colour rule as the markers, so the text matches
                                                // its series.
                                                Paragraph p = new Paragraph();
                                                Run r1 = new Run(seriesName + "\n");
                                                r1.TextDecorations = TextDecorations.Underline;
                                                r1.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    r1.Foreground = sBrush[seriesIndex];
                                                }
                                                else
                                                {
                                                    r1.Foreground = ld.seriesColor;
                                                }
                                                p.Inlines.Add(r1);
                                                // Count() here is LINQ over the string's characters,
                                                // so an empty seriesName2 leaves out the second
                                                // line.
                                                if (seriesName2.Count() > 0)
                                                {
                                                    Run ur1 = new Run(seriesName2 + "\n");

                                                    ur1.FontStyle = FontStyles.Normal;
                                                    if (ld.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                    {
                                                        ur1.Foreground = sBrush[seriesIndex];
                                                    }
                                                    else
                                                    {
                                                        ur1.Foreground = ld.seriesColor;
                                                    }
                                                    p.Inlines.Add(ur1);
                                                }
                                                // The statistics come from this pair's Stats entry,
                                                // which is non-null because the series has points.
                                                // The printed limits are ftLow and ftHi, and every
                                                // number is formatted to six significant digits.
                                                if (showStatsCB.IsChecked == true)
                                                {
                                                    p.Inlines.Add(new Run("Mean : " + Stats[statsIndex].mean.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("STDEV : " + Stats[statsIndex].stdev.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Minimum : " + Stats[statsIndex].min.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Maximum : " + Stats[statsIndex].max.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Range : " + Stats[statsIndex].range.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Count : " + Stats[statsIndex].count.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("llim : " + hd1.ftLow.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Ulim : " + hd1.ftHi.ToString("G6") + "\n\n"));
                                                }


                                                // The same document is reassigned after each
                                                // paragraph, so flowDoc2 shows every series added so
                                                // far.
                                                mflowDoc.Blocks.Add(p);
                                                flowDoc2.Document = mflowDoc;
                                            }

                                            // Line and scatter charts get the same caption and
                                            // legend handling as the histogram. Chart type 0 never
                                            // reaches this point because its pairs have no points.
                                            if (chartType != 2)
                                            {

                                                int scale1 = 18;
                                                int minsize = 6;
                                                if (testSelDataGrid.SelectedItems.Count == 1)
                                                {
                                                    textBlock1.FontSize = scale1;
                                                    textBlock1.Text = ((headerData)testSelDataGrid.SelectedItem).tnum + " " + ((headerData)testSelDataGrid.SelectedItem).tName;
                                                }
                                                else if (testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    double fsize = scale1;
                                                    textBlock1.FontSize = scale1;
                                                    textBlock1.Text = "";
                                                    textBlock1.TextWrapping = TextWrapping.Wrap;
                                                    int ct = 0;
                                                    foreach (object selItem in testSelDataGrid.SelectedItems)
                                                    {
                                                        if(ct > 0)
                                                           textBlock1.Text = textBlock1.Text + " + ";

                                                        {
                                                            headerData hitem = (headerData)selItem;
                                                            textBlock1.Text = textBlock1.Text + hitem.tnum + " " + hitem.tName;
                                                            fsize = fsize * 0.9;
                                                            if (fsize < minsize)
                                                                fsize = minsize;
                                                        }
                                                        ct++;
                                                    }
                                                    textBlock1.FontSize = fsize;
                                                }

                                                Paragraph p = new Paragraph();
                                                Run r1 = new Run(seriesName + "\n");
                                                r1.TextDecorations = TextDecorations.Underline;
                                                r1.FontStyle = FontStyles.Normal;
                                                if (ld.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                {
                                                    r1.Foreground = sBrush[seriesIndex];
                                                }
                                                else
                                                {
                                                    r1.Foreground = ld.seriesColor;
                                                }
                                                p.Inlines.Add(r1);
                                                if (seriesName2.Count() > 0)
                                                {
                                                    Run ur1 = new Run(seriesName2 + "\n");

                                                    ur1.FontStyle = FontStyles.Normal;
                                                    if (ld.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                    {
                                                        ur1.Foreground = sBrush[seriesIndex];
                                                    }
                                                    else
                                                    {
                                                        ur1.Foreground = ld.seriesColor;
                                                    }
                                                    p.Inlines.Add(ur1);
                                                }
                                                if (showStatsCB.IsChecked == true)
                                                {
                                                    p.Inlines.Add(new Run("Mean : " + Stats[statsIndex].mean.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("STDEV : " + Stats[statsIndex].stdev.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Minimum : " + Stats[statsIndex].min.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Maximum : " + Stats[statsIndex].max.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Range : " + Stats[statsIndex].range.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Count : " + Stats[statsIndex].count.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("llim : " + hd1.ftLow.ToString("G6") + "\n"));
                                                    p.Inlines.Add(new Run("Ulim : " + hd1.ftHi.ToString("G6") + "\n\n"));
                                                }


                                                mflowDoc.Blocks.Add(p);
                                                flowDoc2.Document = mflowDoc;

                                            }
                                        }
                                    }


                                    // Advanced once for every pair not skipped by continue,
                                    // whether or not it had points.
                                    statsIndex++;
                                    seriesIndex++;
                                    // openDlg is cleared after every pair, so the guard above only
                                    // blocks a call that starts while the flag is set.
                                    openDlg = false;

                                    // The grid is rebound after every pair, so rows appear as each
                                    // series is built.
                                    if (showDataCB.IsChecked == true)
                                    {
                                        dataGrid3.ItemsSource = tdatChart;
                                        dataGrid3.Items.Refresh();
                                    }
                                }
                                fileCount++;
                            }

                        }
                        else if (chartType == 4)
                        {
                            // XvY chart generation
                            List<float> xA = new List<float>();
                            List<float> yA = new List<float>();
                            // chDataXY is a shared field that is emptied before the pairs for this
                            // chart are gathered.
                            chDataXY.Clear();
                            List<string> nameA = new List<string>();
                            List<string> headerA = new List<string>();
                            if ((listBox1.SelectedItems.Count + testSelDataGrid.SelectedItems.Count) > 3)
                            {

                                MessageBox.Show("Please limit selected combinations to 2 for X vs. Y chart", "File Selection Error", MessageBoxButton.OK);
                                return;
                            }                           
                            // Nothing is drawn without a selected file; the else branch returns.
                            if (listBox1.SelectedItems.Count > 0)
                            {                                                        
                                // Single file: the first two selected tests are paired by device
                                // number, and their results come from the grid's header objects.
                                // For each result of the first test, the second test's results are
                                // scanned from the start, and the first one with the same device
                                // number supplies y. The cost therefore grows with the product of
                                // the two list sizes. This path checks no filtered flags. With
                                // only one test selected, nothing is paired.
                                if (listBox1.SelectedItems.Count == 1)
                                {
                                    logData ld = (logData)listBox1.SelectedItem;
                                    if (testSelDataGrid.SelectedItems.Count > 1)
                                    {
                                        foreach (testData3 td1 in ((headerData)testSelDataGrid.SelectedItems[0]).testdata)
                                        {
                                            int dev1 = td1.deviceNumber;
                                            foreach (testData3 td2 in ((headerData)testSelDataGrid.SelectedItems[1]).testdata)
                                            {
                                                int dev2 = td2.deviceNumber;
                                                if (dev1 == dev2)
                                                {
                                                    xA.Add(td1.value);
                                                    yA.Add(td2.value);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                      
                                }
                                else if (listBox1.SelectedItems.Count > 1)
                                {

                                    // Two files: the test number of the last selected test is
                                    // looked up in the first and the second file. The scount check
                                    // allows exactly two files here, so the last selected file and
                                    // SelectedItems[1] are the same one.
                                    logData ld1 = (logData)listBox1.SelectedItems[0];
                                    logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                    string tnum = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count - 1]).tnum;
                                    List<headerData> vhd1 = ((logData)listBox1.SelectedItems[0]).headers.Where(values => values.tnum == tnum).ToList();
                                    List<headerData> vhd2 = ((logData)listBox1.SelectedItems[1]).headers.Where(values => values.tnum == tnum).ToList();
                                      
                                    if (vhd1.Count > 0 && vhd2.Count > 0)
                                    {
                                        // Only results whose part is not flagged filtered in its
                                        // own file are kept.
                                        List<testData3> vtd1 = vhd1[0].testdata.Where(values => ld1.pdata[(int)values.index].filtered == false).ToList();
                                        List<testData3> vtd2 = vhd2[0].testdata.Where(values => ld2.pdata[(int)values.index].filtered == false).ToList();
                                        // Pairing walks a cursor ii through the second list, on
                                        // the assumption that both lists run in the same device
                                        // order. When the cursor element has the same device
                                        // number and neither result is test-filtered, the pair is
                                        // taken and the cursor moves on. A matching device with a
                                        // test-filtered result is dropped and the cursor stays.
                                        int ii = 0;
                                        foreach (testData3 td1 in vtd1)
                                        {
                                            int dev1 = td1.deviceNumber;
                                            if (vtd2.Count > ii && vtd2[ii].deviceNumber == dev1)
                                            {
                                                if (td1.testFiltered == false && vtd2[ii].testFiltered == false)
                                                {
                                                    xA.Add(td1.value);
                                                    yA.Add(vtd2[ii].value);
                                                    ii++;
                                                }
                                            }
                                            else
                                            {
                                                // On a device mismatch, the second list is searched,
                                                // and the pair is used only if exactly one match
                                                // exists. For devices 1, 2, 3 against 1, 3, device 1
                                                // matches at the cursor, device 2 finds nothing and
                                                // device 3 matches at the cursor.
                                                List<testData3> td2A = vtd2.Where(values => values.deviceNumber == dev1).ToList();
                                                if (td2A.Count == 1)
                                                {
                                                    if(td1.testFiltered == false && td2A[0].testFiltered == false)
                                                    {
                                                        xA.Add(td1.value);
                                                        yA.Add(td2A[0].value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                return;

                            int count = 0;
                            foreach (float f1 in xA)
                            {
                                double f2 = f1;
                                chartDataXY cXY = new chartDataXY();
                                // Each collected x value becomes one point with its paired y. Both
                                // lists grow together, so every point gets a y value.
                                if (count < yA.Count)
                                {
                                    cXY.xaxis = xA[count];
                                    cXY.yaxis = yA[count];
                                }
                                chDataXY.Add(cXY);
                                count++;
                            }

                            // Statistics for the x values and then the y values use a population
                            // standard deviation, dividing by n: values 1, 2 and 3 give sqrt(2 /
                            // 3) ≈ 0.816. With no pairs, Stats1 stays empty. Reading Stats1[1]
                            // below then raises ArgumentOutOfRangeException, which the outer catch
                            // ignores, so no series is added.
                            List<stats> Stats1 = new List<stats>();
                            if (xA.Count > 0 && yA.Count > 0)
                            {
                                stats newStats = new stats();
                                newStats.mean = xA.Average();
                                newStats.min = xA.Min();
                                newStats.max = xA.Max();
                                newStats.range = newStats.max - newStats.min;
                                newStats.count = xA.Count();
                                List<double> sqr_terms = new List<double>();
                                foreach (float f3 in xA)
                                {
                                    sqr_terms.Add(Math.Pow((f3 - newStats.mean), 2));
                                    v = v + sqr_terms[sqr_terms.Count - 1];
                                }
                                // v is still zero before the x pass on this path, and it is reset
                                // before the y pass.
                                newStats.stdev = Math.Sqrt(v / (sqr_terms.Count));
                                Stats1.Add(newStats);
                                stats newStats1 = new stats();
                                newStats1.mean = yA.Average();
                                newStats1.min = yA.Min();
                                newStats1.max = yA.Max();
                                newStats1.range = newStats1.max - newStats1.min;
                                newStats1.count = yA.Count();
                                List<double> sqr_terms1 = new List<double>();
                                v = 0;
                                foreach (float f3 in yA)
                                {
                                    sqr_terms1.Add(Math.Pow((f3 - newStats1.mean), 2));
                                    v = v + sqr_terms1[sqr_terms1.Count - 1];
                                }
                                newStats1.stdev = Math.Sqrt(v / (sqr_terms1.Count()));
                                Stats1.Add(newStats1);
                            }

                            // hd4 is the grid's current selected item. It supplies the provisional
                            // chart title and the caption.
                            headerData hd4 = new headerData();
                            hd4 = (headerData)testSelDataGrid.SelectedItem;
                            string xtitle = "";
                            string ytitle = "";

                            ScatterSeries ls = new ScatterSeries();
                            chart1.Title = hd4.tnum + " " + hd4.tName;
                            // The y range uses the same NaN, 8% zoom padding and zero-width rules
                            // as the per-series charts.
                            ly.Maximum = null;
                            ly.Minimum = null;
                            if (double.IsNaN(ymax))
                            {
                                ly.Maximum = null;
                            }
                            else
                            {
                                if (zoomToLimits == true)
                                    ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08f;
                                else
                                    ly.Maximum = ymax;
                            }
                            if (double.IsNaN(ymin))
                            {
                                ly.Minimum = null;
                            }
                            else
                            {
                                if (zoomToLimits == true)
                                    ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08f;
                                else
                                    ly.Minimum = ymin;
                            }
                            if ((ly.Maximum - ly.Minimum) == 0)
                            {
                                ly.Minimum = null;
                                ly.Maximum = null;
                            }
                            ly.Interval = null;

                            // Two files, one test: both header variables refer to the same test,
                            // so the title reads 'T vs. T'. The legend names come from the two
                            // files' user names.
                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                            {
                                headerData hd1 = new headerData();
                                hd1 = (headerData)testSelDataGrid.SelectedItems[0];
                                headerData hd2 = new headerData();
                                hd2 = (headerData)testSelDataGrid.SelectedItems[0];

                                ls.Title = hd2.tnum + " " + hd2.tName + " vs. " + hd1.tnum + " " + hd1.tName;
                                chart1.Title = ls.Title;
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                nameA.Add(((logData)listBox1.SelectedItems[1]).userName);
                                headerA.Add(hd1.tnum + " " + hd1.tName + " : " + hd1.units);
                                headerA.Add(hd2.tnum + " " + hd2.tName + " : " + hd2.units);
                                ls.Title = chart1.Title;
                                // The x-axis title names the first selected file, the y-axis title
                                // the last, and each adds the test and its units.
                                xtitle = ((logData)listBox1.SelectedItems[0]).userName;
                                ytitle = ((logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1]).userName;
                                xtitle = xtitle + " : " + hd1.tnum + " " + hd1.tName + " : " + hd1.units;
                                ytitle = ytitle + " : " + hd1.tnum + " " + hd1.tName + " : " + hd1.units;
                            }
                            else if (listBox1.SelectedItems.Count == 1 && testSelDataGrid.SelectedItems.Count > 1)
                            {
                                // One file, two tests: x is the first selected test and y the
                                // second, and both legend entries use the one file's name.
                                headerData hd1 = new headerData();
                                hd1 = (headerData)testSelDataGrid.SelectedItems[0];
                                headerData hd2 = new headerData();
                                hd2 = (headerData)testSelDataGrid.SelectedItems[1];

                                ls.Title = hd2.tnum + " " + hd2.tName + " vs. " + hd1.tnum + " " + hd1.tName;
                                chart1.Title = ls.Title;
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                headerA.Add(hd1.tnum + " " + hd1.tName + " : " + hd1.units);
                                headerA.Add(hd2.tnum + " " + hd2.tName + " : " + hd2.units);
                                ls.Title = chart1.Title;
                                xtitle = hd1.tName;
                                ytitle = hd2.tName;
                                xtitle = hd1.tnum + " " + xtitle + " " + hd1.units;
                                ytitle = hd2.tnum + " " + ytitle + " " + hd1.units;

                            }
                            // This caption is replaced by the series title when the legend is
                            // written below.
                            textBlock1.Text = hd4.tnum + " " + hd4.tName + " : " + hd4.units;
                            // Points bind xaxis to the horizontal axis and yaxis to the vertical
                            // axis.
                            ls.DependentValuePath = "yaxis";
                            ls.IndependentValuePath = "xaxis";
                            ls.ItemsSource = chDataXY;

                            Style lineDataPointStyle2 = new Style(typeof(ScatterDataPoint));
                            // seriesIndex is still 0 on this path, so the scatter takes the first
                            // sBrush colour.
                            lineDataPointStyle2.Setters.Add(new Setter(Control.BackgroundProperty, sBrush[seriesIndex]));
                            ls.DataPointStyle = lineDataPointStyle2;
                            ly.Orientation = AxisOrientation.Y;
                            ly.Title = ytitle;
                            Style yaxtitleStyle2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            yaxtitleStyle2.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            yaxtitleStyle2.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            yaxtitleStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            ly.TitleStyle = yaxtitleStyle2;
                            Style yaxlabelStyle2 = new Style(typeof(AxisLabel));
                            // Scientific labels with two decimals are used when the y values
                            // (Stats1[1]) exceed 1000 or fall below -1000. The x axis checks
                            // Stats1[0] the same way below.
                            if (Stats1[1].max > 1000 || Stats1[1].min < -1000)
                            {
                                yaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            }
                            else
                            {
                                yaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            }
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            ly.AxisLabelStyle = yaxlabelStyle2;
                            ls.DependentRangeAxis = ly;

                            lx.Orientation = AxisOrientation.X;
                            lx.Title = xtitle;
                            Style xaxtitleStyle2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            lx.TitleStyle = xaxtitleStyle2;
                            Style xaxlabelStyle2 = new Style(typeof(AxisLabel));
                            if (Stats1[0].max > 1000 || Stats1[0].min < -1000)
                            {
                                xaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            }
                            else
                            {
                                xaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            }
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            lx.AxisLabelStyle = xaxlabelStyle2;

                            ls.IndependentAxis = lx;
                            if (CB_xAxisGridlines.IsChecked == true)
                            {
                                lx.ShowGridLines = true;
                            }
                            else
                            {
                                lx.ShowGridLines = false;
                            }

                            if (CB_yAxisGridLines.IsChecked == true)
                            {
                                ly.ShowGridLines = true;
                            }
                            else
                            {
                                ly.ShowGridLines = false;
                            }
                            chartTemp.Series.Add(ls);
                            seriesName = ls.Title.ToString();
                            // Writes two legend paragraphs, x first and then y, coloured sBrush[0]
                            // and sBrush[1]. Each names the file and the test with its units, plus
                            // the statistics when shown.
                            if (Stats1.Count == 2)
                            {
                                for (int itemp = 0; itemp < 2; itemp++)
                                {
                                    // The caption is set to the series title on both passes.
                                    textBlock1.Text = seriesName;
                                    Paragraph p = new Paragraph();
                                    Run r1 = new Run(nameA[itemp] + "\n");
                                    r1.TextDecorations = TextDecorations.Underline;
                                    r1.FontStyle = FontStyles.Normal;
                                    r1.Foreground = sBrush[itemp];
                                    p.Inlines.Add(r1);
                                    Run ur1 = new Run(headerA[itemp] + "\n");

                                    ur1.FontStyle = FontStyles.Normal;
                                    ur1.Foreground = sBrush[itemp];
                                    p.Inlines.Add(ur1);
                                    if (showStatsCB.IsChecked == true)
                                    {
                                        p.Inlines.Add(new Run("Mean : " + Stats1[itemp].mean.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("STDEV : " + Stats1[itemp].stdev.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Minimum : " + Stats1[itemp].min.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Maximum : " + Stats1[itemp].max.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Range : " + Stats1[itemp].range.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Count : " + Stats1[itemp].count.ToString("G6") + "\n"));
                                    }
                                    mflowDoc.Blocks.Add(p);
                                    flowDoc2.Document = mflowDoc;
                                }
                            }
                        }
                        else if (chartType == 5 && (listBox1.SelectedItems.Count > 1 || testSelDataGrid.SelectedItems.Count > 1))
                        {
                            // Delta vs. device chart
                            // Delta  = difference of 2 data series for the same test for a file or multiple data series for the same file and same test

                            
                            List<int> xA = new List<int>();
                            List<float> yA = new List<float>();
                            List<float> xA1 = new List<float>();
                            List<float> yA1 = new List<float>();
                            // tpData holds one record per paired device: its number, the first
                            // series' value x, the second series' value y and delta = y - x. For
                            // example, x 1.2 and y 1.5 give a delta of 0.3.
                            List<twoPointData> tpData = new List<twoPointData>();
                            chDataXY.Clear();
                            List<string> nameA = new List<string>();
                            List<string> headerA = new List<string>();
                            if (listBox1.SelectedItems.Count > 0)
                            {
                                // One file, two tests: hd1 and hd2 are the first two selected
                                // tests, and a cursor ii walks hd2's results in step with hd1's.
                                // Once the cursor passes the end of hd2's results, the remaining
                                // results of hd1 are ignored.
                                if (listBox1.SelectedItems.Count == 1)
                                {
                                    logData ld = (logData)listBox1.SelectedItem;
                                    if (testSelDataGrid.SelectedItems.Count > 1)
                                    {
                                        headerData hd1 = (headerData)testSelDataGrid.SelectedItems[0];
                                        headerData hd2 = (headerData)testSelDataGrid.SelectedItems[1];
                                        int ii = 0;
                                        foreach (testData3 td1 in hd1.testdata)
                                        {
                                            if (hd2.testdata.Count > ii)
                                            {

                                                // When the part is flagged filtered in this file,
                                                // the result is skipped and the cursor is advanced
                                                // past its assumed partner.
                                                if (ld.pdata[(int)td1.index].filtered == false)
                                                {
                                                    // A matching device at the cursor, with neither
                                                    // result test-filtered, gives a pair and advances
                                                    // the cursor. A match with a test-filtered result is
                                                    // dropped without moving it.
                                                    if (td1.deviceNumber == hd2.testdata[ii].deviceNumber)
                                                    {
                                                        if (td1.testFiltered == false && hd2.testdata[ii].testFiltered == false)
                                                        {
                                                            twoPointData tp = new twoPointData();
                                                            tp.dev = td1.deviceNumber;
                                                            tp.x = td1.value;
                                                            tp.y = hd2.testdata[ii].value;
                                                            tp.delta = tp.y - tp.x;
                                                            tpData.Add(tp);
                                                            ii++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // On a device mismatch, hd2 is searched by device
                                                        // number and the last match found is used; unlike
                                                        // the XvY chart, several matches are accepted.
                                                        List<testData3> td2 = hd2.testdata.Where(values => values.deviceNumber == td1.deviceNumber).ToList();
                                                        if (td2.Count > 0 && td1.testFiltered == false && td2[td2.Count - 1].testFiltered == false)
                                                        {
                                                            twoPointData tp = new twoPointData();
                                                            tp.dev = td1.deviceNumber;
                                                            tp.x = td1.value;
                                                            tp.y = td2[td2.Count - 1].value;
                                                            tp.delta = tp.y - tp.x;
                                                            tpData.Add(tp);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ii++;
                                                }
                                            }
                                        }
                                    }

                                }

                                else if (listBox1.SelectedItems.Count > 1)
                                {

                                    // Two files, one test (exactly two files, as in the XvY
                                    // chart): the same cursor walk is used.
                                    logData ld1 = (logData)listBox1.SelectedItems[0];
                                    logData ld2 = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                    string tnum = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count - 1]).tnum;
                                    List<headerData> vhd1 = ((logData)listBox1.SelectedItems[0]).headers.Where(values => values.tnum == tnum).ToList();
                                    List<headerData> vhd2 = ((logData)listBox1.SelectedItems[1]).headers.Where(values => values.tnum == tnum).ToList();
                                    if (vhd1.Count > 0 && vhd2.Count > 0)
                                    {
                                        int ii = 0;
                                        foreach (testData3 td1 in vhd1[0].testdata)
                                        {
                                            if (vhd2[0].testdata.Count > ii)
                                            {
                                                // Here the pair is skipped and the cursor advanced
                                                // when either the first file's part or the second
                                                // file's part at the cursor is flagged filtered.
                                                if (ld1.pdata[(int)td1.index].filtered == false && ld2.pdata[(int)vhd2[0].testdata[ii].index].filtered == false)
                                                {
                                                    if (td1.deviceNumber == vhd2[0].testdata[ii].deviceNumber)
                                                    {
                                                        if (td1.testFiltered == false && vhd2[0].testdata[ii].testFiltered == false)
                                                        {
                                                            twoPointData tp = new twoPointData();
                                                            tp.dev = td1.deviceNumber;
                                                            tp.x = td1.value;
                                                            tp.y = vhd2[0].testdata[ii].value;
                                                            tp.delta = tp.y - tp.x;
                                                            tpData.Add(tp);
                                                            ii++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        List<testData3> td2 = vhd2[0].testdata.Where(values => values.deviceNumber == td1.deviceNumber).ToList();
                                                        if (td2.Count > 0 && td1.testFiltered == false && td2[td2.Count - 1].testFiltered == false)
                                                        {
                                                            twoPointData tp = new twoPointData();
                                                            tp.dev = td1.deviceNumber;
                                                            tp.x = td1.value;
                                                            tp.y = td2[td2.Count - 1].value;
                                                            tp.delta = tp.y - tp.x;
                                                            tpData.Add(tp);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ii++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                return;
                            // Each record becomes a point of device number against delta.
                            foreach (twoPointData tp1 in tpData)
                            {
                                chartDataXY cXY = new chartDataXY();
                                cXY.xaxis = tp1.dev;
                                cXY.yaxis = tp1.delta;
                                chDataXY.Add(cXY);
                            }

                            // Statistics are taken over the x and y values, not over the deltas,
                            // with the same population standard deviation as the XvY chart; v is
                            // still zero for the x pass. With no records, Stats1 stays empty, and
                            // reading Stats1[1] below ends the update through the quietly handled
                            // ArgumentOutOfRangeException.
                            List<stats> Stats1 = new List<stats>();
                            if (tpData.Count > 0)
                            {
                                List<float> data_x = new List<float>();
                                List<float> data_y = new List<float>();
                                foreach (twoPointData tp in tpData)
                                {
                                    data_x.Add(tp.x);
                                    data_y.Add(tp.y);
                                }

                                stats newStats = new stats();
                                newStats.mean = data_x.Average();
                                newStats.min = data_x.Min();
                                newStats.max = data_x.Max();
                                newStats.range = newStats.max - newStats.min;
                                newStats.count = data_x.Count();
                                List<double> sqr_terms = new List<double>();
                                foreach (float f3 in data_x)
                                {
                                    sqr_terms.Add(Math.Pow((f3 - newStats.mean), 2));
                                    v = v + sqr_terms[sqr_terms.Count - 1];
                                }
                                newStats.stdev = Math.Sqrt(v / (sqr_terms.Count));
                                Stats1.Add(newStats);
                                stats newStats1 = new stats();
                                List<double> sqr_terms1 = new List<double>();
                                // data_y has one value per record, so this holds whenever tpData
                                // is non-empty and Stats1 ends with two entries.
                                if (data_y.Count > 0)
                                {
                                    newStats1.mean = data_y.Average();
                                    newStats1.min = data_y.Min();
                                    newStats1.max = data_y.Max();
                                    newStats1.range = newStats1.max - newStats1.min;
                                    newStats1.count = data_y.Count();
                                    v = 0;
                                    foreach (float f3 in data_y)
                                    {
                                        sqr_terms1.Add(Math.Pow((f3 - newStats1.mean), 2));
                                        v = v + sqr_terms1[sqr_terms1.Count - 1];
                                    }
                                    newStats1.stdev = Math.Sqrt(v / (sqr_terms1.Count()));
                                    Stats1.Add(newStats1);
                                }
                            }
                            headerData hd4 = new headerData();
                            hd4 = (headerData)testSelDataGrid.SelectedItem;
                            string xtitle = "";
                            string ytitle = "";

                            // The delta line uses the same y-range rules as the other charts.
                            LineSeries ls = new LineSeries();
                            chart1.Title = hd4.tnum + " " + hd4.tName;
                            ly.Maximum = null;
                            ly.Minimum = null;
                            if (double.IsNaN(ymax))
                            {
                                ly.Maximum = null;
                            }
                            else
                            {
                                if (zoomToLimits == true)
                                    ly.Maximum = ymax + Math.Abs(ymax - ymin) * 0.08f;
                                else
                                    ly.Maximum = ymax;
                            }
                            if (double.IsNaN(ymin))
                            {
                                ly.Minimum = null;
                            }
                            else
                            {
                                if (zoomToLimits == true)
                                    ly.Minimum = ymin - Math.Abs(ymax - ymin) * 0.08f;
                                else
                                    ly.Minimum = ymin;
                            }
                            if ((ly.Maximum - ly.Minimum) == 0)
                            {
                                ly.Minimum = null;
                                ly.Maximum = null;
                            }
                            ly.Interval = null;

                            // The title reads 'second - first'. With two files and one test, both
                            // sides are the same test; otherwise they are the first two selected
                            // tests. nameA gets the two files' user names, or the one file's name
                            // twice.
                            if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                            {
                                headerData hd1 = new headerData();
                                hd1 = (headerData)testSelDataGrid.SelectedItems[0];
                                headerData hd2 = new headerData();
                                hd2 = (headerData)testSelDataGrid.SelectedItems[0];
                                ls.Title = hd2.tnum + " " + hd2.tName + " - " + hd1.tnum + " " + hd1.tName;
                                chart1.Title = ls.Title;
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                nameA.Add(((logData)listBox1.SelectedItems[1]).userName);
                                headerA.Add(hd1.tnum + " " + hd1.tName + " : " + hd1.units);
                                headerA.Add(hd2.tnum + " " + hd2.tName + " : " + hd2.units);
                                ls.Title = chart1.Title;
                            }
                            else
                            {
                                headerData hd1 = new headerData();
                                hd1 = (headerData)testSelDataGrid.SelectedItems[0];
                                headerData hd2 = new headerData();
                                hd2 = (headerData)testSelDataGrid.SelectedItems[1];

                                ls.Title = hd2.tnum + " " + hd2.tName + " - " + hd1.tnum + " " + hd1.tName;
                                chart1.Title = ls.Title;
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                nameA.Add(((logData)listBox1.SelectedItems[0]).userName);
                                headerA.Add(hd1.tnum + " " + hd1.tName + " : " + hd1.units);
                                headerA.Add(hd2.tnum + " " + hd2.tName + " : " + hd2.units);
                                ls.Title = chart1.Title;

                            }
                            // hd5 is the grid's current selected item, and its units title the
                            // delta axis.
                            headerData hd5 = new headerData();
                            hd5 = (headerData)testSelDataGrid.SelectedItem;
                            textBlock1.Text = hd4.tnum + " " + hd4.tName + " : " + hd4.units;
                            ls.DependentValuePath = "yaxis";
                            ls.IndependentValuePath = "xaxis";
                            ls.ItemsSource = chDataXY;

                            Style lineDataPointStyle2 = new Style(typeof(LineDataPoint));
                            // As in the XvY chart, seriesIndex is 0 here, so the line takes the
                            // first sBrush colour.
                            lineDataPointStyle2.Setters.Add(new Setter(Control.BackgroundProperty, sBrush[seriesIndex]));
                            ls.DataPointStyle = lineDataPointStyle2;
                            ly.Orientation = AxisOrientation.Y;
                            ly.Title = hd5.units;
                            ly.FontSize = axFontSize;
                            Style yaxlabelStyle2 = new Style(typeof(AxisLabel));
                            // Label formats are chosen from the y statistics for the vertical axis
                            // and from the x statistics for the horizontal axis, using the same
                            // ±1000 rule.
                            if (Stats1[1].max > 1000 || Stats1[1].min < -1000)
                            {
                                yaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            }
                            else
                            {
                                yaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            }
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            yaxlabelStyle2.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            ly.AxisLabelStyle = yaxlabelStyle2;
                            ls.DependentRangeAxis = ly;

                            lx.Orientation = AxisOrientation.X;
                            lx.Title = "Device Number";
                            lx.FontSize = axFontSize;
                            Style xaxtitleStyle2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Normal));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
                            xaxtitleStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            lx.TitleStyle = xaxtitleStyle2;
                            Style xaxlabelStyle2 = new Style(typeof(AxisLabel));
                            if (Stats1[0].max > 1000 || Stats1[0].min < -1000)
                            {
                                xaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));
                            }
                            else
                            {
                                xaxlabelStyle2.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                            }
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontStyleProperty, axFontStyle));
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontFamilyProperty, axFontFamily));
                            xaxlabelStyle2.Setters.Add(new Setter(Control.FontWeightProperty, axFontWeight));
                            lx.AxisLabelStyle = xaxlabelStyle2;
                            lx.AxisLabelStyle = xaxlabelStyle2;

                            ly.Interval = null;
                            ls.IndependentAxis = lx;
                            chartTemp.Series.Add(ls);
                            seriesName = ls.Title.ToString();
                            // The legend matches the XvY chart: two paragraphs coloured sBrush[0]
                            // and sBrush[1], with statistics for the x and the y values when
                            // shown.
                            if (Stats1.Count == 2)
                            {
                                for (int itemp = 0; itemp < 2; itemp++)
                                {
                                    textBlock1.Text = seriesName;
                                    Paragraph p = new Paragraph();
                                    Run r1 = new Run(nameA[itemp] + "\n");
                                    r1.TextDecorations = TextDecorations.Underline;
                                    r1.FontStyle = FontStyles.Normal;
                                    r1.Foreground = sBrush[itemp];
                                    p.Inlines.Add(r1);
                                    Run ur1 = new Run(headerA[itemp] + "\n");

                                    ur1.FontStyle = FontStyles.Normal;
                                    ur1.Foreground = sBrush[itemp];
                                    p.Inlines.Add(ur1);
                                    if (showStatsCB.IsChecked == true)
                                    {
                                        p.Inlines.Add(new Run("Mean : " + Stats1[itemp].mean.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("STDEV : " + Stats1[itemp].stdev.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Minimum : " + Stats1[itemp].min.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Maximum : " + Stats1[itemp].max.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Range : " + Stats1[itemp].range.ToString("G6") + "\n"));
                                        p.Inlines.Add(new Run("Count : " + Stats1[itemp].count.ToString("G6") + "\n"));
                                    }
                                    mflowDoc.Blocks.Add(p);
                                    flowDoc2.Document = mflowDoc;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When there are too many pairs for the chart type, nothing is drawn and the
                    // status bar says so.
                    statusBar1.Items.Add("Too many series chosen, chart plotting disabled.");
                }
            }

            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception e1)
            {
                // Any exception other than ArgumentOutOfRangeException is reported with its
                // message; the partly built chart stays as it is.
                MessageBox.Show("Error Updating Chart.\nException details:\n" + e1.Message, "Charting Error", MessageBoxButton.OK);
            }
            // the limit markers once the chart has its new axes
            if (chartTemp == chart1)
                Dispatcher.BeginInvoke(new Action(() => chart1_SizeChanged(this, null)), System.Windows.Threading.DispatcherPriority.Loaded);
            dlog("exiting update chart");
            return;   
        }







    }
}
