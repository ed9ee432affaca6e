/*
 * Shows one part's test results from a selected log and lets the user mark that part and its test
 * entries as filtered. A caller sets lfIndex and headerIndex, then calls a showData overload. That
 * call finds the log among the main list box's selected items, picks the header with that index
 * (or the row selected in the app's test grid), fills the summary labels and builds one grid row
 * per unfiltered header holding data for the part. The apply buttons write the two checkbox states
 * onto partData and testData3 objects held by the application, then refresh the app's selView and
 * testView. A chart window passed to showData is refreshed after applying, and the Closed handler
 * clicks the application's chart refresh button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using galmeTec;
using Legend = System.Windows.Controls.DataVisualization.Charting.Legend;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for dataWindow.xaml
    /// </summary>
    public partial class dataWindow : Window
    {
        /// <summary>
        /// Starts as an empty partData and is replaced by each showData call; the filter methods
        /// use its index to find matching parts and test entries.
        /// </summary>
        public partData pd = new partData();
        /// <summary>
        /// Rows backing dataGrid1, rebuilt on every showData call; the same list instance is
        /// reused, so it is cleared rather than replaced.
        /// </summary>
        public List<testData> tdata = new List<testData>();
        public chartData chData;
        public bool filtered;
        public bool testFiltered;
        /// <summary>
        /// Matched against logData.id among the list box's selected logs; it is only read here, so
        /// it keeps its default 0 unless set before showData or a filter button runs.
        /// </summary>
        public int lfIndex;
        /// <summary>
        /// Matched against headerData.index to choose the header whose value and name appear in the
        /// labels and whose test entries the filters change.
        /// </summary>
        public int headerIndex;
        public testData3 t_dat;
        /// <summary>
        /// Set only by the chartWindow overload of showData; while it stays null, applying a filter
        /// does not refresh any chart.
        /// </summary>
        chartWindow chw;
        
        public dataWindow()
        {
            
            InitializeComponent();
            t_dat = new testData3();
            chData = new chartData();
            

        }
        
        /// <summary>
        /// Copies three fields into a new chartData, so assigning to chData's fields here does not
        /// change the caller's object; unlike the parameterless constructor, t_dat stays null.
        /// </summary>
        public dataWindow(chartData _chData)
        {
            InitializeComponent();
            chData = new chartData();
            chData.dev = _chData.dev;
            chData.deviceNum = _chData.deviceNum;
            chData.value = _chData.value;
            filtered = false;
            testFiltered = false;

            
        }

        /// <summary>
        /// Copies both checkbox states into the public flags and closes without touching any part
        /// or test data; IsChecked.Value throws if a checkbox is ever indeterminate.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (filterCB.IsChecked.Value)
            {
                filtered = true;
            }
            else
            {
                filtered = false;
            }

            if (filterTestCB.IsChecked.Value)
            {
                testFiltered = true;
            }
            else
            {
                testFiltered = false;
            }

            this.Close();

        }

        private void dataWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does the same as button1_Click: it records the two checkbox states and closes.
        /// </summary>
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            if (filterCB.IsChecked.Value)
            {
                filtered = true;
            }
            else
            {
                filtered = false;
            }

            if (filterTestCB.IsChecked.Value)
            {
                testFiltered = true;
            }
            else
            {
                testFiltered = false;
            }

            this.Close();
        }

        /// <summary>
        /// Both checkboxes are reset to unchecked on every call, so the filter state shown never
        /// reflects the part's current filtered flags.
        /// </summary>
        public void showData(partData pd1)
        {
            if (pd != null)
            {
                pd = pd1;
                uint pdUint = pd.index;
                filterCB.IsChecked = false;
                filterTestCB.IsChecked = false;
                DataGrid dg = ((App)App.Current).testSelDataGrid;
                headerData headData = new headerData();
                logData lfd = new logData();
                ListBox lb = ((App)App.Current).listBox1;

                //Find log file

                lfd = getLogFile(lfIndex);
                // getLogFile returns null when no selected log has id lfIndex; labels and grid are
                // then left as they were.
                if (lfd == null)
                    return;

                // hdList[0] throws when no header has index headerIndex, and the catch falls back
                // to the test grid's selected row, which may itself be null.
                try
                {
                    List<headerData> hdList = lfd.headers.Where(tests => tests.index == headerIndex).ToList();
                    headData = hdList[0];
                }
                catch
                {
                    headData = (headerData)dg.SelectedItem;
                }

                List<testData3> ftd = new List<testData3>();
                // Entries are matched on the part's index, so ftd holds this part's measurement(s)
                // for the chosen header.
                ftd = headData.testdata.Where(tests => tests.index == pd.index).ToList();

                label6.Content = "Log Name : " + lfd.userName;
                label1.Content = "Device : " + pd.deviceNum;
                // Only the first match is shown, with four significant digits; for example 3.14159
                // displays as "3.142".
                if (ftd.Count > 0)
                    label2.Content = "Value : " + ftd[0].value.ToString("G4");
                else
                    label2.Content = "Value : ";

                label3.Content = "Test Name : " + headData.tName;
                label4.Content = "Bin : " + pd.bin.ToString();


                // Any result other than exactly "P", including null or lowercase, is shown as a
                // red FAIL.
                if (pd.result == "P")
                {
                    label5.Content = "Result : PASS";
                    label5.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    label5.Content = "Result : FAIL";
                    label5.Foreground = new SolidColorBrush(Colors.Red);
                }


                tdata.Clear();
                // Detaching the source before refilling forces the grid to rebind when the same
                // list is assigned again, since List<T> raises no change notifications.
                dataGrid1.ItemsSource = null;


                
                // Headers whose own filtered flag is set are skipped; for each remaining header,
                // every test entry with this part's index adds a row. For example, three
                // unfiltered headers with one entry each for part 7 give three rows.
                foreach (var hd in lfd.headers)
                {
                    if (!hd.filtered)
                    {
                        foreach (var td in hd.testdata)
                        {

                            if (td.index == pdUint)
                            {

                                // Each row joins header-level fields (name, number, units, limits)
                                // with the part's own result, alarm, value and test-filter flag.
                                testData t = new testData();
                                t.tname = hd.tName;
                                t.tnum = hd.tnum;
                                t.result = td.testResult;
                                t.units = hd.units;
                                t.llim = hd.llim;
                                t.ulim = hd.ulim;
                                t.alarm = td.testAlarm;
                                t.value = td.value;
                                t.filtered = td.testFiltered;
                                tdata.Add(t);

                            }


                        }

                    }

                }


                if (lfd != null)
                {
                    // Items.Refresh regenerates the rows from the refilled list.
                    dataGrid1.ItemsSource = tdata;

                    dataGrid1.Items.Refresh();

                }
            }
        }

        /// <summary>
        /// Same as the other overload, but it also stores the chart window so the apply buttons can
        /// redraw it.
        /// </summary>
        public void showData(chartWindow chartwindow, partData pd1)
        {
            if (pd != null)
            {
                pd = pd1;
                uint pdUint = pd.index;
                // Kept for button2 and button3, which call refreshChart on it after applying the
                // filter.
                chw = chartwindow;
                filterCB.IsChecked = false;

                filterTestCB.IsChecked = false;
                

                DataGrid dg = ((App)App.Current).testSelDataGrid;
                headerData headData = new headerData();
                logData lfd = new logData();
                ListBox lb = ((App)App.Current).listBox1;

                //Find log file

                lfd = getLogFile(lfIndex);
                if (lfd == null)
                    return;

                try
                {
                    List<headerData> hdList = lfd.headers.Where(tests => tests.index == headerIndex).ToList();
                    headData = hdList[0];
                }
                catch 
                {
                    headData = (headerData)dg.SelectedItem;
                }

                List<testData3> ftd = new List<testData3>();
                ftd = headData.testdata.Where(tests => tests.index == pd.index).ToList();

                label1.Content = "Device : " + pd.deviceNum;

                if (ftd.Count > 0)
                    label2.Content = "Value : " + ftd[0].value.ToString("G4");
                else
                    label2.Content = "Value : ";


                label3.Content = "Test Name : " + headData.tName;
                label4.Content = "Bin : " + pd.bin.ToString();


                if (pd.result == "P")
                {
                    label5.Content = "Result : PASS";
                    label5.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    label5.Content = "Result : FAIL";
                    label5.Foreground = new SolidColorBrush(Colors.Red);
                }


                label6.Content = "Log Name : " + lfd.userName;

                tdata.Clear();
                dataGrid1.ItemsSource = null;



                foreach (var hd in lfd.headers)
                {
                    if (!hd.filtered)
                    {
                        foreach (var td in hd.testdata)
                        {

                            if (td.index == pdUint)
                            {

                                testData t = new testData();
                                t.tname = hd.tName;
                                t.tnum = hd.tnum;
                                t.result = td.testResult;
                                t.units = hd.units;
                                t.llim = hd.llim;
                                t.ulim = hd.ulim;
                                t.alarm = td.testAlarm;
                                t.value = td.value;
                                t.filtered = td.testFiltered;
                                tdata.Add(t);

                            }


                        }

                    }

                }


                if (lfd != null)
                {
                    dataGrid1.ItemsSource = tdata;
                    dataGrid1.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// With the part filter checked, the part is marked in every selected log; otherwise
        /// applyFilter clears the flag only in the current log. Both paths set the test flags, and
        /// the window stays open.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (filterCB.IsChecked == true)
            {
                applyPartFilter();
            }
            else
            {
                applyFilter();
            }

            if (chw != null)
               chw.refreshChart(sender);
        }

        /// <summary>
        /// Applies the filter the same way as button2 and then closes, which also runs the Closed
        /// handler's refresh.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            if (filterCB.IsChecked == true)
            {
                applyPartFilter();
            }
            else
            {
                applyFilter();
            }

            if (chw != null)
                chw.refreshChart(sender);


            this.Close();
        }

        /// <summary>
        /// Searches only the list box's currently selected logs and stops at the first whose id
        /// equals index. Returns null when none match, including when nothing is selected.
        /// </summary>
        private logData getLogFile(int index)
        {
            logData lfd = new logData();
            bool c = false;
            ListBox tlb = ((App)App.Current).listBox1;
            foreach (logData ld in tlb.SelectedItems)
            {
                if (index == ld.id)
                {
                    lfd = ld;
                    c = true;
                    break;
                }
            }

            if (c)
            {
                return lfd;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works on the log found by lfIndex only; if that log is not among the selected items,
        /// nothing is changed.
        /// </summary>
        private void applyFilter()
        {
            DataGrid dg1 = ((App)App.Current).testSelDataGrid;
            headerData headData = new headerData();
            logData currentLog = getLogFile(lfIndex);
           

            

            if (currentLog != null)
            {
                try
                {
                    List<headerData> hdList = currentLog.headers.Where(tests => tests.index == headerIndex).ToList();
                    headData = hdList[0];
                }
                catch
                {
                    headData = (headerData)dg1.SelectedItem;
                }

                var view = ((App)App.Current).selView;


                if (pd != null)
                {

                    // Called from the buttons only when filterCB is unchecked, so in practice this
                    // clears the part's filtered flag.
                    if (filterCB.IsChecked == true)
                    {
                        pd.filtered = true;
                    }
                    else
                    {
                        pd.filtered = false;
                    }

                    // The shared collection view must be refreshed for its filter to see the
                    // changed flag.
                    view.Refresh();
                }


                var view2 = ((App)App.Current).testView;
                
                List<testData3> ftd = new List<testData3>();

                // A null header (no matching index and no grid selection) makes the query throw;
                // the catch leaves ftd empty, so no test flags change.
                try
                {
                    ftd = headData.testdata.Where(tests => tests.index == pd.index).ToList();
                }
                catch (Exception)
                {
                    ftd.Clear();
                }

                // Each matching test entry gets the test-filter checkbox state, set or cleared.
                foreach (var td in ftd)
                {

                    if (filterTestCB.IsChecked == true)
                    {
                        td.testFiltered = true;
                    }
                    else
                    {
                        td.testFiltered = false;
                    }
                }

                view2.Refresh();

            }

        }

        /// <summary>
        /// Applies the part filter across every selected log, matching parts by index rather than
        /// by object. So the same part index is flagged in each log that contains it.
        /// </summary>
        private void applyPartFilter()
        {
            DataGrid dg1 = ((App)App.Current).testSelDataGrid;
            headerData headData = new headerData();

            ListBox tlb = ((App)App.Current).listBox1;

            foreach (logData ld in tlb.SelectedItems)
            {
                if (ld != null)
                {
                    try
                    {
                        // The header is looked up per log by headerIndex, with the same
                        // grid-selection fallback as showData.
                        List<headerData> hdList = ld.headers.Where(tests => tests.index == headerIndex).ToList();
                        headData = hdList[0];
                    }
                    catch
                    {
                        headData = (headerData)dg1.SelectedItem;
                    }

                    var view = ((App)App.Current).selView;
                    List<partData> pList = new List<partData>();
                    // A log with no part of this index yields an empty list, so neither its part
                    // flags nor its header's test flags are touched.
                    pList = ld.pdata.Where(parts => parts.index == pd.index).ToList();
                    foreach(var parts in pList)
                    {
                        if (parts != null)
                        {

                            if (filterCB.IsChecked == true)
                            {
                                parts.filtered = true;
                            }
                            else
                            {
                                parts.filtered = false;
                            }

                            view.Refresh();
                        }


                        // This block runs once per matching part, so the same test entries get the
                        // same flags again when a log has several parts with that index.
                        var view2 = ((App)App.Current).testView;

                        List<testData3> ftd = new List<testData3>();

                        try
                        {
                            ftd = headData.testdata.Where(tests => tests.index == pd.index).ToList();
                        }
                        catch (Exception)
                        {
                            ftd.Clear();
                        }

                        foreach (var td in ftd)
                        {

                            if (filterTestCB.IsChecked == true)
                            {
                                td.testFiltered = true;
                            }
                            else
                            {
                                td.testFiltered = false;
                            }
                        }

                        view2.Refresh();


                    }



                }
            }

        }

        /// <summary>
        /// Refreshes the test view and closes without writing either checkbox state to the data.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            var view = ((App)App.Current).testView;



            view.Refresh();

            this.Close();
        }

        /// <summary>
        /// Simulates a click on the application's chart refresh button so charts redraw after the
        /// window closes.
        /// </summary>
        private void dataWindow1_Closed(object sender, EventArgs e)
        {
            var refreshBtn = ((App)App.Current).refreshChartBtn;

            // Any exception from the raised click, including a null button, is swallowed so
            // closing the window never fails because of the refresh.
            try
            {
               refreshBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception) { }
        }
    }
}
