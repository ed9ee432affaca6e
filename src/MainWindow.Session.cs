/*
 * Combines the selected logs into one, saves and loads the binary session file, and handles chart,
 * filter, colour-settings and licence events for the main window. mergeFiles writes the selected
 * logs as one comma-separated log in the temp folder and reopens it through openFileNoDialog,
 * while mergeFilesSplit builds the combined logData in memory. FileSaveSession and openSession
 * must match field for field: a float format version, a version string, a log count, then for each
 * log its metadata strings, its headers with their test values, and its parts, each list preceded
 * by its count. Both report progress in a busyWindow and pump messages with DoEvents, since they
 * run on the UI thread. The test filter handlers rebuild a ListCollectionView over the selected
 * log's headers and attach filterTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting.Primitives;

using System.Windows.Threading;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes every log selected in listBox1 to one text log, then loads that file as a new
        /// list entry. The header records come from the first selection only. Each selection then
        /// adds its part and value records, so the merged file takes its platform, lot, station and
        /// test list from the first log.
        /// </summary>
        private void mergeFiles()
        {

            // Stays empty unless the loop below runs at least once, because it is only set inside
            // that loop.
            string mergeSaveFileName = string.Empty;
            int mergedCount = 0;
            int deviceNum = 0;
            StreamWriter swr;
            string tempPath = Path.GetTempPath();
            // The name is fixed, so each merge overwrites the file written by the previous one.
            string tmp = Path.Combine(tempPath, "mergeFile.log");
            if (tmp != null)
            {
                swr = new StreamWriter(tmp);
                foreach (logData ld in listBox1.SelectedItems)
                {

                    // Only the first selected log writes the numbered header records. Later logs
                    // skip straight to their part records, so their headers are assumed to match
                    // the first log's.
                    if (mergedCount == 0)
                    {
                        swr.WriteLine("120,1,\"" + ld.testPlatform + "\",4,9,\"" + ld.lotID + "\",\"<not specified>\",\"\",\"" + ld.testStation + "\",\"" + ld.utilVersion + "\",\"" + ld.fileFormatRevision + "\",");
                        swr.WriteLine("125,P,\"\",\"\",\"\",");
                        swr.WriteLine("140,1,\"" + ld.testName + "\"");

                        // One record for each log header line, then one record per test with its
                        // number, decimals, upper and lower limits, units and name.
                        foreach (string s in ld.logHeaders)
                        {
                            swr.WriteLine("145,\"" + s + "\"");
                        }
                        foreach (headerData hd in ld.headers)
                        {
                            swr.WriteLine("10," + hd.tnum + "," + hd.numDecimals + "," + hd.ulim + "," + hd.llim + ",\"" + hd.units + "\",\"" + hd.tName + "\",");
                        }
                    }

                    // For each part, one value record is written for every header that has a
                    // result for that part, followed by one summary record for the part.
                    foreach (partData pd in ld.pdata)
                    {

                        deviceNum = pd.deviceNum;

                        foreach (headerData hd in ld.headers)
                        {
                            // The search for this part's value starts at the part's index used as
                            // a position in testdata, clamped to the last entry. Example: part
                            // index 7 with 5 entries starts at position 4.
                            int i;
                            i = (int)pd.index;
                            if (i >= hd.testdata.Count)
                            {
                                i = hd.testdata.Count - 1;
                            }
                            // From the starting guess, the search steps up while the entry's index
                            // is smaller than the part's, or down while it is larger. Example:
                            // entry indices [0,2,3,5,7] and part index 5 start at position 4
                            // (index 7) and step down to position 3 (index 5), which matches.
                            if (i < hd.testdata.Count && i >= 0)
                            {
                                if (hd.testdata[i].index < pd.index)
                                {
                                    while (hd.testdata[i].index < pd.index)
                                    {
                                        i++;
                                        if (i >= hd.testdata.Count) break;
                                    }
                                }
                                else if (hd.testdata[i].index > pd.index)
                                {
                                    while (hd.testdata[i].index > pd.index)
                                    {
                                        i--;
                                        // The downward walk stops once it reaches position 0, and
                                        // the equality test below decides whether that entry
                                        // matches.
                                        if (i <= 0) break;
                                    }
                                }
                            }

                            if (i < hd.testdata.Count && i >= 0)
                            {
                                // A value record is written only on an exact index match. Example:
                                // part index 4 against [0,2,3,5,7] stops on index 3, so that test
                                // writes nothing for the part.
                                if (hd.testdata[i].index == pd.index)
                                {
                                    swr.WriteLine("100," + hd.tnum + "," + "\"        \"" + "," + "\"" + hd.testdata[i].testResult + "\"" + "," + hd.testdata[i].value + ",");
                                }
                            }
                        }




                        // The part's bin is written in two consecutive fields of the summary
                        // record.
                        swr.WriteLine("130," + pd.site + ",\"" + pd.date + "\",\"" + deviceNum + "\",\"" + pd.result + "\",,," + pd.bin + "," + pd.bin + ",0,");
                    }
                    mergedCount++;
                    // Setting this inside the loop means the reopen below gets the temp path only
                    // when something was selected.
                    mergeSaveFileName = tmp;
                }
                string[] files = { mergeSaveFileName };
                // The writer is closed before the file is reopened, so all buffered lines are on
                // disk when openFileNoDialog reads it.
                swr.Close();
                openFileNoDialog(files);

                // The merged entry is assumed to be the last item in listBox1, and it is renamed
                // to the temp file's base name, "mergeFile". If the list is empty, the lookup
                // throws and the existing comment's default name stays.
                try
                {
                    ((logData)listBox1.Items[listBox1.Items.Count - 1]).userName = Path.GetFileNameWithoutExtension(tmp);
                }
                catch (Exception)
                {
                    // There was an error updating name.  Name will default.
                }
            }

        }

        /// <summary>
        /// Builds the merged log in memory instead of through a text file. It copies the first
        /// selection's headers with empty value lists, then appends every selection's parts. For
        /// each merged header, it also appends the values of every header in that selection with
        /// the same tnum. Headers that appear only in later selections are not carried over.
        /// </summary>
        private void mergeFilesSplit()
        {
            int mergedCount = 0;
            double deviceNum = 0;
            logData ld=new logData();
                foreach (logData ldItem in listBox1.SelectedItems)
                {
                    if (mergedCount == 0)
                    {

                        foreach (headerData hd in ldItem.headers)
                        {
                            // Giving each copy a new list means the appends below go into that
                            // list, not into the source log's value list, whatever the copy
                            // constructor does with testdata.
                            ld.headers.Add(new headerData(hd) { testdata = new List<testData3>() });
                        }
                    }

                    foreach (partData pd in ldItem.pdata)
                    {

                        ld.pdata.Add(pd);
                    }
                    // Headers are matched by comparing tnum across both lists. Example: if a
                    // selection held two headers with tnum "12", both of their value lists would
                    // be appended to merged header "12".
                    foreach (headerData hd1 in ld.headers)
                    {

                        foreach (headerData hd in ldItem.headers)
                        {
                            if (hd1.tnum == hd.tnum)
                            {
                                foreach (testData3 td in hd.testdata)
                                {
                                    hd1.testdata.Add(td);
                                }
                            }
                        }
                    }


                    mergedCount++;

                }
                // The merged log goes into logFileData as a new entry, and Refresh redraws the
                // list to show it.
                logFileData.Add(ld);
                listBox1.Items.Refresh();


        }

        private void FileMerge(object sender, RoutedEventArgs e)
        {
            mergeFiles();
        }

        /// <summary>
        /// Asks for a file name, then writes every log in listBox1 in the layout that openSession
        /// reads back. The two methods must be changed together, because the reader follows the
        /// written order and types exactly.
        /// </summary>
        private void FileSaveSession(object sender, RoutedEventArgs e)
        {
            FileStream stream;
            double vfSize = 0;
            double bytesRead = 0;
            double readTime = 0;
            double timeAccumulator = 0;
            double progressAccumulator = 0;
            double percentProgress = 0;
            double lastMarker = 0;
            int readCount = 0;
            int headerCount = 0;
            Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
            saveDlg.DefaultExt = "*.vfs";
            saveDlg.Filter = "GalmeTec Session File (*.vfs)|*.vfs|TXT File|*.txt";
            saveDlg.FileName = "session.vfs";
            bool? result = saveDlg.ShowDialog();
            if (result == true)
            {
                stream = new FileStream(saveDlg.FileName, FileMode.Create);
                BinaryWriter strw = new BinaryWriter(stream);

                // vfSize starts at 0, so this sum of every log's part count always runs. It
                // becomes the progress bar maximum.
                if (vfSize < 1)
                {
                    foreach (logData ld in listBox1.Items)
                    {
                        vfSize = vfSize + ld.pdata.Count;
                    }
                }

                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                AssemblyName assemName = assembly.GetName();
                // The running assembly's four-part version is stored after the format version.
                // openSession reads it but makes no decision on it.
                string versionString = assemName.Version.Major + "." + assemName.Version.Minor + "." + assemName.Version.Build + "." + assemName.Version.Revision;
                // openSession reads series colours only when this value is above 1.0, and x/y
                // coordinates only when it is at least 1.1. As a float, 1.1f widens to about
                // 1.1000000238 when compared with the double 1.1, so the coordinates are read.
                float vfileVersion = 1.1f;
                strw.Write(vfileVersion);
                strw.Write(versionString);

                int ldIdx = 0;
                // openSession reads this count and loops over that many logs.
                strw.Write(listBox1.Items.Count);
                busyWindow bw=new busyWindow();
                bw.Background = cset.backGroundColor;
                bw.Show();
                foreach (logData ld in listBox1.Items)
                {
                    int pcount = 0;
                    int pass = 0;
                    int fail = 0;
                    int readPass = 0;

                    // The file name is written without a fallback, unlike the fields that follow.
                    strw.Write(ld.logFileName);
                    // BinaryWriter.Write(string) throws on a null string. Each try/catch writes a
                    // placeholder string instead, so the reader still finds a string in the
                    // expected position.
                    try
                    {
                        // A null brush makes ToString throw, so an empty string is written.
                        // openSession treats an empty string as "no colour" and leaves the brush
                        // unset.
                        strw.Write(ld.seriesColor.ToString());
                    }
                    catch
                    {
                        strw.Write("");
                    }
                    try
                    {
                        strw.Write(ld.date);
                    }
                    catch
                    {
                        strw.Write("Not Specified");
                    }
                    try
                    {
                        strw.Write(ld.fileFormatRevision);
                    }
                    catch
                    {
                        strw.Write("Not Specified");
                    }
                    try
                    {
                        strw.Write(ld.testName);
                    }
                    catch
                    {
                        strw.Write("Not Specified");
                    }
                    try
                    {
                        strw.Write(ld.testPlatform);
                    }
                    catch
                    {
                        strw.Write("Not Specified");
                    }
                    try
                    {
                        strw.Write(ld.testStation);
                    }
                    catch
                    {
                        strw.Write("Not Specified");
                    }
                    try
                    {
                        strw.Write(ld.userName);
                    }
                    catch
                    {
                        strw.Write(" ");
                    }
                    try
                    {
                        strw.Write(ld.utilVersion);
                    }
                    catch
                    {
                        strw.Write(" ");
                    }
                    try
                    {
                        // Read back with ReadInt32, so the fallback also writes an int.
                        strw.Write(ld.index);
                    }
                    catch
                    {
                        strw.Write(0);
                    }

                    // The busy window shows which log is being saved.
                    bw.richTextBox2.Document.Blocks.Clear();
                    bw.richTextBox2.AppendText(Path.GetFileName(ld.logFileName));
                    bw.richTextBox1.Document.Blocks.Clear();
                    bw.richTextBox1.AppendText(ld.testName);
                    bw.label5.Content = "Date : " + ld.date;
                    bw.label3.Content = "Test Platform : " + ld.testPlatform;
                    bw.Title = "Saving GalmeTec File";
                    strw.Write(ld.headers.Count);

                    foreach (headerData hd in ld.headers)
                    {
                        // Null strings are replaced with an empty string for the same reason as
                        // above, so the reader does not fall out of step.
                        if (hd.tName != null)
                        {
                            strw.Write(hd.tName);
                        }
                        else
                        {
                            strw.Write("");
                        }

                        if (hd.tnum != null)
                        {
                            strw.Write(hd.tnum);
                        }
                        else
                        {
                            strw.Write("");
                        }

                        if (hd.units != null)
                        {
                            strw.Write(hd.units);
                        }
                        else
                        {
                            strw.Write("");
                        }
                        strw.Write(hd.index);
                        strw.Write(hd.llim);
                        strw.Write(hd.ulim);
                        strw.Write(hd.ftLow);
                        strw.Write(hd.ftHi);
                        strw.Write(hd.qcLow);
                        strw.Write(hd.qcHi);
                        strw.Write(hd.highFailBin);
                        strw.Write(hd.lowFailBin);
                        strw.Write(hd.lowVal);
                        strw.Write(hd.hiVal);
                        strw.Write(hd.numDecimals);
                        strw.Write(hd.res_scale);
                        strw.Write(hd.tnumIndex);
                        strw.Write(hd.vrLo);
                        strw.Write(hd.vrHi);
                        strw.Write(hd.filtered);
                        strw.Write(hd.tDesc);


                        strw.Write(hd.testdata.Count);
                        
                        
                        foreach (testData3 td in hd.testdata)
                        {
                            strw.Write(td.deviceNumber);
                            strw.Write(td.index);
                            strw.Write(td.bin);
                            strw.Write(td.head);
                            strw.Write(td.partFiltered);
                            if (td.partResult != null)
                            {
                                strw.Write(td.partResult);
                            }
                            else
                            {
                                strw.Write(false);
                            }

                            strw.Write(td.site);
                            // A missing alarm text is written as a single space.
                            if (td.testAlarm != null)
                            {
                                strw.Write(td.testAlarm);
                            }
                            else
                            {
                                strw.Write(" ");
                            }
                            strw.Write(td.testFiltered);
                            strw.Write(td.testResult);
                            strw.Write(td.value);
                            strw.Write(td.xCoord);
                            strw.Write(td.yCoord);
                        }

                        // Progress here is measured as the running header count, which is not
                        // reset between logs, over vfSize, the total part count across all logs.
                        bytesRead = bytesRead + (headerCount - lastMarker);
                        timeAccumulator = bytesRead / (readCount + 1);
                        readTime = timeAccumulator;

                        lastMarker = headerCount;
                        progressAccumulator = lastMarker / vfSize;
                        percentProgress = progressAccumulator;
                        lastMarker = headerCount;
                        // On the first pass, the bar and its label are made visible and the bar's
                        // range is set to 0 to vfSize.
                        if (readCount == 0)
                        {
                            bw.label11.Visibility = System.Windows.Visibility.Visible;
                            bw.progressBar1.Value = 0;
                            bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                            bw.progressBar1.Minimum = 0;
                            bw.progressBar1.Maximum = vfSize;
                            
                        }

                        // val is the next 4% step. Example: with readCount 0 it is 0.04, and with
                        // readCount 3 it is 0.16.
                        double val = ((double)(readCount + 1) / 25);

                        // While readCount is still 0, the labels refresh on every header. After
                        // that, they refresh only when progress crosses the next step, and
                        // readCount then advances, giving about 25 refreshes over the full range.
                        if (progressAccumulator >= val || readCount == 0)
                        {
                            // The +1 keeps the divisor above zero on the first refresh, when
                            // pcount is 0.
                            string s2 = "Yield : " + ((double)readPass / (pcount + 1) * 100.0).ToString("G3");

                            bw.label6.Content = "Parts Processed : " + (pcount + 1);
                            bw.label1.Content = "Passing Parts : " + pass;
                            bw.label7.Content = "Failing Parts : " + fail;
                            bw.label8.Content = s2;
                            bw.label9.Content = "Number of Tests : " + ld.headers.Count;
                            bw.label11.Content = "File Progress";
                            bw.progressBar1.Value = lastMarker;


                            // Processes pending window messages, so the busy window repaints while
                            // this loop holds the UI thread.
                            System.Windows.Forms.Application.DoEvents();

                            if (progressAccumulator >= val)
                            {
                                readCount++;
                            }

                        }
                        headerCount++;
                    }

                    strw.Write(ld.pdata.Count);
                    
                    foreach (partData pd in ld.pdata)
                    {
                        strw.Write(pd.deviceNum);
                        strw.Write(pd.bin);
                        if (pd.date != null)
                        {
                            strw.Write(pd.date);
                        }
                        else
                        {
                            strw.Write(" ");
                        }

                        strw.Write(pd.filtered);
                        strw.Write(pd.head);
                        strw.Write(pd.index);
                        strw.Write(pd.result);
                        strw.Write(pd.resultSummary);
                        strw.Write(pd.site);
                        strw.Write(pd.ttime);
                        strw.Write(pd.vBin);
                        strw.Write(pd.vResult);
                        strw.Write(pd.x_coord);
                        strw.Write(pd.y_coord);
                        pcount++;
                    }
                    ldIdx++;
                }
                // Closing the writer flushes it and closes the file stream. The busy window is
                // closed after that.
                strw.Close();
                bw.Close();
            }


        }

        // counts each part's results, used to filter parts without any tests due to filter, etc
        private void countTests(logData ld)
        {
            // Adds one to a part's tCount for each value whose index is below the part count,
            // using the index as a position in pdata. Example: with 3 parts, a value with index 2
            // counts toward pdata[2], and index 3 is skipped. Existing tCount values are added to,
            // not reset.
            foreach (headerData hd in ld.headers)
                foreach (testData3 td in hd.testdata)
                    if (td.index < ld.pdata.Count)
                        ld.pdata[(int)td.index].tCount++;
        }

        /// <summary>
        /// Replaces the loaded logs with those stored in a session file written by FileSaveSession,
        /// reading each field in the same order and type it was written.
        /// </summary>
        private void openSession(string sessionFileName)
        {
            int pcount = 0;
            int pass = 0;
            int fail = 0;
            int readPass = 0;
            int readCount = 0;
            double vfileSize = 0;
            double bytesRead = 0;
            double readTime = 0;
            double timeAccumulator = 0;
            double progressAccumulator = 0;
            double percentProgress = 0;
            double lastMarker = 0;


            // A null name returns without changing anything.
            if (sessionFileName != null)
            {

                // The loaded logs are cleared before the file is opened. If reading fails part way
                // through, the list holds only the logs read so far.
                logFileData.Clear();
                listBox1.Items.Refresh();
                FileStream stream = new FileStream(sessionFileName, FileMode.Open);
                BinaryReader strr = new BinaryReader(stream);
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                AssemblyName assemName = assembly.GetName();
                // The format version comes first and decides which optional fields exist in this
                // file.
                float vfileVersion = strr.ReadSingle();
                string versionString = strr.ReadString();

                busyWindow bw = new busyWindow();
                bw.Background = cset.backGroundColor;
                bw.Show();
                // Only files whose version is below 2.0 are parsed. For any other version, the
                // busy window opens and closes and the list stays empty.
                if (vfileVersion < 2.0)
                {
                    int ldIdx = 0;
                    int lsize = strr.ReadInt32();

                    for (int l = 0; l < lsize; l++)
                    {

                        pcount = 0;
                        pass = 0;
                        fail = 0;
                        readPass = 0;
                        int psize;
                        int hsize;
                        int tsize;
                        logData ld = new logData();
                        ld.logFileName = strr.ReadString();
                        // Files at version 1.0 or lower have no colour string, so the brush is
                        // left null.
                        if (vfileVersion > 1.0)
                        {
                            string seriesColorString;
                            seriesColorString = strr.ReadString();
                            // An empty string, written when the saved brush was null, leaves the
                            // brush unset. A string that BrushConverter cannot parse also gives
                            // null.
                            if (seriesColorString != "")
                            {
                                BrushConverter converter = new BrushConverter();
                                try
                                {
                                    ld.seriesColor = (Brush)converter.ConvertFromString(seriesColorString);
                                }
                                catch (Exception)
                                {
                                    ld.seriesColor = null;
                                }

                            }
                        }
                        else
                        {
                            ld.seriesColor = null;
                        }

                        ld.date = strr.ReadString();

                        ld.fileFormatRevision = strr.ReadString();
                        ld.testName = strr.ReadString();
                        ld.testPlatform = strr.ReadString();
                        ld.testStation = strr.ReadString();
                        ld.userName = strr.ReadString();
                        ld.utilVersion = strr.ReadString();
                        ld.index = strr.ReadInt32();

                        bw.richTextBox2.Document.Blocks.Clear();
                        bw.richTextBox1.Document.Blocks.Clear();
                        bw.richTextBox2.AppendText(Path.GetFileName(ld.logFileName));
                        bw.richTextBox1.AppendText(ld.testName);
                        bw.label5.Content = "Date : " + ld.date;
                        bw.label3.Content = "Test Platform : " + ld.testPlatform;
                        bw.Title = "Opening GalmeTec Data File";
                        bw.label6.Content = "";
                        bw.label1.Content = "";
                        bw.label7.Content = "";
                        bw.label8.Content = "";
                        bw.label9.Content = "";
                        label10.Content = ld.lotID;
                        bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                        bw.label11.Visibility = System.Windows.Visibility.Visible;


                        // The bar is first sized to the header count. It is then reset to the file
                        // length when the first header is read.
                        hsize = strr.ReadInt32();

                        bw.progressBar1.Minimum = 0;
                        bw.progressBar1.Maximum = hsize;

                        // The file length is taken once, then used as the divisor for progress
                        // across all logs.
                        if (vfileSize < 1)
                        {
                            vfileSize = stream.Length;

                        }


                        for (int ip = 0; ip < hsize; ip++)
                        {
                            headerData hd = new headerData();

                            hd.tName = strr.ReadString();
                            hd.tnum = strr.ReadString();
                            hd.units = strr.ReadString();
                            hd.index = strr.ReadInt32();
                            hd.llim = strr.ReadDouble();
                            hd.ulim = strr.ReadDouble();
                            hd.ftLow = strr.ReadDouble();
                            hd.ftHi = strr.ReadDouble();
                            hd.qcLow = strr.ReadDouble();
                            hd.qcHi = strr.ReadDouble();
                            hd.highFailBin = strr.ReadInt32();
                            hd.lowFailBin = strr.ReadInt32();
                            hd.lowVal = strr.ReadDouble();
                            hd.hiVal = strr.ReadDouble();
                            hd.numDecimals = strr.ReadInt32();
                            hd.res_scale = strr.ReadDouble();
                            hd.tnumIndex = strr.ReadInt32();
                            hd.vrLo = strr.ReadDouble();
                            hd.vrHi = strr.ReadDouble();
                            hd.filtered = strr.ReadBoolean();
                            hd.tDesc = strr.ReadString();

                            // Number of stored values for this header.
                            tsize = strr.ReadInt32();

                            for (int itd = 0; itd < tsize; itd++)
                            {
                                testData3 td = new testData3();
                                td.deviceNumber = strr.ReadInt32();
                                td.index = strr.ReadUInt32();
                                td.bin = strr.ReadInt32();
                                td.head = strr.ReadInt32();
                                td.partFiltered = strr.ReadBoolean();
                                td.partResult = strr.ReadString();
                                td.site = strr.ReadInt32();
                                td.testAlarm = strr.ReadString();
                                td.testFiltered = strr.ReadBoolean();
                                td.testResult = strr.ReadString();
                                td.value = strr.ReadSingle();
                                // Coordinates exist only in version 1.1 files. Older files leave
                                // them at testData3's defaults.
                                if (vfileVersion >= 1.1)
                                {
                                    td.xCoord = strr.ReadInt32();
                                    td.yCoord = strr.ReadInt32();
                                }

                                hd.testdata.Add(td);
                            }

                            ld.headers.Add(hd);


                            // Progress is the fraction of the file consumed so far. Example: at
                            // position 100,000 in a 2,000,000-byte file it is 0.05, which passes
                            // the 0.04 step, so the labels refresh and readCount becomes 1, making
                            // the next step 0.08.
                            bytesRead = bytesRead + (stream.Position - lastMarker);
                            timeAccumulator = (bytesRead) / (readCount + 1);
                            readTime = timeAccumulator;

                            lastMarker = (int)stream.Position;
                            progressAccumulator = lastMarker / vfileSize;
                            percentProgress = progressAccumulator;
                            lastMarker = stream.Position;

                            // pcount is reset for each log and counts headers here, so the bar is
                            // reinitialised to the file length on each log's first header.
                            if (pcount == 0)
                            {
                                bw.label11.Visibility = System.Windows.Visibility.Visible;
                                bw.progressBar1.Value = 0;
                                bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                                bw.progressBar1.Minimum = 0;
                                bw.progressBar1.Maximum = vfileSize;
                            }

                            double val = ((double)(readCount + 1) / 25);

                            if (progressAccumulator >= val || readCount == 0)
                            {
                                // Parts are read after the headers, so these labels show the pass
                                // and fail counters as they stand before this log's parts are
                                // read.
                                string s2 = "Yield : " + ((double)readPass / (pcount + 1) * 100.0).ToString("G3");

                                bw.label6.Content = "Parts Processed : " + (pcount + 1);
                                bw.label1.Content = "Passing Parts : " + pass;
                                bw.label7.Content = "Failing Parts : " + fail;
                                bw.label8.Content = s2;
                                bw.label9.Content = "Number of Tests : " + ld.headers.Count;
                                bw.label11.Content = "File Progress";
                                bw.progressBar1.Value = lastMarker;


                                System.Windows.Forms.Application.DoEvents();

                                if (progressAccumulator >= val)
                                {
                                    readCount++;
                                }

                            }
                            pcount++;
                        }
                        psize = strr.ReadInt32();

                        for (int ip = 0; ip < psize; ip++)
                        {
                            partData pd = new partData();
                            pd.deviceNum = strr.ReadInt32();
                            pd.bin = strr.ReadInt32();
                            pd.date = strr.ReadString();
                            pd.filtered = strr.ReadBoolean();
                            pd.head = strr.ReadInt32();
                            pd.index = strr.ReadUInt32();
                            pd.result = strr.ReadString();
                            pd.resultSummary = strr.ReadString();
                            pd.site = strr.ReadInt32();
                            pd.ttime = strr.ReadUInt64();
                            pd.vBin = strr.ReadInt32();
                            pd.vResult = strr.ReadBoolean();
                            if (vfileVersion >= 1.1)
                            {
                                pd.x_coord = strr.ReadInt16();
                                pd.y_coord = strr.ReadInt16();
                            }
                            ld.pdata.Add(pd);
                            // Results of "P" count as passes and "F" as fails. Any other result
                            // string is counted in neither.
                            if (pd.result == "P")
                            {
                                readPass++;
                            }
                            else
                            {
                                if (pd.result == "F")
                                {
                                    fail++;
                                }
                            }


                        }
                        // countTests must run after pdata is filled, because it uses value indices
                        // as positions in pdata.
                        countTests(ld);
                        logFileData.Add(ld);
                        // The list is rebound and refreshed after each log, so logs appear as they
                        // finish loading. The display text is userName.
                        listBox1.ItemsSource = logFileData;
                        listBox1.DisplayMemberPath = "userName";
                        listBox1.Items.Refresh();

                        ldIdx++;
                    }
                    strr.Close();
                }
                bw.Close();
                // After loading, ids are renumbered from 0 in collection order.
                int i = 0;
                foreach (logData ld in logFileData)
                {
                    ld.id = i;
                    i++;
                }
                return;
            }

          
        }


      
        private void FileOpenSession(object sender, RoutedEventArgs e)
        {
            // openDlg stays true while the dialog is shown and while the chosen session loads, and
            // is cleared afterwards.
            openDlg = true;
            Microsoft.Win32.OpenFileDialog openSessionDlg = new Microsoft.Win32.OpenFileDialog();
            openSessionDlg.DefaultExt = "*.vfs";
            openSessionDlg.Filter = "GalmeTec Session File (*.vfs)|*.vfs|TXT File|*.txt";
            openSessionDlg.FileName = "session.vfs";
            bool? result = openSessionDlg.ShowDialog();

            if (result == true)
            {
                openSession(openSessionDlg.FileName);
            }
            openDlg = false;


        }

        private void dataGrid2_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void chart1_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                int q = 0;
            }
        }

        /// <summary>
        /// While Ctrl is held, or while zoomWindow is set, the chart's selection canvas from its
        /// template is hidden and chartCtrlDown is raised.
        /// </summary>
        private void chart1_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || zoomWindow==true)
            {
                chartCtrlDown = true;
                Canvas c1 = (Canvas)this.chart1.Template.FindName("ChartSelectCanvas", this.chart1);
                c1.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void chart1_KeyUp(object sender, KeyEventArgs e)
        {
            // && binds tighter than ||, so this runs when both Ctrl keys are up or when zoomWindow
            // is set.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl) || zoomWindow==true)
            {
                chartCtrlDown = false;
                Canvas c1 = (Canvas)this.chart1.Template.FindName("ChartSelectCanvas", this.chart1);
                c1.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void button13_Click(object sender, RoutedEventArgs e)
        {
            // A z-index of 5 brings the chart template's plot area in front of its sibling
            // elements.
            Grid g = (System.Windows.Controls.Grid)this.chart1.Template.FindName("PlotArea", this.chart1);
            Panel.SetZIndex(g, 5);
        }

        private void button14_Click(object sender, RoutedEventArgs e)
        {
            // A z-index of -5 sends the plot area behind its siblings. Window_KeyUp does the same
            // when Ctrl is released.
            Grid g = (System.Windows.Controls.Grid)this.chart1.Template.FindName("PlotArea", this.chart1);
            Panel.SetZIndex(g, -5);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // hand the shared objects to App, where the other windows read them
            App current = ((App)(Application.Current));
            // App holds the same object references, so changes made elsewhere through App reach
            // these controls and collections.
            current.listBox1 = listBox1;
            current.testSelDataGrid = testSelDataGrid;
            current.rrDataGrid = rrDataGrid;
            current.logFileData = logFileData;
            current.sBrush = sBrush;
            current.refreshChartBtn = refreshTbarBtn;
            current.vrColumns = vrColumns;

            // series colours and preferences: the saved ones if there are any, else the defaults
            loadPrefs(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\galmetec\\myprefs.vfo");
            // The list is bound after the preferences are loaded.
            listBox1.ItemsSource = logFileData;
            CB_statView.ItemsSource = ccList;
            // The data point limit starts from the up-down control's current value.
            maxDataPoints = Convert.ToInt32(maxDataPointsUD.Value);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing both Ctrl keys clears chartCtrlDown and sends the plot area back behind
            // its siblings.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
            {
                chartCtrlDown = false;
                Grid g = (System.Windows.Controls.Grid)this.chart1.Template.FindName("PlotArea", this.chart1);
                Panel.SetZIndex(g, -5);
            }


        }


        private void galmeTecSettingsClicked(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, so its three brushes are read only after it closes. They are
            // copied into cset and applied to the window background and to the row and
            // alternating-row backgrounds of seven grids.
            colorSettingsWindow csw = new colorSettingsWindow(cset, sBrush);
            csw.ShowDialog();
            cset.backGroundColor = csw.backgroundBrush;
            cset.gridRowColor = csw.gridRowBrush;
            cset.gridAltRowColor = csw.gridBackgroundBrush;
            this.Background = cset.backGroundColor;
            testSelDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
            dataGrid3.AlternatingRowBackground = cset.gridAltRowColor;
            selDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
            dataGrid1.AlternatingRowBackground = cset.gridAltRowColor;
            rrDataGrid.AlternatingRowBackground = cset.gridAltRowColor;
            limitTestDG.AlternatingRowBackground = cset.gridAltRowColor;
            limitResDG.AlternatingRowBackground = cset.gridAltRowColor;

            testSelDataGrid.RowBackground = cset.gridRowColor;
            dataGrid3.RowBackground = cset.gridRowColor;
            selDataGrid.RowBackground = cset.gridRowColor;
            dataGrid1.RowBackground = cset.gridRowColor;
            rrDataGrid.RowBackground = cset.gridRowColor;
            limitTestDG.RowBackground = cset.gridRowColor;
            limitResDG.RowBackground = cset.gridRowColor;
        }



        /// <summary>
        /// Re-applies filterTest to the headers of the log selected in listBox1 and keeps the
        /// current test selection where it can. The wait cursor is shown while the view refreshes.
        /// </summary>
        private void testFilterApplyBTN_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;

            logIndex = listBox1.SelectedIndex;

            if (logIndex >= 0)
            {
                int idx = testSelDataGrid.SelectedIndex;
                testSelDataGrid.SelectedIndex = -1;
                ldPub = (logData)listBox1.SelectedItem;
                // GetDefaultView returns the same view for the same headers list. Publishing it on
                // App lets other windows use the view the grid shows.
                testView = (ListCollectionView)CollectionViewSource.GetDefaultView(ldPub.headers);
                ((App)App.Current).testView = testView;
                testView.Refresh();

                if (ldPub != null)
                {
                    
                    testSelDataGrid.ItemsSource = testView;
                    try
                    {
                        testSelDataGrid.SelectedIndex=idx;
                    }
                    catch
                    {
                        testSelDataGrid.SelectedIndex = -1;
                    }


                    // Setting Filter on a ListCollectionView re-evaluates it immediately, and the
                    // Refresh below evaluates it again.
                    testView.Filter = filterTest;

                }

            }
            // With no log selected, the view from the last selection is refreshed if there is one.
            if (testView != null)
            {
                testView.Refresh();
            }
            this.Cursor = Cursors.Arrow;
        }

        // with checkBox1 (filter as you type) on, the Apply button is off: filter on each change
        private void testFilterTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (checkBox1.IsChecked == true)
            {
                // The Apply handler does not use its event args, so passing null is enough.
                testFilterApplyBTN_Click(sender, null);
            }
        }

        /// <summary>
        /// Pressing Return runs the same steps as testFilterApplyBTN_Click.
        /// </summary>
        private void testFilterTB_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                this.Cursor = Cursors.Wait;

                logIndex = listBox1.SelectedIndex;

                if (logIndex >= 0)
                {
                    int idx = testSelDataGrid.SelectedIndex;
                    testSelDataGrid.SelectedIndex = -1;
                    ldPub = (logData)listBox1.SelectedItem;
                    testView = (ListCollectionView)CollectionViewSource.GetDefaultView(ldPub.headers);
                    ((App)App.Current).testView = testView;
                    testView.Refresh();

                    if (ldPub != null)
                    {
                        
                        testSelDataGrid.ItemsSource = testView;
                        try
                        {
                            testSelDataGrid.SelectedIndex = idx;
                        }
                        catch
                        {
                            testSelDataGrid.SelectedIndex = -1;
                        }


                        testView.Filter = filterTest;

                    }

                }
                if (testView != null)
                {
                    testView.Refresh();
                }
                this.Cursor = Cursors.Arrow;
            }
        }




        private void chartDataCopy(object sender, RoutedEventArgs e)
        {

            // dataGrid3's background is made transparent before rendering, and it stays that way
            // after the copy.
            dataGrid3.Background = Brushes.Transparent;
            // grid6 is rendered at 96 dpi into a bitmap the size of its current layout, and the
            // result replaces the clipboard contents.
            var rtb = new RenderTargetBitmap(
                (int)this.grid6.ActualWidth, //width 
                (int)this.grid6.ActualHeight, //height 
                96, //dpiX 
                96, //dpiY
                PixelFormats.Pbgra32 // pixelformat 
                );
            rtb.Render(this.grid6);
            Clipboard.Clear();
            if (rtb != null)
            {
                Clipboard.SetImage(rtb);
            }

        }



        private void chartDataGrid_Click(object sender, RoutedEventArgs e)
        {

        }

        private void infoClicked(object sender, RoutedEventArgs e)
        {
            // The selected item is passed as logData, or as null when nothing is selected.
            logFileInfoWindow lFIW = new logFileInfoWindow(listBox1.SelectedItem as logData);
            lFIW.ShowDialog();
        }

        private void MenuItem_EnterLicense_clicked(object sender, RoutedEventArgs e)
        {
            // The license is installed first and then checked, so the check sees the new license.
            App.InstallLicense();
            App.checkLicense();
        }

        private void galmeTecWindow_Closed(object sender, EventArgs e)
        {
            // Closing this window ends the whole application, including any other open windows.
            Application.Current.Shutdown();
        }

        private void gageFilterTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Cursor = Cursors.Wait;
                // The view is fetched before the checks below and is then only used when both
                // combo boxes have a selection.
                gageView = (ListCollectionView)CollectionViewSource.GetDefaultView(gt);
                if (gt != null && gageFilterCB.SelectedIndex >= 0 && gageFilterACB.SelectedIndex >= 0)
                {

                    // Only the "Test Name" and "Test #" criteria filter on Return. Other choices
                    // leave the grid unchanged.
                    if (gageFilterCB.Text == "Test Name" || gageFilterCB.Text == "Test #")
                    {
                        rrDataGrid.ItemsSource = gageView;
                        gageView.Filter = filterGage;
                        gageView.Refresh();
                    }

                }
                this.Cursor = Cursors.Arrow;
            }
        }

        // test name and number filter as they are typed
        private void gageFilterTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (gt != null && gageFilterCB.SelectedIndex >= 0 && gageFilterACB.SelectedIndex >= 0)
            {
                if (gageFilterCB.Text == "Test Name" || gageFilterCB.Text == "Test #")
                {
                    gageView = (ListCollectionView)CollectionViewSource.GetDefaultView(gt);
                    rrDataGrid.ItemsSource = gageView;
                    gageView.Filter = filterGage;
                    gageView.Refresh();
                }
            }
        }


        private void MenuItem_File_Save_Click_1(object sender, RoutedEventArgs e)
        {
            // The save dialog opens only when a log is selected and takes the current colour
            // settings. Otherwise an error message is shown.
            if (listBox1.SelectedIndex >= 0)
            {
                saveAdv saveAdvWindow = new saveAdv();
                saveAdvWindow.Background = cset.backGroundColor;
                saveAdvWindow.dataGrid1.AlternatingRowBackground = cset.gridAltRowColor;
                saveAdvWindow.dataGrid1.RowBackground = cset.gridRowColor;
                saveAdvWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show("No File Selected", "Error", MessageBoxButton.OK);
            }
        }


        private void button13_Click_1(object sender, RoutedEventArgs e)
        {
            // Reuses the summary tab's focus handler to rebuild the summary.
            SummaryTab_GotFocus(sender, e);
        }

        private void _installButton_Click(object sender, RoutedEventArgs e)
        {
            // Installs a license, then updates the licence display.
            App.InstallLicense();
            UpdateLicense();
        }

        private void button14_Click_1(object sender, RoutedEventArgs e)
        {
            UpdateLicense();
        }


        private void testFilterTB_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void addUserColumnClicked(object sender, RoutedEventArgs e)
        {
            // After the modal dialog closes, a column headed "User1" is added and bound to the
            // first element of each row's uc. Each click adds another such column.
            userColumnWindow gcWindow = new userColumnWindow(gt);
            gcWindow.ShowDialog();
            DataGridTextColumn column1 = new DataGridTextColumn();
            column1.Header = "User1";
            column1.Width = 60;
            column1.Binding = new Binding("uc[0]");
            column1.HeaderStringFormat = "F3";
            rrDataGrid.Columns.Add(column1);
        }

        private void quickLimitsCheckClicked(object sender, RoutedEventArgs e)
        {
            // Opens the quick limits check as a modal dialog.
            quickCheck qc = new quickCheck();
            qc.ShowDialog();
        }

    }
}
