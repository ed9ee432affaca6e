/*
 * Event handlers for a chart window's options panel, kept as part of the window class. Chart-type,
 * zoom and display settings are stored in shared fields, then redrawn through
 * testSelDataGrid_SelectionChanged, which picks axis ranges and hands them to updateChartSel. The
 * filter handlers set filtered flags on the tests and parts of every file selected in listBox1,
 * then refresh through refreshChart_Click. The stats panel handlers keep the panel's last width in
 * statsWidth so hiding and showing can restore it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Windows.Threading;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for chartWindow.xaml
    /// </summary>
    public partial class chartWindow : Window
    {
        /// <summary>
        /// Makes the chart-type toggles act as one group: only the scatter toggle stays checked. It
        /// then passes this sender and null event args to the scatter context-menu handler.
        /// </summary>
        private void TB_chartScatter_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartScatterCM_Clicked(sender, null);
            
        }

        /// <summary>
        /// Switches to zoom-select mode. It turns off wafer-map zoom and clears the pan toggle,
        /// button15 and the Ctrl flag. panModeChanging is set first, before those toggles are
        /// changed.
        /// </summary>
        private void zoomSelectPart_Click(object sender, RoutedEventArgs e)
        {
            zoomSelectPart_BT.IsChecked = true;
            zoomWaferMapMode = false;

            panModeChanging = true;
            panChart_BT.IsChecked = false;
            button15.IsChecked = false;
            chartCtrlDown = false;
            //Get the ChartPlotArea of the Chart control. 

            Grid plotArea = (Grid)chart1.Template.FindName("PlotArea", chart1);
            // A z-index of -5 draws the plot-area grid beneath the template siblings that keep the
            // default z-index of 0.
            Panel.SetZIndex(plotArea, -5);

        }
        /// <summary>
        /// Public entry that redraws the chart with the current settings. It reruns the selection
        /// handler with null event args, which that handler never reads.
        /// </summary>
        public void refreshChart(object sender)
        {
            testSelDataGrid_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Central redraw that every option handler calls. It clears any drawn selection, chooses
        /// axis ranges from zoomToLimits, chartType and the first row of testSelDataGrid, then
        /// calls updateChartSel. In the updateChartSel calls, NaN in a range slot leaves that bound
        /// for it to work out.
        /// </summary>
        private void testSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ///////////////   remove any selection rectangle on the main chart   /////////////
            Canvas selectCanvas = (Canvas)this.chart1.Template.FindName("ChartSelectCanvas", this.chart1);
            // Without the template's selection canvas, nothing is redrawn. This return comes
            // before the wait cursor is set, so the cursor is left as it was.
            if (selectCanvas == null) return;
            selectCanvas.Children.Clear();
            
            //////////////// new code for updating chart display ///////////////////////////
            this.Cursor = Cursors.Wait;
            // if zoom to limits is set, then update the axes to use the test limits as the axis range
            if (zoomToLimits && testSelDataGrid.Items.Count > 0)
            {
                // get the axis min and max for this test
                headerData hdata;
                // Only the first test row sets the limits, even when several are selected.
                hdata = (headerData)testSelDataGrid.Items[0];
                if (hdata != null)
                {
                    // Type 4 gets no limit handling here. It goes straight to updateChartSel.
                    if (chartType == 4)
                    {
                        updateChartSel(chart1, true);
                    }
                    else if ((chartType == 1) || (chartType == 3)) // line and scatter - set y axis to test limits, x axis to data range
                    {
                        
                        // Axis limits are fixed only for a single test. With two or more tests,
                        // the axes are sized by updateChartSel alone.
                        if (testSelDataGrid.Items.Count < 2)   
                        {
                            // For normal limits, the y range pads each side by 8% of the limit
                            // span. For example, ftLow 1 and ftHi 3 give a border of 0.16, so the
                            // axis runs from 0.84 to 3.16.
                            if (hdata.ftLow < hdata.ftHi)
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                // Clearing all four bounds first means no old bound is left over
                                // when the new ones are set.
                                double border = (hdata.ftHi - hdata.ftLow) * 0.08;
                                ly.Minimum = hdata.ftLow - border;
                                ly.Maximum = hdata.ftHi + border;
                            }
                            else
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                // When ftLow is not below ftHi, the axis is set to the bare values
                                // in swapped order, with no padding.
                                double border = (hdata.ftLow - hdata.ftHi )* 0.15;
                                
                                // If setting Minimum first is rejected, the catch tries again with
                                // Maximum set first.
                                try
                                {
                                    ly.Minimum = hdata.ftHi ;  // low and hi are reversed here, that's oK
                                    ly.Maximum = hdata.ftLow ;
                                }
                                catch
                                {
                                    ly.Maximum = hdata.ftLow ;
                                    ly.Minimum = hdata.ftHi ;
                                }
                                
                            }
                        }
                        else
                        {
                            updateChartSel(chart1, true);
                        }
                        // For line and scatter charts, this later call also passes the test limits
                        // in the two y slots, with the x slots left as NaN.
                        updateChartSel(chart1, true, double.NaN, double.NaN, hdata.ftLow, hdata.ftHi);
                    }
                    else if (chartType == 2) // histogram - set x axis to test limits, y axis to data range
                    {
                        if (testSelDataGrid.Items.Count < 2)
                        {
                            // The histogram puts the limits on the x axis and pads by 8% of the
                            // span. For example, ftLow 0 and ftHi 10 give an x axis from -0.8 to
                            // 10.8.
                            if (hdata.ftLow < hdata.ftHi)
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                double border = (hdata.ftHi - hdata.ftLow) * 0.08;
                                lx.Minimum = hdata.ftLow - border;
                                lx.Maximum = hdata.ftHi + border;
                            }
                            else
                            {
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                double border = (hdata.ftLow - hdata.ftHi) * 0.15;
                                lx.Minimum = hdata.ftHi;
                                lx.Maximum = hdata.ftLow;
                            }
                            // For a single test, the limits go in the x slots and the y slots are
                            // NaN.
                            updateChartSel(chart1, true, hdata.ftLow, hdata.ftHi, double.NaN, double.NaN);
                        }
                        else
                        {
                            updateChartSel(chart1, true);
                        }
                    }
                }
            }
            else            // axes auto scale to exclude 0.1% of outliers
             {
                // All four bounds are cleared so the axes can scale freely. Each pair is tried in
                // one order, then in the other if the first throws.
                selectCanvas.Children.Clear();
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
                 updateChartSel(chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);
             }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Toggles the stats panel fully. The column width is saved before the column collapses to
        /// 0 pixels, and that width is restored on show.
        /// </summary>
        private void chartStatsHide_Click(object sender, RoutedEventArgs e)
        {
            if (chartDisplay.Visibility == Visibility.Visible)
            {
                // The width is truncated to an int, so a fractional column width loses its
                // fraction.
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


        /// <summary>
        /// Collapsing leaves a 28-pixel column, wide enough to keep the expander visible. The width
        /// is saved first so Expanded can restore it.
        /// </summary>
        private void statsRightExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // The null check guards against events that fire before chartDisplay exists.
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
                chartDisplay.Visibility = Visibility.Visible;
                gridChartContainer.ColumnDefinitions[1].Width = new GridLength(statsWidth, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// The six checkbox handlers below each store one display flag, then redraw so it takes
        /// effect at once.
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
        /// The three radio buttons choose a point-drawing mode through two flags. Dynamic sets
        /// dpDynamic, none sets dpNever, and all clears both.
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
            // The bin count is read from the control's current Value and cast to int, so a
            // fractional value is truncated.
            numBins = (int)UD_numBins.Value;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        private void UD_maxDataPoints_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This handler uses the event's NewValue rather than reading the control.
            maxDataPoints = (int)e.NewValue;
            testSelDataGrid_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Down arrow runs button17_Click and Up arrow runs button16_Click, each with null event
        /// args. Other keys are ignored.
        /// </summary>
        private void ChartWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down) button17_Click(sender, null);
            else if (e.Key == Key.Up) button16_Click(sender, null);
        }

        /// <summary>
        /// Gives the stats display the same arrow-key mapping as the window.
        /// </summary>
        private void chartDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down) button17_Click(sender, null);
            else if (e.Key == Key.Up) button16_Click(sender, null);
        }

        private void flowDoc2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus that lands on the document is moved to chart1, so keyboard input goes to the
            // chart instead.
            Keyboard.Focus(chart1);
        }

        /// <summary>
        /// Flags outlier tests by z-score against each header's own mean and stdev. For example,
        /// mean 10, stdev 2 and value 16 give z = 3, which is flagged when the sigma setting is 3
        /// or less. Each run resets every flag, so earlier outlier flags are replaced rather than
        /// added to.
        /// </summary>
        private void filterOutliers_Click(object sender, RoutedEventArgs e)
        {
            statsClass stats = new statsClass();
            foreach (logData selDataFile in listBox1.SelectedItems)
            {
                foreach (headerData selHeader in selDataFile.headers)
                {
                    var selDataStats = stats.get_stats(selHeader.testdata);
                    foreach (testData3 tdata in selHeader.testdata)
                    {
                        // A stdev of 0 makes z infinite for values off the mean, so they are
                        // flagged. A value at the mean gives NaN, which fails the comparison and
                        // is left unflagged.
                        double zscore = (tdata.value - selDataStats.mean) / selDataStats.stdev;
                        double zscoreAbs = Math.Abs(zscore);
                        if (zscoreAbs >= UD_filterOutlierSigma.Value)
                        {
                            tdata.testFiltered = true;
                        }
                        else
                        {
                            tdata.testFiltered = false;
                        }
                    }
                }
            }
            refreshChart_Click(sender, null);
        }

        /// <summary>
        /// Hides failing parts: the per-test partFiltered flag and the part-level filtered flag are
        /// both set where the result is "F". Any other result clears the flag, so this replaces any
        /// earlier part filter.
        /// </summary>
        private void filterFailingParts_Click(object sender, RoutedEventArgs e)
        {
            foreach (logData selDataFile in listBox1.SelectedItems)
            {
                foreach (headerData selHeader in selDataFile.headers)
                {
                    foreach (testData3 tdata in selHeader.testdata)
                    {
                        if (tdata.partResult == "F") tdata.partFiltered = true;
                        else tdata.partFiltered = false;
                    }
                }
                foreach (partData pdata in selDataFile.pdata)
                {
                    if (pdata.result == "F") pdata.filtered = true;
                    else pdata.filtered = false;
                }
            }
            refreshChart_Click(sender, null);
        }
        /// <summary>
        /// Mirror of the failing-part filter for results of "P". Applying it replaces the
        /// failing-part filter.
        /// </summary>
        private void filterPassingParts_Click(object sender, RoutedEventArgs e)
        {
            foreach (logData selDataFile in listBox1.SelectedItems)
            {
                foreach (headerData selHeader in selDataFile.headers)
                {
                    foreach (testData3 tdata in selHeader.testdata)
                    {
                        if (tdata.partResult == "P") tdata.partFiltered = true;
                        else tdata.partFiltered = false;
                    }
                }
                foreach (partData pdata in selDataFile.pdata)
                {
                    if (pdata.result == "P") pdata.filtered = true;
                    else pdata.filtered = false;
                }
            }
            refreshChart_Click(sender, null);
        }

        /// <summary>
        /// Clears header, test and part filters on the selected files. Parts with a tCount below 1
        /// stay filtered, so parts without tests remain hidden.
        /// </summary>
        private void filtersClear_Click(object sender, RoutedEventArgs e)
        {
            foreach (logData selDataFile in listBox1.SelectedItems)
            {
                foreach (headerData selHeader in selDataFile.headers)
                {
                    selHeader.filtered = false;
                    foreach (testData3 tdata in selHeader.testdata)
                    {
                        tdata.testFiltered = false;
                    }
                }
                // Part flags on the tests are reset in a second pass over the same headers. The
                // result is the same as resetting them in the first loop.
                foreach (headerData selHeader in selDataFile.headers)
                {
                    foreach (testData3 tdata in selHeader.testdata)
                    {
                        tdata.partFiltered = false;
                    }
                }
                foreach (partData pdata in selDataFile.pdata)
                {
                    if (pdata.tCount < 1) pdata.filtered = true;
                    else pdata.filtered = false;
                }
            }
            // The refresh runs once after all selected files are reset.
            refreshChart_Click(sender, null);
        }
    }

}
