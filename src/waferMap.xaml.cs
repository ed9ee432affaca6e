using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using System.Windows.Media;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for waferMap.xaml
    /// </summary>
    public partial class waferMap : Window
    {
        public List<waferData> wd = new List<waferData>();
        public List<waferLegend> wl = new List<waferLegend>();
        public Int64 x_max = 0;
        public Int64 x_min = 0;
        public Int64 y_max = 0;
        public Int64 y_min = 0;
        public bool windowSizing = false;// this flag helps us to not redraw the map since the window is changing size
        public bool embeddedCanvas = false;// this flag helps us to redraw the map if we dont embed, when the size changes we need to redraw
        public bool IsMapInitialized = false;

        //variables
        private List<System.Drawing.Color> sbList = new List<System.Drawing.Color>(); //the list of number/solid colors
        private List<System.Drawing.Color> sbListBin = new List<System.Drawing.Color>(); //the list of number/solid colors for binning

        /// <summary>
        /// default constructor
        /// </summary>
        public waferMap()
        {
            InitializeComponent();

            //fill with colors
            sbList.Clear();//clear array
            sbListBin.Clear();//clear array
            //do we need to fill all the colors at constructor, should be fine. but if we need to add/remove colors we may rather use function
            int r = 255, b = 0, g = 0;
            // FromArgb takes red, green, blue, so b feeds green and g feeds blue. Five runs of 255
            // give 1275 colors, from red through yellow, green, cyan and blue to magenta. Each run
            // starts one step past the previous end, so no color repeats.
            for (b = 1; b < 256; b++){//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            }
            b = 255; r = 254;
            for (; r >= 0; r--){//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            }
            //256
            r = 0; g = 1;
            for (; g < 256; g++){//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            }
            g = 255; b = 254;
            for (; b >= 0; b--){//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            }
            //256
            b = 0; r = 1;
            for (; r < 256; r++){//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            }
            //256

            r = 255;

            //reset and a 2nd list for binning(better looking colors, easier to view binning)....
            sbListBin.Clear();//clear array
            //do we need to fill all the colors at constructor, should be fine. but if we need to add/remove colors we may rather use function
            r = 0; b = 255; g = 0;
            // Six runs of 255 give 1530 colors, from green through cyan, blue, magenta, red and
            // yellow to white. drawMap with type 1 divides this count by the number of bins.
            g = 1;
            for (; g < 256; g++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 255; b = 254;
            for (; b >= 0; b--)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            b = 0; r = 1;
            for (; r < 256; r++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            r = 255; g = 254;
            for (; g >= 0; g--)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 0; b = 1;
            for (; b < 256; b++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            //last
            b = 255;
            for (g = 1; g < 256; g++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 255;
            //256
        }

        /// <summary>
        /// constructor that takes the canvas the map belongs to
        /// </summary>
        public waferMap(Canvas gtChart)
        {
            InitializeComponent();

            //fill with colors
            sbList.Clear();//clear array
            //do we need to fill all the colors at constructor, should be fine. but if we need to add/remove colors we may rather use function
            int r = 255, b = 0, g = 0;
            // Builds the same 1275-color sbList as the parameterless constructor.
            for (b = 1; b < 256; b++)//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            b = 255; r = 254;
            for (; r >= 0; r--)//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            r = 0; g = 1;
            for (; g < 256; g++)//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 255; b = 254;
            for (; b >= 0; b--)//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            b = 0; r = 1;
            for (; r < 256; r++)//255 loop
                sbList.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256

            r = 255;

            //reset and a 2nd list for binning(better looking colors, easier to view binning)....
            sbListBin.Clear();//clear array
            //do we need to fill all the colors at constructor, should be fine. but if we need to add/remove colors we may rather use function
            r = 0; b = 255; g = 0; 
            // Only the first four runs are built here, so sbListBin holds 1020 colors, green
            // through to red, instead of 1530.
            g = 1;
            for (; g < 256; g++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 255; b = 254;
            for (; b >= 0; b--)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            b = 0; r = 1;
            for (; r < 256; r++)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            r = 255; g = 254;
            for (; g >= 0; g--)//255 loop
                sbListBin.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 0;
        }

        /// <summary>
        /// converts coordinates from cp to microns (this is for the DRAWING region, not for map display. For example it can convert 1(x_coord) to 23,000)
        /// </summary>
        /// <param name="inch"></param>
        /// <returns></returns>
        public Double convertToMicroMeter(Double inch)
        {
            //variables
            Double conversionConstant = 3.93700787402E-05;//the constant to convert inch to units
            // The constant is inches per micrometer, so dividing by it converts inches to
            // micrometers: 1 inch gives 25,400.
            Double convertedValue = 0;

            //convert inch into microns
            convertedValue = inch / conversionConstant;
            return convertedValue;
        }

        /// <summary>
        /// sets up the x/y maximums and sets the wd(wafer data) coordinates and values, used for comparing good/bad only
        /// this function is initiated so that many wafer maps can do their calcs, while we need to display only 1 in wafer gui window
        /// </summary>
        /// <param name="ld"></param>
        public void initMap(logData ld)
        {
            // Bounds restart at 0 rather than at the first die, so the range always includes 0:
            // dies spanning x 5..10 give x_min 0 and x_max 10. This reset and the wd.Clear below
            // happen even when ld is null.
            x_max = 0;//re-init
            x_min = 0;//re-init
            y_max = 0;//re-init
            y_min = 0;//re-init
            wd.Clear();

            if (ld != null)
            {
                //init the sotre data into new waferData format
                foreach (partData pd in ld.pdata)
                {//wp
                    waferData wpd = new waferData();

                    wpd.x_coord = pd.x_coord;
                    wpd.y_coord = pd.y_coord;
                    // Pass becomes -1 and every other result 0. drawMap with type 0 colors value <
                    // 0 green and the rest red, so both sides must change together.
                    if (pd.result == "P")
                        wpd.value = -1;
                    else
                        wpd.value = 0;

                    //search for max/min
                    if (wpd.x_coord > x_max)
                        x_max = wpd.x_coord;
                    if (wpd.x_coord < x_min)
                        x_min = wpd.x_coord;
                    if (wpd.y_coord > y_max)
                        y_max = wpd.y_coord;
                    if (wpd.y_coord < y_min)
                        y_min = wpd.y_coord;
                    wpd.index = (Int32)pd.index;

                    wd.Add(wpd);
                }
                // Set even when ld.pdata is empty, which leaves wd empty and all bounds at 0.
                IsMapInitialized = true;
            }
            else
            {
                IsMapInitialized = false;
            }
        }

        /// <summary>
        /// sets up the x/y maximums and sets the wd(wafer data) coordinates and values, used for comparing good/bad only
        /// this version actually actively draws the map, (lets us input the global canvas where we want to draw it, for example singlewindow)
        /// </summary>
        /// <param name="ld"></param>
        public void initMap(logData ld, Canvas gt)
        {
            x_max = 0;//re-init
            x_min = 0;//re-init
            y_max = 0;//re-init
            y_min = 0;//re-init
            wd.Clear();

            if (ld != null)
            {
                // The canvas is cleared only when ld is non-null. A null ld leaves the previous
                // drawing on screen while wd is already empty.
                gt.Children.Clear();

                //init the sotre data into new waferData format
                foreach (partData pd in ld.pdata)
                {//wp
                    waferData wpd = new waferData();

                    wpd.x_coord = pd.x_coord;
                    wpd.y_coord = pd.y_coord;
                    if (pd.result == "P")
                        wpd.value = -1;
                    else
                        wpd.value = 0;

                    //search for max/min
                    if (wpd.x_coord > x_max)
                        x_max = wpd.x_coord;
                    if (wpd.x_coord < x_min)
                        x_min = wpd.x_coord;
                    if (wpd.y_coord > y_max)
                        y_max = wpd.y_coord;
                    if (wpd.y_coord < y_min)
                        y_min = wpd.y_coord;
                    wpd.index = (Int32)pd.index;

                    wd.Add(wpd);
                }

                Int64 xDiff = x_max - x_min;
                Int64 yDiff = y_max - y_min;

                //add stuff into canvas
                Rectangle chip;
                System.Drawing.Color legend;
                System.Windows.Media.SolidColorBrush brush;
                Int32 margin = 5;//margin
                legend = System.Drawing.Color.Black;

                // Every chip is drawn black with a yellow outline here; colors come only from
                // drawMap.
                foreach (waferData wd2 in wd)
                {//wd2
                    chip = new Rectangle();
                    brush = new System.Windows.Media.SolidColorBrush();

                    brush.Color = System.Windows.Media.Color.FromArgb(legend.A, legend.R, legend.G, legend.B);
                    chip.Fill = brush;
                    chip.StrokeThickness = 0.5;
                    chip.Stroke = System.Windows.Media.Brushes.Yellow;
                    // Cells are sized from the canvas's laid-out size, so the canvas must already
                    // be measured. Before layout ActualWidth is 0 and every chip is zero-sized.
                    // The 5 extra cells leave slack beyond the xDiff+1 columns: ActualWidth 400
                    // with xDiff 15 gives 20 px cells.
                    chip.Width = gt.ActualWidth / (xDiff + margin);
                    chip.Height = gt.ActualHeight / (yDiff + margin);
                    // The grid column is the offset from x_min minus one, so x_min + 3 lands 2
                    // cells from the left edge and x_min itself at -1 cell.
                    Double posX = wd2.x_coord - x_min - 1;//x grid spot
                    posX *= chip.Width;
                    Double posY = wd2.y_coord - y_min - 1;//y grid spot
                    posY *= chip.Height;
                    Canvas.SetLeft(chip, posX);
                    Canvas.SetTop(chip, posY);
                    // Tag holds the part index, the link from a drawn chip back to its die record.
                    chip.Tag = wd2.index;

                    gt.Children.Add(chip);
                }//end of wd2
                IsMapInitialized = true;
            }
            else
            {
                IsMapInitialized = false;
            }
        }

        /// <summary>
        /// sets up the x/y maximums and sets the wd(wafer data) coordinates and values, used for comparing good/bad only
        /// this version actually actively draws the map, (lets us input the global canvas where we want to draw it, for example singlewindow)
        /// this version also handles Defect data where we  have 2 parameters, pass/fail and binning, type is used for differentiating btw 2 of them
        /// </summary>
        /// <param name="ld"></param>
        public void initMap(logData ld, Canvas gt, Int32 type)
        {
            x_max = 0;//re-init
            x_min = 0;//re-init
            y_max = 0;//re-init
            y_min = 0;//re-init
            wd.Clear();

            if (ld != null)
            {
                gt.Children.Clear();

                //init the sotre data into new waferData format
                foreach (partData pd in ld.pdata)
                {
                    waferData wpd = new waferData();

                    wpd.x_coord = pd.x_coord;
                    wpd.y_coord = pd.y_coord;
                    // Type 0 stores pass/fail as -1/0 and type 1 stores the bin number, matching
                    // the two branches of drawMap.
                    if (type == 0)
                    {
                        if (pd.result == "P")
                            wpd.value = -1;
                        else
                            wpd.value = 0;
                    }
                    else if (type == 1)
                    {
                        wpd.value = pd.bin;
                    }

                    //search for max/min
                    if (wpd.x_coord > x_max)
                        x_max = wpd.x_coord;
                    if (wpd.x_coord < x_min)
                        x_min = wpd.x_coord;
                    if (wpd.y_coord > y_max)
                        y_max = wpd.y_coord;
                    if (wpd.y_coord < y_min)
                        y_min = wpd.y_coord;
                    wpd.index = (Int32)pd.index;

                    wd.Add(wpd);
                }

                Int64 xDiff = x_max - x_min;
                Int64 yDiff = y_max - y_min;

                //add stuff into canvas
                Rectangle chip;
                System.Drawing.Color legend;
                System.Windows.Media.SolidColorBrush brush;
                Int32 margin = 5;//margin
                legend = System.Drawing.Color.Black;

                foreach (waferData wd2 in wd)
                {//wd2
                    chip = new Rectangle();
                    brush = new System.Windows.Media.SolidColorBrush();

                    brush.Color = System.Windows.Media.Color.FromArgb(legend.A, legend.R, legend.G, legend.B);
                    chip.Fill = brush;
                    chip.StrokeThickness = 0.5;
                    chip.Stroke = System.Windows.Media.Brushes.Yellow;
                    chip.Width = gt.ActualWidth / (xDiff + margin);
                    chip.Height = gt.ActualHeight / (yDiff + margin);
                    Double posX = wd2.x_coord - x_min - 1;//x grid spot
                    posX *= chip.Width;
                    Double posY = wd2.y_coord - y_min - 1;//y grid spot
                    posY *= chip.Height;
                    Canvas.SetLeft(chip, posX);
                    Canvas.SetTop(chip, posY);
                    chip.Tag = wd2.index;

                    gt.Children.Add(chip);
                }//end of wd2
                IsMapInitialized = true;
            }
            else
            {
                IsMapInitialized = false;
            }
        }

        /// <summary>
        /// draws the map with the wd (wafer data), so initMap has to be called (for quick drawing) before this function
        /// </summary>
        /// <param name="gt">canvas (add options to use grid instead of canvas)</param>
        /// <param name="valueSP">legend (where values are)</param>
        /// <param name="colorSP">legend (where colors are)</param>
        public void drawMap(Canvas gt, StackPanel valueSP, StackPanel colorSP, Int32 type)
        {
            //get values
            Int64 xDiff = x_max - x_min;
            Int64 yDiff = y_max - y_min;
            Double top = Canvas.GetTop(gt);
            Double bottom = Canvas.GetBottom(gt);
            List<Double> bin = new List<Double>();
            List<System.Drawing.Color> colorB = new List<System.Drawing.Color>();

            //redraw basics
            gt.Children.Clear();
            valueSP.Children.Clear();
            colorSP.Children.Clear();

            //add legend (for pass/fail version) - once more legends come in, we can convert this into a function
            if (type == 0)
            {
                TextBox txt1 = new TextBox();
                txt1.FontSize = 8;
                txt1.Text = "Result";
                valueSP.Children.Add(txt1);
                TextBox txt2 = new TextBox();
                txt2.FontSize = 8;
                txt2.Text = "Color";
                colorSP.Children.Add(txt2);

                TextBox txt3 = new TextBox();
                txt3.FontSize = 8;
                txt3.Text = "PASS";
                valueSP.Children.Add(txt3);
                TextBox txt4 = new TextBox();
                txt4.FontSize = 8;
                txt4.Text = "FAIL";
                valueSP.Children.Add(txt4);

                TextBox txt5 = new TextBox();
                txt5.FontSize = 8;
                txt5.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                colorSP.Children.Add(txt5);
                TextBox txt6 = new TextBox();
                txt6.FontSize = 8;
                txt6.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
                colorSP.Children.Add(txt6);
            }
            else if(type == 1)
            {
                //wl reset
                wl.Clear();
                
                TextBox txt1 = new TextBox();
                txt1.FontSize = 8;
                txt1.Text = "Bin";
                valueSP.Children.Add(txt1);
                TextBox txt2 = new TextBox();
                txt2.FontSize = 8;
                txt2.Text = "Color";
                colorSP.Children.Add(txt2);


                //find min/max
                int max = 0;
                int min = 0;
                int j = 0;
                foreach (waferData wd2 in wd)
                {
                    // j == 0 seeds min and max from the first die, so the bin range need not
                    // include 0. Convert.ToInt32 rounds to nearest, halves to even.
                    if (wd2.value > max || j == 0)
                        max = Convert.ToInt32(wd2.value);
                    if (wd2.value < min || j == 0)
                        min = Convert.ToInt32(wd2.value);
                    j++;
                }

                //find number of bins and the color interval
                int bins = max - min + 1;
                // Spreads the bins evenly over the bin palette. With min 1 and max 4 there are 4
                // bins, and a 1530-color palette gives an interval of 382.5 and indices 0, 382,
                // 765, 1148 (Math.Round rounds halves to even). The palette holds 1530 colors
                // after the parameterless constructor but 1020 after the canvas one, so the same
                // bins get different colors depending on how the window was built.
                double binInterval = (Double)sbListBin.Count / bins;

                //draw text and color
                for (int i = min - 1; i < max; i++)
                {
                    waferLegend wfl = new waferLegend();
                    // k = i - min + 1 runs 0..bins-1, so t peaks at round((bins-1) * Count /
                    // bins), which stays below Count and never indexes past the palette.
                    Int32 t = Convert.ToInt32(Math.Round((i - min + 1) * binInterval));
                    colorB.Add(sbListBin[t]);

                    //add numbers to bin
                    Double temp = (i + 1);
                    bin.Add(temp);

                    wfl.value = (i+1).ToString();//will be min+interval*index
                    wfl.legendColor = sbListBin[t];
                    wl.Add(wfl);

                    TextBox txt = new TextBox();
                    txt.Text = wfl.value;
                    txt.FontSize = 8;
                    valueSP.Children.Add(txt);
                    
                    TextBox txtC = new TextBox();
                    txtC.FontSize = 8;
                    txtC.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    txtC.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(wfl.legendColor.A, wfl.legendColor.R, wfl.legendColor.G, wfl.legendColor.B));
                    colorSP.Children.Add(txtC);
                }
            }

            //draw boxes
            foreach (waferData wd2 in wd)
            {//wd2
                Int64 x_coord = wd2.x_coord;
                Int64 y_coord = wd2.y_coord;
                Double value = wd2.value;

                //add stuff
                bool flag = true;//if condition tru will draw rectangle

                // The default Color has A = 0, so a type other than 0 or 1 leaves every chip
                // transparent.
                System.Drawing.Color legend = new System.Drawing.Color();
                if (type == 0)
                {
                    // Relies on initMap's encoding, where pass is stored as -1 and anything else
                    // as 0, so a negative value means pass.
                    if (value < 0)
                    {
                        legend = System.Drawing.Color.Green; //green = pass, red = fail
                    }
                    else
                    {
                        legend = System.Drawing.Color.Red; //green = pass, red = fail
                    }
                }
                else if (type == 1)
                {
                    int i = 0;
                    foreach (Double bin1 in bin)
                    {//bin1
                        // Exact double equality. A value that isn't a whole bin number matches
                        // nothing and keeps the default Color, whose alpha is 0, so its chip is
                        // drawn transparent with only the white stroke showing.
                        if (wd2.value == bin1)
                        {//found
                            legend = colorB[i];
                        }

                        i++;
                    }//end of bin1
                }

                Rectangle chip = new Rectangle();
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = System.Windows.Media.Color.FromArgb(legend.A, legend.R, legend.G, legend.B);
                chip.Fill = brush;
                chip.StrokeThickness = 0.5;//0.5  0.1
                chip.Stroke = System.Windows.Media.Brushes.White;
                Int32 margin = 5;//margin

                if (flag == true)
                {//flag
                    chip.Width = gt.ActualWidth / (xDiff + margin);
                    chip.Height = gt.ActualHeight / (yDiff + margin);
                    Double posX = wd2.x_coord - x_min - 1;//x grid spot
                    posX *= chip.Width;
                    Double posY = wd2.y_coord - y_min - 1;//y grid spot
                    posY *= chip.Height;
                    Canvas.SetLeft(chip, posX);
                    Canvas.SetTop(chip, posY);
                    chip.Tag = wd2.index;

                    gt.Children.Add(chip);
                }//end of flag
            }//end of wd2
        }
        //--------------
       
        
        /// <summary>
        /// this function just combines a test from td(test data) into the wafermap, ld is logdata is used for selecting max chips so we can make ideal map size
        /// that's why we limit ld.partCount
        /// </summary>
        /// <param name="gt"></param>
        /// <param name="td"></param>
        /// <param name="valueSP"></param>
        /// <param name="colorSP"></param>
        public void drawMap(Canvas gt, List<testData3> td,
            StackPanel valueSP, StackPanel colorSP)
        {
            //get values
            Int64 xDiff = x_max - x_min;
            // Grid bounds come from the last initMap, not from td, so a die outside those bounds
            // is placed beyond the cells the canvas was sized for.
            Int64 yDiff = y_max - y_min;
            Double testMax = 0;
            Double testMin = 0;
            Double testMean = 0;
            Double total = 0;
            Double testRange = 0;

            logData ld = (logData)((App)Application.Current).listBox1.SelectedItem;

            Double top = Canvas.GetTop(gt);
            Double bottom = Canvas.GetBottom(gt);//gt.

            //redraw basics
            gt.Children.Clear();
            valueSP.Children.Clear();
            colorSP.Children.Clear();

            //reset wafer data
            wd.Clear();
            wl.Clear();

            //add td to wafer data
            int i = 0;
            foreach (testData3 td2 in td)
            {
                    waferData wd2 = new waferData(); 

                    Int32 index = (Int32)td2.index;

                    wd2.value = td2.value;
                    wd2.x_coord = td2.xCoord;
                    wd2.y_coord = td2.yCoord;
                    wd2.index = (Int32)td2.index;

                    // wd.Count < 1 seeds max and min from the first value, so data that is all
                    // negative or all above 0 still gets its true extremes.
                    if (wd2.value > testMax || wd.Count < 1)
                        testMax = wd2.value;
                    if (wd2.value < testMin || wd.Count < 1)
                        testMin = wd2.value;
                    testRange = testMax - testMin;//go by percentage loosest to tightest

                    total += wd2.value;
                    i++;
                    testMean = total / i;

                    //add to wd
                    wd.Add(wd2);
                
            }

            // Controls the legend row count, the band width and the last-band test used when
            // coloring.
            Int32 partitions = 20;

            //unit
            Double increment = 1 * 1.0 / (Double)partitions;
            List<Double> td2p = new List<Double>();
            List<System.Drawing.Color> td2c = new List<System.Drawing.Color>();

            //split each type in stages
            double yUnit = testRange * increment;
            double zUnit = yUnit / 2;

            // Stretches 20 color samples across the palette. sbList holds 1275 colors, so stage is
            // 64.75 and the last band (i = 19) takes index round(1230.25) = 1230, inside the list.
            // A much shorter palette would push this index past the end.
            Double stage = sbList.Count / (Double)partitions + 1; //max=colorcount/loop 

            //legend title
            TextBox txt1 = new TextBox();
            txt1.FontSize = 8;
            txt1.Text = "Test Value";
            valueSP.Children.Add(txt1);

            TextBox txt2 = new TextBox();
            txt2.FontSize = 8;
            txt2.Text = "Color";
            colorSP.Children.Add(txt2);

            for (i = 0; i < partitions; i++)
            {//i
                waferLegend wfl = new waferLegend();
                Int32 sbIndex = Convert.ToInt32(Math.Round(i * stage));

                //add colors so we can look up later in loop
                td2c.Add(sbList[sbIndex]);
                Double minValue = testMin + yUnit * i;
                td2p.Add(minValue);
                // Each legend label sits half a band below its band's lower edge. testMin 0 and
                // testMax 100 give bands of 5, and the band starting at 15 is labelled 12.5. G4
                // keeps four significant digits.
                wfl.value = (minValue - zUnit).ToString("G4");
                wfl.legendColor = sbList[sbIndex];
                wl.Add(wfl);

                TextBox txt = new TextBox();
                txt.Text = wfl.value;
                txt.FontSize = 8;
                valueSP.Children.Add(txt);

                TextBox txtC = new TextBox();
                txtC.FontSize = 8;
                txtC.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                txtC.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(wfl.legendColor.A, wfl.legendColor.R, wfl.legendColor.G, wfl.legendColor.B));
                colorSP.Children.Add(txtC);
            }//end of i

            foreach (waferData wd2 in wd)
            {//wd2
                Int64 x_coord = wd2.x_coord;
                Int64 y_coord = wd2.y_coord;
                Double value = wd2.value;

                bool flag = true;//if condition tru will draw rectangle

                System.Drawing.Color legend = System.Drawing.Color.Black;
                int j = 0;
                foreach (Double work in td2p)
                {//work
                    // Bands are half-open [work, work + yUnit). The last band is also open above,
                    // so testMax, which sits exactly on its upper edge, still gets a color. There
                    // is no break, so on a rounding tie the later band wins. When all values are
                    // equal, yUnit is 0 and only the last band matches, giving every die its
                    // color. A value matching no band keeps black.
                    if (wd2.value >= work && (wd2.value < work + yUnit || j == partitions - 1))
                    {//found
                        legend = td2c[j];
                    }

                    j++;
                }//end of work

                Rectangle chip = new Rectangle();
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = System.Windows.Media.Color.FromArgb(legend.A, legend.R, legend.G, legend.B);
                chip.Fill = brush;
                chip.StrokeThickness = 0.5;//0.5  0.1
                chip.Stroke = System.Windows.Media.Brushes.White;
                Int32 margin = 5;//margin

                if (flag == true)
                {//flag
                    chip.Width = gt.ActualWidth / (xDiff + margin);
                    chip.Height = gt.ActualHeight / (yDiff + margin);
                    Double posX = wd2.x_coord - x_min - 1;//x grid spot
                    posX *= chip.Width;
                    Double posY = wd2.y_coord - y_min - 1;//y grid spot
                    posY *= chip.Height;
                    Canvas.SetLeft(chip, posX);
                    Canvas.SetTop(chip, posY);
                    chip.Tag = wd2.index;

                    gt.Children.Add(chip);
                }//end of flag
            }//end of wd2
        }
        
        //---------------------

        /// <summary>
        /// this function just combines a test from td(test data) into the wafermap, ld is logdata is used for selecting max chips so we can make ideal map size
        /// that's why we limit ld.partCount (this is an upgraded version, this is the newer option that is better than old)
        /// </summary>
        /// <param name="gt"></param>
        /// <param name="td"></param>
        /// <param name="valueSP"></param>
        /// <param name="colorSP"></param>
        public void drawMapNew(Canvas gt, List<testData3> td,
                                     StackPanel valueSP, StackPanel colorSP)
        {
            //get values
            Int64 xDiff = x_max - x_min;
            Int64 yDiff = y_max - y_min;
            Double testMax = 0;
            Double testMin = 0;
            Double testMean = 0;
            Double total = 0;
            Double testRange = 0;

            logData ld = (logData)((App)Application.Current).listBox1.SelectedItem;
            
            Double top = Canvas.GetTop(gt);
            Double bottom = Canvas.GetBottom(gt);//gt.

            //redraw basics
            valueSP.Children.Clear();
            colorSP.Children.Clear();

            //reset wafer data
            wd.Clear();
            wl.Clear();

            //add td to wafer data
            int i = 0;
            foreach (testData3 td2 in td)
            {
                waferData wd2 = new waferData();

                Int32 index = (Int32)td2.index;

                wd2.value = td2.value;
                wd2.x_coord = td2.xCoord;
                wd2.y_coord = td2.yCoord;
                wd2.index = (Int32)td2.index;

                if (wd2.value > testMax || wd.Count < 1)
                    testMax = wd2.value;
                if (wd2.value < testMin || wd.Count < 1)
                    testMin = wd2.value;
                testRange = testMax - testMin;//go by percentage loosest to tightest

                total += wd2.value;
                i++;
                testMean = total / i;

                //add to wd
                wd.Add(wd2);
            }

            Int32 r = 0;
            Int32 g = 0;
            Int32 b = 0;
            // Rebuilt on every call: 256 + 4 × 255 + 127 = 1403 colors. FromArgb takes red, green,
            // blue, so variable b drives green and g drives blue. The first run goes from red
            // toward magenta.
            List<System.Drawing.Color> sbListNew = new List<System.Drawing.Color>();

            //fill with colors
            r = 255; b = 0; g = 0;

            g = 0;
            for (; g < 256; g++)//256 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            g = 255; r = 254;
            for (; r >= 0; r--)//255 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            r = 0; b = 1;
            for (; b < 256; b++)//255 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            b = 255; g = 254;
            for (; g >= 0; g--)//255 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256
            g = 0; r = 1;
            for (; r < 256; r++)//255 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            //256

            r = 255; b = 254;
            for (; b > 127; b--)//127 loop
                sbListNew.Add(System.Drawing.Color.FromArgb(r, b, g));
            b = 0;

            Int32 partitions = 20;

            //unit
            Double increment = 1 * 1.0 / (Double)partitions;
            List<Double> td2p = new List<Double>();
            List<System.Drawing.Color> td2c = new List<System.Drawing.Color>();

            //split each type in stages
            double yUnit = testRange * increment;
            double zUnit = yUnit / 2;

            // 1403 / 20 + 1 = 71.15, so band 19 takes index round(1351.85) = 1352, inside the 1403
            // colors.
            Double stage = sbListNew.Count / (Double)partitions + 1; //max=colorcount/loop 

            for (i = 0; i < partitions; i++)
            {//legend
                waferLegend wfl = new waferLegend();
                Int32 sbIndex = Convert.ToInt32(Math.Round(i * stage));

                td2c.Add(sbListNew[sbIndex]);
                Double minValue = testMin + yUnit * i;
                td2p.Add(minValue);
                wfl.value = (minValue - zUnit).ToString("G4");
                wfl.legendColor = sbListNew[sbIndex];
                wl.Add(wfl);

                TextBox txt = new TextBox();
                txt.Text = wfl.value;
                txt.FontSize = 8;
                valueSP.Children.Add(txt);

                TextBox txtC = new TextBox();
                txtC.FontSize = 8;
                txtC.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                txtC.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(wfl.legendColor.A, wfl.legendColor.R, wfl.legendColor.G, wfl.legendColor.B));
                colorSP.Children.Add(txtC);
            }//end of legend

            foreach (waferData wd2 in wd)
            {//wd2
                Int64 x_coord = wd2.x_coord;
                Int64 y_coord = wd2.y_coord;
                Double value = wd2.value;

                bool flag = true;//if condition tru will draw rectangle

                System.Drawing.Color legend = System.Drawing.Color.Green;
                int j = 0;
                foreach (Double work in td2p)
                {//work
                    // Same band rule as drawMap: half-open bands, the last one open above, and
                    // later matches overwrite earlier ones. A value matching no band keeps green
                    // here instead of black.
                    if (wd2.value >= work && (wd2.value < work + yUnit || j == partitions - 1))
                    {//found
                        legend = td2c[j];
                    }

                    j++;
                }//end of work

                Rectangle chip = new Rectangle();
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = System.Windows.Media.Color.FromArgb(legend.A, legend.R, legend.G, legend.B);
                chip.Fill = brush;
                chip.StrokeThickness = 0.5;//0.5  0.1
                chip.Stroke = System.Windows.Media.Brushes.White;
                Int32 margin = 5;//margin

                if (flag == true)
                {//flag
                    chip.Width = gt.ActualWidth / (xDiff + margin);
                    chip.Height = gt.ActualHeight / (yDiff + margin);
                    Double posX = wd2.x_coord - x_min - 1;//x grid spot
                    posX *= chip.Width;
                    Double posY = wd2.y_coord - y_min - 1;//y grid spot
                    posY *= chip.Height;
                    Canvas.SetLeft(chip, posX);
                    Canvas.SetTop(chip, posY);
                    chip.Tag = wd2.index;

                    gt.Children.Add(chip);
                }//end of flag
            }//end of wd2
        }
        //---------

        #region events
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion events
    }
}
