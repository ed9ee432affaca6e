/*
 * Charts headerData columns taken from the logData selected in the application's shared list box,
 * zooms on a dragged rectangle, and draws crimson limit markers. Both updateChart overloads refill
 * testSelDataGrid and then run its selection-changed handler; the first grid entry later supplies
 * the low and high limits that PlotArea_SizeChanged draws. chartType decides how chart1's first
 * series is read: 1 as a LineSeries, 2 as a ColumnSeries, 3 and 4 as a ScatterSeries. A
 * left-button press stores one drag corner in z_x1/z_y1, and the release stores the other in
 * z_x2/z_y2, sets the lx and ly bounds and passes the sorted range to updateChartSel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Shapes;
using System.Windows.Media;
using LogicNP.CryptoLicensing;
using System.Windows.Media.Animation;

namespace galmeTec
{
  public partial class chartWindow : System.Windows.Window
  {
    /// <summary>
    /// Placeholder until an updateChart call swaps in the list box held by App, whose SelectedItem
    /// is read as the current logData.
    /// </summary>
    private ListBox listBox1 = new ListBox();
        /// <summary>
        /// Adds one grid row per requested header index, matching on headerData.index against the
        /// selected log's headers. An index with no match is skipped, and for duplicate matches
        /// only the first is used. If nothing is selected, the grid stays empty and the
        /// selection-changed handler is not run.
        /// </summary>
        public void updateChart(List<int> headerIndexes) //For right click in Fullview to enable X-Y, Delta, and Scatter
        {
            hd.Clear();
            testSelDataGrid.Items.Clear();
            listBox1 = ((App)Application.Current).listBox1;    
                logData d = (logData)listBox1.SelectedItem;
                if (d != null)
                {
                    foreach (int hIndex in headerIndexes)
                    {
                        List<headerData> headerList = new List<headerData>();
                        headerList = d.headers.Where(headers => headers.index == hIndex).ToList();
                        if (headerList.Count > 0)
                        {
                            testSelDataGrid.Items.Add(headerList[0]);
                        }
                    }
                    // Passing null event args runs the same refresh a user selection would
                    // trigger, now using the rows just added.
                    testSelDataGrid_SelectionChanged(this, null);
                }
        }

        /// <summary>
        /// Unlike the index overload, the given headers are added as they are and the handler runs
        /// whether or not a log is selected.
        /// </summary>
        public void updateChart(List<headerData> headers) //For col merge
        {
            hd.Clear();
            testSelDataGrid.Items.Clear();
            listBox1 = ((App)Application.Current).listBox1;
            logData d = (logData)listBox1.SelectedItem;
                        foreach (headerData header in headers)
                        {
                            testSelDataGrid.Items.Add(header);
                        }
                        testSelDataGrid_SelectionChanged(this, null);
            
        }

    public List<chartData> chData;
    private bool dpNever = false;
    private bool showData = false;
    private bool openDlg = false;
    public bool zoomToLimits = false;
    private bool dpDynamic = true;
    private int maxDataPoints = 5000;
    private bool showYAxisGridlines = true;
    private bool showXAxisGridlines = true;

    private List<System.Windows.Media.Brush> sBrush = new List<System.Windows.Media.Brush>();
    /// <summary>
    /// Its first item is read as the headerData whose ftLow/ftHi limits are drawn, so the marker
    /// code expects at least one row.
    /// </summary>
    private DataGrid testSelDataGrid = new DataGrid();

    private List<headerData> hd = new List<headerData>();
    
    private System.Windows.Media.FontFamily axFontFamily = new System.Windows.Media.FontFamily("Arial");
    private double axFontSize = 12;
    private System.Windows.FontWeight axFontWeight = FontWeights.Bold;
    private System.Windows.FontStyle axFontStyle = FontStyles.Normal;
    /// <summary>
    /// lx and ly hold the zoom window: the mouse-up handler writes their Minimum/Maximum, and the
    /// limit markers use their Maximum as the top of the plot area.
    /// </summary>
    private LinearAxis lx = new LinearAxis();
    private LinearAxis ly = new LinearAxis();
    private LinearAxis lz = new LinearAxis();
    private bool showStats = true;
    public List<chartDataText> chDataText;
    public List<chartDataXY> chDataXY = new List<chartDataXY>();
    private bool waferMapMode = false;
    /// <summary>
    /// Chart mode shared by all handlers here: 1 line, 2 column (histogram-style, zoomed on X
    /// only), 3 and 4 scatter. PlotArea_SizeChanged draws limit markers only for 1, 2 and 3.
    /// </summary>
    private int chartType = 2;
    private List<testData2> tdatChart = new List<testData2>();
    private int numBins = 100;
    private dataWindow dw = new dataWindow();
    private bool zoomWindow = true;
    private bool zoomWaferMapMode = true;
    private bool panModeChanging = false;
    /// <summary>
    /// Gates all limit-marker drawing in PlotArea_SizeChanged.
    /// </summary>
    private bool showLimitsMarkers = true;
    private int statsWidth = 200;
    private bool chartCtrlDown = false;
    public chartWindow()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Redraws the limit lines on the template's ChartSelectCanvas whenever the plot area resizes,
    /// because their pixel positions depend on the current axis scale. The canvas is cleared first,
    /// so stale lines never stay, even when no new line qualifies.
    /// </summary>
    private void PlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (showLimitsMarkers)
      {
        System.Windows.Media.Brush crimson = System.Windows.Media.Brushes.Crimson;
        if (chartType == 1 || chartType == 3)
        {
          if (chart1.Series.Count > 0)
          {
            LineSeries ls = new LineSeries();
            ScatterSeries ss = new ScatterSeries();

            // If the first series is not the type the current chartType expects, the cast throws
            // and the handler returns without drawing anything.
            if (chartType == 1)
            {
              try
              {
                ls = (LineSeries)chart1.Series[0];
              }
              catch (Exception ex)
              {
                return;
              }
            }
            else if (chartType == 3)
            {
              try
              {
                ss = (ScatterSeries)chart1.Series[0];
              }
              catch (Exception ex)
              {
                return;
              }
            }

             Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
             Grid g = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);
             // The limits always come from the first grid row, whichever row is selected.
             headerData data = (headerData)testSelDataGrid.Items[0];

            if (data != null) {
              c.Visibility = System.Windows.Visibility.Visible;
              double h = g.ActualHeight;
              double w = g.ActualWidth;
              double top = Canvas.GetTop(c);
              double bottom = Canvas.GetBottom(c);
              c.Children.Clear();
                
                    llim = data.ftLow;
                    ulim = data.ftHi;
                    

                // Equal or inverted limits draw no lines; for example ftLow 5 and ftHi 5 give a
                // difference of 0.
                if ((ulim - llim) > 0)
                {
                            
                            // GetPlotAreaCoordinate measures upward from the bottom of the plot
                            // area. Canvas Y grows downward, so the line sits at uvMax minus uv.
                            // For example, with ly 0..10 over 200 px, uvMax is 200 and a low limit
                            // of 2.5 gives uv 50, drawn at Y 150.
                            UnitValue uv = new UnitValue();
                            if (chartType == 1)
                              uv = ls.DependentRangeAxis.GetPlotAreaCoordinate(llim);
                            else if (chartType == 3)
                              uv = ss.DependentRangeAxis.GetPlotAreaCoordinate(llim);

                            // If ly has no Maximum, uvMax keeps its default value of 0, so neither
                            // range test below passes and no horizontal line is drawn.
                            UnitValue uvMax  = new UnitValue();
                            if (ly.Maximum.HasValue)
                            {
                              if (chartType == 1)
                                uvMax = ls.DependentRangeAxis.GetPlotAreaCoordinate(ly.Maximum);
                              else if (chartType == 3)
                                uvMax = ss.DependentRangeAxis.GetPlotAreaCoordinate(ly.Maximum);
                            }

                            // The low limit may sit exactly on the bottom edge (>= 0), but the
                            // high limit must be strictly above it (> 0). Either limit must lie
                            // below the axis maximum.
                            if ((uv.Value >= 0) && (uv.Value < uvMax.Value))
                            {
                    Line l = new Line();
                    l.Stroke = crimson;
                    l.StrokeThickness = 2;
                                l.Y1 = uvMax.Value - uv.Value;
                                l.Y2 = uvMax.Value - uv.Value;
                                // The horizontal line spans the full width of the select grid.
                                l.X1 = w;
                                l.X2 = 0;
                    c.Children.Add(l);
                                
                            }

                            UnitValue uvh = new UnitValue();
                            uvh = new UnitValue();
                            try
                            {
                              if (chartType == 1)
                                uvh = ls.DependentRangeAxis.GetPlotAreaCoordinate(ulim);
                              else if (chartType == 3)
                                uvh = ss.DependentRangeAxis.GetPlotAreaCoordinate(ulim);
                            }
                            catch (Exception ex)
                            {
                              // A failure to map the high limit only shows a message. uvh then
                              // keeps its default value of 0 and fails the range test, so no high
                              // line is drawn.
                              System.Windows.MessageBox.Show("PlotArea_SizeChanged: DependantRangeAxis = NULL", "Error", MessageBoxButton.OK);
                            }
                            if ( (uvh.Value > 0) && (uvh.Value < uvMax.Value))
                            {
                    Line l = new Line();
                    l.Stroke = crimson;
                    l.StrokeThickness = 2;
                                l.Y1 = uvMax.Value - uvh.Value;
                                l.Y2 = uvMax.Value - uvh.Value;
                                l.X1 = w;
                                l.X2 = 0;
                    c.Children.Add(l);
                            }

                }
            }
          }
        }
        // In column mode the limits lie along X, so they are mapped through the independent axis
        // and drawn as vertical lines over the grid's full height. The cast here has no try/catch,
        // unlike the line and scatter cases.
        if (chartType == 2)
        {
            if (chart1.Series.Count > 0)
            {
                ColumnSeries cs = (ColumnSeries)chart1.Series[0];

                Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                Grid g = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);
                headerData data = (headerData)testSelDataGrid.Items[0];
                
                if (data != null)
                {
                    c.Visibility = System.Windows.Visibility.Visible;
                    double h = g.ActualHeight;
                    double top = Canvas.GetTop(c);
                    double bottom = Canvas.GetBottom(c);
                    c.Children.Clear();

                  llim = data.ftLow;
                  ulim = data.ftHi;

                  if ((ulim - llim) > 0)
                  {
                    UnitValue uv = cs.IndependentAxis.GetPlotAreaCoordinate(llim);

                    UnitValue uvMax = new UnitValue();
                    // Without an lx Maximum, uvMax stays 0 and neither vertical line passes its
                    // range test.
                    if (lx.Maximum.HasValue)
                      uvMax = cs.IndependentAxis.GetPlotAreaCoordinate(lx.Maximum);

                    if ((uv.Value >= 0) && (uv.Value < uvMax.Value))
                    {
                      Line l = new Line();
                      l.Stroke = crimson;
                      l.StrokeThickness = 2;
                      // X needs no flip, because the plot-area coordinate and canvas X both run
                      // left to right.
                      l.X1 = uv.Value;
                      l.X2 = uv.Value;
                      l.Y1 = h;
                      l.Y2 = 0;
                      c.Children.Add(l);
                    }

                    UnitValue uvh = cs.IndependentAxis.GetPlotAreaCoordinate(ulim);
                    if ((uvh.Value > 0) && (uvh.Value < uvMax.Value))
                    {
                      Line l = new Line();
                      l.Stroke = crimson;
                      l.StrokeThickness = 2;
                      l.X1 = uvh.Value;
                      l.X2 = uvh.Value;
                      l.Y1 = h;
                      l.Y2 = 0;
                      c.Children.Add(l);
                    }
                        }
                      }
            }

        }
      }
    }

        /// <summary>
        /// mouseDownPos is the press point relative to the series. mouse_down records that the
        /// press mapped to valid axis values. mouseMoved must be true at release for any zoom to
        /// happen.
        /// </summary>
        private Point mouseDownPos;
        private bool mouse_down = false;
        private bool mouseMoved = false;
    /// <summary>
    /// Converts the press point into data units and stores it as the first zoom corner. The select
    /// canvas is shown at once so it can display the drag.
    /// </summary>
    private void CrosshairContainer_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      Canvas c2 = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
      if (chartType == 1)
      {
        if (chart1.Series.Count > 0)
        {
          LineSeries ls = (LineSeries)chart1.Series[0];
          Point p = e.GetPosition(ls);
          mouseDownPos = p;
          c2.Visibility = System.Windows.Visibility.Visible;
          IComparable xValue = ((IRangeAxis)ls.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          // Pixel Y counts from the top, while the axis counts from the bottom, so the canvas
          // height minus p.Y gives the axis position.
          IComparable yValue = ls.DependentRangeAxis.GetValueAtPosition(new UnitValue(c2.ActualHeight - p.Y, Unit.Pixels));
          // mouse_down is set only when both axes return a value, so a press outside the axis
          // range leaves no corner and no zoom starts.
          if (xValue != null && yValue != null)
          {
            mouse_down = true;
            z_x1 = (double)xValue;
            z_y1 = (double)yValue;
          }
        }
      }
      else if (chartType == 2)
      {
        if (chart1.Series.Count > 0)
        {
          ColumnSeries cs = (ColumnSeries)chart1.Series[0];
          
          Point p = e.GetPosition(cs);
          mouseDownPos = p;
          c2.Visibility = System.Windows.Visibility.Visible;
          
          IComparable xValue = ((IRangeAxis)cs.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          // Column mode passes p.Y without flipping. Only the X value is used for its zoom.
          IComparable yValue = cs.DependentRangeAxis.GetValueAtPosition(new UnitValue(p.Y, Unit.Pixels));
          if (xValue != null && yValue != null)
          {
            mouse_down = true;
            z_x1 = (double)xValue;
            z_y1 = (double)yValue;
          }
        }
      }
      // A separate if rather than else-if; chartType 3 and 4 both read the first series as a
      // ScatterSeries.
      if (chartType == 3 || chartType == 4)
      {
        if (chart1.Series.Count > 0)
        {
          ScatterSeries ls = (ScatterSeries)chart1.Series[0];
          Point p = e.GetPosition(ls);
          mouseDownPos = p;
          c2.Visibility = System.Windows.Visibility.Visible;
          IComparable yValue = ls.DependentRangeAxis.GetValueAtPosition(new UnitValue(c2.ActualHeight - p.Y, Unit.Pixels)); //Top of CH is zero
          IComparable xValue = ((IRangeAxis)ls.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          if (xValue != null && yValue != null)
          {
            mouse_down = true;
            z_x1 = (double)xValue;
            z_y1 = (double)yValue;
          }
        }
      }

    }

    /// <summary>
    /// Drag corners in data units: z_x1/z_y1 from the press, z_x2/z_y2 from the release.
    /// </summary>
    private double z_x1 = 0;
    private double z_y1 = 0;
    private double z_x2 = 0;
    private double z_y2 = 0;
    /// <summary>
    /// llim and ulim are overwritten from the first grid row on every marker redraw.
    /// </summary>
    double llim = 0;
    double ulim = 0;

    /// <summary>
    /// Completes a drag zoom only when mouseMoved is set, so a click without movement does not
    /// change the axes. The release point is converted the same way as the press, and the corners
    /// are sorted so each minimum is below its maximum. For example, a drag from x 8 to x 3 sets lx
    /// to 3..8.
    /// </summary>
    private void CrosshairContainer_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
            if (mouseMoved) { 
            Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
            if (chartType == 1)
      {
        if (chart1.Series.Count > 0)
        {
          LineSeries ls = (LineSeries)chart1.Series[0];
                          Point p = e.GetPosition(ls);
          IComparable xValue = ((IRangeAxis)ls.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          IComparable yValue = ls.DependentRangeAxis.GetValueAtPosition(new UnitValue(c.ActualHeight - p.Y, Unit.Pixels));
          if (xValue != null && yValue != null)
          {
            z_x2 = (double)xValue;
            z_y2 = (double)yValue;

            if (mouse_down)
            {
              // The select canvas is hidden before the zoom is applied.
              c.Visibility = System.Windows.Visibility.Collapsed;
              double x1 = 0;
              double x2 = 0;
              double y1 = 0;
              double y2 = 0;
              if (z_x1 < z_x2)
              {
                // Both bounds are cleared before the new pair is assigned, so neither assignment
                // is made while the other bound still holds the previous range.
                lx.Minimum = null;
                lx.Maximum = null;
                lx.Minimum = z_x1;
                lx.Maximum = z_x2;
                x1 = z_x1;
                x2 = z_x2;
              }
              else
              {
                lx.Minimum = null;
                lx.Maximum = null;
                lx.Minimum = z_x2;
                lx.Maximum = z_x1;
                x1 = z_x2;
                x2 = z_x1;
              }
              if (z_y1 < z_y2)
              {
                ly.Minimum = null;
                ly.Maximum = null;
                ly.Minimum = z_y1;
                ly.Maximum = z_y2;
                y1 = z_y1;
                y2 = z_y2;
              }
              else
              {
                ly.Minimum = null;
                ly.Maximum = null;
                ly.Minimum = z_y2;
                ly.Maximum = z_y1;
                y1 = z_y2;
                y2 = z_y1;
              }
                    // Line mode zooms both axes, so it sets ly as well and passes the sorted X and
                    // Y ranges.
                    updateChartSel(chart1, false, x1,x2,y1,y2);
            }
          }

        }

      }
      else if (chartType == 2)
      {
        if (chart1.Series.Count > 0)
        {
          ColumnSeries cs = (ColumnSeries)chart1.Series[0];
                          Point p = e.GetPosition(cs);
          IComparable xValue = ((IRangeAxis)cs.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          IComparable yValue = cs.DependentRangeAxis.GetValueAtPosition(new UnitValue(p.Y, Unit.Pixels));
          if (xValue != null && yValue != null)
          {
            z_x2 = (double)xValue;
            z_y2 = (double)yValue;

            if (mouse_down)
            {
              c.Visibility = System.Windows.Visibility.Collapsed;
              if (z_x1 < z_x2)
              {
                lx.Minimum = null;
                lx.Maximum = null;
                lx.Minimum = z_x1;
                lx.Maximum = z_x2;
                // Column mode returns ly to automatic and passes only the X range, with true as
                // the second argument.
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
      if (chartType == 3 || chartType == 4)
      {
        if (chart1.Series.Count > 0)
        {
          ScatterSeries ss = (ScatterSeries)chart1.Series[0];
                          Point p = e.GetPosition(ss);
          IComparable xValue = ((IRangeAxis)ss.IndependentAxis).GetValueAtPosition(new UnitValue(p.X, Unit.Pixels));
          IComparable yValue = ss.DependentRangeAxis.GetValueAtPosition(new UnitValue(c.ActualHeight - p.Y, Unit.Pixels)); //Top of CH is zero
          if (xValue != null && yValue != null)
          {
            z_x2 = (double)xValue;
            z_y2 = (double)yValue;

            if (mouse_down)
            {
              c.Visibility = System.Windows.Visibility.Collapsed;
              if (z_x1 < z_x2)
              {
                lx.Minimum = null;
                lx.Maximum = null;
                lx.Minimum = z_x1;
                lx.Maximum = z_x2;
                // Scatter mode sets lx and resets ly to automatic, but still hands the sorted Y
                // range to updateChartSel.
                ly.Minimum = null;
                ly.Maximum = null;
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
      // Both flags reset on every release, moved or not, so the next drag starts with no stale
      // corner.
      mouse_down = false;
            mouseMoved = false;
    }
  }

}
