/*
 * Shows per-test statistics for the log selected in the application's shared list box and lets the
 * user try other low and high limits. The constructor builds one vrData row per header of that log
 * from statsClass.get_stats with the header's own limits. A limit edit recomputes every row
 * through refreshVR_Click, matching headers by test number, and the grid redraws once the current
 * cell moves. The plot button copies a row's limits into the matching headers and opens a chart,
 * and the column button shows or hides grid columns, keeping the choice on the App object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using System.Windows.Data;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;

namespace galmeTec
{
    public partial class virtualRetest : Window
    {
        public System.Windows.Data.ListCollectionView limitView;
        /// <summary>
        /// Set after a limit edit succeeds and cleared in CurrentCellChanged, which holds back the
        /// grid redraw until the edited cell is left.
        /// </summary>
        private bool limitChanged;
        public System.Collections.Generic.List<columnData> vrColumns;

        statsClass sc = new statsClass();
        /// <summary>
        /// This is the list box held by App, so its current selection decides which log the window
        /// reads.
        /// </summary>
        System.Windows.Controls.ListBox listBox1 = ((App)System.Windows.Application.Current).listBox1;

        public List<stats> vst = new List<stats>();
        public logData ldPub = new logData();
        /// <summary>
        /// Rows bound to vrDataGrid; refreshVR_Click changes these objects in place, so the grid
        /// needs Items.Refresh to show new values.
        /// </summary>
        public List<vrData> vr = new List<vrData>();
        int logIndex;
        /// <summary>
        /// True while refreshVR_Click runs; showPlot_Click ignores clicks during that time.
        /// </summary>
        bool vrRefreshing;

        public virtualRetest()
        {
            this.InitializeComponent();
            logIndex = listBox1.SelectedIndex;
            // A negative index means nothing is selected, so vr stays empty and the grid shows no
            // rows.
            if(logIndex>=0)
            {
                ldPub = (galmeTec.logData)listBox1.SelectedItem;
                vr.Clear();

                foreach (galmeTec.headerData hd in ldPub.headers)
                {
                    galmeTec.vrData tmp = new galmeTec.vrData();
                    // Initial statistics use each header's stored limits; later edits change llim
                    // and ulim on the vrData row only, until a plot copies them back.
                    galmeTec.stats tmpSt = sc.get_stats(hd.llim, hd.ulim, hd);
                    tmp.count = tmpSt.count;
                    tmp.failures = tmpSt.fails;
                    tmp.llim = hd.llim;
                    tmp.ulim = hd.ulim;
                    tmp.max = tmpSt.max;
                    tmp.mean = tmpSt.mean;
                    tmp.min = tmpSt.min;
                    tmp.pctfails = tmpSt.pctFails;
                    tmp.stdev = tmpSt.stdev;
                    tmp.tname = hd.tName;
                    tmp.tnum = hd.tnum;
                    tmp.units = hd.units;
                    vr.Add(tmp);
                }
            }
            vrDataGrid.ItemsSource = vr;
            vrDataGrid.Items.Refresh();
            vrColumns = ((App)System.Windows.Application.Current).vrColumns;
        }

        public bool filterLimit(object item)
        {
          
            Boolean willAccept = true;
            
            return willAccept;
        }

        private void vrDataGrid_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
        }

        private void vrDataGrid_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // A cancelled edit leaves the row and its statistics as they were.
            if (e.EditAction == DataGridEditAction.Cancel)
                return;
            double _llim = 0;
            double _ulim = 0;
            // Columns are recognised by header text, so renaming Low Limit or High Limit in the
            // grid's columns stops edits reaching the row.
            if((string)e.Column.Header == "Low Limit")
            {
                try
                {
                    _llim = Convert.ToDouble(((System.Windows.Controls.TextBox)e.EditingElement).Text);
                    galmeTec.vrData rtemp = (galmeTec.vrData)e.Row.Item;
                    rtemp.llim = _llim;
                    // The null args are never read; because sender is the grid and not
                    // refreshTbarBtn, no redraw happens here while the cell is still in edit.
                    refreshVR_Click(sender, null);
                    limitChanged = true;
                }
                catch (Exception exc)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(exc.Message, "Error Editing Low Limit", MessageBoxButton.OK);
                }
            }
            else
                if((string)e.Column.Header=="High Limit")
                {
                    try
                    {
                        _ulim = Convert.ToDouble(((System.Windows.Controls.TextBox)e.EditingElement).Text);
                        galmeTec.vrData rtemp = (galmeTec.vrData)e.Row.Item;
                        rtemp.ulim = _ulim;
                        refreshVR_Click(sender, null);
                        limitChanged = true;
                    }
                    catch (Exception exc)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(exc.Message, "Error Editing High Limit", MessageBoxButton.OK);
                    }
                }

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void refreshVR_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            vrRefreshing = true;
            // Reads the selection afresh, so if it changed since the window opened, rows are
            // matched against another log's headers by test number.
            galmeTec.logData ldPub = (galmeTec.logData)((App)System.Windows.Application.Current).listBox1.SelectedItem;
            galmeTec.statsClass sc = new statsClass();
            foreach (galmeTec.vrData vdt in vr)
            {
                List<galmeTec.testData3> tdt = new List<testData3>();
                List<galmeTec.headerData> dat = new List<headerData>();
                // Only the first header with the same tnum is used; a row whose tnum is absent
                // keeps its previous statistics. For example, a row with tnum 100 and limits 1.0
                // to 2.0 gets get_stats(1.0, 2.0, header 100).
                dat = ldPub.headers.Where(headers => headers.tnum == vdt.tnum).ToList();
                if (dat.Count > 0)
                {
                    galmeTec.stats st = sc.get_stats(vdt.llim, vdt.ulim, dat[0]);
                    vdt.count = st.count;
                    vdt.failures = st.fails;
                    vdt.pctfails = st.pctFails;
                    vdt.stdev = st.stdev;
                    vdt.mean = st.mean;
                    vdt.max = st.max;
                    vdt.min = st.min;
                }
            }

            // Only the toolbar button redraws at once; after an edit the redraw waits for
            // CurrentCellChanged, when the row can be committed first.
            if (sender == refreshTbarBtn)
                vrDataGrid.Items.Refresh();

            GC.Collect();
            vrRefreshing = false;
            this.Cursor = Cursors.Arrow;
        }

        private void vrDataGrid_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
        }

        private void vrDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Runs once per successful limit edit, since limitChanged is reset below.
            if (limitChanged) {
                this.vrDataGrid.CommitEdit(DataGridEditingUnit.Row, true);    // no refresh while a row is in edit
                this.vrDataGrid.Items.Refresh();
                limitChanged = false; 
            }

        }

        private void vrDataGrid_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Commits and redraws on each source update, without waiting for limitChanged.
            vrDataGrid.CommitEdit(DataGridEditingUnit.Row, true);    // no refresh while a row is in edit
            vrDataGrid.Items.Refresh();
        }

        private void showPlot_Click(object sender, RoutedEventArgs e)
        {
            if (!vrRefreshing)
            {
                if (vrDataGrid.SelectedItems.Count > 0)
                {
                    chartWindow chart1 = new chartWindow();
                    // SelectedItem is the first selected row, so with several rows selected only
                    // that one is plotted.
                    vrData vrt = (vrData)vrDataGrid.SelectedItem;
                    List<int> sbin = new List<int>();
                    int dsIndex = 0;

                    List<headerData> headrec = new List<headerData>();
                    logData ll = (logData)listBox1.SelectedItem;

                    headrec = ll.headers.Where(headers => vrt.tnum == headers.tnum).ToList();

                    // Writes the row's limits into the log's own header objects, so anything later
                    // reading these headers sees the new limits.
                    foreach (headerData hd in headrec)
                    {
                        hd.llim = vrt.llim;
                        hd.ulim = vrt.ulim;
                    }

                    // The chart opens zoomed to the limits rather than the data range, with its
                    // toggle buttons set to match.
                    chart1.TB_zoomToLimits.IsChecked = true;
                    chart1.TB_zoomToData.IsChecked = false;
                    chart1.zoomToLimits = true;
                    chart1.Show();
                    chart1.updateChart(headrec);
                }
            }
        }

        private void ccClicked(object sender, RoutedEventArgs e)
        {
            ((App)System.Windows.Application.Current).vrColumns = vrColumns;
            // The dialog receives the grid by reference and the current column list; once it
            // closes, its heads list becomes the new column settings.
            galmeTec.vrCWindow c = new galmeTec.vrCWindow(ref vrDataGrid,vrColumns);
            c.ShowDialog();
            vrColumns = c.heads;
            foreach (galmeTec.columnData cdt in c.heads)
            {
                foreach (DataGridColumn col in vrDataGrid.Columns)
                {
                    // Columns are matched by header text; hidden columns keep their layout space
                    // because Hidden is used rather than Collapsed.
                    if ((string)col.Header == cdt.header)
                    {
                        if (cdt.vis)
                            col.Visibility = System.Windows.Visibility.Visible;
                        else
                            col.Visibility = System.Windows.Visibility.Hidden;
                        String s = cdt.format;
                    }
                }
            }
            ((App)System.Windows.Application.Current).vrColumns = vrColumns;
        }

        /// <summary>
        /// Stores this window's grid on App once loaded, replacing any grid stored there before.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
                   ((App)System.Windows.Application.Current).vrDataGrid = vrDataGrid;

        }

    }

    /// <summary>
    /// One grid row: test identity and units, editable limits, and statistics copied from
    /// get_stats; the auto-properties raise no change notifications, which is why the window calls
    /// Items.Refresh after updating them.
    /// </summary>
    public class vrData
    {
        public double llim { get; set; }
        public double ulim { get; set; }
        public String tnum { get; set; }
        public String tname { get; set; }
        public String units { get; set; }
        public int failures { get; set; }
        public long count { get; set; }
        public double pctfails { get; set; }
        public double max { get; set; }
        public double min { get; set; }
        public double mean { get; set; }
        public double stdev { get; set; }
    }
}
