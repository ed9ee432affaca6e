/*
 * Handles user actions in the main window's chart, grids, menus and a refresh button, and each
 * handler reads the logs selected in listBox1. Clicking a chart point finds the part rows behind
 * that point and shows them in dw. Clicking a row in selDataGrid flattens that part's unfiltered
 * test results into tdata for dataGrid1. The save handler writes the selected log as either a
 * comma-separated record file or a test-by-device table, chosen by the extension the user picks.
 * The zoom handler widens the axis range by half its span on each side. The refresh handler folds
 * get_stats output from each selected log, in selection order, into one row per test in gt: the
 * first log creates each row and later logs update it.
 */
using System.Windows;
using Microsoft.Win32;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;
using LogicNP.CryptoLicensing;

namespace galmeTec
{
    public partial class MainWindow : Window
    {

        #region charting stuff
        /// <summary>
        /// Works only while at least one log is selected. It takes the clicked point's chartData,
        /// finds the matching log among the selected items by id, and filters that log's parts to
        /// the point's partIndex. It pushes those parts to dw, then redraws chart1, passing the
        /// current axis limits only when all four are set.
        /// </summary>
        private void lineseries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (listBox1.SelectedItems.Count > 0)
            {

                LineSeries ls = sender as LineSeries;
                chartData selectedPoint = ls.SelectedItem as chartData;
                // A cleared selection, or an item that is not chartData, leaves selectedPoint
                // null, so the handler stops before anything in dw is changed.
                if (selectedPoint == null) return;

                dw.chData.deviceNum = selectedPoint.deviceNum;
                dw.chData.value = selectedPoint.value;
                int lfInd = selectedPoint.lfIndex;
                int hInd = selectedPoint.headerIndex;
                // ld starts as an empty logData, so when no selected log has an id equal to
                // lfIndex the filter below runs on it; if that Where throws, the catch falls back
                // to listBox1.SelectedItem.
                logData ld = new logData();
                List<partData> plist = new List<partData>();
                // The first selected log whose id matches wins, and the break ignores any later
                // match.
                foreach (logData lf in listBox1.SelectedItems)
                {
                    if (lf.id == selectedPoint.lfIndex)
                    {
                        ld = lf;
                        break;
                    }
                }

                try
                {
                    // Parts are matched by index against partIndex, so one point can yield several
                    // rows; all of them go to the grid, but only the first is passed to showData.
                    plist = ld.pdata.Where(parts => parts.index == selectedPoint.partIndex).ToList();
                }
                catch (System.Exception)
                {
                    plist = ((logData)listBox1.SelectedItem).pdata.Where(parts => parts.index == selectedPoint.partIndex).ToList();
                }
                // Calling Show on a WPF window that has already been closed throws, so the catch
                // replaces dw with a new dataWindow and shows that one instead.
                if (!dw.Activate())
                {
                    try
                    {
                        dw.Show();
                    }
                    catch
                    {
                        dw = new dataWindow();
                        dw.Show();
                    }
                }
                // With no matching parts, dw is still brought up, but its grid, lfIndex and
                // headerIndex keep their previous values.
                if (plist.Count > 0)
                {
                    dw.lfIndex = lfInd;
                    dw.headerIndex = hInd;
                    dw.dataGrid1.ItemsSource = plist;
                    dw.showData(plist[0]);
                }


                // The axis Minimum and Maximum are nullable, so they are cast and passed only when
                // all four are set; otherwise updateChartSel gets only the chart and the flag.
                if (lx.Minimum != null && lx.Maximum != null && ly.Minimum != null && ly.Maximum != null)
                {
                    updateChartSel(chart1, false, (double)lx.Minimum, (double)lx.Maximum, (double)ly.Minimum, (double)ly.Maximum);
                }
                else
                {
                    updateChartSel(chart1, false);
                }
            }

        }
        /// <summary>
        /// Follows the same flow as the line-series handler, with three differences. It does not
        /// check listBox1's selection, and it indexes listBox1.Items directly by lfIndex. If that
        /// throws, for example when lfIndex is out of range or the item is not a logData, it falls
        /// back to SelectedItem. It always redraws without axis limits.
        /// </summary>
        private void scatterseries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ScatterSeries ss = sender as ScatterSeries;
            chartData selectedPoint = ss.SelectedItem as chartData;
            if (selectedPoint == null) return;
            dw.chData.deviceNum = selectedPoint.deviceNum;
            dw.chData.value = selectedPoint.value;

            int lfInd = selectedPoint.lfIndex;
            int hInd = selectedPoint.headerIndex;

            List<partData> plist = new List<partData>();
            try
            {
                plist = ((logData)listBox1.Items[lfInd]).pdata.Where(parts => parts.index == selectedPoint.partIndex).ToList();
            }
            catch (System.Exception)
            {
                plist = ((logData)listBox1.SelectedItem).pdata.Where(parts => parts.index == selectedPoint.partIndex).ToList();
            }

            if (!dw.Activate())
            {
                try
                {
                    dw.Show();
                }
                catch
                {
                    dw = new dataWindow();
                    dw.Show();
                }
            }
            if (plist.Count > 0)
            {
                dw.lfIndex = lfInd;
                dw.headerIndex = hInd;
                dw.dataGrid1.ItemsSource = plist;
                dw.showData(plist[0]);
            }

            updateChartSel(chart1, false);
        }

        /// <summary>
        /// Calls updateChartSel with true and no limits, whereas the point-selection handlers pass
        /// false.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            updateChartSel(chart1, true);
        }


        #endregion

        /// <summary>
        /// Builds the per-test view of one part. It switches tabControl5 to its second tab, then
        /// walks every header of the selected log, skipping headers marked filtered. Each test
        /// entry whose index equals the selected part's index is copied into a new testData in
        /// tdata.
        /// </summary>
        private void selDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            chartRedraw = false;

            tabControl5.SelectedIndex = 1;
            if (selDataGrid.SelectedItem != null)
            {
                double deviceNum = ((partData)selDataGrid.SelectedItem).deviceNum;
                int rowIndex = selDataGrid.SelectedIndex;
                uint partIndex = ((partData)selDataGrid.SelectedItem).index;
                logData d1 = ((logData)listBox1.SelectedItem);
                partData pd1 = (partData)selDataGrid.SelectedItem;
                // tdata is cleared and the grid is detached before rebuilding, so when no log is
                // selected dataGrid1 is left empty rather than showing the previous part.
                tdata.Clear();
                dataGrid1.ItemsSource = null;

                if (d1 != null)
                {
                    foreach (headerData hd1 in d1.headers)
                    {
                        if (!hd1.filtered)
                        {
                            foreach (testData3 tdata1 in hd1.testdata)
                            {
                                // Matching is by index, so a header holding several entries for
                                // the same part adds one row per entry.
                                if (tdata1.index == partIndex)
                                {
                                    testData td1 = new testData();
                                    td1.tname = hd1.tName;
                                    td1.tnum = hd1.tnum;
                                    td1.result = tdata1.testResult;
                                    td1.units = hd1.units;
                                    td1.llim = hd1.llim;
                                    td1.ulim = hd1.ulim;
                                    td1.alarm = tdata1.testAlarm;
                                    td1.value = tdata1.value;
                                    td1.filtered = tdata1.testFiltered;
                                    tdata.Add(td1);

                                }

                            }
                        }
                    }
                }
                if (d1 != null)
                {
                    dataGrid1.ItemsSource = tdata;
                    dataGrid1.Items.Refresh();

                }
            }
            this.Cursor = Cursors.Arrow;
        }



        private void partNumTB_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        /// <summary>
        /// Exports the log selected in listBox1 and does nothing when none is selected. A filetype
        /// of 0 writes quoted record lines, one per header and one per part result. A filetype of 1
        /// writes a table with one row per test and one column per part that has a non-negative
        /// deviceNum.
        /// </summary>
        private void LogFileSaveAs(object sender, System.Windows.RoutedEventArgs e)
        {
            // filetype stays 0 for any extension other than .txt or .csv, so a name with an
            // unlisted extension is still written in the record layout.
            int filetype = 0;
            SaveFileDialog savedlg = new SaveFileDialog();
            logData currentlog = (logData)listBox1.SelectedItem;
            if (currentlog == null) return;
            savedlg.DefaultExt = "*.log";
            savedlg.Filter = "Eagle Log File (*.log)|*.log|TXT File|*.txt";
            savedlg.FileName = "log1.log";
            if (savedlg.ShowDialog() == true)
            {
                using Stream stream = savedlg.OpenFile();
                // The comparison is case-sensitive: GetExtension returns ".TXT" for a name ending
                // in .TXT, which does not equal ".txt", so such a file keeps filetype 0.
                if (Path.GetExtension(savedlg.FileName) == ".log")
                    filetype = 0;
                else if (Path.GetExtension(savedlg.FileName) == ".txt")
                    filetype = 1;
                else if (Path.GetExtension(savedlg.FileName) == ".csv")
                    filetype = 1;

                if (filetype == 0)
                {
                    string pdataStr;
                    StreamWriter sw1 = new StreamWriter(stream);
                    // Three fixed preamble lines come first, filled from the log's testPlatform,
                    // testStation, utilVersion, fileFormatRevision and testName; every other field
                    // is written exactly as given.
                    sw1.WriteLine("120,1,\"" + currentlog.testPlatform + "\",4,9,\"\",\"<not specified>\",\"\",\"" + currentlog.testStation + "\",\"" + currentlog.utilVersion + "\",\"" + currentlog.fileFormatRevision + "\",");
                    sw1.WriteLine("125,P,\"\",\"\",\"\",");
                    sw1.WriteLine("140,1,\"" + currentlog.testName + "\"");
                    // Each header line carries tnum, numDecimals, ulim, then llim, units and
                    // tName; here ulim comes before llim, the reverse of the table layout below.
                    foreach (headerData hd in currentlog.headers)
                    {
                        sw1.WriteLine("10," + hd.tnum + "," + hd.numDecimals + "," + hd.ulim + "," + hd.llim + ",\"" + hd.units + "\",\"" + hd.tName + "\",");
                    }
                    // For each part, one line is written per header that has an entry for the
                    // part's index, followed by a closing line with date, deviceNum, result and
                    // bin (bin appears twice). A header with no entry for the part writes nothing.
                    foreach (partData pd1 in currentlog.pdata)
                    {
                        foreach (headerData hd in currentlog.headers)
                        {
                            pdataStr = null;
                            List<testData3> tds = new List<testData3>();
                            tds = hd.testdata.Where(part => part.index == pd1.index).ToList();
                            if (tds.Count > 0)
                            {
                                // Only the first matching entry is written: eight spaces inside
                                // quotes, then the quoted testResult and the unquoted value. For
                                // tnum 5, result R and value 1.25 this gives 100,5,"
                                // ","R",1.25,
                                pdataStr = "100," + hd.tnum + ",\"" + "        " + "\",\"";
                                pdataStr = pdataStr + tds[0].testResult;
                                pdataStr = pdataStr + "\",";
                                pdataStr = pdataStr + tds[0].value;
                                pdataStr = pdataStr + ",";
                                sw1.WriteLine(pdataStr);
                            }
                        }
                        sw1.WriteLine("130,2,\"" + pd1.date + "\",\"" + pd1.deviceNum + "\",\"" + pd1.result + "\",,," + pd1.bin + "," + pd1.bin + ",0,");
                    }

                    // Closing the writer flushes its buffer and also closes the dialog's stream
                    // underneath it.
                    sw1.Close();
                }
                else if (filetype == 1)
                {
                    StreamWriter sw1 = new StreamWriter(stream);
                    // The header row has five fixed titles, then SN plus deviceNum for each part
                    // whose deviceNum is at least 0. Parts with deviceNum 3, -1 and 4 give
                    // "...,ulim,SN3,SN4," with a trailing comma.
                    string pdataStr = "Test #,Test Name,Units,llim,ulim,";
                    foreach (partData pd in currentlog.pdata)
                    {
                        if (pd.deviceNum >= 0)
                        {
                            pdataStr = pdataStr + "SN" + pd.deviceNum + ",";
                        }
                    }
                    sw1.WriteLine(pdataStr);
                    foreach (headerData hd in currentlog.headers)
                    {
                        // Each test row holds tnum, tName, units, llim and ulim, then one cell per
                        // part. Parts are skipped under the same deviceNum < 0 rule as the header,
                        // so the columns line up.
                        pdataStr = hd.tnum + "," + hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;
                        foreach (partData pd1 in currentlog.pdata)
                        {
                            if (pd1.deviceNum < 0) continue;
                            List<float> tds = new List<float>();
                            tds = hd.testdata.Where(part => part.index == pd1.index).Select(part => part.value).ToList();
                            if (tds.Count > 0)
                            {
                                // The first matching value is used. A part with no entry for this
                                // test gets a single space, so the row still has one cell per
                                // header column.
                                pdataStr = pdataStr + "," + tds[0];
                            }
                            else if (tds.Count < 1)
                            {
                                pdataStr = pdataStr + ", ";
                            }
                        }
                        sw1.WriteLine(pdataStr);
                    }
                    sw1.Close();
                }
            }
        }

        /// <summary>
        /// Closes the main window.
        /// </summary>
        private void MenuItem_Click_5(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void MenuItem_Click_6(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Widens the view by half the current span on each side, which doubles the visible span:
        /// an x range of 10 to 20 becomes 5 to 25. For chartType 2 only the widened x range is
        /// passed to updateChartSel. Otherwise the x limits are reset on lx and a widened y range
        /// is passed.
        /// </summary>
        private void zoomOutCM_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            double pmin, lmax;
            if (chartType == 2)
            {
                pmin = (double)lx.ActualMinimum - ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                lmax = (double)lx.ActualMaximum + ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                updateChartSel(chart1, true, pmin, lmax);
            }
            else
            {
                pmin = (double)lx.ActualMinimum - ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                lmax = (double)lx.ActualMaximum + ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                // The explicit x limits are cleared first. pmin and lmax are then applied only if
                // they fall inside the ActualMinimum and ActualMaximum read after the reset.
                lx.Minimum = null; 
                lx.Maximum = null;
                if (pmin > lx.ActualMinimum)
                {
                    lx.Minimum = pmin;
                }
                if (lmax < lx.ActualMaximum)
                {
                    lx.Maximum = lmax;
                }
                double lmin2 = (double)ly.ActualMinimum - ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.5;
                double lmax2 = (double)ly.ActualMaximum + ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.5;
                // The x arguments are NaN, since lx was handled above, while y is widened the same
                // way: a y range of 0 to 4 becomes -2 to 6.
                updateChartSel(chart1, true, double.NaN, double.NaN, lmin2, lmax2);
            }
        }
        #region GRR
        private void tabControl4_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing while rrDataGrid_cellEditing is true. Otherwise it raises rrRefreshing,
        /// empties gt and rebuilds it from every selected log. runCounter counts the logs
        /// processed, and headerIndex counts stats entries within one log, so row headerIndex of gt
        /// is created by the first log and updated by each later one.
        /// </summary>
        private void grrRefreshBtn_Clicked(object sender, RoutedEventArgs e)
        {
            int runCounter = 0;


            if (rrDataGrid_cellEditing == false)
            {
                rrRefreshing = true;
                gt.Clear();
                this.Cursor = Cursors.Wait;
                // The view and its filterGage filter are attached only when logIndex is
                // non-negative. If the first Refresh throws, the method returns early with the
                // Wait cursor still shown and rrRefreshing still true.
                if (logIndex >= 0)
                {
                    gageView = (ListCollectionView)CollectionViewSource.GetDefaultView(gt);
                    try
                    {
                        gageView.Refresh();
                    }
                    catch (Exception e1)
                    {
                        return;
                    }
                    if (gt != null)
                    {
                        
                        rrDataGrid.ItemsSource = gageView;
                        gageView.Filter = filterGage;
                        gageView.Refresh();
                    }
                }

                List<testData3> tids = new List<testData3>();
                if (testSelDataGrid.SelectedItem != null)
                {
                    if (testSelDataGrid.SelectedItems.Count != 2)
                    {
                        tids = null;
                    }
                }

                foreach(logData d1 in listBox1.SelectedItems)
                {
                    int limits_sel = 1;
                    List<stats> st1 = new List<stats>();
                    // get_stats is called with limits_sel 1 for every log; each returned entry's
                    // position in the list becomes its headerIndex.
                    st1 = get_stats(d1, limits_sel);
                    int headerIndex = 0;
                    foreach (stats st_1 in st1)
                    {
                        stats st = new stats(st_1);
                        gstats g1 = new gstats();
                        // From the second log on, if this entry's tNum differs from that of gt row
                        // headerIndex, this log's entry with the row's tNum is used instead. This
                        // way logs that list tests in a different order still add into the right
                        // row; if no entry matches, the mismatched one is kept.
                        if (runCounter > 0 && gt.Count > 0 && headerIndex < gt.Count && st.tNum != gt[headerIndex].tNum)
                        {
                            List<stats> stests = new List<stats>();
                            stests = st1.Where(tests => tests.tNum == gt[headerIndex].tNum).ToList();
                            if (stests.Count > 0)
                            {
                                st = stests[0];
                            }
                        }
                        g1.tNum = st.tNum;
                        g1.index = headerIndex;
                        g1.tName = st.tName;
                        g1.units = st.units;
                        g1.ulim = st.ulim;
                        g1.llim = st.llim;
                        g1.min = st.min;
                        g1.max = st.max;
                        g1.range = st.range;
                        // gb_sigma is read from gbSigmaUD on every entry and scales each spread in
                        // the formulas below.
                        g1.gb_sigma = Convert.ToSingle(gbSigmaUD.Value);
                        g1.fails = st.fails;
                        g1.pctFails = st.pctFails;
                        g1.mean = st.mean;
                        g1.stdev_max = st.stdev;
                        g1.stdev_max_mean = st.mean;
                        g1.stdev = st.stdev;
                        g1.gb = g1.stdev_max * g1.gb_sigma;
                        g1.sum = st.sum;
                        g1.count = st.count;
                        // The first log seeds a new gt row and sets this log's mean as both
                        // mean_min and mean_max, so range_max is 0 and gb reduces to stdev_max
                        // times gb_sigma.
                        if (runCounter < 1)
                        {
                            #region RUN 1
                            g1.mean_max = g1.mean;
                            g1.mean_min = g1.mean;
                            g1.range_sum = st.range;
                            g1.stdev_sum = st.stdev;
                            g1.rBar = st.range;
                            g1.sBar = st.stdev;
                            g1.stdev_sum = st.stdev;
                            g1.stdev_sum_sqr = Math.Pow(st.stdev, 2);
                            g1.rBar = g1.range_sum / (runCounter + 1);
                            g1.sBar = g1.stdev_sum / (runCounter + 1);
                            // With runCounter at 0, rBar is this log's range and sigma_est is that
                            // range divided by d2[0].
                            g1.sigma_est = g1.rBar / d2[runCounter];
                            g1.xBar = g1.sum / g1.count;
                            // The one-sided ratios use half of gb_sigma. With ulim 10, llim 0,
                            // xBar 4, gb_sigma 6 and sigma_est 1: cp is 10/6 ≈ 1.67, cpu is 6/3 =
                            // 2 and cpl is 4/3 ≈ 1.33, so cpk takes the smaller value, 1.33.
                            g1.cp = (g1.ulim - g1.llim) / (g1.gb_sigma * g1.sigma_est);
                            g1.cpu = (g1.ulim - g1.xBar) / ((g1.gb_sigma / 2) * g1.sigma_est);
                            g1.cpl = (g1.xBar - g1.llim) / ((g1.gb_sigma / 2) * g1.sigma_est);
                            if (g1.cpu < g1.cpl)
                            {
                                g1.cpk = g1.cpu;
                            }
                            else
                            {
                                g1.cpk = g1.cpl;
                            }
                            // pp, ppu, ppl and ppk repeat the same pattern, with stdev_max (this
                            // log's stdev) in place of sigma_est.
                            g1.pp = (g1.ulim - g1.llim) / (g1.gb_sigma * g1.stdev_max);
                            g1.ppu = (g1.ulim - g1.xBar) / ((g1.gb_sigma / 2) * g1.stdev_max);
                            g1.ppl = (g1.xBar - g1.llim) / ((g1.gb_sigma / 2) * g1.stdev_max);
                            if (g1.ppu < g1.ppl)
                            {
                                g1.ppk = g1.ppu;
                            }
                            else
                            {
                                g1.ppk = g1.ppl;
                            }
                            g1.range_max = g1.mean_max - g1.mean_min;
                            g1.gb = (g1.stdev_max * g1.gb_sigma) + g1.range_max;
                            // r1 is gb_sigma times the root mean square of the per-log stdevs;
                            // with a single log it equals gb_sigma times stdev.
                            g1.r1 = g1.gb_sigma * Math.Sqrt(g1.stdev_sum_sqr / (runCounter + 1));
                            double d2_runCounter;
                            // d2_x is indexed by runCounter only below 25; from the 26th log on,
                            // stdev_sum_sqr divided by the log count is used instead.
                            if (runCounter < 25)
                                d2_runCounter = d2_x[runCounter];
                            else
                            {
                                d2_runCounter = g1.stdev_sum_sqr / (runCounter + 1);
                            }
                            // The difference can be negative, which would make Math.Sqrt return
                            // NaN, so r2 falls back to 0. On the first log range_max is 0, so the
                            // first term is 0 and r2 always ends up 0 here, which leaves rr equal
                            // to r1.
                            if (Math.Pow(g1.gb_sigma * d2_runCounter * g1.range_max, 2) - Math.Pow(g1.r1, 2) / g1.count > 0)
                            {
                                g1.r2 = Math.Sqrt(Math.Pow(g1.gb_sigma * d2_runCounter * g1.range_max, 2) - Math.Pow(g1.r1, 2) / g1.count);
                            }
                            else
                            {
                                g1.r2 = 0;
                            }
                            // rr combines r1 and r2 in quadrature, and rr_check expresses it as a
                            // percentage of the limit width: rr 0.5 with limits 0 to 10 gives 5.
                            g1.rr = Math.Sqrt(Math.Pow(g1.r1, 2) + Math.Pow(g1.r2, 2));
                            g1.rr_check = (g1.rr / (g1.ulim - g1.llim)) * 100;
                            // The lower band starts from st.mean and the upper band from xBar (sum
                            // over count); later logs only push these two bounds outward.
                            g1.mean_nxsig = g1.mean - (g1.gb_sigma * g1.stdev);
                            g1.mean_pxsig = g1.xBar + (g1.gb_sigma * g1.stdev);
                            g1.ppk_min = g1.ppk;
                            gt.Add(g1);
                            #endregion
                        }
                        else
                        {
                            #region RUN > 1
                            // For later logs, only rows the first log created are updated, and an
                            // entry whose headerIndex lies past the end of gt is dropped. Each row
                            // keeps the largest stdev together with the mean it came with, the
                            // lowest and highest means, and the overall min and max. It also
                            // accumulates sum, count, stdev, range and squared stdev.
                            if (headerIndex < gt.Count)
                            {
                                if (g1.stdev_max > gt[headerIndex].stdev_max)
                                {
                                    gt[headerIndex].stdev_max = g1.stdev_max;
                                    gt[headerIndex].stdev_max_mean = g1.mean;
                                }
                                if (g1.mean < gt[headerIndex].mean_min)
                                {
                                    gt[headerIndex].mean_min = g1.mean;
                                }
                                if (g1.mean > gt[headerIndex].mean_max)
                                {
                                    gt[headerIndex].mean_max = g1.mean;
                                }
                                if (g1.min < gt[headerIndex].min)
                                {
                                    gt[headerIndex].min = g1.min;
                                }
                                if (g1.max > gt[headerIndex].max)
                                {
                                    gt[headerIndex].max = g1.max;
                                }
                                gt[headerIndex].range = gt[headerIndex].max - gt[headerIndex].min;
                                gt[headerIndex].sum = gt[headerIndex].sum + st.sum;
                                gt[headerIndex].count = gt[headerIndex].count + st.count;
                                gt[headerIndex].stdev_sum = gt[headerIndex].stdev_sum + st.stdev;
                                gt[headerIndex].range_sum = gt[headerIndex].range_sum + st.range;
                                gt[headerIndex].stdev_sum_sqr = gt[headerIndex].stdev_sum_sqr + Math.Pow(st.stdev, 2);
                                // Averages divide by runCounter + 1, the number of logs so far:
                                // after the third log, rBar is the sum of three ranges divided by
                                // 3.
                                gt[headerIndex].rBar = gt[headerIndex].range_sum / (runCounter + 1);
                                gt[headerIndex].sBar = gt[headerIndex].stdev_sum / (runCounter + 1);
                                // For the first four logs, sigma_est is rBar divided by d2 at
                                // runCounter. From the fifth log on it is sBar divided by c4,
                                // whose index starts at 0 when runCounter is 4.
                                if (runCounter < 4)
                                {
                                    gt[headerIndex].sigma_est = gt[headerIndex].rBar / d2[runCounter];
                                }
                                else
                                {
                                    gt[headerIndex].sigma_est = gt[headerIndex].sBar / c4[runCounter - 4];
                                }
                                gt[headerIndex].xBar = gt[headerIndex].sum / gt[headerIndex].count;
                                gt[headerIndex].cp = (gt[headerIndex].ulim - gt[headerIndex].llim) / (g1.gb_sigma * gt[headerIndex].sigma_est);
                                // Unlike the first-log branch, these ratios use the absolute
                                // distance from xBar to each limit, so a mean outside the limits
                                // still gives a positive value.
                                gt[headerIndex].cpu = Math.Abs(gt[headerIndex].ulim - gt[headerIndex].xBar) / ((g1.gb_sigma / 2) * gt[headerIndex].sigma_est);
                                gt[headerIndex].cpl = Math.Abs(gt[headerIndex].xBar - gt[headerIndex].llim) / ((g1.gb_sigma / 2) * gt[headerIndex].sigma_est);
                                if (gt[headerIndex].cpu < gt[headerIndex].cpl)
                                {
                                    gt[headerIndex].cpk = gt[headerIndex].cpu;
                                }
                                else
                                {
                                    gt[headerIndex].cpk = gt[headerIndex].cpl;
                                }
                                gt[headerIndex].pp = (gt[headerIndex].ulim - gt[headerIndex].llim) / (g1.gb_sigma * gt[headerIndex].stdev_max);
                                gt[headerIndex].ppu = Math.Abs(gt[headerIndex].ulim - gt[headerIndex].xBar) / ((g1.gb_sigma / 2) * gt[headerIndex].stdev_max);
                                gt[headerIndex].ppl = Math.Abs(gt[headerIndex].xBar - gt[headerIndex].llim) / ((g1.gb_sigma / 2) * gt[headerIndex].stdev_max);
                                if (gt[headerIndex].ppu < gt[headerIndex].ppl)
                                {
                                    gt[headerIndex].ppk = gt[headerIndex].ppu;
                                }
                                else
                                {
                                    gt[headerIndex].ppk = gt[headerIndex].ppl;
                                }

                                // range_max now spans the lowest to the highest log mean, which
                                // adds the drift between logs to gb.
                                gt[headerIndex].range_max = gt[headerIndex].mean_max - gt[headerIndex].mean_min;
                                gt[headerIndex].gb = (gt[headerIndex].stdev_max * gt[headerIndex].gb_sigma) + gt[headerIndex].range_max;
                                gt[headerIndex].r1 = g1.gb_sigma * Math.Sqrt(gt[headerIndex].stdev_sum_sqr / (runCounter + 1));
                                double d2_runCounter;
                                if (runCounter < 25)
                                    d2_runCounter = d2_x[runCounter];
                                else
                                {
                                    d2_runCounter = g1.stdev_sum_sqr / (runCounter + 1);
                                }
                                // The r1 term here is divided by g1.count, this log's own count,
                                // rather than the row's accumulated count.
                                if (Math.Pow(g1.gb_sigma * d2_runCounter * gt[headerIndex].range_max, 2) - Math.Pow(gt[headerIndex].r1, 2) / g1.count > 0)
                                {
                                    gt[headerIndex].r2 = Math.Sqrt(Math.Pow(g1.gb_sigma * d2_runCounter * gt[headerIndex].range_max, 2) - Math.Pow(gt[headerIndex].r1, 2) / g1.count);
                                }
                                else
                                {
                                    gt[headerIndex].r2 = 0;
                                }
                                gt[headerIndex].rr = Math.Sqrt(Math.Pow(gt[headerIndex].r1, 2) + Math.Pow(gt[headerIndex].r2, 2));
                                gt[headerIndex].rr_check = (gt[headerIndex].rr / (gt[headerIndex].ulim - gt[headerIndex].llim)) * 100;
                                // rr_check_cl buckets the percentage: below 10 gives 0, 10 to
                                // under 20 gives 1, 20 to under 30 gives 2, and 30 or more gives
                                // 3, so 15 gives 1. Only later logs set this value.
                                if (gt[headerIndex].rr_check < 10)
                                {
                                    gt[headerIndex].rr_check_cl = 0;
                                }
                                else if (gt[headerIndex].rr_check < 20)
                                {
                                    gt[headerIndex].rr_check_cl = 1;
                                }
                                else if (gt[headerIndex].rr_check < 30)
                                {
                                    gt[headerIndex].rr_check_cl = 2;
                                }
                                else
                                {
                                    gt[headerIndex].rr_check_cl = 3;
                                }

                                double gb = 0;
                                double gs = 0;
                                double ppk = 0;
                                // Recomputes g1's single-log figures, dividing by 1 and using
                                // d2[0]. Of these, only ppk and the mean ± gb_sigma·stdev band
                                // reach the gt row, where they can lower ppk_min and widen
                                // mean_nxsig and mean_pxsig.
                                g1.rBar = g1.range_sum / 1;
                                g1.sBar = g1.stdev_sum / 1;
                                g1.sigma_est = g1.rBar / d2[0];
                                g1.xBar = g1.sum / g1.count;
                                g1.cp = (g1.ulim - g1.llim) / (g1.gb_sigma * g1.sigma_est);
                                g1.cpu = (g1.ulim - g1.xBar) / ((g1.gb_sigma / 2) * g1.sigma_est);
                                g1.cpl = (g1.xBar - g1.llim) / ((g1.gb_sigma / 2) * g1.sigma_est);
                                if (g1.cpu < g1.cpl)
                                {
                                    g1.cpk = g1.cpu;
                                }
                                else
                                {
                                    g1.cpk = g1.cpl;
                                }
                                g1.pp = (g1.ulim - g1.llim) / (g1.gb_sigma * g1.stdev_max);
                                g1.ppu = (g1.ulim - g1.xBar) / ((g1.gb_sigma / 2) * g1.stdev_max);
                                g1.ppl = (g1.xBar - g1.llim) / ((g1.gb_sigma / 2) * g1.stdev_max);
                                if (g1.ppu < g1.ppl)
                                {
                                    g1.ppk = g1.ppu;
                                }
                                else
                                {
                                    g1.ppk = g1.ppl;
                                }
                                if (g1.ppk < gt[headerIndex].ppk_min)
                                {
                                    gt[headerIndex].ppk_min = g1.ppk;
                                }
                                gb = g1.mean - (g1.gb_sigma * g1.stdev);
                                gs = g1.mean + (g1.gb_sigma * g1.stdev);
                                if (gb < gt[headerIndex].mean_nxsig)
                                {
                                    gt[headerIndex].mean_nxsig = gb;
                                }
                                if (gs > gt[headerIndex].mean_pxsig)
                                {
                                    gt[headerIndex].mean_pxsig = gs;
                                }

                            }
                            #endregion
                        }
                        // headerIndex advances once per stats entry, whether the entry was
                        // swapped, stored or dropped.
                        headerIndex++;
                    }
                    // runCounter advances once per selected log, so the seeding branch runs only
                    // for the first log in listBox1.SelectedItems order.
                    runCounter++;
                }
                try
                {
                    // A failure of this final refresh is swallowed, so the cursor and rrRefreshing
                    // are still reset below.
                    gageView.Refresh();
                }
                catch (Exception e1)
                {

                }

                GC.Collect();
                this.Cursor = Cursors.Arrow;
                rrRefreshing = false;
            }
        }
        
        #endregion

    }

}
