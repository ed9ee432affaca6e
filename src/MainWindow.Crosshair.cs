/*
 * Turns a left-button drag over chart1 into a zoom. Pressing records the start point both in
 * pixels and in axis values, moving draws a translucent selection rectangle on the
 * ChartSelectCanvas template part, and releasing converts the end point, orders the two corners
 * into bounds for lx and ly and passes the range to updateChartSel. The three handlers share
 * mouse_down, mouseMoved, mouseDownPos and z_x1 to z_y2, so a zoom happens only when a press is
 * followed by at least one move before release. chartType picks the series kind: 1 for line, 2 for
 * column (horizontal range only), and 3 or 4 for scatter. Two element lookups and a save command
 * that opens its dialog only when a list item is selected complete the file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.DataVisualization;
using System.IO;
using System.Windows.Controls.DataVisualization.Charting;

namespace galmeTec
{
    public partial class MainWindow : Window
    {
        #region ChartSelectInteractions

        /// <summary>
        /// Starts a drag. Whatever the chart type, only chart1.Series[0] is used to map pixels to
        /// axis values, and nothing happens at all when the chart has no series.
        /// </summary>
        private void CrosshairContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looked up through chart1's template rather than the window, since the canvas belongs
            // to the chart's control template.
            Canvas ChartSelectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);

            if(chartType == 1)
            {
                if (chart1.Series.Count > 0)
                {
                    LineSeries lines = (LineSeries)chart1.Series[0];
                    // The position is taken relative to the series so that its pixels line up with
                    // the pixel space the axes convert from.
                    Point clickPt = e.GetPosition(lines);
                    mouseDownPos = clickPt;
                    ChartSelectCanvas.Visibility = Visibility.Visible;
                    // The cast to IRangeAxis throws InvalidCastException if the independent axis
                    // does not implement it.
                    IComparable posX = ((IRangeAxis)lines.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                    // The click's Y counts down from the top, so it is turned into a distance up
                    // from the bottom before lookup: with a 300-pixel canvas, a click at Y=50 asks
                    // for the value 250 pixels up. This relies on ChartSelectCanvas being as tall
                    // as the plot.
                    IComparable posY = ((LineAreaBaseSeries<LineDataPoint>)lines).DependentRangeAxis.GetValueAtPosition(new UnitValue(ChartSelectCanvas.ActualHeight - clickPt.Y, Unit.Pixels));
                    // mouse_down is set only when both values came back, so without them the later
                    // move and release never zoom, even though the canvas has already been made
                    // visible.
                    if (posX != null && posY != null)
                    {
                        mouse_down = true;
                        // These unboxing casts need the axes to return boxed doubles; any other
                        // value type throws here.
                        z_x1 = (double)posX;
                        z_y1 = (double)posY;
                    }
                }
            }
            else if(chartType == 2)
            {
                if (chart1.Series.Count > 0)
                {
                    ColumnSeries bars = (ColumnSeries)chart1.Series[0];
                    Point clickPt = e.GetPosition(bars);
                    mouseDownPos = clickPt;
                    ChartSelectCanvas.Visibility = Visibility.Visible;
                    IComparable posX = ((IRangeAxis)bars.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                    // Unlike the line and scatter branches, Y is looked up without flipping, but
                    // the release path for columns never uses z_y1 or z_y2.
                    IComparable posY = ((ColumnBarBaseSeries<ColumnDataPoint>)bars).DependentRangeAxis.GetValueAtPosition(new UnitValue(clickPt.Y, Unit.Pixels));
                    if (posX != null && posY != null)
                    {
                        mouse_down = true;
                        z_x1 = (double)posX;
                        z_y1 = (double)posY;
                    }
                }
            }
            // Types 3 and 4 share the scatter handling, using the same bottom-up Y conversion as
            // the line branch.
            if(chartType == 3 || chartType == 4)
            {
                if (chart1.Series.Count > 0)
                {
                    ScatterSeries scatter = (ScatterSeries)chart1.Series[0];
                    Point clickPt = e.GetPosition(scatter);
                    mouseDownPos = clickPt;
                    ChartSelectCanvas.Visibility = Visibility.Visible;
                    IComparable posY = scatter.DependentRangeAxis.GetValueAtPosition(new UnitValue(ChartSelectCanvas.ActualHeight - clickPt.Y, Unit.Pixels));
                    IComparable posX = ((IRangeAxis)scatter.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                    if (posX != null && posY != null)
                    {
                        mouse_down = true;
                        z_x1 = (double)posX;
                        z_y1 = (double)posY;
                    }
                }
            }
        }


        /// <summary>
        /// Ends a drag and applies the zoom. Nothing is zoomed when the mouse never moved while the
        /// button was down, so a plain click only clears the drag flags.
        /// </summary>
        private void CrosshairContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // mouseMoved is set only by the move handler while mouse_down is true, so this also
            // implies a valid press.
            if (mouseMoved)
            {
                Canvas ChartSelectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                if (chartType == 1)
                {
                    if (chart1.Series.Count > 0)
                    {
                        LineSeries lines = (LineSeries)chart1.Series[0];
                        Point clickPt = e.GetPosition(lines);
                        IComparable posX = ((IRangeAxis)lines.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                        IComparable posY = ((LineAreaBaseSeries<LineDataPoint>)lines).DependentRangeAxis.GetValueAtPosition(new UnitValue(ChartSelectCanvas.ActualHeight - clickPt.Y, Unit.Pixels));
                        if (posX != null && posY != null)
                        {
                            // The end point is stored even if the press failed, but it is used
                            // only when mouse_down confirms a start point exists.
                            z_x2 = (double)posX;
                            z_y2 = (double)posY;
                            if (mouse_down)
                            {
                                // The rubber-band rectangle is hidden once the zoom is applied;
                                // its children are left on the canvas until the next move clears
                                // them.
                                ChartSelectCanvas.Visibility = Visibility.Hidden;
                                double selxMin = 0, selxMax = 0, selyMin = 0, selyMax = 0;
                                {
                                    // Corners are ordered so the drag direction does not matter:
                                    // dragging from X=5 to X=2 takes the else branch and gives
                                    // Minimum 2 and Maximum 5.
                                    if (z_x1 < z_x2)
                                    {
                                        // Both bounds are cleared before either is set, so the new
                                        // pair is applied starting from an open range instead of
                                        // against the previous bounds.
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x1;
                                        lx.Maximum = z_x2;
                                        selxMin = z_x1;
                                        selxMax = z_x2;
                                    }
                                    else
                                    {
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x2;
                                        lx.Maximum = z_x1;
                                        selxMin = z_x2;
                                        selxMax = z_x1;
                                    }
                                    // The line chart is the only type whose Y bounds are set on ly
                                    // as well as X bounds on lx.
                                    if (z_y1 < z_y2)
                                    {
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        ly.Minimum = z_y1;
                                        ly.Maximum = z_y2;

                                        selyMin = z_y1;
                                        selyMax = z_y2;
                                    }
                                    else
                                    {
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        ly.Minimum = z_y2;
                                        ly.Maximum = z_y1;

                                        selyMin = z_y2;
                                        selyMax = z_y1;
                                    }
                                    // The same ordered bounds set on lx and ly are passed on, with
                                    // false as the second argument.
                                    updateChartSel(chart1, false, selxMin, selxMax, selyMin, selyMax);
                                }
                            }
                        }
                    }
                }
                else if(chartType == 2)
                {
                    if (chart1.Series.Count > 0)
                    {
                        ColumnSeries bars = (ColumnSeries)chart1.Series[0];
                        Point clickPt = e.GetPosition(bars);
                        IComparable posX = ((IRangeAxis)bars.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                        IComparable posY = ((ColumnBarBaseSeries<ColumnDataPoint>)bars).DependentRangeAxis.GetValueAtPosition(new UnitValue(clickPt.Y, Unit.Pixels));
                        if (posX != null && posY != null)
                        {
                            z_x2 = (double)posX;
                            z_y2 = (double)posY;
                            if (mouse_down)
                            {
                                ChartSelectCanvas.Visibility = Visibility.Hidden;
                                {
                                    // Columns zoom horizontally only: ly is left open so the
                                    // vertical range is free, and updateChartSel gets true and
                                    // just the two X bounds.
                                    if (z_x1 < z_x2)
                                    {
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x1;
                                        lx.Maximum = z_x2;
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        updateChartSel(chart1, true, z_x1, z_x2);
                                    }
                                    else
                                    {
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x2;
                                        lx.Maximum = z_x1;
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        updateChartSel(chart1, true, z_x2, z_x1);
                                    }
                                }
                            }
                        }
                    }
                }
                // For scatter, X bounds go on lx while ly is cleared, so the Y range reaches only
                // updateChartSel.
                if(chartType == 3 || chartType == 4)
                {
                    if (chart1.Series.Count > 0)
                    {
                        ScatterSeries scatter = (ScatterSeries)chart1.Series[0];
                        Point clickPt = e.GetPosition(scatter);
                        IComparable posX = ((IRangeAxis)scatter.IndependentAxis).GetValueAtPosition(new UnitValue(clickPt.X, Unit.Pixels));
                        IComparable posY = scatter.DependentRangeAxis.GetValueAtPosition(new UnitValue(ChartSelectCanvas.ActualHeight - clickPt.Y, Unit.Pixels));
                        if (posX != null && posY != null)
                        {
                            z_x2 = (double)posX;
                            z_y2 = (double)posY;
                            if (mouse_down)
                            {
                                ChartSelectCanvas.Visibility = Visibility.Hidden;
                                {
                                    if (z_x1 < z_x2)
                                    {
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x1;
                                        lx.Maximum = z_x2;
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        // The Y pair is ordered the same way as X before being
                                        // passed, giving four call forms for the four drag
                                        // directions.
                                        if (z_y1 < z_y2)
                                        {
                                            updateChartSel(chart1, false, z_x1, z_x2, z_y1, z_y2);
                                        }
                                        else
                                        {
                                            updateChartSel(chart1, false, z_x1, z_x2, z_y2, z_y1);
                                        }
                                    }
                                    else
                                    {
                                        lx.Minimum = null;
                                        lx.Maximum = null;
                                        lx.Minimum = z_x2;
                                        lx.Maximum = z_x1;
                                        ly.Minimum = null;
                                        ly.Maximum = null;
                                        if (z_y1 < z_y2)
                                        {
                                            updateChartSel(chart1, false, z_x2, z_x1, z_y1, z_y2);
                                        }
                                        else
                                        {
                                            updateChartSel(chart1, false, z_x2, z_x1, z_y2, z_y1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Both flags are reset on every release, whether or not a zoom was applied, so the
            // next press starts a fresh drag.
            mouse_down = false;
            mouseMoved = false;
        }

        /// <summary>
        /// Redraws the selection rectangle on each move while the button is held. The rectangle is
        /// built from the stored press point and the current point, both relative to the series,
        /// but drawn on ChartSelectCanvas, so it lines up with the drag only while the two share a
        /// top-left corner.
        /// </summary>
        private void CrosshairContainer_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (mouse_down)
            {
                // Marks the drag as real so the release handler will zoom.
                mouseMoved = true;
                Canvas ChartSelectCanvas = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                Grid ChartSelectGridContainer = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);
                double height = ChartSelectGridContainer.ActualHeight;

                double topCanvas = Canvas.GetTop(ChartSelectCanvas);

                double botCanvas = Canvas.GetBottom(ChartSelectCanvas);
                if (chartType == 1)
                {
                    // Series[0] is read without a count check; this relies on mouse_down being set
                    // only by a press made while the chart had a series.
                    LineSeries lines = (LineSeries)chart1.Series[0];
                    Point clickPt = e.GetPosition(lines);
                    // Clearing first keeps a single rectangle on the canvas instead of one per
                    // move event.
                    ChartSelectCanvas.Children.Clear();

                    Rectangle myRect = new Rectangle();
                    // Width and height are absolute differences, since a Rectangle cannot take a
                    // negative size.
                    if (mouseDownPos.X < clickPt.X)
                    {
                        myRect.Width = clickPt.X - mouseDownPos.X;
                    }
                    else
                    {
                        myRect.Width = mouseDownPos.X - clickPt.X;
                    }
                    if (mouseDownPos.Y < clickPt.Y)
                    {
                        myRect.Height = clickPt.Y - mouseDownPos.Y;
                    }
                    else
                    {
                        myRect.Height = mouseDownPos.Y - clickPt.Y;
                    }
                    // The top-left corner is the smaller X and smaller Y of the two points,
                    // applied through Margin because no Canvas.Left or Canvas.Top is set: pressing
                    // at (100,50) and moving to (60,80) gives width 40, height 30 and margin
                    // (60,50).
                    if(mouseDownPos.X < clickPt.X)
                    {
                        if(mouseDownPos.Y < clickPt.Y)
                        {
                            myRect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        }else
                        {
                            myRect.Margin = new Thickness(mouseDownPos.X, clickPt.Y, 0, 0);
                        }
                    }
                    else if(mouseDownPos.Y < clickPt.Y)
                    {
                        myRect.Margin = new Thickness(clickPt.X, mouseDownPos.Y, 0, 0);
                    }
                    else
                    {
                        myRect.Margin = new Thickness(clickPt.X, clickPt.Y, 0, 0);
                    }
                    // A new brush and rectangle are made on every move; opacity 0.2 keeps the data
                    // underneath visible.
                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                    mySolidColorBrush.Color = Color.FromRgb(176, 196, 222);

                    myRect.Stroke = Brushes.Maroon;
                    myRect.StrokeThickness = 1;
                    myRect.Fill = mySolidColorBrush;
                    myRect.Opacity = 0.2;
                    ChartSelectCanvas.Children.Add(myRect);
                }
                else if(chartType == 2)
                {
                    ColumnSeries bars = (ColumnSeries)chart1.Series[0];
                    Point clickPt = e.GetPosition(bars);
                    ChartSelectCanvas.Children.Clear();
                    Rectangle myRect = new Rectangle();

                    if (mouseDownPos.X < clickPt.X)
                    {
                        myRect.Width = clickPt.X - mouseDownPos.X;
                    }
                    else
                    {
                        myRect.Width = mouseDownPos.X - clickPt.X;
                    }
                    // For columns the band spans the full canvas height, matching the release
                    // path, which zooms only the horizontal range.
                    myRect.Height = ChartSelectCanvas.ActualHeight;
                    if(mouseDownPos.X < clickPt.X)
                    {
                        // Only the left edge depends on drag direction; the top is always the
                        // canvas top.
                        myRect.Margin = new Thickness(mouseDownPos.X, 0, 0, 0);
                    }
                    else
                    {
                        myRect.Margin = new Thickness(clickPt.X, 0, 0, 0);
                    }

                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                    mySolidColorBrush.Color = Color.FromRgb(176, 196, 222);

                    myRect.Stroke = Brushes.Maroon;
                    myRect.StrokeThickness = 1;
                    myRect.Fill = mySolidColorBrush;
                    myRect.Opacity = 0.2;
                    ChartSelectCanvas.Children.Add(myRect);
                }
                else if(chartType == 3 || chartType == 4)
                {
                    // Scatter uses the same free two-dimensional rectangle as the line chart,
                    // though its release applies only X bounds to lx.
                    ScatterSeries scatter = (ScatterSeries)chart1.Series[0];
                    Point clickPt = e.GetPosition(scatter);
                    ChartSelectCanvas.Children.Clear();
                    Rectangle myRect = new Rectangle();

                    if (mouseDownPos.X < clickPt.X)
                    {
                        myRect.Width = clickPt.X - mouseDownPos.X;
                    }
                    else
                    {
                        myRect.Width = mouseDownPos.X - clickPt.X;
                    }
                    if (mouseDownPos.Y < clickPt.Y)
                    {
                        myRect.Height = clickPt.Y - mouseDownPos.Y;
                    }
                    else
                    {
                        myRect.Height = mouseDownPos.Y - clickPt.Y;
                    }
                    if (mouseDownPos.X < clickPt.X)
                    {
                        if (mouseDownPos.Y < clickPt.Y)
                        {
                            myRect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            myRect.Margin = new Thickness(mouseDownPos.X, clickPt.Y, 0, 0);
                        }
                    }
                    else if (mouseDownPos.Y < clickPt.Y)
                    {
                        myRect.Margin = new Thickness(clickPt.X, mouseDownPos.Y, 0, 0);
                    }
                    else
                    {
                        myRect.Margin = new Thickness(clickPt.X, clickPt.Y, 0, 0);
                    }

                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                    mySolidColorBrush.Color = Color.FromRgb(176, 196, 222);

                    myRect.Stroke = Brushes.Maroon;
                    myRect.StrokeThickness = 1;
                    myRect.Fill = mySolidColorBrush;
                    myRect.Opacity = 0.2;
                    ChartSelectCanvas.Children.Add(myRect);
                }
            }
        }
        #endregion //ChartSelectInteractions

        /// <summary>
        /// Uses chart1.FindName, not chart1.Template.FindName as the handlers do, so it searches
        /// chart1's own name scope; the as cast yields null when nothing is found or the element is
        /// not a Grid.
        /// </summary>
        protected Grid chartSelGridFinder
        {
            get
            {
                return this.chart1.FindName("ChartSelectGrid") as Grid;
            }
        }

        /// <summary>
        /// Opens the saveAdv dialog styled with the background and row colors from cset, or reports
        /// an error when no item in listBox1 is selected.
        /// </summary>
        private void FileSave(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so any value of zero or more means an
            // item is chosen.
            if (listBox1.SelectedIndex >= 0)
            {
                
                saveAdv sa = new saveAdv();
                sa.Background = cset.backGroundColor;
                sa.dataGrid1.AlternatingRowBackground = cset.gridAltRowColor;
                sa.dataGrid1.RowBackground = cset.gridRowColor;
                // ShowDialog is modal, so this handler does not return until the dialog closes.
                sa.ShowDialog();
            }
            else
            {
                MessageBox.Show("No File Selected", "Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Same lookup as chartSelGridFinder for the element named DataGrid2; it returns null
        /// unless that element exists in chart1's name scope and is a Grid.
        /// </summary>
        public Grid getDataGrid2
        {
            get
            {
                return this.chart1.FindName("DataGrid2") as Grid;
            }
        }
    }
}
