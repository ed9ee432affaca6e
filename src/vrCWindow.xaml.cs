/*
 * Edits color keys for each column of a results grid; each key is a value threshold with a
 * background and a text brush. The constructor snapshots the given grid's columns into heads and
 * copies existing keys onto them by position, and Window_Loaded shows heads in dataGrid1. Choosing
 * a column puts its key objects into ckeys for dataGrid2, and the value and color editors load
 * from and write back to the chosen key. Generating a range samples a hue ramp across the min to
 * max of the matching statistic in the application's vrDataGrid. It then publishes a copy of every
 * column's keys to the application's vrColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Documents;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Effects;
using System.Windows.Controls.DataVisualization.Charting;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for vrcwindow.xaml
    /// </summary>
    public partial class vrCWindow : Window
    {
        public vrCWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One entry per grid column, in grid order, bound to dataGrid1.
        /// </summary>
        public List<columnData> heads = new List<columnData>();
        /// <summary>
        /// Holds the very key objects of the column chosen in dataGrid1, so editing a key here
        /// edits the column's key. Adding or removing a key must change both lists.
        /// </summary>
        public List<colorKey> ckeys = new List<colorKey>();
        /// <summary>
        /// A 1275-color ramp from red to magenta, which the range generators sample.
        /// </summary>
        List<System.Drawing.Color> sbList = new List<System.Drawing.Color>();


        /// <summary>
        /// Records each grid column's header text, position and visibility. It then replaces each
        /// entry's keys with those of the columns entry at the same position. columns must have no
        /// more entries than gs has columns, and the key objects are shared, not copied.
        /// </summary>
        public vrCWindow(ref System.Windows.Controls.DataGrid gs, List<columnData> columns)
        {
            InitializeComponent();

            int temp = 0;
            foreach (DataGridColumn col in gs.Columns)
            {
                columnData cd = new columnData();
                cd.header = col.Header.ToString();
                cd.index = temp;
                if (col.Visibility == Visibility.Visible)
                {
                    cd.vis = true;
                }
                else
                {
                    cd.vis = false;
                }
                heads.Add(cd);
                temp++;
            }

            int ch = 0;
            foreach (columnData cd in columns)
            {
                heads[ch].ckey.Clear();
                foreach (colorKey key in cd.ckey)
                {
                    heads[ch].ckey.Add(key);
                }
                ch++;
            }

            // Five ramps of 255 steps: red to yellow, green, cyan, blue and magenta.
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
        }

        /// <summary>
        /// Rebuilds ckeys from the chosen column; with no column chosen, dataGrid2 shows an empty
        /// list. The generators also call this directly to show newly added keys.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ckeys.Clear();
            if (dataGrid1.SelectedItem != null)
            {
                foreach (colorKey key in ((columnData)dataGrid1.SelectedItem).ckey)
                {
                    colorKey k = key;
                    ckeys.Add(k);
                }
            }
            dataGrid2.ItemsSource = ckeys;
            dataGrid2.Items.Refresh();
        }

        private void dataGrid2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads the chosen key into the editors. Its brushes are cast to SolidColorBrush,
            // which is what every key made in this window holds. With nothing chosen, the editors
            // reset to no value, white background and black text.
            if (dataGrid2.SelectedItem != null)
            {
                double v = ((colorKey)dataGrid2.SelectedItem).value;
                System.Windows.Media.Brush c = ((colorKey)dataGrid2.SelectedItem).color;
                System.Windows.Media.Brush fc = ((colorKey)dataGrid2.SelectedItem).foreColor;
                doubleUpDown1.Value = v;
                colorPicker1.SelectedColor = ((SolidColorBrush)c).Color;
                colorPicker2.SelectedColor = ((SolidColorBrush)fc).Color;
            }
            else
            {
                doubleUpDown1.Value = null;
                colorPicker1.SelectedColor = System.Windows.Media.Colors.White;
                colorPicker2.SelectedColor = System.Windows.Media.Colors.Black;
            }
        }

        /// <summary>
        /// Appends a key built from the editors to ckeys and to the chosen column. Nothing happens
        /// when no value has been entered.
        /// </summary>
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            if (doubleUpDown1.Value == null) return;
            colorKey ck = new colorKey();
            ck.value = (double)doubleUpDown1.Value;
            ck.color = new SolidColorBrush(colorPicker1.SelectedColor);
            ck.foreColor = new SolidColorBrush(colorPicker2.SelectedColor);
            ckeys.Add(ck);
            dataGrid2.Items.Refresh();
            if (dataGrid1.SelectedItem != null)
            {
                ((columnData)dataGrid1.SelectedItem).ckey.Add(ck);
            }
            dataGrid1.Items.Refresh();
        }

        /// <summary>
        /// Overwrites the chosen key in place. ckeys holds the column's own key objects, so the
        /// column sees the change too.
        /// </summary>
        private void button7_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid2.SelectedItem != null && doubleUpDown1.Value != null)
            {
                ((colorKey)dataGrid2.SelectedItem).value = (double)doubleUpDown1.Value;
                ((colorKey)dataGrid2.SelectedItem).color = new SolidColorBrush(colorPicker1.SelectedColor);
                ((colorKey)dataGrid2.SelectedItem).foreColor = new SolidColorBrush(colorPicker2.SelectedColor);
                dataGrid2.Items.Refresh();
            }
        }

        /// <summary>
        /// Both removals are needed: the two lists are separate but hold the same objects.
        /// </summary>
        private void button9_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid2.SelectedItem != null)
            {
                ((columnData)dataGrid1.SelectedItem).ckey.Remove((colorKey)dataGrid2.SelectedItem);
                ckeys.Remove((colorKey)dataGrid2.SelectedItem);
                dataGrid2.Items.Refresh();
            }
        }

        /// <summary>
        /// Generates integerUpDown1.Value keys for the chosen column. It collects that column's
        /// statistic from every row of vrDataGrid by matching the header text, drops NaN and
        /// infinite values, and then spaces the keys evenly from min to max. New keys are appended
        /// after any existing ones. A header that matches no statistic yields no values and goes
        /// straight to the refresh and publish steps.
        /// </summary>
        private void button8_Click(object sender, RoutedEventArgs e)
        {
            double max = 0;
            double min = 0;
            double delta = 0;

            int i = (int)integerUpDown1.Value;
            App app = (App)Application.Current;
            System.Windows.Controls.DataGrid gi = app.vrDataGrid;
            if (dataGrid1.SelectedItem == null) return;
            string h = ((columnData)dataGrid1.SelectedItem).header;

            List<double> values = new List<double>();
            foreach (vrData dr in gi.Items)
            {
                if (h == "Failure Count")
                {
                    values.Add(dr.failures);
                }
                else if (h == "% Failures")
                {
                    values.Add(dr.pctfails);
                }
                else if (h == "Low Limit")
                {
                    values.Add(dr.llim);
                }
                else if (h == "High Limit")
                {
                    values.Add(dr.ulim);
                }
                else if (h == "Mean")
                {
                    values.Add(dr.mean);
                }
                else if (h == "Min")
                {
                    values.Add(dr.min);
                }
                else if (h == "Max")
                {
                    values.Add(dr.max);
                }
                else if (h == "STDEV")
                {
                    values.Add(dr.stdev);
                }
                else if (h == "Count")
                {
                    values.Add(dr.count);
                }

            }

            if (values.Count > 0)
            {
                List<double> v1 = new List<double>();
                foreach (double d in values)
                {
                    // NaN or infinity would spoil Min, Max and the spacing.
                    if (!Double.IsNaN(d) && !Double.IsInfinity(d))
                    {
                        v1.Add(d);
                    }
                }
                if (v1.Count == 0) return;
                min = v1.Min();
                max = v1.Max();
                delta = max - min;

                //Delta (max-min) // i = # steps
                //(maxof color list/i)*j
                double step = (double)sbList.Count / (double)(i + 1);
                List<colorKey> clist = new List<colorKey>();
                for (int j = 0; j < i; j++)
                {
                    colorKey ck = new colorKey();
                    // The color stride is 1275 / (i + 1), and values step by delta / (i - 1), so
                    // the first key sits at min and the last at max. With i 5, min 0 and max 100,
                    // the stride is 212.5, the indexes are 0, 212, 425, 638 and 850 (halves round
                    // to even), and the values are 0, 25, 50, 75 and 100.
                    int temp = Convert.ToInt32(Math.Round(j * step));
                    System.Windows.Media.Color c1 = System.Windows.Media.Color.FromArgb(sbList[temp].A, sbList[temp].R, sbList[temp].G, sbList[temp].B);
                    ck.color = new SolidColorBrush(c1);
                    ck.foreColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    ck.value = (min) + ((delta) / (i - 1)) * (j);
                    ((columnData)dataGrid1.SelectedItem).ckey.Add(ck);
                }

            }

            dataGrid2.Items.Refresh();
            dataGrid1.Items.Refresh();
            // Rebuilds ckeys so dataGrid2 lists the new keys.
            dataGrid1_SelectionChanged(sender, null);

            // Publishes a snapshot made of new column and key objects that still share the
            // brushes. Later edits in this window are not in it until the next generate.
            List<columnData> tempData = new List<columnData>();
            foreach (columnData cd in dataGrid1.Items)
            {
                columnData tempCol = new columnData();
                tempCol.format = cd.format;
                tempCol.header = cd.header;
                tempCol.index = cd.index;
                tempCol.vis = cd.vis;
                foreach (colorKey ck in cd.ckey)
                {
                    colorKey ck1 = new colorKey();
                    ck1.color = ck.color;
                    ck1.foreColor = ck.foreColor;
                    ck1.value = ck.value;
                    tempCol.ckey.Add(ck1);
                }
                tempData.Add(tempCol);
            }
            ((App)Application.Current).vrColumns = tempData;
        }

        /// <summary>
        /// Clears the chosen column's keys along with the shown list.
        /// </summary>
        private void button10_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.SelectedItem != null)
            {
                ((columnData)dataGrid1.SelectedItem).ckey.Clear();
                ckeys.Clear();
                dataGrid1.Items.Refresh();
                dataGrid2.Items.Refresh();
            }
        }

        /// <summary>
        /// Does the same as button8_Click: appends generated keys for the chosen column, refreshes
        /// both grids and publishes the snapshot to vrColumns.
        /// </summary>
        private void addRange_Click(object sender, RoutedEventArgs e)
        {
            double max = 0;
            double min = 0;
            double delta = 0;

            int i = (int)integerUpDown1.Value;
            App app = (App)Application.Current;
            System.Windows.Controls.DataGrid gi = app.vrDataGrid;
            if (dataGrid1.SelectedItem == null) return;
            string h = ((columnData)dataGrid1.SelectedItem).header;

            List<double> values = new List<double>();
            foreach (vrData dr in gi.Items)
            {
                if (h == "Failure Count")
                {
                    values.Add(dr.failures);
                }
                else if (h == "% Failures")
                {
                    values.Add(dr.pctfails);
                }
                else if (h == "Low Limit")
                {
                    values.Add(dr.llim);
                }
                else if (h == "High Limit")
                {
                    values.Add(dr.ulim);
                }
                else if (h == "Mean")
                {
                    values.Add(dr.mean);
                }
                else if (h == "Min")
                {
                    values.Add(dr.min);
                }
                else if (h == "Max")
                {
                    values.Add(dr.max);
                }
                else if (h == "STDEV")
                {
                    values.Add(dr.stdev);
                }
                else if (h == "Count")
                {
                    values.Add(dr.count);
                }

            }

            if (values.Count > 0)
            {
                List<double> v1 = new List<double>();
                foreach (double d in values)
                {
                    if (!Double.IsNaN(d) && !Double.IsInfinity(d))
                    {
                        v1.Add(d);
                    }
                }
                if (v1.Count == 0) return;
                min = v1.Min();
                max = v1.Max();
                delta = max - min;

                //Delta (max-min) // i = # steps
                //(maxof color list/i)*j
                double step = (double)sbList.Count / (double)(i + 1);
                List<colorKey> clist = new List<colorKey>();
                for (int j = 0; j < i; j++)
                {
                    colorKey ck = new colorKey();
                    int temp = Convert.ToInt32(Math.Round(j * step));
                    System.Windows.Media.Color c1 = System.Windows.Media.Color.FromArgb(sbList[temp].A, sbList[temp].R, sbList[temp].G, sbList[temp].B);
                    ck.color = new SolidColorBrush(c1);
                    ck.foreColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    ck.value = (min) + ((delta) / (i - 1)) * (j);
                    ((columnData)dataGrid1.SelectedItem).ckey.Add(ck);
                }

            }

            dataGrid2.Items.Refresh();
            dataGrid1.Items.Refresh();
            dataGrid1_SelectionChanged(sender, null);

            List<columnData> tempData = new List<columnData>();
            foreach (columnData cd in dataGrid1.Items)
            {
                columnData tempCol = new columnData();
                tempCol.format = cd.format;
                tempCol.header = cd.header;
                tempCol.index = cd.index;
                tempCol.vis = cd.vis;
                foreach (colorKey ck in cd.ckey)
                {
                    colorKey ck1 = new colorKey();
                    ck1.color = ck.color;
                    ck1.foreColor = ck.foreColor;
                    ck1.value = ck.value;
                    tempCol.ckey.Add(ck1);
                }
                tempData.Add(tempCol);
            }
            ((App)Application.Current).vrColumns = tempData;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // heads is bound here, after the constructor has filled it.
            dataGrid1.ItemsSource = heads;
            dataGrid1.Items.Refresh();
        }
    }
}
