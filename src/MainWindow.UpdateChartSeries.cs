/*
 * Rebuilds the chart, the test label in textBlock1 and the statistics panel from the current
 * log-file and test selections, for five chart types picked by chartType: 1 line, 2 histogram, 3
 * scatter, 4 X versus Y and 5 delta. updateChartSeries first resets chart1, the status bar and the
 * point grid, and checks the selection counts. For types 1 to 3 it then walks every selected file
 * against every selected test and builds one series per pair. For types 4 and 5 it pairs two value
 * lists into a single series. The x and y limits passed in become data filters and explicit bounds
 * on lx and ly, widened by 8% of their span when zoomToLimits is set. Each series appends a
 * paragraph to one shared FlowDocument shown in flowDoc2.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using TextBox = System.Windows.Controls.TextBox;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using System.Printing;

using System.Windows.Documents.Serialization;
using System.Windows.Media.Effects;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using galmeTec;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit;
using System.Windows.Forms;



 namespace galmeTec {
/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
     {

        
         /// <summary>
         /// chartTemp receives the new series, while the cleared series list, titles and status
         /// text belong to chart1. clear only decides whether chartTemp's existing series are
         /// removed first. xmin and xmax filter device numbers for line and scatter charts but
         /// measured values for histograms, and NaN in either one lifts the filter. ymin and ymax
         /// only set ly's bounds, and NaN leaves that bound automatic.
         /// </summary>
         private void updateChartSeries(Chart chartTemp, bool clear, double xmin, double xmax, double ymin, double ymax)
         {
             stats_struct s_struct;
             stats_struct vstats;
             stats_struct xstats;
             stats_struct ystats;
             // statstemp gets one entry per resolved file and test pair, null when the pair has no
             // data after filtering, so statstemp[counter] lines up with the series being built.
             List<stats> statstemp = new List<stats>();
             // v sums squared deviations. The per-pair loop resets it for each series; for chart
             // types 4 and 5 it is still 0 when their statistics start, because only the branch
             // for types below 4 changes it.
             double v = 0;
             // seriescount indexes sBrush and advances once per resolved file and test pair,
             // giving each series the next colour; chart types 4 and 5 read it while it is still
             // 0.
             int seriescount = 0;
             int tabIndex = 0;
             string seriesName = "";
             string seriesName2 = "";
             string seriesName3 = "";
             // While filteringActive is set the method returns before touching any control, so the
             // chart drawn before stays on screen unchanged.
             if (filteringActive)
                 return;
             
             // ly.Interval and the statistics document are reset up front, so a histogram's count
             // interval or an older legend does not carry over into the next chart.
             ly.Interval = null;
             flowDoc2.Document = null;

             // double.IsInfinity is true for both signs, so either infinity in xmin becomes
             // Double.MinValue, the most negative finite double, before any filter or bound uses
             // it.
             if (double.IsInfinity(xmin))
             {
                 dlog("xmin=Infinity, xmin set to Double max=" + xmin);
                 xmin = Double.MinValue;
             }
             else dlog("xmin=" + xmin);
             // Likewise either infinity in xmax becomes Double.MaxValue.
             if (double.IsInfinity(xmax))
             {
                 xmax = Double.MaxValue;
                 dlog("xmax=Infinity, xmax set to Double max=" + xmax);

             }
             else dlog("xmax=" + xmax);

             
             s_struct.max = 0;
             s_struct.min = 0;
             s_struct.mean = 0;
             s_struct.range = 0;
             s_struct.stdev = 0;
             vstats.max = 0;
             vstats.min = 0;
             vstats.mean = 0;
             vstats.range = 0;
             vstats.stdev = 0;
             xstats.max = 0;
             xstats.min = 0;
             xstats.mean = 0;
             xstats.range = 0;
             xstats.stdev = 0;
             ystats.max = 0;
             ystats.min = 0;
             ystats.mean = 0;
             ystats.range = 0;
             ystats.stdev = 0;


             // The status bar, chart1's series and title, and textBlock1 are cleared before the
             // selection check, so with no test selected the method leaves an empty chart rather
             // than the previous one.
             statusBar1.Items.Clear();
             chart1.Series.Clear();
             chart1.Title = "";

             

             textBlock1.Text= "";


             if (testSelDataGrid.SelectedItems.Count < 1) return;

             // FindName searches chart1's applied control template and returns null when no
             // element named ChartSelectCanvas is there, hence the null check before its children
             // are removed.
             Canvas chartSelectCanvasDyn = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
             if (chartSelectCanvasDyn != null) chartSelectCanvasDyn.Children.Clear();
               

             // tdatChart backs dataGrid3's point rows. It is emptied here and, when showDataCB is
             // checked, refilled point by point in the per-pair loop.
             if (dataGrid3 != null)
             {
                 tdatChart.Clear();
                 dataGrid3.Items.Refresh();
             }
             // scount adds the selected log files to the selected tests. Example: one file with
             // two tests gives 3, and two files with one test also gives 3.
             int scount = this.listBox1.SelectedItems.Count + this.testSelDataGrid.SelectedItems.Count;
             dlog("scount=" + scount);

             // X versus Y and delta charts need exactly two data sources, which with the count
             // above means scount must be 3. The message reports scount - 1, so one file with one
             // test reads "1 item(s) selected".
             if (chartType == 4 | chartType == 5)
             {
                 if (scount != 3)
                 {
                     statusBar1.Items.Clear();
                     if (chartType == 4)
                         statusBar1.Items.Add("XvY Chart selected.  Please select two items.  You currently have " + (scount - 1) + " item(s) selected.");
                     else
                         statusBar1.Items.Add("Delta Chart selected.  Please select two data series.  You currently have " + (scount - 1) + " item(s) selected.");
                     // This red styling stays on statusBar1 for later messages, since nothing
                     // further down in this method resets it.
                     statusBar1.FontSize = 12;
                     statusBar1.FontWeight = FontWeights.Normal;
                     statusBar1.Foreground = new SolidColorBrush(Colors.Red);
                     return;
                 }

             }

             // histoValues pools the in-range values of every selected file and test for
             // histograms when zoomToLimits is off. When it is non-empty and an x limit is NaN,
             // its extremes replace the series' own as the bin range, so the histogram series
             // share bin edges.
             List<float> histoValues = new List<float>();

              
           
				// With data display on, dataGrid3 is unbound while tdatChart is rebuilt, and it is
				// rebound to tdatChart after each pair at the end of the per-pair loop.
				if (showDataCB.IsChecked == true)
				{
					dlog("show data=true");
                    tdatChart.Clear();
                    dataGrid3.ItemsSource = null;
				}

             // All series building runs inside this try. An ArgumentOutOfRangeException ends the
             // update without a message, any other exception is shown in a message box, and series
             // added before the failure stay on chartTemp.
             try{

             dlog("datalog files selected=" + listBox1.SelectedItems.Count);
             dlog("tests selected=" + testSelDataGrid.SelectedItems.Count);
             // Plotting runs only while files times tests stays below 40. Example: 4 files and 10
             // tests give 40 and only the status message appears, while 3 files and 13 tests give
             // 39 and are plotted.
             if ((listBox1.SelectedItems.Count * this.testSelDataGrid.SelectedItems.Count)  < 40)
             {
                 // When openDlg is set, nothing is drawn. The per-pair loop clears the flag after
                 // each series.
                 if (!openDlg)
                 {
                     // Only chartTemp's own series depend on clear, because chart1's series were
                     // already removed above.
                     if (clear)
                         chartTemp.Series.Clear();
                     // fd is shared by every series of this call: each appends a paragraph and
                     // flowDoc2.Document is set to the same document again, so the panel lists all
                     // series drawn so far.
                     FlowDocument fd = new FlowDocument();
                     fd.FontFamily = new FontFamily("Garamond");
                     fd.FontSize = 10;
                     
                     // Types 1 to 3 build one series per file and test pair here. Types 4 and 5
                     // are handled after this block with their own pairing of two sources.
                     if (chartType < 4)
                     {
                     // For histograms this pre-pass fills histoValues before any series exists, so
                     // the first series can already use the pooled bin range.
                     if (chartType == 2 )
                     {
                         dlog("chart type = histo, calculating stats");
                         if (this.testSelDataGrid.SelectedItems.Count > 0)
                         {
                             string test = this.testSelDataGrid.SelectedItem.ToString();
                             dlog("testSelDataGrid.selectedItem name = " + test);
                             // A grid that lets users add rows can select
                             // CollectionView.NewItemPlaceholder, whose text is
                             // "{NewItemPlaceholder}". With that row selected the method stops,
                             // leaving the chart cleared.
                             if (test == "{NewItemPlaceholder}")
                                 return;
                         }
                         // With zoomToLimits on, the pre-pass is skipped, so histoValues stays
                         // empty and each series' bins come from the given limits or its own
                         // values.
                         if (!zoomToLimits) 
                         {
							foreach (logData lfile in listBox1.SelectedItems)
							{
                                 dlog("logfile loop, name = " + lfile.logFileName);
                                 // Every selected test is combined with every selected file, so n
                                 // files and m tests give n × m passes.
                                 foreach (headerData hd2 in testSelDataGrid.SelectedItems)
                                 {

                                     logData lf = lfile;
                                     {
                                         dlog("Header file loop, test name = " + hd2.tnum + " " + hd2.tName);
                                         headerData temp = new headerData();
                                         // The selected test's index is tried first as a position
                                         // in this file's headers. If it is out of range or that
                                         // header has a different tnum, the first header with a
                                         // matching tnum is taken instead.
                                         if (hd2.index < lf.headers.Count())
                                         {
                                             temp = lf.headers[(int)hd2.index];
                                         }
                                         else
                                         {
                                             List<headerData> lh1 = new List<headerData>();
                                             lh1 = lf.headers.Where(header => header.tnum == hd2.tnum).ToList();
                                             if (lh1.Count > 0)
                                                 temp = lh1[0];
                                         }
                                         // This second lookup covers a positional hit that names a
                                         // different test, such as when two files list their tests
                                         // in a different order.
                                         if (temp.tnum != hd2.tnum)
                                         {
                                             List<headerData> lh2 = new List<headerData>();
                                             lh2 = lf.headers.Where(header => header.tnum == hd2.tnum).ToList();
                                             if (lh2.Count > 0)
                                                 temp = lh2[0];
                                         }

                                         List<float> temp2 = new List<float>();
                                         List<testData3> temp3 = new List<testData3>();
                                         {
                                             double xmin_temp;
                                             double xmax_temp;

                                             // A NaN in either limit lifts range filtering by
                                             // using the whole double range as the window.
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
                                             // When both limits are equal the window becomes -1 to
                                             // 1 instead. Example: xmin = xmax = 5 keeps only
                                             // values between -1 and 1.
                                             if (xmax_temp - xmin_temp == 0)
                                             {
                                                 xmin_temp = -1;
                                                 xmax_temp = 1;
                                             }
                                             try
                                             {

                                                 // A value is kept when its part, found in lf.pdata
                                                 // through part.index, is not filtered, the value is
                                                 // not test-filtered, and it lies inside the
                                                 // inclusive window. The non-short-circuit &
                                                 // evaluates every operand for each value, and any
                                                 // exception empties temp3 so this pair adds nothing.
                                                 temp3 = temp.testdata.Where(part => !lf.pdata[(int)part.index].filtered & !part.testFiltered & part.value >= xmin_temp & part.value <= xmax_temp).ToList();
                                             }
                                             catch
                                             {
                                                 temp3.Clear();
                                             }
                                         }
                                         dlog("vtd count = " + temp3.Count);
                                         if (temp3.Count > 0)
                                         {
                                             // Values are converted from each testData3 one at a
                                             // time into histoValues; NaN never gets this far
                                             // because comparisons with NaN fail the window test.
                                             foreach (testData3 t3 in temp3)
                                             {
                                                 float v2 = t3.value;
                                                 histoValues.Add(v2);
                                             }
                                         }
                                     }
                                     dlog("done calculating histo stats");
                                 }
							}
						 }
                     }

                     // counter indexes statstemp for the pair being built and moves together with
                     // seriescount at the end of each resolved pair.
                     int counter = 0;
					foreach (logData lf in listBox1.SelectedItems)
					{
                         dlog("chart update main log file loop, name = " + lf.logFileName);
                         foreach (headerData hd2 in testSelDataGrid.SelectedItems)
                         {

							 {
                                 dlog("header data loop, name = " + hd2.tnum + " " + hd2.tName);
                                 headerData temp;
                                 // This uses the same header resolution as the pre-pass, except
                                 // that a test number missing from this file skips the pair with
                                 // continue. That skips the statstemp entry and the counter and
                                 // seriescount increments too, so they stay aligned.
                                 if (hd2.index < lf.headers.Count())
                                 {
                                     temp = lf.headers[(int)hd2.index];
                                 }
                                 else
                                 {
                                     List<headerData> lh1 = new List<headerData>();
                                     lh1 = lf.headers.Where(header => header.tnum == hd2.tnum).ToList();
                                     if (lh1.Count > 0)
                                         temp = lh1[0];
                                     else
                                         continue;

                                 }
                                 if (temp.tnum != hd2.tnum)
                                 {
                                     List<headerData> lh2 = new List<headerData>();
                                     lh2 = lf.headers.Where(header => header.tnum == hd2.tnum).ToList();
                                     if (lh2.Count > 0)
                                         temp = lh2[0];
                                     else
                                         continue;
                                 }

                                 List<float> temp2 = new List<float>();
                                 List<testData3> temp3 = new List<testData3>();

                                 // chData is replaced with a new list for each pair, so every
                                 // series keeps its own ItemsSource while the field ends up
                                 // holding the last series' points.
                                 chData = new List<chartData>();

                                 // Line and scatter charts filter by device number, not value. A
                                 // point stays when its part's deviceNum lies in the window with
                                 // the upper limit excluded, part and test are unfiltered and the
                                 // value is not NaN. Example: xmin 1 and xmax 5 keep device 1 but
                                 // drop device 5.
                                 if (chartType == 1 || chartType == 3)
                                 {
                                     double xmin_temp;
                                     double xmax_temp;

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
                                     temp3 = temp.testdata.Where(part => !lf.pdata[(int)part.index].filtered & !part.testFiltered & lf.pdata[(int)part.index].deviceNum >= xmin_temp & lf.pdata[(int)part.index].deviceNum < xmax_temp & !float.IsNaN(part.value)).ToList();
                                     dlog("vtd count = " + temp3.Count);
                                 }
                                 else if (chartType == 2)
                                 {
                                     double xmin_temp;
                                     double xmax_temp;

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
                                     if (xmax_temp - xmin_temp == 0)
                                     {
                                         xmin_temp = -1;
                                         xmax_temp = 1;
                                     }
                                     try
                                     {
                                         temp3 = temp.testdata.Where(part => !lf.pdata[(int)part.index].filtered & !part.testFiltered & part.value >= xmin_temp & part.value <= xmax_temp).ToList();
                                     }
                                     catch
                                     {
                                     }
                                 }
                                 // Statistics come straight from the filtered values: mean,
                                 // minimum, maximum, range and count from temp2, and the standard
                                 // deviation from v, which is summed during the point loop below.
                                 if (temp3.Count > 0)
                                 {

                                     stats temps = new stats();
                                     temp2 = temp3.Select(part => part.value).ToList();
                                     temps.mean = temp2.Average();
                                     temps.min = temp2.Min();
                                     temps.max = temp2.Max();
                                     temps.range = temps.max - temps.min;
                                     temps.count = temp2.Count();

                                     List<double> h1 = new List<double>();
                                     // v restarts at zero for each series, so one series'
                                     // deviations do not leak into the next.
                                     v = 0;
                                     foreach (testData3 t3 in temp3)
                                     {
                                         // Each point yields a chartData for the chart and a
                                         // testData2 row for the grid.
                                         chartData v1 = new chartData();
                                         testData2 t2 = new testData2();
                                         v1.deviceNum = lf.pdata[(int)t3.index].deviceNum;
                                         // A float exceeds double.MaxValue only when it is
                                         // positive infinity, so such values are plotted at
                                         // double.MaxValue. Every other float converts to double
                                         // exactly.
                                         if (t3.value > double.MaxValue)
                                         {
                                             v1.value = double.MaxValue;
                                         }
                                         else
                                             v1.value = (double)t3.value;
                                         // Each chartData keeps its part index, the header index
                                         // and the file id alongside its coordinates.
                                         v1.partIndex = (int)t3.index;
                                         v1.headerIndex = temp.index;
                                         v1.lfIndex = lf.id;
                                         chData.Add(v1);
                                         // Each squared deviation from the mean goes into h1 and
                                         // is added to v. Example: values 1, 2, 3 have mean 2 and
                                         // give v = 1 + 0 + 1 = 2.
                                         h1.Add(Math.Pow(t3.value - temps.mean, 2));
                                         v += h1[h1.Count - 1];
                                         // t2 is the dataGrid3 row for this point, with test name,
                                         // number, result, limits vrLo and vrHi, units and value.
                                         // It is built for every point but only added when
                                         // showDataCB is checked.
                                         t2.tname = temp.tName;
                                         t2.tnum = temp.tnum;
                                         t2.result = t3.testResult;
                                         t2.llim = temp.vrLo;
                                         t2.ulim = temp.vrHi;
                                         t2.units = temp.units;
                                         t2.value = t3.value;
                                         t2.dnum = t3.deviceNumber;
                                         t2.dnum = lf.pdata[(int)t3.index].deviceNum;
                                         t2.pindex = lf.pdata[(int)t3.index].index;
                                         t2.lindex = (uint)lf.id;
                                         t2.hindex = (uint)temp.index;
                                         // The file column shows the user-given name when it is
                                         // non-empty, otherwise the log file name.
                                         if (!string.IsNullOrEmpty(lf.userName)) t2.lfile = lf.userName;
                                         else t2.lfile = lf.logFileName;
                                         if (showDataCB.IsChecked == true)
                                         {
                                             tdatChart.Add(t2);
                                            
                                         }
                                     }
                                     // Sample standard deviation with n - 1 below: the values
                                     // above give sqrt(2 / 2) = 1. A single value gives 0 / 0,
                                     // which is NaN in double arithmetic.
                                     temps.stdev = Math.Sqrt(v / (h1.Count() - 1));
                                     statstemp.Add(temps);
                                 }
                                 else statstemp.Add(null);
                                 // Series, axes and legend are built only for pairs with data,
                                 // while empty pairs still advance counter and seriescount.
                                 if (temp3.Count > 0)
                                 {
                                     if (chartType == 1) // styles  " line series" data driven
                                     {
                                         // This title is provisional; the naming branches below
                                         // replace it for each selection shape.
                                         chart1.Title = temp.tnum + " " + temp.tName;
                                         dlog("chart title = " + chart1.Title);

                                         // ly's bounds are cleared and then set from ymin and
                                         // ymax. NaN leaves a bound automatic, and zoomToLimits
                                         // widens each side by 8% of the span. Example: ymin 0 and
                                         // ymax 10 give -0.8 to 10.8 with zoom, 0 to 10 without.
                                         ly.Maximum = null;
                                         ly.Minimum = null;
                                         if (double.IsNaN(ymax) == true)
                                             ly.Maximum = null;
                                         else
                                         {
                                             if (zoomToLimits)
                                             {
                                                 ly.Maximum = ymax + (Math.Abs(ymax - ymin) * .08);
                                             }
                                             else
                                                ly.Maximum = ymax;
                                         }
                                         if (double.IsNaN(ymin) == true)
                                             ly.Minimum = null;
                                         else
                                         {
                                             
                                             if(zoomToLimits)
                                                ly.Minimum = ymin - (Math.Abs(ymax - ymin) * .08);
                                             else
                                                ly.Minimum = ymin;

                                             // Nullable subtraction gives null when either bound
                                             // is null, so only two equal bounds reach this reset.
                                             // Both go back to automatic instead of leaving a
                                             // zero-height range.
                                             if ((ly.Maximum - ly.Minimum) == 0)
                                             {
                                                 ly.Minimum = null;
                                                 ly.Maximum = null;
                                             }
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

                                         LineSeries myLine = new LineSeries();

                                         // Naming depends on the selection shape. Several files
                                         // with at most one test give the test on the series and
                                         // the file on the chart. Several of both give file and
                                         // test on each series. Otherwise the series carries the
                                         // test and the chart the file.
                                         if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                         {
                                             myLine.Title = temp.tnum + " " + temp.tName;
                                             if (lf.userName != null)
                                                 chart1.Title = lf.userName;
                                             else
                                                 chart1.Title = lf.logFileName;

                                             // seriesName and seriesName2 become the underlined
                                             // and the plain line of this series' legend
                                             // paragraph. A null userName joins as an empty string
                                             // there.
                                             seriesName = lf.userName;
                                             seriesName2 = temp.tnum + " " + temp.tName;

                                         }
                                         else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                         {
                                             tabIndex = testSelDataGrid.SelectedItems.Count;
                                             if (lf.userName != null)
                                                 seriesName = lf.userName;
                                             else
                                                 seriesName = lf.logFileName;
                                             myLine.Title = seriesName + " " + temp.tnum + " " + temp.tName;
                                             chart1.Title = seriesName3;

                                             seriesName2 = temp.tnum + " " + temp.tName;



                                         }
                                         else
                                         {
                                             myLine.Title = temp.tnum + " " + temp.tName;
                                             if (lf.userName != null)
                                                 chart1.Title = lf.userName;
                                             else
                                                 chart1.Title = lf.logFileName;

                                             seriesName = lf.userName;
                                             seriesName2 = temp.tnum + " " + temp.tName;
                                         }
                                         dlog("seriesName = " + seriesName + " seriesName2 = " + seriesName2);

										 // The series reads the value and deviceNum properties of
										 // each chartData, so these path strings must match that
										 // type's property names.
										 myLine.DependentValuePath = "value";
                                         myLine.IndependentValuePath = "deviceNum";

                                         myLine.ItemsSource = chData;

                                        Style lineData = new Style(typeof(LineDataPoint));
                                        // lf.seriesColor is used only when fewer than two tests
                                        // are selected; otherwise sBrush[seriescount] tells the
                                        // series apart. The legend text further down follows the
                                        // same rule, so points and text match.
                                        if (lf.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                            lineData.Setters.Add(new Setter(BackgroundProperty, lf.seriesColor));
                                        else
                                            lineData.Setters.Add(new Setter(BackgroundProperty, sBrush[seriescount]));

                                        dlog("series index = " + seriescount);
                                        dlog("series color = " + sBrush[seriescount].ToString());
                                        // A null Template keeps the data points from rendering.
                                        // The "never" option always does this, and the dynamic
                                        // option only when too many points would be visible.
                                        if (RB_dpNever.IsChecked == true)
                                         {
                                             lineData.Setters.Add(new Setter(ContentControl.TemplateProperty, (ControlTemplate)null));
                                             dlog("data points disabled");
                                         }
                                         else if (RB_dpDynamic.IsChecked == true)
                                         {
                                             int visibleCount = 0;
                                             dlog("dynamic data points enabled");
                                             // When any of the four explicit bounds is unset,
                                             // visibleCount ends up as the size of the whole
                                             // series.
                                             if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null)
                                             {

                                                 List<chartData> chartDataList = new List<chartData>();
                                                 chartDataList = chData.Where(values => values.value >= ly.ActualMinimum.Value &&
                                                               values.value <= ly.ActualMaximum.Value &&
                                                               values.deviceNum >= lx.ActualMinimum.Value &&
                                                               values.deviceNum <= lx.ActualMaximum.Value).ToList();
                                                 visibleCount = chData.Count;
                                                 dlog("visible count = " + visibleCount);
                                             }
                                             else
                                             {

                                                 // With all four bounds set, only points inside both
                                                 // ranges, edges included, are counted. Example: if
                                                 // maxDataPoints were 500 and 600 points fell inside,
                                                 // the points would be hidden.
                                                 List<chartData> chartDatalist = new List<chartData>();

                                                 chartDatalist = chData.Where(values =>
                                                  values.value >= ly.Minimum &&
                                                             values.value <= ly.Maximum &&
                                                             values.deviceNum >= lx.Minimum &&
                                                             values.deviceNum <= lx.Maximum).ToList();

                                                 visibleCount = chartDatalist.Count;
                                                 dlog("visible count = " + visibleCount);

                                             }
                                             if (visibleCount > maxDataPoints)
                                             {
                                                 dlog("visible count exceeded max data points");

                                                 lineData.Setters.Add(new Setter(ContentControl.TemplateProperty, (ControlTemplate)null));
                                             }
                                         }
										 myLine.DataPointStyle = lineData;

                                         // ly's title shows the test's units and takes its font
                                         // style, weight and family from the shared axFont
                                         // settings.
                                         ly.Orientation = AxisOrientation.Y;
                                         ly.FontSize = axFontSize;
                                         ly.Title = temp.units;
                                         Style axis_title = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                                         axis_title.Setters.Add(new Setter(ContentControl.FontStyleProperty, axFontStyle));
                                         axis_title.Setters.Add(new Setter(ContentControl.FontWeightProperty, axFontWeight));
                                         axis_title.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                                         ly.TitleStyle = axis_title;


                                         Style axis_Label = new Style(typeof(AxisLabel));
                                         // Lifted comparisons on a null bound are false, so
                                         // automatic bounds get the fixed format. Example: a
                                         // Maximum of 2500 labels as 2.500E+003, while under
                                         // 0.000# the value 1.23456 shows as 1.2346 and 0.5 as
                                         // 0.500.
                                         if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                         {
                                             axis_Label.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                             dlog("ly axis format = {0:E3}");
                                         }
                                         else
                                         {
                                             axis_Label.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                             dlog("ly axis format = {0:0.000#}");
                                         }

                                         axis_Label.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                                         axis_Label.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         axis_Label.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                                         ly.AxisLabelStyle = axis_Label;

                                         // Assigning ly as the dependent axis links the series to
                                         // the bounds and styling set above.
                                         myLine.DependentRangeAxis = ly;
                                         myLine.FontStyle = FontStyles.Normal;
                                         lx.Orientation = AxisOrientation.X;
                                         lx.Title = "Device Number";

                                        // The x tick interval follows this series' device-number
                                        // span. A span of 0 or less, or of 20 or more, leaves it
                                        // automatic, a span under 10 gives 1 and one under 20
                                        // gives 5. Example: devices 3 to 9 span 6 and get a tick
                                        // every 1.
                                        Double partmin = chData.Select(parts => parts.deviceNum).Min();
                                        Double partmax = chData.Select(parts => parts.deviceNum).Max();
                                        double span = partmax - partmin;

                                         if (span <= 0) lx.Interval = null;
                                         else if (span < 10) lx.Interval = 1;
                                         else if (span < 20) lx.Interval = 5;
                                         else lx.Interval = null;
                                        dlog("Interval : " + partmin + " " + partmax + " " + span);
                                         if(lx.Interval!=null)
                                             dlog("lx interval = " + lx.Interval);
                                         else
                                             dlog("lx interval = null");

                                         Style axis_title2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                                         axis_title2.Setters.Add(new Setter(FontStyleProperty, FontStyles.Normal));

                                         axis_title2.Setters.Add(new Setter(FontWeightProperty, FontWeights.Bold));
                                         axis_title2.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                                         lx.TitleStyle = axis_title2;

                                        Style labelStyle = new Style(typeof(AxisLabel));
                                         // {0:0} shows device numbers as whole numbers on the
                                         // labels.
                                         labelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));
                                         labelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         labelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                                         labelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                                         lx.AxisLabelStyle = labelStyle;

                                         // IsChecked is a nullable bool, so this cast throws
                                         // InvalidOperationException for an indeterminate
                                         // checkbox, which the outer catch shows as a charting
                                         // error.
                                         if ((bool)CB_xAxisGridlines.IsChecked)
                                         {
                                             lx.ShowGridLines = true;
                                             dlog("lx show grid lines = true");
                                         }
                                         else
                                         {
                                             lx.ShowGridLines = false;
                                             dlog("lx show gridlines = false");
                                         }
                                         if ((bool)CB_yAxisGridLines.IsChecked)
                                         {
                                             ly.ShowGridLines = true;
                                             dlog("ly show grid lines = true");
                                         }
                                         else
                                         {
                                             ly.ShowGridLines = false;
                                             dlog("ly show gridlines = false");
                                         }
                                             // ly.Interval is left automatic for line charts.
                                             ly.Interval = null;

                                         myLine.IndependentAxis = lx;
                                         

                                         // A zero TransitionDuration shows new data at once
                                         // instead of animating the change.
                                         myLine.TransitionDuration = TimeSpan.Zero;
                                         // Each call creates new series objects, so these handlers
                                         // are attached once per series instance.
                                         myLine.IsSelectionEnabled = true;
                                         myLine.SelectionChanged += lineseries_SelectionChanged;
                                         chartTemp.Series.Add(myLine);

                                         LineSeries lineseries = myLine;
                                         lineseries.MouseLeftButtonDown += LineSeries_MouseDown;
                                     }
                                     else if (chartType == 3) // scatter chart
                                     {
                                         // Scatter charts follow the line chart's rules for ly
                                         // bounds, colouring and data-point hiding but draw a
                                         // ScatterSeries, and in dynamic mode they also warn.
                                         chart1.Title = temp.tnum + " " + temp.tName;
                                         ly.Maximum = null;
                                         ly.Minimum = null;

                                         ScatterSeries myScatter = new ScatterSeries();

                                         if (double.IsNaN(ymax) == true)
                                             ly.Maximum = null;
                                         else
                                         {
                                             if (zoomToLimits)
                                                 ly.Maximum = ymax + (Math.Abs(ymax - ymin) * 0.08);
                                             else
                                                ly.Maximum = ymax;
                                         }
                                         if (double.IsNaN(ymin) == true)
                                             ly.Minimum = null;
                                         else
                                         {
                                             
                                             if (zoomToLimits)
                                                ly.Minimum = ymin - (Math.Abs(ymax - ymin) * 0.08);
                                             else
                                                ly.Minimum = ymin;
                                             if ((ly.Maximum - ly.Minimum) == 0)
                                             {
                                                 ly.Minimum = null;
                                                 ly.Maximum = null;
                                             }
                                         }
                                         // With several files and at most one test, each scatter
                                         // series is named after its file, and the chart after the
                                         // test.
                                         if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                         {
                                             if (lf.userName != null)
                                                 myScatter.Title = lf.userName;
                                             else
                                                 myScatter.Title = lf.logFileName;
                                             seriesName = myScatter.Title.ToString();
                                             seriesName2 = temp.tName;
                                             chart1.Title = temp.tnum + " " + temp.tName;
                                         }
                                         else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                         {
                                             // With several files and several tests, each series
                                             // is named file plus test, and seriesName2 stays
                                             // empty so the legend shows one line.
                                             tabIndex = testSelDataGrid.SelectedItems.Count;
                                             if (lf.userName != null)
                                                 seriesName = lf.userName;
                                             else
                                                 seriesName = lf.logFileName;
                                             myScatter.Title = seriesName + " " + temp.tnum + " " + temp.tName;
                                             chart1.Title = seriesName3;
                                             seriesName = myScatter.Title.ToString();
                                             seriesName2 = "";
                                         }
                                         else
                                         {
                                            // With one file, the series carries the test and the
                                            // chart the file name.
                                            myScatter.Title = temp.tnum + " " + temp.tName;
                                             if (lf.userName != null)
                                                 chart1.Title = lf.userName;
                                             else
                                                 chart1.Title = lf.logFileName;
                                             seriesName = myScatter.Title.ToString();
                                             seriesName2 = "";
                                         }


										 myScatter.DependentValuePath = "value";
                                         myScatter.IndependentValuePath = "deviceNum";


                                         myScatter.ItemsSource = chData;
                                         Style sdata = new Style(typeof(ScatterDataPoint));
                                         if (lf.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                             sdata.Setters.Add(new Setter(BackgroundProperty, lf.seriesColor));
                                         else
                                             sdata.Setters.Add(new Setter(BackgroundProperty, sBrush[seriescount]));

                                         // Marker hiding follows the same three options as the
                                         // line chart.
                                         if (RB_dpNever.IsChecked == true)
                                             sdata.Setters.Add(new Setter(ContentControl.TemplateProperty, (ControlTemplate)null));
                                         else if (RB_dpDynamic.IsChecked == true)
                                         {
                                             int visibleCount = 0;
                                             if (lx.Maximum == null || lx.Minimum == null || ly.Maximum == null || ly.Minimum == null)
                                             {
                                                 visibleCount = chData.Count;
                                             }
                                             else
                                             {
                                                 List<chartData> chartDataListScatter = new List<chartData>();

                                                 chartDataListScatter = chData.Where(values => values.value >= ly.Minimum &&
                                                             values.value <= ly.Maximum &&
                                                             values.deviceNum >= lx.Minimum &&
                                                             values.deviceNum <= lx.Maximum).ToList();

                                                 visibleCount = chartDataListScatter.Count;
                                             }
                                             // In dynamic mode an over-limit scatter series first
                                             // shows a blocking message box, one for each such
                                             // series, before its points are hidden.
                                             if (visibleCount > maxDataPoints)
                                             {
                                                 MessageBox.Show("Too many datapoints to show.  Try using different chart type.", "Charting Error", MessageBoxButton.OK);
                                                 sdata.Setters.Add(new Setter(ContentControl.TemplateProperty, (ControlTemplate)null));
                                             }
                                         }

										 myScatter.DataPointStyle = sdata;

                                         ly.Orientation = AxisOrientation.Y;
                                         ly.Title = temp.units;

                                         Style axis_title = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                                         axis_title.Setters.Add(new Setter(FontStyleProperty, axFontStyle));
                                         axis_title.Setters.Add(new Setter(FontWeightProperty, axFontWeight));
                                         axis_title.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                                         ly.TitleStyle = axis_title;

                                         Style ylabelStyle = new Style(typeof(AxisLabel));


                                         // The ±1000 test picks scientific or fixed labels exactly
                                         // as for the line chart.
                                         if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));

                                         else
                                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                                         ly.AxisLabelStyle = ylabelStyle;

                                         myScatter.DependentRangeAxis = ly;


                                         lx.Orientation = AxisOrientation.X;
                                         lx.Title = "Device Number";

                                         Style axis_title2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                                         axis_title2.Setters.Add(new Setter(FontStyleProperty, FontStyles.Normal));

                                        axis_title2.Setters.Add(new Setter(FontWeightProperty, FontWeights.Bold));
                                        axis_title2.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                                         lx.TitleStyle = axis_title2;
                                         Style xlabelStyle = new Style(typeof(AxisLabel));


                                         // {0:0} rounds device numbers to whole numbers on the
                                         // labels.
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));


                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                                         lx.AxisLabelStyle = xlabelStyle;

                                         myScatter.IndependentAxis = lx;
                                         myScatter.IsSelectionEnabled = true;
                                         myScatter.SelectionChanged += scatterseries_SelectionChanged;
                                         if ((bool)CB_xAxisGridlines.IsChecked)
                                             lx.ShowGridLines = true;
                                         else
                                             lx.ShowGridLines = false;
                                         if ((bool)CB_yAxisGridLines.IsChecked)
                                             ly.ShowGridLines = true;
                                         else
                                             ly.ShowGridLines = false;
                                         chartTemp.Series.Add(myScatter);

                                         // seriesName ends as the series title for the legend, and
                                         // seriesName2 carries the test name only in the
                                         // several-files, one-test case.
                                         seriesName = myScatter.Title.ToString();
                                     }
                                     else if (chartType == 2) //Histogram
                                     {
                                         // lx's bounds are cleared inside an empty catch before
                                         // being set from xmin and xmax; for histograms lx spans
                                         // measured values.
                                         try
                                         {
                                             lx.Maximum = null;
                                             lx.Minimum = null;
                                         }
                                         catch
                                         {
                                         }
                                         if (double.IsNaN(xmax))
                                         {
                                             lx.Maximum = null;
                                         }
                                         else
                                         {
                                             // With zoomToLimits, the upper bound is widened by 8%
                                             // of the span only when xmax is below float.MaxValue,
                                             // otherwise it stays automatic. Example: xmin 0 and
                                             // xmax 10 give lx from -0.8 to 10.8.
                                             if (zoomToLimits)
                                             {
                                                 if(xmax < float.MaxValue)
                                                     lx.Maximum = xmax + (Math.Abs(xmax - xmin) * 0.08);
                                                 else
                                                    lx.Maximum = null;
                                             }
                                             else
                                                 lx.Maximum = xmax;
                                         }
                                         if (double.IsNaN(xmin))
                                         {
                                             lx.Minimum = null;
                                         }
                                         else
                                         {
                                             
                                             if (zoomToLimits) 
                                             {
                                                 // The lower bound is widened only for xmin strictly
                                                 // between float.MinValue and 3.4e34. An infinite
                                                 // xmin, turned into Double.MinValue at the start,
                                                 // fails this test and leaves the bound automatic.
                                                 if (xmin < 3.4e34 && xmin > float.MinValue)
                                                 {
                                                     lx.Minimum = xmin - (Math.Abs(xmax - xmin) * 0.08);
                                                 }
                                                 else
                                                     lx.Minimum = null;
                                             }
                                             else
                                                 lx.Minimum = xmin;
                                             // As with ly, only two equal explicit bounds reset lx
                                             // to automatic; a null bound makes the difference
                                             // null.
                                             if ((lx.Maximum - lx.Minimum) == 0)
                                             {
                                                 lx.Minimum = null;
                                                 lx.Maximum = null;
                                             }
                                         }


                                         List<double> valueslist = new List<double>();
                                         List<chartDataHisto> chartDataListHisto = new List<chartDataHisto>();
                                         chartDataListHisto.Clear();
                                         // numbins starts as the bin count chosen in numBinsUD and
                                         // is shared out between the series further down.
                                         int numbins = Convert.ToInt32(numBinsUD.Value);
                                         List<double> bins = new List<double>();
                                         List<int> binCount = new List<int>();
                                         List<int> binCount2 = new List<int>(numbins);
                                         double upper;
                                         double lower;
                                         // Without an xmax, the top of the bin range is this
                                         // series' maximum, read from statstemp or from temp2,
                                         // which hold the same value. The pooled histoValues
                                         // maximum replaces it when the pre-pass ran. With an
                                         // xmax, xmax itself is used. The lower end follows the
                                         // same rule.
                                         if (double.IsNaN(xmax))
                                         {
                                             if ((bool)showStatsCB.IsChecked)
                                                 upper = statstemp[counter].max;
                                             else
                                                 upper = (double)temp2.Max();
                                             if (histoValues.Count > 0) upper = (double)histoValues.Max();
                                         }

                                         else
                                             upper = xmax;
                                         if (double.IsNaN(xmin))
                                         {
                                             if ((bool)showStatsCB.IsChecked)
                                                 lower = statstemp[counter].min;
                                             else
                                                 lower = (double)temp2.Min();
                                             if (histoValues.Count > 0) lower = (double)histoValues.Min();
                                         }

                                         else
                                             lower = xmin;

                                         // A zero range, as when every value is equal, is widened
                                         // by one unit on each side. Example: all values 5 give a
                                         // range from 4 to 6.
                                         double range = upper - lower;
                                         if (range == 0)
                                         {
                                             lower--;
                                             upper++;
                                             range = upper - lower;
                                         }
                                         // Both branches divide numbins with integer division by
                                         // the test count and then the file count. Example: 20
                                         // bins with 3 tests and 1 file give 6. Without
                                         // zoomToLimits the range also grows by 5%, and since
                                         // lower stays fixed only the top edge moves.
                                         if (zoomToLimits)
                                         {
                                             numbins = numbins / testSelDataGrid.SelectedItems.Count;
                                             numbins = numbins / listBox1.SelectedItems.Count;
                                         }
                                         else
                                         {
                                             numbins = numbins / testSelDataGrid.SelectedItems.Count;
                                             numbins = numbins / listBox1.SelectedItems.Count;
                                             range = range * 1.05;
                                         }

                                         // interval is the bin width, and bin k covers lower + k ×
                                         // interval up to, but not including, the next edge.
                                         // Example: lower 0, range 10.5 and 10 bins give width
                                         // 1.05.
                                         double interval = range / numbins;
                                         if (interval == 0)
                                             interval = 1;
                                         // i is a double, so i + 0.5 puts each bin's x value at
                                         // its centre, such as 0.525, 1.575 and so on for the
                                         // example above.
                                         for (double i = 0; i < numbins; i++)
                                         {
                                             bins.Add(lower + interval * (i + 0.5));
                                             binCount2.Add(0);
                                         }
                                         // Each value is tested against every bin in turn, so the
                                         // work grows with values times bins.
                                         int j = 0;
                                         while (j < temp2.Count())
                                         {
                                             double d = Convert.ToDouble(temp2[j]);
                                             int mm = 0;
                                             while (mm < numbins)
                                             {
                                                 // The last bin also takes values equal to upper, so
                                                 // the maximum is counted when the range was not
                                                 // stretched. Example: lower 0, upper 10 and 10 bins
                                                 // of width 1 put the value 10 into bin 9 through d
                                                 // <= upper, although it fails d < 10.
                                                 if ((d < lower + interval * (mm + 1) || (mm == numbins - 1 && d <= upper)) && d >= lower + interval * mm)
                                                 {
                                                     binCount2[mm] = binCount2[mm] + 1;
                                                 }
                                                 mm++;

                                             }
                                             j++;
                                         }
                                         // Each chartDataHisto pairs a bin centre with its count,
                                         // read through the bin and count paths set below.
                                         int k = 0;
                                         while (k < numbins)
                                         {
                                             chartDataHisto d = new chartDataHisto();
                                             d.bin = bins[k];
                                             d.count = binCount2[k];
                                             chartDataListHisto.Add(d);
                                             k++;
                                         }


                                         // Histogram series and chart titles follow the same three
                                         // selection shapes as the line chart.
                                         ColumnSeries temphisto = new ColumnSeries();
                                        if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                                         {
                                             temphisto.Title = temp.tnum + " " + temp.tName;
                                             if (lf.userName != null)
                                                 chart1.Title = lf.userName;
                                             else
                                                 chart1.Title = lf.logFileName;
                                             seriesName = lf.userName;
                                             seriesName2 = temp.tnum + " " + temp.tName;
                                         }
                                         else if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count > 1)
                                         {
                                             tabIndex = testSelDataGrid.SelectedItems.Count;
                                             if (lf.userName != null)
                                                 seriesName = lf.userName;
                                             else
                                                 seriesName = lf.logFileName;
                                             temphisto.Title = seriesName + " " + temp.tnum + " " + temp.tName;
                                             chart1.Title = seriesName3;
                                             seriesName2 = temp.tnum + " " + temp.tName;
                                         }
                                         else
                                         {
                                             temphisto.Title = temp.tnum + " " + temp.tName;
                                             if (lf.userName != null)
                                                 chart1.Title = lf.userName;
                                             else
                                                 chart1.Title = lf.logFileName;
                                             seriesName = lf.userName;
                                             seriesName2 = temp.tnum + " " + temp.tName;

                                         }

                                         temphisto.DependentValuePath = "count";
                                         temphisto.IndependentValuePath = "bin";
                                         temphisto.ItemsSource = chartDataListHisto;

                                         // Column colour follows the line chart's rule: the file's
                                         // seriesColor with fewer than two tests, otherwise
                                         // sBrush[seriescount].
                                         Style histo = new Style(typeof(ColumnDataPoint));
                                         if (lf.seriesColor != null && testSelDataGrid.SelectedItems.Count < 2)
                                             histo.Setters.Add(new Setter(BackgroundProperty, lf.seriesColor));
                                         else
                                             histo.Setters.Add(new Setter(BackgroundProperty, sBrush[seriescount]));
                                         temphisto.DataPointStyle = histo;


                                         
                                          ly.Orientation = System.Windows.Controls.DataVisualization.Charting.AxisOrientation.Y;
                                         
                                         // For histograms ly shows counts, and lx below shows the
                                         // measured values in the test's units.
                                         ly.Title = "Count";
                                         ly.FontSize = axFontSize;
                                         Style axis_title = new Style(typeof(System.Windows.Controls.DataVisualization.Title));
                                         axis_title.Setters.Add(new Setter(FontStyleProperty, axFontStyle));

                                         axis_title.Setters.Add(new Setter(FontWeightProperty, axFontWeight));
                                         axis_title.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));
                                         ly.TitleStyle = axis_title;

                                         Style ylabelStyle = new Style(typeof(AxisLabel));

                                         // ly's bounds were last set for another chart type or
                                         // cleared, so with automatic bounds the comparisons are
                                         // false and counts show as whole numbers.
                                         if (ly.Maximum > 1000 || ly.Minimum < -1000)
                                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E3}"));
                                         else
                                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0}"));

                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));
                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));

                                         ly.AxisLabelStyle = ylabelStyle;

                                         // ly's tick interval is a tenth of the tallest bin,
                                         // rounded to even by Math.Round, then raised to at least
                                         // 1 and left automatic above 2. Examples: a tallest bin
                                         // of 4 gives 0, raised to 1; 15 gives 2; 25 gives
                                         // round(2.5) = 2; 34 gives 3, so automatic.
                                         ly.Interval = Convert.ToDouble(Math.Round((double)binCount2.Max() / 10));
                                             
                                         if (ly.Interval < 1)
                                             ly.Interval = 1;
                                         if (ly.Interval > 2) 
                                             ly.Interval = null;
                                         temphisto.DependentRangeAxis = ly;
                                         lx.Orientation = AxisOrientation.X;
                                         lx.Title = temp.units;
                                         lx.FontSize = axFontSize;

                                         Style axis_title2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                                         axis_title2.Setters.Add(new Setter(FontStyleProperty, axFontStyle));

                                         axis_title2.Setters.Add(new Setter(FontWeightProperty, axFontWeight));
                                         axis_title2.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                                         lx.TitleStyle = axis_title2;

                                         
                                         Style xlabelStyle = new Style(typeof(AxisLabel));

                                         // Bin centres or lx's actual range beyond ±1,000,000
                                         // switch the labels to e2. Example: 2500000 shows as
                                         // 2.50e+006, while under 0.#### the value 12.34567 shows
                                         // as 12.3457.
                                         double lmax = chartDataListHisto.Select(data => data.bin).Max();
                                         double lmin = chartDataListHisto.Select(data => data.bin).Min();

                                        if (lmax > 1000000 || lmin < -1000000 || lx.ActualMaximum<-1000000 || lx.ActualMaximum > 1000000 || lx.ActualMinimum< -1000000 || lx.ActualMinimum>1000000)
                                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:e2}"));
                                         else
                                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.####}"));
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));


                                         lx.AxisLabelStyle = xlabelStyle;

                                         temphisto.IndependentAxis = lx;
                                         temphisto.TransitionDuration = TimeSpan.Zero;
                                         if ((bool)CB_xAxisGridlines.IsChecked)
                                             lx.ShowGridLines = true;
                                         else
                                             lx.ShowGridLines = false;
                                         if ((bool)CB_yAxisGridLines.IsChecked)
                                             ly.ShowGridLines = true;
                                         else
                                             ly.ShowGridLines = false;

                                         chartTemp.Series.Add(temphisto);
                                         // textBlock1 names the selected tests. One test is shown
                                         // at 18 points, and several are joined with " + " at a
                                         // size that shrinks per test and stays at least 6.
                                         // Example: 3 tests give 18 × 0.9³ ≈ 13.1, and from 11
                                         // tests on the size is 6.
                                         int labelHeight = 18;
                                         int minLabelHeight = 6;
                                         if (testSelDataGrid.SelectedItems.Count == 1)
                                         {

                                             textBlock1.FontSize = labelHeight;
                                             textBlock1.Text = ((headerData)(testSelDataGrid.SelectedItem)).tnum + " " + ((headerData)(testSelDataGrid.SelectedItem)).tName;
                                         }
                                         else if (testSelDataGrid.SelectedItems.Count > 1)
                                         {
                                             double tempHeight = labelHeight;
                                             textBlock1.FontSize = labelHeight;
                                             textBlock1.Text = "";
                                             textBlock1.TextWrapping = TextWrapping.Wrap;
                                             int i = 0;
                                             foreach (headerData htemp in testSelDataGrid.SelectedItems)
                                             {
                                                 if (i > 0) textBlock1.Text = textBlock1.Text + " + ";
                                                 textBlock1.Text = textBlock1.Text + htemp.tnum + " " + htemp.tName;
                                                 tempHeight *= .9; // reduce font size
                                                 if (tempHeight < minLabelHeight)
                                                     tempHeight = minLabelHeight;
                                                 i++;
                                             }
                                            
 
                                             textBlock1.FontSize = tempHeight;

                                         }
                                         // The legend paragraph holds the underlined seriesName,
                                         // an optional seriesName2 line, and when statistics are
                                         // on, this pair's statstemp entry and the header's ftLow
                                         // and ftHi limits.
                                         Paragraph para = new Paragraph();

                                         Run run = new Run(seriesName + "\n");
                                         run.TextDecorations = TextDecorations.Underline;
                                         run.FontStyle = FontStyles.Normal;
                                         // The text colour uses the inverse of the data-point
                                         // test, so it picks the same brush as the columns.
                                         if (lf.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                             run.Foreground = sBrush[seriescount];
                                         else
                                             run.Foreground = lf.seriesColor;
                                         para.Inlines.Add(run);

                                         // Count() here is LINQ's character count, so an empty
                                         // seriesName2 adds no line.
                                         if (seriesName2.Count() > 0)
                                         {
                                             Run run2 = new Run(seriesName2 + "\n");
                                             run2.FontStyle = FontStyles.Normal;
                                             if (lf.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                 run2.Foreground = sBrush[seriescount];
                                             else
                                                 run2.Foreground = lf.seriesColor;
                                             para.Inlines.Add(run2);
                                         }
                                         if (showStatsCB.IsChecked == true)
                                         {
                                             // G6 prints up to six significant digits, so
                                             // 3.14159265 shows as 3.14159.
                                             para.Inlines.Add(new Run("Mean : " + (statstemp[counter].mean).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("STDEV : " + (statstemp[counter].stdev).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("Minimum : " + (statstemp[counter].min).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("Maximum : " + (statstemp[counter].max).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("Range : " + (statstemp[counter].range).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("Count : " + (statstemp[counter].count).ToString("G6") + "\n"));
                                             // The limits listed are the header's ftLow and ftHi,
                                             // while the grid rows carry vrLo and vrHi.
                                             para.Inlines.Add(new Run("llim : " + (temp.ftLow).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("Ulim : " + (temp.ftHi).ToString("G6") + "\n\n"));
                                         }
                                         // Adding to fd and setting flowDoc2.Document again after
                                         // each series keeps every paragraph so far on show.
                                         fd.Blocks.Add(para);
                                         flowDoc2.Document = fd;
                                     }

                                     if (chartType != 2)
                                     {
                                         // Line and scatter series get the same test label and
                                         // legend paragraph as histograms, built from this pair's
                                         // names and statistics.
                                         int labelHeight = 18;
                                         int minLabelHeight = 6;
                                         if (testSelDataGrid.SelectedItems.Count == 1)
                                         {
                                             textBlock1.FontSize = labelHeight;
                                             textBlock1.Text = ((headerData)(testSelDataGrid.SelectedItem)).tnum + " " + ((headerData)(testSelDataGrid.SelectedItem)).tName;

                                         }
                                         else if (testSelDataGrid.SelectedItems.Count > 1)
                                         {
                                             double tempHeight = labelHeight;
                                             textBlock1.FontSize = labelHeight;
                                             textBlock1.Text = "";
                                             textBlock1.TextWrapping = TextWrapping.Wrap;
                                             int i = 0;
                                             foreach (headerData htemp in testSelDataGrid.SelectedItems)
                                             {
                                                 if (i > 0) textBlock1.Text = textBlock1.Text + " + ";
                                                 textBlock1.Text = textBlock1.Text + htemp.tnum + " " + htemp.tName;
                                                 tempHeight *= .9; // reduce font size
                                                 if (tempHeight < minLabelHeight)
                                                     tempHeight = minLabelHeight;
                                                 i++;
                                             }


                                             textBlock1.FontSize = tempHeight;

                                         }
                                         Paragraph para = new Paragraph();
                                         Run run = new Run(seriesName + "\n");
                                         run.TextDecorations = TextDecorations.Underline;
                                         run.FontStyle = FontStyles.Normal;
                                         if (lf.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                             run.Foreground = sBrush[seriescount];
                                         else
                                             run.Foreground = lf.seriesColor;
                                         para.Inlines.Add(run);

                                         if (seriesName2.Count() > 0)
                                         {
                                             Run run2 = new Run(seriesName2 + "\n");
                                             run2.FontStyle = FontStyles.Normal;
                                             if (lf.seriesColor == null || testSelDataGrid.SelectedItems.Count > 1)
                                                 run2.Foreground = sBrush[seriescount];
                                             else
                                                 run2.Foreground = lf.seriesColor;
                                             para.Inlines.Add(run2);
                                         }

										 // Statistics come from statstemp[counter], which the null
										 // placeholder for empty pairs keeps aligned with this
										 // pair.
										 if (showStatsCB.IsChecked == true)
                                         {
											 para.Inlines.Add(new Run("Mean : " + (statstemp[counter].mean).ToString("G6") + "\n"));
                                             para.Inlines.Add(new Run("STDEV : " + (statstemp[counter].stdev).ToString("G6")+"\n"));
											 para.Inlines.Add(new Run("Minimum : " + (statstemp[counter].min).ToString("G6") + "\n"));
											 para.Inlines.Add(new Run("Maximum : " + (statstemp[counter].max).ToString("G6") + "\n"));
											 para.Inlines.Add(new Run("Range : " + (statstemp[counter].range).ToString("G6") + "\n"));
											 para.Inlines.Add(new Run("Count : " + (statstemp[counter].count).ToString("G6") + "\n"));
											 para.Inlines.Add(new Run("llim : " + (temp.ftLow).ToString("G6") + "\n"));
											 para.Inlines.Add(new Run("Ulim : " + (temp.ftHi).ToString("G6") + "\n\n"));
										 }

                                         fd.Blocks.Add(para);
                                         flowDoc2.Document = fd;
                                     }
                                 }
							 }
                             // These increments run for every pair whose header was found,
                             // including pairs without data, so counter stays aligned with
                             // statstemp and the next series takes the next colour.
                             counter++;
                             seriescount++;

                             openDlg = false;

                             // dataGrid3 is rebound after each pair, so its rows grow as points
                             // are added.
                             if (showDataCB.IsChecked == true)
                             {
                                 dataGrid3.ItemsSource = tdatChart;
                                 dataGrid3.Items.Refresh();
                             }
                         }
                         tabIndex++;
                     }
                     }
                           #region XvY Chart
                     if (chartType == 4)
                     {
                         // X versus Y pairs two value lists by position into one scatter series.
                         // Only parts not filtered in their file are used.
                         List<float> listVals1 = new List<float>();
                         List<float> listVals2 = new List<float>();
                         chDataXY.Clear();
                         List<string> labelFiles = new List<string>();
                         List<string> labelTests = new List<string>();
                         // More than three selected items in total stops with a message box.
                         if (listBox1.SelectedItems.Count + testSelDataGrid.SelectedItems.Count > 3)
                         {
                             MessageBox.Show("Please limit selected combinations to 2 for X vs. Y chart", "File Selection Error", MessageBoxButton.OK);
                             return;
                         }

                         if (listBox1.SelectedItems.Count > 0)
                         {
                             if (listBox1.SelectedItems.Count == 1)
                             {
                                 // With one file, x comes from the first entry in the test
                                 // selection and y from the last. Their values are read from the
                                 // grid's own header objects and filtered by this file's pdata.
                                 logData lf = (logData)listBox1.SelectedItem;
                                if (testSelDataGrid.SelectedItems.Count > 1)
                                {

                                     listVals1 = ((headerData)testSelDataGrid.SelectedItems[0]).testdata.Where(values => !lf.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                     listVals2 = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count - 1]).testdata.Where(values => !lf.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                 }
                             }
                             else if (listBox1.SelectedItems.Count > 1)
                             {
                                 // With several files, x comes from the first selected file and y
                                 // from the last.
                                 logData lfx = (logData)listBox1.SelectedItems[0];
                                 logData lfy = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];

                                 // k comes from the last selected test and indexes both files'
                                 // headers directly, so both must list that test at the same
                                 // position.
                                 int k = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count - 1]).index;
                                 listVals1 = lfx.headers[k].testdata.Where(values => !lfx.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                 listVals2 = lfy.headers[k].testdata.Where(values => !lfy.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                             }
                         }
                         else

                             return; // error nothing selected

                         // Each x value gets the y value at the same position. Where the y list is
                         // shorter, the entry is still added with its axis fields left at their
                         // defaults. Example: 5 x values and 4 y values give 5 entries, and the
                         // last has no y value.
                         int i1 = 0;
                         foreach (float v1 in listVals1)
                         {
                             double d1 = (double)v1;
                             chartDataXY value = new chartDataXY();
                             if (i1 < listVals2.Count)
                             {
                                 value.xaxis = listVals1[i1];
                                 value.yaxis = listVals2[i1];

                             }
                             chDataXY.Add(value);
                             i1 += 1;
                         }

                         List<stats> statsXY1 = new List<stats>();


                         // Statistics need values on both sides and use the population standard
                         // deviation, dividing by n. Example: 1, 2, 3 give sqrt(2 / 3) ≈ 0.816.
                         if (listVals1.Count > 0 && listVals2.Count > 0)
                         {

                             stats temp = new stats();

                             temp.mean = listVals1.Average();
                             temp.min = listVals1.Min();
                             temp.max = listVals1.Max();
                             temp.range = temp.max - temp.min;
                             temp.count = listVals1.Count();
                             List<double> h1 = new List<double>();
                             foreach (float t3 in listVals1)
                             {
                                 h1.Add(Math.Pow(t3 - temp.mean, 2));
                                 v += h1[h1.Count - 1];
                             }
                             temp.stdev = Math.Sqrt(v / h1.Count);
                             statsXY1.Add(temp);

                             stats temp2 = new stats();

                             temp2.mean = listVals2.Average();
                             temp2.min = listVals2.Min();
                             temp2.max = listVals2.Max();
                             temp2.range = temp2.max - temp2.min;
                             temp2.count = listVals2.Count();
                             List<double> h2 = new List<double>();
                             // v is reset here so the y statistics do not include the x
                             // deviations.
                             v = 0;
                             foreach (float t3 in listVals2)
                             {
                                 h2.Add(Math.Pow(t3 - temp2.mean, 2));
                                 v += h2[h2.Count - 1];
                             }
                             temp2.stdev = Math.Sqrt(v / h2.Count);

                             // statsXY1 ends with the x statistics at index 0 and the y statistics
                             // at index 1, which the label formats and legend below rely on.
                             statsXY1.Add(temp2);

                         }
                         string labels = "";
                         string labels2 = "";

                         // hd1 is the grid's current SelectedItem and gives the provisional chart
                         // title and textBlock1's text.
                         headerData hd1 = new headerData();
                         hd1 = ((headerData)testSelDataGrid.SelectedItem);

                         ScatterSeries myScatter = new ScatterSeries();
                         chart1.Title = hd1.tnum + " " + hd1.tName;
                         ly.Maximum = null;
                         ly.Minimum = null;

                         // ly's bounds follow the same NaN, 8% zoom and equal-bounds rules as the
                         // other chart types.
                         if (double.IsNaN(ymax) == true)
                             ly.Maximum = null;
                         else
                         {
                             if (zoomToLimits)
                                 ly.Maximum = ymax + (Math.Abs(ymax - ymin) * 0.08);
                             else
                                ly.Maximum = ymax; 
                         }
                         if (double.IsNaN(ymin) == true)
                             ly.Minimum = null;
                         else
                         {
                             if (zoomToLimits)
                                ly.Minimum = ymin - (Math.Abs(ymax - ymin) * .08);
                             else
                                 ly.Minimum = ymin; 
                             if ((ly.Maximum - ly.Minimum) == 0)
                             {
                                 ly.Minimum = null;
                                 ly.Maximum = null;
                             }
                         }
                         ly.Interval = null;

                         // With two files the chart title joins the test names with " vs. ".
                         // labelFiles and labelTests hold the two legend entries in x, y order,
                         // and labels and labels2 become the x and y axis titles.
                         if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                         {
                             headerData hd3 = new headerData();
                             hd3 = ((headerData)testSelDataGrid.SelectedItems[0]);
                             headerData hd1a = new headerData();
                             hd1a = ((headerData)testSelDataGrid.SelectedItems[0]);
                             myScatter.Title = (hd1a.tnum + " " + hd1a.tName + " vs. " + hd3.tnum + " " + hd3.tName);
                             chart1.Title = myScatter.Title;

                            


                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);
                             labelFiles.Add(((logData)listBox1.SelectedItems[1]).userName);
 
                             labelTests.Add(hd3.tnum + " " + hd3.tName + " : " + hd3.units);
                             labelTests.Add(hd1a.tnum + " " + hd1a.tName + " : " + hd1a.units);
                             

                             myScatter.Title = chart1.Title;

                             labels = ((logData)listBox1.SelectedItems[0]).userName;
                             labels2 = ((logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1]).userName;
                             labels = labels + " : " + hd3.tnum + " " + hd3.tName + " : " + hd3.units;
                             labels2 = labels2 + " : " + hd3.tnum + " " + hd3.tName + " : " + hd3.units;

                         }
                         else if (listBox1.SelectedItems.Count == 1 && testSelDataGrid.SelectedItems.Count > 1)
                         {
                             headerData htemp = new headerData();
                             htemp = ((headerData)testSelDataGrid.SelectedItems[0]);
                             headerData htemp2 = new headerData();
                             htemp2 = ((headerData)testSelDataGrid.SelectedItems[1]);
                             myScatter.Title = (htemp2.tnum + " " + htemp2.tName + " vs. " + htemp.tnum + " " + htemp.tName);
                             chart1.Title = myScatter.Title;

                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);
                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);

                             labelTests.Add(htemp.tnum + " " + htemp.tName + " : " + htemp.units);
                             labelTests.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                             myScatter.Title = chart1.Title;

                             labels = htemp.tName;
                             labels2 = htemp2.tName;
                             labels = htemp.tnum + " " + labels + " " + htemp.units;
                             labels2 = htemp2.tnum + " " + labels2 + " " + htemp.units;
                         }

                         textBlock1.Text = hd1.tnum + " " + hd1.tName + " : " + hd1.units; ;
                         myScatter.DependentValuePath = "yaxis";
                         myScatter.IndependentValuePath = "xaxis";


                         // chDataXY holds the pairs built above, read through xaxis and yaxis.
                         myScatter.ItemsSource = chDataXY;
                         Style sdata = new Style(typeof(ScatterDataPoint));
                        // seriescount is still 0 here, so the single series takes sBrush[0], the
                        // colour of the first legend paragraph.
                        sdata.Setters.Add(new Setter(BackgroundProperty, sBrush[seriescount]));
                        myScatter.DataPointStyle = sdata;

                        ly.Orientation = AxisOrientation.Y;
                         ly.Title = labels2;
                         Style axis_title = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                         axis_title.Setters.Add(new Setter(FontStyleProperty, axFontStyle));
                         axis_title.Setters.Add(new Setter(FontWeightProperty, axFontWeight));
                         axis_title.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                         ly.TitleStyle = axis_title;

                         Style ylabelStyle = new Style(typeof(AxisLabel));

                         // If the value lists were empty, statsXY1 has no entries and this
                         // indexing throws ArgumentOutOfRangeException, which the outer catch ends
                         // silently. Example for large values: 2500 shows as 2.50E+003.
                         if (statsXY1[1].max > 1000 || statsXY1[1].min < -1000)
                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));

                         else
                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                         ly.AxisLabelStyle = ylabelStyle;

                         myScatter.DependentRangeAxis = ly;


                         lx.Orientation = AxisOrientation.X;
                         lx.Title = labels;

                         Style axis_title2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                         axis_title2.Setters.Add(new Setter(FontStyleProperty, FontStyles.Normal));

                        axis_title2.Setters.Add(new Setter(FontWeightProperty, FontWeights.Bold));
                        axis_title2.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                         lx.TitleStyle = axis_title2;
                         Style xlabelStyle = new Style(typeof(AxisLabel));


                         // The x labels switch to E2 on the same ±1000 test, applied to the x
                         // statistics.
                         if (statsXY1[0].max > 1000 || statsXY1[0].min < -1000)
                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));

                         else
                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                         lx.AxisLabelStyle = xlabelStyle;

                         myScatter.IndependentAxis = lx;
                         if ((bool)CB_xAxisGridlines.IsChecked)
                             lx.ShowGridLines = true;
                         else
                             lx.ShowGridLines = false;
                         if ((bool)CB_yAxisGridLines.IsChecked)
                             ly.ShowGridLines = true;
                         else
                             ly.ShowGridLines = false;
                        
                         chartTemp.Series.Add(myScatter);

                         seriesName = myScatter.Title.ToString();
                         // Two legend paragraphs, one per axis, take colours sBrush[0] and
                         // sBrush[1] and carry labelFiles[i] and labelTests[i]. textBlock1 is
                         // replaced by the series title.
                         if (statsXY1.Count == 2)
                         {
                             for (int i = 0; i < 2; i++)
                             {
                                 textBlock1.Text = seriesName;

                                 Paragraph para = new Paragraph();


                                 Run run = new Run(labelFiles[i] + "\n");
                                 run.TextDecorations = TextDecorations.Underline;
                                 run.FontStyle = FontStyles.Normal;
                                 run.Foreground = sBrush[i];
                                 para.Inlines.Add(run);

                                 Run run2 = new Run(labelTests[i] + "\n");
                                 run2.FontStyle = FontStyles.Normal;
                                 run2.Foreground = sBrush[i];
                                 para.Inlines.Add(run2);


                                 if (showStatsCB.IsChecked == true)
                                 {
                                     para.Inlines.Add(new Run("Mean : " + (statsXY1[i].mean).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("STDEV : " + (statsXY1[i].stdev).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Minimum : " + (statsXY1[i].min).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Maximum : " + (statsXY1[i].max).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Range : " + (statsXY1[i].range).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Count : " + (statsXY1[i].count).ToString("G6") + "\n"));
                                 }

                                 fd.Blocks.Add(para);

                                 flowDoc2.Document = fd;
                             }
                         }
                     }
                         #endregion
                         #region Delta Chart
                     else if (chartType == 5 && (this.listBox1.SelectedItems.Count > 1 || this.testSelDataGrid.SelectedItems.Count > 1))
                     {
                         // The delta chart plots, against device number, the last source's value
                         // minus the first source's, paired by position: two tests of one file, or
                         // the last selected test in the first and last files. Example: first 1.2
                         // and last 1.5 give 0.3.
                         List<int> listCount = new List<int>();
                         List<float> listVals1 = new List<float>();
                         List<float> listVals2 = new List<float>();
                         List<float> listVals3 = new List<float>();
                         chDataXY.Clear();
                         List<string> labelFiles = new List<string>();
                         List<string> labelTests = new List<string>();

                         if (listBox1.SelectedItems.Count > 0)
                         {
                             if (listBox1.SelectedItems.Count == 1)
                             {
                                 logData lf = (logData)listBox1.SelectedItem;
                                 if (testSelDataGrid.SelectedItems.Count > 1)
                                 {
                                     // listCount takes device numbers from the first source's
                                     // unfiltered parts, and these become the x values.
                                     listCount = ((headerData)testSelDataGrid.SelectedItems[0]).testdata.Where(values => !lf.pdata[(int)values.index].filtered).Select(values => values.deviceNumber).ToList();
                                     
                                     listVals2 = ((headerData)testSelDataGrid.SelectedItems[0]).testdata.Where(values => !lf.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                     listVals1 = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count-1]).testdata.Where(values => !lf.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                     int h=0;
                                     foreach (float d in listVals2)
                                     {
                                         // When the second list is shorter, indexing past its end
                                         // throws and the empty catch skips that delta, so
                                         // listVals3 can end up shorter than listVals2.
                                         try
                                         {
                                             float delta = listVals1[h] - d;
                                             listVals3.Add(delta);
                                         }
                                         catch
                                         {
                                         }
                                             h++;
                                     }
                                 }
                             }
                             else if (listBox1.SelectedItems.Count > 1)
                             {
                                 logData lfx = (logData)listBox1.SelectedItems[0];
                                 logData lfy = (logData)listBox1.SelectedItems[listBox1.SelectedItems.Count - 1];
                                 

                                 // As for X versus Y, k must point to the same test in both files.
                                 int k = ((headerData)testSelDataGrid.SelectedItems[testSelDataGrid.SelectedItems.Count - 1]).index;
                                 listCount = lfx.headers[k].testdata.Where(values => !lfx.pdata[(int)values.index].filtered).Select(values => values.deviceNumber).ToList();
                                 listVals2 = lfx.headers[k].testdata.Where(values => !lfx.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                 listVals1 = lfy.headers[k].testdata.Where(values => !lfy.pdata[(int)values.index].filtered).Select(values => values.value).ToList();
                                 int h = 0;
                                 foreach (float d in listVals2)
                                 {
                                     try
                                     {
                                        float delta = listVals1[h] - d;
                                        listVals3.Add(delta);
                                     }
                                     catch
                                     {
                                     }
                                         h++;
                                 }
                             }
                         }
                         else

                             return; // error nothing selected


                         // Device numbers and deltas are paired by position. Extra device numbers
                         // still add entries with their axis fields left at their defaults.
                         int i1 = 0;
                         foreach (int v1 in listCount)
                         {
                             double d1 = (double)v1;
                             chartDataXY value = new chartDataXY();
                             if (i1 < listVals3.Count)
                             {
                                 value.xaxis = listCount[i1];
                                 value.yaxis = listVals3[i1];

                             }
                             chDataXY.Add(value);
                             i1 += 1;
                         }

                         List<stats> statsXY1 = new List<stats>();

                         // Index 0 holds statistics of the device numbers for the x labels and
                         // index 1 those of the deltas for the y labels. With no deltas only index
                         // 0 exists, and statsXY1[1] below throws ArgumentOutOfRangeException,
                         // which ends the update silently.
                         if (listCount.Count > 0)
                         {

                             stats temp = new stats();

                             temp.mean = listCount.Average();
                             temp.min = listCount.Min();
                             temp.max = listCount.Max();
                             temp.range = temp.max - temp.min;
                             temp.count = listCount.Count();
                             List<double> h1 = new List<double>();
                             foreach (int t3 in listCount)
                             {
                                 h1.Add(Math.Pow((float)t3 - temp.mean, 2));
                                 v += h1[h1.Count - 1];
                             }
                             temp.stdev = Math.Sqrt(v / h1.Count);
                             statsXY1.Add(temp);

                             stats temp2 = new stats();
                             List<double> h2 = new List<double>();

                             if (listVals3.Count > 0)
                             {
                                 temp2.mean = listVals3.Average();
                                 temp2.min = listVals3.Min();
                                 temp2.max = listVals3.Max();
                                 temp2.range = temp2.max - temp2.min;
                                 temp2.count = listVals3.Count();
                                 v = 0;
                                 foreach (float t3 in listVals3)
                                 {
                                     h2.Add(Math.Pow(t3 - temp2.mean, 2));
                                     v += h2[h2.Count - 1];
                                 }
                                 temp2.stdev = Math.Sqrt(v / h2.Count);
                                 statsXY1.Add(temp2);
                             }

                         }
                         string labels = "";
                         string labels2 = "";

                         headerData hd1 = new headerData();
                         hd1 = ((headerData)testSelDataGrid.SelectedItem);

                         // A LineSeries joins the deltas in the order they were added to chDataXY.
                         LineSeries myScatter = new LineSeries();
                         chart1.Title = hd1.tnum + " " + hd1.tName;
                         ly.Maximum = null;
                         ly.Minimum = null;

                         // ly's bounds come from ymin and ymax with the same NaN, 8% zoom and
                         // equal-bounds rules as before.
                         if (double.IsNaN(ymax) == true)
                             ly.Maximum = null;
                         else
                         {
                             if (zoomToLimits)
                                 ly.Maximum = ymax + (Math.Abs(ymax - ymin) * 0.08);
                             else
                                ly.Maximum = ymax;
                         }  
                         if (double.IsNaN(ymin) == true)
                             ly.Minimum = null;
                         else
                         {
                             if (zoomToLimits)
                                ly.Minimum = ymin - (Math.Abs(ymax - ymin) * .08);
                             else
                                ly.Minimum = ymin;
                             if ((ly.Maximum - ly.Minimum) == 0)
                             {
                                 ly.Minimum = null;
                                 ly.Maximum = null;
                             }
                         }
                         ly.Interval = null;

                         if (listBox1.SelectedItems.Count > 1 && testSelDataGrid.SelectedItems.Count <= 1)
                         {
                             headerData hd3 = new headerData();
                             hd3 = ((headerData)testSelDataGrid.SelectedItems[0]);
                             headerData hd1a = new headerData();
                             hd1a = ((headerData)testSelDataGrid.SelectedItems[0]);
                             myScatter.Title = (hd1a.tnum + " " + hd1a.tName + " - " + hd3.tnum + " " + hd3.tName);
                             chart1.Title = myScatter.Title;

                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);
                             labelFiles.Add(((logData)listBox1.SelectedItems[1]).userName);

                             labelTests.Add(hd3.tnum + " " + hd3.tName + " : " + hd3.units);
                             labelTests.Add(hd1a.tnum + " " + hd1a.tName + " : " + hd1a.units);


                             myScatter.Title = chart1.Title;


                         }
                         else
                         {
                             // With one file and several tests the title reads second test minus
                             // first test.
                             headerData htemp = new headerData();
                             htemp = ((headerData)testSelDataGrid.SelectedItems[0]);
                             headerData htemp2 = new headerData();
                             htemp2 = ((headerData)testSelDataGrid.SelectedItems[1]);
                             myScatter.Title = (htemp2.tnum + " " + htemp2.tName + " - " + htemp.tnum + " " + htemp.tName);
                             chart1.Title = myScatter.Title;

                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);
                             labelFiles.Add(((logData)listBox1.SelectedItems[0]).userName);

                             labelTests.Add(htemp.tnum + " " + htemp.tName + " : " + htemp.units);
                             labelTests.Add(htemp2.tnum + " " + htemp2.tName + " : " + htemp2.units);
                             myScatter.Title = chart1.Title;
                         }

                         headerData hd2 = new headerData();
                         hd2 = ((headerData)testSelDataGrid.SelectedItem);

                         // textBlock1 and ly's title take their units from the grid's current
                         // SelectedItem.
                         textBlock1.Text = hd1.tnum + " " + hd1.tName + " : " + hd2.units;
                         myScatter.DependentValuePath = "yaxis";
                         myScatter.IndependentValuePath = "xaxis";

                         myScatter.ItemsSource = chDataXY; 
                         Style ldata = new Style(typeof(LineDataPoint));
                         // seriescount is 0 here as well, so the line uses sBrush[0].
                         ldata.Setters.Add(new Setter(BackgroundProperty, sBrush[seriescount]));
                         myScatter.DataPointStyle = ldata;

                         ly.Orientation = AxisOrientation.Y;
                         ly.Title = hd2.units;
						 ly.FontSize = axFontSize;

                         Style ylabelStyle = new Style(typeof(AxisLabel));

                         // The y labels switch to E2 when the deltas go beyond ±1000, and the x
                         // labels follow the same test on device numbers.
                         if (statsXY1[1].max > 1000 || statsXY1[1].min < -1000)
                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));

                         else
                             ylabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                         ylabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                         ly.AxisLabelStyle = ylabelStyle;

                         myScatter.DependentRangeAxis = ly;


                         lx.Orientation = AxisOrientation.X;
                         lx.Title = "Device Number";
						 lx.FontSize = axFontSize;

                         Style axis_title2 = new Style(typeof(System.Windows.Controls.DataVisualization.Title));

                         axis_title2.Setters.Add(new Setter(FontStyleProperty, FontStyles.Normal));

                        axis_title2.Setters.Add(new Setter(FontWeightProperty, FontWeights.Bold));
                        axis_title2.Setters.Add(new Setter(ContentControl.FontFamilyProperty, axFontFamily));

                         lx.TitleStyle = axis_title2;
                         Style xlabelStyle = new Style(typeof(AxisLabel));


                         if (statsXY1[0].max > 1000 || statsXY1[0].min < -1000)
                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:E2}"));

                         else
                             xlabelStyle.Setters.Add(new Setter(AxisLabel.StringFormatProperty, "{0:0.000#}"));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontStyleProperty, axFontStyle));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontFamilyProperty, axFontFamily));
                         xlabelStyle.Setters.Add(new Setter(AxisLabel.FontWeightProperty, axFontWeight));

                         lx.AxisLabelStyle = xlabelStyle;

                         ly.Interval = null;
                         myScatter.IndependentAxis = lx;

                         chartTemp.Series.Add(myScatter);
                         

                         seriesName = myScatter.Title.ToString();
                         // The legend repeats the X versus Y layout: two paragraphs coloured
                         // sBrush[0] and sBrush[1], with statistics when showStatsCB is checked.
                         if (statsXY1.Count == 2)
                         {
                             for (int i = 0; i < 2; i++)
                             {
                                 textBlock1.Text = seriesName;

                                 Paragraph para = new Paragraph();


                                 Run run = new Run(labelFiles[i] + "\n");
                                 run.TextDecorations = TextDecorations.Underline;
                                 run.FontStyle = FontStyles.Normal;
                                 run.Foreground = sBrush[i];
                                 para.Inlines.Add(run);

                                 Run run2 = new Run(labelTests[i] + "\n");
                                 run2.FontStyle = FontStyles.Normal;
                                 run2.Foreground = sBrush[i];
                                 para.Inlines.Add(run2);


                                 if (showStatsCB.IsChecked == true)
                                 {
                                     para.Inlines.Add(new Run("Mean : " + (statsXY1[i].mean).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("STDEV : " + (statsXY1[i].stdev).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Minimum : " + (statsXY1[i].min).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Maximum : " + (statsXY1[i].max).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Range : " + (statsXY1[i].range).ToString("G6") + "\n"));
                                     para.Inlines.Add(new Run("Count : " + (statsXY1[i].count).ToString("G6") + "\n"));
                                 }

                                 fd.Blocks.Add(para);

                                 flowDoc2.Document = fd;
                             }
                         }


                     }
                     #endregion
                 }
             }
             else
             {
                 // Only this status message appears, and the chart stays empty because its series
                 // were cleared above.
                 statusBar1.Items.Add("Too many series chosen, chart plotting disabled.");
             }
             }
             catch (ArgumentOutOfRangeException)
             {
             }
             catch (Exception e)
             {
                 // Any other failure shows the exception message in a box, and series added before
                 // it stay on chartTemp.
                 MessageBox.Show("Error Updating Chart.\nException details:\n" + e.Message, "Charting Error", MessageBoxButton.OK);
             }
             dlog("exiting update chart");
        }
        
    }
}
