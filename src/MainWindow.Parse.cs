/*
 * Handles the main window's menu, context-menu and key actions on the loaded log data sets shown
 * in listBox1. It exports the selected log's test limits to CSV or to an Excel workbook, and opens
 * a part-detail window for a chart grid row. It creates derived tests by applying arithmetic to an
 * existing test, and toggles a box plot window. It also splits a log into new virtual data sets,
 * either by limits on a named test, by automatic temperature clustering, or through an index
 * dialog. After changing data, handlers refresh listBox1, selView and testView so the new data
 * appears.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit;
using System.Windows.Automation;
using System.IO;
using Microsoft.Win32;

using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using Microsoft.Office;
using Microsoft.Office.Interop.Excel;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Writes one row per header of the selected log: test number, name, units and two limits,
        /// in the format picked in the dialog.
        /// </summary>
        private void MI_FileExportLimits_Click(object sender, RoutedEventArgs e)
        {
            System.IO.Stream myStream;
            Microsoft.Win32.SaveFileDialog saveFile1 = new Microsoft.Win32.SaveFileDialog();
            logData selection = (logData)listBox1.SelectedItem;
            saveFile1.DefaultExt = "*.csv";
            saveFile1.Filter = "Comma Separated Values (*.csv)|*.csv|Excel Format (*.xlsx)|*.xlsx";
            saveFile1.FileName = "stats.csv";

            // Returns before the dialog is shown when no log is selected, so nothing is written.
            if (selection == null) return;
            if (saveFile1.ShowDialog() == true)
            {
                // FilterIndex is 1-based and follows the order of the Filter string, so 1 is CSV
                // and 2 is Excel.
                if (saveFile1.FilterIndex == 1)
                {
                    if ((myStream = saveFile1.OpenFile()) != null)
                    {
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(myStream);

                        logData files = (logData)listBox1.SelectedItem;
                        // Each data line below keeps this column order and joins the values with
                        // plain commas.
                        string temp = "Test Number,Test Name,Units,Upper Limit,Lower Limit";
                        sw.WriteLine(temp);
                        foreach (headerData h in files.headers)
                        {
                            temp = h.tnum + ",";
                            temp += h.tName + ",";
                            temp += h.units + ",";
                            // The Upper and Lower Limit columns come from ftHi and ftLow, not from
                            // ulim and llim.
                            temp += h.ftHi.ToString() + ",";
                            temp += h.ftLow.ToString() + "";
                            sw.WriteLine(temp);

                        }
                        // Closing the writer flushes the buffered text and closes the stream from
                        // OpenFile.
                        sw.Close();
                    }
                }

                if (saveFile1.FilterIndex == 2)
                {
                    // Rows are first collected in a string-typed DataTable, then copied into a 2D
                    // array so the worksheet is filled with one bulk assignment.
                    System.Data.DataTable sTable = new System.Data.DataTable();

                     var oMissing = System.Reflection.Missing.Value;
                    logData files = (logData)listBox1.SelectedItem;

                    sTable.Columns.Add("Test Number", typeof(string));
                    sTable.Columns.Add("Test Name", typeof(string));
                    sTable.Columns.Add("Units", typeof(string));
                    sTable.Columns.Add("Upper Limit", typeof(string));
                    sTable.Columns.Add("Lower Limit", typeof(string));


                    foreach (headerData h in files.headers)
                    {
                        List<string> li = new List<string>();
                        li.Add(h.tnum);
                        li.Add(h.tName);
                        li.Add(h.units);
                        li.Add(h.ftHi.ToString());
                        li.Add(h.ftLow.ToString());

                        sTable.Rows.Add(li.ToArray());
                    }


         
                    //start Excel and get Application object
                    Microsoft.Office.Interop.Excel.Application oXL = null;
                    Microsoft.Office.Interop.Excel.Workbook oWB = null;
                    Microsoft.Office.Interop.Excel.Worksheet oSheet = null;
                    Microsoft.Office.Interop.Excel.Range range2;
                    Microsoft.Office.Interop.Excel.Range range1;


                    // Starts an Excel instance through COM interop, so Excel must be installed for
                    // this branch.
                    oXL = new Microsoft.Office.Interop.Excel.Application();

                    //create a new workbook
                    oWB = oXL.Workbooks.Add(oMissing);

                    oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.ActiveSheet;

                   

                    // save the DataTable in the new worksheet

                  
                    range2 = oSheet.Range["A2", oMissing];
                    // The data range starts under the header row and matches the table size; with
                    // 10 headers it spans A2:E11.
                    range2 = range2.Resize[sTable.Rows.Count, sTable.Columns.Count];

                    range1 = oSheet.Range["A1", oMissing];
                    range1 = range1.Resize[1, sTable.Columns.Count];

                    string[] Headerdata = new string[sTable.Columns.Count];
                    for (int col = 0; col < sTable.Columns.Count; col++)
                        Headerdata[col] = sTable.Columns[col].ColumnName;
                    // A one-dimensional array assigned to a single-row range fills the cells
                    // across that row.
                    range1.Value = Headerdata;

                    // The array has the same dimensions as range2, so each cell gets exactly one
                    // value.
                    string[,] data = new string[sTable.Rows.Count, sTable.Columns.Count];

                        for (int rw = 0; rw < sTable.Rows.Count; rw++)
                        {
                            for (int cl = 0; cl < sTable.Columns.Count; cl++)
                            {
                                data[rw, cl] = sTable.Rows[rw][cl].ToString();
                            }
                        }
                        //Set the sheet.Range to the 2D array
                        range2.Value = data;
   
                    //Save as file

                    oWB.Close(true, saveFile1.FileName, oMissing);
                    // Ends the Excel instance started above.
                    oXL.Quit();
                }

            }

        }

        private void testSelDataGrid_LayoutUpdated(object sender, EventArgs e)
        {



        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens a dataWindow for the part behind the selected dataGrid3 row, using the part, log
        /// and header indices that the row carries.
        /// </summary>
        private void chartViewPartData_CM_Click(object sender, RoutedEventArgs e)
        {
            testData2 currentData = (testData2)dataGrid3.SelectedItem;
            if (currentData != null)
            {

                uint partIndex = currentData.pindex;
                uint lotFileId = currentData.lindex;
                uint headerIndex = currentData.hindex;

                dataWindow cw = new dataWindow();
                cw.chData.deviceNum = (int)partIndex;
                cw.chData.value = currentData.value;

                int lfId = (int)lotFileId;
                int hId = (int)headerIndex;


                // Stays a fresh logData when no selected log has the row's log id.
                logData files = new logData();
                
                List<partData> pd = new List<partData>();
                foreach (logData l in listBox1.SelectedItems)
                {

                    if (l.id == lotFileId)
                    {

                        files = l;
                        break;
                    }
                }

                // If querying the matched log throws, the parts are looked up in the primary
                // selected log instead.
                try
                {
                    // Collects every part whose index equals the row's part index.
                    pd = files.pdata.Where(parts => parts.index == partIndex).ToList();

                }
                catch (Exception)
                {
                    pd = ((logData)listBox1.SelectedItem).pdata.Where(parts => parts.index == partIndex).ToList();
                }


                // Activate returns false for a window that is not shown yet, so a new window gets
                // shown here.
                if (cw.Activate() == false)
                {
                    try
                    {
                        cw.Show();
                    }
                    catch
                    {
                        cw = new dataWindow();
                        cw.Show();
                    }
                }
                // The window receives indices and grid data only when a part was found, and it
                // shows the first match.
                if (pd.Count > 0)
                {
                    cw.lfIndex = lfId;
                    cw.headerIndex = hId;
                    cw.dataGrid1.ItemsSource = pd;
                    cw.showData(pd[0]);
                }
              
                updateChartSel(chart1, true);
            }


        }

        private void chartSelectAll_CM_Click(object sender, RoutedEventArgs e)
        {

            // Select and deselect actions act on every cell of dataGrid3.
            dataGrid3.SelectAllCells();
        }

        private void chartDeSelectAll_CM_Click(object sender, RoutedEventArgs e)
        {
            dataGrid3.UnselectAll();
        }

        /// <summary>
        /// Builds a new test from exactly one selected test. It prefills the dialog, transforms
        /// each value with the chosen factor, appends the header to the log and adds a matching
        /// entry to each part.
        /// </summary>
        private void testSelectDataGrid_addTestFrom_Click(object sender, RoutedEventArgs e)
        {
            if (testSelDataGrid.SelectedItems.Count == 1)
            {
                logData ldata = (logData)listBox1.SelectedItem;
                if (ldata != null)
                {
                    String tname = ((headerData)testSelDataGrid.SelectedItem).tName;

                    addTestWindow atw = new addTestWindow();
                    atw.TB_testName.Text = tname + "_new";
                    // The test number starts as a fixed placeholder that the user may change.
                    atw.TB_testNumber.Text = "99999";
                    atw.UD_lowerLimit.Value = ((headerData)testSelDataGrid.SelectedItem).llim;
                    atw.UD_upperLimit.Value = ((headerData)testSelDataGrid.SelectedItem).ulim;
                    atw.TB_units.Text = ((headerData)testSelDataGrid.SelectedItem).units;

                   
                    if (atw.ShowDialog() != true)
                        return;
                    // Action index 0 multiplies, 1 divides, 2 adds, 3 subtracts and 4 gives
                    // value*100/factor. For example, value 2.5 with factor 0.5 gives 1.25, 5, 3, 2
                    // and 500. Any other index leaves the new value at its default.
                    int selAction = atw.CB_action.SelectedIndex;
                    double factor = (double)atw.UD_factor.Value;

                    headerData header = new headerData();
                    header.tName = atw.TB_testName.Text;
                    header.tnum = atw.TB_testNumber.Text;
                    header.ulim = (float)atw.UD_upperLimit.Value;
                    header.llim = (float)atw.UD_lowerLimit.Value;
                    // Every limit pair (ft, qc, vr) takes the limits entered in the dialog.
                    header.ftHi = header.ulim;
                    header.ftLow = header.llim;
                    header.qcHi = header.ulim;
                    header.qcLow = header.llim;
                    header.vrHi = header.ulim;
                    header.vrLo = header.llim;
                    header.units = atw.TB_units.Text;

                    // Bin, device number, site, alarm and index are copied unchanged; only the
                    // value is transformed.
                    foreach (testData3 t in ((headerData)testSelDataGrid.SelectedItem).testdata)
                    {
                        testData3 temp = new testData3();
                        temp.bin = t.bin;
                        temp.deviceNumber = t.deviceNumber;
                        temp.site = t.site;
                        temp.testAlarm = t.testAlarm;
                        temp.index = t.index;
                        if (selAction == 0)
                        {
                            //Mult
                            temp.value = t.value * (float)factor;
                        }
                        else if (selAction == 1)
                        {
                            //Divide
                            temp.value = t.value / (float)factor;
                        }
                        else if (selAction == 2)
                        {
                            //Add
                            temp.value = t.value + (float)factor;
                        }
                        else if (selAction == 3)
                        {
                            //Sub
                            temp.value = t.value - (float)factor;
                        }
                        else if (selAction == 4)
                        {
                            //Percent
                            temp.value = (t.value * 100) / (float)factor;
                        }

                        header.testdata.Add(temp);

                    }


                    // The new header's index equals its position in the list, which is the count
                    // before Add.
                    header.index = ldata.headers.Count;
                    ldata.headers.Add(header);


                    // Each part gets an entry for every new value whose deviceNumber equals the
                    // part's deviceNum, so this costs parts times values comparisons.
                    foreach (partData pd in ldata.pdata)
                    {
                        foreach (testData3 t3 in header.testdata)
                        {
                            if (t3.deviceNumber == pd.deviceNum)
                            {
                                testData t4 = new testData();
                                t4.llim = header.llim;
                                t4.ulim = header.ulim;
                                t4.tname = header.tName;
                                t4.tnum = header.tnum;
                                t4.units = header.units;
                                t4.value = t3.value;
                                pd.tdata.Add(t4);
                            }
                        }
                    }
                    // testView is refreshed only when it holds items.
                    if (testView.Count > 0)
                    {
                        testView.Refresh();
                    }
                }
            }
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
         


        }

        /// <summary>
        /// Delete in the log list runs the file-close handler, passing null event arguments.
        /// </summary>
        private void listBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                MenuItem_File_Close_Click_1(this, null);
            }
        }
        /// <summary>
        /// Delete in either test grid runs the same handler as the filter Add action.
        /// </summary>
        private void testSelDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                filterAdd_Click(this, null);
            }
        }
        private void selDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                filterAdd_Click(this, null);
            }
        }

        private void chartBox_clicked(object sender, RoutedEventArgs e)
        {

            // Turning the mode off closes bp only if it is still shown; FromVisual returns null
            // for a window that was never shown or was already closed.
            if (boxPlotMode == true)
            {
                boxPlotMode = false;
                if (PresentationSource.FromVisual(bp) != null)
                {
                    bp.Close();
                }
            }
            else
            {
                boxPlotMode = true;
                // a new box plot window when there is none or it was closed
                if (bp == null || PresentationSource.FromVisual(bp) == null)
                {
                    // A closed WPF window cannot be shown again, so a new instance is created.
                    bp = new boxPlot();
                }
                bp.Show();
                // The as-cast passes null when the selected item is not a headerData.
                bp.draw(bp.canvas1, testSelDataGrid.SelectedItem as headerData);
            }
        }

        /// <summary>
        /// Returns a new data set that holds only the parts whose value on the first matching test
        /// lies within [llim, ulim]. The result is added to the application's log list, or null is
        /// returned when no header name matches. tnameMatch is compared against lower-cased names,
        /// so it must itself be lower case to match.
        /// </summary>
        private logData splitFile(logData logSource, string tnameMatch, string tnameNew, double llim, double ulim, bool askName = false)
        {
            logData logFile = logSource;
            logData newLf;


            newLf = new logData(logFile);
            List<headerData> hList = new List<headerData>();
            // Only the first matching header, hList[0], decides which parts are filtered.
            hList = newLf.headers.Where(heads => (heads.tName.ToLower().Contains(tnameMatch))).ToList();
            if (hList.Count > 0)
            {
                List<testData3> testD = new List<testData3>();
                // Only values strictly outside the bounds are dropped; with llim = ulim = 1, only
                // parts with value exactly 1 remain.
                testD = hList[0].testdata.Where(tests => (tests.value < llim || tests.value > ulim)).ToList();
                foreach (testData3 td in testD)
                {
                    // td.index is used as a position in pdata, so part indices must equal list
                    // positions.
                    newLf.pdata[(int)td.index].filtered = true;
                }

                // The new set's id is one above the highest id in logFileData.
                int max = 0;
                foreach (logData l in logFileData)
                {
                    if (l.id > max)
                    {
                        max = l.id;
                    }
                }

                logData resultLf = new logData(newLf);
                resultLf.id = max + 1;

                resultLf.pdata.Clear();
                // newIndexTable maps each old part position to its new index, or -1 when the part
                // is filtered out. Flags [false, true, false] give [0, -1, 1], and the kept parts
                // get deviceNum 1 and 2.
                List<int> newIndexTable = new List<int>();
                int newIndex = 0;
                foreach (partData pd in newLf.pdata)
                {
                    int temp = newIndex;

                    if (pd.filtered == false)
                    {
                        temp = newIndex;
                        partData newPd = new partData(pd);
                        newPd.index = (uint)newIndex;
                        newPd.deviceNum = newIndex + 1;

                        resultLf.pdata.Add(newPd);

                        newIndex++;
                    }
                    else
                    {
                        temp = -1;
                    }
                    newIndexTable.Add(temp);
                    
                }
                foreach (headerData he in newLf.headers)
                {
                    // Headers are addressed by he.index, which relies on each header's index
                    // matching its position in both copies.
                    resultLf.headers[he.index].testdata.Clear();
                    foreach (testData3 tdata in he.testdata)
                    {
                        if (newLf.pdata[(int)tdata.index].filtered == false)
                        {
                            testData3 newTdata = new testData3(tdata);
                            // Only kept parts reach this line, so the looked-up index is never -1.
                            newTdata.index = (uint)newIndexTable[(int)tdata.index];
                            resultLf.headers[he.index].testdata.Add(newTdata);
                        }
                    }
                }


                string tempName = tnameNew;

                // With askName, the dialog is prefilled with the current userName; a null result
                // keeps the copied names.
                if (askName == true)
                {
                    textBoxDialog textBoxDialog = new textBoxDialog(resultLf.userName, "Enter name for new virtual data set." +
                        "\nPlease note that this is a virtual file. Make sure to save this data set to a file or save it in a GalmeTec session if you wish to keep it."
                        , "Data Set Name Entry");

                    tempName = textBoxDialog.ShowMe();
                }

                if (tempName != null)
                {
                    resultLf.userName = tempName;
                    resultLf.logFileName = tempName;
                }

                    ((App)System.Windows.Application.Current).logFileData.Add(resultLf);
                // The list and both views are refreshed so the new data set and its tests appear.
                listBox1.Items.Refresh();
                int selected = listBox1.SelectedIndex;
                listBox1.SelectedIndex = selected;
                selView.Refresh();
                testView.Refresh();

                return resultLf;
            }

            return null;
            
           

        }
        /// <summary>
        /// With one log selected, this makes a "trims" set of parts whose "pre screen" value is 1
        /// and a "temperatures" set with value 0. It then groups the temperature readings into
        /// 1-degree bins and splits one data set per cluster of occupied bins.
        /// </summary>
        private void parseDataClicked(object sender, RoutedEventArgs e)
        {
            if (listBox1.SelectedItems.Count == 1)
            {
                // splitFile adds each result to the log list itself, so the returned set is not
                // needed to keep it.
                logData newLf = splitFile((logData)listBox1.SelectedItem, "pre screen", "trims", 1, 1, false);
                var tempLog = splitFile((logData)listBox1.SelectedItem, "pre screen", "temperatures", 0, 0, false);
                // Without a "pre screen" test, the whole selected log is used as the temperature
                // source.
                if (tempLog == null)
                {
                    tempLog = (logData)listBox1.SelectedItem;
                }

                List<headerData> hList = new List<headerData>();
                // A "measured temperature" test is preferred; any name containing "temperature" is
                // the fallback.
                hList = tempLog.headers.Where(headers => (headers.tName.ToLower().Contains("measured temperature"))).ToList();
                if (hList.Count < 1)
                {
                    hList = tempLog.headers.Where(headers => (headers.tName.ToLower().Contains("temperature"))).ToList();
                    if (hList.Count < 1)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show("Unable to find Measured Temperature Test", "Parsing Error");
                        return;
                    }

                }
                List<double> temp2 = new List<double>();
                if (hList.Count > 0)
                {
                    foreach (testData3 d in hList[0].testdata)
                    {
                        temp2.Add(d.value);
                    }
                }
                // Min and Max throw when the chosen test has no values.
                var min = temp2.Min();
                var max = temp2.Max();

                List<pairData> tempPair = new List<pairData>();
                // Creates 270 bins with keys -70 through 199.
                for (double pi = -70; pi < 200; pi++)
                {
                    pairData temp = new pairData();
                    temp.key = pi;
                    temp.count = 0;

                    tempPair.Add(temp);
                }

                foreach (double te in temp2)
                {
                    int j = 0;

                    foreach (pairData pd in tempPair)
                    {
                        // Each bin covers [key-0.5, key+0.5), so 25.3 falls in bin 25 and 25.5 in
                        // bin 26. Values below -70.5 or at or above 199.5 fall in no bin.
                        if (te < pd.key + 0.5 && te >= pd.key - 0.5)
                        {
                            tempPair[j].count += 1;
                        }
                        j++;
                    }



                }
                bool foundTemp = false;
                bool startSearch = true;

                double firstTemp = 0;
                double lastTemp = 0;

                int maxTempCount = 0;
                double maxTempKey = 0;

                // Counts consecutive empty bins since the last occupied one in the current
                // cluster.
                int tempNotFoundCountsInARow = 0;


                foreach (pairData p in tempPair)
                {
                    if (startSearch == true)
                    {
                        firstTemp = 0;
                        lastTemp = 0;
                        tempNotFoundCountsInARow = 0;
                        startSearch = false;
                        foundTemp = false;
                        maxTempCount = 0;
                        maxTempKey = 0;
                    }
                    if (p.count > 0)
                    {
                        foundTemp = true;
                        tempNotFoundCountsInARow = 0;
                        // The first occupied bin of a cluster starts both ends of its range and
                        // the running peak.
                        if (maxTempCount < 1)
                        {
                            firstTemp = p.key;
                            lastTemp = p.key;
                            maxTempCount = p.count;
                            maxTempKey = p.key;
                        }
                        else
                        {
                            lastTemp = p.key;

                            if (p.count > maxTempCount)
                            {
                                maxTempCount = p.count;
                                maxTempKey = p.key;
                            }
                        }

                    }
                    else if (foundTemp == true)
                    {
                        tempNotFoundCountsInARow++;
                        // A cluster ends after two empty bins in a row, while a single empty bin
                        // is bridged. Counts 3, 8, 2 in bins 24 to 26 followed by two empty bins
                        // give a set over 23.5..26.5 named "25". A cluster still open when the
                        // loop ends produces no set.
                        if (tempNotFoundCountsInARow > 1)
                        {
                            var tempLof = splitFile(tempLog, "temperature", maxTempKey.ToString(), firstTemp - 0.5, lastTemp + 0.5);
                            // Makes the next bin reset the cluster state before it is examined.
                            startSearch = true;
                        }


                    }
                }



            }

        }

        /// <summary>
        /// Passes a copy of the selected log and the highest existing id to a modal split dialog,
        /// then refreshes the views and restores the selection.
        /// </summary>
        private void parseByIndexClicked(object sender, RoutedEventArgs e)
        {
            var selIndex = listBox1.SelectedIndex;

            
            logData selLot = listBox1.SelectedItem as logData;
            if (selLot == null) return;
          
            logData newLf = new logData(selLot);

            int max = 0;
            foreach (logData l in logFileData)
            {
                if (l.id > max)
                {
                    max = l.id;
                }
            }
            var nData = new splitByIndexWindow(newLf, max);
            // ShowDialog blocks until the dialog closes, so the refresh below sees any data sets
            // it added.
            nData.ShowDialog();
            nData.Close();

            listBox1.Items.Refresh();
            listBox1.SelectedIndex = selIndex;
            selView.Refresh();
            testView.Refresh();

           
        }

        private void MenuItem_help_clicked(object sender, RoutedEventArgs e)
        {
            try
            {

                // The help file is looked up next to the executable.
                string manualPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\galmetecHelp.chm";
                // UseShellExecute opens the .chm with the viewer associated with that file type.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(manualPath) { UseShellExecute = true });
            }
            catch (Exception)

            {
                // Any failure to start the help viewer ends in this message.
                Xceed.Wpf.Toolkit.MessageBox.Show("Unable to load GalmeTec Help, file is missing or corrupt", "Help Error");
            }

        }

        private void MenuItem_About_clicked(object sender, RoutedEventArgs e)
        {
            // The shown version comes from the executing assembly's metadata.
            Xceed.Wpf.Toolkit.MessageBox.Show("GalmeTec\nVersion " + Assembly.GetExecutingAssembly().GetName().Version, "About GalmeTec");
        }


    }
}
