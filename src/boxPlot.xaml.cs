/*
 * Draws test results on WPF canvases. draw gives each data set selected in the application's list
 * box an equal-width slot with a box-and-whisker plot of one test's values, all on one shared
 * vertical scale; the window keeps that test and redraws canvas1 on every resize. drawMapNew
 * paints one colored cell per die at its x/y coordinate, colored by which of 20 equal value bins
 * it falls in, and fills two stack panels with a matching legend. drawMapNew needs x_max, x_min,
 * y_max and y_min set first, and it refills wd and wl on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Drawing;
using System.Windows.Media.Effects;
using System.Windows.Controls.DataVisualization.Charting;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for boxPlot.xaml
    /// </summary>
    public partial class boxPlot : Window
    {

        /// <summary>
        /// Builds two palettes. sbList walks red, yellow, green, cyan, blue, magenta in five ramps
        /// of 255 one-channel steps, 1275 colors. sbListBin starts at green and walks through cyan,
        /// blue, magenta, red and yellow to white in six ramps, 1530 colors. Each ramp starts one
        /// step past the previous endpoint, so no color repeats where two ramps join.
        /// </summary>
        public boxPlot()
        {
            InitializeComponent();

            sbList.Clear();
            sbListBin.Clear();

            int r = 255;
            int g = 0;
            int b = 0;
            //15-Color
            for (g = 1; g < 256; g++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            g = 255;
            for (r = 254; r >= 0; r--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            r = 0;
            for (b = 1; b < 256; b++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            b = 255;
            for (g = 254; g >= 0; g--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            g = 0;
            for (r = 1; r < 256; r++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            r = 255;

            //BIN COLOR
            sbListBin.Clear();
            //Reversed Binning Colors
            //Green to Blue Sequence
            r = 0;
            g = 255;
            b = 0;
            for (b = 1; b <= 255; b++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            b = 255;
            for (g = 254; g >= 0; g--)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            g = 0;
            for (r = 1; r < 256; r++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            r = 255;
            b = 254;
            for (; b >= 0; b--)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            b = 0;
            g = 1;
            for (; g < 256; g++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            g = 255;
            b = 1;
            for (; b < 256; b++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
        }
        /// <summary>
        /// Builds the same 1275-color sbList as the parameterless constructor. Here sbListBin stops
        /// after its fourth ramp, which ends at red, so it holds 1020 colors.
        /// </summary>
        public boxPlot(Canvas gtChart)
        {
            InitializeComponent();

            sbList.Clear();

            int r = 255;
            int g = 0;
            int b = 0;
            //15-Color
            for (g = 1; g < 256; g++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            g = 255;
            for (r = 254; r >= 0; r--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            r = 0;
            for (b = 1; b < 256; b++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            b = 255;
            for (g = 254; g >= 0; g--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            g = 0;
            for (r = 1; r < 256; r++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            r = 255;


            //BIN COLOR
            sbListBin.Clear();
            //Reversed Binning Colors
            //Green to Blue Sequence
            r = 0;
            g = 255;
            b = 0;
            for (b = 1; b <= 255; b++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            b = 255;
            for (g = 254; g >= 0; g--)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            g = 0;
            for (r = 1; r < 256; r++)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            r = 255;
            b = 254;
            for (; b >= 0; b--)
            {
                sbListBin.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

        }

        /// <summary>
        /// Per-die values that drawMapNew rebuilds on each call, kept in the order of the td list
        /// it was given.
        /// </summary>
        public List<waferData> wd = new List<waferData>();
        /// <summary>
        /// Legend entries that drawMapNew rebuilds, one per color bin, lowest bin first.
        /// </summary>
        public List<waferLegend> wl = new List<waferLegend>();

        /// <summary>
        /// Die coordinate bounds that drawMapNew uses to size and place cells.
        /// </summary>
        public long x_max;
        public long x_min;
        public long y_max;
        public long y_min;

        public bool windowSizing = false;
        public bool embeddedCanvas = false;
        public bool IsMapInitialized = false;

        List<System.Drawing.Color> sbList = new List<System.Drawing.Color>();

        /// <summary>
        /// Its length depends on which constructor ran.
        /// </summary>
        List<System.Drawing.Color> sbListBin = new List<System.Drawing.Color>();


        // the test drawn last, redrawn when the window changes size
        headerData hdata;

        /// <summary>
        /// Clears gt and redraws it for test hd. A null hd, or a test with no values, leaves the
        /// canvas empty. hd is stored even when it is null, so a later resize gives the same
        /// result.
        /// </summary>
        public void draw(Canvas gt, headerData hd)
        {
            double vmax = 0;
            double vmin = 0;
            double vdelta = 0;
            int ct = ((App)Application.Current).listBox1.SelectedItems.Count;
            hdata = hd;
            gt.Children.Clear();
            if (hd == null)
            {
                return;
            }

            // the test's unfiltered values in each selected data set, sorted
            List<List<float>> vlist = new List<List<float>>();
            // Only parts whose record is unfiltered and whose result for this test is unfiltered
            // are counted, and values are sorted ascending so percentiles can be read by index. If
            // a set has no header with this test number, First throws and the catch leaves that
            // set's list empty. The list is still added, so vlist stays aligned with
            // SelectedItems.
            foreach (logData ld in ((App)Application.Current).listBox1.SelectedItems)
            {
                List<float> data = new List<float>();
                try
                {
                    data = ld.headers.First(header => header.tnum == hd.tnum).testdata.
                    Where(part => ld.pdata[(int)part.index].filtered == false && part.testFiltered == false)
                    .Select(part => part.value).OrderBy(v => v).ToList();
                }
                catch
                {
                }
                vlist.Add(data);
            }
            List<float> all = vlist.SelectMany(v => v).ToList();
            // Also covers an empty selection, which returns here before the width is divided by
            // ct.
            if (all.Count < 1)
            {
                return;
            }
            vmax = all.Max();
            vmin = all.Min();
            // A zero span would divide by zero. Using 1 puts every value at vmin, which maps to
            // the canvas bottom.
            vdelta = (vmax - vmin) == 0 ? 1 : vmax - vmin;
            // canvas position of a value; one slot per data set
            Func<double, double> ypos = v => gt.ActualHeight - (v - vmin) / vdelta * gt.ActualHeight;
            // Canvas y grows downward. With height 200, vmin 0 and vmax 10, the value 5 sits at y
            // 100 and 10 sits at y 0. A 600-pixel-wide canvas with 3 sets gives 200 per slot.
            double w = (gt.ActualWidth) / ct;

            System.Drawing.Color c = System.Drawing.Color.Blue;

            int i = 0;

            foreach (logData ld in ((App)Application.Current).listBox1.SelectedItems)
            {
                List<float> data = vlist[i];
                // The box starts a quarter slot in and is half a slot wide. i advances before the
                // empty check, so an empty set leaves its slot blank and later sets do not shift
                // left.
                double x = w * i + w * .25;
                i++;
                if (data.Count < 1)
                {
                    continue;
                }
                // percentile p of the sorted values (nearest rank)
                Func<double, double> pct = p => data[(int)Math.Round(p * (data.Count - 1))];

                // Declare Rectangle
                System.Windows.Shapes.Rectangle rct = new System.Windows.Shapes.Rectangle();
                System.Windows.Media.SolidColorBrush blush = new System.Windows.Media.SolidColorBrush();
                blush.Color = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                rct.Fill = ld.seriesColor ?? blush;
                rct.StrokeThickness = .5;
                rct.Stroke = System.Windows.Media.Brushes.White;

                // the box in the middle half of the slot
                rct.Width = w * .5;
                // The box spans the 25th to 75th percentile. pct uses index Math.Round(p * (n -
                // 1)), which rounds halves to even. With 5 values, .25, .5 and .75 give indexes 1,
                // 2 and 3. With 3 values, .25 gives 0.5, which rounds to index 0. The upper
                // quartile has the smaller y, so the height is never negative.
                rct.Height = ypos(pct(.25)) - ypos(pct(.75));
                Canvas.SetLeft(rct, x);
                Canvas.SetTop(rct, ypos(pct(.75)));

                // whisker from min to max, behind the box
                Line vLine = new Line();
                vLine.Stroke = System.Windows.Media.Brushes.Black;
                vLine.X1 = x + rct.Width * .5;
                vLine.X2 = vLine.X1;
                // The data is sorted, so the first and last entries are the minimum and maximum.
                vLine.Y1 = ypos(data[0]);
                vLine.Y2 = ypos(data[data.Count - 1]);
                // Later children draw on top. The whisker goes in before the box, so the box hides
                // its middle, and the median line added last stays visible.
                gt.Children.Add(vLine);
                gt.Children.Add(rct);

                //draw a line at the median
                Line hLine = new Line();
                hLine.Stroke = System.Windows.Media.Brushes.Black;
                hLine.StrokeThickness = 2;
                hLine.X1 = x;
                hLine.X2 = x + rct.Width;
                hLine.Y1 = ypos(pct(.5));
                hLine.Y2 = hLine.Y1;
                gt.Children.Add(hLine);
            }

        }


        /// <summary>
        /// Makes two passes. The first copies td into wd while tracking the minimum and maximum.
        /// The second colors and places one rectangle per die. gt is not cleared here, so
        /// rectangles from earlier calls stay unless the caller removes them.
        /// </summary>
        public void drawMapNew(Canvas gt, List<testData3> td, StackPanel valueSP, StackPanel colorSP)
        {

            long width = x_max - x_min;
            long height = y_max - y_min;

            double vmax = 0;
            double vmin = 0;
            double vtotal = 0;
            double vavg = 0;
            double vdelta = 0;
            logData ld = (logData)((App)Application.Current).listBox1.SelectedItem;
            double ctop = Canvas.GetTop(gt);
            double cbot = Canvas.GetBottom(gt);
            valueSP.Children.Clear();
            colorSP.Children.Clear();
            wd.Clear();
            wl.Clear();
            int i = 0;

            foreach (testData3 rd in td)
            {
                waferData wddum = new waferData();
                int index = (int)rd.index;
                wddum.value = rd.value;
                wddum.x_coord = rd.xCoord;
                wddum.y_coord = rd.yCoord;
                wddum.index = (int)rd.index;


                // wd is still empty for the first part, so that value seeds both extremes instead
                // of being compared with the starting 0.
                if (wddum.value > vmax || wd.Count < 1)
                {
                    vmax = wddum.value;
                }
                if (wddum.value < vmin || wd.Count < 1)
                {
                    vmin = wddum.value;
                }
                vdelta = vmax - vmin;

                vtotal = vtotal + wddum.value;
                i = i + 1;
                vavg = vtotal / i;

                wd.Add(wddum);
            }
            //after first loop, bin colormap
            List<System.Drawing.Color> sbWMap = new List<System.Drawing.Color>();

            // This palette runs red, magenta, blue, cyan, green, yellow and stops at orange: 256 +
            // 4 × 255 + 127 = 1403 colors.
            int r = 255;
            int g = 0;
            int b = 0;
            //15-Color
            for (b = 0; b < 256; b++)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            b = 255;
            for (r = 254; r >= 0; r--)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }
            r = 0;
            for (g = 1; g < 256; g++)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            g = 255;
            for (b = 254; b >= 0; b--)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            b = 0;
            for (r = 1; r < 256; r++)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            r = 255;
            g = 254;
            for (; g > 127; g--)
            {
                sbWMap.Add(System.Drawing.Color.FromArgb(r, g, b));
            }

            g = 0;

            int cb = 20;
            // The legend loop below runs a literal 20 times, so cb must stay 20.
            double cSection = 1 / (double)cb;
            List<double> wvalue = new List<double>();
            List<System.Drawing.Color> wColor = new List<System.Drawing.Color>();
            double step_binwidth = (vdelta * cSection);
            double step_locator = (vdelta * cSection) * 0.5;

            // This is the sampling stride through the palette: 1403 / 20 + 1 = 71.15. Bin j takes
            // color round(j × 71.15), so bin 19 takes index 1352, which is still inside the list.
            double step = ((double)sbWMap.Count / (double)cb) + (1);
            for (int j = 0; j < 20; j++)
            {
                waferLegend wlnum = new waferLegend();
                int t = Convert.ToInt32(Math.Round(j * step));
                wColor.Add(sbWMap[t]);
                // This is the bin's lower edge. Its label moves that edge down half a bin and
                // keeps four significant digits. For vmin 0 and vmax 10, bins are 0.5 wide, and
                // bin 1 starts at 0.5 but is labeled 0.25.
                double temp = (vmin) + ((step_binwidth) * j);
                wvalue.Add(temp);
                wlnum.value = (temp - step_locator).ToString("G4");
                wlnum.legendColor = sbWMap[t];
                wl.Add(wlnum);
                TextBox tbv = new TextBox();
                tbv.Text = wlnum.value;
                tbv.FontSize = 8;

                valueSP.Children.Add(tbv);

                TextBox tbc = new TextBox();
                tbc.FontSize = 8;
                tbc.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                tbc.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(wlnum.legendColor.A, wlnum.legendColor.R, wlnum.legendColor.G, wlnum.legendColor.B));
                
                colorSP.Children.Add(tbc);
              
            }

            foreach (waferData rd in wd)
            {
                long x_coord = rd.x_coord;
                long y_coord = rd.y_coord;
                double value = rd.value;
                bool valid = true;
                System.Drawing.Color c = System.Drawing.Color.Green;

                int offset = 5;
                int index = 0;
                
                foreach (double wv in wvalue)
                {
                    // A value takes the bin whose range [edge, edge + width) holds it. The last
                    // bin also takes anything at or above its edge, so the maximum, exactly 20
                    // widths above vmin, still gets a color. When all values are equal the width
                    // is 0, no half-open range holds anything, and every die takes the last bin's
                    // color.
                    if ((rd.value >= wv) && (rd.value < (wv + step_binwidth) || index == cb - 1))
                    {
                        c = wColor[index];
                    }
                    index++;
                }

                System.Windows.Shapes.Rectangle rct = new System.Windows.Shapes.Rectangle();
                System.Windows.Media.SolidColorBrush blush = new System.Windows.Media.SolidColorBrush();
                blush.Color = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                rct.Fill = blush;
                rct.StrokeThickness = .5;
                rct.Stroke = System.Windows.Media.Brushes.White;

                if (valid)
                {
                    // Cells divide the canvas by the span plus 5, and x_min + 1 lands at 0. With
                    // x_min 0, x_max 10 and a 300-pixel canvas, cells are 20 wide and x 3 sits at
                    // left 40.
                    rct.Width = (gt.ActualWidth) / (width + offset);
                    rct.Height = (gt.ActualHeight) / (height + offset);
                    double left = rd.x_coord - x_min - 1;
                    left = left * rct.Width;
                    double top = rd.y_coord - y_min - 1;
                    top = top * rct.Height;
                    Canvas.SetLeft(rct, left);
                    Canvas.SetTop(rct, top);
                    rct.Tag = rd.index;
                    gt.Children.Add(rct);
                }

            }
        }


        // Window has been loaded.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Redraws the stored test so the boxes rescale to the new ActualWidth and ActualHeight.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            draw(canvas1, hdata);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
