/*
 * Filters, exports and charts the statistics and part-result data held by the main window.
 * filterGage is the row predicate that button11_Click attaches to the default view of gt, which
 * then feeds rrDataGrid; button2_Click_1 exports that filtered grid to CSV. The rrNeedsRefreshed
 * and chartNeedsRefreshed flags are set elsewhere and consumed by the tab handlers, which run a
 * deferred redraw and then clear the flag. Zooming and batch plot export drive chart1 through the
 * lx and ly axes and updateChartSel, with chartType choosing the axis: 2 works on x, the others on
 * y. generatePlotsClicked overrides zoomToLimits and chartType for its run and restores both
 * afterwards.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Linq.Expressions;

namespace galmeTec
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Row predicate that WPF calls once per gstats item each time the view refreshes. It reads the
    /// column from gageFilterCB, the operator from gageFilterACB and the value from gageFilterTB at
    /// call time, so edits to those controls take effect only on the next refresh. Returning true
    /// keeps the row.
    /// </summary>
    public bool filterGage(object item)
    {

      bool returnValue = true;
      string str = gageFilterTB.Text;

      gstats digitalTest = (gstats)item;
      // Only "=" accepts free text. With "<" or ">", a value that is not a float, such as "abc" or
      // an empty box, shows every row instead of filtering.
      if (gageFilterACB.Text != "=" && !float.TryParse(str, out _))
        return true;

      // Empty text matches every row. Each block below tests a different gageFilterCB caption, so
      // at most one block runs and none overwrites another. A pair with no block, such as "RR"
      // with "=", leaves the row shown.
      if (str.Length > 0)
      {
        // Text columns match case-insensitively by substring: the filter "vdd" keeps a test named
        // "IDD_VDD_Low".
        if ((gageFilterCB.Text == "Test Name") && (gageFilterACB.Text == "="))
        {
          if (digitalTest.tName.ToLower().Contains(str.ToLower()))
            returnValue = true;
          else
            returnValue = false;
        }

        if ((gageFilterCB.Text == "Units") && (gageFilterACB.Text == "="))
        {
          if (digitalTest.units.ToLower().Contains(str.ToLower()))
            returnValue = true;
          else
            returnValue = false;
        }

        // Test # is the only column that supports both the substring "=" and numeric "<" or ">".
        // For the numeric forms, the test number string itself goes through Convert.ToSingle.
        if (gageFilterCB.Text == "Test #")
        {
          if (gageFilterACB.Text == "=")
            if (digitalTest.tNum.ToLower().Contains(str.ToLower()))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.tNum) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.tNum) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        // Numeric columns compare strictly against the typed value. With "RR %", ">" and "10", a
        // row whose rr_check is 12.5 is kept, while 10 and 8 are hidden. The blocks that follow
        // use the same pattern, each mapping one caption to one gstats field.
        if (gageFilterCB.Text == "RR %")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.rr_check) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.rr_check) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "CPK")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.ppk) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.ppk) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "STDEV")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.stdev) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.stdev) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Repeat")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.r1) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.r1) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Reprod")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.r2) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.r2) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "RR")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.rr) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.rr) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Mean")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.xBar) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.xBar) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Min")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.min) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.min) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Max")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.max) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.max) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Range")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.range) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.range) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "STDEV Mean")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.sBar) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.sBar) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "STDEV Max")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.stdev_max) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.stdev_max) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "MaxDelta")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.range_max) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.range_max) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        // Captions must match the combo box item exactly, including spaces and parentheses;
        // otherwise no block runs and the row stays visible.
        if (gageFilterCB.Text == "Mean-nSig (Min)")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.mean_nxsig) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.mean_nxsig) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Mean+nSig (Max)")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.mean_pxsig) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.mean_pxsig) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "CPL")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.ppl) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.ppl) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "CPU")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.ppu) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.ppu) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "Fails")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.fails) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.fails) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }

        if (gageFilterCB.Text == "% Fails")
        {
          if (gageFilterACB.Text == "<")
            if (Convert.ToSingle(digitalTest.pctFails) < Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;

          if (gageFilterACB.Text == ">")
            if (Convert.ToSingle(digitalTest.pctFails) > Convert.ToSingle(str))
              returnValue = true;
            else
              returnValue = false;
        }


      }
      else
        returnValue = true;

      return returnValue;
    }

    private void gageFilterCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }
    
    // *** force a refresh when the tabControl area is changed
    private void tabControl5_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Tab 0 replays the test-selection handler and tab 2 the grid refresh button, each only when
      // its flag was set. Clearing the flag after the call stops repeated tab switches from
      // redrawing again. Both handlers receive null event args, so they must not read e.
      if (tabControl5.SelectedIndex == 0)
      {
        if (chartNeedsRefreshed == true)
        {
          testSelDataGrid_SelectionChanged(sender, null);
          chartNeedsRefreshed = false;
        }
      }
      else if (tabControl5.SelectedIndex == 2)
      {
        if (rrNeedsRefreshed == true)
        {
          grrRefreshBtn_Clicked(sender, null);
          rrNeedsRefreshed = false;
        }
      }
    }

    // exports the Stats grid as shown (filtered rows, visible columns, headers first) to a CSV file
    private void button2_Click_1(object sender, RoutedEventArgs e)
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.DefaultExt = "*.csv";
      sfd.Filter = "Comma Separated Values (*.csv)|*.csv";
      sfd.FileName = "stats";

      if (sfd.ShowDialog() == true)
      {
        // Only text columns are exported, in on-screen DisplayIndex order rather than declaration
        // order; hidden columns and template columns are skipped.
        List<DataGridTextColumn> cols = rrDataGrid.Columns.OfType<DataGridTextColumn>().Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
        List<string> lines = new List<string>();

        // Headers are written in their ToString form.
        lines.Add(string.Join(",", cols.Select(c => c.Header)));
        // Items walks the grid's current view, so rows hidden by filterGage are not exported.
        foreach (object row in rrDataGrid.Items)
        {
          // Each cell is read by reflection from the property named in the column's binding path,
          // and the cast requires each text column to be bound with a Binding. A nested path or a
          // missing property gives null, which string.Join writes as an empty field.
          lines.Add(string.Join(",", cols.Select(c => row.GetType().GetProperty(((Binding)c.Binding).Path.Path)?.GetValue(row))));
        }
        // An I/O failure is shown in a message box and the export ends.
        try
        {
          File.WriteAllLines(sfd.FileName, lines);
        }
        catch (Exception x)
        {
          MessageBox.Show(x.Message, "File Error", MessageBoxButton.OK);
        }
      }
    }

    /// <summary>
    /// Runs the same deferred refresh as selecting tab 2 in tabControl5_SelectionChanged, triggered
    /// when the tab item gains focus.
    /// </summary>
    private void tabItem3_GotFocus(object sender, RoutedEventArgs e)
    {
      if (rrNeedsRefreshed == true)
      {
        grrRefreshBtn_Clicked(sender, null);
        rrNeedsRefreshed = false;
      }
    }

    private void button11_Click(object sender, RoutedEventArgs e)
    {
      // rrRefreshing stays true while the view is rebuilt and filtered.
      rrRefreshing = true;
      Cursor = Cursors.Wait;

      // GetDefaultView returns the shared default view of gt. A filter set here therefore also
      // applies to any other control bound directly to gt.
      gageView = (ListCollectionView)CollectionViewSource.GetDefaultView(gt);

      // Without a selected column and operator, the grid is not rebound and any filter already on
      // the view is left as it was.
      if ((gt != null) && (gageFilterCB.SelectedIndex >= 0) && (gageFilterACB.SelectedIndex >= 0))
      {
        rrDataGrid.ItemsSource = gageView;

        // After the predicate is assigned, Refresh makes the view rerun filterGage over every item
        // with the current control values.
        gageView.Filter = filterGage;
        gageView.Refresh();
      }
      Cursor = Cursors.Arrow;

      rrRefreshing = false;

    }

    private void partGridSaveClicked(object sender, RoutedEventArgs e)
    {

      Stream s = Stream.Null;
      SaveFileDialog sfd = new SaveFileDialog();
      // The header block comes from the log selected in listBox1; with no log selected, nothing is
      // saved.
      logData dl = (logData)listBox1.SelectedItem;
      if (dl == null) return;

      sfd.DefaultExt = "*.csv";
      sfd.Filter = "Comma Separated Values (*.csv)|*.csv|Datalog text (*.txt)|*.txt";
      sfd.FileName = "datalog";

      if (sfd.ShowDialog() == true)
      {

        try
        {
          // OpenFile creates or truncates the chosen file. A failure is shown and the export stops
          // before anything is written.
          s = sfd.OpenFile();
        }
        catch (Exception x)
        {
          MessageBox.Show(x.Message, "File Error", MessageBoxButton.OK);
          return;
        }

        // The writer wraps s, so closing sw at the end also closes the file.
        StreamWriter sw = new StreamWriter(s);

        sw.WriteLine("File Name : " + dl.logFileName);
        sw.WriteLine("Date : " + dl.date);
        sw.WriteLine("Test Platform : " + dl.testPlatform + "  Test Station : " + dl.testStation);
        sw.WriteLine("Test Program : " + dl.testName);
        sw.WriteLine(" ");

        // FilterIndex is 1-based and follows the order of the Filter string: 1 is CSV and 2 is the
        // aligned text datalog.
        if (sfd.FilterIndex == 1)
        {
          // Writes one block per part selected in selDataGrid.
          foreach (partData sg in selDataGrid.SelectedItems)
          {
            // dataGrid1's selection moves to each part's index in turn, so the grid ends on the
            // last exported part.
            dataGrid1.SelectedIndex = (int)sg.index;
            dataGrid1.Items.Refresh();

            sw.WriteLine("Device Number : " + sg.deviceNum);
            sw.WriteLine("Test Results : " + sg.result);
            sw.WriteLine("Software Bin : " + sg.bin);
            sw.WriteLine("Test Site : " + sg.site);
            sw.WriteLine(" ");
            sw.WriteLine("Test Number,Test Name,Value,Units,Pass-Fail,Low Limits,High Limts,Alarm");

            // Results are stored per test header. For each header, only entries whose index equals
            // the part's index are written, so a part with several results for one test gets
            // several rows.
            foreach (headerData hd in dl.headers)
            {
              List<testData3> q = new List<testData3>();
              q = (from test in hd.testdata where test.index == sg.index select test).ToList();

              foreach (testData3 td in q)
              {
                // Values use G6, six significant digits: 0.00123456789 is written as 0.00123457.
                // Limits use their default ToString here, unlike the text format.
                sw.WriteLine(hd.tnum + "," + hd.tName + "," + td.value.ToString("G6") + "," + hd.units + "," + td.testResult + "," + hd.llim + "," + hd.ulim + "," + td.testAlarm);
              }
            }
            sw.WriteLine(" ");
            sw.WriteLine(" ");
          }
        }
        else if (sfd.FilterIndex == 2)
        {
          foreach (partData sg in selDataGrid.SelectedItems)
          {
            dataGrid1.SelectedIndex = (int)sg.index;
            dataGrid1.Items.Refresh();

            sw.WriteLine("Device Number : " + sg.deviceNum);
            sw.WriteLine("Test Results : " + sg.result);
            sw.WriteLine("Software Bin : " + sg.bin);
            sw.WriteLine("Test Site : " + sg.site);
            sw.WriteLine(" ");

            // Negative alignment pads each field on the right to the given width, so columns line
            // up in a fixed-width font. Longer values are not cut and push the rest of the row out
            // of line.
            sw.WriteLine(string.Format("{0, -10} | {1, -40} | {2,-10} | {3,-6} | {4, -5} | {5, -10} | {6,-10} | {7,-6}", "Test #", "Test Name", "Value", "Units", "P/F", "Low Limits", "High Limts", "Alarm"));

            foreach (headerData hd in dl.headers)
            {
              List<testData3> q = new List<testData3>();

              q = (from test in hd.testdata where test.index == sg.index select test).ToList();

              foreach (testData3 td in q)
              {
                // Limits are shortened to G3 here, so 1.2345 is written as 1.23.
                sw.WriteLine(string.Format("{0, -10} | {1, -40} | {2,-10} | {3,-6} | {4, -5} | {5, -10} | {6,-10} | {7,-6}", hd.tnum, hd.tName, td.value.ToString("G6"), hd.units, td.testResult, hd.llim.ToString("G3"), hd.ulim.ToString("G3"), td.testAlarm));
              }
            }

            sw.WriteLine(" ");
            sw.WriteLine(" ");
          }
        }

        // Closing flushes the buffered text and releases the file.
        sw.Close();
      }

    }

    private void partGridPrintClicked(object sender, RoutedEventArgs e)
    {
      PrintDialog printDlg = new PrintDialog();

      if (printDlg.ShowDialog() == true)
      {
        // PrintVisual prints dataGrid1 as currently rendered, at its screen layout, so only the
        // rows and columns drawn on screen appear.
        printDlg.PrintVisual(dataGrid1, "printing part data");
      }
    }

    private void button8_Click_1(object sender, RoutedEventArgs e)
    {
      // Prints the document shown in flowDocReader using the reader's own print handling.
      flowDocReader.Print();
    }

    private void button10_Click(object sender, RoutedEventArgs e)
    {
      SaveFileDialog saveFileDialog1 = new SaveFileDialog();
      saveFileDialog1.Filter = "XAML Files (*.xaml)|*.xaml";

      if (saveFileDialog1.ShowDialog() == true)
      {
        // FileMode.Create creates or truncates the file before Save runs. When Save throws, the
        // file is left on disk and only a status bar note is added.
        using (FileStream fs = File.Open(saveFileDialog1.FileName, FileMode.Create))
        {
          try
          {
            // XamlWriter serializes the whole FlowDocument tree into the stream.
            XamlWriter.Save(flowDocReader.Document, fs);
          }
          catch
          {
            statusBar1.Items.Add("No data to save, check to make sure valid log file selected");
          }
        }
      }
    }

    private void resetNameClicked(object sender, RoutedEventArgs e)
    {
      // Restores the selected log's display name to its file name. Items.Refresh redraws listBox1
      // so the change shows.
      logData a = (logData)listBox1.SelectedItem;
      if (a != null)
      {
        a.userName = a.logFileName;
      }
      listBox1.Items.Refresh();
    }

    private void chartCM_copyChart(object sender, RoutedEventArgs e)
    {
      flowDoc2.BringIntoView();

      // RenderTargetBitmap takes whole pixels at 96 DPI, so the container's size is truncated: an
      // ActualWidth of 640.7 becomes 640.
      RenderTargetBitmap rtb = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96, 96, PixelFormats.Pbgra32); ;
      rtb.Render(gridChartContainer);

      // Clearing the clipboard first means any earlier content is gone even when no image is set.
      Clipboard.Clear();
      if (rtb != null)
        Clipboard.SetImage(rtb);
    }

    /// <summary>
    /// Trims the name and removes every character that the platform reports as invalid in file
    /// names or paths, running both passes twice. For example, " 1001 Vdd/Idd:low.png " becomes
    /// "1001 VddIddlow.png". Inner spaces are kept, and a name made only of invalid characters
    /// comes back empty.
    /// </summary>
    static string GetSafeFileName(string name)
    {
      name = name.Trim();

      foreach (char c in System.IO.Path.GetInvalidFileNameChars())
      {
        name = name.Replace(c.ToString(), "");
      }

      foreach (char c in System.IO.Path.GetInvalidPathChars())
      {
        name = name.Replace(c.ToString(), "");
      }

      foreach (char c in System.IO.Path.GetInvalidFileNameChars())
      {
        name = name.Replace(c.ToString(), "");
      }

      foreach (char c in System.IO.Path.GetInvalidPathChars())
      {
        name = name.Replace(c.ToString(), "");
      }
      return (name);
    }

    /// <summary>
    /// Writes one PNG per test chosen in the generatePlots dialog. It switches to tab 0 and selects
    /// each test's row in turn, which raises testSelDataGrid's selection handling. It can set the
    /// axes from the test limits, waits for the redraw, captures gridChartContainer and writes the
    /// image to the chosen folder.
    /// </summary>
    private void generatePlotsClicked(object sender, RoutedEventArgs e)
    {

      FileStream fs = null;
      // Anything drawn on the chart template's ChartSelectCanvas is removed first, so it does not
      // end up in the images.
      Canvas tc = (Canvas)chart1.Template.FindName("ChartSelectCanvas", chart1);

      tc.Children.Clear();

      Cursor = Cursors.Wait;

      tabControl5.SelectedIndex = 0;

      int chartCount = 0;

      generatePlots gp = new generatePlots();

      testSelDataGrid.SelectedIndex = 0;

      // The dialog takes the main window's colour settings from cset.
      gp.Background = cset.backGroundColor;
      gp.gPlotsGrid.AlternatingRowBackground = cset.gridRowColor;

      // ShowDialog blocks until the dialog closes. The dialog's settings are applied either way,
      // but charts are drawn only when it returned true.
      Nullable<bool> rs = gp.ShowDialog();

      String outFolder = gp.outputFolder;

      // Saved so the user's own zoom setting and chart type come back after the export.
      bool oldZtoLimits = zoomToLimits;
      int oldChartType = chartType;

      zoomToLimits = gp.zoom2Limts;
      chartType = gp.chartType;

      // Copied into a new list so the loop does not enumerate the dialog's collection.
      List<headerData> selHeaders = new List<headerData>(gp.selHeaders);

      if (rs.Value == true)
      {
        foreach (headerData sh in selHeaders)
        {
          openDlg = false;
          // Selecting by sh.index requires the header's index to equal its row position in
          // testSelDataGrid. Setting SelectedIndex raises the grid's SelectionChanged event.
          testSelDataGrid.SelectedIndex = (int)(sh.index);
          Cursor = Cursors.Wait;
          if (zoomToLimits == true)
          {
            headerData hdr = (headerData)testSelDataGrid.SelectedItem;

            if (hdr != null)
            {
              // Chart types 4 and 5 get a plain redraw. Limit zoom applies only to types 1 and 3,
              // on the y axis, and type 2, on the x axis.
              if (chartType == 4)
              {
                updateChartSel(chart1, true);
              }
              else if (chartType == 5)
              {
                updateChartSel(chart1, true);
              }
              else if (chartType == 1 || chartType == 3)
              {
                if (testSelDataGrid.SelectedItems.Count < 2)
                {
                  // When the limits are in normal order, the y axis spans them plus 8% of their
                  // width on each side. With llim 0 and ulim 10, delta is 0.8 and the axis runs
                  // from -0.8 to 10.8.
                  if (hdr.llim < hdr.ulim)
                  {
                    lx.Minimum = null; lx.Maximum = null;
                    ly.Minimum = null; ly.Maximum = null;

                    double delta = (hdr.ulim - hdr.llim) * 0.08;
                    ly.Minimum = hdr.llim - delta;
                    ly.Maximum = hdr.ulim + delta;
                  }
                  else
                  {
                    // When the limits are equal or reversed, the axis runs from ulim up to llim
                    // with no margin. Equal limits give a zero-width range.
                    lx.Minimum = null; lx.Maximum = null;
                    ly.Minimum = null; ly.Maximum = null;

                    double delta2 = (hdr.llim - hdr.ulim) * 0.15;
                    ly.Minimum = hdr.ulim;
                    ly.Maximum = hdr.llim;
                  }
                }
                else
                  updateChartSel(chart1, true);

                // This call runs after either branch above and passes the raw limits as the y
                // bounds.
                updateChartSel(chart1, true, Double.NaN, Double.NaN, hdr.llim, hdr.ulim);
              }
              else if (chartType == 2)
              {
                // Type 2 applies the same 8% rule to the x axis instead: limits 1 and 3 give an x
                // range of 0.84 to 3.16.
                if (testSelDataGrid.SelectedItems.Count < 2)
                {
                  if (hdr.llim < hdr.ulim)
                  {
                    lx.Minimum = null; lx.Maximum = null;
                    ly.Minimum = null; ly.Maximum = null;

                    double delta = (hdr.ulim - hdr.llim) * 0.08;
                    lx.Minimum = hdr.llim - delta;
                    lx.Maximum = hdr.ulim + delta;
                  }
                  else
                  {
                    lx.Minimum = null; lx.Maximum = null;
                    ly.Minimum = null; ly.Maximum = null;

                    double delta2 = (hdr.llim - hdr.ulim) * 0.15;
                    lx.Minimum = hdr.ulim;
                    lx.Maximum = hdr.llim;
                  }

                  updateChartSel(chart1, true, hdr.llim, hdr.ulim, Double.NaN, Double.NaN);
                }
                else
                  updateChartSel(chart1, true);
              }
            }
          }
          else
          {
            // With zoom off, each bound is NaN, the same value the zoom code passes for an axis it
            // leaves alone.
            updateChartSel(chart1, true, Double.NaN, Double.NaN, Double.NaN, Double.NaN);
          }
          Cursor = Cursors.Wait;
          // Pumps the message loop 40 times with 10 ms pauses, about 400 ms, so the redraw and
          // layout queued by the selection change run before the capture.
          for (int i = 0; i < 40; i++)
          {
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(10);
          }
          // The capture size is the container's current size, truncated to whole pixels at 96 DPI.
          RenderTargetBitmap rtb = new RenderTargetBitmap((int)gridChartContainer.ActualWidth, (int)gridChartContainer.ActualHeight, 96, 96, PixelFormats.Pbgra32);
          Size chartSize = new Size(gridChartContainer.ActualWidth, gridChartContainer.ActualHeight);
          // The container is painted into a detached Rectangle through a VisualBrush and measured
          // and arranged at the same size. The bitmap then holds the chart from its own top-left
          // corner rather than at the container's offset in the window.
          Rectangle r = new Rectangle
          {
            Width = gridChartContainer.ActualWidth,
            Height = gridChartContainer.ActualHeight,
            Fill = new VisualBrush(gridChartContainer)
          };

          try
          {
            r.Measure(chartSize);
            r.Arrange(new Rect(chartSize));
            r.UpdateLayout();
            rtb.Render(r);
          }
          catch (Exception ex0)
          {
            // A rendering error is shown, but the loop goes on and saves whatever the bitmap
            // holds.
            MessageBox.Show("Error rendering bitmap", ex0.Message, MessageBoxButton.OK);
          }

          // construct the file name
          string fName = String.Empty;

          // For example, tnum "1001" and tName "Vdd/Idd" give "1001 Vdd/Idd.png". GetSafeFileName
          // turns that into "1001 VddIdd.png" before the output folder and a backslash are
          // prefixed.
          fName = sh.tnum + " " + sh.tName + ".png";

          fName = GetSafeFileName(fName);
          fName = outFolder + "\\" + fName;

          try
          {
            // FileMode.Create overwrites an existing image of the same name. If the file cannot be
            // created, a message is shown and this test's image is skipped.
            fs = new FileStream(fName, FileMode.Create);
          }
          catch (Exception xe)
          {
            fs = null;
            MessageBox.Show(xe.Message, "Error creating file", MessageBoxButton.OK);
          }

          if (fs != null)
          {
            PngBitmapEncoder pngf = new PngBitmapEncoder();
            pngf.Frames.Add(BitmapFrame.Create(rtb));
            pngf.Save(fs);
            fs.Close();
          }

          // Stops once as many charts have been written as tests were selected.
          chartCount++;

          if (chartCount >= selHeaders.Count)
            break;
        }
      }

      Cursor = Cursors.Arrow;

      zoomToLimits = oldZtoLimits;
      chartType = oldChartType;
    }

    private void dataGrid3_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      // SelectedItem is cast to testData2 and then dereferenced, so a row must be selected when
      // editing ends.
      testData2 test = (testData2)dataGrid3.SelectedItem;

      if (test.filtered == true)
      {
        string tnum = test.tnum;
        int dnum = test.dnum;
      }
    }

    private void chart1_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
      // Wheel forward, a positive Delta, zooms in; backward or a zero delta zooms out.
      if (e.Delta > 0)
        chartZoomIn();
      else
        chartZoomOut();
    }

    private void button5_Click_1(object sender, RoutedEventArgs e)
    {
      chartZoomOut();
    }

    private void button7_Click(object sender, RoutedEventArgs e)
    {
      chartZoomIn();
    }

    // zoom in by 30% on each side: the x axis for a histogram, else the y axis
    private void chartZoomIn()
    {
      double tempLimLX;
      double tempLimLY;
      double tempLimUX;
      double tempLimUY;

      // For chart type 2, only the x axis shrinks. Each bound moves 30% of the current span toward
      // the other: x 0 to 10 becomes 3 to 7, keeping 40% of the span.
      if (chartType == 2)
      {
        tempLimLX = (double)lx.ActualMinimum;
        tempLimUX = (double)lx.ActualMaximum;

        tempLimUX = tempLimUX - (tempLimUX - (double)lx.ActualMinimum) * 0.3;
        tempLimLX = tempLimLX + ((double)lx.ActualMaximum - tempLimLX) * 0.3;

        updateChartSel(chart1, true, tempLimLX, tempLimUX);
        return;
      }

      // For the other chart types, any fixed x limit is cleared and the y axis shrinks the same
      // way: y 0 to 100 becomes 30 to 70.
      lx.Minimum = null;
      lx.Maximum = null;

      tempLimLY = (double)ly.ActualMinimum;
      tempLimUY = (double)ly.ActualMaximum;

      // Both new bounds are computed from the unchanged ActualMinimum and ActualMaximum, not from
      // each other's new value.
      tempLimUY = tempLimUY - (tempLimUY - (double)ly.ActualMinimum) * 0.3;
      tempLimLY = tempLimLY + ((double)ly.ActualMaximum - tempLimLY) * 0.3;

      updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLY, tempLimUY);
    }

    // zoom out by 50% on each side
    private void chartZoomOut()
    {
      double tempLimLX;
      double tempLimLY;
      double tempLimUX;
      double tempLimUY;

      tempLimLX = (double)lx.ActualMinimum;
      tempLimUX = (double)lx.ActualMaximum;

      // Each bound moves outward by half the current span, so x 0 to 10 becomes -5 to 15, doubling
      // it. A zoom in followed by a zoom out does not return to the start: 0 to 10 goes to 3 to 7,
      // then to 1 to 9.
      tempLimUX = tempLimUX + (tempLimUX - (double)lx.ActualMinimum) * 0.5;
      tempLimLX = tempLimLX - ((double)lx.ActualMaximum - tempLimLX) * 0.5;

      // For chart type 2, only the x axis changes and y is left alone.
      if (chartType == 2)
      {
        updateChartSel(chart1, true, tempLimLX, tempLimUX);
        return;
      }

      // widen the x axis if needed
      lx.Minimum = null;
      lx.Maximum = null;
      // A widened x bound is set only where it lies inside the axis's actual range after clearing;
      // otherwise that side stays automatic.
      if (tempLimLX > (double)lx.ActualMinimum)
        lx.Minimum = tempLimLX;
      if (tempLimUX < (double)lx.ActualMaximum)
        lx.Maximum = tempLimUX;

      tempLimLY = (double)ly.ActualMinimum;
      tempLimUY = (double)ly.ActualMaximum;

      // Y grows the same way: 30 to 70 becomes 10 to 90.
      tempLimUY = tempLimUY + (tempLimUY - (double)ly.ActualMinimum) * 0.5;
      tempLimLY = tempLimLY - ((double)ly.ActualMaximum - tempLimLY) * 0.5;

      updateChartSel(chart1, true, double.NaN, double.NaN, tempLimLY, tempLimUY);
    }

    private void refreshChart_Click(object sender, RoutedEventArgs e)
    {
      openDlg = false;

      // In wafer-map mode, the refresh resets the map zoom and redraws the map instead of the
      // chart.
      if (waferMapMode == true)
      {
        // Both canvases share one ScaleTransform reset to 1, which undoes any zoom applied to
        // them.
        scaleX1 = 1;
        scaleY1 = 1;
        ScaleTransform sT = new ScaleTransform(scaleX1, scaleY1);

        waferMapCanvas.RenderTransform = sT;
        waferMapCanvasZoom.RenderTransform = sT;

        chartCtrlDown = true;
        chart1.Visibility = System.Windows.Visibility.Hidden;
        gridChart.Visibility = System.Windows.Visibility.Hidden;
        waferMapCanvas.Visibility = System.Windows.Visibility.Visible;

        // The map object is created on first use and reused afterwards.
        if (wm == null)
          wm = new waferMap();

        // waferMapIndex records which log the map was built from, and the map is rebuilt only when
        // logFileIndex differs. With no log selected the canvas is still cleared but the index is
        // not updated, so the next refresh tries the rebuild again.
        if (waferMapIndex != logFileIndex)
        {
          waferMapCanvas.Children.Clear();
          if (listBox1.SelectedItems.Count > 0)
          {
            wm.initMap((logData)listBox1.SelectedItem);
            waferMapIndex = logFileIndex;
          }
        }

        // With no test selected, the map is drawn using wMapDisplayState; otherwise it is drawn
        // from the selected test's results.
        if (testSelDataGrid.SelectedItems.Count < 1)
        {
          waferMapMode = true;
          wm.drawMap(waferMapCanvas, waferLegendValue_stackPanel, waferLegendColor_stackPanel, wMapDisplayState);
        }
        else
        {
          waferMapMode = true;
          wm.drawMap(waferMapCanvas, ((headerData)testSelDataGrid.SelectedItem).testdata, waferLegendValue_stackPanel, waferLegendColor_stackPanel);
        }
      }
      else
      {
        // Outside wafer-map mode, the chart is redrawn by replaying the test-selection handler
        // with null event args.
        testSelDataGrid_SelectionChanged(this, null);
      }

    }

  }
}
