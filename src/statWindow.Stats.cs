/*
 * Handles the statistics window's chart toolbar, display options, data filters, limit editing and
 * printing. Many handlers route their change through testSelDataGrid_SelectionChanged, which
 * clears the gt statistics collection bound to dataGrid1, sets the chart axes and calls
 * updateChartSel. Option handlers first store a flag or number in a window field
 * (showLimitsMarkers, dpDynamic, numBins and so on) and then request that redraw. Filter handlers
 * mark testData3 and partData entries in the logs selected in listBox1 and then call
 * refreshChart_Click. Limit handlers write limits back into the matching headerData records,
 * either from a context-menu choice or from an edited llim/ulim cell, and recompute through
 * updateChart. The zoomToLimits flag and chartType decide whether an axis is fitted to a test's
 * limits or left automatic.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Printing;
using Forms = System.Windows.Forms;
using WinForms = System.Windows.Forms;



namespace galmeTec
{
    /// <summary>
    /// Interaction logic for statWindow.xaml
    /// </summary>
    public partial class statWindow : System.Windows.Window
    {
        /// <summary>
        /// Switches to the delta chart. The five chart toggles act as one exclusive group, so each
        /// handler checks its own button and unchecks the other four. Unlike the other chart
        /// handlers, this one does not clear gt, and it forces zoom-to-data mode (both zoom toggles
        /// and the zoomToLimits field) before calling chartDelta_clicked.
        /// </summary>
        private void TB_chartDelta_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = true;

            TB_zoomToLimits.IsChecked = false;
            TB_zoomToData.IsChecked = true;
            zoomToLimits = false;

            chartDelta_clicked(sender, null);
        }
        private void TB_chartHisto_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = true;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;

            // Clearing gt empties the statistics rows bound to dataGrid1, so rows from the
            // previous chart are gone before chartHistoCM_Clicked runs.
            gt.Clear();
            chartHistoCM_Clicked(sender, null);

        }

        /// <summary>
        /// Same pattern as TB_chartHisto_Click: exclusive toggles, clear gt, then hand off to
        /// chartLineCM_Clicked.
        /// </summary>
        private void TB_chartLine_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = true;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;

            gt.Clear();
            chartLineCM_Clicked(sender, null);

        }

        /// <summary>
        /// Same pattern again, handing off to chartScatterCM_Clicked.
        /// </summary>
        private void TB_chartScatter_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            gt.Clear();
            chartScatterCM_Clicked(sender, null);
        }

        private void zoomSelectPart_Click(object sender, RoutedEventArgs e)
        {
            // Select mode and wafer-map zoom mode are exclusive, so zoomWaferMapMode is cleared
            // when this button is checked.
            zoomSelectPart_BT.IsChecked = true;
            zoomWaferMapMode = false;

            //for some reason this seems to trigger the (panChart_BT.IsChecked == false) from the code below
            //so a "panModeChanging" is needed
            panModeChanging = true;
            panChart_BT.IsChecked = false;
            button15.IsChecked = false; //zoom flyout
            chartCtrlDown = false;
            // The template's PlotArea grid is given z-index -5, which puts it below any sibling
            // left at the default of 0. This relies on the chart template having been applied,
            // because FindName returns null otherwise.
            Grid plotArea = this.chart1.Template.FindName("PlotArea", this.chart1) as Grid;
            Panel.SetZIndex(plotArea, -5);

        }
        /// <summary>
        /// Public entry point for other code to redraw the chart. It runs the test-selection
        /// handler with a null event argument, which that handler never reads.
        /// </summary>
        public void refreshChart(Object sender)
        {
            testSelDataGrid_SelectionChanged(sender, null);
        }
        /// <summary>
        /// Central redraw path. It clears gt and the selection canvas. It then either fits one axis
        /// to the first selected test's limits (zoomToLimits) or returns both axes to automatic
        /// range, and finally calls updateChartSel. Neither sender nor e is read, so callers pass
        /// any sender and null.
        /// </summary>
        private void testSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            gt.Clear();

            Canvas c = this.chart1.Template.FindName("ChartSelectCanvas", this.chart1) as Canvas;
            // If the chart template has not produced ChartSelectCanvas, nothing is drawn. This
            // return comes before the wait cursor is set, so the cursor is not left busy.
            if (c == null)
                return;
            c.Children.Clear();

            this.Cursor = System.Windows.Input.Cursors.Wait;

            if (zoomToLimits)
            {
                // Only the first row of testSelDataGrid supplies limits. With an empty grid h1 is
                // null, and nothing is redrawn in zoom-to-limits mode.
                headerData h1 = testSelDataGrid.Items.Count > 0 ? (headerData)testSelDataGrid.Items[0] : null;
                if (h1 != null)
                {
                    // chartType 4 redraws without using limits, 1 and 3 fit the Y axis, and 2 fits
                    // the X axis. Any other chartType draws nothing in this mode.
                    if (chartType == 4)
                    {
                        updateChartSel(this.chart1, true);
                    }
                    else if (chartType == 1 || chartType == 3)
                    {

                        {
                            // With one test selected the axis is fitted directly here. With two or
                            // more, the chart is first drawn with a plain updateChartSel call.
                            if (testSelDataGrid.Items.Count < 2)
                            {
                                if (h1.ftLow < h1.ftHi)
                                {
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    // Padding is 8% of the limit span on each side: ftLow 0 and
                                    // ftHi 10 give spacing 0.8 and a Y range of -0.8 to 10.8.
                                    double spacing = (h1.ftHi - h1.ftLow) * 0.08;
                                    ly.Minimum = h1.ftLow - spacing;
                                    ly.Maximum = h1.ftHi + spacing;
                                }
                                else
                                {
                                    // Reversed or equal limits (ftLow >= ftHi) fall here and are
                                    // shown without padding, from ftHi up to ftLow. Equal limits
                                    // give a zero-width range.
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    double spacing = (h1.ftLow - h1.ftHi) * 0.15;
                                    // If assigning Minimum before Maximum throws, the catch makes
                                    // the same two assignments in the opposite order.
                                    try
                                    {
                                        ly.Minimum = h1.ftHi;
                                        ly.Maximum = h1.ftLow;
                                    }
                                    catch
                                    {
                                        ly.Maximum = h1.ftLow;
                                        ly.Minimum = h1.ftHi;
                                    }
                                }
                            }
                            else
                            {
                                updateChartSel(this.chart1, true);
                            }
                            // This limit-aware call runs after both branches above. With two or
                            // more tests, updateChartSel is therefore called twice: once plain,
                            // then with NaN X bounds and h1's limits as Y bounds.
                            updateChartSel(this.chart1, true, double.NaN, double.NaN, h1.ftLow, h1.ftHi);
                        }
                    }
                    else if (chartType == 2)
                    {

                        // Same single-versus-multiple split as above, but on the X axis; here the
                        // limit-aware call is made only for a single test.
                        if (testSelDataGrid.Items.Count < 2)
                        {
                            if (h1.ftLow < h1.ftHi)
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                double spacing = (h1.ftHi - h1.ftLow) * 0.08;
                                // Same 8% padding applied to X: limits 2 and 4 give spacing 0.16
                                // and an X range of 1.84 to 4.16.
                                lx.Minimum = h1.ftLow - spacing;
                                lx.Maximum = h1.ftHi + spacing;
                            }
                            else
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                double spacing = (h1.ftLow - h1.ftHi) * 0.15;
                                lx.Minimum = h1.ftHi;
                                lx.Maximum = h1.ftLow;
                            }

                            updateChartSel(this.chart1, true, h1.ftLow, h1.ftHi, double.NaN, double.NaN);
                        }
                        else
                        {
                            updateChartSel(this.chart1, true);
                        }
                    }
                }
            }
            else
            {
                if (c != null)
                {
                    c.Children.Clear();
                }
                // Zoom-to-data mode: both axes go back to automatic range (null bounds), with each
                // pair retried in the opposite order if the first order throws. updateChartSel
                // then receives NaN for all four bounds.
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch
                {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }

                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;
                }
                catch
                {
                    ly.Maximum = null;
                    ly.Minimum = null;
                }
                updateChartSel(this.chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);
            }

            // Reached on every path after the early return, unless an exception escapes, so the
            // Wait cursor set above is restored.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Toggles the statistics pane in column 1 of gridChartContainer. Its pixel width is saved
        /// into statsWidth before the column is set to zero, and reused when the pane is shown
        /// again. The expander handlers below read and write the same field.
        /// </summary>
        private void chartStatsHide_Click(object sender, RoutedEventArgs e)
        {
            if (chartDisplay.Visibility == Visibility.Visible)
            {
                statsWidth = Convert.ToInt32(gridChartContainer.ColumnDefinitions[1].Width.Value);
                chartDisplay.Visibility = Visibility.Hidden;
                gridChartContainer.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                chartDisplay.Visibility = Visibility.Visible;
                gridChartContainer.ColumnDefinitions[1].Width = new GridLength(statsWidth, GridUnitType.Pixel);
            }
        }

        private void statsRightExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // The null check covers the event being raised before chartDisplay has been assigned.
            // Collapsing leaves a 28-pixel column rather than zero, unlike chartStatsHide_Click.
            if (chartDisplay != null)
            {
                statsWidth = Convert.ToInt32(gridChartContainer.ColumnDefinitions[1].Width.Value);
                chartDisplay.Visibility = Visibility.Hidden;
                gridChartContainer.ColumnDefinitions[1].Width = new GridLength(28, GridUnitType.Pixel);
            }
        }

        private void statsRightExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if (chartDisplay != null)
            {
                // Restores the width saved by the last collapse or hide.
                chartDisplay.Visibility = Visibility.Visible;
                gridChartContainer.ColumnDefinitions[1].Width = new GridLength(statsWidth, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Each display-option handler stores its flag first, then requests a full redraw through
        /// testSelDataGrid_SelectionChanged; the gridline handlers below repeat the pattern.
        /// </summary>
        private void CB_showLimitsMarkers_Checked(object sender, RoutedEventArgs e)
        {
            showLimitsMarkers = true;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void CB_showLimitsMarkers_Unchecked(object sender, RoutedEventArgs e)
        {
            showLimitsMarkers = false;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void CB_showXAxisGridlines_Checked(object sender, RoutedEventArgs e)
        {
            showXAxisGridlines = true;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void CB_showXAxisGridlines_Unchecked(object sender, RoutedEventArgs e)
        {
            showXAxisGridlines = false;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void CB_showYAxisGridLines_Checked(object sender, RoutedEventArgs e)
        {
            showYAxisGridlines = true;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void CB_showYAxisGridLines_Unchecked(object sender, RoutedEventArgs e)
        {
            showYAxisGridlines = false;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Data-point mode is encoded by two flags. Dynamic is (dpDynamic true, dpNever false),
        /// none is (false, true) and all is (false, false). These three handlers never set the pair
        /// (true, true).
        /// </summary>
        private void RB_dynamicDataPoints_Checked(object sender, RoutedEventArgs e)
        {
            dpDynamic = true;
            dpNever = false;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void RB_noDataPoints_Checked(object sender, RoutedEventArgs e)
        {
            dpDynamic = false;
            dpNever = true;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void RB_allDataPoints_Checked(object sender, RoutedEventArgs e)
        {
            dpNever = false;
            dpDynamic = false;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void UD_numBins_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // numBins is read from the control's Value, while the max-points handler below reads
            // e.NewValue; both then redraw.
            numBins = (int)UD_numBins.Value;
            testSelDataGrid_SelectionChanged(sender, null);
        }


        private void UD_maxDataPoints_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            maxDataPoints = (int)e.NewValue;

            testSelDataGrid_SelectionChanged(sender, null);
        }
        private void ChartWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Down runs button17_Click and Up runs button16_Click. The same mapping is used when
            // chartDisplay has focus. Other keys are ignored, and e.Handled is left unset.
            if (e.Key == Key.Down)
            {
                button17_Click(sender, null);
            }
            else if (e.Key == Key.Up)
            {
                button16_Click(sender, null);
            }
        }
        private void chartDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                button17_Click(sender, null);
            }
            else if (e.Key == Key.Up)
            {
                button16_Click(sender, null);
            }
        }
        private void flowDoc2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard focus arriving at flowDoc2 is handed straight on to chart1.
            IInputElement b = Keyboard.Focus(this.chart1);
        }

        private void filterOutliers_Click(object sender, RoutedEventArgs e)
        {

            // Flags outliers per test. For each header in the selected logs, get_stats supplies
            // the mean and standard deviation of its test data. A value is filtered when its
            // absolute z-score reaches UD_filterOutlierSigma. Example: mean 10, stdev 2 and value
            // 15 give z 2.5, which is filtered at a threshold of 2.5 because the test is >=.
            statsClass s = new statsClass();
            foreach (logData ld in listBox1.SelectedItems)
            {
                foreach (headerData h in ld.headers)
                {

                    stats testDataStats = s.get_stats(h.testdata);
                    foreach (testData3 td in h.testdata)//go through the datasets of the current headers
                    {
                        double sigmaValue = (td.value - testDataStats.mean) / testDataStats.stdev;
                        double outlier = Math.Abs(sigmaValue);
                        // Values below the threshold are explicitly unfiltered, so rerunning with
                        // a larger sigma releases values flagged earlier. With a stdev of exactly
                        // 0, a value equal to the mean gives 0/0 = NaN, which fails the comparison
                        // and stays unfiltered. Any other value gives infinity and is filtered.
                        if ((outlier >= UD_filterOutlierSigma.Value))
                        {
                            td.testFiltered = true;
                        }
                        else
                            td.testFiltered = false;

                    }
                }
            }
            // Only testFiltered changes here, so part filters set by the other handlers survive
            // the refresh.
            refreshChart_Click(sender, null);
        }

        private void filterFailingParts_Click(object sender, RoutedEventArgs e)
        {
            // Marks failing parts in two places per selected log: partFiltered on each test value
            // whose partResult is "F", and filtered on each partData whose result is "F".
            // Everything else is set unfiltered, so this replaces a previous passing-parts filter
            // instead of combining with it. Outlier flags (testFiltered) are left as they are.
            foreach (logData ld in listBox1.SelectedItems)
            {
                foreach (headerData h in ld.headers)
                {
                    foreach (testData3 td in h.testdata)
                    {
                        if (td.partResult == "F")
                            td.partFiltered = true;
                        else
                            td.partFiltered = false;

                    }
                }
                foreach (partData pd in ld.pdata)
                {
                    if (pd.result == "F")
                        pd.filtered = true;
                    else
                        pd.filtered = false;
                }
            }
            refreshChart_Click(sender, null);
        }

        private void filterPassingParts_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of filterFailingParts_Click for "P". Matching is exact string equality, so a
            // part with any other result code is unfiltered by both handlers.
            foreach (logData ld in listBox1.SelectedItems)
            {
                foreach (headerData h in ld.headers)
                {
                    foreach (testData3 td in h.testdata)
                    {
                        if (td.partResult == "P")
                            td.partFiltered = true;
                        else
                            td.partFiltered = false;

                    }
                }
                foreach (partData pd in ld.pdata)
                {
                    if (pd.result == "P")
                        pd.filtered = true;
                    else
                        pd.filtered = false;
                }
            }
            refreshChart_Click(sender, null);
        }

        private void filtersClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets header filtered, testFiltered and partFiltered in the selected logs.
            foreach (logData ld in listBox1.SelectedItems)
            {
                foreach (headerData h in ld.headers)
                {                   
                    h.filtered = false;
                    foreach (testData3 td in h.testdata)
                    {
                        td.testFiltered = false;
                    }
                }
                foreach (headerData h in ld.headers)
                {                   
                    foreach (testData3 td in h.testdata)
                    {
                        td.partFiltered = false;
                    }
                }
                foreach (partData pd in ld.pdata)
                {
                    // Parts with tCount below 1 are set filtered, so parts without counted tests
                    // remain filtered even after clearing.
                    if (pd.tCount < 1)
                        pd.filtered = true;
                    else
                        pd.filtered = false;
                }
            }


            refreshChart_Click(sender, null);
        }

        private void StatsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds dataGrid1 to gt, the same collection the chart handlers clear before each
            // redraw. Collapsing the expander afterwards raises statsRightExpander_Collapsed if it
            // was expanded.
            dataGrid1.ItemsSource = this.gt;
            this.dataGrid1.Items.Refresh();
            statsRightExpander.IsExpanded = false;
        }

        // sigma constant tables, filled by the constructors before the first updateChart
        private void fillSigmaTables()
        {
            // The lists are appended to, never reset, so this must run once per window. The order
            // of the Add calls fixes each entry's index: c4 receives 46 entries, d2 four and d2_x
            // 25, the first d2_x entry being 0.
            c4.Add(0.9400);
            c4.Add(0.9515);
            c4.Add(0.9594);

            c4.Add(0.965);
            c4.Add(0.9693);
            c4.Add(0.9727);
            c4.Add(0.9754);
            c4.Add(0.9776);
            c4.Add(0.9794);
            c4.Add(0.9810);
            c4.Add(0.9823);
            c4.Add(0.9835);
            c4.Add(0.9845);
            c4.Add(0.9854);
            c4.Add(0.9862);
            c4.Add(0.9869);
            c4.Add(0.9876);
            c4.Add(0.9882);
            c4.Add(0.9887);
            c4.Add(0.9892);
            c4.Add(0.9896);
            c4.Add(0.9901);
            c4.Add(0.9905);
            c4.Add(0.9908);

            c4.Add(0.9912);
            c4.Add(0.9915);
            c4.Add(0.9917);
            c4.Add(0.9920);
            c4.Add(0.9922);
            c4.Add(0.9925);
            c4.Add(0.9927);
            c4.Add(0.9929);
            c4.Add(0.9931);
            c4.Add(0.9933);
            c4.Add(0.9935);
            c4.Add(0.9936);
            c4.Add(0.9938);
            c4.Add(0.9939);
            c4.Add(0.9941);
            c4.Add(0.9942);
            c4.Add(0.9944);
            c4.Add(0.9945);
            c4.Add(0.9946);
            c4.Add(0.9947);
            c4.Add(0.9948);
            c4.Add(0.9949);

            d2.Add(1.128);
            d2.Add(1.128);
            d2.Add(1.693);
            d2.Add(2.059);

            d2_x.Add(0);
            d2_x.Add(0.709);
            d2_x.Add(0.524);
            d2_x.Add(0.446);
            d2_x.Add(0.403);
            d2_x.Add(0.375);
            d2_x.Add(0.353);
            d2_x.Add(0.338);
            d2_x.Add(0.325);
            d2_x.Add(0.314);
            d2_x.Add(0.306);
            d2_x.Add(0.298);
            d2_x.Add(0.292);
            d2_x.Add(0.286);
            d2_x.Add(0.281);
            d2_x.Add(0.277);
            d2_x.Add(0.273);
            d2_x.Add(0.269);
            d2_x.Add(0.266);
            d2_x.Add(0.263);
            d2_x.Add(0.26);
            d2_x.Add(0.257);
            d2_x.Add(0.255);
            d2_x.Add(0.253);
            d2_x.Add(0.250);
        }
        private void getStats()
        {
             int a = 0;
        }
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies each statistics row's useDataSet checkbox into showDataSet on the hdata
            // header whose index equals the row's dataSetID. It then runs the central redraw and
            // updateChart over all of hdata. Inside the loop, the variable gt hides the gt field,
            // so it is the row and not the bound collection.
            gstats g = (gstats)this.dataGrid1.SelectedItem;

            foreach (gstats gt in dataGrid1.Items)
            {
                foreach (headerData h in this.hdata)
                {
                    if (gt.dataSetID == h.index)
                    {
                        if (gt.useDataSet)
                            h.showDataSet = true;
                        else
                            h.showDataSet = false;
                    }
                }
            }


            this.testSelDataGrid_SelectionChanged(this, null);
            updateChart(hdata);
        }
        private void MI_useFileLimits(object sender, RoutedEventArgs e)
        {

            // Takes the file's own limits. The selected logs are read through App rather than the
            // listBox1 used by the other handlers, and narrowed to the log whose id matches the
            // row's dataSetID. The first header with the row's test number supplies llim and ulim;
            // with no match nothing changes.
            ListBox lb = ((App)System.Windows.Application.Current).listBox1;
            gstats gt = (gstats)this.dataGrid1.SelectedItem;

            string testnum = gt.tNum;
            headerData h = lb.SelectedItems.OfType<logData>().Where(ld => ld.id == gt.dataSetID).SelectMany(ld => ld.headers).FirstOrDefault(headers => headers.tnum == testnum);
            if (h != null)
                useLimits(gt, h.llim, h.ulim);
        }
        private void MI_useFTLimits(object sender, RoutedEventArgs e)
        {
            // FT and QC choices take the limits already stored on the selected statistics row.
            gstats gt = (gstats)this.dataGrid1.SelectedItem;
            useLimits(gt, gt.ftLowLim, gt.ftHiLim);
        }
        private void MI_useQCLimits(object sender, RoutedEventArgs e)
        {
            gstats gt = (gstats)this.dataGrid1.SelectedItem;
            useLimits(gt, gt.qcLowLim, gt.qcHiLim);
        }
        // the row's test takes these limits in the selected data sets, as an edit of its llim/ulim cells does; table and chart recomputed
        private void useLimits(gstats gt, double lo, double hi)
        {
            foreach (logData ld in listBox1.SelectedItems)
            {
                // Every header with the row's test number is updated, not just the first. vrLo,
                // vrHi, qcLow and qcHi are left untouched here, while the cell edit below sets
                // them too.
                foreach (headerData h in ld.headers.Where(headers => headers.tnum == gt.tNum))
                {
                    h.llim = lo;
                    h.ftLow = lo;
                    h.ulim = hi;
                    h.ftHi = hi;
                }
            }
            // Recomputes from the rows of testSelDataGrid, not from hdata.
            updateChart(testSelDataGrid.Items.OfType<headerData>().ToList());
        }
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Copies the row's ulim and llim into both its FT and QC limit properties. Only the
            // gstats row changes; no header is written and nothing is redrawn.
            gstats gt = (gstats)this.dataGrid1.SelectedItem;

            gt.ftHiLim = gt.ulim;
            gt.ftLowLim = gt.llim;
            gt.qcHiLim = gt.ulim;
            gt.qcLowLim = gt.llim;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Copies the FT limits into the QC limits on the selected row only.
            gstats gt = (gstats)this.dataGrid1.SelectedItem;
            gt.qcHiLim = gt.ftHiLim;
            gt.qcLowLim = gt.ftLowLim;
        }


        private void DUD_ftHigh_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }
        private void Print(PrintDialog pd, System.Windows.Media.Visual v)
        {

            // Does nothing unless v is a FrameworkElement and a dialog is given.
            FrameworkElement elem = v as FrameworkElement;
            if (elem == null)
                return;

            if (pd != null)
            {
                Transform original = elem.LayoutTransform;
                PrintCapabilities cap = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);
                // The scale keeps the aspect ratio by taking the smaller of the width and height
                // ratios. An element of 1440 x 960 on an imageable area of 720 x 960 gets min(0.5,
                // 1.0) = 0.5.
                double scale = Math.Min(
                    cap.PageImageableArea.ExtentWidth / elem.ActualWidth,
                    cap.PageImageableArea.ExtentHeight / elem.ActualHeight);

                elem.LayoutTransform = new ScaleTransform(scale, scale);

                System.Windows.Size sz = new System.Windows.Size(cap.PageImageableArea.ExtentWidth,
                    cap.PageImageableArea.ExtentHeight);
                // Measuring and arranging at the page size, offset to the imageable origin,
                // applies the new transform before PrintVisual; the original LayoutTransform is
                // put back afterwards.
                elem.Measure(sz);
                elem.Arrange(new Rect(new System.Windows.Point(cap.PageImageableArea.OriginWidth, cap.PageImageableArea.OriginHeight), sz));

                pd.PrintVisual(v, "My Print");
                elem.LayoutTransform = original;
            }
        }
        private void print_Click(object sender, RoutedEventArgs e)
        {

            PrintDialog pd = new PrintDialog();
            double ph = pd.PrintableAreaHeight;
            double pw = pd.PrintableAreaWidth;
            if (pd.ShowDialog() == true)
            {
                bool localExpand = false;
                // The toolbar, splitter and expander are hidden before mainGrid is printed, and
                // shown again afterwards.
                toolBarTray2.Visibility = Visibility.Hidden;
                gridSplitter1.Visibility = Visibility.Hidden;
                statsRightExpander.IsExpanded = false;
                statsRightExpander.Visibility =Visibility.Hidden;

                // Pumps pending messages forty times, 10 ms apart (about 0.4 s), so the visibility
                // changes are processed before the grid is printed.
                for (int i = 0; i < 40; ++i)
                {
                    Forms.Application.DoEvents();
                    Thread.Sleep(10);
                }
               
                Print(pd, mainGrid); 

                toolBarTray2.Visibility = Visibility.Visible;
                // localExpand is always false, so the expander ends up collapsed whatever its
                // earlier state.
                statsRightExpander.IsExpanded = localExpand;
                statsRightExpander.Visibility= Visibility.Visible;
                gridSplitter1.Visibility = Visibility.Visible;
            }

        }

        private void dataGrid1_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Both flags are set before the cancel check, so even a cancelled edit leaves editing
            // mode and sets statDataGrid_limitChanged.
            statDataGrid_limitChanged = true;
            statDataGrid_cellEditing = false;
            if (e.EditAction == DataGridEditAction.Cancel)
                return;
           
            double lim = 0;
            int dataSetID = ((gstats)e.Row.Item).index;

            if ((string)e.Column.Header == "llim")
            {
                try
                {
                    lim = Convert.ToDouble(((System.Windows.Controls.TextBox)e.EditingElement).Text);
                }
                catch (Exception ex)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, "Limit Editing Error", MessageBoxButton.OK);
                    return;
                }
                

                // In each selected log, only the first header with the row's test number is
                // updated. The new low limit goes into ftLow, vrLo, qcLow and llim alike, so all
                // four agree afterwards.
                foreach(logData ld in listBox1.SelectedItems)
                {                   
                    List<headerData> list = new List<headerData>();
                    list = ld.headers.Where(headers => headers.tnum == ((gstats)e.Row.Item).tNum).ToList();

                    if (list.Count > 0)
                    {
                        list[0].ftLow = lim;
                        list[0].vrLo = lim;
                        list[0].qcLow = lim;
                        list[0].llim = lim;
                    }
                }


            }
            else if ((string)e.Column.Header == "ulim")
            {
                try
                {
                    lim = Convert.ToDouble(((System.Windows.Controls.TextBox)e.EditingElement).Text);
                }
                catch (Exception ex)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, "Limit Editing Error", MessageBoxButton.OK);
                    return;
                }


                // Same rule for the high limit: ftHi, vrHi, qcHi and ulim of the first matching
                // header per log.
                foreach (logData ld in listBox1.SelectedItems)
                {
                    List<headerData> list = new List<headerData>();
                    list = ld.headers.Where(headers => headers.tnum == ((gstats)e.Row.Item).tNum).ToList();

                    if (list.Count > 0)
                    {
                        list[0].ftHi = lim;
                        list[0].vrHi = lim;
                        list[0].qcHi = lim;
                        list[0].ulim = lim;
                    }
                }
                // Items.Refresh can throw while the grid is still inside its edit transaction, so
                // any exception here is swallowed. Only the ulim branch refreshes dataGrid1.
                try
                {
                    this.dataGrid1.Items.Refresh();
                }
                catch (Exception)
                {
                }

            }
        }

        private void dataGrid1_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Paired with dataGrid1_CellEditEnding, which clears this flag.
            statDataGrid_cellEditing = true;
           
        }
    }
}
