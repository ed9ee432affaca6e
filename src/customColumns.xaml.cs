/*
 * Dialog for choosing which statistics columns each named view shows, and for giving each column
 * value-based color keys. The constructor copies the caller's grid columns into heads and pairs
 * them by position with the supplied color keys. It also builds a hue ramp used to generate keys
 * automatically. dataGrid1 lists heads, dataGrid2 lists ckeys (a working copy of the selected
 * column's keys), and LB_viewList shows the caller's view list, whose selection sets each column's
 * vis flag. The button handlers edit these lists in place and then refresh the grids; button4 also
 * appends the current selection as a new view in a preferences file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for customColumns.xaml
    /// </summary>
    public partial class customColumns : Window
    {
        public float sigma { get; set; }

        /// <summary>
        /// One entry per column of the grid passed to the constructor, in the same order; index
        /// records that position.
        /// </summary>
        public List<columnData> heads = new List<columnData>();
        /// <summary>
        /// Working list bound to dataGrid2. It holds the same colorKey instances as the selected
        /// column's ckey, so editing a key changes both, but adding or removing a key must update
        /// both lists.
        /// </summary>
        public List<colorKey> ckeys = new List<colorKey>();

        /// <summary>
        /// Hue ramp of 1275 colors built in the constructor, running from red through yellow,
        /// green, cyan and blue to magenta, with 255 steps per leg.
        /// </summary>
        List<System.Drawing.Color> sbList = new List<System.Drawing.Color>();

        public customColumns()
        {

            InitializeComponent();
        }

        /// <summary>
        /// The constructor replaces this with the caller's list, so adding, removing and reordering
        /// views here changes that list directly.
        /// </summary>
        public List<statListData> stv = new List<statListData>();

        public customColumns(ref DataGrid gs, List<columnData> columns, List<statListData> statViewList)
        {
            InitializeComponent();

            stv = statViewList;

            int i = 0;
            foreach (var g in gs.Columns)
            {
                columnData cd = new columnData();
                cd.header = g.Header.ToString();
                cd.index = i;
                // vis starts as the column's current visibility; Window_Loaded overwrites it from
                // the first view when one exists.
                if (g.Visibility == Visibility.Visible)
                {
                    cd.vis = true;
                }
                else
                {
                    cd.vis = false;
                }
                heads.Add(cd);
                i++;
            }

            // Color keys are matched to heads by position: the j-th supplied column fills the j-th
            // grid column, so columns must not have more entries than the grid has columns. Keys
            // are copied by reference into a cleared list.
            int j = 0;
            foreach (var head in columns)
            {
                heads[j].ckey.Clear();
                foreach (var ck in head.ckey)
                {
                    heads[j].ckey.Add(ck);
                }
                j++;
            }


            // Each leg holds one channel at 255 or 0 and sweeps another. It skips the value the
            // previous leg already reached, so no color repeats; for example, the first leg runs
            // from (255,1,0) to (255,255,0).
            int red = 255; 
            int green = 0;
            int blue = 0;

            for (green = 1; green < 256; green++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(red, green, blue));
            }
            green = 255;
            for (red = 254; red >= 0; red--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(red, green, blue));
            }
            red = 0;
            for (blue = 1; blue < 256; blue++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(red, green, blue));
            }
            blue = 255;
            for (green = 254; green >= 0; green--)
            {
                sbList.Add(System.Drawing.Color.FromArgb(red, green, blue));
            }
            green = 0; 
            for (red = 1; red < 256; red++)
            {
                sbList.Add(System.Drawing.Color.FromArgb(red, green, blue));
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dataGrid1.ItemsSource = heads;
            dataGrid1.Items.Refresh();

            LB_viewList.ItemsSource = stv;
            LB_viewList.DisplayMemberPath = "name";
            // Setting SelectedIndex raises LB_viewList_SelectionChanged, which applies the same
            // visibility matching as the loop below. With an empty view list the selection stays
            // null and vis keeps the grid's values.
            LB_viewList.SelectedIndex = 0;
            var view = (statListData)LB_viewList.SelectedItem;
            if (view != null)
            {
                foreach (var x in heads)
                {
                    x.vis = false;
                    foreach (var y in view.showList)
                    {
                        // Headers are matched by exact text, so a view shows only the columns
                        // whose header string is listed verbatim in showList.
                        if (y.ToString() == x.header.ToString())
                        {
                            x.vis = true;
                            break;
                        }
                    }
                }
            }

            dataGrid1.Items.Refresh();

        }

        /// <summary>
        /// Saves the visible headers into the selected view, as button12 does, then closes the
        /// dialog; with no view selected it only closes.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            var view = (statListData)LB_viewList.SelectedItem;
            if (view != null)
            {
                view.showList.Clear();
                foreach (columnData item in dataGrid1.Items)
                {
                    if (item.vis)
                    {
                        view.showList.Add(item.header);
                    }
                }
                LB_viewList.Items.Refresh();
            }

            this.Close();
        }

        /// <summary>
        /// Marks every column visible without touching the selected view; the change is kept only
        /// if a save button writes it into the view.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            foreach (columnData item in heads)
            {
                item.vis = true;
            }
            dataGrid1.Items.Refresh();
        }

        /// <summary>
        /// Hides every column; like button2, it changes only heads until a view is saved.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            foreach (columnData item in heads)
            {
                item.vis = false;
            }
            dataGrid1.Items.Refresh();
        }

        /// <summary>
        /// Appends the current column selection as a new named view to the preferences file. The
        /// file is read up to the stats view section and its existing views are parsed. The whole
        /// file is then rewritten with the preserved leading lines, the old views and the new one.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            List<string> linesList = new List<string>();

            string prefUrl = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\galmetec\\myprefs1.vfo";

            // no views saved yet: start a new file
            StreamReader sr = File.Exists(prefUrl) ? new System.IO.StreamReader(prefUrl) : new System.IO.StreamReader(Stream.Null);

            if (sr != null)
            {
                textBoxDialog tb = new textBoxDialog("Please Enter View Name");
                tb.ShowDialog();
                string viewName = tb.textBox1.Text;
                string line = string.Empty;
                // Copies the lines before the section marker into linesList. An empty line or end
                // of file also ends the copy; then no views are parsed, and the rewritten file
                // holds only those lines plus the new view.
                do
                {
                    line = sr.ReadLine();
                    if (string.IsNullOrEmpty(line) || line.Contains("[STATS_VIEW_SECTION]"))
                        break;
                    linesList.Add(line);
                } while (!line.Contains("[STATS_VIEW_SECTION]"));

                // This local list shadows the stv field; it only carries the parsed views from the
                // old file into the rewritten one.
                List<stats_view> stv = new List<stats_view>();

                if (!string.IsNullOrEmpty(line))
                {
                    if (line.Contains("[STATS_VIEW_SECTION]"))
                    {
                        line = sr.ReadLine();
                        // Each view block is a start marker, a name line, then groups of three
                        // lines (stat name, visibility, format) until the end marker. Reading
                        // stops at the first line after a block that is not a start marker, and
                        // nothing after that point is copied to the new file.
                        while (line != null && line.Contains("[START_CUSTOM_VIEW]"))
                        {

                            stats_view view = new stats_view();

                            do
                            {
                                view.name = sr.ReadLine();
                                line = sr.ReadLine();
                                while (!line.Contains("[END_CUSTOM_VIEW]"))
                                {
                                    statOptionsStruct sos = new statOptionsStruct();
                                    sos.name = line;
                                    line = sr.ReadLine();
                                    // WriteLine(bool) writes visibility as True or False, so a
                                    // case-insensitive search for true reads it back.
                                    if (line.ToLower().Contains("true"))
                                        sos.visible = true;
                                    else
                                        sos.visible = false;
                                    sos.format = sr.ReadLine();
                                    view.statOptions.Add(sos);
                                    line = sr.ReadLine();
                                }
                                stv.Add(view);
                            } while (!line.Contains("[END_CUSTOM_VIEW]"));
                            line = sr.ReadLine();

                        }

                    }
                }

                sr.Close();


                string url = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\galmetec\\myprefs1.vfo";
                
                // Creates the galmetec folder on first use; it does nothing when the folder
                // already exists.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(url));
                StreamWriter sw = new StreamWriter(url);

                foreach (string l in linesList)
                {
                    sw.WriteLine(l);
                }
                sw.WriteLine("[STATS_VIEW_SECTION]");

                foreach (var v in stv)
                {
                    sw.WriteLine("[START_CUSTOM_VIEW]");
                    sw.WriteLine(v.name);
                    foreach (var s in v.statOptions)
                    {
                        sw.WriteLine(s.name);
                        sw.WriteLine(s.visible);
                        sw.WriteLine(s.format);
                    }
                    sw.WriteLine("[END_CUSTOM_VIEW]");
                }


                sw.WriteLine("[START_CUSTOM_VIEW]");
                sw.WriteLine(viewName);

                // Only visible columns are written for the new view, each as its header, True and
                // its format; F3 is written when the column has no format text.
                foreach (columnData head in dataGrid1.ItemsSource)
                {
                    if (head.vis == true)
                    {
                        sw.WriteLine(head.header);
                        sw.WriteLine(head.vis);

                        if (head.format != null && head.format != string.Empty)
                            sw.WriteLine(head.format);
                        else
                            sw.WriteLine("F3");
                    }
                }
                sw.WriteLine("[END_CUSTOM_VIEW]");

                // Closes the section opened by the marker above. The reading loop never looks for
                // this marker; it stops here only because the line is not a start marker.
                sw.WriteLine("[END_STATS_VIEW_SECTION]");

                sw.Close();
                
            }

        }

        /// <summary>
        /// Rebuilds ckeys from the selected column's keys so dataGrid2 shows them; with no
        /// selection the list is left empty. button8 also calls this directly to show the keys it
        /// has just generated.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ckeys.Clear();
            if (dataGrid1.SelectedItem != null)
            {
                foreach (colorKey c in ((columnData)dataGrid1.SelectedItem).ckey)
                {
                    colorKey co = c;
                    ckeys.Add(co);
                }
            }
            dataGrid2.ItemsSource = ckeys;
            dataGrid2.Items.Refresh();

        }

        /// <summary>
        /// Adds a key from the editor controls, and does nothing when no value is entered. The key
        /// goes into ckeys and, when a column is selected, into that column's ckey as well; with no
        /// column selected it appears only in dataGrid2.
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
        /// Loads the selected key into the value and color editors so button7 can change it. With
        /// no key selected, the editors reset to an empty value, a white fill and black text.
        /// </summary>
        private void dataGrid2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataGrid2.SelectedItem != null)
            {
                double v;
                Brush sc;
                Brush ssc;
                v = ((colorKey)dataGrid2.SelectedItem).value;
                sc = ((colorKey)dataGrid2.SelectedItem).color;
                ssc = ((colorKey)dataGrid2.SelectedItem).foreColor;

                doubleUpDown1.Value = v;
                colorPicker1.SelectedColor = (sc as SolidColorBrush).Color;
                colorPicker2.SelectedColor = (ssc as SolidColorBrush).Color;
            }
            else
            {
                doubleUpDown1.Value = null;
                colorPicker1.SelectedColor = Colors.White;
                colorPicker2.SelectedColor = Colors.Black;
            }
        }

        /// <summary>
        /// Builds stepCount evenly spaced color keys spanning the selected column's values in the
        /// main results grid, and appends them to the column's existing keys.
        /// </summary>
        private void button8_Click(object sender, RoutedEventArgs e)
        {
            double vmax = 0;
            double vmin = 0;
            double vrange = 0;
            int stepCount = (int)integerUpDown1.Value;

            // The results grid comes from the application object; each of its items is read as a
            // gstats row.
            DataGrid dg = ((App)Application.Current).rrDataGrid;

            if (dataGrid1.SelectedItem == null) return;
            string t = ((columnData)dataGrid1.SelectedItem).header;
            List<double> values = new List<double>();

            // The header text decides which gstats field is collected. A header not listed here
            // collects nothing, and then no keys are made.
            foreach (gstats line in dg.Items)
            {
                if (t == "Repeat")
                    values.Add((double)line.r1);
                else if (t == "Reprod")
                    values.Add((double)line.r2);
                else if (t == "RR")
                    values.Add((double)line.rr);
                else if (t == "RR %")
                    values.Add((double)line.rr_check);
                else if (t == "llim")
                    values.Add((double)line.llim);
                else if (t == "ulim")
                    values.Add((double)line.ulim);
                else if (t == "Mean")
                    values.Add((double)line.xBar);
                else if (t == "Min")
                    values.Add((double)line.min);
                else if (t == "Max")
                    values.Add((double)line.max);
                else if (t == "Range")
                    values.Add((double)line.range);
                else if (t == "STDEV")
                    values.Add((double)line.stdev);
                else if (t == "STDEV Mean")
                    values.Add((double)line.sBar);
                else if (t == "STDEV Max")
                    values.Add((double)line.stdev_max);
                else if (t == "MaxDelta")
                    values.Add((double)line.range_max);
                else if (t == "Mean-nSig (Min)")
                    values.Add((double)line.mean_nxsig);
                else if (t == "Mean+nSig (Max)")
                    values.Add((double)line.mean_pxsig);
                else if (t == "CPL")
                    values.Add((double)line.ppl);
                else if (t == "CPU")
                    values.Add((double)line.ppu);
                else if (t == "CPK")
                    values.Add((double)line.ppk);
                else if (t == "Count")
                    values.Add((double)line.count);
                else if (t == "Fails")
                    values.Add((double)line.fails);
                else if (t == "% Fails")
                    values.Add((double)line.pctFails);
                else if (t == "Correlation Coeff")
                    values.Add((double)line.cc);

            }


            if (values.Count > 0)
            {
                List<double> temp = new List<double>();
                foreach (double tval in values)
                {
                    // NaN and infinite values are dropped so that Min and Max cover only finite
                    // results; if none remain, no keys are added.
                    if (!(double.IsNaN(tval) || double.IsInfinity(tval)))
                    {
                        temp.Add(tval);
                    }
                }
                if (temp.Count == 0) return;
                vmin = temp.Min();
                vmax = temp.Max();
                vrange = vmax - vmin;

                // Colors are sampled evenly from the ramp while values spread from vmin to vmax.
                // Example: stepCount 4 gives stpSp = 1275/5 = 255, so ramp indices 0, 255, 510 and
                // 765; with vmin 0 and vmax 9 the values are 0, 3, 6 and 9.
                double stpSp = (double)sbList.Count / (double)(stepCount + 1);
                for (int j = 0; j < stepCount; j++)
                {
                    colorKey ck = new colorKey();
                    int stp = Convert.ToInt32(Math.Round(j * stpSp));
                    Color c = Color.FromArgb(sbList[stp].A, sbList[stp].R, sbList[stp].G, sbList[stp].B);
                    ck.color = new SolidColorBrush(c);
                    ck.foreColor = new SolidColorBrush(Colors.Black);
                    ck.value = vmin + (vrange / (stepCount - 1) * j);
                    ((columnData)dataGrid1.SelectedItem).ckey.Add(ck);
                }
            }
            dataGrid2.Items.Refresh();
            dataGrid1.Items.Refresh();
            // The handler reads only dataGrid1's selection, so null event args are enough to
            // refill ckeys.
            dataGrid1_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Overwrites the selected key in place from the editors. Because ckeys and the column
        /// share the instance, the column's key changes too. With no value entered, the key is left
        /// unchanged.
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
        /// Removes the selected key from both the selected column's list and ckeys, keeping the two
        /// in step.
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
        /// Clears every key of the selected column and the working list.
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
        /// Replaces the selected view's showList with the currently visible headers, without
        /// closing the dialog.
        /// </summary>
        private void button12_Click(object sender, RoutedEventArgs e)
        {
            var view = (statListData)LB_viewList.SelectedItem;
            if (view != null)
            {
                view.showList.Clear();
                foreach (columnData item in dataGrid1.Items)
                {
                    if (item.vis)
                    {
                        view.showList.Add(item.header);
                    }
                }
                LB_viewList.Items.Refresh();
            }
        }

        /// <summary>
        /// Adds a new named view at the end of the list; a null name from the dialog adds nothing.
        /// Selecting the new view runs LB_viewList_SelectionChanged, which reapplies visibility
        /// from that view's showList.
        /// </summary>
        private void button11_Click(object sender, RoutedEventArgs e)
        {


            textBoxDialog dlg = new textBoxDialog("Please enter stat view name");
            string stName = dlg.ShowMe();
            if (stName != null)
            {
                statListData stl = new statListData();
                stl.name = stName;
                stv.Add(stl);
                LB_viewList.Items.Refresh();
                if (LB_viewList.Items.Count > 0)
                {
                    LB_viewList.SelectedIndex = LB_viewList.Items.Count - 1;
                }

            }
        }

        /// <summary>
        /// Deletes the selected view and selects the first remaining one, which reapplies its
        /// visibility; when no views remain, every column is hidden.
        /// </summary>
        private void button13_Click(object sender, RoutedEventArgs e)
        {
            if (LB_viewList.SelectedItem != null)
            {
                stv.Remove((statListData)LB_viewList.SelectedItem);

                LB_viewList.Items.Refresh();
                if (LB_viewList.Items.Count > 0)
                {
                    LB_viewList.SelectedIndex = 0;
                }
                else
                {
                    foreach (columnData item in heads)
                    {
                        item.vis = false;
                    }
                }
                dataGrid1.Items.Refresh();
            }
        }

        /// <summary>
        /// Moves the selected view up one place by removing it and reinserting it at index - 1; the
        /// first entry stays where it is.
        /// </summary>
        private void button14_Click(object sender, RoutedEventArgs e)
        {
            var view = (statListData)LB_viewList.SelectedItem;
            int index = LB_viewList.SelectedIndex;
            if (index > 0)
            {
                stv.RemoveAt(index);
                stv.Insert(index - 1, view);
            }

            LB_viewList.Items.Refresh();
        }

        /// <summary>
        /// Sets each column's vis to whether its header appears in the newly selected view; when
        /// the selection is cleared, vis is left unchanged.
        /// </summary>
        private void LB_viewList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var view = (statListData)LB_viewList.SelectedItem;
            if (view != null)
            {
                foreach (var x in heads)
                {
                    x.vis = false;
                    foreach (var y in view.showList)
                    {
                        if (y.ToString() == x.header.ToString())
                        {
                            x.vis = true;
                            break;
                        }
                    }
                }
            }

            dataGrid1.Items.Refresh();
        }

        /// <summary>
        /// Moves the selected view down one place. Inserting at index + 2 first and then removing
        /// at index works because the insert lands after the original: with [A,B,C] and A selected,
        /// the list becomes [A,B,A,C], then [B,A,C].
        /// </summary>
        private void button15_Click(object sender, RoutedEventArgs e)
        {
            var view = (statListData)LB_viewList.SelectedItem;
            int index = LB_viewList.SelectedIndex;
            if (index < LB_viewList.Items.Count - 1)
            {
                stv.Insert(index + 2, view);
                stv.RemoveAt(index);
            }

            LB_viewList.Items.Refresh();
        }






    }

}
