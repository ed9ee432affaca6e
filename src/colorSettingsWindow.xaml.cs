/*
 * Lets the user edit a shared colorSet (background, grid row and alternate row colors) and a list
 * of chart series brushes. It also supplies value converters that turn numeric grid cell values
 * into brushes. The constructor takes the caller's colorSet and brush list by reference, so the
 * picker handlers write their changes straight into the caller's objects as soon as a color is
 * picked. Grid_Loaded seeds the series pickers from the list, button3 rebuilds the list and closes
 * the window, and button2 saves the colors to a preferences file. Each converter finds a column by
 * its binding parameter and returns the first color key whose threshold is at least the cell
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Reflection;

namespace galmeTec
{
    public partial class colorSettingsWindow : Window
    {
        /// <summary>
        /// Held by reference, so assigning its brush properties here changes the caller's object,
        /// not a copy.
        /// </summary>
        private colorSet cset;
        /// <summary>
        /// The constructor replaces this initial list with the caller's list, so the Clear, Add and
        /// index writes below all act on the caller's list.
        /// </summary>
        public List<System.Windows.Media.Brush> sBrush = new List<System.Windows.Media.Brush>();
        /// <summary>
        /// Rebuilt by the picker handlers and the reset button, and always stored into cset along
        /// with these fields.
        /// </summary>
        public System.Windows.Media.Brush backgroundBrush;
        public System.Windows.Media.Brush foregroundBrush;
        public System.Windows.Media.Brush gridRowBrush;
        public System.Windows.Media.Brush gridBackgroundBrush;
        public System.Windows.Media.Brush gridForegroundBrush;

        public colorSettingsWindow(colorSet _cs, List<System.Windows.Media.Brush> _sBrush)
        {
            InitializeComponent();
            cset = _cs;
            sBrush = _sBrush;

            // Each colorSet brush must be a SolidColorBrush, because for any other brush type the
            // as-cast yields null and reading .Color throws.
            this.colorPicker1.SelectedColor = (cset.backGroundColor as SolidColorBrush).Color;
            this.colorPicker2.SelectedColor = (cset.gridRowColor as SolidColorBrush).Color;
            this.colorPicker3.SelectedColor = (cset.gridAltRowColor as SolidColorBrush).Color;
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // The loop runs ten times and adds the ten picker colors on each pass, so the list
            // ends with 100 brushes. For example, the series 1 color sits at indices 0, 10, 20 and
            // so on up to 90.
            sBrush.Clear();
            for (int i = 0; i < 10; i++)
            {
                sBrush.Add(new SolidColorBrush(colorPicker_s1.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s2.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s3.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s4.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s5.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s6.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s7.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s8.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s9.SelectedColor));
                sBrush.Add(new SolidColorBrush(colorPicker_s10.SelectedColor));
            }
            // By the time the window closes, the caller's list already holds the new brushes,
            // because it was changed in place.
            this.Close();

        }

        private void button2_Click_1(object sender, RoutedEventArgs e)
        {
            // Writes the preferences to myprefs.vfo in a galmetec folder under the local
            // application data folder. StreamWriter overwrites any existing file, and the folder
            // must already exist or the constructor throws DirectoryNotFoundException.
            string filename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\galmetec\\myprefs.vfo";

            System.IO.StreamWriter sw = new System.IO.StreamWriter(filename);

            // Each setting is written as a bracketed section header followed by a KEY=value line.
            sw.WriteLine("[BACKGROUND_COLOR]");
            // ToString on a SolidColorBrush gives its color as an #AARRGGBB hex string, for
            // example #FF008000.
            sw.WriteLine("BACKGROUND_COLOR=" + cset.backGroundColor.ToString());

            sw.WriteLine("[GRID_ROWCOLOR]");
            sw.WriteLine("GRID_ROWCOLOR=" + cset.gridRowColor.ToString());

            sw.WriteLine("[GRID_ALTROWCOLOR]");
            sw.WriteLine("GRID_ALTROWCOLOR=" + cset.gridAltRowColor.ToString());

            // The series colors are taken from the pickers' text, not from sBrush.
            sw.WriteLine("[CHART_COLORS]");
            sw.WriteLine("SERIES1_COLOR=" + colorPicker_s1.SelectedColorText);
            sw.WriteLine("SERIES2_COLOR=" + colorPicker_s2.SelectedColorText);
            sw.WriteLine("SERIES3_COLOR=" + colorPicker_s3.SelectedColorText);
            sw.WriteLine("SERIES4_COLOR=" + colorPicker_s4.SelectedColorText);
            sw.WriteLine("SERIES5_COLOR=" + colorPicker_s5.SelectedColorText);
            sw.WriteLine("SERIES6_COLOR=" + colorPicker_s6.SelectedColorText);
            sw.WriteLine("SERIES7_COLOR=" + colorPicker_s7.SelectedColorText);
            sw.WriteLine("SERIES8_COLOR=" + colorPicker_s8.SelectedColorText);
            sw.WriteLine("SERIES9_COLOR=" + colorPicker_s9.SelectedColorText);
            sw.WriteLine("SERIES10_COLOR=" + colorPicker_s10.SelectedColorText);

            // Closing the writer flushes the buffered lines to the file.
            sw.Close();

        }

        /// <summary>
        /// The selected item must be the name of a static property of Brushes, such as "Red", which
        /// is read by reflection. The ComboBox Uid is parsed as the index into sBrush. An unknown
        /// name makes GetProperty return null and the GetValue call throw. The index must also be
        /// below the list's Count.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            string value = comboBox.SelectedItem as string;
            PropertyInfo pi = typeof(Brushes).GetProperty(value);
            sBrush[Convert.ToInt16(comboBox.Uid)] = (Brush)pi.GetValue(null, null);
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        /// <summary>
        /// Sets the three main pickers again from cset, with the same SolidColorBrush requirement
        /// as the constructor.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            this.colorPicker1.SelectedColor = (cset.backGroundColor as SolidColorBrush).Color;
            this.colorPicker2.SelectedColor = (cset.gridRowColor as SolidColorBrush).Color;
            this.colorPicker3.SelectedColor = (cset.gridAltRowColor as SolidColorBrush).Color;

            // The series pickers are seeded only when the list has at least ten brushes, and only
            // the first ten are read.
            if (sBrush.Count > 9)
            {
                colorPicker_s1.SelectedColor = (sBrush[0] as SolidColorBrush).Color;
                colorPicker_s2.SelectedColor = (sBrush[1] as SolidColorBrush).Color;
                colorPicker_s3.SelectedColor = (sBrush[2] as SolidColorBrush).Color;
                colorPicker_s4.SelectedColor = (sBrush[3] as SolidColorBrush).Color;
                colorPicker_s5.SelectedColor = (sBrush[4] as SolidColorBrush).Color;
                colorPicker_s6.SelectedColor = (sBrush[5] as SolidColorBrush).Color;
                colorPicker_s7.SelectedColor = (sBrush[6] as SolidColorBrush).Color;
                colorPicker_s8.SelectedColor = (sBrush[7] as SolidColorBrush).Color;
                colorPicker_s9.SelectedColor = (sBrush[8] as SolidColorBrush).Color;
                colorPicker_s10.SelectedColor = (sBrush[9] as SolidColorBrush).Color;
            }

        }

        /// <summary>
        /// Restores fixed defaults: an opaque background of RGB (0,128,0), grid rows of
        /// (244,255,244) and alternate rows of white. Each brush is shown in its picker and stored
        /// into cset.
        /// </summary>
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            backgroundBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 128, 0));
            this.colorPicker1.SelectedColor = (backgroundBrush as SolidColorBrush).Color;
            cset.backGroundColor = backgroundBrush;

            gridRowBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 244, 255, 244));
            this.colorPicker2.SelectedColor = (gridRowBrush as SolidColorBrush).Color;
            cset.gridRowColor = gridRowBrush;

            gridBackgroundBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            this.colorPicker3.SelectedColor = (gridBackgroundBrush as SolidColorBrush).Color;
            cset.gridAltRowColor = gridBackgroundBrush;

        }

        /// <summary>
        /// Each change creates a new brush and swaps it into cset rather than changing the old
        /// brush, so anything still holding the old brush keeps the old color.
        /// </summary>
        private void colorPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            backgroundBrush = new System.Windows.Media.SolidColorBrush(this.colorPicker1.SelectedColor);
            cset.backGroundColor = backgroundBrush;
        }

        private void colorPicker2_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            gridRowBrush = new System.Windows.Media.SolidColorBrush(this.colorPicker2.SelectedColor);
            cset.gridRowColor = gridRowBrush;
        }

        private void colorPicker3_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            gridBackgroundBrush = new System.Windows.Media.SolidColorBrush(this.colorPicker3.SelectedColor);
            cset.gridAltRowColor = gridBackgroundBrush;
        }

        /// <summary>
        /// This handler is shared by the series pickers. Each picker's Tag must hold a boxed int,
        /// because a string Tag makes this unboxing cast throw InvalidCastException. The value must
        /// also be a valid index into sBrush.
        /// </summary>
        private void colorPicker_s1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            int newindex = (int)((FrameworkElement)sender).Tag;

            sBrush[newindex] = new SolidColorBrush(((Xceed.Wpf.Toolkit.ColorPicker)sender).SelectedColor);

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }


    }

    /// <summary>
    /// Maps a double cell value to a brush using App.cColumns, with the binding parameter as the
    /// column index. The keys are checked in list order and the first one whose value is at least
    /// the cell value wins, so the thresholds need to ascend. For example, with keys 10→red and
    /// 20→yellow, 15 gives yellow and 25 gives null.
    /// </summary>
    class CCToColor : IValueConverter
    {
        /// <summary>
        /// A single shared instance that bindings can reference statically.
        /// </summary>
        public static readonly IValueConverter Instance = new CCToColor();

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            int parameterint = 0;
            if (parameter != null)
            {                
                SolidColorBrush cellColor = new SolidColorBrush();
                List<columnData> colArray = new List<columnData>();
                colArray = (Application.Current as App).cColumns;
                // A numeric string parameter such as "3" converts, while a non-numeric one throws
                // FormatException.
                parameterint = System.Convert.ToInt32(parameter);

                if (parameterint >= 0)
                {
                    columnData cArray = new columnData();

                    // An index past the end of the column list yields white rather than null.
                    if(parameterint<colArray.Count)
                        cArray = colArray[parameterint];
                    else
                        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

                    foreach (colorKey ck in cArray.ckey)
                    {
                        // The value must be a boxed double exactly, because a boxed int fails this
                        // unboxing cast.
                        if ((double)value <= ck.value)
                        {
                            return ck.color;                           
                        }
                    }
                }
                else
                {
                    //set to empty color for internal cells that don't fit grid system
                    return null;
                }

                // Null is returned when no key's threshold reaches the value.
                return null;
            }
            else
            {
                return null;    
            }
        }

        /// <summary>
        /// Conversion back is not supported, so these converters suit one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Error converting RR PCT cell value to color.");
        }

    }


    /// <summary>
    /// Works the same way as CCToColor but for integer cell values, still looking up App.cColumns.
    /// </summary>
    class CCToColorInt : IValueConverter
    {
        public static readonly IValueConverter Instance = new CCToColorInt();

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            int parameterint = 0;
            if (parameter != null)
            {
                SolidColorBrush cellColor = new SolidColorBrush();
                List<columnData> colArray = new List<columnData>();
                colArray = (Application.Current as App).cColumns;
                parameterint = System.Convert.ToInt32(parameter);

                if (parameterint >= 0)
                {
                    columnData cArray = new columnData();

                    if (parameterint < colArray.Count)
                        cArray = colArray[parameterint];
                    else
                        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

                    foreach (colorKey ck in cArray.ckey)
                    {
                        // The value must be a boxed int, because a boxed double or long fails this
                        // cast.
                        if ((int)value <= ck.value)
                        {
                            return ck.color;
                        }
                    }
                }
                else
                {
                    //set to empty color for internal cells that don't fit grid system
                    return null;

                }

                return null;
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Error converting RR PCT cell value to color.");
        }

    }



    /// <summary>
    /// Works the same way as CCToColor, with double values, but takes its column keys from
    /// App.vrColumns.
    /// </summary>
    class CCToColorVR : IValueConverter
    {
        public static readonly IValueConverter Instance = new CCToColorVR();

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            int parameterint = 0;
            if (parameter != null)
            {
                SolidColorBrush cellColor = new SolidColorBrush();
                List<columnData> colArray = new List<columnData>();
                // This column list is indexed separately from cColumns, so the same parameter can
                // select a different column here.
                colArray = (Application.Current as App).vrColumns;
                parameterint = System.Convert.ToInt32(parameter);

                if (parameterint >= 0)
                {
                    columnData cArray = new columnData();
                    
                    if (parameterint < colArray.Count)
                        cArray = colArray[parameterint];
                    else
                        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

                    foreach (colorKey ck in cArray.ckey)
                    {
                        // The first key, in list order, whose threshold is at least the value
                        // decides the color.
                        if ((double)value <= ck.value)
                        {
                            return ck.color;
                        }
                    }
                }
                else
                {
                    //set to empty color for internal cells that don't fit grid system
                    return null;
                }

                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Always throws, like the other converters.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Error converting RR PCT cell value to color.");
        }

    }






    class Converters
    {
    }
}
