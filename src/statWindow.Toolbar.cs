/*
 * Toolbar and context-menu handlers for the statistics chart: they switch the chart kind, zoom,
 * step through tests, and export the plotted area. The kind is kept as a numeric code in
 * chartType, with 2 set by the histogram handler and 5 by the delta handler. Switching kinds
 * usually captures the current span from lx or ly, nulls their Minimum and Maximum, and passes the
 * span to updateChartSel so the new chart opens on the same range. Toolbar buttons sync their own
 * toggle states, clear gt, and then call the matching context-menu handler, passing null for the
 * event args, which those handlers never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.DataVisualization.Charting;
using Microsoft.Win32;

using System.IO;
using System.Windows.Media.Imaging;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for statWindow.xaml
    /// </summary>
	public partial class statWindow : Window
    {
        private void chartHistoCM_Checked(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Picks one of three paths by the previous chartType. Leaving the delta chart resets
        /// bounds on both lx and ly and turns on zoom-to-data. Leaving any other non-histogram kind
        /// carries ly's current span over as the first limit pair. Staying on the histogram only
        /// refreshes.
        /// </summary>
        private void chartHistoCM_Clicked(object sender, RoutedEventArgs e)
        {
            // Coming from the delta chart, no span is carried over, so the toolbar also goes back
            // to zoom-to-data and zoomToLimits is cleared to match.
            if(chartType == 5) // delta chart set back to histo
            {
                chartType = 2;
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch (Exception) { lx.Maximum = null; lx.Minimum = null; }

                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;
                }
                catch (Exception) { ly.Maximum = null; ly.Minimum = null; }

                TB_chartHisto.IsChecked = true;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                TB_zoomToLimits.IsChecked = false;
                TB_zoomToData.IsChecked = true;
                zoomToLimits = false;
                updateChartSel(chart1, true);
            }
            else if(chartType != 2)
            {
                chartType = 2;
                
                // The span is read before Minimum and Maximum are nulled. It is passed in the
                // first pair of limit arguments, which is the pair the histogram path in
                // zoomToLimitsCM_Clicked also fills from lx.
                double llim = (double)ly.ActualMinimum;
                double ulim = (double)ly.ActualMaximum;
                ly.Minimum = null;
                ly.Maximum = null ;
               
                TB_chartHisto.IsChecked = true;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                updateChartSel(chart1, true, llim, ulim, double.NaN, double.NaN );
            }
            else
            {

                chartType = 2;
                updateChartSel(chart1, true);
            
            }
        }

        /// <summary>
        /// Switching from a histogram moves the span it showed on lx into the last limit pair. For
        /// line and scatter charts, zoomToLimitsCM_Clicked fills that same pair from ly. For
        /// example, a histogram spanning 4.0 to 6.0 opens as a line chart with 4.0 and 6.0 as the
        /// last two arguments.
        /// </summary>
        private void chartLineCM_Clicked(object sender, RoutedEventArgs e)
        {
            if (chartType == 2 ) /* convert from histo */
            {
                double llim =  (double)lx.ActualMinimum;
                double ulim =  (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;
                chartType = 1;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = true;
                TB_chartScatter.IsChecked = false;
                updateChartSel(chart1, true, double.NaN, double.NaN, llim, ulim);
 
            }
            else
            { chartType = 1;
                updateChartSel(chart1, true);
            
            }
        }

        /// <summary>
        /// Unlike the line handler, this one sets the three toolbar toggles first on both paths.
        /// When the chart was not a histogram, it clears the selection canvas and applies the first
        /// selected test's llim and ulim as the limit pair.
        /// </summary>
        private void chartScatterCM_Clicked(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;

            if (chartType == 2)
            {
                double llim = (double)lx.ActualMinimum;
                double ulim = (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;

                chartType = 3;
                updateChartSel(chart1, true, double.NaN, double.NaN, llim, ulim);
 
            }
            else
            {
                chartType = 3;
                zoomToLimits = false;
                // Any drawn selection shapes on the template's ChartSelectCanvas are removed
                // before the redraw, so a stale selection rectangle is not left over the new
                // scatter plot.
                Canvas selCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                selCanvas.Children.Clear();
                this.Cursor = Cursors.Wait;
                // Only the first row of testSelDataGrid supplies the limits. With an empty grid,
                // nothing is redrawn, and the cursor just flips to Wait and back.
                headerData hd = testSelDataGrid.Items.Count > 0 ? (headerData)testSelDataGrid.Items[0] : null;
                if (hd != null)
                {
                    // scatter chart will show zoom to limits but check if multiple tests are sel on yes.
                    if (testSelDataGrid.Items.Count < 2)
                    {
                        lx.Minimum = null;
                        lx.Maximum = null;
                        ly.Minimum = null;
                        ly.Maximum = null;
                    }
                    else
                    {
                        // With several tests selected, a plain refresh runs first, and the call
                        // below then redraws again with the first test's limits.
                        updateChartSel(chart1, true);
                    }
                    updateChartSel(chart1, true, double.NaN, double.NaN, hd.llim, hd.ulim);
                }
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Same carry-over as the line handler, but with chartType 4. All three toggles are cleared
        /// because TB_chartXvY_Click checks its own button.
        /// </summary>
        private void chartCMXVY_clicked(object sender, RoutedEventArgs e)
        {

            if (chartType == 2)
            {
                double llim = (double)lx.ActualMinimum;
                double ulim = (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;
                chartType = 4;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                updateChartSel(chart1, true, double.NaN, double.NaN, llim, ulim);
            }
            else
            {
                chartType = 4;
                updateChartSel(chart1, true); 
            }
            
        }

        /// <summary>
        /// From a histogram, bounds on both lx and ly are nulled inside try blocks before chartType
        /// becomes 5. From any other kind, it only sets the code and refreshes. Neither path passes
        /// limits to updateChartSel.
        /// </summary>
        private void chartDelta_clicked(object sender, RoutedEventArgs e)
        {
            if (chartType == 2)
            {
                double llim = (double)lx.ActualMinimum;
                double ulim = (double)lx.ActualMaximum;
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch (Exception) { lx.Maximum = null; lx.Minimum = null; }

                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;
                }
                catch (Exception) { ly.Maximum = null; ly.Minimum = null; }

                chartType = 5;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                updateChartSel(chart1, true);
            }
            else 
            { 
                chartType = 5;
                updateChartSel(chart1, true); 
            }
        }

        /// <summary>
        /// Makes zoom-to-data and zoom-to-limits act as a mutually exclusive pair on the toolbar.
        /// It then runs the context-menu handler, which does the work.
        /// </summary>
        private void TB_zoomToData_Click(object sender, RoutedEventArgs e)
        {
            TB_zoomToData.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            gt.Clear();
            zoomToDataCM_Clicked(sender, null);
        }

        private void TB_zoomToLimits_Click(object sender, RoutedEventArgs e)
        {

            TB_zoomToData.IsChecked = false;
            TB_zoomToLimits.IsChecked = true;
            gt.Clear();
            zoomToLimitsCM_Clicked(sender, null);
        }
        /// <summary>
        /// Nulls every bound on lx and ly and redraws with no limits, leaving the range to
        /// updateChartSel and the data.
        /// </summary>
        private void zoomToDataCM_Clicked(object sender, RoutedEventArgs e)
        {
            zoomToLimits = false;

            lx.Minimum = null;
            lx.Maximum = null;
            ly.Minimum = null;
            ly.Maximum = null;
            gt.Clear();
            updateChartSel(chart1, true);
        }

        /// <summary>
        /// Sets fixed bounds from the first selected test's ftLow and ftHi. Line and scatter charts
        /// (codes 1 and 3) get them on ly, while the histogram (code 2) gets them on lx. Other
        /// codes, or an empty test grid, fall to a redraw with four NaN limits.
        /// </summary>
        private void zoomToLimitsCM_Clicked(object sender, RoutedEventArgs e)
        {
            zoomToLimits = true;
            Canvas selCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            selCanvas.Children.Clear();
            this.Cursor = Cursors.Wait;
            if (zoomToLimits && testSelDataGrid.Items.Count > 0)
            {
                headerData hd = (headerData)testSelDataGrid.Items[0];
                if (hd != null)
                {
                    if (chartType == 1 || chartType == 3)
                    {
                        // Bounds are set directly only when a single test is selected. With more
                        // than one, a plain refresh runs instead.
                        if (testSelDataGrid.Items.Count < 2){
                            if(hd.ftLow < hd.ftHi) {lx.Minimum = null; lx.Maximum = null; ly.Minimum = null; ly.Maximum = null;
                                // The limit span is padded by 8% on each side. For example, ftLow
                                // 10 and ftHi 20 give a pad of 0.8 and bounds of 9.2 to 20.8.
                                double pad = (hd.ftHi - hd.ftLow) * 0.08;
                                ly.Minimum = hd.ftLow - pad;
                                ly.Maximum = hd.ftHi + pad;
                            } 
                            else // EWMA
                            { lx.Minimum = null; lx.Maximum = null; ly.Minimum = null; ly.Maximum = null;
                                double pad = (hd.ftLow-hd.ftHi) * 0.15;
                                
                                // When ftLow is not below ftHi (this includes equal values), the
                                // bounds run from ftHi up to ftLow with no padding.
                                ly.Minimum = hd.ftHi;
                                ly.Maximum = hd.ftLow;
                            
                            }
                        }
                        else
                        {
                            updateChartSel(chart1, true);
                       }
                        // This runs for one or many selected tests. With many, it follows the
                        // plain refresh above.
                        updateChartSel(chart1, true, double.NaN, double.NaN, hd.ftLow, hd.ftHi);
                    }
                    else if (chartType == 2)
                    {
                        if (testSelDataGrid.Items.Count < 2)
                        {
                            if (hd.ftLow < hd.ftHi)
                            {
                                lx.Minimum = null; lx.Maximum = null; ly.Minimum = null; ly.Maximum = null;
                                double pad = (hd.ftHi - hd.ftLow) * 0.08;
                                lx.Minimum = hd.ftLow - pad;
                                lx.Maximum = hd.ftHi + pad;  
                            }
                            else // EWMA
                            {
                                lx.Minimum = null; lx.Maximum = null; ly.Minimum = null; ly.Maximum = null;
                                double pad = (hd.ftLow - hd.ftHi) * 0.15;
                                lx.Minimum = hd.ftHi;
                                lx.Maximum = hd.ftLow;
                            }
                            // Here the limits go in the first pair, the histogram slot. With
                            // several tests, the histogram gets only a plain refresh and no
                            // limits.
                            updateChartSel(chart1, true, hd.ftLow, hd.ftHi, double.NaN, double.NaN);                        
                        }
                        else
                        {
                            updateChartSel(chart1, true);
                       
                        }
                    }

                }
            }
            else {
                updateChartSel(chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);
            }
            this.Cursor = Cursors.Arrow;
           
        }
        private void zoomOutCM_Clicked(object sender, RoutedEventArgs e)
        {
            chartZoomOut();
        }
        private void chartCM_saveToPNG(object sender, RoutedEventArgs e)
        {
            // The container is rendered at its current ActualWidth and ActualHeight, truncated to
            // whole pixels, at 96 DPI. This happens before the dialog opens, so the image shows
            // the chart as it looked when the menu item was chosen.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(gridChartContainer);

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = "*.png";
            dlg.Filter = "PNG Bitmap (*.png)|*.png";
            // The chart's title is proposed as the file name.
            dlg.FileName = chart1.Title.ToString();
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // FileMode.Create replaces an existing file of the same name after the user
                // confirms it in the dialog.
                using (FileStream file = new FileStream(dlg.FileName, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    encoder.Save(file);
                }
            }
        
        }
        private void chartCM_printChart(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
        
            Nullable<bool> print = printDialog.ShowDialog();
            if (print == true)
            {
                 // Prints the live gridChartContainer visual, not the bitmap used for saving and
                 // copying.
                 printDialog.PrintVisual(gridChartContainer, "printing chart");
            }
        
        }
        private void chartCM_copyChart(object sender, RoutedEventArgs e)
        {
            // flowDoc2 is brought into view before the container is rendered into a 96 DPI bitmap
            // the size of its actual layout.
            flowDoc2.BringIntoView();
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(gridChartContainer);
            // The clipboard is emptied first, so only the new image is left on it.
            Clipboard.Clear();
            if (rtb != null)
            { 
                Clipboard.SetImage(rtb);
            }
        }

     

        private void chartHeaderRename_Click(object sender, RoutedEventArgs e)
        {
            textBoxDialog td = new textBoxDialog("Enter New Chart Title");
            // The text returned by the dialog's ShowMe replaces textBlock1's text.
            textBlock1.Text = td.ShowMe();
        }

        /// <summary>
        /// Steps rrDataGrid, which is shared through the App object, one row back and never goes
        /// past the first row. It then charts the headers of the selected log whose tnum matches
        /// the selected row's tNum.
        /// </summary>
        private void button16_Click(object sender, RoutedEventArgs e)
        {
            DataGrid rrDataGrid = ((App)Application.Current).rrDataGrid;
            if (rrDataGrid.SelectedIndex > 0){
                rrDataGrid.SelectedIndex = rrDataGrid.SelectedIndex - 1;}
            // hd and gt are cleared before the null check, so they stay empty even if no row is
            // selected.
            hd.Clear();
            gt.Clear();
            gstats gst = (gstats)rrDataGrid.SelectedItem;
            if (gst == null) return;
            List<int> tnums = new List<int>();
            List<headerData> ghd = new List<headerData>();
            // Assumes listBox1 has a selected logData. The filter keeps every header with a
            // matching test number, so one row can chart several data sets.
            ghd = ((logData)listBox1.SelectedItem).headers
                              .Where(headers => gst.tNum == headers.tnum)
                              .ToList();
            Show();
            updateChart(ghd);
        }

        /// <summary>
        /// Mirror of button16_Click. It moves one row forward and stops at the last row, so at the
        /// end it re-charts the same test.
        /// </summary>
        private void button17_Click(object sender, RoutedEventArgs e)
        {
            DataGrid rrDataGrid = ((App)Application.Current).rrDataGrid;
            if (rrDataGrid.SelectedIndex < rrDataGrid.Items.Count-1)
            {
                rrDataGrid.SelectedIndex = rrDataGrid.SelectedIndex + 1;
            }
            hd.Clear();
            gt.Clear();
            gstats gst = (gstats)rrDataGrid.SelectedItem;
            if (gst == null) return;
            List<int> tnums = new List<int>();
            List<headerData> ghd = new List<headerData>();
            ghd = ((logData)listBox1.SelectedItem).headers.Where(headers => gst.tNum == headers.tnum).ToList();
            Show();
            updateChart(ghd);
        }

       
        private void button5_Click_1(object sender, RoutedEventArgs e)
        {
           
            gt.Clear();
            chartZoomOut();
        }

        private void button7_Click(object sender, RoutedEventArgs e)
        {
           
            gt.Clear();
            chartZoomIn();

        }

        /// <summary>
        /// Puts the chart into window-zoom mode for the wafer map and unchecks the part-select and
        /// pan toggles. It then lifts the template's PlotArea grid to ZIndex 5 so it sits above the
        /// template's other panels.
        /// </summary>
        private void button15_Click_1(object sender, RoutedEventArgs e)
        {
            zoomWindow = true;
            zoomWaferMapMode = true;
            zoomSelectPart_BT.IsChecked = false;
            // panModeChanging is true only while panChart_BT is being unchecked, and is set back
            // to false right after.
            panModeChanging = true;
            panChart_BT.IsChecked = false;
            panModeChanging = false;
            chartCtrlDown = true;           
            Grid chartGrid = (Grid)chart1.Template.FindName("PlotArea", chart1);
            Panel.SetZIndex(chartGrid, 5);
        
        }

        private void pan_Click(object sender, RoutedEventArgs e)
        {
        }
        private void TB_wMapBin_Click(object sender, RoutedEventArgs e)
        {

        }

        private void TB_wMapPF_Click(object sender, RoutedEventArgs e)
        {

        }

        private void TB_wMapTest_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Narrows the view to the middle 40% of the current span by trimming 30% from each end.
        /// For example, 0 to 100 becomes 30 to 70. A histogram narrows lx through the two-limit
        /// call, and other kinds narrow ly through the last pair.
        /// </summary>
        private void chartZoomIn()
        {
            // get the bounds of the data points, then set bounds to zoom
            double ulim, llim, ulimx, llimx;
            if(chartType == 2)
            {
                llimx = (double)lx.ActualMinimum + ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.3;
                ulimx = (double)lx.ActualMaximum - ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.3;

                updateChartSel(chart1, true, llimx,ulimx);
            }
            else
            {            
               // FIND MIN MAX
                lx.Minimum = null;
                lx.Maximum = null;

                llim = (double)ly.ActualMinimum + ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.3;
                ulim = (double)ly.ActualMaximum - ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.3;
               
                updateChartSel(chart1, true, double.NaN, double.NaN, llim, ulim);
            }

        }
        /// <summary>
        /// Widens the span by half of itself on each side, so 0 to 100 becomes -50 to 150, which is
        /// twice the width.
        /// </summary>
        private void chartZoomOut()
        {
            double ulim, llim, ulimx, llimx;

            if (chartType == 2)
            {
                llimx = (double)lx.ActualMinimum - ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                ulimx = (double)lx.ActualMaximum + ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                updateChartSel(chart1, true, llimx, ulimx);
            }
            else
            {
                // The widened lx span is computed from the current actual range before the bounds
                // are nulled.
                llimx = (double)lx.ActualMinimum - ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;
                ulimx = (double)lx.ActualMaximum + ((double)lx.ActualMaximum - (double)lx.ActualMinimum) * 0.5;

                lx.Minimum = null;
                lx.Maximum = null;

                // After nulling, each widened lx bound is applied only when it lies inside the new
                // actual range on that side. The widened ly span goes to updateChartSel.
                if (llimx > lx.ActualMinimum) { lx.Minimum = llimx; }
                if (ulimx < lx.ActualMaximum) {lx.Maximum = ulimx;}
                
                llim = (double)ly.ActualMinimum - ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.5;
                ulim = (double)ly.ActualMaximum + ((double)ly.ActualMaximum - (double)ly.ActualMinimum) * 0.5;

                updateChartSel(chart1, true, double.NaN, double.NaN, llim, ulim);
            }
        }

        /// <summary>
        /// Copies each dataGrid1 row's useDataSet flag onto every hdata entry whose index equals
        /// the row's dataSetID. It then reruns the test-selection handler and redraws from hdata,
        /// so the checkboxes decide which data sets are shown. The scan compares every row with
        /// every header.
        /// </summary>
        private void refreshChart_Click(object sender, RoutedEventArgs e)
        {
            // load visible
            foreach (gstats stot in dataGrid1.Items)
            {

                foreach (headerData hd in hdata)
                {

                    if (stot.dataSetID == hd.index)
                    {

                        if (stot.useDataSet) { hd.showDataSet = true; }
                        else { hd.showDataSet = false; }
                    }
                }

            }
            // The selection handler is called directly with null event args, before updateChart,
            // so its work is done before the redraw.
            testSelDataGrid_SelectionChanged(this, null);
            updateChart(hdata);
        }

        /// <summary>
        /// Checks only the X-versus-Y toggle, including clearing the delta toggle, and clears gt
        /// before handing off to the context-menu handler.
        /// </summary>
        private void TB_chartXvY_Click(object sender, RoutedEventArgs e)
        {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = true;
            TB_chartDelta.IsChecked = false;
            gt.Clear();
            chartCMXVY_clicked(sender, null);
        }

	}
	
}
