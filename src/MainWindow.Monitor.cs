/*
 * Handles the main window's toolbar and menu actions for limit sets, filtering, reordering,
 * statistics windows, a debug log and a test socket link, and live monitoring of a tester's header
 * and data files. Monitoring starts on the UI thread: it finds a *.$h$ file, parses it with
 * openEagleHeader into a logData of test headers, then waits for the matching *.$d$ file and hands
 * it to a BackgroundWorker that tails it. The worker appends result records to the headers'
 * testdata and part records to pdata, and posts UpdateLogFiles through the list box's Dispatcher
 * so views refresh on the UI thread. The socket server and client share the newData flag with the
 * send and receive buttons, and stopMonitor and stopServer end their loops. The move-up and
 * move-down handlers pick their target list from keyboard focus and the selected tab of
 * tabControl4.
 */
using Microsoft.Win32;
using System.Windows;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Data;
using System.Linq;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Documents;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Resets the final-test limits of every test in every selected log to the file limits
        /// parsed from the header, then refreshes whichever tab of tabControl5 is showing; other
        /// tab indexes get the limit change with no refresh.
        /// </summary>
        private void TB_limitResetBTN_Click(object sender, RoutedEventArgs e)
        {
            foreach (logData fd in listBox1.SelectedItems)
            {
                foreach (headerData hd in fd.headers)
                {
                    hd.ftLow = hd.llim;
                    hd.ftHi = hd.ulim;
                }
            }

            // Tab 2 reruns the grr refresh with null event args and sets chartNeedsRefreshed; tab
            // 0 reruns the test-grid selection handler and sets rrNeedsRefreshed.
            if (tabControl5.SelectedIndex == 2)
            {

                grrRefreshBtn_Clicked(sender, null);
                chartNeedsRefreshed = true;
                
                return;
            }
            else if (tabControl5.SelectedIndex == 0)
            {

                testSelDataGrid_SelectionChanged(sender, null);
                rrNeedsRefreshed = true;
               
                return;
            }
        }

        private void rrDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
        }

        private void tabItem7_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// filteringActive is true only while the filter text box holds focus; unchecking checkBox1
        /// and the clear button also reset it.
        /// </summary>
        private void testFilterTB_LostFocus(object sender, RoutedEventArgs e)
        {
                   
            filteringActive = false;
        }


        private void testFilterTB_GotFocus(object sender, RoutedEventArgs e)
        {
            filteringActive = true;
        }

        /// <summary>
        /// checkBox1 checked disables the apply button; unchecking re-enables it.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            testFilterApplyBTN.IsEnabled = false;
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            filteringActive = false;
            testFilterApplyBTN.IsEnabled = true;
        }

        /// <summary>
        /// Empties the filter text and runs the apply handler with it empty; filteringActive is
        /// cleared only after the apply handler has run.
        /// </summary>
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {

            testFilterTB.Clear();
            testFilterApplyBTN_Click(sender, null);
            filteringActive = false;

        }

        private void Image_ImageFailed_3(object sender, ExceptionRoutedEventArgs e)
        {
        }


        /// <summary>
        /// Clears the gage filter text and, when gt exists and both gage filter combo boxes have a
        /// selection, rebinds rrDataGrid to the default view of gt and reapplies filterGage;
        /// rrRefreshing and the wait cursor bracket the work.
        /// </summary>
        private void TB_statsClearFilter(object sender, RoutedEventArgs e)
        {
            rrRefreshing = true;
            Cursor = Cursors.Wait;
            gageFilterTB.Text = "";
            gageView = (ListCollectionView)CollectionViewSource.GetDefaultView(gt);
            if (gt != null && gageFilterCB.SelectedIndex >= 0 && gageFilterACB.SelectedIndex >= 0)
            {
                rrDataGrid.ItemsSource = gageView;
                gageView.Filter = filterGage;
                gageView.Refresh();
            }
            Cursor = Cursors.Arrow;
            rrRefreshing = false;
        }

        /// <summary>
        /// tab4LostFocus and tab5LostFocus are kept mutually exclusive: each focus-loss handler
        /// sets one and clears the other.
        /// </summary>
        private void tabControl5_LostFocus(object sender, RoutedEventArgs e)
        {
            tab5LostFocus = true;
            tab4LostFocus = false;
        }

        private void testSelDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            tab4LostFocus = true;
            tab5LostFocus = false;
        }

        private void tabControl4_LostFocus(object sender, RoutedEventArgs e)
        {
            tab4LostFocus = true;
            tab5LostFocus = false;
        }

        private void Image_ImageFailed_4(object sender, ExceptionRoutedEventArgs e)
        {
        }

        private void TB_MonitorTester_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Lets the monitor worker hand UpdateLogFiles to the Dispatcher, which needs a delegate
        /// instance.
        /// </summary>
        public delegate void UpdateLogFilesDelegate();

        /// <summary>
        /// Runs on the UI thread via BeginInvoke from the monitor worker; refreshes the log list
        /// and whichever views exist, each null-checked since any may not have been created yet,
        /// then reruns the test-grid selection handler with null sender and args.
        /// </summary>
        public void UpdateLogFiles()
        {

            listBox1.Items.Refresh();
            if (gageView != null)
            {
                gageView.Refresh();
            }
            if (testView != null)
            {
                testView.Refresh();
            }
            if (selView != null)
            {
                selView.Refresh();
            }

            testSelDataGrid_SelectionChanged(null, null);
        }


        private void TB_monitorEagleFile_Click(object sender, RoutedEventArgs e)
        {
            // Looks first in this fixed folder; a missing folder or other GetFiles failure is
            // swallowed and leaves fi null, which falls through to the file dialog below.
            string filepath = @"t:\ets\TESTER-01\";

            DirectoryInfo directory = new DirectoryInfo(filepath);
            FileInfo[] fi = null;
            try
            {
                fi = directory.GetFiles("*.$h$");
            }
            catch (Exception ex)
            {

            }

            // With no header file found, the user picks any file in the target folder; that folder
            // is then scanned for *.$h$, and cancelling ends the click.
            if (fi == null || fi.Length < 1)
            {
                OpenFileDialog sd = new OpenFileDialog();
                bool? flag = sd.ShowDialog();
                if (flag == true)
                {
                    // TrimEnd strips trailing characters that occur anywhere in SafeFileName, not
                    // the name as a substring; it always stops at the directory separator, which
                    // cannot be in a file name. For C:\data\run.$h$ the characters r, u, n, ., $
                    // and h are stripped from the end, giving C:\data\.
                    filepath = sd.FileName.TrimEnd(sd.SafeFileName.ToCharArray());
                    directory = new DirectoryInfo(filepath);
                    // A chosen folder without *.$h$ gives an empty array, so the header step is
                    // skipped and the handler goes straight to waiting for the data file.
                    fi = directory.GetFiles("*.$h$");
                }
                else
                {
                    return;
                }
            }

            // ldat is used by the data-file worker even when no header file is found or it yields
            // no headers, in which case it is never added to logFileData.
            logData ldat = new logData();

            if (fi.Length >= 1)
            {

                // Only the first matching header file is used when several exist.
                string logFilename = fi[0].DirectoryName + "\\" + fi[0].Name;

                int newIndex = 0;
                int newID = 0;
                // The new log takes one more than the largest index in logFileData, so indexes 1,
                // 4 and 2 give 5 and an empty list gives 1; id gets the same value.
                foreach (logData ld in logFileData)
                {
                    if (ld.index > newIndex)
                    {
                        newIndex = ld.index;
                    }
                }

                newID = newIndex + 1;

                ldat.index = newID;
                ldat.id = newID;

                {

                    ldat.logFileName = System.IO.Path.GetFileName(logFilename);
                    openEagleHeader(logFilename, ldat);
                    // Only a header file that yields at least one test record is listed; the user
                    // name falls back to the file name, and the list box is bound to logFileData
                    // on first use.
                    if (ldat.headers.Count > 0)
                    {
                        if (ldat.userName == null)
                        {
                            ldat.userName = ldat.logFileName;
                        }
                        logFileData.Add(ldat);

                        if (listBox1.ItemsSource == null)
                        {
                            listBox1.ItemsSource = this.logFileData;
                        }

                        listBox1.Items.Refresh();
                    }
                }
            }

            // try to open the dynamic data
            {
                // wait for the file to be created
                FileInfo[] fiD;
                // Polls the folder on the UI thread until a *.$d$ file exists; the click handler
                // does not return before then.
                do
                {
                    DirectoryInfo directoryD = new DirectoryInfo(filepath);
                    fiD = directoryD.GetFiles("*.$d$");
                }
                while (fiD.Length < 1);

                if (fiD.Length >= 1)
                {

                    string dFilename = fiD[0].DirectoryName + "\\" + fiD[0].Name;

                    // try to file share on dynamic file
                    FileStream fs = null;
                    bool created = false;
                    // Retries the open until it succeeds, waiting out IOExceptions while the
                    // writer holds the file; FileShare.ReadWrite lets the writer keep appending
                    // while this reader has it open.
                    while (created == false)
                    {
                        try
                        {
                            fs = new FileStream(dFilename, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                            created = true;
                        }
                        catch (IOException ex)
                        {
                            created = false;
                        }
                    }

                    StreamReader sr = new StreamReader(fs);
                    if (sr == null)
                    {
                        return;
                    }


                    if (bw != null)
                    {
                        bw.Close();
                    }
                    // stopMonitor is reset before the worker starts so an earlier stop does not
                    // end the new loop at once; the stop button sets it again.
                    stopMonitor = false;
                    long lastFileSize = 0;

                    uint pindex = 0;
                    int lnum = 0;
                    int ppart = 0, fpart = 0;
                    int part_count = 0;
                    // Captured here so the worker thread can post UpdateLogFiles back to the UI
                    // thread.
                    Dispatcher pdDispatcher = listBox1.Dispatcher;

                    worker = new BackgroundWorker();
                    worker.WorkerSupportsCancellation = true;

                    worker.DoWork += (s, args) =>
                    {

                        // Each pass checks whether the file has grown; when it has not, the loop
                        // spins without sleeping until it does or stopMonitor is set.
                        while (!stopMonitor)
                        {
                            if (sr != null)
                            {
                                {
                                    if (sr.BaseStream.Length > lastFileSize)
                                    {

                                        // lastFileSize only gates entering a pass; the reader
                                        // continues from its own position, not from this size.
                                        lastFileSize = sr.BaseStream.Length;

                                        string line = null;
                                        string[] values = null;

                                        bool linedata = false;
                                        // Calls ReadLine until it gets a non-empty line, so blank
                                        // lines are skipped and at the end of the file it waits in
                                        // this loop for the writer to append.
                                        while (linedata == false)
                                        {
                                            line = sr.ReadLine();
                                            if (line != null && line.Length > 0)
                                            {
                                                linedata = true;
                                            }
                                        }
                                        // Quotes are removed before splitting, so a field such as
                                        // "P" becomes P; a comma inside a quoted field would still
                                        // split it.
                                        line = line.Replace("\"", "");
                                        values = line.Split(',');


                                        // Record 100 lines carry one test result each: field 1
                                        // test number, field 3 result, field 4 measured value. A
                                        // run of 100 lines ends with a 130 part line, which closes
                                        // the part.
                                        while (values[0] == "100")
                                        {

                                            int rc = 0;

                                            while (values[0] != "130")
                                            {

                                                // rc carries over between results, so the header
                                                // search starts where the previous match left off;
                                                // results arriving in header order each match at the
                                                // first check.
                                                testData3 td = new testData3();
                                                if (rc >= ldat.headers.Count)
                                                {
                                                    rc = 0;     // past the last header: search again from the first
                                                }
                                                if (rc < ldat.headers.Count)
                                                {
                                                    // With headers A, B, C and rc at 0, a result for B
                                                    // moves rc to 1, matches and is stored, and rc++
                                                    // leaves 2, so a following C matches at once. An
                                                    // unknown test number runs rc up to Count and
                                                    // breaks.
                                                    while (values[1] != ldat.headers[rc].tnum)
                                                    {
                                                        rc++;
                                                        if (rc >= ldat.headers.Count)
                                                        {
                                                            break;
                                                        }
                                                    }

                                                    // td.index takes the pindex of the part that the
                                                    // next 130 line will create, tying the result to
                                                    // that part.
                                                    td.index = pindex;
                                                    td.testResult = values[3];

                                                    double test;
                                                    try
                                                    {
                                                        // A value that does not parse becomes NaN; every
                                                        // comparison with NaN is false, so it falls to the
                                                        // last branch and is stored as minValue.
                                                        test = Convert.ToDouble(values[4]);
                                                    }
                                                    catch
                                                    {
                                                        test = Double.NaN;
                                                    }
                                                    {
                                                        td.testFiltered = false;
                                                        // Values inside minValue..maxValue are stored as
                                                        // parsed; those outside are clamped to the nearer
                                                        // bound and, when filterOverange is on, marked
                                                        // testFiltered. With maxValue 100, a reading of 250
                                                        // is stored as 100.
                                                        if (test <= maxValue && test >= minValue)
                                                        {
                                                            td.value = Convert.ToSingle(values[4]);

                                                        }
                                                        else if (test > maxValue)
                                                        {
                                                            td.value = Convert.ToSingle(maxValue);
                                                            if (filterOverange)
                                                            {
                                                                td.testFiltered = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            td.value = Convert.ToSingle(minValue);
                                                            if (filterOverange)
                                                            {
                                                                td.testFiltered = true;
                                                            }
                                                        }

                                                    }

                                                    // tnum is a field outside this lambda and is
                                                    // overwritten from the worker thread with each
                                                    // result's test number.
                                                    tnum = values[1];
                                                    // After the search rc either points at the matching
                                                    // header or equals Count, so this branch is taken
                                                    // either way: a match is stored, an unknown test
                                                    // number is dropped, and in both cases the next
                                                    // non-empty line is read so the loop moves on.
                                                    if (rc == ldat.headers.Count || tnum == ldat.headers[rc].tnum)
                                                    {
                                                        if (rc < ldat.headers.Count)
                                                        {
                                                            ldat.headers[rc].testdata.Add(td);      // a test number without a header is skipped
                                                        }
                                                        linedata = false;
                                                        while (linedata == false)
                                                        {
                                                            line = sr.ReadLine();
                                                            if (line != null && line.Length > 0)
                                                            {
                                                                linedata = true;
                                                            }
                                                        }
                                                        if (line != null)
                                                        {
                                                            line = line.Replace("\"", "");
                                                            values = line.Split(',');
                                                            // lnum keeps the numeric type of the newest line;
                                                            // the part record below is built only when it is
                                                            // 130.
                                                            lnum = Convert.ToInt32(values[0]);
                                                        }

                                                    }

                                                    // rc moves past the header just used; after an
                                                    // unmatched line it goes past Count and is reset to
                                                    // 0 on the next result.
                                                    rc++;

                                                }
                                            }

                                            if (values[0] == "130")
                                            {

                                                // A 130 line closes a part: field 2 date, 3 device
                                                // number, 4 P or F result, 5 and 6 x and y
                                                // coordinates, 7 bin.
                                                partData sd = new partData();
                                                if (lnum == 130)
                                                {

                                                    try
                                                    {
                                                        // A device number that does not parse is replaced by
                                                        // a running count, so the first such part gets 0,
                                                        // the next 1, and so on.
                                                        sd.deviceNum = Convert.ToInt32(values[3]);

                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        sd.deviceNum = part_count++;
                                                    }

                                                    sd.date = values[2];
                                                    try
                                                    {
                                                        // An unparsable bin becomes 999.
                                                        sd.bin = Convert.ToInt16(values[7]);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        sd.bin = 999;

                                                    }


                                                    string line130;

                                                    try
                                                    {
                                                        sd.result = values[4];
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        sd.result = "";
                                                    }
                                                    {
                                                        line130 = " ";
                                                        // ppart and fpart count passing and failing parts;
                                                        // any other result leaves the summary text as a
                                                        // single space.
                                                        if (sd.result == "P")
                                                        {
                                                            line130 = "PASS";
                                                            ppart++;
                                                        }
                                                        else if (sd.result == "F")
                                                        {
                                                            line130 = "FAIL";
                                                            fpart++;
                                                        }

                                                        // Empty or unparsable coordinates become 0.
                                                        if (values[5] != "")
                                                        {
                                                            try
                                                            {
                                                                sd.x_coord = Convert.ToInt16(values[5]);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                sd.x_coord = 0;

                                                            }
                                                        }
                                                        else
                                                        {
                                                            sd.x_coord = 0;
                                                        }
                                                        if (values[6] != "")
                                                        {
                                                            try
                                                            {
                                                                sd.y_coord = Convert.ToInt16(values[6]);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                sd.y_coord = 0;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sd.y_coord = 0;
                                                        }

                                                        // For device 12, result P and bin 1 the summary
                                                        // reads "12  :  PASS  Bin : 1".
                                                        sd.resultSummary = sd.deviceNum + "  :  " + line130 + "  Bin : " + sd.bin;
                                                        sd.filtered = false;
                                                        // pindex advances once per stored part, so results
                                                        // read after this line carry the next part's index.
                                                        sd.index = pindex++;
                                                        ldat.pdata.Add(sd);
                                                    }
                                                }

                                                // After a part one ReadLine is tried; when nothing
                                                // more has been written, the worker sleeps, posts
                                                // UpdateLogFiles to the UI thread and sleeps again,
                                                // and values still holding 130 sends control back to
                                                // the outer loop to wait for growth.
                                                line = sr.ReadLine();
                                                if (line != null)
                                                {
                                                    line = line.Replace("\"", "");
                                                    values = line.Split(',');
                                                    lnum = Convert.ToInt32(values[0]);
                                                }
                                                else
                                                {
                                                    // Thread the file update to the gui thread
                                                    System.Threading.Thread.Sleep(100);
                                                    UpdateLogFilesDelegate update = new UpdateLogFilesDelegate(this.UpdateLogFiles);
                                                    pdDispatcher.BeginInvoke(update);
                                                    System.Threading.Thread.Sleep(100);
                                                }
                                            }
                                        }
                                    }                                 
                                    


                                }

                            }
                        }
                    };

                    worker.RunWorkerAsync();

                    // Runs once DoWork returns, which happens only after stopMonitor is set, and
                    // closes the reader there.
                    worker.RunWorkerCompleted += (s, args) =>
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }

                    };
                }
            }
        }

        private void TB_StopMonitorEagleFile_Click(object sender, RoutedEventArgs e)
        {
            // DoWork reads stopMonitor, not CancellationPending, so the flag is what ends the
            // loop, and only between passes.
            stopMonitor = true;
            worker.CancelAsync();
        }

        private void galmeTecWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the header file into ldat while a busyWindow shows progress: record 120 gives lot
        /// and platform details, 140 records give test, limit-file and vector-file names and dates,
        /// 145 records add header text, and 10 records become one headerData per test number.
        /// Sections are read in that order and records between them are skipped.
        /// </summary>
        private void openEagleHeader(string filename, logData ldat)
        {
            FileStream fsh;

            // open the log file and read the header data
            busyWindow bw = new busyWindow();

            bw.Show();

            try
            {
                // Read-only with FileShare.ReadWrite so a file still open for writing can be read;
                // on failure the message is shown, the busy window closed, openDlg cleared, and
                // ldat keeps no headers.
                fsh = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "File Error", MessageBoxButton.OK);
                bw.Close();
                openDlg = false;
                return;
            }


            StreamReader sr = new StreamReader(fsh);


            string  line;

            string[] values;

            // An empty file yields "", which fails to convert below and is reported as an invalid
            // file.
            line = sr.ReadLine() ?? "";
            line = line.Replace("\"", "");
            values = line.Split(',');
            int rtype;


            try
            {
                rtype = Convert.ToInt32(values[0]);


            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Invalid file type or file corrupted.", "File Error", MessageBoxButton.OK);
                bw.Close();
                openDlg = false;
                return;
            }

            // Record 120 fields: 2 platform, 3 site count, 5 lot, 6 sublot, 7 operator, 8 station,
            // 9 utility version, 10 format revision. A site count that does not parse becomes 1.
            if (rtype == 120)
            {
                if(values[2] != null)
                {
                    ldat.testPlatform = values[2];
                }
                else
                {
                    ldat.testPlatform = "<not specified>";
                }
                bw.label3.Content = "Test Platform : " + ldat.testPlatform;
                if(values[3] != null)
                {
                    try
                    {
                        ldat.max_sites = Convert.ToInt32(values[3]);

                    }
                    catch
                    {
                        ldat.max_sites = 1;
                    }
                }
                else
                {
                    ldat.max_sites = 1;
                }


                if(values[5] != null)
                {
                    ldat.lotID = values[5];
                }
                else
                {
                    ldat.lotID = "<not specified>";
                }
                
                if(values[6] != null)
                {
                    ldat.subLotID = values[6];
                }
                else
                {
                    ldat.subLotID = "<not specified>";
                }

                if(values[7] != null)
                {
                    ldat.operatorName = values[7];

                }
                else
                {
                    ldat.operatorName = String.Empty;
                }



                ldat.testStation = values[8];
                ldat.utilVersion = values[9];
                ldat.fileFormatRevision = values[10];
            }


            // read file info record, possibly multiple records
            while (true)
            {
                line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }
                line = line.Replace("\"", "");
                values = line.Split(',');
                rtype = Convert.ToInt32(values[0]);
                if (rtype == 140)
                {
                    break;
                }
                if (line == null)
                {
                    break;
                }
            }

            // Field 1 selects the kind: 1 test name and date, 2 limit file name and date, 3 vector
            // file name and date, each taken from fields 2 and 6; for kinds 2 and 3 a missing
            // field leaves the earlier value.
            while (rtype == 140)
            {
                int vtype = Convert.ToInt32(values[1]);

                if (vtype == 1)
                {
                    try
                    {
                        ldat.testName = values[2];

                    }
                    catch
                    {
                        ldat.testName = "<NOT SPECIFIED>";
                    }

                    try
                    {
                        ldat.date = values[6];

                    }
                    catch
                    {
                        ldat.date = "<NOT SPECIFIED>";
                    }

                    bw.richTextBox1.AppendText(ldat.testName);
                    bw.label5.Content = "Date : " +  ldat.date;
                }
                else if (vtype == 2)
                {
                    try
                    {
                        ldat.limitFileName = values[2];
                    }
                    catch
                    {

                    }
                    try
                    {
                        ldat.limitFileDate = values[6];

                    }
                    catch
                    {

                    }
                }
                else if (vtype == 3)
                {
                    try
                    {
                        ldat.vecFileName = values[2];
                    }
                    catch
                    {

                    }
                    try
                    {
                        ldat.vecFileDate = values[6];

                    }
                    catch
                    {

                    }
                }

                line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }
                // Parses a copy so line keeps its quotes and a following 145 record can still be
                // split on quote marks.
                string templine = line;
                templine = templine.Replace("\"", "");
                values = templine.Split(',');
                rtype = Convert.ToInt32(values[0]);
            }

            // parse for file info extended data
            while (rtype == 145)
            {

                {

                    // Splitting the raw line on the quote mark puts the first quoted text at index
                    // 1, so 145,"note text" adds note text.
                    string[] test = line.Split('"');
                    ldat.logHeaders.Add(test[1]);


                }

                line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }
                string templine1 = line;
                templine1 = templine1.Replace("\"", "");
                values = templine1.Split(',');
                rtype = Convert.ToInt32(values[0]);

            }

            // BEGIN TEST TYPE RECORD DATA


            while (rtype != 10)
            {

                line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }
                line = line.Replace("\"", "");
                values = line.Split(',');
                rtype = Convert.ToInt32(values[0]);
                if (rtype == 10)
                {
                    break;
                }
                if (line == null)
                {
                    break;
                }
            }

            int index = 0;

            while (rtype == 10)
            {
                // Record 10 fields: 1 test number, 2 decimal places, 3 upper limit, 4 lower limit,
                // 5 units, 6 test name.
                headerData hd = new headerData();
                hd.tnum = values[1];
                try
                {
                    hd.numDecimals = Convert.ToInt16(values[2]);
                }
                catch
                {
                    hd.numDecimals = 0;

                }

                // A field equal to the marker compared here, or one that fails to parse, sets the
                // upper limit to float.MaxValue; the lower limit falls back to float.MinValue the
                // same way.
                if (values[3] != "�")
                {
                    try
                    {
                        hd.ulim = Convert.ToDouble(values[3]);
                    }
                    catch
                    {
                        hd.ulim = float.MaxValue;
                    }
                }
                else
                {
                    hd.ulim = float.MaxValue;
                }
                if (values[4] != "�")
                {
                    try
                    {
                        hd.llim = Convert.ToDouble(values[4]);
                    }
                    catch
                    {
                        hd.llim = float.MinValue;
                    }
                }
                else
                {
                    hd.llim = float.MinValue;
                }

                // Final-test, QC and vr limits all start as copies of the file limits; the
                // use*Limtis handlers later copy one set into vr.
                hd.ftLow = hd.llim;
                hd.ftHi = hd.ulim;

                hd.qcLow = hd.llim;
                hd.qcHi = hd.ulim;

                hd.vrHi = hd.ulim;
                hd.vrLo = hd.llim;

                hd.units = values[5];
                hd.tName = values[6];

                hd.tDesc = hd.tnum + " : " + hd.tName;
                hd.filtered = false;
                hd.index = index;

                bool test = true;

                // A test number already in ldat.headers is not added again, yet index still
                // advances, so index counts records: tests A, B, A, C get 0, 1 and 3.
                foreach (headerData hd2 in ldat.headers)
                {
                    if (hd.tnum == hd2.tnum)
                    {
                        test = false;
                    }
                }
                if (test == true)
                {
                    ldat.headers.Add(hd);
                }
                line = sr.ReadLine();

                if (line == null)
                {
                    break;
                }
                line = line.Replace("\"", "");
                values = line.Split(',');
                rtype = Convert.ToInt32(values[0]);
                index++;
            }

            // Reached only on the paths that do not return early; the early returns close the busy
            // window themselves.
            bw.Close();
        }

        /// <summary>
        /// Listens on port 10 of every local address for one client, sends a greeting line and
        /// reads the reply, then sends serverSendText and reads one reply each time newData is set,
        /// until stopServer is set.
        /// </summary>
        private void TB_startServer_Click(object sender, RoutedEventArgs e)
        {
            workerS = new BackgroundWorker();
            workerS.WorkerSupportsCancellation = true;

            workerS.DoWork += (s, args) =>
            {
                TcpListener server = null;
                server = new TcpListener(10);
                server.Start();

                // AcceptSocket blocks the worker thread until a client connects.
                Socket sock = server.AcceptSocket();
                NetworkStream ns;
                StreamWriter sw;
                StreamReader sr;

                if (sock.Connected == true)
                {
                    Console.WriteLine("Client connected");

                    ns = new NetworkStream(sock);
                    sw = new StreamWriter(ns);

                    sr = new StreamReader(ns);

                    string buffer = "Sending";
                    sw.WriteLine(buffer);
                    Console.WriteLine(buffer);
                    sw.Flush();

                    buffer = sr.ReadLine();
                    Console.WriteLine(buffer);

                }
                else
                {
                    ns = null;
                    sw = null;
                    sr = null;
                }

                // Polls newData without sleeping; the flag is set by the send and receive buttons
                // and cleared after each exchange, and exceptions from a send or read are
                // swallowed.
                while (!stopServer)
                {
                    if (sock.Connected == true && newData == true)
                    {
                        try
                        {
                            Console.WriteLine("Client connected");

                            string buffer = serverSendText;
                            sw.WriteLine(buffer);
                            Console.WriteLine(buffer);
                            sw.Flush();

                            buffer = sr.ReadLine();
                            Console.WriteLine(buffer);

                            newData = false;

                        }
                        catch (Exception ex)
                        {

                        }

                    }

                }

                // sr is null only when the socket was not connected, so the three stream objects
                // are closed together.
                if (sr != null)
                {
                    sr.Close();
                    ns.Close();
                    sw.Close();
                }
                sock.Close();
            };
            workerS.RunWorkerAsync();
        }

        /// <summary>
        /// Connects to port 10 on this machine and, each time newData is set, reads one line from
        /// the server, shows it in TB_clientRCV and answers with a fixed line.
        /// </summary>
        private void TB_startClient_Click(object sender, RoutedEventArgs e)
        {
            // newData starts true so the client's first exchange reads the server's greeting line.
            newData = true;

            workerS = new BackgroundWorker();
            workerS.WorkerSupportsCancellation = true;

            workerS.DoWork += (s, args) =>
            {

                TcpClient client;
                try
                {
                    client = new TcpClient("localHost", 10);
                }
                catch
                {
                    Console.WriteLine("Failed to connect to server at {0}:999", "localhost");
                    return;
                }

                NetworkStream ns = client.GetStream();
                StreamReader sr = new StreamReader(ns);
                StreamWriter sw = new StreamWriter(ns);

                while (!stopServer)
                {
                    if (newData == true)
                    {
                        try
                        {
                            string buffer = sr.ReadLine();
                            Console.WriteLine(buffer);
                            // The text box belongs to the UI thread, so the update is marshalled
                            // with Dispatcher.Invoke, which waits until it has run.
                            Dispatcher.Invoke(new Action(() => TB_clientRCV.Text = buffer));

                            sw.WriteLine("Client Message");
                            Console.WriteLine("Client Message");
                            sw.Flush();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Exception reading from Server");
                        }

                        // Cleared even after a failed read, so the next exchange waits for another
                        // button press.
                        newData = false;

                    }
                }

                ns.Close();

            };
            workerS.RunWorkerAsync();
        }

        private void Image_ImageFailed_5(object sender, ExceptionRoutedEventArgs e)
        {

        }



        /// <summary>
        /// Sets the text for the server's next send and raises newData; the flag is shared, so with
        /// both ends running in this window one click also starts a client read.
        /// </summary>
        private void serverSendBytes_Click(object sender, RoutedEventArgs e)
        {
            serverSendText = TB_serverSend.Text;
            newData = true;

        }

        private void clientRcvBytes_Click(object sender, RoutedEventArgs e)
        {
            newData = true;    // the client reads the next line
        }

        /// <summary>
        /// Asks for confirmation, then opens galmetec_debug_log.txt in the current working
        /// directory for appending and writes a session start line; dlog writes go there
        /// afterwards. When logging is already on, nothing happens.
        /// </summary>
        private void MI_enableDebugLog(object sender, RoutedEventArgs e)
        {
            if (debugLog == false)
            {
                MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show("Enabling debug logging",
                "Debug Mode Enabled", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                {
                    // need to create log file
                    string filepath = @"galmetec_debug_log.txt";
                    // FileShare.Read lets other programs read the log while it is open.
                    FileStream fs = new FileStream(filepath, FileMode.Append, FileAccess.Write, FileShare.Read);
                    if (fs != null)
                    {
                        srd = new StreamWriter(fs);
                        srd.WriteLine("Logging Session Started on " + DateTime.Now.Date + " " + DateTime.Now.TimeOfDay);
                        debugLog = true;
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show("Error creating debugging log", "File Error");
                        srd = null;
                        return;
                    }
                }
                else
                {
                    debugLog = false;
                }


            }

        }

        // one line to the debug log, when it is on
        private void dlog(string s)
        {
            // Each line is flushed at once so the file holds every line written even though the
            // writer is never closed here.
            if (debugLog && srd != null)
            {
                srd.WriteLine(s);
                srd.Flush();
            }
        }

        private void Image_ImageFailed_6(object sender, ExceptionRoutedEventArgs e)
        {
        }

        private void rrDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {


        }

        /// <summary>
        /// Opens a statistics window on the tests selected in testSelDataGrid; OfType drops rows
        /// that are not headerData, and updateChart is called after Show with the same list.
        /// </summary>
        private void FileStats_Click(object sender, RoutedEventArgs e)
        {
            if (testSelDataGrid.SelectedItems.Count < 1)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("Please select test to display detailed statistics.", "Detailed Statistics Display Error");
                return;
            }
            List<headerData> hdlist = testSelDataGrid.SelectedItems.OfType<headerData>().ToList();

            statWindow statWin = new statWindow(hdlist);

            statWin.Show();
            statWin.updateChart(hdlist);
        }

        /// <summary>
        /// Finds in the selected log every header whose test number matches the selected rrDataGrid
        /// row, marks each with showDataSet, and opens a statistics window on them; with several
        /// rows selected only SelectedItem is used.
        /// </summary>
        private void MI_detailedStats_Click(object sender, RoutedEventArgs e)
        {
            if (rrDataGrid.SelectedItems.Count > 0)
            {
                gstats gst = (gstats)rrDataGrid.SelectedItem;
                List<headerData> hdlist = new List<headerData>();

                hdlist = ((logData)listBox1.SelectedItem).headers.Where(headers => gst.tNum == headers.tnum).ToList();                

                foreach (headerData hd in hdlist)
                {
                    hd.showDataSet = true;
                }

                statWindow statWin = new statWindow(hdlist);
                statWin.Show();
                statWin.updateChart(hdlist);
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("Please select test to display detailed statistics.", "Detailed Statistics Display Error");
                return;
            }


        }


        /// <summary>
        /// The three use*Limtis handlers copy file, final-test or QC limits into vrLo and vrHi for
        /// every test of every selected log, without refreshing any view.
        /// </summary>
        private void useFileLimtisClicked(object sender, RoutedEventArgs e)
        {
            foreach (logData fd in listBox1.SelectedItems)
            {
                foreach (headerData hd in fd.headers)
                {
                    hd.vrLo = hd.llim;
                    hd.vrHi = hd.ulim;
                }
            }


        }

        private void useFTLimtisClicked(object sender, RoutedEventArgs e)
        {
            foreach (logData fd in listBox1.SelectedItems)
            {
                foreach (headerData hd in fd.headers)
                {
                    hd.vrLo = hd.ftLow;
                    hd.vrHi = hd.ftHi;
                }
            }

        }

        private void useQCLimtisClicked(object sender, RoutedEventArgs e)
        {
            foreach (logData fd in listBox1.SelectedItems)
            {
                foreach (headerData hd in fd.headers)
                {
                    hd.vrLo = hd.qcLow;
                    hd.vrHi = hd.qcHi;
                }
            }


        }

        // limit tab: the tests of the selected data set
        private void tabVirtualRetest_GotFocus(object sender, RoutedEventArgs e)
        {
            // With no log selected the grid keeps its earlier source.
            if (listBox1.SelectedItem != null)
            {
                limitView = (ListCollectionView)CollectionViewSource.GetDefaultView(((logData)listBox1.SelectedItem).headers);
                limitTestDG.ItemsSource = limitView;
            }
        }

        /// <summary>
        /// Any selection change recalculates, passing null event args.
        /// </summary>
        private void limitTestDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LimitsCalc_Click(sender, null);
        }

        // count, fails and % fails of the chosen tests under the chosen limit set, and the parts that fail
        private void LimitsCalc_Click(object sender, RoutedEventArgs e)
        {
            logData ld = (logData)listBox1.SelectedItem;
            if (ld == null || limitTestDG.SelectedItems.Count < 1)
            {
                return;
            }
            // 0 is used when neither radio button is checked; limit_useVPD_RB gives 1 and
            // limit_useVQC_RB gives 2, passed to get_stats with the selected tests.
            int limits_sel = 0;
            if (limit_useVPD_RB.IsChecked == true)
            {
                limits_sel = 1;
            }
            else if (limit_useVQC_RB.IsChecked == true)
            {
                limits_sel = 2;
            }

            int partsFailed;
            List<stats> lst = new statsClass().get_stats(limitTestDG.SelectedItems.OfType<headerData>().ToList(), limits_sel, out partsFailed);
            limitResDG.ItemsSource = lst;

            Paragraph p = new Paragraph();
            p.Inlines.Add(new Run("Tests : " + lst.Count + "\n"));
            p.Inlines.Add(new Run("Parts : " + ld.pdata.Count + "\n"));
            p.Inlines.Add(new Run("Failing parts : " + partsFailed + "\n"));
            // Failing parts over all parts of the log, shown with four significant digits: 3
            // failures in 7 parts give 42.86; the line is left out when there are no parts.
            if (ld.pdata.Count > 0)
            {
                p.Inlines.Add(new Run("% Fails : " + ((double)partsFailed / ld.pdata.Count * 100).ToString("G4") + "\n"));
            }
            FlowDocument fd = new FlowDocument(p);
            fd.FontFamily = new System.Windows.Media.FontFamily("Garamond");
            fd.FontSize = 14;
            flowDocumentReader1.Document = fd;
        }

        private void detailedStats(object sender, RoutedEventArgs e)
        {
        }

        private void testSelectDataGrid_reserialize_Click(object sender, RoutedEventArgs e)
        {
            // Numbers the parts 1, 2, 3 in the grid's current row order, writing deviceNum on the
            // partData objects themselves.
            int count = 1;
            foreach (partData pd in selDataGrid.Items)
            {
                pd.deviceNum = count;
                count++;
            }
            selDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Insert then RemoveAt moves the part up one place: at index 3 it is inserted at 2, the
        /// old copy shifts to 4 and is removed. For the top row the position -1 is rejected and the
        /// empty catch leaves the list as it was.
        /// </summary>
        private void selDataGrid_moveUp_Click(object sender, RoutedEventArgs e)
        {
            int index = selDataGrid.SelectedIndex;
            partData item = (partData)selDataGrid.SelectedItem;

            try
            {

            ldPub.pdata.Insert(index - 1, item);
            ldPub.pdata.RemoveAt(index + 1);
            }
            catch(Exception ex)
            {

            }
            selView.Refresh();
        }

        /// <summary>
        /// Inserting two places down and removing the original moves the part down one: at index 3
        /// it is inserted at 5, and removing 3 leaves it at 4. For the last row the insert position
        /// is past the end, so the list stays as it was.
        /// </summary>
        private void selDataGrid_moveDown_Click(object sender, RoutedEventArgs e)
        {
            int index = selDataGrid.SelectedIndex;
            partData item = (partData)selDataGrid.SelectedItem;

            try
            {
                ldPub.pdata.Insert(index + 2, item);
                ldPub.pdata.RemoveAt(index + 0);
            }
            catch (Exception ex)
            {

            }

            selView.Refresh();
        }

        /// <summary>
        /// The target is chosen by focus: listBox1 when keyboard focus is inside it, else the part
        /// grid on tab 1 or the test grid on tab 0 of tabControl4, each moved by the same
        /// insert-then-remove steps.
        /// </summary>
        private void moveItemDown_Click(object sender, RoutedEventArgs e)
        {
            if (listBox1.IsKeyboardFocusWithin)
            {
                int index = listBox1.SelectedIndex;
                logData item = (logData)listBox1.SelectedItem;
                try
                {
                    logFileData.Insert(index + 2, item);
                    logFileData.RemoveAt(index + 0);
                }
                catch (Exception ex)
                {

                }
                listBox1.Items.Refresh();
            }

            else if (selDataGrid.SelectedItem != null && tabControl4.SelectedIndex == 1)
            {
           
                int index = selDataGrid.SelectedIndex;
                partData item = (partData)selDataGrid.SelectedItem;

                try
                {
                    ldPub.pdata.Insert(index + 2, item);
                    ldPub.pdata.RemoveAt(index + 0);
                }
                catch (Exception ex)
                {

                }

                selView.Refresh();
            }
            else if (testSelDataGrid.SelectedItem != null && tabControl4.SelectedIndex == 0)
            {
                int index = testSelDataGrid.SelectedIndex;
                headerData item = (headerData)testSelDataGrid.SelectedItem;
                try
                {
                    ldPub.headers.Insert(index + 2, item);
                    ldPub.headers.RemoveAt(index + 0);
                }
                catch (Exception ex)
                {

                }
                testView.Refresh();
            }
        }

        private void moveItemUp_Click(object sender, RoutedEventArgs e)
        {
            // When nothing has keyboard focus, focus goes back to the last element seen focused so
            // the listBox1 check below can still pick the log list; otherwise the current element
            // is remembered.
            if(Keyboard.FocusedElement == null)
            {
                try
                {
                    Keyboard.Focus(lastKeyboardFocus);
                }
                catch
                {

                }
            }
            else
            {
                lastKeyboardFocus = Keyboard.FocusedElement;
            }

            // Same three targets as moveItemDown_Click, moving up by inserting at index - 1 and
            // removing at index + 1.
            if (listBox1.IsKeyboardFocusWithin)
            {
                int index = listBox1.SelectedIndex;
                logData item = (logData)listBox1.SelectedItem;
                try
                {
                    logFileData.Insert(index - 1, item);
                    logFileData.RemoveAt(index + 1);
                }
                catch
                {

                }
                listBox1.Items.Refresh();
            }
            else
            if (selDataGrid.SelectedItem != null && tabControl4.SelectedIndex == 1)
            {
                int index = selDataGrid.SelectedIndex;
                partData item = (partData)selDataGrid.SelectedItem;

                try
                {
                    ldPub.pdata.Insert(index - 1, item);
                    ldPub.pdata.RemoveAt(index + 1);
                }
                catch (Exception ex)
                {

                }
                selView.Refresh();
            }
            else
            if (testSelDataGrid.SelectedItem != null && tabControl4.SelectedIndex == 0)
            {
                int index = testSelDataGrid.SelectedIndex;
                headerData item = (headerData)testSelDataGrid.SelectedItem;
                try
                {
                    ldPub.headers.Insert(index - 1, item);
                    ldPub.headers.RemoveAt(index + 1);
                }
                catch (Exception ex)
                {

                }
                testView.Refresh();
            }
        }

        private void listBox1_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void selDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void Image_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void testSelDataGrid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void selDataGrid_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void mainGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // The toggle needs left Ctrl, F5 and M all held when a key goes down; each such press
            // shows or hides the monitor button.
            bool ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.F5) && Keyboard.IsKeyDown(Key.M);
            if ( ctrl)
            {
                if (TB_monitorEagleFile.Visibility == Visibility.Collapsed)
                {
                    TB_monitorEagleFile.Visibility = Visibility.Visible;

                }
                else
                {
                    TB_monitorEagleFile.Visibility = Visibility.Collapsed;
                }

            }
        }

    }
}
