/*
 * Handles the main window's toolbar, context-menu and grid events that filter parts and tests,
 * switch chart modes, edit test limits and flag outliers. It also saves, exports and reloads user
 * preferences as a line-based text file made of bracketed section headers and KEY=value lines.
 * Filtering sets flags on items inside the loaded logs (partData, headerData, testData3), then
 * refreshes the shared selView and testView collection views or re-runs chart handlers so the
 * display reflects the flags. FileSavePrefs_Click and loadPrefs share one file layout, and the
 * reader depends on its order: background, row and alternate-row colours come as fixed line pairs,
 * while chart colours, column colour conditions and stat lists are found by scanning for their
 * headers. Each completed load rebuilds sBrush from the colour names it read, falling back to ten
 * built-in names, and stores it on the App object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace galmeTec {
    public partial class MainWindow : Window {

        /// <summary>
        /// Flags the items selected in whichever tab's grids last lost focus, with tab4LostFocus
        /// checked before tab5LostFocus. The selected index of that tab control then picks the
        /// grid. At most one branch runs for a click.
        /// </summary>
        private void filterAdd_Click(object sender, RoutedEventArgs e) {

            // ld is used only by the tab 5, index 2 branch, which looks up headers by test number
            // in the log selected in listBox1.
            logData ld = (logData)listBox1.SelectedItem;

            if(tab4LostFocus) {
                if(tabControl4.SelectedIndex == 1) {
                    // Part rows are flagged directly, and selView.Refresh makes the view
                    // re-evaluate them against their new flags.
                    if(selDataGrid.SelectedItems.Count > 0) {
                        foreach(partData pd in selDataGrid.SelectedItems) {
                            pd.filtered = true;
                        }
                        selView.Refresh();
                    }
                }
                else if(tabControl4.SelectedIndex == 0) {
                    // Selected test rows take precedence; header rows in testSelDataGrid are
                    // flagged only when no row of dataGrid3 is selected.
                    if(dataGrid3.SelectedItems.Count > 0) {
                        foreach(testData2 td in dataGrid3.SelectedItems) {
                            // Passes the same argument pair as chartFilterTestCM_Click.
                            applyFilter(td, false, true);
                        }
                    }
                    else if(testSelDataGrid.SelectedItems.Count > 0) {
                        foreach(headerData hd in testSelDataGrid.SelectedItems) {
                            hd.filtered = true;
                        }
                    }

                    // The apply handler runs whether or not anything was flagged, and the gauge
                    // view is refreshed only when one exists.
                    testFilterApplyBTN_Click(sender, null);
                    if(gageView != null)
                        gageView.Refresh();
                }
            }
            else if(tab5LostFocus) {
                if(tabControl5.SelectedIndex == 0) {
                    if(dataGrid3.SelectedItems.Count > 0) {
                        foreach(testData2 td in dataGrid3.SelectedItems) {
                            applyFilter(td, false, true);
                        }
                        testView.Refresh();
                    }

                }
                else if(tabControl5.SelectedIndex == 2) {
                    // Each selected rr row carries a test number, and the first header with that
                    // tnum in the selected log is flagged. For example, two selected rows for
                    // tests 12 and 15 flag one header each.
                    if(rrDataGrid.SelectedItems.Count > 0) {
                        foreach(gstats gs1 in rrDataGrid.SelectedItems) {
                            List<headerData> hd1 = new List<headerData>();
                            hd1 = (from headers in ld.headers where headers.tnum == gs1.tNum select headers).ToList();
                            if(hd1.Count > 0)
                                hd1[0].filtered = true;
                        }
                        // Reruns the rr refresh handler so the grid reflects the new flags, then
                        // refreshes the test view.
                        grrRefreshBtn_Clicked(sender, null);
                        testView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the two zoom toggles mutually exclusive, then runs the matching context-menu
        /// handler so toolbar and menu share one code path.
        /// </summary>
        private void TB_zoomToData_Click(object sender, RoutedEventArgs e) {
            TB_zoomToData.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            zoomToDataCM_Clicked(sender, null);
        }

        /// <summary>
        /// Mirror of TB_zoomToData_Click for zooming to limits.
        /// </summary>
        private void TB_zoomToLimits_Click(object sender, RoutedEventArgs e) {
            TB_zoomToData.IsChecked = false;
            TB_zoomToLimits.IsChecked = true;
            zoomToLimitsCM_Clicked(sender, null);
        }

        private void maxDatapointsSet_Click(object sender, RoutedEventArgs e) {
            // Only stores the limit and redraws nothing; Save_Chart_Options_Clicked pairs it with
            // a redraw.
            maxDataPoints = Convert.ToInt32(maxDataPointsUD.Value);
        }

        private void showDataCB_Checked(object sender, RoutedEventArgs e) {
            // Re-running the test selection handler redraws the data for the tests currently
            // selected.
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void showDataCB_Unchecked(object sender, RoutedEventArgs e) {
            // Clears the chart and detaches dataGrid3 from its items source, which empties that
            // grid.
            tdatChart.Clear();
            dataGrid3.ItemsSource = null;
        }

        private void showLimitsMarkersCB_Checked(object sender, RoutedEventArgs e) {
            // Reuses the chart's size-changed handler to redraw; the unchecked handler below
            // removes what sits on the template's ChartSelectCanvas.
            chart1_SizeChanged(sender, null);
        }

        private void showLimitsMarkersCB_Unchecked(object sender, RoutedEventArgs e) {
            // FindName returns null when the template has no element of that name, so the canvas
            // is checked before its children are cleared.
            Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            if(c != null)
                c.Children.Clear();
        }

        // takes the options of the panel and redraws
        private void Save_Chart_Options_Clicked(object sender, RoutedEventArgs e) {
            // The point limit is stored first so the redraw triggered on the next line already
            // uses it.
            maxDatapointsSet_Click(sender, e);
            testSelDataGrid_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Checks exactly one chart-type toggle, forces zoom-to-data and clears the zoomToLimits
        /// field before the chart handler draws.
        /// </summary>
        private void TB_chartXvY_Click(object sender, RoutedEventArgs e) {

            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = true;
            TB_chartDelta.IsChecked = false;
            TB_zoomToData.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            zoomToLimits = false;
            chartCMXVY_clicked(sender, null);
        }

        /// <summary>
        /// Same pattern as TB_chartXvY_Click, selecting the delta chart instead.
        /// </summary>
        private void TB_chartDelta_Click(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            TB_zoomToData.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            zoomToLimits = false;
            chartDelta_clicked(sender, null);
        }

        private void testSelectDataGrid_resetSort_Click(object sender, RoutedEventArgs e) {
            // Clearing SortDescriptions returns the rows to the order of the underlying source.
            testSelDataGrid.Items.SortDescriptions.Clear();
        }

        private void selDataGrid_CM_resetSort_Click(object sender, RoutedEventArgs e) {
            selDataGrid.Items.SortDescriptions.Clear();
        }

        private void dataGrid3_MouseDoubleClick(object sender, MouseButtonEventArgs e) {


        }

        /// <summary>
        /// Flags the tests selected in dataGrid3 and redraws the chart selection.
        /// </summary>
        private void chartFilterTestCM_Click(object sender, RoutedEventArgs e) {

            foreach(testData2 td in dataGrid3.SelectedItems) {
                applyFilter(td, false, true);
            }

            updateChartSel(chart1, true);
        }

        /// <summary>
        /// Same flow as chartFilterTestCM_Click with applyFilter's two flags swapped, and the part
        /// view is refreshed before the chart selection is redrawn.
        /// </summary>
        private void chartFilterPartCM_Click(object sender, RoutedEventArgs e) {
            foreach(testData2 td in dataGrid3.SelectedItems) {
                applyFilter(td, true, false);
            }
            selView.Refresh();
            updateChartSel(chart1, true);
        }

        private void rrDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
        }

        private void rrDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }


      

        /// <summary>
        /// Checking the dock toggle only sets chartDock, while unchecking it also redraws through
        /// the selection handler.
        /// </summary>
        private void TB_chartDock_Click(object sender, RoutedEventArgs e) {
            if(TB_chartDock.IsChecked == true) {
                chartDock = true;
            }
            else {
                chartDock = false;
                testSelDataGrid_SelectionChanged(sender, null);
            }


        }

        /// <summary>
        /// Only records the toggle state in chart2NewWindow.
        /// </summary>
        private void TB_chartNewWindow_Click(object sender, RoutedEventArgs e) {
            if(TB_chartNewWindow.IsChecked == true) {
                chart2NewWindow = true;
            }
            else {
                chart2NewWindow = false;
            }

        }

        /// <summary>
        /// Opens a chartWindow for the rows selected in the grid that raised the event, passing
        /// each row's index field as the list of test numbers.
        /// </summary>
        private void datagridViewDetails(object sender, RoutedEventArgs e) {
            chartWindow cw = new chartWindow();

            List<int> testnumbers = new List<int>();

            foreach(gstats gs in ((DataGrid)sender).SelectedItems) {
                int tn = 0;
                tn = gs.index;
                testnumbers.Add(tn);

            }

            // The window is shown before updateChart receives the numbers.
            cw.Show();
            cw.updateChart(testnumbers);

        }

        /// <summary>
        /// Acts only in wafer-map mode: it finds the selected log whose id equals the row's lindex
        /// and collects that log's parts whose index equals pindex.
        /// </summary>
        private void dataGrid3_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            if(waferMapMode) {
                testData2 td = (testData2)dataGrid3.SelectedItem;
                if(td == null)
                    return;
                uint pindex = td.pindex;
                uint lindex = td.lindex;
                uint hindex = td.hindex;

                int li = (int)lindex;
                int hi = (int)hindex;

                // Empty log used when no selected log has a matching id.
                logData ld = new logData();
                List<partData> pd = new List<partData>();

                foreach(logData log in listBox1.SelectedItems) {
                    if(log.id == lindex) {
                        ld = log;
                        break;
                    }
                }
                // If the query over ld.pdata throws, the parts of the first selected log in
                // listBox1 are searched instead.
                try {
                    pd = (from parts in ld.pdata where parts.index == pindex select parts).ToList();
                }
                catch(Exception) {
                    pd = (from parts in ((logData)listBox1.SelectedItem).pdata where parts.index == pindex select parts).ToList();
                }
            }
        }

        private void ccCFormat_Click(object sender, RoutedEventArgs e) {
            gstats gst = new gstats();
        }

        /// <summary>
        /// For every header of every selected log, flags each test value whose z-score within that
        /// header's data is at or beyond UD_filterOutlierSigma, and clears the flag on the rest, so
        /// each run replaces earlier outlier flags. For example, with mean 10, stdev 2 and a
        /// threshold of 3, the value 16 gives z = 3 and is flagged, while 15.9 gives 2.95 and is
        /// cleared.
        /// </summary>
        private void filterOutliers_Click(object sender, RoutedEventArgs e) {

            foreach(logData ld in listBox1.SelectedItems) {
                foreach(headerData td2 in ld.headers) {
                    stats td2_stats = get_stats(td2.testdata);

                    foreach(testData3 td3 in td2.testdata) {
                        // When all values are equal, stdev is 0 and z is NaN; NaN fails the
                        // comparison, so nothing in that header is flagged.
                        double z = (td3.value - td2_stats.mean) / td2_stats.stdev;

                        if(Math.Abs(z) >= UD_filterOutlierSigma.Value) {
                            td3.testFiltered = true;
                        }
                        else {
                            td3.testFiltered = false;
                        }
                    }

                }
            }

            // The views are refreshed only when a log is selected, and the chart is redrawn only
            // when tests are selected.
            if(listBox1.SelectedItems.Count > 0) {
                selView.Refresh();
                testView.Refresh();
            }

            if(testSelDataGrid.SelectedItems.Count > 0) {
                testSelDataGrid_SelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Computes mean, min, max, range, sum and the sample standard deviation (divisor n − 1) of
        /// the values. A null or empty list returns a stats object left at its defaults. For
        /// example, the values 2, 4, 6 give mean 4, squared deviations 4, 0, 4, and stdev sqrt(8 /
        /// 2) = 2.
        /// </summary>
        private stats get_stats(List<testData3> td3)
        {
            // A wait cursor is shown while computing and reset to the arrow before returning.
            Cursor = Cursors.Wait;
            double sigmaSquared = 0;
            stats st = new stats();


            if (td3 != null) {

                int fails = 0;

                List<float> valueArray = new List<float>();
                foreach(testData3 td in td3) {
                    float v = td.value;
                    valueArray.Add(v);
                }

                if(valueArray.Count > 0) {
                   
                    st.mean = valueArray.Average();

                    st.min = valueArray.Min();
                    st.max = valueArray.Max();
                    st.range = st.max - st.min;
                    st.sum = valueArray.Sum();

                    List<double> tempSigmaSquared = new List<double>();

                    foreach(float f in valueArray) {
                        tempSigmaSquared.Add(Math.Pow(f - st.mean, 2));
                        sigmaSquared += tempSigmaSquared[tempSigmaSquared.Count - 1];
                    }

                    // With a single value the divisor is 0, so 0 / 0 makes stdev NaN.
                    st.stdev = Math.Sqrt(sigmaSquared / (tempSigmaSquared.Count() - 1));

                    st.count = valueArray.Count;
                    st.fails = fails;
                    st.pctFails = (double)st.fails / (double)st.count * 100;
                    st.totalPctFails = ((double)st.fails / (double)valueArray.Count) * 100;
                }
            }
            Cursor = Cursors.Arrow;
            return st;
        }

        /// <summary>
        /// Does nothing while the rr grid is refreshing or has no selection. Otherwise it opens a
        /// chartWindow with the headers of the first selected log whose tnum matches the selected
        /// row's tNum.
        /// </summary>
        private void showPlot_Click(object sender, RoutedEventArgs e) {

            if(rrRefreshing)
                return;

            if(rrDataGrid.SelectedItems.Count < 1)
                return;

            chartWindow cw = new chartWindow();

            gstats gst = (gstats)rrDataGrid.SelectedItem;

            List<int> testnumbers = new List<int>();
            List<headerData> hd = new List<headerData>();

            hd = (from headers in ((logData)listBox1.SelectedItem).headers where gst.tNum == headers.tnum select headers).ToList();

            cw.Show();
            cw.updateChart(hd);
        }

        /// <summary>
        /// Writes preferences to myprefs.vfo in a galmetec folder under the user's local
        /// application data, replacing any earlier file. loadPrefs reads this layout back in order,
        /// so section order and key names must stay in step with it.
        /// </summary>
        private void FileSavePrefs_Click(object sender, RoutedEventArgs e) {

            string userPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string appPath = userPath + "\\galmetec\\";
            string fileName = "myprefs.vfo";

            if(!Directory.Exists(appPath))
                Directory.CreateDirectory(appPath);

            string path = appPath + fileName;


            StreamWriter prefStream = null;

            try {
                // If the writer cannot be created, the error is shown and prefStream stays null,
                // so nothing is written.
                prefStream = new StreamWriter(path, false);
            }
            catch(Exception e2) {
                Xceed.Wpf.Toolkit.MessageBox.Show(e2.Message, @"File Error");

            }

            if(prefStream != null) {

                //set app colors
                prefStream.WriteLine("[BACKGROUND_COLOR]");
                // For a SolidColorBrush, ToString gives colour text in #AARRGGBB form, which
                // BrushConverter turns back into a brush on load.
                prefStream.WriteLine("BACKGROUND_COLOR=" + cset.backGroundColor.ToString());

                //set grid colors
                prefStream.WriteLine("[GRID_ROWCOLOR]");
                prefStream.WriteLine("GRID_ROWCOLOR=" + cset.gridRowColor.ToString());
                prefStream.WriteLine("[GRID_ALTROWCOLOR]");
                prefStream.WriteLine("GRID_ALTROWCOLOR=" + cset.gridAltRowColor.ToString());

                //save chart colors
                prefStream.WriteLine("[CHART_COLORS]");
                // Only the first ten brushes are written. loadPrefs builds its list by repeating
                // those ten, so they hold the whole palette.
                prefStream.WriteLine("SERIES1_COLOR=" + sBrush[0]);
                prefStream.WriteLine("SERIES2_COLOR=" + sBrush[1]);
                prefStream.WriteLine("SERIES3_COLOR=" + sBrush[2]);
                prefStream.WriteLine("SERIES4_COLOR=" + sBrush[3]);
                prefStream.WriteLine("SERIES5_COLOR=" + sBrush[4]);
                prefStream.WriteLine("SERIES6_COLOR=" + sBrush[5]);
                prefStream.WriteLine("SERIES7_COLOR=" + sBrush[6]);
                prefStream.WriteLine("SERIES8_COLOR=" + sBrush[7]);
                prefStream.WriteLine("SERIES9_COLOR=" + sBrush[8]);
                prefStream.WriteLine("SERIES10_COLOR=" + sBrush[9]);

                //save color preferences
                prefStream.WriteLine("[STAT_CUSTOM_SETTINGS]");
                // Each column nests any number of CONDITION blocks, each holding VALUE, BACKGROUND
                // and FOREGROUND lines in the order the loader reads them.
                foreach(columnData cd in cColumns) {
                    prefStream.WriteLine("[COLUMN]");
                    prefStream.WriteLine("COLUMN_HEADER=" + cd.header);
                    foreach(colorKey ck in cd.ckey) {
                        prefStream.WriteLine("[CONDITION]");
                        prefStream.WriteLine("VALUE=" + ck.value);
                        prefStream.WriteLine("BACKGROUND=" + ck.color);
                        prefStream.WriteLine("FOREGROUND=" + ck.foreColor);
                        prefStream.WriteLine("[/CONDITION]");
                    }
                    prefStream.WriteLine("[/COLUMN]");
                }
                prefStream.WriteLine("[/STAT_CUSTOM_SETTINGS]");

                //save show list 
                prefStream.WriteLine("[STAT_LIST_SETTINGS]");

                foreach(statListData sld in ccList) {
                    prefStream.WriteLine("[LIST]");
                    // This key keeps a space before '=', and loadPrefs matches that exact prefix.
                    prefStream.WriteLine("LIST NAME =" + sld.name); //list name
                    foreach(string s in sld.showList) {
                        prefStream.WriteLine("[COLUMN]");
                        prefStream.WriteLine("NAME=" + s);
                        prefStream.WriteLine("[/COLUMN]");
                    }
                    prefStream.WriteLine("[/LIST]");
                }
                prefStream.WriteLine("[/STAT_LIST_SETTINGS]");

                prefStream.Close();

            }
        }
        private void FileLoadPrefs_Click(object sender, RoutedEventArgs e) {
            // Passing null makes loadPrefs ask for a file through an open dialog.
            loadPrefs(null);
        }

        // reads a preferences file (asks for one when no name is given); default colours where it has none
        private void loadPrefs(string filename) {

            // Collects chart colour names, which are later turned into the sBrush palette.
            List<string> cls = new List<string>();

            Cursor = Cursors.Wait;



            string temp;

            Microsoft.Win32.OpenFileDialog loadPref = new Microsoft.Win32.OpenFileDialog();
            loadPref.DefaultExt = "*.vfo"; // Required file extension 
            loadPref.Filter = "GalmeTec Preferences File (*.vfo)|*.vfo"; // Optional file extensions
            loadPref.FileName = "myprefs.vfo";

            // A given file name skips the dialog; because of short-circuiting, ShowDialog runs
            // only when filename is null.
            bool? loadresult = filename != null || loadPref.ShowDialog() == true;
            if(loadresult == true) {
                if(filename == null)
                    filename = loadPref.FileName;

                try {
                    if(File.Exists(filename)) {
                        StreamReader readPref = new StreamReader(filename);

                        if(readPref != null) {
                            // Column colour settings are cleared before parsing, so a file without
                            // them leaves cColumns empty.
                            cColumns.Clear();

                            if(readPref != null) {
                                temp = readPref.ReadLine();

                                // The first three sections are read by position. Each header is
                                // expected on the next line, with its KEY=value line right after
                                // it. A missing header skips that setting, but the line is still
                                // consumed.
                                if(temp == "[BACKGROUND_COLOR]") {
                                    temp = readPref.ReadLine();
                                    if(temp.Contains("BACKGROUND_COLOR")) {
                                        // Splitting on '=' and taking element 1 gives the value,
                                        // so BACKGROUND_COLOR=#FFE2E8DC yields #FFE2E8DC.
                                        string[] sa = temp.Split(new char[] { '=' });
                                        BrushConverter converter = new BrushConverter();
                                        // Applied both to the window and to cset, so a later save
                                        // writes it back.
                                        Background = (Brush)converter.ConvertFromString(sa[1]);
                                        cset.backGroundColor = (Brush)converter.ConvertFromString(sa[1]);

                                    }

                                }

                                temp = readPref.ReadLine();
                                if(temp == "[GRID_ROWCOLOR]") {
                                    temp = readPref.ReadLine();
                                    if(temp.Contains("GRID_ROWCOLOR")) {
                                        string[] sa = temp.Split(new char[] { '=' });
                                        BrushConverter converter = new BrushConverter();
                                        cset.gridRowColor = (Brush)converter.ConvertFromString(sa[1]);
                                        // The row colour is pushed to each of the window's seven
                                        // data grids, and the alternate colour below follows the
                                        // same list.
                                        testSelDataGrid.RowBackground = cset.gridRowColor;
                                        dataGrid3.RowBackground = cset.gridRowColor;
                                        selDataGrid.RowBackground = cset.gridRowColor;
                                        dataGrid1.RowBackground = cset.gridRowColor;
                                        rrDataGrid.RowBackground = cset.gridRowColor;
                                        limitTestDG.RowBackground = cset.gridRowColor;
                                        limitResDG.RowBackground = cset.gridRowColor;

                                    }
                                }

                                temp = readPref.ReadLine();
                                if(temp == "[GRID_ALTROWCOLOR]") {

                                    temp = readPref.ReadLine();
                                    if(temp.Contains("GRID_ALTROWCOLOR")) {
                                        string[] sa = temp.Split(new char[] { '=' });
                                        BrushConverter converter = new BrushConverter();
                                        cset.gridAltRowColor = (Brush)converter.ConvertFromString(sa[1]);
                                        testSelDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
                                        dataGrid3.AlternatingRowBackground = cset.gridAltRowColor;
                                        selDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
                                        dataGrid1.AlternatingRowBackground = cset.gridAltRowColor;
                                        rrDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
                                        limitTestDG.AlternatingRowBackground = cset.gridAltRowColor;
                                        limitResDG.AlternatingRowBackground = cset.gridAltRowColor;

                                    }
                                }
                                // Skips lines until the chart colour header. If the end of file is
                                // reached, temp is null and every later section is passed over.
                                while(temp != "[CHART_COLORS]" && temp != null)
                                    temp = readPref.ReadLine();


                                if(temp == "[CHART_COLORS]") {

                                    // Reads exactly ten lines, keeping a line only when it holds
                                    // SERIESi_COLOR for its own position i. For example,
                                    // SERIES2_COLOR on the first line is skipped.
                                    for(int i = 1; i < 11; i++) {
                                        temp = readPref.ReadLine();

                                        string search = "SERIES" + i + "_COLOR";

                                        // If the file ends inside this block, temp is null and
                                        // Contains throws, which lands in the catch and its
                                        // defaults.
                                        if(temp.Contains(search)) {
                                            string[] sa = temp.Split(new char[] { '=' });

                                            cls.Add(sa[1]);

                                        }

                                    }
                                }

                                // Moves past the last series line and scans for the column
                                // settings header.
                                temp = readPref.ReadLine();
                                while(temp != "[STAT_CUSTOM_SETTINGS]" && temp != null)
                                    temp = readPref.ReadLine();

                                if(temp == "[STAT_CUSTOM_SETTINGS]") {
                                    temp = readPref.ReadLine();

                                    int colCounter = 0;
                                    // Each pass builds one column; colCounter supplies its index
                                    // and the column is marked visible.
                                    while(temp != "[/STAT_CUSTOM_SETTINGS]" && temp != null) {

                                        columnData cd = new columnData();

                                        if(temp == "[COLUMN]") {

                                            // The line after [COLUMN] is taken as the header's
                                            // KEY=value line, whatever its key.
                                            temp = readPref.ReadLine();
                                            string[] sa = temp.Split(new char[] { '=' });
                                            cd.header = sa[1];
                                            cd.index = colCounter;
                                            cd.vis = true;

                                            temp = readPref.ReadLine();

                                            if(temp == "[CONDITION]") {

                                                temp = readPref.ReadLine();
                                                // Reads VALUE, BACKGROUND and FOREGROUND lines in
                                                // that order, then expects [/CONDITION] and, if
                                                // another [CONDITION] follows, steps past it. The
                                                // loop ends at [/COLUMN].
                                                while(temp != null && temp != "[/COLUMN]") {
                                                    colorKey ck = new colorKey();
                                                    sa = temp.Split(new char[] { '=' });
                                                    float v = Convert.ToSingle(sa[1]);

                                                    temp = readPref.ReadLine();
                                                    sa = temp.Split(new char[] { '=' });
                                                    // ColorConverter parses the #AARRGGBB text that a
                                                    // SolidColorBrush wrote, and each colour is wrapped
                                                    // in a new brush.
                                                    Color c = (Color)ColorConverter.ConvertFromString(sa[1]);
                                                    temp = readPref.ReadLine();
                                                    sa = temp.Split(new char[] { '=' });
                                                    Color f = (Color)ColorConverter.ConvertFromString(sa[1]);

                                                    ck.value = v;
                                                    ck.color = new SolidColorBrush(c);
                                                    ck.foreColor = new SolidColorBrush(f);
                                                    cd.ckey.Add(ck);

                                                    temp = readPref.ReadLine();

                                                    if(temp == "[/CONDITION]") {
                                                        temp = readPref.ReadLine();
                                                        if(temp == "[CONDITION]") {
                                                            temp = readPref.ReadLine();
                                                        }

                                                    }

                                                }
                                            }
                                        }
                                        cColumns.Add(cd);
                                        colCounter++;
                                        // Reads past [/COLUMN] to the next [COLUMN] or the closing
                                        // tag.
                                        temp = readPref.ReadLine();
                                    }
                                }

                                while(temp != "[STAT_LIST_SETTINGS]" && temp != null)
                                    temp = readPref.ReadLine();

                                if(temp == "[STAT_LIST_SETTINGS]") {
                                    // Stat lists are replaced only when their section exists. A
                                    // NAME= line before any LIST NAME line is ignored because sld
                                    // is still null.
                                    ccList.Clear();
                                    statListData sld = null;
                                    temp = readPref.ReadLine();
                                    while(temp != "[/STAT_LIST_SETTINGS]" && temp != null) {
                                        if(temp.StartsWith("LIST NAME =")) {
                                            sld = new statListData();
                                            // Everything after the exact prefix, including any
                                            // leading space, becomes the list name.
                                            sld.name = temp.Substring("LIST NAME =".Length);
                                            ccList.Add(sld);
                                        }
                                        else if(temp.StartsWith("NAME=") && sld != null)
                                            sld.showList.Add(temp.Substring("NAME=".Length));
                                        temp = readPref.ReadLine();
                                    }
                                    // Refreshes the combo box so it shows the reloaded lists.
                                    CB_statView.Items.Refresh();
                                }

                                readPref.Close();
                            }
                        }
                    }
                }
                catch(Exception e2) {
                    // Any exception while reading, such as a malformed or truncated file, swaps in
                    // ten default chart colour names and default cset colours. Controls already
                    // changed before the failure keep their new values.
                    statusBar1.Items.Clear();
                    statusBar1.Items.Add("Error opening preferences file, using defaults.");
                    cls.Clear();
                    cls.Add("Green");
                    cls.Add("Blue");
                    cls.Add("Maroon");
                    cls.Add("Olive");
                    cls.Add("BlueViolet");
                    cls.Add("OrangeRed");
                    cls.Add("Sienna");
                    cls.Add("DarkGray");
                    cls.Add("LightCyan");
                    cls.Add("Lime");

                    cset.backGroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE2E8DC"));
                    cset.gridRowColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE2E8DC"));
                    cset.gridAltRowColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"));
                }

                // A file with no usable chart colours, or a path that does not exist, also gets
                // the ten default names.
                if(cls.Count < 1) {
                    cls.Add("Green");
                    cls.Add("Blue");
                    cls.Add("Maroon");
                    cls.Add("Olive");
                    cls.Add("BlueViolet");
                    cls.Add("OrangeRed");
                    cls.Add("Sienna");
                    cls.Add("DarkGray");
                    cls.Add("LightCyan");
                    cls.Add("Lime");

                }
                // Builds 100 brushes, ten passes over the palette, by cycling through cls with j %
                // cls.Count. For example, with 3 names each pass of ten uses names
                // 0,1,2,0,1,2,0,1,2,0.
                sBrush.Clear();
                for(int k = 0; k < 10; k++) {
                    for(int j = 0; j < 10; j++) {
                        Color c = (Color)ColorConverter.ConvertFromString(cls[j % cls.Count]);
                        sBrush.Add(new SolidColorBrush(c));
                    }
                }
                ((App)Application.Current).sBrush = sBrush;

            }

            Cursor = Cursors.Arrow;
            // openDlg is cleared whether or not a file was loaded.
            openDlg = false;
        }
        /// <summary>
        /// Opens the virtual retest window as a separate, non-modal window.
        /// </summary>
        private void virtualRetest_Click(object sender, RoutedEventArgs e) {
            virtualRetest retestView = new virtualRetest();
            retestView.Show();
        }
        private void Image_ImageFailed_2(object sender,
                            System.Windows.ExceptionRoutedEventArgs e) {

        }
        /// <summary>
        /// Copies an edited llim or ulim cell into ftLow or ftHi of the matching header in every
        /// selected log. The flags are set first, so even a cancelled edit marks the limits as
        /// changed and ends the editing state.
        /// </summary>
        private void rrDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {

            rrDataGrid_limitChanged = true;
            rrDataGrid_cellEditing = false;
            if(e.EditAction == DataGridEditAction.Cancel)
                return;

            double value = 0; //dataeditvalue
            int index = ((gstats)e.Row.Item).index;


            // The target limit is chosen by the column's header text; edits in other columns
            // change nothing.
            if((string)e.Column.Header == "llim") {
                try {
                    // Text that is not a number shows the parse error and leaves every header
                    // unchanged.
                    value = Convert.ToDouble(((TextBox)e.EditingElement).Text);
                }
                catch(Exception e2) {
                    Xceed.Wpf.Toolkit.MessageBox.Show(e2.Message, @"Limit Editing Error", MessageBoxButton.OK);
                    return;
                }

                foreach(logData ld in listBox1.SelectedItems) {


                    List<headerData> hd1 = new List<headerData>();
                    // Only the first header with that test number in each log is changed, so with
                    // three selected logs up to three headers receive the new limit.
                    hd1 = (from headers in ld.headers where headers.tnum == ((gstats)e.Row.Item).tNum select headers).ToList();
                    if(hd1.Count > 0) {
                        hd1[0].ftLow = value;

                    }

                }

            }
            else if((string)e.Column.Header == "ulim") {
                // Same parse-and-report step as for llim.
                try {
                    value = Convert.ToDouble(((TextBox)e.EditingElement).Text);
                }
                catch(Exception e2) {
                    Xceed.Wpf.Toolkit.MessageBox.Show(e2.Message, @"Limit Editing Error", MessageBoxButton.OK);
                    return;

                }
                foreach(logData ld in listBox1.SelectedItems) {


                    List<headerData> hd1 = new List<headerData>();
                    // Same lookup as for llim, writing the upper working limit.
                    hd1 = (from headers in ld.headers where headers.tnum == ((gstats)e.Row.Item).tNum select headers).ToList();
                    if(hd1.Count > 0) {
                        hd1[0].ftHi = value;

                    }

                }
            }
        }


        private void rrDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            // Marks an edit as in progress; rrDataGrid_CellEditEnding clears it.
            rrDataGrid_cellEditing = true;
        }


        /// <summary>
        /// Writes the same sections as FileSavePrefs_Click, up to the column colour conditions, to
        /// a path the user picks. Stat lists are not written, so loading an exported file leaves
        /// ccList as it was.
        /// </summary>
        private void FileExportPrefs_Click(object sender, RoutedEventArgs e) {

            List<string> cls = new List<string>();

            Cursor = Cursors.Wait;

            string temp;

            Microsoft.Win32.SaveFileDialog saveFile = new Microsoft.Win32.SaveFileDialog();
            saveFile.DefaultExt = "*.vfo"; // Required file extension 
            saveFile.Filter = "GalmeTec Preferences File (*.vfo)|*.vfo"; // Optional file extensions
            saveFile.FileName = "myprefs.vfo";

            bool? exportresult = saveFile.ShowDialog();

            if(exportresult == true) {
                string filename = saveFile.FileName;

                try {
                    // This StreamWriter constructor overwrites an existing file at the chosen
                    // path.
                    StreamWriter sw = new StreamWriter(filename);

                    sw.WriteLine("[BACKGROUND_COLOR]");
                    sw.WriteLine("BACKGROUND_COLOR=" + cset.backGroundColor.ToString());

                    //set grid colors
                    sw.WriteLine("[GRID_ROWCOLOR]");
                    sw.WriteLine("GRID_ROWCOLOR=" + cset.gridRowColor.ToString());
                    sw.WriteLine("[GRID_ALTROWCOLOR]");
                    sw.WriteLine("GRID_ALTROWCOLOR=" + cset.gridAltRowColor.ToString());

                    //save chart colors
                    sw.WriteLine("[CHART_COLORS]");
                    sw.WriteLine("SERIES1_COLOR=" + sBrush[0]);
                    sw.WriteLine("SERIES2_COLOR=" + sBrush[1]);
                    sw.WriteLine("SERIES3_COLOR=" + sBrush[2]);
                    sw.WriteLine("SERIES4_COLOR=" + sBrush[3]);
                    sw.WriteLine("SERIES5_COLOR=" + sBrush[4]);
                    sw.WriteLine("SERIES6_COLOR=" + sBrush[5]);
                    sw.WriteLine("SERIES7_COLOR=" + sBrush[6]);
                    sw.WriteLine("SERIES8_COLOR=" + sBrush[7]);
                    sw.WriteLine("SERIES9_COLOR=" + sBrush[8]);
                    sw.WriteLine("SERIES10_COLOR=" + sBrush[9]);

                    sw.WriteLine("[STAT_CUSTOM_SETTINGS]");
                    foreach(columnData cd in cColumns) {
                        sw.WriteLine("[COLUMN]");
                        sw.WriteLine("COLUMN_HEADER=" + cd.header);
                        foreach(colorKey ck in cd.ckey) {
                            sw.WriteLine("[CONDITION]");
                            sw.WriteLine("VALUE=" + ck.value);
                            sw.WriteLine("BACKGROUND=" + ck.color);
                            sw.WriteLine("FOREGROUND=" + ck.foreColor);
                            sw.WriteLine("[/CONDITION]");
                        }
                        sw.WriteLine("[/COLUMN]");
                    }

                    sw.WriteLine("[/STAT_CUSTOM_SETTINGS]");

                    sw.Close();

                }
                catch(Exception e2) {
                    // Any failure while writing is shown to the user, and the cursor and openDlg
                    // are still reset afterwards.
                    Xceed.Wpf.Toolkit.MessageBox.Show(e2.Message, @"Error Exporting Preferences", MessageBoxButton.OK);
                }

            }

            Cursor = Cursors.Arrow;
            openDlg = false;
        }
        /// <summary>
        /// Restores the working limits ftLow and ftHi of every header in the first selected log
        /// that has the rr row's test number to their llim and ulim values. It then refreshes the
        /// rr grid and sets chartNeedsRefreshed.
        /// </summary>
        private void MI_resetCurrentLimits(object sender, RoutedEventArgs e) {
            gstats gs = (gstats)rrDataGrid.SelectedItem;

            List<headerData> hd1 = new List<headerData>();
            hd1 = (from headers in ((logData)listBox1.SelectedItem).headers where headers.tnum == gs.tNum select headers).ToList();
            foreach(headerData hd2 in hd1) {
                hd2.ftLow = hd2.llim;
                hd2.ftHi = hd2.ulim;
            }

            grrRefreshBtn_Clicked(sender, null);
            chartNeedsRefreshed = true;
        }

   
    }
}
