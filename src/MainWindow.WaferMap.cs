/*
 * Event handlers and helpers for the main window's GageRR column views, menu and toolbar actions,
 * the embedded wafer map with its zoom and pan overlay, pass/fail filtering and chart-type
 * toggles. A wafer-map drag works in three steps. Mouse down records a start point on
 * waferMapCanvasZoom, mouse move draws a selection rectangle or pans, and mouse up turns the
 * rectangle into a ScaleTransform whose scale is kept in scaleX1/scaleY1 for later panning. Mode
 * flags such as zoomWaferMapMode, panWaferMapMode and waferMapMode are shared by these handlers.
 * The zoomModeChanging, panModeChanging and wMapModeChanging flags are held true while one handler
 * changes other toggles' IsChecked, so a handler that runs during that time does nothing.
 * Filtering sets flags on the selected logs' tests and parts, then refreshes selView and testView
 * and redraws the chart.
 */
namespace galmeTec
{
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // GageRR Stuff ***********************************************
        private void ccClicked(object sender, RoutedEventArgs e)
        {
            // The App instance carries cColumns so other views share the same column settings. It
            // is set before the dialog opens and set again afterwards with the edited list.
            App current = ((App)(Application.Current));
            current.cColumns = cColumns;
            // The grid is passed by ref so the dialog works on rrDataGrid itself. ShowDialog
            // blocks until the dialog closes, so sigma and heads are read back only after editing
            // is finished.
            customColumns ccDialog = new customColumns(ref rrDataGrid, cColumns, ccList);
            ccDialog.Background = cset.backGroundColor;
            ccDialog.sigma = gbSigma;
            ccDialog.ShowDialog();
            gbSigma = ccDialog.sigma;
            cColumns = ccDialog.heads;
            // Each column entry from the dialog is matched to grid columns by exact header text.
            // An entry with no matching grid column changes nothing, and grid columns sharing a
            // header all get the same visibility.
            foreach (columnData co in ccDialog.heads)
            {
                foreach (DataGridColumn dgc in rrDataGrid.Columns)
                {
                    if (((string)(dgc.Header)) == co.header)
                    {
                        if (co.vis)
                        {
                            dgc.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            dgc.Visibility = Visibility.Collapsed;
                        }
                        string f = co.format;
                    }
                }
            }
            current.cColumns = cColumns;
            // gageView may not exist yet; when it does, Refresh reapplies its view over the
            // updated data.
            if (gageView != null)
            {
                gageView.Refresh();
            }
            this.CB_statView.Items.Refresh();
            // select last item as default
            if (this.CB_statView.Items.Count > 0)
            {
                // The last view in the combo box becomes the default; with 3 items, index 2 is
                // selected.
                this.CB_statView.SelectedIndex = this.CB_statView.Items.Count - 1;
            }
        }

        /// <summary>
        /// Rebuilds column visibility from the chosen view. Every column is collapsed first and
        /// shown again only if its header is in the active list: the selected statListData's
        /// showList, or the fixed standard list when nothing is selected.
        /// </summary>
        private void comboBox1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            foreach (DataGridColumn dgc in rrDataGrid.Columns)
            {
                columnData cd = new columnData();
                cd.header = dgc.Header.ToString();
                if (dgc.Visibility == Visibility.Visible)
                {
                    cd.vis = true;
                }
                else
                {
                    cd.vis = false;
                }
            }
            // list of standard cols
            string[] stdList = { "Test #", "Test Name", "Units", "Repeat", "Reprod", "RR", "RR %", "llim", "ulim", "STDEV Max", "MaxDelta", "CPL", "CPU", "CPK" };
            // determine fixed set of columns, set visibility
            statListData sld = ((statListData)(this.CB_statView.SelectedItem));
            // With no view selected, a column headed "CPK" stays visible, while a header missing
            // from stdList, such as a custom column, ends collapsed.
            if (sld == null)
            {
                foreach (DataGridColumn dgc in rrDataGrid.Columns)
                {
                    // Collapsing first and unhiding only on a match means any header absent from
                    // the list stays hidden. The break stops the search at the first match.
                    dgc.Visibility = Visibility.Collapsed;
                    // find match in standard list
                    foreach (string ss in stdList)
                    {
                        if (ss == dgc.Header.ToString())
                        {
                            dgc.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Headers are compared to showList entries with exact, case-sensitive string
                // equality, so a differently cased name leaves the column collapsed.
                foreach (DataGridColumn dgc in rrDataGrid.Columns)
                {
                    dgc.Visibility = Visibility.Collapsed;
                    // find match in selected Item list
                    foreach (string ss in sld.showList)
                    {
                        if (ss == dgc.Header.ToString())
                        {
                            dgc.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }
        }

        private void rrDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void rrDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            #region "test"
            // A cell change only triggers a recompute when rrDataGrid_limitChanged is set. The
            // flag is cleared at the end, so later cell moves do nothing until it is set again.
            if (rrDataGrid_limitChanged)
            {
                // The selected row's test number is saved before grrRefreshBtn_Clicked runs, so
                // the same test can be found again by tNum in the refreshed items.
                DataGridRow selRow = DataGridHelper.GetSelectedRow(rrDataGrid);
                string selINDEX = ((gstats)(selRow.Item)).tNum;
                this.grrRefreshBtn_Clicked(sender, null);
                int ii = 0;
                // ii counts item positions so a match's position can be assigned to SelectedIndex;
                // a match on the third item sets index 2. Errors from selecting or scrolling are
                // swallowed, leaving the selection as it was.
                foreach (gstats gg in rrDataGrid.Items)
                {
                    if (gg.tNum == selINDEX)
                    {
                        try
                        {
                            rrDataGrid.SelectedIndex = ii;
                            rrDataGrid.ScrollIntoView(gg);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    ii = ii + 1;
                }
                rrDataGrid_limitChanged = false;
            }
            #endregion

        }

        //Menu EVENT HANDLER*******************************************************************************

        private void galmeTecGlobalSettingsClicked(object sender, RoutedEventArgs e)
        {
        }

        private void filterReportClicked(object sender, RoutedEventArgs e)
        {
            // Shown with Show rather than ShowDialog, so the main window stays usable while the
            // filter window is open.
            filterInfo filInfo = new filterInfo();
            filInfo.Show();
        }

        private void setPlotColorClicked(object sender, RoutedEventArgs e)
        {
            // Returns early when no log is selected. The modal colour dialog starts from the log's
            // current seriesColor when one is set, and its result is written back after it closes.
            if (this.listBox1.SelectedItem == null) return;
            getColor colorDlg = new getColor();
            logData ld = ((logData)(this.listBox1.SelectedItem));
            if (ld.seriesColor != null)
            {
                colorDlg.seriesColor = ld.seriesColor;
            }
            colorDlg.ShowDialog();
            ld.seriesColor = colorDlg.seriesColor;
        }


        private void toolbar_file_open_click(object sender, RoutedEventArgs e)
        {
            FileMenuItem_OpenFile_Click(sender, e);
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void waferMapClicked(object sender, RoutedEventArgs e)
        {
            // A new waferMap window is created on every call and shown before initMap builds the
            // map into its own canvas1 from the selected log.
            wm = new waferMap();
            wm.Show();
            wm.initMap((logData)this.listBox1.SelectedItem, wm.canvas1);
        }

        private void galmeTecWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void galmeTecWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        //  Utilities  ***********************************************************************************

        private void button17_Click(object sender, RoutedEventArgs e)
        {
            // Moves the test selection down one row and stops at the last row; with 5 items and
            // index 4 nothing changes.
            if (testSelDataGrid.SelectedIndex < (testSelDataGrid.Items.Count - 1))
            {
                testSelDataGrid.SelectedIndex = testSelDataGrid.SelectedIndex + 1;
            }
        }

        private void button16_Click(object sender, RoutedEventArgs e)
        {
            // Moves the test selection up one row; at index 0, or with nothing selected (-1),
            // nothing changes.
            if (testSelDataGrid.SelectedIndex > 0)
            {
                testSelDataGrid.SelectedIndex = testSelDataGrid.SelectedIndex - 1;
            }
        }



        private void button15_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button15_Click_1(object sender, RoutedEventArgs e)
        {
            // Turns on rectangle zoom unless zoomModeChanging shows that another zoom or pan
            // handler is in the middle of switching modes.
            if (!zoomModeChanging)
            {
                zoomWindow = true;
                zoomWaferMapMode = true;
                zoomSelectPart_BT.IsChecked = false;
                // panModeChanging is held true while panChart_BT is unchecked, so pan_Click skips
                // its work if it runs during this change.
                panModeChanging = true;
                panChart_BT.IsChecked = false;
                panModeChanging = false;
                // In wafer map mode, raising the overlay canvas to Z index 5 puts it above the map
                // so it receives the drag. CaptureMouse keeps mouse events going to it even when
                // the pointer leaves. In chart mode the chart template's PlotArea grid is raised
                // instead.
                if (waferMapMode)
                {
                    chartCtrlDown = true;
                    Canvas.SetZIndex(waferMapCanvasZoom, 5);
                    waferMapCanvasZoom.CaptureMouse();
                }
                else
                {
                    chartCtrlDown = true;
                    Grid PlotArea = (Grid)chart1.Template.FindName("PlotArea", chart1);
                    Canvas.SetZIndex(PlotArea, 5);
                }
            }
        }

        private void waferMapClickedEmbedded(object sender, RoutedEventArgs e)
        {
            // Switches the display to the embedded wafer map by hiding the chart and its toolbars
            // and showing the wafer toolbar and canvas.
            chartCtrlDown = true;
            waferMapToolBar.Visibility = Visibility.Visible;
            chartDisplayToolBar.Visibility = Visibility.Hidden;
            chartToolBar.Visibility = Visibility.Hidden;

            wMapToggle.IsChecked = true;
            histoToggle.IsChecked = false;

            chart1.Visibility = Visibility.Hidden;
            gridChart.Visibility = Visibility.Hidden;

            waferMapCanvas.Visibility = Visibility.Visible;

            // wm is created on first use and reused afterwards, so its state carries over between
            // visits.
            if (wm == null)
            {
                wm = new waferMap();
            }

            // init wafer vars
            if (waferMapIndex != logFileIndex)
            {
                // need to reinit
                waferMapCanvas.Children.Clear();
                if (listBox1.SelectedItems.Count > 0)
                {
                    waferMapTitle.Text = ((logData)(listBox1.SelectedItem)).userName;
                    wm.initMap((logData)listBox1.SelectedItem);
                    waferMapIndex = logFileIndex;
                }
            }

            // With no test selected, the map is drawn from wMapDisplayState. With a test selected,
            // it is drawn from that test's testdata and titled with its tName.
            if (testSelDataGrid.SelectedItems.Count < 1)
            {
                waferMapMode = true;
                wm.drawMap(waferMapCanvas, waferLegendValue_stackPanel, waferLegendColor_stackPanel, wMapDisplayState);
            }
            else
            {
                waferMapTitle.Text = ((headerData)(testSelDataGrid.SelectedItem)).tName;
                waferMapMode = true;
                wm.drawMap(waferMapCanvas, ((headerData)(testSelDataGrid.SelectedItem)).testdata, waferLegendValue_stackPanel, waferLegendColor_stackPanel);
            }
            // Ends by running the pass/fail button handler. Unless wMapModeChanging is set, that
            // handler resets wMapDisplayState to 0 and, when a log is selected, reinitializes and
            // redraws the map in that mode.
            TB_wMapPF_Click(sender, e);
        }

        private void histogramClicked(object sender, RoutedEventArgs e)
        {
            // histoModeChanging stays true for the whole switch, so code that checks it can tell a
            // mode change is in progress.
            histoModeChanging = true;
            waferMapToolBar.Visibility = Visibility.Hidden;
            chartToolBar.Visibility = Visibility.Visible;
            chartDisplayToolBar.Visibility = Visibility.Visible;
            // IsChecked is a nullable bool, so it is compared with true rather than negated.
            if ((histoToggle.IsChecked != true))
            {
                histoToggle.IsChecked = true;
            }
            wMapToggle.IsChecked = false;

            waferMapMode = false;
            waferMapCanvas.Children.Clear();
            waferMapCanvas.Visibility = Visibility.Hidden;
            chart1.Visibility = Visibility.Visible;
            gridChart.Visibility = Visibility.Visible;
            // The chart is redrawn by rerunning the test selection handler with null event args,
            // but only when a log is selected.
            if (listBox1.SelectedItems.Count > 0)
            {
                testSelDataGrid_SelectionChanged(this, null);
            }
            histoModeChanging = false;
        }

        private void waferMapCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void waferMapCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only in zoom or pan mode. The start point is taken in
            // waferMapCanvasZoom coordinates, the same space the move and up handlers use, so the
            // rectangle and the final transform line up. In zoom mode the map is dimmed to 0.7
            // while selecting.
            if (zoomWaferMapMode)
            {
                waferMapCanvas.Opacity = .7;

                Point mousePt = e.GetPosition(waferMapCanvasZoom);
                waferMapMouseDownPos = mousePt;
                waferMapMouseDown = true;
            }
            else if (panWaferMapMode)
            {
                Point mousePt = e.GetPosition(waferMapCanvasZoom);
                waferMapMouseDownPos = mousePt;
                waferMapMouseDown = true;
            }
        }

        private void waferMapCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            bool sqr = false;
            double px = 0.0;
            double py = 0.0;
            // Moves are ignored until a drag has begun; waferMapMouseMoved records that the
            // pointer moved, which the mouse-up handler requires before it zooms.
            if (waferMapMouseDown)
            {
                if (zoomWaferMapMode)
                {
                    waferMapMouseMoved = true;
                    Canvas canvasMove = waferMapCanvasZoom;
                    double dx = canvasMove.ActualWidth;
                    double dy = canvasMove.ActualHeight;
                    double scaleFactor = dx / dy;
                    Point movePt = e.GetPosition(canvasMove);
                    // In zoom mode each move clears the overlay and draws one new rectangle, so
                    // only the current selection is shown.
                    canvasMove.Children.Clear();
                    canvasMove.Opacity = 2.0;
                    Rectangle r = new Rectangle();
                    double ww = 0.0;
                    double hh = 0.0;
                    // In the square branch, the shorter side is set to the longer side's length
                    // while keeping its own sign; ww 40 with hh -10 gives hh -40.
                    if (sqr)
                    {
                        ww = movePt.X - .1 - waferMapMouseDownPos.X;
                        hh = movePt.Y - .1 - waferMapMouseDownPos.Y;
                        if (Math.Abs(ww) > Math.Abs(hh))
                        {
                            if (hh < 0.0)
                            {
                                hh = -Math.Abs(ww);
                            }
                            else
                            {
                                hh = Math.Abs(ww);
                            }
                        }
                        else
                        {
                            if (ww < 0.0)
                            {
                                ww = -Math.Abs(hh);
                            }
                            else
                            {
                                ww = Math.Abs(hh);
                            }
                        }
                        px = movePt.X;
                        py = waferMapMouseDownPos.Y + hh;
                    }
                    else
                    {
                        // Sizes run from the start point to just short of the pointer; a start of
                        // (10,10) and pointer at (50,30) give ww 39.9 and hh 19.9.
                        ww = movePt.X - .1 - waferMapMouseDownPos.X;
                        hh = movePt.Y - .1 - waferMapMouseDownPos.Y;
                        px = movePt.X;
                        py = movePt.Y;
                    }

                    // A Rectangle's size cannot be negative, so absolute values are used. The
                    // margin takes the top-left corner from the smaller coordinate on each axis:
                    // dragging from (50,50) to (20,30) puts the corner at (20,30).
                    r.Width = Math.Abs(ww);
                    r.Height = Math.Abs(hh);
                    if (waferMapMouseDownPos.X < px)
                    {
                        if (waferMapMouseDownPos.Y < py)
                        {
                            r.Margin = new Thickness(waferMapMouseDownPos.X, waferMapMouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            r.Margin = new Thickness(waferMapMouseDownPos.X, py, 0, 0);
                        }
                    }
                    else
                    {
                        if (waferMapMouseDownPos.Y < py)
                        {
                            r.Margin = new Thickness(px, waferMapMouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            r.Margin = new Thickness(px, py, 0, 0);
                        }
                    }
                    SolidColorBrush h = new SolidColorBrush(Colors.LightSteelBlue);
                    r.Stroke = Brushes.Maroon;
                    r.StrokeThickness = 1;
                    r.Fill = h;
                    r.Opacity = .2;
                    canvasMove.Children.Add(r);
                    return;
                }
                else if (panWaferMapMode)
                {
                    waferMapMouseMoved = true;
                    Canvas canvasMove = waferMapCanvasZoom;
                    double dx = canvasMove.ActualWidth;
                    double dy = canvasMove.ActualHeight;
                    double scaleFactor = dx / dy;
                    Point movePt = e.GetPosition(canvasMove);
                    System.Windows.Media.ScaleTransform st2 =
                        new System.Windows.Media.ScaleTransform(scaleX1, scaleY1, movePt.X, movePt.Y);
                    canvasMove.RenderTransform = st2;
                    return;
                }

            }
        }

        private void waferMapCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool sqr = false;
            double px = 0.0, py = 0.0, x1 = 0.0, y1 = 0.0, x2 = 0.0, y2 = 0.0;
            // Zoom is applied only in wafer map mode after the pointer has moved. Otherwise this
            // handler leaves the drag state as it is.
            if (zoomWaferMapMode)
            {
                if (waferMapMode && waferMapMouseMoved)
                {

                    Canvas canvasUp = waferMapCanvasZoom;
                    Canvas canvasOff = waferMapCanvas;
                    waferMapCanvas.Opacity = 1.0;
                    // Both canvases are moved back to offset 0,0 before the new transform is
                    // computed, so the selection coordinates match the untransformed layout.
                    Canvas.SetLeft(canvasOff, 0);
                    Canvas.SetTop(canvasOff, 0);
                    Canvas.SetLeft(canvasUp, 0);
                    Canvas.SetTop(canvasUp, 0);
                    if (wm != null)
                    {
                        Point upPt = e.GetPosition(canvasUp);
                        x1 = waferMapMouseDownPos.X;
                        y1 = waferMapMouseDownPos.Y;
                        x2 = upPt.X;
                        y2 = upPt.Y;
                        // The drag must change both X and Y. If either matches the start point,
                        // the box would have zero width or height and its scale would divide by
                        // zero, so that case just ends the drag and releases capture.
                        if ((upPt.X != waferMapMouseDownPos.X) && (upPt.Y != waferMapMouseDownPos.Y))
                        {
                            if (sqr)
                            {
                                // The square branch bases the end point's Y on the horizontal drag
                                // length and the canvas's height-to-width ratio.
                                int cnt = waferMapCanvasZoom.Children.Count;
                                double wmw = waferMapCanvas.ActualWidth;
                                double wmh = waferMapCanvas.ActualHeight;
                                double scaleFactor = wmh / wmw;
                                if (cnt > 0)
                                {
                                    double ww = Math.Abs(upPt.X - waferMapMouseDownPos.X);
                                    double hh = Math.Abs(upPt.Y - waferMapMouseDownPos.Y);
                                    if (upPt.Y > 0)
                                    {
                                        upPt.Y = Math.Abs(waferMapMouseDownPos.Y + ww) * scaleFactor;
                                    }
                                    else
                                    {
                                        upPt.Y = -Math.Abs(waferMapMouseDownPos.Y + ww) * scaleFactor;
                                    }
                                    x1 = upPt.X;
                                    y2 = canvasOff.ActualHeight - upPt.Y;
                                }
                                else
                                {
                                    x1 = upPt.X;
                                    y2 = canvasOff.ActualHeight - upPt.Y;
                                }
                            }
                            // The scale stretches the selected box to the canvas size plus 20. A
                            // 400x300 canvas and a 105x80 box give scaleX 420/105 = 4 and scaleY
                            // 320/80 = 4. The box's midpoint is the transform centre, so it stays
                            // fixed while the rest grows.
                            if (waferMapMouseDown)
                            {
                                canvasUp.Children.Clear();
                                double width = Math.Abs(x2 - x1);
                                double height = Math.Abs(y2 - y1);
                                double widthDiv = waferMapCanvas.ActualWidth + 20;
                                double heightDiv = waferMapCanvas.ActualHeight + 20;
                                double scaleX = widthDiv / width * 1;
                                double scaleY = heightDiv / height * 1;
                                double cx = x1 + (x2 - x1) * .5;
                                double cy = y1 + (y2 - y1) * .5;
                                System.Windows.Media.ScaleTransform st1 = new System.Windows.Media.ScaleTransform(scaleX, scaleY, cx, cy);
                                waferMapCanvas.RenderTransform = st1;
                                waferMapCanvas.ClipToBounds = true;

                                System.Windows.Media.ScaleTransform st3 = new System.Windows.Media.ScaleTransform(scaleX, scaleY, cx, cy);
                                // The overlay gets the same transform object st1 as the map, so
                                // both stay aligned for the next selection or pan.
                                canvasUp.RenderTransform = st1;
                                canvasUp.ClipToBounds = true;

                                // The scales are kept in scaleX1 and scaleY1 so pan mode reuses
                                // the current zoom level.
                                scaleX1 = scaleX;
                                scaleY1 = scaleY;

                                waferMapMouseDown = false;
                                waferMapCanvasZoom.ReleaseMouseCapture();
                            }
                        }
                        else
                        {
                            // started and ended on same place
                            waferMapMouseDown = false;
                            waferMapCanvasZoom.ReleaseMouseCapture();
                        }
                    }
                }
            }
            else if (panWaferMapMode)
            {
                // Ending a pan only clears the drag and releases capture; the last transform set
                // during the move stays in place.
                waferMapMouseDown = false;
                waferMapCanvasZoom.ReleaseMouseCapture();
            }
        }

        private void zoomSelectPart_Click(object sender, RoutedEventArgs e)
        {
            // The button is set checked before the guard, so it shows as selected even if the rest
            // of the handler is skipped.
            zoomSelectPart_BT.IsChecked = true;
            if (!zoomModeChanging)
            {
                // Returns to part selection by turning zoom and pan off and unchecking their
                // buttons while both guards are set.
                zoomModeChanging = true;
                zoomWaferMapMode = false;
                panWaferMapMode = false;
                panModeChanging = true;
                panChart_BT.IsChecked = false;
                button15.IsChecked = false;
                // The overlay drops to Z index -5 below the map at 5 and releases capture, so
                // clicks reach the map itself; in chart mode PlotArea is lowered instead.
                if (waferMapMode)
                {
                    chartCtrlDown = false;
                    Canvas.SetZIndex(waferMapCanvasZoom, -5);
                    Canvas.SetZIndex(waferMapCanvas, 5);
                    waferMapCanvasZoom.ReleaseMouseCapture();
                }
                else
                {
                    chartCtrlDown = false;
                    Grid PlotArea = (Grid)chart1.Template.FindName("PlotArea", chart1);
                    Canvas.SetZIndex(PlotArea, -5);
                }

                zoomModeChanging = false;
                panModeChanging = false;
            }
        }

        /// <summary>
        /// On the displayed map outside zoom mode, a click on a part rectangle highlights it in
        /// red, resets the previous highlight's stroke to white, and shows that part's data.
        /// </summary>
        void waferMap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // wafer is displayed on main window
            if (waferMapMode && !zoomWaferMapMode)
            {
                if (this.oldRect != null)
                {
                    this.oldRect.Stroke = Brushes.White;
                }
                Rectangle r = (Rectangle)e.Source;
                oldBrush = r.Fill;
                oldRect = r;
                r.Stroke = Brushes.Red;
                // The rectangle's Tag holds an index into the selected log's pdata list, and that
                // index picks the part shown in pd1.
                int listPos = Convert.ToInt32(r.Tag);
                int p1 = ((logData)(this.listBox1.SelectedItem)).pdata[listPos].deviceNum;
                // If pd1 cannot be shown, for example because it was never created or was closed
                // (a closed WPF window cannot be shown again), a new partDataView replaces it.
                try
                {
                    pd1.Show();
                }
                catch (Exception sx)
                {
                    pd1 = null;
                    pd1 = new partDataView();
                    pd1.Show();
                }
                pd1.showData(((logData)(this.listBox1.SelectedItem)).pdata[listPos]);
            }
        }

        private void filterPassingParts_Click(object sender, RoutedEventArgs e)
        {
            // For every selected log, tests and parts with result "P" get their filter flag set
            // and all others have it cleared, so the flags of any earlier filter are overwritten.
            foreach (logData ld in this.listBox1.SelectedItems)
            {
                foreach (headerData hd in ld.headers)
                {
                    foreach (testData3 t3 in hd.testdata)
                    {
                        if (t3.partResult == "P")
                        {
                            t3.partFiltered = true;
                        }
                        else
                        {
                            t3.partFiltered = false;
                        }
                    }
                }
                foreach (partData p in ld.pdata)
                {
                    if (p.result == "P")
                    {
                        p.filtered = true;
                    }
                    else
                    {
                        p.filtered = false;
                    }
                }
            }
            // The views are refreshed so the new flags take effect; the chart is redrawn only when
            // a test is selected.
            if (this.listBox1.SelectedItems.Count > 0)
            {
                this.selView.Refresh();
                this.testView.Refresh();
            }
            if (testSelDataGrid.SelectedItems.Count > 0)
            {
                this.testSelDataGrid_SelectionChanged(this, null);
            }
        }

        private void filterFailingParts_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors the passing filter for result "F". A result that is neither "P" nor
            // "F", such as an empty string, is left unflagged by both filters.
            foreach (logData ld in this.listBox1.SelectedItems)
            {
                foreach (headerData hd in ld.headers)
                {
                    foreach (testData3 t3 in hd.testdata)
                    {
                        if (t3.partResult == "F")
                        {
                            t3.partFiltered = true;
                        }
                        else
                        {
                            t3.partFiltered = false;
                        }
                    }
                }
                foreach (partData p in ld.pdata)
                {
                    if (p.result == "F")
                    {
                        p.filtered = true;
                    }
                    else
                    {
                        p.filtered = false;
                    }
                }
            }
            if (this.listBox1.SelectedItems.Count > 0)
            {
                this.selView.Refresh();
                this.testView.Refresh();
            }
            if (testSelDataGrid.SelectedItems.Count > 0)
            {
                this.testSelDataGrid_SelectionChanged(this, null);
            }
        }

        private void filtersClear_Click(object sender, RoutedEventArgs e)
        {
            // The chart's current axis range is read before anything changes and passed to
            // updateChartSel afterwards; a missing bound becomes NaN.
            double x1 = lx.ActualMinimum ?? double.NaN;
            double x2 = lx.ActualMaximum ?? double.NaN;
            double y1 = ly.ActualMinimum ?? double.NaN;
            double y2 = ly.ActualMaximum ?? double.NaN;
            foreach (logData ld in this.listBox1.SelectedItems)
            {
                foreach (headerData hd in ld.headers)
                {
                    hd.filtered = false; // testname column header in testname listbox
                    foreach (testData3 td in hd.testdata)
                    {
                        td.testFiltered = false;
                    }
                }
                // A second pass clears partFiltered on every test entry, after the first pass has
                // cleared the header and testFiltered flags.
                foreach (headerData hd in ld.headers)
                {
                    foreach (testData3 td in hd.testdata)
                    {
                        td.partFiltered = false;
                    }
                }
                foreach (partData pd in ld.pdata)
                {
                    // Clearing still flags a part whose tCount is below 1, so a part with no tests
                    // remains filtered.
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
            if (this.listBox1.SelectedItems.Count > 0)
            {
                this.selView.Refresh();
                this.testView.Refresh();
                // After the views refresh, the test filter is reapplied with null event args
                // before the chart is redrawn over the saved range.
                this.testFilterApplyBTN_Click(sender, null);
                this.updateChartSel(chart1, false, x1, x2, y1, y2);
            }

        }

        private void Image_ImageFailed_1(object sender, ExceptionRoutedEventArgs e)
        {
        }


        private void pan_Click(object sender, RoutedEventArgs e)
        {
            // Enters pan mode unless panModeChanging shows another handler is switching modes;
            // zoomModeChanging is held while the zoom buttons are unchecked.
            if (!panModeChanging)
            {
                zoomModeChanging = true;
                zoomWindow = false;
                zoomWaferMapMode = false;
                panWaferMapMode = true;
                zoomSelectPart_BT.IsChecked = false;
                button15.IsChecked = false;
                if (panWaferMapMode)
                {
                    // The overlay is raised above the map and captures the mouse so it receives
                    // pan drags, as in zoom mode.
                    chartCtrlDown = true;
                    Canvas.SetZIndex(waferMapCanvasZoom, 5);
                    waferMapCanvasZoom.CaptureMouse();
                }

                zoomModeChanging = false;
            }
        }

        // Wafermap Display Mode
        private void TB_wMapBin_Click(object sender, RoutedEventArgs e)
        {
            // wMapDisplayState is 1 here, 0 for TB_wMapPF and 2 for TB_wMapTest, and it is passed
            // to initMap and drawMap. wMapModeChanging is held only while the other toggles are
            // unchecked and is cleared before the redraw.
            if (!wMapModeChanging)
            {
                wMapModeChanging = true;
                wMapDisplayState = 1;
                TB_wMapPF.IsChecked = false;
                TB_wMapTest.IsChecked = false;
                TB_wMapBin.IsChecked = true;
                wMapModeChanging = false;
                // toggle refresh
                waferMapMode = true;
                if (listBox1.SelectedItems.Count > 0)
                {
                    waferMapTitle.Text = ((logData)(listBox1.SelectedItem)).userName;
                    // need to reinit
                    wm.initMap((logData)listBox1.SelectedItem, waferMapCanvas, wMapDisplayState);
                    wm.drawMap(waferMapCanvas, waferLegendValue_stackPanel, waferLegendColor_stackPanel, wMapDisplayState);
                }
            }
        }

        private void TB_wMapPF_Click(object sender, RoutedEventArgs e)
        {
            if (!wMapModeChanging)
            {
                wMapModeChanging = true;
                wMapDisplayState = 0;
                TB_wMapBin.IsChecked = false;
                TB_wMapTest.IsChecked = false;
                TB_wMapPF.IsChecked = true;
                wMapModeChanging = false;
                // toggle refresh
                waferMapMode = true;
                if (listBox1.SelectedItems.Count > 0)
                {
                    waferMapTitle.Text = ((logData)(listBox1.SelectedItem)).userName;
                    // need to reinit
                    wm.initMap((logData)listBox1.SelectedItem, waferMapCanvas, wMapDisplayState);
                    wm.drawMap(waferMapCanvas, waferLegendValue_stackPanel, waferLegendColor_stackPanel, wMapDisplayState);
                }
            }
        }

        private void TB_wMapTest_Click(object sender, RoutedEventArgs e)
        {
            if (!wMapModeChanging)
            {
                wMapModeChanging = true;
                // Test mode draws through testSelDataGrid_SelectionChanged instead of drawMap, and
                // the guard stays set until that call returns.
                wMapDisplayState = 2;
                TB_wMapBin.IsChecked = false;
                TB_wMapPF.IsChecked = false;
                TB_wMapTest.IsChecked = true;
                testSelDataGrid_SelectionChanged(sender, null);
                wMapModeChanging = false;
            }
        }


        private void chartHeaderRename_Click(object sender, RoutedEventArgs e)
        {
            textBoxDialog tbd = new textBoxDialog("Enter New Chart Title");
            // The text returned by ShowMe replaces the chart title.
            textBlock1.Text = tbd.ShowMe();
        }

        // the values of chartType
        enum viewType
        {
            /// <summary>
            /// line starts at 1, so histogram is 2, scatter 3, XvY 4 and delta 5. chartType holds
            /// these as ints and is compared against casts of them.
            /// </summary>
            line = 1,
            histogram,
            scatter,
            XvY,
            delta
        }

        private void TB_chartHisto_Click(object sender, RoutedEventArgs e)
        {
            // Only a switch away from XvY clears the axis bounds; setting Minimum and Maximum to
            // null returns both axes to automatic range. If the first order throws, the catch
            // clears them in reverse order.
            if (chartType == (int)viewType.XvY)
            {
                chartType = (int)viewType.histogram;
                try
                {
                    lx.Minimum = null;
                    lx.Maximum = null;
                }
                catch (Exception e1)
                {
                    lx.Maximum = null;
                    lx.Minimum = null;
                }
                try
                {
                    ly.Minimum = null;
                    ly.Maximum = null;
                }
                catch (Exception e1)
                {
                    ly.Maximum = null;
                    ly.Minimum = null;
                }

            }
            // The chart-type toggles are kept exclusive by hand before the context-menu handler
            // redraws the chart.
            TB_chartHisto.IsChecked = true;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartHistoCM_Clicked(sender, null);
        }

        private void TB_chartLine_Click(object sender, RoutedEventArgs e)
        {
            // A null Interval lets each axis choose its own tick spacing again.
            lx.Interval = null;
            ly.Interval = null;

            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = true;
            TB_chartScatter.IsChecked = false;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartLineCM_Clicked(sender, null);
        }

        private void TB_chartScatter_Click(object sender, RoutedEventArgs e)
        {
            lx.Interval = null;
            ly.Interval = null;
            TB_chartHisto.IsChecked = false;
            TB_charTLine.IsChecked = false;
            TB_chartScatter.IsChecked = true;
            TB_chartXvY.IsChecked = false;
            TB_chartDelta.IsChecked = false;
            chartScatterCM_Clicked(sender, null);
        }
        // Sigma Logic  **********************************************************************************
        private logData getLogFile(int index)
        {
            logData ld = new logData();
            bool found = false;
            // Only logs selected in the App's listBox1 are searched, for one whose id equals
            // index. The new logData made above is replaced on a match, and null is returned when
            // no selected log matches.
            ListBox sellist = ((App)(Application.Current)).listBox1;
            foreach (logData l in sellist.SelectedItems)
            {
                if (index == l.id)
                {
                    ld = l;
                    found = true;
                    break;
                }
            }
            if (found)
            {
                return ld;
            }
            return null;
        }

        /// <summary>
        /// Uses td2's lindex, hindex and pindex to find a log, header and part, then flags the
        /// part's test entries and/or the part itself. filterData sets testFiltered, and filterPart
        /// sets partFiltered (only when filterData is also true) and the part's filtered flag.
        /// Nothing happens if the log isn't among the selected ones.
        /// </summary>
        private void applyFilter(testData2 td2, bool filterPart, bool filterData)
        {
            DataGrid tnHeaderList = ((App)(Application.Current)).testSelDataGrid;
            headerData hd = new headerData();
            logData ld = getLogFile((int)td2.lindex);
            if (ld != null)
            {
                try
                {
                    // If no header has index equal to hindex, td[0] throws and the catch falls
                    // back to the header selected in the App's testSelDataGrid.
                    List<headerData> td = ld.headers.ToList().Where(tests => tests.index == td2.hindex).ToList<headerData>();
                    hd = td[0];
                }
                catch
                {
                    hd = (headerData)tnHeaderList.SelectedItem;
                }
                // pindex indexes pdata directly, so it must be a valid position in that list.
                partData pd = ld.pdata[(int)td2.pindex];
                ListCollectionView testView = ((App)(Application.Current)).testView;
                List<testData3> std = new List<testData3>();
                try
                {
                    // A test entry belongs to this part when its index equals the part's index. If
                    // the lookup throws, the list is left empty and no test entry is flagged.
                    std = (hd.testdata.ToList().Where(tests => tests.index == pd.index).ToList<testData3>());
                }
                catch (Exception sx)
                {
                    std.Clear();
                }
                if (filterData)
                {
                    foreach (testData3 td3 in std)
                    {
                        td3.testFiltered = true;
                        if (filterPart)
                        {
                            td3.partFiltered = true;
                        }
                    }
                }
                // filterPart flags the part even when filterData is false, so a call with (false,
                // true) marks only pd.
                if (filterPart)
                {
                    pd.filtered = true;
                }
            }
        }
    }
}
