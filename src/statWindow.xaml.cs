/*
 * Computes per-dataset statistics and process-capability figures for a chosen test, shows them in
 * a stats grid, draws red test-limit lines over the chart, and records where a zoom drag starts.
 * The updateChart overloads read the datasets from the application's list box and refill the test
 * selector grid. They then call the selection handler so the chosen header is plotted. The
 * header-list overload also matches the first header's test number in every selected dataset,
 * keeps the unfiltered values, runs get_stats on them and binds the results to dataGrid1.
 * PlotArea_SizeChanged redraws the limit lines from the first selector item whenever the plot
 * resizes, choosing line direction by chartType. The mouse-down handler turns the click into axis
 * values for a zoom rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Threading;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for statWindow.xaml
    /// </summary>
    /// 
   

    public partial class statWindow
    {
        #region private members

        /// <summary>
        /// Replaced on every updateChart call by the application's shared list box, so its
        /// selection decides which datasets are charted and measured.
        /// </summary>
        private ListBox listBox1 = new ListBox();               // datasets of the main window, used in update chart
        /// <summary>
        /// Built in code rather than markup; PlotArea_SizeChanged always reads its first item as
        /// the header whose limits are drawn, so it must hold at least one item once a chart has
        /// series.
        /// </summary>
        DataGrid testSelDataGrid = new DataGrid();      // selected test headers, used in update chart
        /// <summary>
        /// Emptied at the start of each updateChart call.
        /// </summary>
        List<headerData> hd = new List<headerData>();

        // These linear axes are set up and shared by both singleSite and multiSite charting
        System.Windows.Controls.DataVisualization.Charting.LinearAxis lx = new System.Windows.Controls.DataVisualization.Charting.LinearAxis();
        /// <summary>
        /// The Y axis; PlotArea_SizeChanged reads its Maximum as the top pixel of the line and
        /// scatter plots when placing horizontal limit lines.
        /// </summary>
        System.Windows.Controls.DataVisualization.Charting.LinearAxis ly = new System.Windows.Controls.DataVisualization.Charting.LinearAxis();
        /// <summary>
        /// Shared third axis, set up for both chart modes alongside lx and ly.
        /// </summary>
        System.Windows.Controls.DataVisualization.Charting.LinearAxis lz = new System.Windows.Controls.DataVisualization.Charting.LinearAxis();

        /// <summary>
        /// With dpNever and showData below, these flags decide whether individual data points are
        /// drawn on the active chart.
        /// </summary>
        private bool dpDynamic = true;                  // data Point display setting for active chart (TRUE=show data points only if there are less than maxDataPoints)
        private bool dpNever = false;                   // data Point display setting for active chart (TRUE=do not show ANY data points ever;)
        /// <summary>
        /// Point count at which the dynamic setting stops drawing data points.
        /// </summary>
        private int maxDataPoints = 5000;               // data Point display setting for active chart (maximum number of data points allowed to display)
        private bool showData = false;                  // data Point display setting for active chart (TRUE=always display data points )
        private bool openDlg = false;                   //  is the data window open (TRUE=yes)

        private bool showYAxisGridlines = true;         // Y axis gridline display setting for active chart (TRUE=show gridlines)
        private bool showXAxisGridlines = true;         // X axis gridline display setting for active chart (TRUE=show gridlines)
        /// <summary>
        /// Series colours, one brush per plotted series.
        /// </summary>
        private List<System.Windows.Media.Brush> sBrush = new List<System.Windows.Media.Brush>();     //series colors as list of brushes
        
        /// <summary>
        /// Default axis font: Arial, 12, bold, normal style.
        /// </summary>
        private System.Windows.Media.FontFamily axFontFamily = new System.Windows.Media.FontFamily("Arial");
        private double axFontSize = 12;
        private System.Windows.FontWeight axFontWeight = System.Windows.FontWeights.Bold;
        private System.Windows.FontStyle axFontStyle = System.Windows.FontStyles.Normal;
        private bool showStats = true;

        /// <summary>
        /// Public zoom choice that other code can set directly on this window.
        /// </summary>
        public bool zoomToLimits;

        // chart data
        public List<chartData> chData;
        /// <summary>
        /// Text-valued chart data, kept next to the numeric chData.
        /// </summary>
        public List<chartDataText> chDataText;

        // chart data for X vs Y as XvsYPairs
        public List<chartDataXY> chDataXY = new List<chartDataXY>();

        // 1= Time Line, 2= histogram, 3= Scatter, 4= XvsY, 5= Delta
        private int chartType = 2;

        // chart data for histogram, timeline, scatter
        private List<testData2> tdatChart = new List<testData2>();

        /// <summary>
        /// Number of histogram bins; 100 unless changed.
        /// </summary>
        private int numBins = 100;
        /// <summary>
        /// Created with the window, so one raw-data window instance is reused for every display.
        /// </summary>
        private dataWindow dw = new dataWindow();        // popout raw data window

        // sigma constants
        public List<double> c4 = new List<double>();
        public List<double> d2 = new List<double>();
        /// <summary>
        /// Second constant table, read by get_stats as tval when sizing the r2 term.
        /// </summary>
        public List<double> d2_x = new List<double>();

        // the capability grid
        public List<gstats> gt = new List<gstats>();

        // zoom stuff for chart
        bool zoomWindow = true; // zoom active rect area or zoom to limits

        // zoom stuff for wafer map
        private bool zoomWaferMapMode = true;  // zoom active rect area or zoom to limits for wafermap
        /// <summary>
        /// Tracks whether the wafer map view is the active display.
        /// </summary>
        private bool waferMapMode;

        // mouse and pan state for chart
        private bool panModeChanging;
        /// <summary>
        /// Whether the Ctrl key is held over the chart, for mouse-driven pan and zoom.
        /// </summary>
        private bool chartCtrlDown;
        /// <summary>
        /// Set only by the mouse-down handler, and only after both axis values at the click were
        /// found; z_x1 and z_y1 are valid while it is true.
        /// </summary>
        private bool mouse_down;
        private bool mouseMoved;
        /// <summary>
        /// Click position in pixels relative to the first series, kept for the later drag.
        /// </summary>
        private System.Windows.Point mouseDownPos;
        /// <summary>
        /// Zoom rectangle corners in axis (data) units; the mouse-down handler fills z_x1 and z_y1
        /// with the start corner.
        /// </summary>
        private double z_x1;
        private double z_y1;
        private double z_x2;
        private double z_y2;

        // test limits of the charted test
        private double llim;
        private double ulim;

        /// <summary>
        /// When false, PlotArea_SizeChanged draws nothing and leaves the canvas as it was.
        /// </summary>
        private bool showLimitsMarkers = true;   // show red lines for low and high test limits on charts

        // stats grid edit state
        private bool statDataGrid_limitChanged;
        /// <summary>
        /// Grid edit state: set while a cell is being edited.
        /// </summary>
        private bool statDataGrid_cellEditing;

        // gstats for combined chart and site stats grid
        public List<gstats> gs = new List<gstats>();

        // header data for all selected parts
        public List<headerData> hdata = new List<headerData>();

        // statistics panel width
        private int statsWidth = 200;
         
        #endregion


        /// <summary>
        /// InitializeComponent must run before fillSigmaTables and any chart use, because the named
        /// controls and the template parts come from the XAML.
        /// </summary>
        public statWindow()
        {
            InitializeComponent();
            fillSigmaTables();
        }

        /// <summary>
        /// Stores the caller's list by reference, so later changes the caller makes to that list
        /// are seen through hdata.
        /// </summary>
        public statWindow(List<headerData> hdtemp)
        {
            InitializeComponent();
            fillSigmaTables();
            hdata = hdtemp;
        }

        /// <summary>
        /// Looks up each requested header index in the first selected dataset and adds the first
        /// match to the selector grid in the order given. Indexes with no match are skipped. Unlike
        /// the other overload, it does not rebuild the stats grid.
        /// </summary>
        public void updateChart(List<int> headerIndexes)
        {
           
            hd.Clear();
            testSelDataGrid.Items.Clear();
            listBox1 = (((App)System.Windows.Application.Current).listBox1);  // get current datasets
            logData ld = (logData)listBox1.SelectedItem;                      // get the first dataset selected

            // repopulate the test selector datagrid for this dataset
            foreach (int hIndex in headerIndexes)
            {
                List<headerData> i = new List<headerData>();

                // Matches on the header's index field; if several headers share an index, only the
                // first is used.
                i = (from headers in ld.headers
                      where headers.index == hIndex
                      select headers).ToList();

                if (i.Count > 0)
                {
                    testSelDataGrid.Items.Add(i[0]);
                }
            }

            // Passing null event args triggers the plot of the selector's contents without a real
            // selection event.
            this.testSelDataGrid_SelectionChanged(this, null);            // this call plots the selected test header
        }

        /// <summary>
        /// Fills the selector with the given headers, plots them, then rebuilds gt with one row per
        /// selected dataset that has usable data for the test number of headers[0]. The list must
        /// therefore not be empty.
        /// </summary>
        public void updateChart(List<headerData> headers)
        {
            hd.Clear();
            testSelDataGrid.Items.Clear();
            listBox1 = (((App)System.Windows.Application.Current).listBox1);  // get current datasets
            logData ld = (logData)listBox1.SelectedItem;                      // get the first dataset selected
            
            // repopulate the test selector datagrid for this dataset
            for(int i = 0; i < headers.Count; i++)
            {
                // Headers are added as given, with no lookup in the dataset.
                testSelDataGrid.Items.Add(headers[i]);
             }  // end for each header

            // this function calls the graph function to plot tests that were added to the datagrid
            this.testSelDataGrid_SelectionChanged(this, null);

            // now update stats grid according to headers

            gt.Clear();
            // Every selected dataset gets a stats row, not just the first one the chart uses.
            foreach (logData ld1 in listBox1.SelectedItems)
            {
                bool ok = true;
                List<headerData> thd = new List<headerData>();
                List<testData3> tdat3 = new List<testData3>();
                // Datasets are matched by test number, so the same test is found in each selected
                // dataset when its tnum equals the first header's; only the first match is used.
                thd = (from theaders in ld1.headers
                       where theaders.tnum == headers[0].tnum
                       select theaders).ToList();

                if (ok)
                {
                    // get data
                    try
                    {
                        // Keeps values whose owning part (pdata at the value's index) and whose
                        // test are both unfiltered. If the dataset lacks the test, thd[0] throws
                        // and the catch leaves tdat3 empty, so the dataset is skipped.
                        tdat3 = (from part in thd[0].testdata
                                 where ld1.pdata[(int)part.index].filtered == false && part.testFiltered==false
                                 select part).ToList();
                    }
                    catch
                    {
                        tdat3.Clear();
                    }

                    // Datasets whose values are all filtered produce no row rather than an empty
                    // one.
                    if (tdat3.Count > 0)
                    {
                        gstats gs1 = new gstats();

                        // note: testSelected set in graph form 
                        gs1 = this.get_stats(tdat3, thd[0].llim, thd[0].ulim);
                        gs1.ftLowLim = thd[0].ftLow;
                        gs1.ftHiLim = thd[0].ftHi;
                        gs1.qcLowLim = thd[0].qcLow;
                        gs1.qcHiLim = thd[0].qcHi;
                        gs1.dataSet = ld1.userName;
                        gs1.tNum = thd[0].tnum;
                        gs1.index = thd[0].index;
                        gs1.tName = thd[0].tName;
                        gs1.units = thd[0].units;
                        gs1.dataSetID = ld1.id;

                        gt.Add(gs1);
                    }
                }
            }
            // assign the stats datagrid the stats list

            dataGrid1.ItemsSource = gt;
            try
            {
                // Any error from refreshing the grid is ignored, leaving the grid as it was.
                dataGrid1.Items.Refresh();
            }
            catch (Exception)
            {
            }            
        }

        /// <summary>
        /// Builds a gstats from the unfiltered values of one test, treating the whole set as a
        /// single subgroup. Returns a default gstats when td3 is null or every value is filtered.
        /// The guard-band multiplier comes from the UD_filterOutlierSigma control.
        /// </summary>
        private gstats get_stats(List<testData3> td3, double llim, double ulim)
        {
            // call applies active filters to test data and gets stats. 

            this.Cursor = System.Windows.Input.Cursors.Wait;

            gstats gs = new gstats();

            // A null list skips all calculation and returns the empty gstats.
            if (td3 != null)
            {
                int fails = 0;

                double meanSqsum = 0;
                List<float> weedData = new List<float>();

                foreach (testData3 i in td3)
                {
                    float testValue = i.value;
                    // Values are filtered again by their own part and test flags, so get_stats
                    // drops filtered values even when the caller did not.
                    if (i.partFiltered == false && i.testFiltered == false)
                    {
                        // dropping outliers not done here (distribution chaanges with each drop)

                        weedData.Add(testValue);
                    }
                }

                // With no values left, every statistic keeps its default value.
                if (weedData.Count > 0)
                {
                    //// SIGMA METHOD

                    gs.mean = weedData.Average();
                    gs.min = weedData.Min();
                    gs.max = weedData.Max();
                    gs.range = gs.max - gs.min;
                    gs.sum = weedData.Sum();

                    // maths: for the standard deviation, sum variance from the mean.

                    List<double> mSqrs = new List<double>();

                    foreach (float d in weedData)
                    {
                        mSqrs.Add(Math.Pow(d - gs.mean, 2));
                        meanSqsum = meanSqsum + mSqrs[mSqrs.Count - 1];

                        // Only values strictly outside the limits fail: with llim 1 and ulim 2,
                        // 0.5 fails while 1.0 and 2.0 pass.
                        if (d < llim || d > ulim)
                        {
                            fails++;
                        }
                    }

                    // Sample standard deviation with an n-1 divisor; a single value gives 0/0, so
                    // stdev becomes NaN.
                    gs.stdev = Math.Sqrt(meanSqsum / (mSqrs.Count() - 1));

                    gs.count = weedData.Count;
                    gs.fails = fails;
                    // Both percentages are the same figure, for example 3 fails of 200 values
                    // gives 1.5.
                    gs.pctFails = gs.fails / (double)gs.count * 100;
                    gs.totalPctFails = (double)fails / (double)weedData.Count * 100;

                    // note: must assign the GB Sigma value....
                    // changed so user set the GB value in this window
                    double nval = Convert.ToDouble(UD_filterOutlierSigma.Value);
                    gs.gb_sigma = (float)nval;
                    
                    // With one group, the largest stdev and the mean at that stdev are just this
                    // set's values.
                    gs.stdev_max = gs.stdev;
                    gs.stdev_max_mean = gs.mean;

                    gs.gb = gs.stdev_max * gs.gb_sigma;

                    ////////////////////////////////////////////////////////////////////////////


                    //////////////////////////////////////// NEW WAY OF CALCULATING PROCESS CAPABILITY
                    // follow Draper 3rd ed
                    // with r-bar being calculated from ranges
                    // calculate min & max from data first

                    gs.mean_max = gs.mean;
                    // With one subgroup, the mean's maximum and minimum are both the overall mean,
                    // and the range and stdev sums hold only this set's values.
                    gs.mean_min = gs.mean;

                    gs.range_sum = gs.range;
                    gs.stdev_sum = gs.stdev;

                    gs.rBar = gs.range;
                    gs.sBar = gs.stdev;

                    // spec for divisor: http://www.itl.nist.gov/div898/handbook/pmc/section3/pmc32.htm

                    gs.stdev_sum = gs.stdev;
                    gs.stdev_sum_sqr = Math.Pow(gs.stdev, 2);


                    // Subgroup index fixed at 0, so the divisions by i1 + 1 below leave the sums
                    // unchanged and only the first table constants are read.
                    int i1 = 0;

                    gs.rBar = gs.range_sum / (i1 + 1); // overall avg range
                    gs.sBar = gs.stdev_sum / (i1 + 1); // overall avg stdev

                    // Range-based sigma estimate: the set's range divided by the first d2
                    // constant.
                    gs.sigma_est = gs.rBar / (this.d2[i1]);

                    gs.xBar = gs.mean;

                    gs.ulim = ulim;
                    gs.llim = llim;


                    // Limit span over gb_sigma estimated sigmas; with limits 0 and 6, gb_sigma 6
                    // and sigma_est 1, cp is 1.
                    gs.cp = (gs.ulim - gs.llim) / (gs.gb_sigma * gs.sigma_est);
                    // One-sided indices use half of gb_sigma: with mean 4, cpu = (6-4)/(3*1) =
                    // 0.667 and cpl = (4-0)/3 = 1.333.
                    gs.cpu = (gs.ulim - gs.xBar) / ((gs.gb_sigma / 2) * gs.sigma_est);
                    gs.cpl = (gs.xBar - gs.llim) / ((gs.gb_sigma / 2) * gs.sigma_est);


                    // cpk is the smaller one-sided index, 0.667 in that example; on a tie cpl is
                    // taken, which has the same value.
                    if (gs.cpu < gs.cpl)
                    {
                        gs.cpk = gs.cpu;
                    }
                    else
                    {
                        gs.cpk = gs.cpl;
                    }


                    // Same formulas as cp, cpu and cpl, but using the sample stdev instead of the
                    // range-based estimate.
                    gs.pp = (gs.ulim - gs.llim) / (gs.gb_sigma * gs.stdev_max);
                    gs.ppu = (gs.ulim - gs.xBar) / ((gs.gb_sigma / 2) * gs.stdev_max);
                    gs.ppl = (gs.xBar - gs.llim) / ((gs.gb_sigma / 2) * gs.stdev_max);

                    if (gs.ppu < gs.ppl)
                    {
                        gs.ppk = gs.ppu;
                    }
                    else
                    {
                        gs.ppk = gs.ppl;
                    }

                    //new rr calc
                    gs.range_max = gs.mean_max - gs.mean_min;

                    // Replaces the earlier gb value; with range_max 0, the result equals stdev_max
                    // times gb_sigma.
                    gs.gb = gs.stdev_max * gs.gb_sigma + gs.range_max;

                    // Because i1 is 0 and stdev_sum_sqr is stdev squared, r1 reduces to gb_sigma
                    // times stdev.
                    gs.r1 = gs.gb_sigma * Math.Sqrt(gs.stdev_sum_sqr / (i1 + 1));
                    double tval = this.d2_x[i1];
                   
                    // With range_max 0 the first term is 0, so ttest is -r1²/count, at most 0; r2
                    // is then 0 and rr equals r1.
                    double ttest = Math.Pow(gs.gb_sigma * tval * gs.range_max, 2) - (Math.Pow(gs.r1, 2) / gs.count);
                   
                    // Prevents taking the square root of a negative number, which would give NaN.
                    if (ttest > 0)
                    {
                        gs.r2 = (Math.Sqrt(Math.Pow(gs.gb_sigma * tval * gs.range_max, 2) - (Math.Pow(gs.r1, 2) / gs.count)));
                    }
                    else
                    {
                        gs.r2 = 0;
                    }

                    gs.rr = Math.Sqrt(Math.Pow(gs.r1, 2) + Math.Pow(gs.r2, 2));
                    // rr as a percent of the limit span; an rr of 3 over limits 0 and 6 gives 50.
                    gs.rr_check = (gs.rr / (gs.ulim - gs.llim)) * 100;

                    // mean minus and plus gb_sigma standard deviations; mean and xBar hold the
                    // same value here.
                    gs.mean_nxsig = gs.mean - (gs.gb_sigma * gs.stdev);
                    gs.mean_pxsig = gs.xBar + (gs.gb_sigma * gs.stdev);
                }
            }

            // Restores the cursor set to Wait at entry; an exception before this point leaves the
            // wait cursor in place.
            this.Cursor = System.Windows.Input.Cursors.Arrow;           // back to normal cursor
            return gs;
        }

        #region "charting handlers"

        /// <summary>
        /// Redraws the red limit lines whenever the plot area is resized, because their pixel
        /// positions depend on the axis scale. Line and scatter charts get horizontal lines and the
        /// histogram gets vertical ones. The limits come from the first selector item's ftLow and
        /// ftHi.
        /// </summary>
        private void PlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This handler updates the red limit lines
            if (showLimitsMarkers == true)
            {
                System.Windows.Media.Brush bkBrush = System.Windows.Media.Brushes.Crimson;

                // Line chart (1) and scatter chart (3) share the horizontal-line code; s1 or s2 is
                // filled according to the type.
                if (chartType == 1 || chartType == 3)
                {
                    if (chart1.Series.Count > 0)
                    {
                        LineSeries s1 = new LineSeries();
                        ScatterSeries s2 = new ScatterSeries();                             // scatter  

                        if (chartType == 1)
                        {
                            try
                            {
                                // If the first series is not of the expected kind, the cast throws
                                // and the handler returns without redrawing.
                                s1 = (LineSeries)chart1.Series[0];
                            }
                            catch (Exception)
                            {
                                return; // bail out if not processed correctly
                            }
                        }
                        else if (chartType == 3)
                        {
                            try
                            {
                                s2 = (ScatterSeries)chart1.Series[0];
                            }
                            catch (Exception)
                            {
                                return; // bail out if not processed correctly
                            }
                        }

                        // get the canvases
                        Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                        Grid g = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);

                        headerData h = (headerData)testSelDataGrid.Items[0];
                        if (h != null)
                        {
                            c.Visibility = Visibility.Visible;

                            // window height and top coordinates 
                            double plotheight = g.ActualHeight;
                            double plotwidth = g.ActualWidth;
                            double dtop = Canvas.GetTop(c);
                            double dbottom = Canvas.GetBottom(c);

                            // remove the previous line objects before creating new ones
                            c.Children.Clear();

                            // analog limits only
                            llim = h.ftLow;
                            ulim = h.ftHi;

                            // Lines are drawn only when ulim is above llim; equal or reversed
                            // limits leave the canvas empty.
                            if ((ulim - llim) > 0)
                            {
                                UnitValue limUv = new UnitValue();
                                limUv = new UnitValue();

                                if (chartType == 1)
                                {
                                    limUv = (s1.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(llim);
                                }
                                else if (chartType == 3)
                                {
                                    limUv = (s2.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(llim);
                                }

                                UnitValue uvL = new UnitValue();

                                // uvL is the pixel position of the Y axis maximum and stays at
                                // value 0 when no maximum is set, so neither line passes the
                                // checks below.
                                if (ly.Maximum.HasValue)
                                {
                                    if (chartType == 1)
                                    {
                                        uvL = (s1.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(ly.Maximum);
                                    }
                                    else if (chartType == 3)
                                    {
                                        uvL = (s2.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(ly.Maximum);
                                    }
                                }

                                // Plot-area coordinates count up from the bottom and canvas Y
                                // counts down from the top, so Y is uvL minus the limit
                                // coordinate. For example, with uvL 400 and the limit at 100 the
                                // line sits 300 pixels from the top. A low limit at exactly 0 is
                                // drawn.
                                if (limUv.Value >= 0 && limUv.Value < uvL.Value) // compensate for upside down Y axis of UV
                                {
                                    Line l = new Line();
                                    l.Stroke = bkBrush;
                                    l.StrokeThickness = 2.0;
                                    l.Y1 = uvL.Value - limUv.Value;
                                    l.Y2 = uvL.Value - limUv.Value;
                                    // The line spans the full plot width.
                                    l.X1 = plotwidth;
                                    l.X2 = 0;

                                    c.Children.Add(l);
                                }

                                //  
                                // HI LIMIT
                                //

                                UnitValue uv = new UnitValue();
                                // If the axis lookup throws, a message box is shown and uv stays
                                // at value 0, so the high line is not drawn.
                                try
                                {
                                    if (chartType == 1)
                                    {
                                        uv = (s1.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(ulim);
                                    }
                                    else if (chartType == 3)
                                    {
                                        uv = (s2.DependentRangeAxis as IAxis).GetPlotAreaCoordinate(ulim);
                                    }
                                }
                                catch
                                {
                                    System.Windows.MessageBox.Show("PlotArea_SizeChanged: DependantRangeAxis = NULL", "Error", MessageBoxButton.OK);
                                }

                                // The high limit must be strictly above the bottom edge, unlike
                                // the low limit, which may sit on it.
                                if (uv.Value > 0 && uv.Value < uvL.Value)
                                {
                                    Line l = new Line();
                                    l.Stroke = bkBrush;
                                    l.StrokeThickness = 2.0;
                                    l.Y1 = uvL.Value - uv.Value;
                                    l.Y2 = uvL.Value - uv.Value;
                                    l.X1 = plotwidth;
                                    l.X2 = 0;

                                    c.Children.Add(l);
                                }
                            }
                        }
                    }
                }
                // Histogram: the limits lie on the X (independent) axis, so the lines are
                // vertical.
                if (chartType == 2)
                {
                    // vertical limit lines

                    if (chart1.Series.Count > 0)
                    {
                        ColumnSeries s1 = (ColumnSeries)chart1.Series[0];

                        // get the canvases
                        Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);
                        Grid g = (Grid)chart1.Template.FindName("ChartSelectGridContainer", chart1);

                        headerData h = (headerData)testSelDataGrid.Items[0];
                        if (h != null)
                        {
                            c.Visibility = Visibility.Visible;

                            // window height and top coordinates 
                            double plotheight = g.ActualHeight;
                            double dtop = Canvas.GetTop(c);
                            double dbottom = Canvas.GetBottom(c);

                            // remove the previous line objects before creating new ones
                            c.Children.Clear();

                            llim = h.ftLow;
                            ulim = h.ftHi;

                            if ((ulim - llim) > 0)
                            {

                                // X coordinates increase left to right like canvas X, so the
                                // coordinate is used directly without flipping.
                                UnitValue limUv = s1.IndependentAxis.GetPlotAreaCoordinate(llim);

                                UnitValue uvL = new UnitValue();
                                // Without an X axis maximum, uvL stays at value 0 and no line
                                // passes the range checks.
                                if (lx.Maximum.HasValue)
                                {
                                    uvL = s1.IndependentAxis.GetPlotAreaCoordinate(lx.Maximum);
                                }

                                if (limUv.Value >= 0 && limUv.Value < uvL.Value)
                                {
                                    Line l = new Line();
                                    l.Stroke = bkBrush;
                                    l.StrokeThickness = 2.0;
                                    l.X1 = limUv.Value;
                                    l.X2 = limUv.Value;
                                    // Vertical lines run the full plot height.
                                    l.Y1 = plotheight;
                                    l.Y2 = 0;

                                    c.Children.Add(l);
                                }

                                UnitValue uv = s1.IndependentAxis.GetPlotAreaCoordinate(ulim);
                                if (uv.Value > 0 && uv.Value < uvL.Value)
                                {

                                    Line l = new Line();
                                    l.Stroke = bkBrush;
                                    l.StrokeThickness = 2.0;
                                    l.X1 = uv.Value;
                                    l.X2 = uv.Value;
                                    l.Y1 = plotheight;
                                    l.Y2 = 0;

                                    c.Children.Add(l);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
  
        #region "chart controls"

        /// <summary>
        /// Converts the pressed point into axis values and stores them as the zoom start in z_x1
        /// and z_y1, setting mouse_down only when both values were found. The cast of the first
        /// series depends on chartType, so the series kind must match the type.
        /// </summary>
        private void CrosshairContainer_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse down initiates the zoom handler
           
            Canvas c = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);

            if (chartType == 1)
            {
                if (chart1.Series.Count > 0)
                {
                    LineSeries ser = (LineSeries)chart1.Series[0];

                    // The position is measured relative to the first series so it lines up with
                    // that series' axes.
                    System.Windows.Point buttonPosition = e.GetPosition(ser);
                    mouseDownPos = buttonPosition;

                    c.Visibility = System.Windows.Visibility.Visible;

                    // mouse down location in actual terms.
                    IComparable pnDep = (ser.IndependentAxis as IRangeAxis).GetValueAtPosition(new UnitValue(buttonPosition.X, System.Windows.Controls.DataVisualization.Unit.Pixels));
                    // The dependent axis counts pixels from the bottom, so the canvas height minus
                    // the mouse Y converts the top-down mouse position.
                    IComparable pnRang = ser.DependentRangeAxis.GetValueAtPosition(new UnitValue(c.ActualHeight - (buttonPosition.Y), System.Windows.Controls.DataVisualization.Unit.Pixels));

                    // If either axis lookup returns no value, mouse_down and the stored start
                    // point stay unchanged.
                    if (pnDep != null && pnRang != null)
                    {
                        mouse_down = true;

                        //// normal stuff
                        z_x1 = (Double)pnDep;
                        z_y1 = (Double)pnRang;
                    }
                }
            }
            else if (chartType == 2)
            {
                if (chart1.Series.Count > 0)
                {
                    ColumnSeries ser = (ColumnSeries)chart1.Series[0];

                    System.Windows.Point buttonPosition = e.GetPosition(ser);
                    mouseDownPos = buttonPosition;

                    c.Visibility = System.Windows.Visibility.Visible;

                    // mouse down location in actual terms.
                    IComparable pnDep = (ser.IndependentAxis as IRangeAxis).GetValueAtPosition(new UnitValue(buttonPosition.X, System.Windows.Controls.DataVisualization.Unit.Pixels));
                    // The histogram passes the mouse Y to the axis as it is, without subtracting
                    // it from the canvas height.
                    IComparable pnRang = ser.DependentRangeAxis.GetValueAtPosition(new UnitValue(buttonPosition.Y, System.Windows.Controls.DataVisualization.Unit.Pixels));

                    if (pnDep != null && pnRang != null)
                    {
                        mouse_down = true;

                        //// normal stuff
                        z_x1 = (Double)pnDep;
                        z_y1 = (Double)pnRang;
                    }
                }
            }
            // Scatter (3) and XvsY (4) charts both use a ScatterSeries, so they share this branch;
            // the chart types are distinct, so at most one branch runs.
            if (chartType == 3 || chartType == 4)    //4 is XvsY
            {
                // scatter & XvsY

                if (chart1.Series.Count > 0)
                {
                    ScatterSeries ser = (ScatterSeries)chart1.Series[0];

                    System.Windows.Point buttonPosition = e.GetPosition(ser);
                    mouseDownPos = buttonPosition;

                    c.Visibility = System.Windows.Visibility.Visible;

                    // mouse down location in actual terms.
                    IComparable pnRang = (ser.DependentRangeAxis as IRangeAxis).GetValueAtPosition(new UnitValue(c.ActualHeight - (buttonPosition.Y), System.Windows.Controls.DataVisualization.Unit.Pixels));
                    // The Y value is read before the X value here, but both use the same
                    // conversions as the line chart.
                    IComparable pnDep = (ser.IndependentAxis as IRangeAxis).GetValueAtPosition(new UnitValue(buttonPosition.X, System.Windows.Controls.DataVisualization.Unit.Pixels));

                    if (pnDep != null && pnRang != null)
                    {
                        mouse_down = true;

                        //// normal stuff
                        z_x1 = (Double)pnDep;
                        z_y1 = (Double)pnRang;
                    }
                }
            }
        }

        #endregion  
    }

   
}
