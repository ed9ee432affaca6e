/*
 * Handles the chart window's toolbar buttons and context-menu items: switching the chart type,
 * choosing between zoom-to-data and zoom-to-limits, zooming in and out, exporting the chart as
 * PNG, printing, copying to the clipboard, and stepping through the test selection grid. The chart
 * type lives in the integer chartType, where 1 is line, 2 is histogram, 3 is scatter, 4 is
 * X-versus-Y and 5 is delta, and the axis mode lives in zoomToLimits. Handlers change these, clear
 * or set Minimum and Maximum on the axes lx and ly, and then redraw through updateChartSel(chart1,
 * true, ...), passing NaN for any limit pair they leave unset. Toolbar click handlers first set
 * the toggle buttons so that only one stays checked, then forward to the matching menu handler
 * with null event args.
 */
namespace galmeTec {
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls.DataVisualization.Charting;
    using Microsoft.Win32;
    using System.Windows.Threading;
    using System.Printing;

    /// <summary>
    /// chartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class chartWindow : Window {

        private void chartHistoCM_Checked(object sender, RoutedEventArgs e) {
        
        }

        /// <summary>
        /// Has three paths. Coming from delta (5), it clears both axes and forces zoom-to-data.
        /// Coming from any other type, it keeps the current Y range and passes it as the first
        /// limit pair. If the chart is already a histogram, it only redraws.
        /// </summary>
        private void chartHistoCM_Clicked(object sender, RoutedEventArgs e) {
            if( chartType == 5) {
                // 重置图形
                chartType = 2;

                // If clearing in this order throws, the catch clears the same two bounds in the
                // opposite order. The exception is swallowed either way.
                try {
                    lx.Minimum = null;
                    lx.Maximum = null;
                } catch ( Exception ) {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }
                try {
                    ly.Minimum = null;
                    ly.Maximum = null;
                } catch ( Exception ) {
                    ly.Maximum = null;
                    ly.Minimum = null;
                }

                TB_chartHisto.IsChecked = true;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;

                // Delta mode leaves the axes cleared, so the zoom toggles and the flag are put
                // back to zoom-to-data to match.
                TB_zoomToLimits.IsChecked = false;
                TB_zoomToData.IsChecked = true;
                zoomToLimits = false;

                updateChartSel(chart1, true);
                return;
            }
            if(chartType != 2) { // 如果图表类型改变
                chartType = 2;
                // 保存当前Y轴范围
                double tLLim = (double)ly.ActualMinimum;
                double tULim = (double)ly.ActualMaximum;
                // 重置缩放
                ly.Minimum = null;
                ly.Maximum = null;

                TB_chartHisto.IsChecked = true;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                // 更新图表
                updateChartSel(chart1, true, tLLim, tULim, double.NaN, double.NaN);
            } else {
                chartType = 2;
                updateChartSel(chart1, true);
            }
        }

        /// <summary>
        /// When leaving the histogram, the histogram's X range is carried over as the second limit
        /// pair. From any other type the chart only redraws, which also applies a zoom mode that
        /// may have changed.
        /// </summary>
        private void chartLineCM_Clicked(object sender, RoutedEventArgs e) {
            if(chartType == 2) {
                double tempLimLX;
                double tempLimUX;
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;
                chartType = 1;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = true;
                TB_chartScatter.IsChecked = false;
                // 更新图表
                updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLX, tempLimUX);
            } else {
                chartType = 1;
                // also update no matter what because the zoom type might have changed
                updateChartSel(chart1, true);
                // force an update of the chart
            }
        }

        /// <summary>
        /// Unlike the sibling handlers, this one sets the toolbar toggles itself before branching.
        /// From the histogram it carries the X range over as the second limit pair. Otherwise it
        /// switches to zoom-to-data and clears the selection overlay. It then redraws using the
        /// llim/ulim of the first grid row. If the grid is empty, only the cursor changes.
        /// </summary>
        private void chartScatterCM_Clicked(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;
            if( chartType == 2) {
                double tempLimLX;
                double tempLimUX;
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;
                chartType = 3;

                // required to update the X axis
                updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLX, tempLimUX);
            } else {
                chartType = 3;
                // to switch to zoom all...
                zoomToLimits = false;

                // Needs the chart template to be applied and to contain a Canvas named
                // ChartSelectCanvas. Otherwise the cast result is null and the next line throws.
                Canvas cs = ((Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1));
                cs.Children.Clear();
                // 清域
                this.Cursor = Cursors.Wait;
                // 等


                headerData ad = testSelDataGrid.Items.Count > 0 ? (headerData)testSelDataGrid.Items[0] : null;
                if(ad != null) {

                    // With a single row, all axis bounds are cleared. With two or more rows, an
                    // extra plain redraw runs first. Both cases then get the final redraw with the
                    // first row's llim/ulim.
                    if(testSelDataGrid.Items.Count < 2) { // use all...
                        lx.Minimum = null;
                        lx.Maximum = null;
                        ly.Minimum = null;
                        ly.Maximum = null;
                    } else {
                        updateChartSel(chart1, true);
                    }

                    updateChartSel(chart1, true, double.NaN, double.NaN, ad.llim, ad.ulim);
                }
                this.Cursor = Cursors.Arrow;
                // 复位光标
            }
        }

        /// <summary>
        /// X-versus-Y (type 4) follows the same steps as the line switch. It leaves the three
        /// toggles unchecked here, and TB_chartXvY_Click checks its own button.
        /// </summary>
        private void chartCMXVY_clicked(object sender, RoutedEventArgs e) {
            if(chartType == 2) {
                double tempLimLX;
                double tempLimUX;
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;
                lx.Minimum = null;
                lx.Maximum = null;
                chartType = 4;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                // 更新图表
                updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLX, tempLimUX);
            } else {
                chartType = 4;
                // also update no matter what because the zoom type might have changed
                updateChartSel(chart1, true);
                // force an update of the chart
            }
        }

        /// <summary>
        /// Delta (type 5) clears both axes when coming from the histogram and redraws without any
        /// limit pair, so the chart falls back to the data range.
        /// </summary>
        private void chartDelta_clicked(object sender, RoutedEventArgs e) {
            if(chartType == 2) {
                double tempLimLX;
                double tempLimUX;
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;
                try {
                    lx.Minimum = null;
                    lx.Maximum = null;
                } catch ( Exception ) {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }
                try {
                    ly.Minimum = null;
                    ly.Maximum = null;
                } catch ( Exception ) {
                    ly.Maximum = null;
                    ly.Minimum = null;
                }
                chartType = 5;
                TB_chartHisto.IsChecked = false;
                TB_charTLine.IsChecked = false;
                TB_chartScatter.IsChecked = false;
                // 更新图表
                updateChartSel(chart1, true);
            } else {
                chartType = 5;
                // also update no matter what because the zoom type might have changed
                updateChartSel(chart1, true);
                // force an update of the chart
            }
        }

        /// <summary>
        /// Keeps the two zoom toggles mutually exclusive before delegating to the menu handler.
        /// </summary>
        private void TB_zoomToData_Click(object sender, RoutedEventArgs e) {
            TB_zoomToData.IsChecked = true;
            TB_zoomToLimits.IsChecked = false;
            zoomToDataCM_Clicked(sender, null);
        }

        private void TB_zoomToLimits_Click(object sender, RoutedEventArgs e) {
            TB_zoomToData.IsChecked = false;
            TB_zoomToLimits.IsChecked = true;
            zoomToLimitsCM_Clicked(sender, null);
        }

        /// <summary>
        /// Clearing all four bounds lets the axes size themselves from the plotted data on the
        /// redraw.
        /// </summary>
        private void zoomToDataCM_Clicked(object sender, RoutedEventArgs e) {
            // switch mode
            zoomToLimits = false;
            // update the axis...

            lx.Minimum = null;
            lx.Maximum = null;
            ly.Minimum = null;
            ly.Maximum = null;

            updateChartSel(chart1, true);
        }

        /// <summary>
        /// Zooms to the first grid row's ftLow/ftHi. For line and scatter (1, 3) these set the Y
        /// range. For the histogram (2) they set the X range. Other types only get the selection
        /// overlay cleared. An empty grid redraws with no limits at all.
        /// </summary>
        private void zoomToLimitsCM_Clicked(object sender, RoutedEventArgs e) {
            // switch mode
            zoomToLimits = true;
            Canvas cs = ((Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1));
            cs.Children.Clear();
            this.Cursor = Cursors.Wait;

            // zoomToLimits was just set true, so this test depends only on the grid having rows.
            if(zoomToLimits && testSelDataGrid.Items.Count > 0) {
                headerData ad = (headerData)testSelDataGrid.Items[0];
                if(ad != null) {

                    if(chartType == 1 || chartType == 3) {


                        if(testSelDataGrid.Items.Count < 2) { // use all...

                            // Normal order pads both ends by 8% of the span. For example, ftLow 1
                            // and ftHi 3 give a delta of 0.16, so Y runs from 0.84 to 3.16.
                            if(ad.ftLow < ad.ftHi) {
                                // ok to zoom as usual...
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;

                                double delta = (ad.ftHi - ad.ftLow) * 0.08;
                                ly.Minimum = ad.ftLow - delta;
                                ly.Maximum = ad.ftHi + delta;
                            } else {
                                // common issue with flipped axis.
                                //remove all zooms
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                // add little room for score...
                                double delta = (ad.ftLow - ad.ftHi) * 0.15;
                                ly.Minimum = ad.ftHi;
                                ly.Maximum = ad.ftLow;

                            }
                        } else {
                            // need to update chart... (need ll/ul to explode)
                            updateChartSel(chart1, true);
                        }
                        // Runs for both the single-row and multi-row cases and passes the row
                        // limits as the second pair.
                        updateChartSel(chart1, true, double.NaN, double.NaN, ad.ftLow, ad.ftHi);


                    } else if(chartType == 2) {


                        // Histogram version of the same padding, applied to X. For example, ftLow
                        // 10 and ftHi 20 give X from 9.2 to 20.8.
                        if(testSelDataGrid.Items.Count < 2) { // use all....
                            if(ad.ftLow < ad.ftHi) {


                                // ok to zoom as usual...
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;

                                double delta = (ad.ftHi - ad.ftLow) * 0.08;
                                lx.Minimum = ad.ftLow - delta;
                                lx.Maximum = ad.ftHi + delta;
                            } else {


                                // common issue with flipped axis.
                                //remove all zooms
                                lx.Minimum = null;
                                lx.Maximum = null;
                                ly.Minimum = null;
                                ly.Maximum = null;
                                // add little room for score...
                                double delta = (ad.ftLow - ad.ftHi) * 0.15;
                                lx.Minimum = ad.ftHi;
                                lx.Maximum = ad.ftLow;
                            }
                            // Only the single-row histogram path gets a redraw with the row
                            // limits, and here they go in the first pair. With several rows the
                            // chart redraws without limits.
                            updateChartSel(chart1, true, ad.ftLow, ad.ftHi, double.NaN, double.NaN);
                        } else {


                            // need to update chart... (need ll/ul to explode)
                            updateChartSel(chart1, true);
                        }
                    }
                }
            } else {
                updateChartSel(chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);
            }

            this.Cursor = Cursors.Arrow;

        }

        private void zoomOutCM_Clicked(object sender, RoutedEventArgs e) {

        }
        /// <summary>
        /// Renders gridChartContainer at its current size, truncated to whole pixels at 96 dpi.
        /// This happens before the dialog opens, so the image shows the chart as it was at the
        /// click. FileMode.Create overwrites an existing file.
        /// </summary>
        private void chartCM_saveToPNG(object sender, RoutedEventArgs e) {
            // convert the restuting image..
            RenderTargetBitmap renderbmp = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96.0, 96.0, PixelFormats.Pbgra32);
            renderbmp.Render(gridChartContainer);

            // create a file save dialog
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = "*.png";
            sfd.Filter = "PNG Bitmap (*.png)|*.png";
            // The default file name is the chart title's text form.
            sfd.FileName = chart1.Title.ToString();
            if(sfd.ShowDialog() == true) {
                // create the stream, and save the image
                using(FileStream outStream = new FileStream(sfd.FileName, FileMode.Create)) {
                    //convert the chart image to PNG format
                    PngBitmapEncoder enc = new PngBitmapEncoder();
                    // add the Chart's render details
                    enc.Frames.Add(BitmapFrame.Create(renderbmp));
                    //write the file out to the stream
                    enc.Save(outStream);
                }
            }
        }

        /// <summary>
        /// Prints the container visual as laid out on screen, with no scaling to the page.
        /// </summary>
        private void chartCM_printChart(object sender, RoutedEventArgs e) {
            PrintDialog pd = new PrintDialog();
            if(pd.ShowDialog() == true) {
                pd.PrintVisual(this.gridChartContainer, "printing chart");
            }
        }
        /// <summary>
        /// Brings flowDoc2 into view before rendering. The clipboard is cleared and then given the
        /// bitmap of the chart container.
        /// </summary>
        private void chartCM_copyChart(object sender, RoutedEventArgs e) {
            flowDoc2.BringIntoView();
            // convert the restuting image..
            RenderTargetBitmap renderbmp = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96.0, 96.0, PixelFormats.Pbgra32);
            renderbmp.Render(gridChartContainer);

            System.Windows.Clipboard.Clear();
            if(renderbmp != null)
                System.Windows.Clipboard.SetImage(renderbmp);
        }

        private void chartHeaderRename_Click(object sender, RoutedEventArgs e) {
            textBoxDialog dlg = new textBoxDialog("Enter New Chart Title");
            textBlock1.Text = dlg.ShowMe();
        }

        private void button16_Click(object sender, RoutedEventArgs e) {
            // Uses the application-level grid, not this window's testSelDataGrid. When index 0 or
            // nothing (-1) is selected, the selection does not change.
            DataGrid theGrid = ((App)App.Current).testSelDataGrid;
            //smart scroll here...
            if(theGrid.SelectedIndex > 0) {
                theGrid.SelectedIndex = theGrid.SelectedIndex - 1;
            }
        }

        private void button17_Click(object sender, RoutedEventArgs e) {
            DataGrid theGrid = ((App)App.Current).testSelDataGrid;
            //smart scroll here...
            if(theGrid.SelectedIndex < theGrid.Items.Count - 1) { //-1=last item being selected already
                theGrid.SelectedIndex = theGrid.SelectedIndex + 1;
            }
        }

        private void button5_Click_1(object sender, RoutedEventArgs e) {
            chartZoomOut();
        }

        private void button7_Click(object sender, RoutedEventArgs e) {
            chartZoomIn();
        }
        /// <summary>
        /// Forces zoom-window selection mode: it sets the zoom flags, unchecks the select and pan
        /// toggles, and raises the plot area's Z-index to 5.
        /// </summary>
        private void button15_Click_1(object sender, RoutedEventArgs e) {
            // force mode change - this is a mega hack...
            zoomWindow = true;
            zoomWaferMapMode = true;
            zoomSelectPart_BT.IsChecked = false;
            // panModeChanging is true only while the pan toggle is being unchecked, so any code
            // reacting to that change sees the flag set.
            panModeChanging = true;
            panChart_BT.IsChecked = false;
            panModeChanging = false;
            chartCtrlDown = true;

            Grid pao = ((Grid)chart1.Template.FindName("PlotArea", chart1));
            Panel.SetZIndex(pao, 5);
        }
        private void pan_Click(object sender, RoutedEventArgs e) {
        }

        private void TB_wMapBin_Click(object sender, RoutedEventArgs e) {
        }

        private void TB_wMapPF_Click(object sender, RoutedEventArgs e) {
        }
        private void TB_wMapTest_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// For the histogram, X shrinks by 30% of the span at each end. For example, 0..100 becomes
        /// 30..70, which goes to the four-argument overload. For other types, X bounds are cleared
        /// and Y shrinks the same way. For example, 0..10 becomes 3..7, passed as the second pair.
        /// </summary>
        private void chartZoomIn() {
            double tempLimLX;
            double tempLimLY;
            double tempLimUX;
            double tempLimUY;


            // 放大XY
            if(chartType == 2) {
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;

                tempLimUX = tempLimUX - (tempLimUX - (double)lx.ActualMinimum) * 0.3;
                // Uses lx.ActualMaximum rather than the already-changed tempLimUX, so both ends
                // are measured from the original span.
                tempLimLX = tempLimLX + ((double)lx.ActualMaximum - tempLimLX) * 0.3;
                
                updateChartSel(chart1, true, tempLimLX, tempLimUX);
                // 更新图表
                return;
            }

            // 更新情节，因为影响总的最小值/最大值
            lx.Minimum = null;
            lx.Maximum = null;



            // X was just cleared, but Y is read from its current actual range, so repeated
            // zoom-ins keep narrowing Y.
            tempLimLY = (double)ly.ActualMinimum;
            tempLimUY = (double)ly.ActualMaximum;

            // 因为Y的变化而不是X，它是对称的
            tempLimUY = tempLimUY - (tempLimUY - (double)ly.ActualMinimum) * 0.3;
            tempLimLY = tempLimLY + ((double)ly.ActualMaximum - tempLimLY) * 0.3;


            updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLY, tempLimUY);
            // 更新图表
        }
        /// <summary>
        /// Widens by 50% of the span at each end, so 0..100 becomes -50..150. For the histogram
        /// this goes straight to the four-argument overload and returns.
        /// </summary>
        private void chartZoomOut() {
            double tempLimLX;
            double tempLimLY;
            double tempLimUX;
            double tempLimUY;

            //缩小XY
            if(chartType == 2) {
                //do it relative to the data range to have min and max
                tempLimLX = (double)lx.ActualMinimum;
                tempLimUX = (double)lx.ActualMaximum;

                tempLimUX = tempLimUX + (tempLimUX - (double)lx.ActualMinimum) * 0.5;
                tempLimLX = tempLimLX - ((double)lx.ActualMaximum - tempLimLX) * 0.5;

                updateChartSel(chart1, true, tempLimLX, tempLimUX);

                return;
            }

            //do it relative to the data range to have min and max
            tempLimLX = (double)lx.ActualMinimum;
            tempLimUX = (double)lx.ActualMaximum;

            // As in zoom-in, each end is computed from the axis values, not from the other updated
            // temp.
            tempLimUX = tempLimUX + (tempLimUX - (double)lx.ActualMinimum) * 0.5;
            tempLimLX = tempLimLX - ((double)lx.ActualMaximum - tempLimLX) * 0.5;



            //加宽 if needed.
            lx.Minimum = null;
            lx.Maximum = null;
            // After the bounds are cleared, a widened end is applied only if it lies inside the
            // actual range then read. For example, if that range is 0..100, the widened -50 and
            // 150 are both dropped.
            if(tempLimLX > (double)lx.ActualMinimum)
                lx.Minimum = tempLimLX;
            if(tempLimUX < (double)lx.ActualMaximum)
                lx.Maximum = tempLimUX;

            tempLimLY = (double)ly.ActualMinimum;
            tempLimUY = (double)ly.ActualMaximum;

            // Y is widened by half its span at each end and passed as the second limit pair. For
            // example, 2..6 becomes 0..8.
            tempLimUY = tempLimUY + (tempLimUY - (double)ly.ActualMinimum) * 0.5;
            tempLimLY = tempLimLY - ((double)ly.ActualMaximum - tempLimLY) * 0.5;


            updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLY, tempLimUY);
        }

        /// <summary>
        /// Redraws by re-running the selection-changed handler, with the window as sender and null
        /// args.
        /// </summary>
        private void refreshChart_Click(object sender, RoutedEventArgs e) {
            testSelDataGrid_SelectionChanged(this, null);
        }

        /// <summary>
        /// Each chart-type toolbar handler checks only its own button among the five, then calls
        /// the matching menu handler.
        /// </summary>
        private void TB_chartXvY_Click(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = true;
            TB_chartDelta.IsChecked = false;
            chartCMXVY_clicked(sender, null);
        }


        private void TB_chartDelta_Click(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = true;

            // Matches the delta handler, which clears both axes, by showing and setting
            // zoom-to-data mode.
            TB_zoomToLimits.IsChecked = false;
            TB_zoomToData.IsChecked = true;
            zoomToLimits = false;

            chartDelta_clicked(sender, null);
        }

        private void TB_chartHisto_Click(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = true;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartHistoCM_Clicked(sender, null);
        }

        private void TB_chartLine_Click(object sender, RoutedEventArgs e) {
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = true;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartLineCM_Clicked(sender, null);
        }
    }
}
