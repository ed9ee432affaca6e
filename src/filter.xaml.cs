/*
 * Provides a WPF dialog that flags parts and test values of the data set selected in the
 * application's shared list box as filtered, either by hand from grids or by rules such as pass or
 * fail result, every Nth part, bin, site, outlier distance, or a test's value limits. The window
 * borrows the list box, the list of loaded data sets and three collection views from the App
 * object, so each flag it sets lives on objects that other windows also show, and it refreshes
 * those views after changes. updateFilters does the work: the apply buttons pick mode 0 (part
 * rules plus per-part test flags taken from dataGrid1) or mode 1 (value limits on selected tests),
 * and the hand-filter buttons set flags first and then call it. The pass, fail, bin and site rules
 * only ever set flags to true, so repeated applies accumulate until a reset handler clears them.
 * Another handler copies the selected data set, filters the copy and keeps only its unfiltered
 * parts as a new named data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for filter.xaml
    /// </summary>
    public partial class Filter : Window
    {
        /// <summary>
        /// The application's list of data sets; its selected item is the data set that every
        /// handler reads and changes.
        /// </summary>
        private ListBox listBox1;
        /// <summary>
        /// Replaced in the constructor by the App's own list, so anything added here appears in the
        /// application's data set list.
        /// </summary>
        List<logData> logFileData = new List<logData>();

        public List<headerData> hData = new List<headerData>();
        /// <summary>
        /// Row source for dataGrid1. It is rebuilt from the selected part's test values each time
        /// the part grid selection changes.
        /// </summary>
        public List<testData> tdata = new List<testData>();

        /// <summary>
        /// Collection views shared with the App. Refreshing them re-evaluates whatever filtering or
        /// display the rest of the application bases on the flags set here.
        /// </summary>
        private ListCollectionView selView;
        private ListCollectionView testView;
        private ListCollectionView partView;

        public Filter()
        {
            this.InitializeComponent();
            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Visible;
            radioButton1.Visibility = System.Windows.Visibility.Hidden;
            radioButton2.Visibility = System.Windows.Visibility.Hidden;

            // Takes the references, not copies, so flags set in this window act directly on the
            // data shown elsewhere.
            listBox1 = ((App)System.Windows.Application.Current).listBox1;
            logFileData = ((App)System.Windows.Application.Current).logFileData;
            selView = ((App)System.Windows.Application.Current).selView;
            testView = ((App)System.Windows.Application.Current).testView;
            partView = ((App)System.Windows.Application.Current).partView;

            // Null when nothing is selected. The SelectedIndex check below keeps it from being
            // used in that case.
            logData pg = (logData)listBox1.SelectedItem;
            this.Background = System.Windows.Application.Current.MainWindow.Background;
            // Condition 0 means the bin rule flags every bin other than the chosen value, unless
            // the user picks another condition.
            fbbCondition.SelectedIndex = 0;
            radioButton6.IsChecked = true;
            if (listBox1.SelectedIndex >= 0)
            {
                // An exception while binding any one grid is discarded and only leaves that grid
                // unbound, so the window still opens.
                try
                {
                    filterByTestDataGrid.ItemsSource = pg.headers;
                    testDataGrid.ItemsSource = pg.headers;
                }
                catch (Exception)
                {
                }
                try
                {
                    filterByPartDataGrid.ItemsSource = pg.pdata;
                }
                catch (Exception)
                {
                }

                try
                {
                    testSelDataGrid.ItemsSource = pg.headers;
                }
                catch (Exception)
                {
                }
            }
        }

        private void filterCancel_BTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void filterOK_BTN_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Resets the selected data set. Every test is unflagged, every value loses its part flag,
        /// and a part ends up filtered only when its tCount is below 1, so parts with no counted
        /// tests stay hidden. testFiltered flags are left as they are.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (filterByTestDataGrid.SelectedItems != null)
            {
                if (listBox1.SelectedItems.Count > 0)
                {
                    logData pg = (logData)listBox1.SelectedItem;

                    foreach (headerData hd in pg.headers)
                    {
                        hd.filtered = false;
                        foreach (testData3 td in hd.testdata)
                        {
                            td.partFiltered = false;
                        }
                    }

                    foreach (partData pd in pg.pdata)
                    {
                        if (pd.tCount < 1)
                        {
                            pd.filtered = true;
                        }
                        else
                        {
                            pd.filtered = false;
                        }
                    }
                }
            }

            selView.Refresh();
        }

        /// <summary>
        /// radioButton5 selects the value-limit filtering of mode 1. Any other choice runs the part
        /// rules of mode 0.
        /// </summary>
        private void applyBTN_Click(object sender, RoutedEventArgs e)
        {
            if (radioButton5.IsChecked == true)
            {
                updateFilters(1);


            }
            else
            {
                updateFilters(0);
            }

            selView.Refresh();
            testView.Refresh();
        }

        /// <summary>
        /// Resolves the data set from the list box; with no selection ld is null and the overload
        /// does nothing.
        /// </summary>
        private void updateFilters(int mode)
        {
            logData ld = (logData)listBox1.SelectedItem;

            updateFilters(ld, mode);
        }

        /// <summary>
        /// mode below 1 applies the part rules chosen by the radio buttons, and any other mode
        /// applies value limits from the selected tests. Flags change on ld itself, so passing a
        /// copy leaves the listed data set's own objects to the copy semantics of logData. n and
        /// offset are read up front for the every-N rule.
        /// </summary>
        public void updateFilters(logData ld, int mode)
        {
            int n = Convert.ToInt32(filterEveryN_UD.Value);
            int offset = Convert.ToInt32(filterOffsetUD.Value);

            if (ld != null)
            {

                if (mode < 1)
                {

                    // For each part selected in the part grid, copies each dataGrid1 row's
                    // filtered flag onto that part's value in the matching test. Row position hd
                    // is treated as the header position and the part index id as the position
                    // within that header's testdata list, so row k must belong to header k. Rows
                    // beyond the header count, and parts beyond a test's value count, are skipped.
                    foreach (partData pd in filterByPartDataGrid.SelectedItems)
                    {
                        int id = (int)pd.index;
                        int hd = 0;
                        foreach (testData td in dataGrid1.Items)
                        {
                            if (hd < ld.headers.Count)
                            {
                                if (id < ld.headers[hd].testdata.Count)
                                {
                                    if (td.filtered)
                                    {
                                        ld.headers[hd].testdata[id].testFiltered = true;
                                    }
                                    else
                                    {
                                        ld.headers[hd].testdata[id].testFiltered = false;
                                    }
                                }

                            }
                            hd++;
                        }
                    }
                    // Redraws dataGrid1 so its rows show the flags as they now stand.
                    dataGrid1.Items.Refresh();


                    // Flags every part whose result is "P" and every test value whose partResult
                    // is "P". Nothing is unflagged, so failing parts keep whatever flags they had.
                    if (filterPassingRB.IsChecked == true)
                    {
                        foreach (headerData hd in ld.headers)
                        {
                            int id = 0;
                            foreach (testData3 td in hd.testdata)
                            {
                                if (td.partResult == "P")
                                {
                                    td.partFiltered = true;
                                }
                                id++;
                            }
                        }
                        foreach (partData pd in ld.pdata)
                        {
                            if (pd.result == "P")
                            {
                                pd.filtered = true;
                            }
                        }

                    }
                    else if (filterFailingRB.IsChecked == true)
                    {
                        // Mirror of the passing rule for result "F".
                        foreach (headerData hd in ld.headers)
                        {
                            int id = 0;
                            foreach (testData3 td in hd.testdata)
                            {
                                if (td.partResult == "F")
                                {
                                    td.partFiltered = true;
                                }
                                id++;
                            }
                        }
                        foreach (partData pd in ld.pdata)
                        {
                            if (pd.result == "F")
                            {
                                pd.filtered = true;
                            }
                        }
                    }
                    else if (filterNParts_RB.IsChecked == true)
                    {
                        // Keeps the part at 1-based position offset and every n-th one after it,
                        // flagging all others. For example, offset 2 and n 3 keep positions 2, 5,
                        // 8, ... With offset below 1 no position matches and everything is
                        // flagged; with n of 0 only position offset is kept.
                        int id = offset;
                        int index = 1;
                        // The count restarts for each header, so each test keeps the same
                        // positions as the part list below, provided its values are stored in part
                        // order.
                        foreach (headerData hd in ld.headers)
                        {
                            id = offset;
                            index = 1;
                            int idd = 0;
                            foreach (testData3 td in hd.testdata)
                            {
                                // Each value is flagged first and only unflagged when its position
                                // is the next one to keep.
                                td.partFiltered = true;
                                if (index == id)
                                {
                                    td.partFiltered = false;
                                    id = id + n;
                                }
                                idd++;
                                index++;
                            }
                        }

                        id = offset;
                        index = 1;
                        foreach (partData pd in ld.pdata)
                        {
                            if (index == id)
                            {
                                pd.filtered = false;
                                id = id + n;


                            }
                            else
                            {
                                pd.filtered = true;
                            }
                            index++;
                        }
                    }
                    else if (filterByBin.IsChecked == true)
                    {
                        // Condition 0 flags every bin but the chosen value, 1 flags the chosen
                        // bin, 2 flags bins at or below it, and 3 flags bins at or above it. For
                        // example, with value 3 and condition 2, bins 1, 2 and 3 are flagged and
                        // bin 4 remains. Any other index changes nothing.
                        if (fbbCondition.SelectedIndex == 0)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.bin != filterByBinUD.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.bin != filterByBinUD.Value)
                                {
                                    pd.filtered = true;
                                }
                            }


                        }
                        else if (fbbCondition.SelectedIndex == 1)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.bin == filterByBinUD.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.bin == filterByBinUD.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                        else if (fbbCondition.SelectedIndex == 2)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.bin <= filterByBinUD.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.bin <= filterByBinUD.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                        else if (fbbCondition.SelectedIndex == 3)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.bin >= filterByBinUD.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.bin >= filterByBinUD.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                    }
                    else if (RB_filterBySite.IsChecked == true)
                    {
                        // Same four conditions as the bin rule, applied to the site number: 0
                        // keeps only the chosen site, 1 hides it, 2 hides sites at or below it,
                        // and 3 hides sites at or above it.
                        if (CB_filterBySite.SelectedIndex == 0)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.site != UD_filterSite.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.site != UD_filterSite.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                        else if (CB_filterBySite.SelectedIndex == 1)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.site == UD_filterSite.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.site == UD_filterSite.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                        else if (CB_filterBySite.SelectedIndex == 2)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.site <= UD_filterSite.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.site <= UD_filterSite.Value)
                                {
                                    pd.filtered = true;
                                }
                            }
                        }
                        else if (CB_filterBySite.SelectedIndex == 3)
                        {
                            foreach (headerData hd in ld.headers)
                            {
                                int id = 0;
                                foreach (testData3 td in hd.testdata)
                                {
                                    if (td.site >= UD_filterSite.Value)
                                    {
                                        td.partFiltered = true;
                                    }
                                    id++;
                                }
                            }
                            foreach (partData pd in ld.pdata)
                            {
                                if (pd.site >= UD_filterSite.Value)
                                {
                                    pd.filtered = true;
                                }
                            }

                        }


                    }
                    else if (RB_filterOutliers.IsChecked == true)
                    {
                        // Works per test. A value is flagged when it lies 2.5 or more sample
                        // standard deviations from that test's mean, and unflagged otherwise, so
                        // this rule overwrites earlier testFiltered flags. For example, with mean
                        // 10 and stdev 2, value 15 gives sigma 2.5 and is flagged, while 14 gives
                        // 2.0 and is kept.
                        foreach (headerData hd in ld.headers)
                        {
                            stats tempStats = get_stats(hd.testdata);
                            foreach (testData3 td in hd.testdata)
                            {

                                double sigma;
                                // With a single value the standard deviation is NaN, and NaN fails
                                // the comparison below, so that value is kept. A zero deviation
                                // with equal values gives 0/0, which is NaN as well.
                                sigma = (td.value - tempStats.mean) / tempStats.stdev;
                                if (Math.Abs(sigma) >= 2.5)
                                {
                                    td.testFiltered = true;
                                }
                                else
                                {
                                    td.testFiltered = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Mode 1 works on the tests selected in the test grid. With radioButton1
                    // checked, parts whose value lies outside the test's lowVal to hiVal range are
                    // flagged; otherwise parts whose value lies inside the range, bounds included,
                    // are flagged.
                    if (filterByTestDataGrid.SelectedItems != null)
                    {
                        foreach (headerData hd in filterByTestDataGrid.SelectedItems)
                        {
                            List<testData3> tests = new List<testData3>();

                            if (radioButton1.IsChecked == true)
                            {
                                tests = hd.testdata.Where(t => t.value < hd.lowVal || t.value > hd.hiVal).ToList();
                            }
                            else
                            {
                                tests = hd.testdata.Where(t => t.value >= hd.lowVal && t.value <= hd.hiVal).ToList();
                            }

                            foreach (testData3 td in tests)
                            {

                                // The value's index is used as the position of its part in pdata,
                                // so the part itself is flagged rather than the single value.
                                ld.pdata[(int)td.index].filtered = true;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hand flags are set before updateFilters runs, so the current rule choice is applied
        /// on top of them instead of replacing them.
        /// </summary>
        private void FilterSelected(object sender, RoutedEventArgs e)
        {
            foreach (partData pd in filterByPartDataGrid.SelectedItems)
            {
                pd.filtered = true;
            }
            updateFilters(0);
            selView.Refresh();
        }

        private void UnFilterSelected(object sender, RoutedEventArgs e)
        {
            foreach (partData pd in filterByPartDataGrid.SelectedItems)
            {
                pd.filtered = false;
            }
            updateFilters(0);
            selView.Refresh();
        }

        private void selGridCM_Click(object sender, RoutedEventArgs e)
        {
        }

        private void filterByTestDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the test values of the newly selected part. Every test's value list is scanned for
        /// values whose index equals the part's index, and each match becomes a flat row carrying
        /// the test's name, number, units and limits. Rows come out in header order, which the mode
        /// 0 step of updateFilters relies on.
        /// </summary>
        private void filterByPartDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((partData)filterByPartDataGrid.SelectedItem) != null)
            {
                double t = ((partData)filterByPartDataGrid.SelectedItem).deviceNum;
                int selIndex = filterByPartDataGrid.SelectedIndex;
                uint pdIndex = ((partData)filterByPartDataGrid.SelectedItem).index;
                logData item = (logData)listBox1.SelectedItem;
                partData pd = (partData)filterByPartDataGrid.SelectedItem;
                // The grid's source is cleared before tdata is refilled and then set again, so the
                // grid binds afresh to the rebuilt list.
                tdata.Clear();
                dataGrid1.ItemsSource = null;

                foreach (headerData a in item.headers)
                {
                    foreach (testData3 td3 in a.testdata)
                    {
                        if (td3.index == pdIndex)
                        {
                            testData td = new testData();
                            
                            td.tname = a.tName;
                            td.tnum = a.tnum;
                            td.result = td3.testResult;
                            td.units = a.units;
                            td.llim = a.llim;
                            td.ulim = a.ulim;
                            td.alarm = td3.testAlarm;
                            td.value = td3.value;
                            // The row starts with the value's current test flag. Editing it in
                            // dataGrid1 and applying copies it back through updateFilters.
                            td.filtered = td3.testFiltered;
                            tdata.Add(td);
                        }
                    }
                }
                
                if (item != null)
                {
                    dataGrid1.ItemsSource = tdata;

                    dataGrid1.Items.Refresh();
                }

            }
        }

        private void filterTestClose_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void partSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            logData item = (logData)listBox1.SelectedItem;
        }

        private void testSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            logData item = (logData)listBox1.SelectedItem;

            if (item != null)
            {
                if ((headerData)testSelDataGrid.SelectedItem != null)
                {
                    // The header's index is used as its position in the data set's headers list.
                    int i = ((headerData)testSelDataGrid.SelectedItem).index;

                    testFilterDataGrid.ItemsSource = item.headers[i].testdata;
                }
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Flags only the individual values selected in the value grid and redraws that grid. No
        /// rule is reapplied and no shared view is refreshed.
        /// </summary>
        private void FilterTestsSelected(object sender, RoutedEventArgs e)
        {
            foreach (testData3 td in testFilterDataGrid.SelectedItems)
            {
                td.testFiltered = true;
            }
            testFilterDataGrid.Items.Refresh();
        }

        private void UnFilterTestsSelected(object sender, RoutedEventArgs e)
        {
            foreach (testData3 td in testFilterDataGrid.SelectedItems)
            {
                td.testFiltered = false;
            }
            testFilterDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Clears the test flag of every value in every data set selected in the list box. Part
        /// flags and test-level flags stay.
        /// </summary>
        private void button3_Click_1(object sender, RoutedEventArgs e)
        {
            foreach (logData item in listBox1.SelectedItems)
            {
                foreach (headerData ha in item.headers)
                {
                    foreach (testData3 tda in ha.testdata)
                    {
                        tda.testFiltered = false;
                    }
                }
            }
            testFilterDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Flags whole tests, then reapplies the mode 0 rules and refreshes the test view that
        /// shows the headers.
        /// </summary>
        private void FilterSelectedTests(object sender, RoutedEventArgs e)
        {
            foreach (headerData hd in testSelDataGrid.SelectedItems)
            {
                hd.filtered = true;
            }
            updateFilters(0);
            testView.Refresh();
        }

        private void UnFilterSelectedTests(object sender, RoutedEventArgs e)
        {
            foreach (headerData hd in testSelDataGrid.SelectedItems)
            {
                hd.filtered = false;
            }
            updateFilters(0);
            testView.Refresh();
        }

        private void FilterSelectAll(object sender, RoutedEventArgs e)
        {
            filterByPartDataGrid.SelectAll();
        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Always applies the value-limit mode, whatever radio button is checked.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            updateFilters(1);
            selView.Refresh();
            testView.Refresh();
        }

        #region radio button events

        private void radioButton4_Checked(object sender, RoutedEventArgs e)
        {
            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            dataGrid1.Visibility = System.Windows.Visibility.Visible;
            filterPassingRB.Visibility = System.Windows.Visibility.Visible;
            filterFailingRB.Visibility = System.Windows.Visibility.Visible;
            radioButton5.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Switches to the test layout and unchecks the pass, fail and value-limit choices, so none
        /// of those rules runs on the next apply.
        /// </summary>
        private void radioButton3_Checked(object sender, RoutedEventArgs e)
        {
            filterByPartDataGrid.Visibility = System.Windows.Visibility.Hidden;
            testDataGrid.Visibility =System.Windows.Visibility.Visible;
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
            
            filterPassingRB.IsChecked = false;
            filterFailingRB.IsChecked = false;
            radioButton5.IsChecked = false;
        }

        private void filterPassingRB_Checked(object sender, RoutedEventArgs e)
        {
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            radioButton1.Visibility = System.Windows.Visibility.Hidden;
            radioButton2.Visibility = System.Windows.Visibility.Hidden;

            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
                dataGrid1.Visibility = System.Windows.Visibility.Visible;
                label3.Visibility = System.Windows.Visibility.Visible;
                radioButton3.Visibility = System.Windows.Visibility.Visible;

            radioButton3.IsChecked = false;
        }

        private void filterFailingRB_Checked(object sender, RoutedEventArgs e)
        {
                filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
                testDataGrid.Visibility = System.Windows.Visibility.Hidden;
                radioButton1.Visibility = System.Windows.Visibility.Hidden;
                radioButton2.Visibility = System.Windows.Visibility.Hidden;

                filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
                dataGrid1.Visibility = System.Windows.Visibility.Visible;
                label3.Visibility = System.Windows.Visibility.Visible;
                radioButton3.Visibility = System.Windows.Visibility.Visible;

            radioButton3.IsChecked = false;
        }

        /// <summary>
        /// The value-limit choice is the only one that shows radioButton1 and radioButton2, which
        /// pick the outside-range or inside-range test in mode 1.
        /// </summary>
        private void radioButton5_Checked(object sender, RoutedEventArgs e)
        {
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Visible;
            radioButton1.Visibility = System.Windows.Visibility.Visible;
            radioButton2.Visibility = System.Windows.Visibility.Visible;
            radioButton3.Visibility = System.Windows.Visibility.Visible;

            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            label3.Visibility = System.Windows.Visibility.Hidden;

            radioButton3.IsChecked = false;
        }

        private void filterByBin_Checked(object sender, RoutedEventArgs e)
        {
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            radioButton1.Visibility = System.Windows.Visibility.Hidden;
            radioButton2.Visibility = System.Windows.Visibility.Hidden;
            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            dataGrid1.Visibility = System.Windows.Visibility.Visible;
            label3.Visibility = System.Windows.Visibility.Visible;
            radioButton3.Visibility = System.Windows.Visibility.Visible;

            radioButton3.IsChecked = false;
        }

        private void filterNParts_RB_Checked(object sender, RoutedEventArgs e)
        {
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            radioButton1.Visibility = System.Windows.Visibility.Hidden;
            radioButton2.Visibility = System.Windows.Visibility.Hidden;

            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            dataGrid1.Visibility = System.Windows.Visibility.Visible;
            label3.Visibility = System.Windows.Visibility.Visible;
            radioButton3.Visibility = System.Windows.Visibility.Visible;

            radioButton3.IsChecked = false;
        }
#endregion
        
        private void radioButton6_Checked(object sender, RoutedEventArgs e)
        {
            filterByTestDataGrid.Visibility = System.Windows.Visibility.Hidden;
            testDataGrid.Visibility = System.Windows.Visibility.Hidden;
            radioButton1.Visibility = System.Windows.Visibility.Hidden;
            radioButton2.Visibility = System.Windows.Visibility.Hidden;

            filterByPartDataGrid.Visibility = System.Windows.Visibility.Visible;
            dataGrid1.Visibility = System.Windows.Visibility.Visible;
            label3.Visibility = System.Windows.Visibility.Visible;
            radioButton3.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Builds a new data set that holds only the parts left unfiltered in a copy of the
        /// selected one. The filters run on the copy, so its flags decide what is kept. The new id
        /// is one more than the highest id in the application's list, or 1 when no id is above
        /// zero.
        /// </summary>
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            int i = listBox1.SelectedIndex;
            logData item = listBox1.SelectedItem as logData;
            logData newLogData = new logData(item);
            int newId = 0;
            foreach (logData ld in logFileData)
            {
                if (ld.id > newId)
                {
                    newId = ld.id;
                }
            }

            if (radioButton5.IsChecked == true)
            {
                updateFilters(newLogData, 1);
            }
            else
            {
                updateFilters(newLogData, 0);
            }

            // Second copy whose part and value lists are rebuilt below from the filtered first
            // copy.
            logData newld = new logData(newLogData);

            newld.id = newId + 1;
            newld.pdata.Clear();
            // Maps each original part position to its new, compacted position, or to -1 when the
            // part is dropped. For example, flags false, true, false give the map 0, -1, 1, and
            // the kept parts get indexes 0 and 1.
            List<int> pdataFilterIndex = new List<int>();
            int ii = 0;
            foreach (partData pd in newLogData.pdata)
            {
                int varr = ii;
                if (!pd.filtered)
                {
                    varr = ii;
                    partData pd2 = new partData(pd);
                    pd2.index = (uint)(ii);
                    newld.pdata.Add(pd2);
                    ii++;
                }
                else
                {
                    varr = -1;
                }
                pdataFilterIndex.Add(varr);
            }

            foreach (headerData hd in newLogData.headers)
            {
                // The header's index is used as its position in the new copy's headers. Each
                // test's values are rebuilt from the values whose part is kept, and each value's
                // index is rewritten through the map so it still points at its part.
                newld.headers[hd.index].testdata.Clear();
                foreach (testData3 td3 in hd.testdata)
                {
                    if (!newLogData.pdata[(int)td3.index].filtered)
                    {
                        var pd2 = new testData3(td3);
                        // Dropped parts never reach this line, so the -1 entries are never cast.
                        pd2.index = (uint)pdataFilterIndex[(int)td3.index];
                        newld.headers[hd.index].testdata.Add(pd2);
                    }

                }
            }


            textBoxDialog tbd = new textBoxDialog(newld.userName, "Enter name for new virtual data set.\nPlease note that this is a virtual file. Make sure to save this data set to a file or save it in a GalmeTec session if you wish to keep it.", "Data Set Name Entry");
            // A null answer keeps the names copied from the source data set. The set is added
            // either way.
            var t = tbd.ShowMe();
            if (t != null)
            {
                newld.userName = t;
                newld.logFileName = t;
            }
            ((App)System.Windows.Application.Current).logFileData.Add(newld);

            listBox1.Items.Refresh();
            // Restores the selection taken at entry after the list is redrawn, so the source data
            // set stays selected.
            listBox1.SelectedIndex = i;

            selView.Refresh();
            testView.Refresh();
        }


        /// <summary>
        /// Predicate form of a part's filtered flag.
        /// </summary>
        private static bool checkFilterState(partData pd)
        {
            if (pd.filtered)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts every test value.
        /// </summary>
        private static bool idMatch(testData3 td)
        {
            return true;
        }


        /// <summary>
        /// Summarises one test's values. The mean, minimum, maximum, range and sum come from LINQ
        /// over the values as floats, and the standard deviation is the sample form that divides by
        /// count minus one. For example, values 2, 4 and 6 give mean 4 and squared differences 4, 0
        /// and 4; 8 / 2 = 4, so stdev is 2. For a null or empty list the stats object is returned
        /// as freshly constructed.
        /// </summary>
        private stats get_stats(List<testData3> td3)
        {
            this.Cursor = Cursors.Wait; // set wait cursor while calculating stats

            double founditr = 0.0;
            stats ststs = new stats();
            if (td3 != null)
            {
                // Nothing increments fails, so pctFails and totalPctFails come out as 0 whenever
                // there are values.
                int fails = 0;

                double isum = 0.0;
                List<float> floatList = new List<float>();

                foreach (testData3 td in td3)
                {
                    float t = td.value;
                    floatList.Add(t);
                }

                if (floatList.Count > 0)
                {
                    ststs.mean = floatList.Average();
                    ststs.min = floatList.Min();
                    ststs.max = floatList.Max();
                    ststs.range = ststs.max - ststs.min;
                    ststs.sum = floatList.Sum();

                    List<double> diffList = new List<double>();
                    foreach (float f in floatList)
                    {
                        diffList.Add((Math.Pow(((double)f - ststs.mean), 2.0)));
                        isum += diffList[diffList.Count - 1];
                    }

                    // Divides by count minus one. With one value that is 0/0, so stdev is NaN.
                    ststs.stdev = Math.Sqrt(isum / (diffList.Count() - 1));
                    ststs.count = floatList.Count;
                    ststs.fails = fails;
                    ststs.pctFails = (double)ststs.fails / (double)ststs.count * 100.0;
                    ststs.totalPctFails = (double)ststs.fails / (double)floatList.Count * 100.0;
                }
            }

            this.Cursor = Cursors.Arrow; // set cursor back to default

            return ststs;

        }

    }
}
