/*
 * Reads test limits from an Excel workbook or a CSV file the user picks and copies them onto the
 * test headers of the log selected in listBox1. Both formats work the same way: scan a header row
 * for keywords to find the test number, name, unit, upper-limit and lower-limit columns, read each
 * later row into a list of headerData, then match list entries to the log's headers by tnum. A
 * matched header gets the upper and lower limit written into its ulim/llim, ftHi/ftLow, qcHi/qcLow
 * and vrHi/vrLo fields. A busy window stays open while the file is read.
 */
namespace galmeTec
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Excel = Microsoft.Office.Interop.Excel;
    using System.IO;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Controls.DataVisualization;
    using LogicNP.CryptoLicensing;
    using Xceed.Wpf.Toolkit;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// The file format comes from the filter the user leaves selected in the dialog, not from
        /// the file's extension. Limits go only to the log selected in listBox1 at the moment
        /// reading finishes.
        /// </summary>
        private void FileImportLimits_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is set back to the arrow at the end, and also on the early return
            // when the CSV file cannot be opened.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            long row = 0;
            string input;

            tDataGrid.Clear();

            logData log = new logData();
            allData all = new allData();

            // openDlg is set back to false only after a file has been read. It stays true when the
            // dialog is cancelled or the CSV file cannot be opened.
            openDlg = true;
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Several files can be selected, but only FileName, the first of them, is read.
            dlg.Multiselect = true;
            dlg.DefaultExt = "*.xlsx*";
            dlg.Filter = "Excel Limits File (*.xlsx) |*.xlsx*|Comma Seperated(*.csv)|*.csv";

            Nullable<bool> result = dlg.ShowDialog();
            // The busy window is shown before the dialog result is checked, so every branch below
            // closes it again.
            busyWindow busyBox = new busyWindow();
            busyBox.Background = cset.backGroundColor;
            busyBox.Show();

            if (result == true)
            {
                // FilterIndex is one-based: 1 is the .xlsx filter and 2 is the .csv filter.
                if (dlg.FilterIndex == 1)
                {

                    Microsoft.Office.Interop.Excel.Application excel = null;
                    Microsoft.Office.Interop.Excel.Workbook workBook = null;
                    Microsoft.Office.Interop.Excel.Worksheet workSheet = null;
                    excel = new Microsoft.Office.Interop.Excel.Application();

                    // The workbook is opened read-only, so the limits file is never changed.
                    workBook = excel.Workbooks.Open(dlg.FileName, 0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                    // Only the first worksheet is read, and Sheets is indexed from 1.
                    workSheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Sheets[1];

                    // Value2 on the used range gives a one-based two-dimensional array. Cell [1,1]
                    // is the top-left cell of the used area, so row 1 is taken as the header row.
                    Microsoft.Office.Interop.Excel.Range range = workSheet.UsedRange;
                    int rowCount = range.Rows.Count;
                    int colCount = range.Columns.Count;
                    List<headerData> limits = new List<headerData>();

                    // These preset column numbers are used for any field whose heading is not
                    // found in row 1.
                    int tnumHeader = 1;
                    int tNameHeader = 2;
                    int unitHeader = 3;
                    int ulimHeader = 4;
                    int llimHeader = 5;

                    // A heading can set only one field, because the checks run in else-if order.
                    // For example, "Unit Name" contains "name", so it becomes the test-name column
                    // before the "unit" check is ever reached. If several headings match the same
                    // field, the rightmost one wins.
                    for (int j = 1; j <= colCount; j++)
                    {
                        // Empty heading cells come back as null and are skipped, so calling
                        // ToLower on them cannot fail.
                        if (range.Value2[1, j] == null)
                            continue;
                        if (range.Value2[1, j].ToLower().Contains("tnum") || range.Value2[1, j].ToLower().Contains("test number") || range.Value2[1, j].ToLower().Contains("test #"))
                            tnumHeader = j;
                        else if (range.Value2[1, j].ToLower().Contains("tname") || range.Value2[1, j].ToLower().Contains("test name") || range.Value2[1, j].ToLower().Contains("name"))
                            tNameHeader = j;
                        else if (range.Value2[1, j].ToLower().Contains("unit"))
                            unitHeader = j;
                        else if (range.Value2[1, j].ToLower().Contains("ulim") || range.Value2[1, j].ToLower().Contains("upper lim") || range.Value2[1, j].ToLower().Contains("hi limit"))
                            ulimHeader = j;
                        else if (range.Value2[1, j].ToLower().Contains("llim") || range.Value2[1, j].ToLower().Contains("lower lim") || range.Value2[1, j].ToLower().Contains("low limit"))
                            llimHeader = j;
                    }

                    // Data starts at row 2 and runs through the last used row. Each row becomes
                    // one headerData entry, kept in file order.
                    for (row = 2; row <= rowCount; row++)
                    {
                        headerData limit = new headerData();

                        // Numeric cells come back from Value2 as doubles. Convert.ToString turns a
                        // test number such as 100 into "100", so it can be compared with the log
                        // headers' tnum strings.
                        string tnum = Convert.ToString(range.Value2[row, tnumHeader]);
                        string tName = (string)range.Value2[row, tNameHeader];
                        string unit = (string)range.Value2[row, unitHeader];
                        Double ulim = Convert.ToDouble(range.Value2[row, ulimHeader]);
                        Double llim = Convert.ToDouble(range.Value2[row, llimHeader]);
                        limit.tnum = tnum;
                        limit.tName = tName;
                        limit.ulim = ulim;
                        limit.llim = llim;

                        limits.Add(limit);

                        // update busyBox
                        Double progressRow = row / rowCount;
                        Double rowCnt = row - 1;
                        // The progress bar is set up on the first data row, with its maximum equal
                        // to the used row count.
                        if (row == 2)
                        {
                            busyBox.label11.Visibility = Visibility.Visible;
                            busyBox.progressBar1.Value = 0;
                            busyBox.progressBar1.Visibility = Visibility.Visible;
                            busyBox.progressBar1.Minimum = 0;
                            busyBox.progressBar1.Maximum = (Double)rowCount;
                        }
                        Double progressInc = (rowCount + 1.0) / 25;

                        // The label shows data rows read so far; on row 2 it shows 1.
                        busyBox.label6.Content = "Tests Processed : " + (row - 1);
                        busyBox.label11.Content = "File Progress";
                        busyBox.progressBar1.Value = rowCnt;
                        // DoEvents processes pending window messages, so the busy window repaints
                        // while this loop runs on the UI thread.
                        System.Windows.Forms.Application.DoEvents();
                    }

                    logData logs = (logData)listBox1.SelectedItem;

                    // Nothing is applied when no log is selected or the file gave no limits.
                    if (logs != null && limits.Count > 0)
                    {
                        int cnt = 0;

                        // The fast path assumes the limits are in the same order as the log's
                        // headers. For headers 100, 101, 102 and limits 100, 101, 102, each header
                        // matches the entry at its own index.
                        foreach (headerData header in logs.headers)
                        {
                            // If the entry at this index has a different tnum, the whole list is
                            // searched instead. For example, with limits 100, 150, 101, header 101
                            // at index 1 sees 150 and falls back to the search.
                            if (cnt < limits.Count && limits[cnt].tnum == header.tnum)
                            {
                                header.ulim = limits[cnt].ulim;
                                header.llim = limits[cnt].llim;
                                header.ftHi = limits[cnt].ulim;
                                header.ftLow = limits[cnt].llim;
                                header.qcHi = limits[cnt].ulim;
                                header.qcLow = limits[cnt].llim;
                                header.vrHi = limits[cnt].ulim;
                                header.vrLo = limits[cnt].llim;
                            }
                            else
                            {
                                // The search does not stop at the first hit, so when a tnum
                                // appears twice in the limits file, the later row's values win. A
                                // header with no matching tnum keeps the limits it already had.
                                foreach (headerData limit in limits)
                                {
                                    if (limit.tnum == header.tnum)
                                    {
                                        header.ulim = limit.ulim;
                                        header.llim = limit.llim;
                                        header.ftHi = limit.ulim;
                                        header.ftLow = limit.llim;
                                        header.qcHi = limit.ulim;
                                        header.qcLow = limit.llim;
                                        header.vrHi = limit.ulim;
                                        header.vrLo = limit.llim;
                                    }
                                }
                            }

                            cnt++;
                        }
                    }

                    // The workbook is closed and Excel is told to quit once the limits have been
                    // applied.
                    workBook.Close();
                    excel.Quit();
                }
                else if (dlg.FilterIndex == 2)
                {
                    FileStream stream;

                    try
                    {
                        stream = new FileStream(dlg.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    }
                    catch
                    {
                        // Opening the stream fails when the file is locked, for example while
                        // another program has it open. The user is told, and the busy window and
                        // cursor are reset before returning.
                        System.Windows.MessageBox.Show("File is use, please close and try again.", "File Error", MessageBoxButton.OK);
                        busyBox.Close();
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        return;
                    }

                    StreamReader streamReader = new StreamReader(stream);
                    List<headerData> wdList = new List<headerData>();
                    bool inToUnit = false;
                    bool fastCheck = false;

                    List<headerData> limits = new List<headerData>();

                    // CSV columns are counted from 0 once a header is found. These presets are
                    // used only for fields with no matching heading.
                    int tnumHeader = 1;
                    int tNameHeader = 2;
                    int unitHeader = 3;
                    int ulimHeader = 4;
                    int llimHeader = 5;

                    // This loop repeats only while ReadLine returns null, and stops after ten
                    // tries. Otherwise the first line read is taken as the header row.
                    int iRow = 0;
                    // find headers
                    do
                    {
                        input = streamReader.ReadLine();
                        iRow++;
                    } while (input == null && iRow < 10);


                    if (input != null)
                    {
                        // Fields are split on plain commas, so quoted values that contain commas
                        // are not kept together.
                        String[] wrData = input.Split(',');
                        int i = 0;

                        foreach (string iData in wrData)
                        {
                            // The keyword order matches the Excel branch, so a heading counts for
                            // the first field whose keywords it contains.
                            if (iData.ToLower().Contains("tnum") || iData.ToLower().Contains("test number") || iData.ToLower().Contains("test #"))
                                tnumHeader = i;
                            else if (iData.ToLower().Contains("tname") || iData.ToLower().Contains("test name") || iData.ToLower().Contains("name"))
                                tNameHeader = i;
                            else if (iData.ToLower().Contains("unit"))
                                unitHeader = i;
                            else if (iData.ToLower().Contains("ulim") || iData.ToLower().Contains("upper lim") || iData.ToLower().Contains("hi limit"))
                                ulimHeader = i;
                            else if (iData.ToLower().Contains("llim") || iData.ToLower().Contains("lower lim") || iData.ToLower().Contains("low limit"))
                                llimHeader = i;

                            i++;
                        }
                    }

                    // readFaults counts unusable rows in a row. A parse failure adds 1 and jumps
                    // to the loop test, skipping the increment at the bottom.
                    int readFaults = 0;
                    do
                    {
                        headerData limit = new headerData();
                        input = streamReader.ReadLine();
                        if (input != null)
                        {
                            String[] rowData = input.Split(',');
                            string tnum;
                            string tName;
                            string unit;
                            Double ulim;
                            Double llim;
                            // A row is rejected when it has too few fields for any column index,
                            // or when a limit is not a number in the current culture. A blank line
                            // fails the same way.
                            try
                            {
                                tnum = rowData[tnumHeader];
                                tName = rowData[tNameHeader];
                                unit = rowData[unitHeader];
                                ulim = Convert.ToDouble(rowData[ulimHeader]);
                                llim = Convert.ToDouble(rowData[llimHeader]);
                            }
                            catch
                            {
                                readFaults++;
                                continue;
                            }

                            limit.tnum = tnum;
                            limit.tName = tName;
                            limit.ulim = ulim;
                            limit.llim = llim;

                            limits.Add(limit);
                            // A good row resets the count, and the increment below then sets it to
                            // 1. After a good row, nine bad rows in a row end the read. At the
                            // start of the file it takes ten bad rows.
                            readFaults = 0;
                        }

                        // When input is null, this increment has no effect, because the loop test
                        // ends the read anyway.
                        readFaults++;

                    } while (input != null && readFaults < 10);

                    streamReader.Close();

                    // The matching below works exactly like the Excel branch: it tries the entry
                    // at the same index first, then searches all entries, and the last match wins.
                    logData logs = (logData)listBox1.SelectedItem;

                    if (logs != null && limits.Count > 0)
                    {
                        int cnt = 0;

                        foreach (headerData header in logs.headers)
                        {
                            if (cnt < limits.Count && limits[cnt].tnum == header.tnum)
                            {
                                header.ulim = limits[cnt].ulim;
                                header.llim = limits[cnt].llim;
                                header.ftHi = limits[cnt].ulim;
                                header.ftLow = limits[cnt].llim;
                                header.qcHi = limits[cnt].ulim;
                                header.qcLow = limits[cnt].llim;
                                header.vrHi = limits[cnt].ulim;
                                header.vrLo = limits[cnt].llim;
                            }
                            else
                            {
                                foreach (headerData limit in limits)
                                {
                                    if (limit.tnum == header.tnum)
                                    {
                                        header.ulim = limit.ulim;
                                        header.llim = limit.llim;
                                        header.ftHi = limit.ulim;
                                        header.ftLow = limit.llim;
                                        header.qcHi = limit.ulim;
                                        header.qcLow = limit.llim;
                                        header.vrHi = limit.ulim;
                                        header.vrLo = limit.llim;
                                    }
                                }
                            }

                            cnt++;
                        }
                    }
                }

                // Only the path where a file was chosen reaches this point, so the busy window is
                // closed and openDlg is cleared here.
                busyBox.Close();
                openDlg = false;
            }
            else
            {
                busyBox.Close();
            }

            // The cursor is restored on every path except the early CSV return, which restores it
            // itself.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
