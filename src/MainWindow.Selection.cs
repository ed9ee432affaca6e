/*
 * Handles the main window's datalog opening, chart switching, zooming, export and printing, test
 * and part filtering, and part stepping. Choosing a data set in listBox1 builds the collection
 * views for its parts, tests and limits, attaches the filter predicates, shares the part and test
 * views with App, and then calls the test-grid handler so the chart or wafer map is redrawn. The
 * fields chartType, zoomToLimits and the axes lx and ly are shared by the chart handlers. Each
 * switch or zoom handler clears or fixes axis ranges before calling updateChartSel, which takes an
 * x pair and then a y pair of bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Microsoft.Win32;
using System.IO;
using galmeTec;
using System.ComponentModel;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Threading;
using LogicNP.CryptoLicensing;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Check if part contains test results.
        static bool checkTestCount(partData pd)
        {
            // A part counts as having no test results when tCount is zero or negative; such a part
            // returns true.
            if (pd.tCount < 1)
                return true;
            else
                return false;
        }

        // Process data from file
        private void openFileNoDialog(string[] fileNames)
        {
            // The busy window is shown before parsing and closed on both the success path and the
            // error path. A failure does not propagate: the exception's message becomes the
            // caption of the error box and the cursor is set back to the arrow.
            busyWindow bw = new busyWindow();
            bw.Background = cset.backGroundColor;
            bw.Show();

            bool move = true;

            if (move)
            {
                try
                {
                    // Takes the same argument list as the dialog-driven path, with the busy window
                    // passed in and false as the last flag.
                    openFile(fileNames, bw, false);

                    bw.Close();
                }
                catch (Exception x)
                {
                    MessageBox.Show("Error opening datalog file", x.Message, MessageBoxButton.OK);
                    this.Cursor = Cursors.Arrow;

                    bw.Close();
                }
            }
            else
            {
                bw.Close();
            }
        }

        // Process data from file
        private void FileMenuItem_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            // checkLicense may show its own reminder dialog when fewer than 30 days remain. The
            // licence is then loaded again here so its expiry date can be put in the window title.
            int isDemo = galmeTec.App.checkLicense();
            CryptoLicense license = new CryptoLicense("YOUR_LICENSE_VALIDATION_KEY");

            license.LicenseServiceURL = "https://license.example/LicenseService/service.asmx";
            license.StorageMode = LicenseStorageMode.IsolatedStorage;
            bool load = license.Load();
            DateTime dtNow = DateTime.Now;
            DateTime dtExp = license.DateExpires;

            // Only the date parts are subtracted, so the time of day does not matter. An expiry
            // one calendar day after today gives 1.
            TimeSpan dDiff = dtExp.Date - dtNow.Date;

            // The title is changed only when fewer than 30 days remain; otherwise it is left as it
            // is.
            if (dDiff.Days < 30)
            {
                
                // Values below 2, including 0 and negative counts after expiry, use the singular
                // "Day". For example, 1 gives "Expires in 1 Day" and 5 gives "Expires in 5 Days".
                if (dDiff.Days < 2)
                {
                    galmeTecWindow.Title = "Galmetec - License Expires in " + dDiff.Days.ToString() + " Day ";
                }
                else
                {
                    galmeTecWindow.Title = "Galmetec - License Expires in " + dDiff.Days.ToString() + " Days ";
                }
            }
            

            // The wait cursor is set and tDataGrid is cleared before the dialog opens, so both
            // happen even if the user cancels.
            this.Cursor = Cursors.Wait;

            tDataGrid.Clear();
            logData ld = new logData();
            allData ad = new allData();

            openDlg = true;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;

            dlg.DefaultExt = "*.std*";
            // The first filter entry combines the .log and .std* patterns. It is the one selected
            // when the dialog opens.
            dlg.Filter = "Datalog Files (*.log,*.std*)|*.log;*.std*|Eagle Log File (*.log)|*.log|STDF File (*.std*)|*.std*|Comma Separated (*.csv)|*.csv|Eagle Temporary File (*.$h$)|*.$h$|GalmeTec Session File (*.vfs)|*.vfs";

            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            busyWindow bw = new busyWindow();
            bw.Background = cset.backGroundColor;
            // The busy window is shown even when the dialog was cancelled, and the else branch
            // closes it straight away.
            bw.Show();

            if (result == true)
            {
                try
                {
                    openFile(dlg.FileNames, bw, false);
                    
                    bw.Close();
                }
                catch (Exception)
                {
                   // Unlike openFileNoDialog, the exception detail is not shown here; the user
                   // sees a fixed message.
                   MessageBox.Show("Error opening datalog file", "File opening error", MessageBoxButton.OK);
                   this.Cursor = Cursors.Arrow;

                    bw.Close();
                }

                
            }
            else
            {
                bw.Close();
            }
            
            this.Cursor = Cursors.Arrow;


            // Each data set's id is set to its position in logFileData, from 0 to n-1.
            // listBox1_SelectionChanged reads this id into logFileIndex, and the wafer map
            // compares that index with waferMapIndex. This loop runs after every open, including a
            // cancelled one.
            int count = 0;
            foreach (logData ld1 in logFileData)
            {
                ld1.id = count;
                count++;
            }
        }
        

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void testNameCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void partNumCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void chartZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Renders the canvas to a PNG file at its set Width and Height. Nothing is written when
        /// path is null.
        /// </summary>
        public void ExportToPng(Uri path, Canvas surface)
        {
            if (path == null) return;

            // Save current canvas transform
            Transform transform = surface.LayoutTransform;
            // reset current transform (in case it is scaled or rotated)
            surface.LayoutTransform = null;

            // Get the size of canvas
            Size size = new Size(surface.Width, surface.Height);
            // Measure and arrange the surface
            // VERY IMPORTANT
            surface.Measure(size);
            // The layout transform is cleared before measuring and arranging at the canvas's own
            // size, so the rendered bitmap is neither scaled nor rotated. The saved transform is
            // put back after the file is written.
            surface.Arrange(new Rect(size));

            // Create a render bitmap and push the surface to it
            RenderTargetBitmap renderBitmap =
                new RenderTargetBitmap(
                    (int)size.Width,
                    (int)size.Height,
                    96d,
                    96d,
                    PixelFormats.Pbgra32);
            // At 96 dpi one pixel equals one device-independent unit, so a 400 by 300 canvas gives
            // a 400 by 300 pixel image. FileMode.Create overwrites any existing file at that path.
            renderBitmap.Render(surface);

            // Create a file stream for saving image
            using (FileStream outStream = new FileStream(path.LocalPath, FileMode.Create))
            {
                // Use png encoder for our data
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // push the rendered bitmap to it
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                // save the data to the stream
                encoder.Save(outStream);
            }

            // Restore previously saved layout
            surface.LayoutTransform = transform;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Prints gridChart as a visual, only when the user confirms the print dialog.
            PrintDialog printDlg = new PrintDialog();
            Nullable<bool> ret=printDlg.ShowDialog();

            if (ret == true)
            {
                printDlg.PrintVisual(this.gridChart, "printing chart");
            }

            

        }

        private void chartSaveBTN_Click(object sender, RoutedEventArgs e)
        {
            // A fresh headerData is used as a fallback. If the selected row is not a headerData,
            // the cast throws and tnum is set to "-1", so the check below skips saving. If nothing
            // is selected, the method returns at the null check.
            headerData hd = new headerData();
            try
            {
                hd = (headerData)testSelDataGrid.SelectedItem;
            }
            catch (InvalidCastException)
            {
                hd.tnum = "-1";
            }
            if (hd == null) return;

            // Make sure chart exists
            if (Convert.ToDouble(hd.tnum) >= 0)
            {
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.gridChart.ActualWidth, (int)this.gridChart.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                rtb.Render(gridChart);
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                dlg.DefaultExt = "*.png";
                dlg.Filter = "PNG Bitmap (*.png)|*.png";

                // The proposed file name is the selected test's name.
                dlg.FileName = hd.tName;

                Nullable<bool> result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    using (FileStream outStream = new FileStream(dlg.FileName, FileMode.Create))
                    {
                        // Use png encoder for our data
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        // push the rendered bitmap to it
                        encoder.Frames.Add(BitmapFrame.Create(rtb));
                        // save the data to the stream
                        encoder.Save(outStream);
                    }
                }
            }
        }

        private void numBinsTB_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void xChartMinTB_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void xChartMaxTB_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void setXChartMinBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void setXChartMaxBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
        }

        private void LineSeries_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int idx = 0;
            LineSeries l = sender as LineSeries;
            DataPoint dp = l.SelectedItem as DataPoint;

        }

        private void numBinsTB_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void numBinsTB_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void chart1_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void chartUpBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void chartDownBTN_Click(object sender, RoutedEventArgs e)
        {
        }

        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void chartHistoCM_Clicked(object sender, RoutedEventArgs e)
        {
            // The toolbar toggles are set so that only the histogram button is checked, whatever
            // the previous chart type was.
            TB_chartHisto.IsChecked = true;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;

            // Coming from chart type 5, both axes lose their intervals and fixed ranges. The zoom
            // toggles switch to zoom-to-data, and the histogram is redrawn with automatic ranges.
            if (chartType == 5)
            {
                chartType = 2;
                lx.Interval = null;
                ly.Interval = null;
                // If clearing Minimum and then Maximum throws, the catch clears them again in the
                // reverse order.
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch (Exception ex)
                {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }
                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;

                }
                catch (Exception ex)
                {
                    ly.Maximum = null;
                    ly.Minimum = null;

                }

                TB_zoomToLimits.IsChecked = false;
                TB_zoomToData.IsChecked = true;

                zoomToLimits = false;

                updateChartSel(chart1, true);

            }
            else if (chartType != 2)
            {
                // Coming from another type, such as the line chart (1), the value range shown on
                // the y axis becomes the histogram's x range. For example, a line chart showing
                // 0.5 to 1.5 gives a histogram from 0.5 to 1.5. ly's fixed bounds are cleared
                // first, so only the values passed in fix the new x axis.
                chartType = 2;

                double xmin = (double)ly.ActualMinimum;
                double xmax = (double)ly.ActualMaximum;

                ly.Minimum = null;
                ly.Maximum = null;

                lx.Interval = null;
                ly.Interval = null;

                updateChartSel(chart1, true, xmin, xmax, double.NaN, double.NaN);

            }
            else
            {
                // Already a histogram, so it is only redrawn.
                chartType = 2;
                updateChartSel(chart1, true);

            }

            


        }

        private void chartLineCM_Clicked(object sender, RoutedEventArgs e)
        {
            // The toolbar toggles are set so that only the line button is checked.
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = true;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;

            // Coming from the histogram, the x range it showed becomes the line chart's y range,
            // passed as the last pair of updateChartSel. lx loses its fixed bounds, and both axes
            // lose their intervals.
            if (chartType == 2)
            {
                double tmin;
                double tmax;
                tmin = (double)lx.ActualMinimum;
                tmax = (double)lx.ActualMaximum;

                lx.Minimum = null;
                lx.Maximum = null;
                lx.Interval = null;
                ly.Interval = null;


                chartType = 1;

                updateChartSel(chart1, true, double.NaN, double.NaN, tmin, tmax);

            }
            else
            {
                // From any type other than the histogram, the line chart is redrawn without
                // carrying a range over.
                chartType = 1;
                updateChartSel(chart1, true);

            }
        }

        private void zoomToLimitsCM_Clicked(object sender, RoutedEventArgs e)
        {
            // Clears any selection rectangles and moves tabControl5 to its first tab. It then
            // fixes the value axis to the selected test's limits. Nothing is zoomed when several
            // tests are selected or when nothing is selected.
            zoomToLimits = true;

            // Remove any existing boxes.
            Canvas selectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            selectCanvas.Children.Clear();

            this.Cursor = Cursors.Wait;
            tabControl5.SelectedIndex = 0;

            if (zoomToLimits)
            {
                headerData th = (headerData)testSelDataGrid.SelectedItem;
                if (th != null)
                {
                    // For types 1 and 3 the limits are applied to the y axis. For type 2
                    // (histogram) they are applied to the x axis instead.
                    if (chartType == 1 || chartType == 3)
                    {
                        if(testSelDataGrid.SelectedItems.Count <2)
                           {
                               if (th.llim < th.ulim)
                               {
                                   // Normal limits are padded on each side by 8% of their span.
                                   // For example, llim 1.0 and ulim 2.0 give a border of 0.08, so
                                   // the axis runs from 0.92 to 2.08. Both axes are cleared before
                                   // the new bounds are set.
                                   double borderWidth = (th.ulim - th.llim) *0.08;

                                   

                                       lx.Minimum = null;
                                       lx.Maximum = null;

                                       ly.Minimum = null;
                                       ly.Maximum = null;

                                       ly.Minimum = th.llim - borderWidth;
                                       ly.Maximum = th.ulim + borderWidth;
                                  

                               }
                               else
                               {
                                   // When llim is not below ulim, the axis runs from ulim to llim
                                   // without padding.
                                   lx.Minimum = null;
                                   lx.Maximum = null;

                                   ly.Minimum = null;
                                   ly.Maximum = null;

                                   double borderWidth2 = (th.llim - th.ulim) * 0.15;

                                   ly.Minimum = th.ulim;
                                   ly.Maximum = th.llim;



                               }
                               // The unpadded limits are passed to updateChartSel as the y pair,
                               // and NaN fills the x pair.
                               updateChartSel(chart1, true, double.NaN, double.NaN, th.llim, th.ulim);
                           }
                           else
                           {
                               // With two or more tests selected, the chart is redrawn without
                               // fixed limits.
                               updateChartSel(chart1, true);
                           }
                    }
                    else if (chartType == 2)
                    {
                        if (testSelDataGrid.SelectedItems.Count < 2)
                           {
                               if (th.llim < th.ulim)
                               {
                                   // Uses the same 8% padding as the line case, applied to the
                                   // histogram's x axis.
                                   double borderWidth = (th.ulim - th.llim) * 0.08;

                                   
                                       lx.Minimum = null;
                                       lx.Maximum = null;

                                       ly.Minimum = null;
                                       ly.Maximum = null;

                                       lx.Minimum = th.llim - borderWidth;
                                       lx.Maximum = th.ulim + borderWidth;


                                   

                               }
                               else
                               {

                                   lx.Minimum = null;
                                   lx.Maximum = null;

                                   ly.Minimum = null;
                                   ly.Maximum = null;

                                   double borderWidth2 = (th.llim - th.ulim) * 0.15;

                                   lx.Minimum = th.ulim;
                                   lx.Maximum = th.llim;

                               }

                               // For the histogram the limits go in the x pair, and NaN fills the
                               // y pair.
                               updateChartSel(chart1, true, th.llim, th.ulim, double.NaN, double.NaN);
                           }
                           else
                           {
                               updateChartSel(chart1, true);
                           }
                    }
                }


            }
            else
            {
                updateChartSel(chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);

            }

            this.Cursor = Cursors.Arrow;
        }

        private void zoomToDataBTN_Click(object sender, RoutedEventArgs e)
        {
            // Turns off zoom-to-limits, removes all fixed axis bounds and redraws so both axes
            // auto-scale to the data. zoomToDataCM_Clicked does the same steps.
            zoomToLimits = false;


            lx.Minimum = null;
            lx.Maximum = null;

            ly.Minimum = null;
            ly.Maximum = null;
            updateChartSel(chart1, true);
        }

        private void zoomToDataCM_Clicked(object sender, RoutedEventArgs e)
        {
            // Does the same as zoomToDataBTN_Click for the context-menu entry.
            zoomToLimits = false;


            lx.Minimum = null;
            lx.Maximum = null;

            ly.Minimum = null;
            ly.Maximum = null;
            updateChartSel(chart1, true);
        }

        private void chartHistoCM_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void chartCM_saveToPNG(object sender, RoutedEventArgs e)
        {
            // Renders gridChartContainer, not just gridChart, at its current size and 96 dpi. The
            // chart title's text is proposed as the file name.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.gridChartContainer.ActualWidth, (int)this.gridChartContainer.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            rtb.Render(gridChartContainer);
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.DefaultExt = "*.png";
            dlg.Filter = "PNG Bitmap (*.png)|*.png";

            dlg.FileName = chart1.Title.ToString();

            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                using (FileStream outStream = new FileStream(dlg.FileName, FileMode.Create))
                {
                    // Use png encoder for our data
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    // push the rendered bitmap to it
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    // save the data to the stream
                    encoder.Save(outStream);
                }
            }
        }

        private void chartCM_printChart(object sender, RoutedEventArgs e)
        {
            // Prints the whole gridChartContainer, only when the print dialog is confirmed.
            PrintDialog printDlg = new PrintDialog();
            Nullable<bool> ret = printDlg.ShowDialog();

            if (ret == true)
            {
                printDlg.PrintVisual(this.gridChartContainer, "printing chart");
            }
        }

        private void chartCM_options(object sender, RoutedEventArgs e)
        {
            // Opens the settings window modally, so the main window waits until it closes.
            vfSettingsWindow vSW = new vfSettingsWindow();
            vSW.ShowDialog();
        }

        private void selView_CurrentChanged(object sender, EventArgs e)
        {
        }

        private void testView_CurrentChanged(object sender, EventArgs e)
        {
            // Redraws using the axes' current actual ranges so the view does not jump. Any range
            // that is still null becomes NaN.
            updateChartSel(chart1, true, lx.ActualMinimum ?? double.NaN, lx.ActualMaximum ?? double.NaN, ly.ActualMinimum ?? double.NaN, ly.ActualMaximum ?? double.NaN);
        }

        public bool filterPart(object item)
        {
            // While the filter dialog is open, every part is shown. Otherwise, parts flagged as
            // filtered are hidden.
            bool b = false;
            galmeTec.partData pd = (galmeTec.partData)item;



            if (filterDialogOpen == false)
            {
                if (pd.filtered == true)
                {
                    b = false;
                }
                else
                {
                    b = true;
                }
            }
            else
            {
                b = true;
            }


            return b;
        }

        public bool filterTest(object item)
        {
            bool b = true;

            // The filter text is split on single spaces for name matching. Empty text splits into
            // one empty string, which every name contains, so all unflagged tests pass.
            string match = testFilterTB.Text;
            string[] vals = match.Split(' ');
            
            galmeTec.headerData ht = (galmeTec.headerData)item;

            



            if (filterDialogOpen == false)
            {
                if (ht.filtered == true)
                {
                    b = false;
                }

                else
                {
                    // In name mode every word must appear in tName, ignoring case. For example,
                    // "vdd leak" matches "Leakage_VDD" but not "Leakage_VSS".
                    if (filterByNameRB.IsChecked == true)
                    {
                        foreach (var part in vals)
                        {
                            String x2 = part.Trim();

                            if (!ht.tName.ToLower().Contains(x2.ToLower()))
                            {
                                b = false;
                            }
                        }
                    }
                    else //filtering by number
                    {
                        // In number mode the whole text, without splitting, must occur inside
                        // tnum. For example, "10" matches "1001" and "210".
                        if (ht.tnum.ToLower().Contains(match.ToLower()))
                        {
                            b = true;
                        }
                        else
                        {
                            b = false;
                        }

                    }

                }
            }
            else
            {
                // While the filter dialog is open, every test is shown, including those flagged as
                // filtered.
                b = true;
            }
            return b;
        }

        public bool filterLimit(object item)
        {
            // Every item passes, so limitTestDG lists all headers of the data set.
            bool b = true;

            return b;
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            // logIndex is the list position, while logFileIndex comes from the data set's id. The
            // previous value of logFileIndex is kept in logFileLastIndex. Both refresh flags are
            // raised so other views rebuild for the new data set.
            logIndex = listBox1.SelectedIndex;

            if (logIndex >= 0)
            {
                rrNeedsRefreshed = true;
                chartNeedsRefreshed = true;

                // The grid selections are read before the views are replaced, so the part grid can
                // be given back the same row index.
                int GridIndex = selDataGrid.SelectedIndex;
                int TestIndex = testSelDataGrid.SelectedIndex;

                logFileLastIndex = logFileIndex;
                logFileIndex = ((logData)listBox1.SelectedItem).id;

                ldPub = ((logData)listBox1.SelectedItem);
                // The default views are published on App, so other windows see the same part and
                // test views, including their filtering. limitView is a new, separate view, so its
                // filtering does not touch testView.
                selView = (ListCollectionView)CollectionViewSource.GetDefaultView(ldPub.pdata);
                galmeTec.App prog = (galmeTec.App)Application.Current;
                prog.selView = selView;
                selView.Refresh();

                testView = (ListCollectionView)CollectionViewSource.GetDefaultView(ldPub.headers);
                prog.testView = testView;
                testView.Refresh();

                limitView = new ListCollectionView(ldPub.headers);
                limitView.Refresh();


                if (waferMapMode)
                {
                   

                    // In wafer map mode the map is emptied, and both canvases have their scale
                    // reset to 1 and clip to their bounds.
                    waferMapCanvas.Children.Clear();
                    scaleX1 = 1;
                    scaleY1 = 1;
                    ScaleTransform myScaleTransform = new ScaleTransform(scaleX1, scaleY1, 0, 0);
                    waferMapCanvas.RenderTransform = myScaleTransform;
                    waferMapCanvas.ClipToBounds = true;

                    ScaleTransform myScaleTransformZoom = new ScaleTransform(scaleX1, scaleY1, 0, 0);
                    waferMapCanvasZoom.RenderTransform = myScaleTransformZoom;
                    waferMapCanvasZoom.ClipToBounds = true;



                }


                if (ldPub != null)
                {
                    
                    selDataGrid.ItemsSource = selView;
                    selDataGrid.SelectedIndex = GridIndex;
                    selView.CurrentChanged += new EventHandler(selView_CurrentChanged);
                    selView.Filter = new Predicate<Object>(filterPart);

                    testSelDataGrid.ItemsSource = testView;
                    testView.CurrentChanged += new EventHandler(testView_CurrentChanged);

                    testView.Filter = new Predicate<Object>(filterTest);
                    
                    limitTestDG.ItemsSource = limitView;
                    limitView.Filter = new Predicate<Object>(filterLimit);

                    // Applies the current test filter text to the new test view straight away,
                    // with null event arguments.
                    testFilterApplyBTN_Click(sender, null);
                }

            }

            // Called even when nothing is selected (logIndex below 0), so the chart or map is
            // still refreshed.
            testSelDataGrid_SelectionChanged(sender, null);

            this.Cursor = Cursors.Arrow;
        }

        // redraws the chart (or the wafer map) for the selected tests of the selected data sets
        private void testSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only one view is updated per call. The box plot is updated first when its window is
            // shown. Wafer map mode then returns after drawing, and an undocked setup returns
            // after updating a chart window. Only otherwise is the main chart redrawn.
            headerData hdata = testSelDataGrid.SelectedItem as headerData;

            // the open box plot follows the selected test
            if (boxPlotMode && PresentationSource.FromVisual(bp) != null)
            {
                bp.draw(bp.canvas1, hdata);
            }

            if (waferMapMode)
            {
                if (wm == null || listBox1.SelectedItems.Count < 1)
                {
                    return;
                }
                // The map layout is rebuilt only when the selected data set differs from the one
                // last mapped. Otherwise only the colours are redrawn.
                if (waferMapIndex != logFileIndex)
                {
                    waferMapCanvas.Children.Clear();
                    wm.initMap((logData)listBox1.SelectedItem, waferMapCanvas, wMapDisplayState);
                    waferMapIndex = logFileIndex;
                }
                // Display state 2 with a selected test colours the map by that test's values and
                // titles it with the test name. Any other state, or no selected test, draws
                // according to the display state alone.
                if (wMapDisplayState == 2 && hdata != null)
                {
                    waferMapTitle.Text = hdata.tName;
                    wm.drawMap(waferMapCanvas, hdata.testdata, waferLegendValue_stackPanel, waferLegendColor_stackPanel);
                }
                else
                {
                    wm.drawMap(waferMapCanvas, waferLegendValue_stackPanel, waferLegendColor_stackPanel, wMapDisplayState);
                }
                return;
            }

            // not docked: the selected tests go to a chart window, a new one each time if chart2NewWindow is set
            if (!chartDock)
            {
                if (hdata != null)
                {
                    // An existing chart window is reused unless it has been closed or a new window
                    // is wanted each time. It receives every selected header, not just the current
                    // one.
                    if (chart2NewWindow || PresentationSource.FromVisual(chw) == null)
                    {
                        chw = new chartWindow();
                        chw.Show();
                    }
                    chw.updateChart(testSelDataGrid.SelectedItems.OfType<headerData>().ToList());
                }
                return;
            }

            // remove any selection rectangle on the main chart
            Canvas selectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            // Returns before any axis changes when the chart template has not been applied yet.
            if (selectCanvas == null)
            {
                return;
            }
            selectCanvas.Children.Clear();

            this.Cursor = Cursors.Wait;
            lx.Minimum = null;
            lx.Maximum = null;
            ly.Minimum = null;
            ly.Maximum = null;

            // zoom to limits: the value axis spans the test limits (one test), else auto scale
            if (zoomToLimits && hdata != null && testSelDataGrid.SelectedItems.Count < 2 && (chartType == 1 || chartType == 3))
            {
                // Here the bounds come from ftLow and ftHi, whereas the zoom-to-limits menu uses
                // llim and ulim. All fixed bounds were cleared just before this call.
                updateChartSel(chart1, true, double.NaN, double.NaN, hdata.ftLow, hdata.ftHi);
            }
            else if (zoomToLimits && hdata != null && testSelDataGrid.SelectedItems.Count < 2 && chartType == 2)
            {
                updateChartSel(chart1, true, hdata.ftLow, hdata.ftHi, double.NaN, double.NaN);
            }
            else
            {
                updateChartSel(chart1, true, double.NaN, double.NaN, double.NaN, double.NaN);
            }

            this.Cursor = Cursors.Arrow;
        }

        private void chart1_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }

        // redraws the red test-limit markers over the plot area
        private void chart1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Nothing is drawn when template parts are missing, no test is selected, the markers
            // option is off, the chart has no series, or the wafer map is shown.
            Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            Grid g = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);
            headerData h = testSelDataGrid.SelectedItem as headerData;

            if (c == null || g == null || h == null || showLimitsMarkersCB.IsChecked != true || chart1.Series.Count < 1 || waferMapMode)
            {
                return;
            }
            // The canvas is cleared before the limits are checked. Equal or reversed ftLow and
            // ftHi therefore remove old markers without drawing new ones.
            c.Children.Clear();
            c.Visibility = Visibility.Visible;
            if (h.ftHi - h.ftLow <= 0)
            {
                return;
            }

            foreach (double lim in new double[] { h.ftLow, h.ftHi })
            {
                System.Windows.Shapes.Line l = new System.Windows.Shapes.Line();
                l.Stroke = Brushes.Crimson;
                l.StrokeThickness = 2.0;

                if (chartType == 1 || chartType == 3)
                {
                    // horizontal line; plot area coordinates count up from the bottom
                    double top = ((IAxis)ly).GetPlotAreaCoordinate(ly.ActualMaximum).Value;
                    // The canvas y grows downward, so top - y converts the value. For example,
                    // with top 400 and a limit at 100 the line is drawn at 300. A limit outside
                    // the visible axis range is skipped, while the other limit may still be drawn.
                    double y = ((IAxis)ly).GetPlotAreaCoordinate(lim).Value;
                    if (y < 0 || y > top)
                    {
                        continue;
                    }
                    l.X1 = 0;
                    l.X2 = g.ActualWidth;
                    l.Y1 = top - y;
                    l.Y2 = top - y;
                }
                else if (chartType == 2)
                {
                    // vertical line
                    double right = ((IAxis)lx).GetPlotAreaCoordinate(lx.ActualMaximum).Value;
                    // For the histogram the x coordinate is used directly, and limits outside the
                    // visible x range are skipped.
                    double x = ((IAxis)lx).GetPlotAreaCoordinate(lim).Value;
                    if (x < 0 || x > right)
                    {
                        continue;
                    }
                    l.X1 = x;
                    l.X2 = x;
                    l.Y1 = 0;
                    l.Y2 = g.ActualHeight;
                }
                else
                {
                    // For other chart types no markers are drawn; the canvas was already cleared.
                    return;
                }
                c.Children.Add(l);
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void scrollBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
           // Binds dataGrid1 to the test data of the first part of the selected data set.
           logData ld = new logData();
           ld = (logData)listBox1.SelectedItem;

           if (ld != null)
               dataGrid1.ItemsSource = ld.pdata[0].tdata;
        }

        public void initPartData(int partIndex)
        {
            // Binds dataGrid1 to part partIndex of the selected data set and keeps the previous
            // row selection. partIndex must be within pdata. chartRedraw is set to false during
            // the rebind and back to true only when the data set has parts. With no data set or no
            // parts it stays false.
            this.Cursor = Cursors.Wait;

            logData ld = new logData();

            chartRedraw = false;
            int GridIndex = dataGrid1.SelectedIndex;

            ld = (logData)listBox1.SelectedItem;
            if (ld != null)
                if (ld.pdata.Count > 0)
                {
                    dataGrid1.ItemsSource = ld.pdata[partIndex].tdata;
                    dataGrid1.SelectedIndex = GridIndex;

                    int i = ld.pdata[partIndex].bin;
                    string result = ld.pdata[partIndex].result;
                    if (result == "P")
                    {
                        result = "PASS";
                    }
                    else if (result == "F")
                    {
                        result = "FAIL";
                    }

                    chartRedraw = true;

                    // pIndex records the shown part, so partNumPrevBTN steps from here.
                    pIndex = partIndex;
                }
                

            
            this.Cursor = Cursors.Arrow;

        }

        private void partNumPrevBTN(object sender, RoutedEventArgs e)
        {

            //save index so a redraw doesn't change the data grid selection.
            this.Cursor = Cursors.Wait;
            chartRedraw = false;
            int GridIndex = dataGrid1.SelectedIndex;

            logData ld = new logData();
            ld = (logData)listBox1.SelectedItem;

            // Steps back to the nearest earlier part that is not flagged as filtered. For example,
            // with pIndex 5 and parts 4 and 3 filtered, part 2 is shown. If every earlier part is
            // filtered, PLIdx falls back to pIndex and the same part stays shown.
            int PLIdx = pIndex-1;

            // At pIndex 0 the start index is -1, so nothing changes.
            if ((ld != null) && (PLIdx < ld.pdata.Count) && (PLIdx >=0))
            {
                while (PLIdx >= 0 && ld.pdata[PLIdx].filtered)
                    PLIdx--;
                if (PLIdx < 0)
                    PLIdx = pIndex;

                if (ld != null)
                {
                    dataGrid1.ItemsSource = ld.pdata[PLIdx].tdata;
                    pIndex = PLIdx;
                    dataGrid1.SelectedIndex = GridIndex;
                }

                int i = ld.pdata[PLIdx].bin;
                string result = ld.pdata[PLIdx].result;
                if (result == "P")
                {
                    result = "PASS";
                }
                else if (result == "F")
                {
                    result = "FAIL";
                }
            }
            // chartRedraw is set back to true on every path, including when no step was made.
            chartRedraw = true;

            this.Cursor = Cursors.Arrow;

        }

        private void partNumNextBTN(object sender, RoutedEventArgs e)
        {
        }

        private void partNumTB_KeyDown(object sender, KeyEventArgs e)
        {

        }


    }

    
}
