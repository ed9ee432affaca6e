/*
 * Lets the user drag a rectangle over the chart to zoom into that region. While the button is held
 * (mouse_down), the move handler sets mouseMoved and redraws a translucent rectangle on the
 * template's ChartSelectCanvas, from mouseDownPos to the pointer. On release after a drag, the
 * pointer is turned into data coordinates through the series axes and stored in z_x2/z_y2. That
 * point is sorted against z_x1/z_y1, written to the lx/ly axis limits and passed to
 * updateChartSel. chartType decides what Series[0] is cast to: 1 is a line series, 2 a column
 * series, and 3 or 4 a scatter series. Line and scatter charts get a free rectangle, while column
 * charts get a full-height band.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for statWindow.xaml
    /// </summary>
    public partial class statWindow : Window
    {
        /// <summary>
        /// Ends a drag-zoom. The release point is read only when mouseMoved is set, and the zoom is
        /// applied only when mouse_down is also set. Both flags are cleared at the end either way,
        /// so the next press starts fresh.
        /// </summary>
        private void CrosshairContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gt.Clear();
            
            if (mouseMoved)
            {
                // The selection canvas is looked up by name in the chart's control template; the
                // cast assumes the template holds a Canvas under that name.
                Canvas chartRootPanel = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                if (chartType == 1)
                {
                    if (chart1.Series.Count > 0)
                    {
                        // The cast requires Series[0] to be a LineSeries whenever chartType is 1;
                        // the Count check above only guards against a chart with no series.
                        LineSeries lineseries = (LineSeries)chart1.Series[0];
                        Point locationOnChart = e.GetPosition(lineseries);
                        // The position is taken relative to the series, so X maps straight onto
                        // the independent axis. If either axis gives null for the position, the
                        // whole zoom step is skipped.
                        IComparable argument = lineseries.IndependentAxis.GetValueAtPosition(new UnitValue(locationOnChart.X, Unit.Pixels));
                        // The value is read at canvas height minus Y, so Y is measured up from the
                        // bottom edge. For example, with a canvas 300 high, a release at Y = 50 is
                        // read at 250.
                        IComparable value = lineseries.DependentRangeAxis.GetValueAtPosition(new UnitValue(chartRootPanel.ActualHeight - locationOnChart.Y, Unit.Pixels));
                        if (argument != null && value != null)
                        {
                            // These are unboxing casts and throw unless both axes return boxed
                            // doubles, so both axes must be numeric.
                            z_x2 = (double)argument;
                            z_y2 = (double)value;

                            if (mouse_down)
                            {
                                // Hiding the canvas takes the drag rectangle out of view once the
                                // zoom is applied.
                                chartRootPanel.Visibility = System.Windows.Visibility.Hidden;

                                // ax/bx and ay/by receive the sorted x and y ranges, so
                                // updateChartSel always gets the low bound before the high one.
                                double ax = 0, bx = 0, ay = 0, by = 0;

                                // Sorting makes the zoom independent of drag direction: a drag
                                // from x = 8 back to x = 3 still sets Minimum 3 and Maximum 8.
                                if (z_x1 < z_x2)
                                {
                                    // Both limits are cleared before the new pair is assigned, so
                                    // neither new limit is set while the other still holds the
                                    // previous range.
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    lx.Minimum = z_x1;
                                    lx.Maximum = z_x2;
                                    ax = z_x1;
                                    bx = z_x2;
                                }
                                else
                                {
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    lx.Minimum = z_x2;
                                    lx.Maximum = z_x1;
                                    ax = z_x2;
                                    bx = z_x1;

                                }

                                // Line charts also zoom on y, with the two y values sorted the
                                // same way as x.
                                if (z_y1 < z_y2)
                                {
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    ly.Minimum = z_y1;
                                    ly.Maximum = z_y2;
                                    ay = z_y1; 
                                    by = z_y2;
                                }
                                else
                                {
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    ly.Minimum = z_y2;
                                    ly.Maximum = z_y1;
                                    ay = z_y2;
                                    by = z_y1;
                                }

                                // clear is false here, and both sorted ranges are passed on.
                                updateChartSel(chart1,false,ax,bx,ay,by);

                            }
                        }
                    }
                }
                else if (chartType == 2)
                {
                    if (chart1.Series.Count > 0)
                    {
                        // The cast requires Series[0] to be a ColumnSeries whenever chartType is
                        // 2.
                        ColumnSeries colseries = (ColumnSeries)chart1.Series[0];
                        Point locationOnChart = e.GetPosition(colseries);
                        IComparable argument = colseries.IndependentAxis.GetValueAtPosition(new UnitValue(locationOnChart.X, Unit.Pixels));
                        IComparable value = colseries.DependentRangeAxis.GetValueAtPosition(new UnitValue(locationOnChart.Y, Unit.Pixels));
                        if (argument != null && value != null)
                        {
                            z_x2 = (double)argument;
                            z_y2 = (double)value;

                            if (mouse_down)
                            {
                                chartRootPanel.Visibility = System.Windows.Visibility.Hidden;

                                // Column charts zoom on x only. The ly limits are reset to null,
                                // and updateChartSel gets just the sorted x range, with clear set
                                // to true.
                                if (z_x1 < z_x2)
                                {
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    lx.Minimum = z_x1;
                                    lx.Maximum = z_x2;
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    updateChartSel(chart1,true,z_x1,z_x2);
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

                // Types 3 and 4 are handled alike, both through a ScatterSeries.
                if ((chartType == 3)||(chartType==4))
                {
                    if (chart1.Series.Count > 0)
                    {
                        ScatterSeries scatterseries = (ScatterSeries)chart1.Series[0];
                        Point locationOnChart = e.GetPosition(scatterseries);
                        IComparable argument = scatterseries.IndependentAxis.GetValueAtPosition(new UnitValue(locationOnChart.X, Unit.Pixels));
                        IComparable value = scatterseries.DependentRangeAxis.GetValueAtPosition(new UnitValue(chartRootPanel.ActualHeight - locationOnChart.Y, Unit.Pixels));
                        if (argument != null && value != null)
                        {
                            z_x2 = (double)argument;
                            z_y2 = (double)value;

                            if (mouse_down)
                            {
                                chartRootPanel.Visibility = System.Windows.Visibility.Hidden;

                                // For scatter charts only lx is narrowed and ly is reset to null.
                                // The sorted y range is still passed to updateChartSel, chosen by
                                // the nested comparison below.
                                if (z_x1 < z_x2)
                                {
                                    lx.Minimum = null;
                                    lx.Maximum = null;
                                    lx.Minimum = z_x1;
                                    lx.Maximum = z_x2;
                                    ly.Minimum = null;
                                    ly.Maximum = null;
                                    if (z_y1 < z_y2)
                                    {
                                        updateChartSel(chart1, false,z_x1,z_x2,z_y1,z_y2);
                                        
                                    }
                                    else
                                    {
                                        updateChartSel(chart1, false, z_x1, z_x2, z_y2,z_y1);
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

            // Both flags are reset on every release, zoom or not, so a later click without
            // movement cannot reuse an old drag.
            mouse_down = false;
            mouseMoved = false;
        }

        /// <summary>
        /// Redraws the selection rectangle on each move while the button is held. Setting
        /// mouseMoved here is what allows the release handler to zoom, so a click with no movement
        /// changes nothing.
        /// </summary>
        private void CrosshairContainer_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (mouse_down)
            {
                mouseMoved = true;
                
                // The same named canvas the release handler hides is the one the rectangle is
                // drawn on.
                Canvas chartRootPanel = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                Grid gG = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);
                
                double h = gG.ActualHeight;
                double t = Canvas.GetTop(chartRootPanel);
                double b = Canvas.GetBottom(chartRootPanel);

                if (chartType == 1)
                {

                    // Series[0] is cast by chartType here too, matching the cast the release
                    // handler uses.
                    LineSeries lineseries = (LineSeries)chart1.Series[0];
                    Point locationOnChart = e.GetPosition(lineseries);
                    // The canvas is cleared on every move, so only the latest rectangle is shown
                    // rather than a trail.
                    chartRootPanel.Children.Clear();
                    //Show the rectasngle on the canvas
                    Rectangle rect = new Rectangle();
                    //Calculate the Width and Height from the mouse co-ordinates
                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        // Width and height are absolute differences: a press at (100, 50) with the
                        // pointer at (40, 80) gives width 60 and height 30.
                        rect.Width = locationOnChart.X - mouseDownPos.X;
                    }
                    else
                    {
                        rect.Width = mouseDownPos.X - locationOnChart.X;
                    }
                    if (mouseDownPos.Y < locationOnChart.Y)
                    {
                        rect.Height = locationOnChart.Y - mouseDownPos.Y;
                    }
                    else
                    {
                        rect.Height = mouseDownPos.Y - locationOnChart.Y;
                    }

                    // The top-left corner is the smaller X paired with the smaller Y, which is
                    // (40, 50) in the example above. It is set as a Margin, offsetting the
                    // rectangle from the canvas origin because no Canvas.Left or Canvas.Top is
                    // given.
                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        if (mouseDownPos.Y < locationOnChart.Y)
                        {
                            rect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(mouseDownPos.X, locationOnChart.Y, 0, 0);
                        }
                    }
                    else
                    {
                        if (mouseDownPos.Y < locationOnChart.Y)
                        {
                            rect.Margin = new Thickness(locationOnChart.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(locationOnChart.X, locationOnChart.Y, 0, 0);
                        }
                    }

                    // A new brush and rectangle are built on every move, since the previous ones
                    // were removed by the Clear above.
                    SolidColorBrush scb = new SolidColorBrush(System.Windows.Media.Colors.LightSteelBlue);

                    //Change color and inner arear
                    rect.Stroke = System.Windows.Media.Brushes.Maroon;
                    rect.StrokeThickness = 1.0;
                    rect.Fill = scb;
                    // Opacity applies to the whole rectangle, stroke included, so the chart stays
                    // visible beneath the selection.
                    rect.Opacity = 0.2;
                    chartRootPanel.Children.Add(rect);
                
                }
                else if (chartType == 2)
                {
                    // The cast requires a ColumnSeries whenever chartType is 2.
                    ColumnSeries columnseries = (ColumnSeries)chart1.Series[0];
                    Point locationOnChart = e.GetPosition(columnseries);
                    chartRootPanel.Children.Clear();
                    //Show the rectasngle on the canvas
                    Rectangle rect = new Rectangle();
                    //Calculate the Width and Height from the mouse co-ordinates
                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        rect.Width = locationOnChart.X - mouseDownPos.X;
                    }
                    else
                    {
                        rect.Width = mouseDownPos.X - locationOnChart.X;
                    }
                    // Column charts select a vertical band: the height spans the whole canvas and
                    // only the X extent follows the mouse.
                    rect.Height = chartRootPanel.ActualHeight;

                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        // The top margin is 0, so the band starts at the top of the canvas and
                        // only its left edge moves with the drag.
                        rect.Margin = new Thickness(mouseDownPos.X, 0, 0, 0);
                    }
                    else
                    {
                        rect.Margin = new Thickness(locationOnChart.X, 0, 0, 0);
                    }

                    SolidColorBrush scb = new SolidColorBrush(System.Windows.Media.Colors.LightSteelBlue);

                    //Change color and inner arear
                    rect.Stroke = System.Windows.Media.Brushes.Maroon;
                    rect.StrokeThickness = 1.0;
                    rect.Fill = scb;
                    rect.Opacity = 0.2;
                    chartRootPanel.Children.Add(rect);
                }
                else if ((chartType==3)||(chartType==4))
                {

                    // Scatter charts draw the same free rectangle as line charts, with the same
                    // width, height and corner rules.
                    ScatterSeries scatterseries = (ScatterSeries)chart1.Series[0];
                    Point locationOnChart = e.GetPosition(scatterseries);
                    chartRootPanel.Children.Clear();
                    //Show the rectasngle on the canvas
                    Rectangle rect = new Rectangle();
                    //Calculate the Width and Height from the mouse co-ordinates
                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        rect.Width = locationOnChart.X - mouseDownPos.X;
                    }
                    else
                    {
                        rect.Width = mouseDownPos.X - locationOnChart.X;
                    }
                    if (mouseDownPos.Y < locationOnChart.Y)
                    {
                        rect.Height = locationOnChart.Y - mouseDownPos.Y;
                    }
                    else
                    {
                        rect.Height = mouseDownPos.Y - locationOnChart.Y;
                    }

                    if (mouseDownPos.X < locationOnChart.X)
                    {
                        if (mouseDownPos.Y < locationOnChart.Y)
                        {
                            rect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(mouseDownPos.X, locationOnChart.Y, 0, 0);
                        }
                    }
                    else
                    {
                        if (mouseDownPos.Y < locationOnChart.Y)
                        {
                            rect.Margin = new Thickness(locationOnChart.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(locationOnChart.X, locationOnChart.Y, 0, 0);
                        }
                    }

                    SolidColorBrush scb = new SolidColorBrush(System.Windows.Media.Colors.LightSteelBlue);

                    //Change color and inner arear
                    rect.Stroke = System.Windows.Media.Brushes.Maroon;
                    rect.StrokeThickness = 1.0;
                    rect.Fill = scb;
                    rect.Opacity = 0.2;
                    chartRootPanel.Children.Add(rect);
                }
            }
        }


        /// <summary>
        /// Empty handler; selection changes on the line series have no effect.
        /// </summary>
        private void lineseries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void LineSeries_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int Z = 0;

            LineSeries LS = sender as LineSeries;
            DataPoint selectedPoint = LS.SelectedItem as DataPoint;
            
        }

        /// <summary>
        /// Empty handler; selection changes on the scatter series have no effect.
        /// </summary>
        private void scatterseries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Forwards to the full overload with NaN in all four bounds.
        /// </summary>
        private void updateChartSel(Chart chart, Boolean clear)
        {
            updateChartSel(chart, clear, double.NaN,double.NaN,double.NaN,double.NaN);
        }
        /// <summary>
        /// Forwards the x range with NaN for both y bounds; the column-chart release path calls
        /// this form.
        /// </summary>
        private void updateChartSel(Chart chartTemp, Boolean clear, double xmin, double xmax)
        {
            updateChartSel(chartTemp, clear, xmin, xmax, double.NaN, double.NaN);
        }
    }
}
