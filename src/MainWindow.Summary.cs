/*
 * Computes per-test statistics and a text summary for the log selected in listBox1, and handles
 * closing, removing, renaming, filtering, chart-type switching and exporting of loaded logs.
 * get_stats walks a log's headers and their test values, skips filtered parts and tests, and fills
 * both the shared st list and the list it returns. SummaryTab_GotFocus calls initPartData and then
 * get_stats, and renders the bin counts, test times and per-test rows from st into flowDocReader.
 * The handlers share window state: logFileData, the listBox1 selection, ldPub, testView, chartType
 * and the openDlg and filterDialogOpen flags. Each chart handler treats a previous chartType of 2
 * as a bar graph whose x-axis range must be released before redrawing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using LogicNP;

namespace galmeTec
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns one stats entry per unfiltered header that has at least one usable value, and
        /// adds the same objects to the shared st list. A value is usable when neither the part it
        /// belongs to (found in pdata by its index) nor the value itself is filtered. limits_sel
        /// chooses the limits used to count failures: 0 uses llim/ulim, 1 uses ftLow/ftHi and 2
        /// uses qcLow/qcHi. Any other value keeps the header limits copied below. If ld is null,
        /// the result is empty and st is left untouched.
        /// </summary>
        private List<stats> get_stats(logData ld, int limits_sel)
        {
            List<stats> sts = new List<stats>();

            this.Cursor = Cursors.Wait;

            double paramAvg = 0;

            if (ld != null)
            {
                // st is cleared only when there is a log to analyse, so callers reading st
                // afterwards see only this log's entries.
                st.Clear();

                // i runs in step with the foreach and is also incremented for filtered headers, so
                // ld.headers[i] is always the same header as hd.
                int i = 0;
                foreach(headerData hd in ld.headers)
                {
                    if (!hd.filtered)
                    {
                        int fails = 0;
                        double stdDevSum = 0;

                        stats sa = new stats();

                        sa.fails = 0;

                        sa.tNum = hd.tnum;
                        sa.tName = hd.tName;
                        sa.units = hd.units;
                        sa.llim = hd.llim;
                        sa.ulim = hd.ulim;

                        // The view range of every unfiltered header is reset to its own limits
                        // each time statistics are computed.
                        hd.vrLo = hd.llim;
                        hd.vrHi = hd.ulim;

                        List<float> values = new List<float>();

                        // If the filter throws, for example because a part index lies beyond
                        // pdata, the exception is swallowed and values stays empty, so this test
                        // is skipped rather than aborting the whole summary.
                        try
                        {
                            values = ld.headers[i].testdata
                                .Where((testData3 part) => { return !ld.pdata[(int)part.index].filtered && !part.testFiltered; })
                                .Select((testData3 part) => { return part.value; }).ToList();
                        }
                        catch
                        {
                        }

                        // Average, Min and Max throw on an empty sequence, so this guard must stay
                        // in front of them.
                        if (values.Count > 0)   // skip tests without data
                        {
                            sa.mean = values.Average();
                            sa.min = values.Min();
                            sa.max = values.Max();
                            sa.range = sa.max - sa.min;

                            sa.sum = values.Sum();

                            // sqr is the square of the mean, not the mean of the squares: a mean
                            // of 2.5 stores 6.25.
                            sa.sqr = sa.mean * sa.mean;
                            
                            foreach (float f in values)
                            {
                                double llimit = ld.headers[i].llim;
                                double ulimit = ld.headers[i].ulim;

                                // The chosen limits end up in sa and are used for the comparison
                                // below.
                                if (limits_sel == 0)
                                {
                                    sa.llim = ld.headers[i].llim;
                                    sa.ulim = ld.headers[i].ulim;
                                }
                                else if (limits_sel == 1)
                                {
                                    sa.llim = ld.headers[i].ftLow;
                                    sa.ulim = ld.headers[i].ftHi;
                                }
                                else if (limits_sel == 2)
                                {
                                    sa.llim = ld.headers[i].qcLow;
                                    sa.ulim = ld.headers[i].qcHi;
                                }

                                // Limits are inclusive. With llim 1.0 and ulim 2.0, a value of
                                // exactly 2.0 passes and 2.01 counts as a fail.
                                if (f < sa.llim || f > sa.ulim)
                                {
                                    fails++;
                                }
                            }

                            sa.count = values.Count();
                            sa.fails = fails;
                            // pctFails is relative to the parts that ran this test, while
                            // totalPctFails is relative to every unfiltered part. For example, 5
                            // fails out of 50 executions is 10%, but with 200 unfiltered parts the
                            // total is 2.5%. The denominator cannot be zero here, because values
                            // is non-empty only if at least one unfiltered part exists.
                            sa.pctFails = ((double)(sa.fails) / sa.count) * 100.0;
                            sa.totalPctFails = ((double)(sa.fails) / (double)(ld.pdata.Count((partData p) => { return !p.filtered; }))) * 100.0;  

                            List<double> LHS = new List<double>();
                            foreach (float f in values)
                            {
                                LHS.Add(Math.Pow(f - sa.mean, 2));
                                stdDevSum += LHS[LHS.Count - 1];
                            }

                            // Sample standard deviation using n-1. For values 1, 2, 3 the mean is
                            // 2, the squared deviations sum to 2, and 2/2 gives a stdev of 1. With
                            // a single value the result is 0/0, which is NaN.
                            sa.stdev = Math.Sqrt(stdDevSum / (LHS.Count() - 1));

                            List<double> RHS = new List<double>();
                            double cp = 0;
                            foreach (float f in values)
                            {
                                // Each value is turned into its z-score and the scores are summed
                                // into rxy. For 1, 2, 3 with stdev 1 the scores are -1, 0 and 1,
                                // which sum to 0. A NaN or zero stdev makes the scores NaN or
                                // infinite.
                                RHS.Add((f - sa.mean) / sa.stdev);
                                cp += RHS[RHS.Count - 1];
                            }

                            sa.rxy = cp;
                            // The same object is shared by st and the returned list, so a change
                            // to one entry shows in both.
                            st.Add(sa);
                            sts.Add(sa);
                        }
                    }
                    i++;
                }
            }

            this.Cursor = Cursors.Arrow;
            return sts;
        }

        /// <summary>
        /// Only toggles the cursor. No other work happens between the two assignments.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            this.Cursor = Cursors.Arrow;
        }

        private void statsGridCM_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes every log selected in listBox1. Each log's per-test and per-part lists are
        /// emptied and trimmed before the log is removed from logFileData, so the large data lists
        /// are released even if something else still refers to the logData object. Afterwards every
        /// grid, the summary document and ldPub are detached from the removed data, and a
        /// collection is forced.
        /// </summary>
        private void MenuItem_File_Close_Click_1(object sender, RoutedEventArgs e)
        {
            openDlg = true;

            foreach (logData log in listBox1.SelectedItems)
            {
                // IndexOf returns -1 for a log that is not in logFileData. logFileData[-1] then
                // throws into the empty catch, so that log is skipped without affecting the
                // others.
                int i = logFileData.IndexOf(log);

                try
                {
                    // clear the underlying data to reduce memory consumption
                    foreach (headerData hd in logFileData[i].headers)
                    {
                        hd.testdata.Clear();
                        hd.testdata.TrimExcess();
                    }

                    logFileData[i].headers.Clear();
                    logFileData[i].headers.TrimExcess();

                    foreach (partData pd in logFileData[i].pdata)
                    {
                        pd.tdata.Clear();
                        pd.tdata.TrimExcess();
                    }

                    logFileData[i].pdata.Clear();
                    logFileData[i].pdata.TrimExcess();

                    // The log is removed by reference only after its contents have been cleared.
                    logFileData.Remove(log);

                    // The chart data and dataGrid3 are reset for each removed log so that neither
                    // keeps showing values from a cleared log.
                    tdatChart.Clear();
                    dataGrid3.Items.Refresh();
                }
                catch (Exception)
                {

                }

                logFileData.TrimExcess();
            }

            openDlg = false;

            dataGrid1.ItemsSource = null;       // make sure all data curr removed before refresh
            dataGrid1.Items.Refresh();

            selDataGrid.ItemsSource = null;     // make sure all data curr removed before refresh
            selDataGrid.Items.Refresh();

            testSelDataGrid.ItemsSource = null;
            testSelDataGrid.Items.Refresh();

            flowDoc2.Document = null;
            textBlock1.Text = "";

            logFileData.TrimExcess();

            // ldPub is cleared because it may point to a log that has just been emptied.
            ldPub = null;

            // Forces a collection so the memory of the trimmed lists is given back immediately
            // instead of at the next automatic collection.
            GC.Collect();

            listBox1.Items.Refresh();
        }

        /// <summary>
        /// Removes the selected log by position from both logFileData and listBox1.Items. With no
        /// selection the index is -1, RemoveAt throws, and the exception is swallowed. dataGrid1 is
        /// unbound either way.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                logFileData.RemoveAt(listBox1.SelectedIndex);
                listBox1.Items.RemoveAt(listBox1.SelectedIndex);
            }
            catch (Exception)
            {

            }

            dataGrid1.ItemsSource = null;
        }

        /// <summary>
        /// Shows the modal Filter dialog, coloured from cset, but only when selView exists. The
        /// selection and test views are refreshed before and after the dialog. Then testView is
        /// rebuilt over the selected log's headers with filterTest as its filter, and is refreshed
        /// once more.
        /// </summary>
        private void filterSettingsClicked(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            Filter f = new Filter();

            filterDialogOpen = true;

            f.filterByPartDataGrid.AlternatingRowBackground = cset.gridRowColor;
            f.filterByTestDataGrid.AlternatingRowBackground = cset.gridRowColor;
            f.testFilterDataGrid.AlternatingRowBackground = cset.gridRowColor;
            f.testSelDataGrid.AlternatingRowBackground = cset.gridRowColor;
            f.dataGrid1.AlternatingRowBackground = cset.gridRowColor;
            f.Background = cset.backGroundColor;

            // The tab selection is captured before the dialog and reapplied after it.
            int tabIndex = tabControl5.SelectedIndex;

            if (selView != null)
            {
                // The grid is made read-only while its view refreshes and is made editable again
                // right after.
                selDataGrid.IsReadOnly = true;
                selView.Refresh();

                selDataGrid.IsReadOnly = false;

                if (testView != null)
                {
                    try
                    {
                        testSelDataGrid.IsReadOnly = true;
                        testView.Refresh();
                        testSelDataGrid.IsReadOnly = false;
                    }
                    catch
                    {
                        testSelDataGrid.Items.Refresh();
                    }
                }

                // ShowDialog blocks until the dialog closes, so filterDialogOpen is true for
                // exactly that span.
                f.ShowDialog();

                filterDialogOpen = false;

                selView.Refresh();
                f.Close();
            }

            if (tabIndex >= 0)
            {
                tabControl5.SelectedIndex = tabIndex;
            }

            this.Cursor = Cursors.Wait;



            logIndex = listBox1.SelectedIndex;

            if (logIndex >= 0)
            {
                // The test grid's selected row is remembered so it can be restored after the grid
                // is rebound to a new view.
                int si = testSelDataGrid.SelectedIndex;

                ldPub = (logData)listBox1.SelectedItem;

                // The default view of ldPub.headers is cast to ListCollectionView and is also
                // stored on the App object, so other code sees the same view.
                testView = (ListCollectionView)(CollectionViewSource.GetDefaultView(ldPub.headers));
                ((App)Application.Current).testView = testView;
                testView.Refresh();

                if (ldPub != null)
                {
                    testSelDataGrid.ItemsSource = testView;
                    testSelDataGrid.SelectedIndex = si;
                    // Assigning Filter makes the view re-evaluate every header through filterTest.
                    testView.Filter = filterTest;
                }
            }
            
            // When no log is selected and no earlier view exists, testView is still null. The
            // resulting NullReferenceException lands in this catch and the filter error message is
            // shown.
            try
            {
                testView.Refresh();
            }
            catch (Exception)
            {
                MessageBox.Show("Error applying filters", "Filter Error", MessageBoxButton.OK);
            }

            this.Cursor = Cursors.Arrow;
        }

        private void lineSeries1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Switches the chart to scatter (chartType 3) and leaves only the scatter toggle checked.
        /// </summary>
        private void chartScatterCM_Clicked(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;

            // Coming from the bar graph, the current x-axis range is read first. The fixed bounds
            // are then cleared, and the range is passed as the last two arguments of
            // updateChartSel, with NaN for the two before them.
            if (chartType == 2) // was a bar graph do some stuff differently
            {
                double lowPoint, hiPoint;
                lowPoint = lx.ActualMinimum.Value;
                hiPoint = lx.ActualMaximum.Value;                    

                // Clearing Minimum and Maximum releases the axis from the bounds the bar graph
                // set.
                lx.Minimum = null;
                lx.Maximum = null;

                chartType = 3;
                updateChartSel(chart1, true, double.NaN, double.NaN, lowPoint, hiPoint);
            }
            else
            {
                chartType = 3;
                updateChartSel(chart1, true);
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Switches the chart to X versus Y (chartType 4) and leaves only that toggle checked.
        /// Coming from the bar graph, it follows the same range hand-over as the scatter handler.
        /// </summary>
        private void chartCMXVY_clicked(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = true;
            TB_chartDelta.IsChecked = false;

            if (chartType == 2) // was a bar graph do some stuff differently
            {
                double lowPoint, hiPoint;
                lowPoint = lx.ActualMinimum.Value;
                hiPoint = lx.ActualMaximum.Value;

                lx.Minimum = null;
                lx.Maximum = null;

                chartType = 4;
                updateChartSel(chart1, true, double.NaN, double.NaN, lowPoint, hiPoint);
            }
            else
            {
                chartType = 4;
                updateChartSel(chart1, true);
            }
        }

        /// <summary>
        /// Switches the chart to delta (chartType 5) and leaves only that toggle checked. Both
        /// branches redraw with the same call. Coming from the bar graph, the bounds of both axes
        /// are cleared first.
        /// </summary>
        private void chartDelta_clicked(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = true;

            if (chartType == 2) // was a bar graph do some stuff differently
            {
                double lowPoint, hiPoint;
                lowPoint = lx.ActualMinimum.Value;
                hiPoint = lx.ActualMaximum.Value;

                // If clearing the bounds in one order throws, the catch clears them in the reverse
                // order.
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch (Exception)
                {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }

                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;
                }
                catch (Exception)
                {
                    ly.Maximum = null;
                    ly.Minimum = null;
                }

                chartType = 5;
                updateChartSel(chart1, true);
            }
            else
            {
                chartType = 5;
                updateChartSel(chart1, true);
            }
        }

        /// <summary>
        /// Asks for a descriptive name for the selected log, with the current userName filled in as
        /// the default. A null return from ShowMe leaves userName unchanged, while any other
        /// string, including an empty one, replaces it. listBox1 is then refreshed so the items are
        /// redrawn.
        /// </summary>
        private void logFileNameClicked(object sender, RoutedEventArgs e)
        {
            if (listBox1.SelectedIndex >= 0)
            {
                textBoxDialog tbd = new textBoxDialog(((logData)listBox1.SelectedItem).userName, "Enter a descriptive name for this data set.\nOriginal data set name can be reset by choosing the \"Reset Name\" menu item.", "Set Descriptive Name");

                string tdc = tbd.ShowMe();
                tbd.Close();

                logData ld = (logData)listBox1.SelectedItem;
                try
                {
                    if (tdc != null)
                        ld.userName = tdc;
                }
                catch (Exception)
                {

                }

                listBox1.Items.Refresh();
            }
        }

        /// <summary>
        /// Only toggles the cursor.
        /// </summary>
        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Rebuilds the summary document for the selected log each time the tab gains focus, as
        /// long as the log has part data. The document has four paragraphs: file header fields, the
        /// part count and average test times, the bin distribution, and the per-test fail table.
        /// </summary>
        private void SummaryTab_GotFocus(object sender, RoutedEventArgs e)
        {
            List<stats> lsts = new List<stats>();

            this.Cursor = Cursors.Wait;

            logIndex = listBox1.SelectedIndex; // pickup the current selected log
            headerData td = new headerData();

            if (logIndex >= 0)
            {
                logData file = (logData)listBox1.SelectedItem;

                if (file != null && file.pdata.Count > 0)    // no part data skip.
                {
                    openDlg = true;

                    openDlg = false;

                    // The old document is detached before the new one is built.
                    flowDocReader.Document = null;

                    // initPartData runs before get_stats, which uses limit set 0 (the header
                    // llim/ulim) and refills st, the list the fail table below reads.
                    initPartData(0);

                    lsts = get_stats(file, 0);
                    
                    //
                    // generate a summary
                    //

                    // do the bin counts
                    List<int> bins = new List<int>(2048);
                    // Bins are indexed directly by p.bin, so every unfiltered part's bin must lie
                    // in 0..2047. A larger bin throws out of the handler.
                    List<double> percBin = new List<double>(2048);

                    // zero bins
                    for (int i = 0; i < 2048; i++)
                    {
                        bins.Add(0);
                        percBin.Add(0);
                    }
                    // All unfiltered parts are counted first so that every percentage below uses
                    // the final denominator.
                    int TotalCount = 0;
                    foreach (partData p in file.pdata)
                    {
                        if (!p.filtered)
                        {
                            TotalCount++;
                        }
                    }
                    foreach (partData p in file.pdata)
                    {
                        if (!p.filtered)
                        {
                            bins[p.bin]++;
                            // The percentage is recomputed on every increment and the last value
                            // wins. With 3 of 12 parts in bin 5, percBin[5] ends at 25.
                            percBin[p.bin] = (((double)(bins[p.bin])) / TotalCount) * 100.0;
                        }
                    }
                    List<float> vals = new List<float>();
                    double avgTestTime = 0, avgPassTestTime = 0, avgFailTestTime = 0;

                    // The average is taken only for a non-empty list, because Average throws on
                    // empty input. Otherwise it stays 0 and its line is left out below.
                    vals = file.pdata.Where((partData parts) => { return !parts.filtered; }).Select((partData parts) => { return Convert.ToSingle(parts.ttime); }).ToList();

                    if (vals.Count > 0)
                    {
                        avgTestTime = vals.Average();
                    }
                    vals.Clear();

                    // Pass and fail are recognised only by the exact result strings "P" and "F".
                    // Parts with any other result count only toward the overall average.
                    vals = file.pdata.Where((partData parts) => { return !parts.filtered && parts.result == "P"; }).Select((partData parts) => { return Convert.ToSingle(parts.ttime); }).ToList();
                    if (vals.Count > 0)
                    {
                        avgPassTestTime = vals.Average();
                    }
                    vals.Clear();

                    vals = file.pdata.Where((partData parts) => { return !parts.filtered && parts.result == "F"; }).Select((partData parts) => { return Convert.ToSingle(parts.ttime); }).ToList();
                    if (vals.Count > 0)
                    {
                        avgFailTestTime = vals.Average();
                    }

                    FlowDocument summaryFlow = new FlowDocument();
                    summaryFlow.FontFamily = new FontFamily("Garamond");
                    summaryFlow.FontSize = 14;

                    Paragraph summaryFlowP1 = new Paragraph();
                    summaryFlowP1.Inlines.Add(new Run("File Name : " + file.logFileName + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Test Platform : " + file.testPlatform + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Test Program Name : " + file.testName + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Test Program Revision : " + file.testRevision + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Test Modification Date : " + file.date + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Test Program Origination Date : " + file.testOriginationDate + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Lot ID : " + file.lotID + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("SubLot ID : " + file.subLotID + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Operator ID : " + file.operatorName + "\n"));
                    summaryFlowP1.Inlines.Add(new Run("Station ID : " + file.testStation + "\n"));

                    // These fields are compared with string.Empty, so a null value still prints
                    // its label with no text. The vector file name is checked against null
                    // instead.
                    if (file.utilVersion != string.Empty)
                        summaryFlowP1.Inlines.Add(new Run("Utility Revision : " + file.utilVersion + "\n"));
                    if (file.fileFormatRevision != string.Empty)
                        summaryFlowP1.Inlines.Add(new Run("File Format Revision : " + file.fileFormatRevision + "\n"));
                    if (file.limitFileName != string.Empty)
                        summaryFlowP1.Inlines.Add(new Run("Limit File Name : " + file.limitFileName + "  Date : " + file.limitFileDate + "\n"));
                    if (file.vecFileName != null)
                        summaryFlowP1.Inlines.Add(new Run("Vector File Name : " + file.vecFileName + "  Date : " + file.vecFileDate + "\n"));

                    // Each raw log header line is added as its own text line.
                    foreach (string s in file.logHeaders)
                    {
                        summaryFlowP1.Inlines.Add(s + "\n");
                    }

                    Paragraph summaryFlowP2 = new Paragraph();
                    summaryFlowP2.Inlines.Add(new Run("Total Parts " + TotalCount + "\n"));
                    // A zero average, which also means no matching parts, suppresses its line.
                    if (avgTestTime > 0)
                    {
                        summaryFlowP2.Inlines.Add(new Run("\nAverage Test Time : " + avgTestTime.ToString("G6") + " mS"));
                    }

                    if (avgPassTestTime > 0)
                    {
                        summaryFlowP2.Inlines.Add(new Run("\nAverage Passing Test Time : " + avgPassTestTime.ToString("G6") + " mS"));
                    }

                    if (avgFailTestTime > 0)
                    {
                        summaryFlowP2.Inlines.Add(new Run("\nAverage Failing Test Time : " + avgFailTestTime.ToString("G6") + " mS\n"));
                    }

                    Paragraph summaryFlowP3 = new Paragraph();
                    // Only bins that hold parts are listed, in ascending bin number, for example
                    // "Bin 5 25% Count 3".
                    for (int i = 0; i < 2048; i++)
                    {
                        if (bins[i] > 0)
                        {

                            string temp = "Bin \t" + i + "\t" + percBin[i].ToString("G3") + "% \t Count " + bins[i] + "\n";
                            summaryFlowP3.Inlines.Add(new Run(temp));

                        }
                    }

                    Paragraph summaryFlowP4 = new Paragraph();
                    string ttemp = "Tnum\tExec\tFailed\t% Fail\tTotal %\t\t     Test Name\n";
                    summaryFlowP4.Inlines.Add(new Run(ttemp));

                    // The table reads st, which get_stats has just refilled with the same entries
                    // as lsts. G2 shows two significant digits, so 2.5333 prints as 2.5.
                    foreach (stats s in st)
                    {
                        string tempStr = s.tNum + "\t  " + s.count + "\t  " + s.fails + "\t  " + s.pctFails.ToString("G2") + "\t  " + s.totalPctFails.ToString("G2") + "\t\t" + s.tName + "\n";
                        summaryFlowP4.Inlines.Add(new Run(tempStr));
                    }

                    summaryFlow.Blocks.Add(summaryFlowP1);
                    summaryFlow.Blocks.Add(summaryFlowP2);
                    summaryFlow.Blocks.Add(summaryFlowP3);
                    summaryFlow.Blocks.Add(summaryFlowP4);

                    flowDocReader.Document = summaryFlow;
                }
            }

            // Forces a collection so the previous document and the temporary lists are released
            // right away.
            GC.Collect();
            this.Cursor = Cursors.Arrow;

        }

        private void selGridCM_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Exports the parts selected in selDataGrid of the selected log. The comparison on the
        /// saved file's extension is case-sensitive. ".txt" and ".csv" produce a table with tests
        /// as rows and parts as columns. ".log" and any other extension, including ".LOG" or
        /// ".TXT", produce the numbered-record log format.
        /// </summary>
        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            int fmtIndex = 0;

            SaveFileDialog save = new SaveFileDialog();
            logData ld = (logData)listBox1.SelectedItem;
            if (ld == null) return;

            save.DefaultExt = "*.log";
            save.Filter = "Eagle Log File (*.log)|*.log|TXT File|*.txt";
            save.FileName = "log1.log";

            if (save.ShowDialog() == true)
            {
                using Stream str = save.OpenFile();

                if (System.IO.Path.GetExtension(save.FileName) == ".log")
                {
                    fmtIndex = 0;
                }
                else if (System.IO.Path.GetExtension(save.FileName) == ".txt")
                {
                    fmtIndex = 1; // tab delimited
                }
                else if (System.IO.Path.GetExtension(save.FileName) == ".csv")
                {
                    fmtIndex = 1; // tab delimited
                }

                if (fmtIndex == 0)
                {
                    StreamWriter sw = new StreamWriter(str);
                    // Three fixed records carrying the platform, station, utility and format
                    // versions, and the program name open the log output.
                    sw.WriteLine("120,1,\"" + ld.testPlatform + "\",4,9,\"\",\"<not specified>\",\"\",\"" + ld.testStation + "\",\"" + ld.utilVersion + "\",\"" + ld.fileFormatRevision + "\",");
                    sw.WriteLine("125,P,\"\",\"\",\"\",");
                    sw.WriteLine("140,1,\"" + ld.testName + "\"");

                    // write test headers first
                    foreach (headerData hd in ld.headers)
                    {
                        // One header record is written for every header, filtered or not, with the
                        // upper limit before the lower limit.
                        sw.WriteLine("10," + hd.tnum + "," + hd.numDecimals + "," + hd.ulim + "," + hd.llim + ",\"" + hd.units + "\",\"" + hd.tName + "\",");
                    }

                    // For each selected part, one result record is written per test that has a
                    // value for that part, followed by a closing record with the date, device
                    // number, result and the bin written twice.
                    foreach (partData pd1 in selDataGrid.SelectedItems)
                    {
                        foreach (headerData hd in ld.headers)
                        {
                            string line = null;

                            List<testData3> vals = new List<testData3>();

                            vals = hd.testdata.Where((testData3 part) => { return part.index == pd1.index; }).ToList();

                            // When several values share the part's index, only the first is
                            // written. A test with no value for the part writes nothing.
                            if (vals.Count > 0)
                            {
                                line = "100," + hd.tnum + ",\"        \",\"";
                                line += vals[0].testResult;
                                line += "\",";
                                line += vals[0].value;
                                line += ",";
                                sw.WriteLine(line);
                            }
                        }

                        sw.WriteLine("130,2,\"" + pd1.date + "\",\"" + pd1.deviceNum + "\",\"" + pd1.result + "\",,,"  + pd1.bin + "," + pd1.bin + ",0,");
                    }

                    sw.Close();
                }
                else if (fmtIndex == 1)
                {
                    StreamWriter sw = new StreamWriter(str);
                    // The header row lists one SN column per selected part with a non-negative
                    // device number and ends with a comma.
                    string temp = "Test #,Test Name,Units,llim,ulim,";

                    foreach (partData pd1 in selDataGrid.SelectedItems)
                    {
                        if (pd1.deviceNum >= 0)
                        {
                            temp = temp + "SN" + pd1.deviceNum + ",";
                        }
                    }
                    sw.WriteLine(temp);

                    foreach (headerData hd in ld.headers)
                    {
                        // Each cell is prefixed with a comma, so the cells line up with the SN
                        // columns. Parts with negative device numbers are skipped here just as
                        // they are in the header row.
                        temp = hd.tnum + "," + hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;
                        foreach (partData pd1 in selDataGrid.SelectedItems)
                        {
                            if (pd1.deviceNum < 0) continue;
                            List<float> vals = new List<float>();

                            vals = hd.testdata.Where((testData3 part) => { return part.index == pd1.index; }).Select((testData3 part) => { return part.value; }).ToList();

                            if (vals.Count > 0)
                            {
                                temp = temp + "," + vals[0];
                            }

                            else if (vals.Count < 1)
                            {
                                // A part with no value for this test gets a single space, which
                                // keeps the later columns in place.
                                temp = temp + ", ";
                            }
                        }

                        sw.WriteLine(temp);
                    }

                    sw.Close();
                }
            }
        }

        private void selSaveAdvanced(object sender, RoutedEventArgs e)
        {
        }
    }
}
