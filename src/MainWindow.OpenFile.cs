/*
 * Loads test-data files into the window's list of logs. openFile walks the given paths in order,
 * picks a parser from the lower-cased extension, and builds a logData whose headers hold each
 * test's number, name, units and limits together with its list of results, and whose pdata list
 * holds the parts. Tagged text logs (with results optionally in a companion file), STDF records
 * read through stdfHelper, several CSV layouts told apart by marker text, and Excel limit sheets
 * each have their own branch; session files go to openSession instead. A result points at its part
 * by a numeric index that is used as a position in pdata, and a post-processing pass uses it to
 * copy device number, bin, site and coordinates from the part into the result. Progress text and
 * the cancel flag live on bw, long loops pump the UI with DoEvents, openDlg is held true while a
 * file is parsed, and finished logs are appended to logFileData and shown in listBox1 by userName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace galmeTec
{
    public partial class MainWindow : Window
    {
    /// <summary>
    /// fileList supplies the paths to load, in order. bw receives the progress text, labels and
    /// progress bar, its cancelPressed flag is polled during long reads, and it is closed when an
    /// open or parse error stops the load. replaceLimits matters only to the tagged text parser and
    /// its split header/data form: when true, the limits parsed from the file are copied onto the
    /// log selected in listBox1 and the newly parsed log is not added to logFileData. The STDF, CSV
    /// and Excel branches do not read it.
    /// </summary>
    private void openFile(string[] fileList, busyWindow bw, bool replaceLimits)
    {
        // An error exit inside the loop uses break, which ends the whole foreach, so paths after
        // the failing one are not opened; the session branch and the CSV corrupt-value exits
        // return from the method instead. The list refresh, selection and cursor reset at the
        // bottom of the loop body run only when a pass reaches the end of that body.
        foreach (string s in fileList)           // in case we open more than 1 file at a time
        {
            // hold1 and hold2 are filled only by the transposed layout whose first cell contains
            // "test #": hold1 collects the non-empty cells of its first row, which carry the part
            // labels, and hold2 the non-empty cells of its second row, which are compared with
            // "PASS" to set each part's result. They are created anew for every path, so labels
            // never carry over from one file to the next.
            List<string> hold1 = new List<string>();
            List<string> hold2 = new List<string>();
            // The wait cursor stays until the last statement of the loop body sets the arrow back;
            // passes that leave through break or return skip that reset.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // cLine holds the current line, bStr its fields after splitting, and strMark a
            // quote-free copy used in the category and column-title loops so that cLine keeps its
            // quotes; the column-title loop needs them because it splits cLine on the quote
            // character rather than on commas.
            string cLine = null, strMark = null;
            string[] bStr = null;
            // In the tagged text formats lineMark is the integer in the first field of the current
            // line, and every scan loop there is driven by it; the CSV branch reuses it as the
            // layout code 0 to 4 chosen from marker text.
            int lineMark = 0;
            // deviceCnt supplies device numbers for part lines whose device field does not parse;
            // the post-increment hands out 0, 1, 2 and so on in the order such lines are met
            // within one file.
            int deviceCnt = 0;
            // firstHDR is changed only by the STDF parser. It stays true until the first PRR whose
            // device number is 0 or more; while it is true the forward scan of headers by test
            // number is skipped and a test number without a header creates one.
            bool firstHDR = true;
            // fileGood turns false only when the user confirms an abort and declines to keep the
            // partial data. The tagged text and STDF branches then skip adding the log, while a
            // tagged text load with replaceLimits still copies the limits it has read.
            bool fileGood = true;
            // Progress bookkeeping: fileLength is the byte length of the stream first opened,
            // lastFilePosition the stream position at the previous progress point,
            // remainedFileLength the current position, and remainingTime the fraction consumed so
            // far, position divided by length. For a 1,000,000-byte file read up to position
            // 250,000 the fraction is 0.25. The elapsed-time pair accumulates byte deltas, not
            // times.
            double fileLength = 0;
            double elapsedTimeAverage = 0;
            double elapsedTimeCumulative = 0;
            double lastFilePosition = 0;
            double remainedFileLength = 0;
            double remainingTime = 0;
            // progStep is the next fraction at which the progress labels are refreshed; it is
            // recomputed for every part from the number of refreshes already made.
            double progStep = 0;
            // tDataGrid is cleared before each path is parsed.
            tDataGrid.Clear();
            logData tempLogFile = new logData();    // new object to store the data for this file and populate it
            allData tempAllData = new allData();

            openDlg = true;                         // set open dlg flag to supress part of the selection update
            // A null entry in fileList parses nothing but still reaches the list refresh and
            // selection at the end of the pass.
            if (s != null)
            {
                string ext = System.IO.Path.GetExtension(s).ToLower();          // Figure out the file type by dot extension.  Will need to ajdust with text mode to support other types
                // fileType defaults to 0, so an extension not matched below is parsed as a tagged
                // text log. The comparisons run on the lower-cased extension, so ".LOG" and
                // ".Stdf" match as well.
                int fileType = 0;

                // Extension to branch: .log gives 0 and .$h$ gives 2, and both use the tagged text
                // parser (2 reads its results from a companion file); .std_1, .stdf and .std give
                // 1 for the STDF reader; .vfs gives 3 and goes to openSession; .csv gives 4 for
                // the CSV layouts; .xlsx gives 6 for the Excel limit reader; .rs3 gives 5.
                if (ext == ".log") // ETS88 Log File
                    fileType = 0;
                else if (ext == ".std_1") // STDF file (managed code components) --- .7z = from Map Server download
                    fileType = 1;
                else if (ext == ".stdf") // STDF file (managed code components)
                    fileType = 1;
                else if (ext == ".std") // STDF file (managed code components)
                    fileType = 1;
                else if (ext == ".$h$") // ETS88 Datalog & limits --- .7z = from Map Server download
                    fileType = 2;
                else if (ext == ".vfs") // GalmeTec Session file --- internal dump, native code
                {
                    // The session path returns before the log counters below are advanced, so a
                    // .vfs file leaves logFileIndex as it was, and openDlg is cleared here because
                    // the usual clearing points are never reached. Returning also ends the call
                    // for any paths still waiting in fileList.
                    fileType = 3;
                    openSession(s);
                    openDlg = false;
                    return;         // we can complete the load of the new file and then skip the rest of the load stuff
                }
                else if (ext == ".csv")                // Excel file saved as comma separated
                    fileType = 4;
                else if (ext == ".rs3") // ETS88 Datalog & limits - new (3/2017) "rs3" file.  This is just a renamed compressed $h$  --- .rs3 = from Map Server download
                    fileType = 5;
                else if (ext == ".xlsx")                // new MS office open XML spec 2012 forward.  No more .xls file support.
                    fileType = 6;

                // Advance the log counters: the previous index moves to logFileLastIndex, and the
                // new value becomes logFileIndex, logFileCurrentIndex and the log's id. Starting
                // from logFileIndex 3, the last index becomes 3 and the new log gets id 4. This
                // happens before the file is opened, so a file that then fails to open or parse
                // still uses up an id.
                logFileLastIndex = logFileIndex;
                logFileIndex++;
                logFileCurrentIndex = logFileIndex;
                // logFileName is only the name part of the path; the full path is stored in
                // logFilePath, and the name is also appended to bw's second rich text box so the
                // user sees which file is loading.
                tempLogFile.logFileName = System.IO.Path.GetFileName(s);         // get filename from open path
                tempLogFile.id = logFileIndex;
                bw.richTextBox2.AppendText(System.IO.Path.GetFileName(tempLogFile.logFileName));
                // fileFormat is set only for the .log (0) and STDF (1) types; every other type
                // leaves whatever value logData starts with.
                if (fileType == 0)
                    tempLogFile.fileFormat = 0;
                else if (fileType == 1)
                    tempLogFile.fileFormat = 1;
                tempLogFile.logFilePath = s;         // get filename from open path
                if (fileType == 3)          // openning a session file is totally different
                    openSession(s);
                else
                {
                    // Tagged text path. Every line starts with an integer tag in field 0 and the
                    // reader moves forward only: the opening line (which, when tagged 120, carries
                    // general information), then 140 category lines, 145 column titles, 10 test
                    // headers, and finally runs of 100 result lines each closed by a 130 part
                    // line. For the .$h$ form the header part comes from the .$h$ file and
                    // everything from the first 100 line on from the companion data file.
                    if (fileType == 0 || fileType == 2)
                    {
                        System.IO.FileStream fs;        // when limits only are loaded, partial buffer is dumped, requires readwrite instead of read
                        // A .log file is opened read-only with the constructor's default sharing,
                        // which lets others read but not write, so the open fails while another
                        // process holds the file for writing; the message shows the exception
                        // text, bw is closed and break leaves the file loop.
                        if (fileType == 0) { 
                            try  { 
                                fs = new System.IO.FileStream(s, System.IO.FileMode.Open, System.IO.FileAccess.Read); 
                            } 
                            catch (Exception ex) { 
                                System.Windows.MessageBox.Show(ex.Message, "File Error", MessageBoxButton.OK); 
                                bw.Close(); 
                                openDlg = false; 
                                break; 
                            }
                        }
                        else { 
                            try { 
                                // The .$h$ header file is opened with FileShare.ReadWrite so it
                                // can be read even while another process still has it open for
                                // writing.
                                fs = new System.IO.FileStream(s, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite); 
                            } 
                            catch (Exception ex) { 
                                System.Windows.MessageBox.Show(ex.Message, "File Error", MessageBoxButton.OK);
                                bw.Close();
                                openDlg = false;
                                break;
                            }
                        }
                        // The reader wraps fs directly, so fs.Position reports how far the
                        // reader's buffer has read ahead rather than the line just parsed; the
                        // progress figures below are therefore approximate and move in
                        // buffer-sized steps.
                        System.IO.StreamReader file = new System.IO.StreamReader(fs);

                        // fileLength is reset to 0 for every path, so this always takes the length
                        // of the stream opened here.
                        if (fileLength < 1)
                            fileLength = fs.Length;

                        // read the file and build the lists
                        cLine = file.ReadLine() ?? "";
                        // All double quotes are removed before splitting, so "12","Vdd" and 12,Vdd
                        // give the same fields; a comma inside a quoted value still splits it into
                        // two fields.
                        cLine = cLine.Replace("\"", "");
                        bStr = cLine.Split(',');
                        try {
                            // The opening line must start with an integer. An empty file yields ""
                            // through the null-coalescing read and fails here as well, which shows
                            // the corrupt-file message, closes bw and leaves the file loop with
                            // break.
                            lineMark = Convert.ToInt32(bStr[0]);        // check the file has a valid opening line
                        } catch
                        {
                            System.Windows.MessageBox.Show("Invalid file type or file corrupted.", "File Error", MessageBoxButton.OK);
                            bw.Close();
                            openDlg = false;
                            break;
                        }

                        if (lineMark == 120) // Eagle (ETS) datalog general information (testStation, lotID etc)
                        {
                            // Fields of the 120 line by position: 2 platform, 3 maximum site count
                            // (1 when it is not an integer), 5 lot, 6 sub-lot, 7 operator, 8
                            // station, 9 utility version, 10 file format revision; fields 1 and 4
                            // are not read. The platform is shown on bw's label3 straight away,
                            // before the rest of the file is read.
                            if ((bStr[2] != null))              // Test Platform
                                tempLogFile.testPlatform = bStr[2];
                            else
                                tempLogFile.testPlatform = "<not specified>";
                            bw.label3.Content = "Test Platform : " + tempLogFile.testPlatform;
                            if ((bStr[3] != null))               // max number of sites on tester
                            {
                                try {
                                    tempLogFile.max_sites = Convert.ToInt32(bStr[3]);
                                } catch {
                                    tempLogFile.max_sites = 1;
                                }
                            } else
                                tempLogFile.max_sites = 1;
                            if ((bStr[5] != null))               // lot number 
                                tempLogFile.lotID = bStr[5];
                            else
                                tempLogFile.lotID = "<not specified>";
                            if ((bStr[6] != null))               // sub-lot number
                                tempLogFile.subLotID = bStr[6];
                            else
                                tempLogFile.subLotID = "<not specified>";
                            if ((bStr[7] != null))               // operator name
                                tempLogFile.operatorName = bStr[7];
                            else
                                tempLogFile.operatorName = string.Empty;
                            tempLogFile.testStation = bStr[8];            // tester name
                            tempLogFile.utilVersion = bStr[9];           // ETS util version
                            tempLogFile.fileFormatRevision = bStr[10];   // Veiw Log fileversion spec
                        }
                        // Skip forward to the first 140 line. No try surrounds this conversion, so
                        // a line whose first field is not an integer throws out of openFile.
                        // Without any 140 line the loop ends at end of file with cLine null, and
                        // the following scans that test cLine fall straight through.
                        do {
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            cLine = cLine.Replace("\"", "");
                            bStr = cLine.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                            if (lineMark == 140)
                                break;
                        } while (cLine != null);

                        //skip outer label tags and process line tags 
                        while (lineMark == 140 && cLine != null)
                        {
                            // Field 1 of a 140 line selects the category: 1 carries the program
                            // name (field 2), revision (4), origination date (5) and date (6); 2
                            // the limit file name (2) and date (6); 3 the vector file name (2) and
                            // date (6). Each field has its own try so a short line fills what it
                            // has: missing category 1 fields become "<NOT SPECIFIED>", missing
                            // category 2 and 3 fields stay unset, and other category numbers are
                            // passed over.
                            int catMark = Convert.ToInt32(bStr[1]);
                            if (catMark == 1)               // all the file content is sorted by category for ease of parsing by the player
                            {
                                try {
                                    tempLogFile.testName = bStr[2];
                                }
                                catch { tempLogFile.testName = "<NOT SPECIFIED>"; }
                                try { 
                                    tempLogFile.testRevision = bStr[4]; 
                                }
                                catch { tempLogFile.testRevision = "<NOT SPECIFIED>"; }
                                try { 
                                    tempLogFile.testOriginationDate = bStr[5]; 
                                } 
                                catch { tempLogFile.testOriginationDate = "<NOT SPECIFIED>"; }

                                try { 
                                    tempLogFile.date = bStr[6]; 
                                } catch  { 
                                    tempLogFile.date = "<NOT SPECIFIED>"; 
                                }
                                // Only a category 1 line updates bw: the test name goes into its
                                // first rich text box and the date into label5.
                                bw.richTextBox1.AppendText(tempLogFile.testName);
                                bw.label5.Content = "Date : " + tempLogFile.date;
                            } else if (catMark == 2) {
                                try {
                                    tempLogFile.limitFileName = bStr[2];
                                } catch { };
                                try {
                                    tempLogFile.limitFileDate = bStr[6];
                                } catch { };
                            } else if (catMark == 3) {
                                try {
                                    tempLogFile.vecFileName = bStr[2];
                                } catch { };
                                try {
                                    tempLogFile.vecFileDate = bStr[6];
                                } catch { };
                            }
                            // The next line is split from strMark, a quote-free copy, so cLine
                            // keeps its quotes for the column-title loop that follows; end of file
                            // leaves this loop with lineMark still 140.
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            strMark = cLine;
                            strMark = strMark.Replace("\"", "");
                            bStr = strMark.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                        }

                        //capture headers for csv
                        while (lineMark == 145 && cLine != null)
                        {
                            // Splitting the raw line on the quote character makes element 1 the
                            // text inside the first pair of quotes: 145,"Vdd Leak","uA" splits
                            // into "145,", "Vdd Leak", ",", "uA" and "", and "Vdd Leak" is
                            // appended to logHeaders. The following lines are split from a
                            // quote-free copy again so their tag can be read.
                            bStr = cLine.Split('"');
                            tempLogFile.logHeaders.Add(bStr[1]);
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            strMark = cLine;
                            strMark = strMark.Replace("\"", "");
                            bStr = strMark.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                        }

                        //seek first test header line [010]
                        while (lineMark != 10 && cLine != null)
                        {
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            cLine = cLine.Replace("\"", "");
                            bStr = cLine.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                        }
                        int hdrCount = 0;
                        // Each 10 line defines one test: field 1 test number, 2 decimal places (0
                        // when not an integer), 3 upper and 4 lower limit, 5 units, 6 name. The
                        // loop runs while consecutive lines carry tag 10; the first other tag ends
                        // it, and end of file breaks out with the last header already stored.
                        while (lineMark == 10)
                        {
                            headerData tempHdr = new headerData();
                            tempHdr.tnum = bStr[1];
                            try {
                                tempHdr.numDecimals = Convert.ToInt16(bStr[2]);
                            } catch {
                                tempHdr.numDecimals =0;
                            }
                            // An upper limit of "∞", or one that does not parse, becomes
                            // Single.MaxValue, and a lower one Single.MinValue, so range tests
                            // later treat that side as open; both are held in double fields.
                            if (bStr[3] != "∞")
                            {
                                try
                                {
                                    tempHdr.ulim = Convert.ToDouble(bStr[3]);
                                }
                                catch { tempHdr.ulim = Single.MaxValue; }
                            }
                            else
                                tempHdr.ulim = Single.MaxValue;
                            if (bStr[4] != "∞")
                            {
                                try
                                {
                                    tempHdr.llim = Convert.ToDouble(bStr[4]);
                                }
                                catch { tempHdr.llim = Single.MinValue; }
                            }
                            else
                                tempHdr.llim = Single.MinValue;

                            // The ft, qc and vr limit pairs all start as copies of the file's
                            // limits; the limit-replacement path and the Excel path later
                            // overwrite all four pairs together.
                            tempHdr.ftLow = tempHdr.llim;
                            tempHdr.ftHi = tempHdr.ulim;
                            tempHdr.qcLow = tempHdr.llim;
                            tempHdr.qcHi = tempHdr.ulim;
                            tempHdr.vrHi = tempHdr.ulim;
                            tempHdr.vrLo = tempHdr.llim;

                            tempHdr.units = bStr[5];
                            tempHdr.tName = bStr[6];

                            // tDesc joins number and name, e.g. test 1200 named Vdd_leak gives
                            // "1200 : Vdd_leak".
                            tempHdr.tDesc = bStr[1] + " : " + bStr[6];
                            tempHdr.filtered = false;
                            // index counts every 10 line, dropped duplicates included, so it can
                            // run ahead of the header's list position: for test numbers 5, 6, 6, 7
                            // the stored headers get index 0, 1 and 3. The result matching below
                            // works by list position and tnum, not by this index.
                            tempHdr.index = hdrCount;
                            // A repeated test number keeps only the first header. The scan runs
                            // over every header stored so far, so header loading grows with the
                            // square of the header count.
                            bool found = false;
                            foreach (headerData cloneHDR in tempLogFile.headers)
                            {
                                if (cloneHDR.tnum == tempHdr.tnum)
                                    found = true;   // we need to ignore the additional headers that have a similar name but from
                                // a parse or smybol step within the test header.  Only find name match for new headers.
                            }
                            if (!found)
                                tempLogFile.headers.Add(tempHdr);

                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            cLine = cLine.Replace("\"", "");
                            bStr = cLine.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                            hdrCount++;
                        } // while
                        // wl joins the temp folder with a random name; it is the file deleted
                        // after a .$h$ load.
                        string wd = System.IO.Path.GetTempPath();
                        string wl = wd + System.IO.Path.GetRandomFileName();

                        // For the .$h$ form the results live in a companion file: the header
                        // reader is closed (closing fs with it) and the path with every "$h$"
                        // replaced by "$d$" is opened, e.g. D:\lots\L1.$h$ becomes D:\lots\L1.$d$.
                        // fs is reassigned, so the progress positions below follow the data file.
                        if (fileType == 2)
                        {
                            file.Close();
                            string fileNew;
                            fileNew = s;
                            fileNew = fileNew.Replace("$h$", "$d$");
                            fs = new System.IO.FileStream(fileNew, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                            file = new System.IO.StreamReader(fs);

                            // An empty data file makes ReadLine return null, the Replace call
                            // throws, and the catch leaves cLine null so the scan for result lines
                            // below does nothing; a first field that is not an integer sets
                            // lineMark to -1 so that scan keeps reading.
                            cLine = file.ReadLine();
                            try {
                                cLine = cLine.Replace("\"", "");
                                bStr = cLine.Split(',');
                            } catch {
                                cLine = null;
                            }
                            try
                            {
                                lineMark = Convert.ToInt32(bStr[0]);
                            }
                            catch
                            {
                                lineMark = -1;
                            }
                        }

                        // Advance to the first 100 line. A tag that does not parse is ignored and
                        // lineMark keeps its previous value, so the loop simply goes on; at end of
                        // file lineMark holds some other tag and the result loop does not run.
                        while (lineMark != 100 && cLine != null)         // scroll to the next line mark indicating part data
                        {
                            cLine = file.ReadLine();
                            if (cLine != null)
                            {
                                cLine = cLine.Replace("\"", "");
                                bStr = cLine.Split(',');
                                try {
                                    lineMark = Convert.ToInt32(bStr[0]);       // line one indicates the logfile not from ETS so no results data.  maybe add limits.
                                } catch {
                                }
                            }
                        }

                        // loopCnt counts the parts closed by a 130 line and is the index every
                        // result of the current part carries. Since exactly one pdata entry is
                        // appended per counted part, pdata[loopCnt] ends up as that part's entry.
                        // lastLoopCnt counts progress refreshes and sets the 4% step below.
                        uint loopCnt = 0;
                        uint lastLoopCnt = 0;
                        // passCount and failCount tally 130 lines whose result field is exactly P
                        // or F; any other value counts toward neither, though the part is still
                        // counted in loopCnt.
                        int passCount = 0;
                        int failCount = 0;

                        // One pass per part. Result lines carry tag 100 (field 1 test number, 3
                        // pass/fail text, 4 value), a 130 line closes the part, and the 100 line
                        // that starts the pass is itself the part's first result.
                        while (lineMark == 100)
                        {
                            // Cancel is checked once per part, before its lines are read.
                            // Answering no to the first question clears the flag and goes on; yes
                            // then yes keeps the parts read so far, and yes then no marks the file
                            // bad. Either yes leaves the result loop with break.
                            if (bw.cancelPressed)
                            {
                                if (MessageBox.Show("Do You Want to Abort File Load?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    if (MessageBox.Show("Do You Want to use parially loaded file?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        fileGood = true;
                                        break;
                                    }
                                    else
                                    {
                                        fileGood = false;
                                        break;
                                    }
                                }
                                else
                                    bw.cancelPressed = false;
                            }
                            // tCount is a position in tempLogFile.headers and restarts at 0 for
                            // every pass, so each part's results are matched from the first header
                            // forward.
                            partData tempParts = new partData();
                            int tCount = 0;
                            // Results are matched in header order: the scan moves tCount forward
                            // to the header whose tnum equals field 1, stores the result there and
                            // reads the next line, and tCount then steps past it. With headers 10,
                            // 20, 30 and results 10 and 30, storage goes to positions 0 and 2. A
                            // test number behind tCount, or unknown, runs tCount off the end and
                            // the pass stops without a 130 line; the next line starts a new pass
                            // with the same loopCnt, so its results still belong to the same part.
                            while (lineMark != 130)
                            {
                                testData3 tempTest = new testData3();

                                if (tCount >= tempLogFile.headers.Count())
                                    break;
                                while (bStr[1] != tempLogFile.headers[tCount].tnum) // track down the correct header for the specific test number
                                {   // doing so ensures that all results fit the correct header regardless of timing and order of header and part lines
                                    tCount++;
                                    if (tCount >= tempLogFile.headers.Count())
                                        break;
                                }

                                // The result is tied to its part through loopCnt, which becomes
                                // the part's pdata position once the closing 130 line is read.
                                tempTest.index = loopCnt;
                                tempTest.testResult = bStr[3];

                                double tValue = 0;
                                // A value that does not parse becomes NaN; NaN fails both range
                                // comparisons below and lands in the last branch, so it is stored
                                // as minValue and flagged when filterOverange is set.
                                try { tValue = Convert.ToDouble(bStr[4]); } catch { tValue = Double.NaN; };

                                tempTest.testFiltered = false;
                                // Values are clamped into the minValue to maxValue window: with
                                // maxValue 1e6 a reading of 2.5e7 is stored as 1e6, and
                                // filterOverange also flags it so it can be hidden. An in-range
                                // value is converted again from the field text to float.
                                if (tValue <= maxValue && tValue >= minValue)
                                    tempTest.value = Convert.ToSingle(bStr[4]);
                                else if (tValue > maxValue)
                                {
                                    tempTest.value = Convert.ToSingle(maxValue);
                                    if (filterOverange)
                                        tempTest.testFiltered = true;
                                }
                                else
                                {
                                    tempTest.value = Convert.ToSingle(minValue);
                                    if (filterOverange)
                                        tempTest.testFiltered = true;
                                }
                                // tnum is a field of the window, not a local, so the last test
                                // number read stays set after the load.
                                tnum = bStr[1];
                                // The try covers the store and the read of the next line. At end
                                // of file ReadLine returns null, Replace throws and the exception
                                // is swallowed, leaving the previous fields in bStr; tCount then
                                // runs off the end of the headers, the pass stops, and the read
                                // that follows a pass returns null and ends the result loop.
                                try
                                {
                                    if (tCount < tempLogFile.headers.Count())
                                    {
                                        if (tnum == tempLogFile.headers[tCount].tnum)
                                        {
                                            tempLogFile.headers[tCount].testdata.Add(tempTest);
                                            cLine = file.ReadLine();
                                            cLine = cLine.Replace("\"", "");
                                            bStr = cLine.Split(',');
                                            lineMark = Convert.ToInt32(bStr[0]);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                tCount++;
                            }

                            // Part line fields by position: 1 site (0 when not a number), 2 date
                            // text, 3 device number, 4 result P or F, 5 and 6 x and y coordinates
                            // (0 when empty or not a number), 7 bin (999 when not a number). The
                            // date is read without a try, so the line must reach field 2.
                            if (lineMark == 130)
                            {
                                try { tempParts.site = Convert.ToInt16(bStr[1]); } catch { tempParts.site = 0; }
                                // A device number that does not parse takes deviceCnt, so parts
                                // without usable numbers are numbered 0, 1, 2 in the order they
                                // appear.
                                try { tempParts.deviceNum = Convert.ToInt32(bStr[3]); } catch { tempParts.deviceNum = deviceCnt++; }
                                tempParts.date = bStr[2];
                                try { tempParts.bin = Convert.ToInt16(bStr[7]); }
                                catch { tempParts.bin = 999; }
                                try { tempParts.result = bStr[4]; }
                                catch { tempParts.result = ""; }
                                string result = " ";
                                // result is only the display word for resultSummary: "P" gives
                                // PASS and counts a pass, "F" gives FAIL and counts a fail,
                                // anything else leaves a single space and counts neither.
                                if (tempParts.result == "P") { result = "PASS"; passCount++; }
                                else if (tempParts.result == "F") { result = "FAIL"; failCount++; }
                                if (bStr[5] != "")
                                {
                                    try
                                    {
                                        tempParts.x_coord = Convert.ToInt16(bStr[5]);
                                    }
                                    catch (Exception) { tempParts.x_coord = 0; } 
                                }
                                else
                                    tempParts.x_coord = 0;
                                if (bStr[6] != "")
                                {
                                    try
                                    {
                                        tempParts.y_coord = Convert.ToInt16(bStr[6]);
                                    }
                                    catch (Exception) { tempParts.y_coord = 0; }
                                }
                                else
                                    tempParts.y_coord = 0;
                                // resultSummary reads like "17  :  PASS  Bin : 1" for device 17
                                // passing in bin 1.
                                tempParts.resultSummary = tempParts.deviceNum + "  :  " + result + "  Bin : " + tempParts.bin;
                                tempParts.filtered = false;
                                tempParts.index = loopCnt;
                                // The part is appended at position loopCnt, which matches the
                                // index its results were given.
                                tempLogFile.pdata.Add(tempParts);
                                // Progress: the byte delta since the last part is added up, and
                                // remainingTime becomes the fraction of fs consumed, so
                                // fs.Position 300,000 in a 1,200,000-byte file gives 0.25;
                                // lastFilePosition then moves up for the next delta.
                                elapsedTimeCumulative = elapsedTimeCumulative + fs.Position - lastFilePosition;
                                elapsedTimeAverage = elapsedTimeCumulative / (lastLoopCnt + 1);
                                remainedFileLength = fs.Position;
                                remainingTime = remainedFileLength / fileLength;
                                lastFilePosition = fs.Position;

                                // The bar is set up on the first part and spans the file's byte
                                // length, so the stream position can be fed to it directly.
                                if (loopCnt == 0)
                                {
                                    bw.label11.Visibility = System.Windows.Visibility.Visible;
                                    bw.progressBar1.Value = 0;
                                    bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                                    bw.progressBar1.Minimum = 0;
                                    bw.progressBar1.Maximum = fileLength;
                                }

                                // Refreshes are spaced at 4% of the file: progStep is (refreshes
                                // so far + 1) / 25, so after 3 refreshes the next comes once the
                                // fraction reaches 0.16. While no step has been passed lastLoopCnt
                                // is 0 and every part refreshes; a refresh made only for that
                                // reason does not advance the count, and a jump past several steps
                                // is caught up one refresh per part.
                                progStep = (((double)lastLoopCnt) + 1) / 25;
                                if ((remainingTime >= progStep) || (lastLoopCnt == 0))
                                {
                                    double yieldPer;
                                    // Yield divides by loopCnt + 1 because loopCnt has not yet
                                    // been incremented for this part: 45 passes after 50 parts
                                    // gives 45 / 50 * 100 = 90. The G3 format keeps three
                                    // significant digits, so 87.46 shows as 87.5.
                                    yieldPer = (double)passCount / ((double)loopCnt + 1) * 100;
                                    string yieldStr = "Yield : ";
                                    yieldStr = yieldStr + string.Format("{0:G3}", yieldPer);
                                    bw.label6.Content = "Parts Processed : " + (loopCnt + 1);
                                    bw.label1.Content = "Passing Parts : " + passCount;
                                    bw.label7.Content = "Failing Parts : " + failCount;
                                    bw.label8.Content = yieldStr;
                                    bw.label9.Content = "Number of Tests : " + tempLogFile.headers.Count;
                                    bw.label11.Content = "File Progress";
                                    bw.progressBar1.Value = remainedFileLength;
                                    // DoEvents pumps pending window messages so the labels repaint
                                    // and the cancel flag checked at the top of the part loop can
                                    // change during the read.
                                    System.Windows.Forms.Application.DoEvents();
                                    if (remainingTime >= progStep)
                                        lastLoopCnt++;
                                } // if progStep
                                loopCnt++;  // track the device count as you go
                            } // if linemarker 130

                            // After a pass, any tag other than 100 ends the result loop, and end
                            // of file ends it through the null check.
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            cLine = cLine.Replace("\"", "");
                            bStr = cLine.Split(',');
                            lineMark = Convert.ToInt32(bStr[0]);
                        }
                        openDlg = false;
                        System.Windows.Forms.Application.DoEvents();
                        // A good load that is not a limit replacement is published: userName falls
                        // back to the file name, the log is appended to logFileData, the list is
                        // rebound to that collection with userName as the display member, and
                        // Items.Refresh makes it show the new entry.
                        if (fileGood && !replaceLimits)
                        {
                            if (tempLogFile.userName == null)
                                tempLogFile.userName = tempLogFile.logFileName;
                            logFileData.Add(tempLogFile);
                            listBox1.ItemsSource = logFileData;
                            listBox1.DisplayMemberPath = "userName";
                            listBox1.Items.Refresh();
                            bw.label11.Visibility = System.Windows.Visibility.Visible;
                            bw.progressBar1.Value = 0;
                            bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                            // Post-processing reuses the bar with one step per header. tp10 counts
                            // 1 to 11 and then resets to 0, so the bar and DoEvents are updated on
                            // headers 0, 11, 22 and so on, keeping the message pump cheap on files
                            // with many tests.
                            int maxprog = tempLogFile.headers.Count;
                            bw.progressBar1.Minimum = 0;
                            bw.progressBar1.Maximum = maxprog;
                            bw.label11.Content = "Post Processing";
                            logData tempLog = tempLogFile;
                            int tpcnt = 0;
                            int tp10 = 0;
                            foreach (headerData tempHeader in tempLog.headers)
                            {
                                tp10++;
                                if (tp10 == 1)
                                {
                                    bw.progressBar1.Value = tpcnt;
                                    System.Windows.Forms.Application.DoEvents();
                                }
                                else if (tp10 > 10)
                                    tp10 = 0;
                                // Each result copies its part's device number, bin, filter state,
                                // result, site, head and coordinates from pdata at the result's
                                // index and bumps that part's tCount. The bounds check skips
                                // results that point past the end of pdata, such as those of a
                                // part whose closing 130 line never came.
                                foreach (testData3 tempTest in tempHeader.testdata)
                                {
                                    if (tempTest.index < tempLog.pdata.Count)
                                    {
                                        tempLog.pdata[(int)tempTest.index].tCount++;         // used to filter parts without any tests due to filter, etc
                                        tempTest.deviceNumber = tempLog.pdata[(int)tempTest.index].deviceNum;
                                        tempTest.bin = tempLog.pdata[(int)tempTest.index].bin;
                                        tempTest.partFiltered = tempLog.pdata[(int)tempTest.index].filtered;
                                        tempTest.partResult = tempLog.pdata[(int)tempTest.index].result;
                                        tempTest.site = tempLog.pdata[(int)tempTest.index].site;
                                        tempTest.head = tempLog.pdata[(int)tempTest.index].head;
                                        tempTest.xCoord = tempLog.pdata[(int)tempTest.index].x_coord;
                                        tempTest.yCoord = tempLog.pdata[(int)tempTest.index].y_coord;
                                    }
                                }
                                tpcnt++;
                            }
                        }
                        else if (replaceLimits) {
                            // Limit replacement: every header of the log selected in listBox1 is
                            // compared with every newly parsed header by tnum, and on a match all
                            // eight limit fields are copied across. Because duplicate test numbers
                            // were dropped while parsing, each old header finds at most one match;
                            // a test number absent from the new file keeps its old limits, and the
                            // new file's results are discarded.
                            logData tempOldLog = (logData)listBox1.SelectedItem;
                            logData tempNewLog = tempLogFile;
                            int loopBegin = 0;
                            int tp10n = 0;

                            // tp10n limits the bar update and DoEvents to every eleventh header,
                            // as in post-processing; loopBegin is the count of headers done, fed
                            // to the bar.
                            foreach (headerData tempOldHeader in tempOldLog.headers)
                            {
                                tp10n++;
                                if (tp10n == 1)
                                {
                                    bw.progressBar1.Value = loopBegin;
                                    System.Windows.Forms.Application.DoEvents();
                                }
                                else if (tp10n > 10)
                                    tp10n = 0;
                                foreach (headerData tempNewHeader in tempNewLog.headers)
                                {
                                    if (tempNewHeader.tnum == tempOldHeader.tnum)
                                    {
                                        tempOldHeader.ulim = tempNewHeader.ulim;
                                        tempOldHeader.llim = tempNewHeader.llim;
                                        tempOldHeader.qcHi = tempNewHeader.qcHi;
                                        tempOldHeader.qcLow = tempNewHeader.qcLow;
                                        tempOldHeader.ftHi = tempNewHeader.ftHi;
                                        tempOldHeader.ftLow = tempNewHeader.ftLow;
                                        tempOldHeader.vrHi = tempNewHeader.vrHi;
                                        tempOldHeader.vrLo = tempNewHeader.vrLo;
                                    }
                                }
                                loopBegin++;
                            }
                            // The selected log's headers were changed in place, so only a refresh
                            // is needed; no new entry is added.
                            listBox1.Items.Refresh();
                        }
                        // A forced full collection after parsing reclaims the many temporary line
                        // strings and split arrays made while reading.
                        System.GC.Collect();
                        // Closing the reader also closes fs, which for the .$h$ form is the data
                        // file stream, the header stream having been closed earlier; the temp name
                        // is then deleted with any error ignored.
                        file.Close();
                        if (fileType == 2)
                            try { File.Delete(wl); } catch (Exception) { }
                    }
                    else if (fileType == 1)
                    {
                        //STDF File type
                        uint countStat = 0;
                        // Opening with only a FileMode requests read and write access by the
                        // FileStream defaults, so the file must be writable for the load to start.
                        System.IO.FileStream stdf_file = new System.IO.FileStream(s, System.IO.FileMode.Open);
                        // stdfHelper reads records from stdf_file one at a time through
                        // get_record; record_type says which member of the returned stdf_record
                        // the switch below reads.
                        stdfHelper stdf = new stdfHelper(stdf_file);

                        bool doSites = false;
                        int stackPos = 0;

                        if (fileLength < 1)
                            fileLength = stdf_file.Length;

                        // The first record is read before the loop and only its far member is
                        // used: stdf_ver and cpu_type are copied, and parsing goes on only when
                        // stdf_ver is above 3; otherwise a message is shown and nothing is added.
                        stdf_record stdf_rec = stdf.get_record();
                        tempLogFile.far_rec.stdf_ver = stdf_rec.far.stdf_ver;
                        tempLogFile.far_rec.cpu_type = stdf_rec.far.cpu_type;
                        if (stdf_rec.far.stdf_ver > 3)  // do not use .7z file extention.  Way to slow
                        {
                            // uid is the position in tempLogFile.headers of the header for the
                            // current test record. It carries over from record to record, so a
                            // file whose tests come in the same order for every part is matched
                            // with a short forward scan instead of a full search.
                            int uid = 0;
                            // loopCnt is the pdata position of the first part in the current group
                            // of parts tested together; stacker counts the parts stored since that
                            // group began, and stackPos is the site number of the group's first
                            // test record. A part index is loopCnt + site - stackPos: with sites 1
                            // to 4 and stackPos 1, site 3 in the first group gets 0 + 3 - 1 = 2,
                            // and after those four parts the next group starts at loopCnt 4, so
                            // site 3 then gets 6.
                            int loopCnt = 0;
                            int failCount = 0;
                            int passCount = 0;
                            // pCount limits the progress display to stored parts 0, 201, 402 and
                            // so on: it triggers at 0, counts up after each stored part and wraps
                            // to 0 once it passes 200.
                            int pCount = 0;
                            int stacker = 0;
                            // stopTrying is true while the next test record must open a new group:
                            // it starts true, every PRR sets it again, and the first PTR, MPR or
                            // FTR after that folds stacker into loopCnt, clears stacker and
                            // records stackPos. It also gates the cancel prompt, so the question
                            // is asked at most once per group.
                            bool stopTrying = true;
                            // abortLoad is set when the user confirms an abort inside a PTR or
                            // MPR. The break there leaves only the switch, so the flag ends the
                            // read loop at the top of the next pass, and the record that was being
                            // handled is skipped.
                            bool abortLoad = false;

                            do
                            {
                                if (abortLoad)
                                {
                                    abortLoad = false;
                                    break;
                                }
                                // Every pass reads one record; kinds that no case below lists are
                                // read and ignored.
                                stdf_rec = stdf.get_record();
                                double res_scale;
                                bool addHDR, addHEAD, dropHeader, doingMPR, addTest, GoPastalarmFlags, ignoreThis;
                                switch (stdf_rec.record_type)
                                {
                                    // MIR fields fill the log's descriptive data (platform,
                                    // station, lot, sub-lot, limit file, date, program name and
                                    // revision, operator, executive name and version),
                                    // fileFormatRevision is cleared, and the whole record is
                                    // passed to mir_rec.copy.
                                    case 2: // MIR
                                        tempLogFile.testPlatform = stdf_rec.mir.tester_type;
                                        tempLogFile.testStation = stdf_rec.mir.node_name;
                                        tempLogFile.fileFormatRevision = "";
                                        tempLogFile.lotID = stdf_rec.mir.lot_id;
                                        tempLogFile.subLotID = stdf_rec.mir.sublot_id;
                                        tempLogFile.limitFileName = stdf_rec.mir.aux_file;
                                        tempLogFile.date = stdf_rec.mir.date_code;
                                        tempLogFile.testStation = stdf_rec.mir.node_name;
                                        tempLogFile.utilName = stdf_rec.mir.exec_type;
                                        tempLogFile.utilVersion = stdf_rec.mir.exec_ver;
                                        tempLogFile.operatorName = stdf_rec.mir.operator_name;
                                        tempLogFile.testName = stdf_rec.mir.job_name;
                                        tempLogFile.testRevision = stdf_rec.mir.job_rev;
                                        tempLogFile.mir_rec.copy(stdf_rec.mir);
                                        break;
                                    // PIR site numbers are collected until the first PTR or MPR
                                    // finds a non-empty site list and sets doSites; from then on
                                    // no sites are added, so the list holds the sites announced
                                    // before the first test result. Site numbers of 255 and above
                                    // are left out.
                                    case 15: // PIR
                                        if (!doSites)
                                        {
                                            if (stdf_rec.pir.site_num < 255)
                                                tempLogFile.sites.Add(stdf_rec.pir.site_num);
                                        }
                                        break;
                                    case 1: // Record Trailer
                                        stdf_rec.valid = true;
                                        break;
                                    // PTR handling, in order: open a new group if a PRR came last,
                                    // locate or plan the header for the test number, decide from
                                    // test_flag whether the value is kept, build a header when one
                                    // is planned, then scale the value and store it under the
                                    // header at uid.
                                    case 18: //PTR
                                        // addHDR, dropHeader and doingMPR keep these values along
                                        // the whole PTR path, so a header that meets the drop
                                        // condition is always dropped rather than added as
                                        // filtered, and addTest alone decides whether a result is
                                        // stored.
                                        addHDR = false; addHEAD = false; dropHeader = true; doingMPR = false;
                                        if (tempLogFile.sites.Count > 0)
                                            doSites = true;
                                        if (stopTrying)
                                        {
                                            if (bw.cancelPressed)
                                            {
                                                if (MessageBox.Show("Do You Want to Abort File Load?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                                {
                                                    abortLoad = true;
                                                    if (MessageBox.Show("Do You Want to use parially loaded file?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                                    {
                                                        fileGood = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        fileGood = false;
                                                        break;
                                                    }
                                                }
                                                else
                                                    bw.cancelPressed = false;
                                            }
                                            // Open a new group: the parts stored in the previous
                                            // group move loopCnt forward and this record's site
                                            // becomes stackPos. A four-site group that stored four
                                            // parts moves loopCnt from 8 to 12.
                                            loopCnt = loopCnt + stacker;
                                            stopTrying = false;
                                            stacker = 0;
                                            stackPos = stdf_rec.ptr.site_num;
                                        }
                                        // Header lookup: after the first part, uid moves forward
                                        // while the test number is larger than the header's
                                        // numeric tnumIndex, stopping at the last header. If the
                                        // header there still has a different tnum, all headers are
                                        // searched and the first match's index taken; with no
                                        // match a new header is planned at the last header's index
                                        // + 1. With headers 100, 200, 300, uid 0 and test 300, the
                                        // scan stops at position 2 and no search runs.
                                        if (uid < tempLogFile.headers.Count)
                                        {
                                            while (stdf_rec.ptr.test_num > (ulong)tempLogFile.headers[uid].tnumIndex && !firstHDR)
                                            {
                                                uid++;
                                                if (uid >= tempLogFile.headers.Count)
                                                {
                                                    uid = tempLogFile.headers.Count - 1;
                                                    break;
                                                }
                                            }
                                            if (Convert.ToString(stdf_rec.ptr.test_num) != tempLogFile.headers[uid].tnum)
                                            {
                                                List<int> indexList = new List<int>();
                                                // The search returns the header's index field, which
                                                // the code then uses as a list position; this works
                                                // because STDF headers are appended with index equal
                                                // to their position in the list.
                                                indexList = tempLogFile.headers.Where(headers => headers.tnum == stdf_rec.ptr.test_num.ToString()).Select(headers => headers.index).ToList();
                                                if (indexList.Count > 0)
                                                {
                                                    uid = indexList[0];
                                                    addHEAD = false;
                                                }
                                                else
                                                {
                                                    // A test number seen for the first time after the
                                                    // first part also gets a header, because uid then
                                                    // equals the header count and the creation test
                                                    // accepts a uid past the end of the list.
                                                    uid = tempLogFile.headers.Last().index + 1;
                                                    addHEAD = true;
                                                }
                                            }
                                            else
                                                addHEAD = false;
                                        }
                                        else
                                            addHEAD = true;
                                        // The flag tests on test_flag: addTest is true when the
                                        // bit of value 2 is clear, GoPastalarmFlags when the bit
                                        // of value 64 is clear, and ignoreThis when the bit of
                                        // value 16 is clear. For test_flag 0 all three are true;
                                        // for 66 (64 + 2) addTest and GoPastalarmFlags are both
                                        // false.
                                        addTest = false; GoPastalarmFlags = false; ignoreThis = false;
                                        res_scale = 0;
                                        if ((stdf_rec.ptr.test_flag & 2) < 1)      // STDF bit flag 0 indicates pass, 1 indicates fail
                                            addTest = true;
                                        if ((stdf_rec.ptr.test_flag & 64) < 1)
                                            GoPastalarmFlags = true;
                                        if ((stdf_rec.ptr.test_flag & 16) < 1)     // unreliable test - alarm and other serios test issue - always to be ignored
                                            ignoreThis = true;
                                        // A header is built only when the lookup planned one and
                                        // either no part has been seen yet or uid is past the end
                                        // of the list. Units get a prefix from res_scale: 3 m, 6
                                        // u, 9 n, 12 p, -3 K, -6 M, -9 G; any other scale leaves
                                        // the units as given.
                                        if (((firstHDR || uid >= tempLogFile.headers.Count) && addHEAD))
                                        {
                                            headerData tempHDR = new headerData();
                                            tempHDR.testType = 0;      // setup Header payload
                                            tempHDR.tnum = Convert.ToString(stdf_rec.ptr.test_num);
                                            if (stdf_rec.ptr.res_scale == 3)
                                                tempHDR.units = "m" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == 6)
                                                tempHDR.units = "u" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == 9)
                                                tempHDR.units = "n" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == 12)
                                                tempHDR.units = "p" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == -3)
                                                tempHDR.units = "K" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == -6)
                                                tempHDR.units = "M" + stdf_rec.ptr.units;
                                            else if (stdf_rec.ptr.res_scale == -9)
                                                tempHDR.units = "G" + stdf_rec.ptr.units;
                                            else
                                                tempHDR.units = stdf_rec.ptr.units;

                                            // The name is the test text with trailing spaces and
                                            // then trailing commas removed; text containing "<>"
                                            // keeps only what follows the first '>', so "IDD <>
                                            // static" becomes " static" with its leading space.
                                            string t7 = stdf_rec.ptr.test_txt.TrimEnd(' ');
                                            t7 = t7.TrimEnd(',');
                                            if (t7.Contains("<>"))
                                            {
                                                bStr = t7.Split('>');
                                                tempHDR.tName = bStr[1];
                                            }
                                            else
                                                tempHDR.tName = t7;

                                            // Limits are scaled like results, value times 10 to
                                            // the res_scale, so a high limit of 0.005 with
                                            // res_scale 3 becomes 5 in the prefixed unit. A limit
                                            // scale of -51 marks that side as unbounded, and any
                                            // infinite limit is then clamped to float.MaxValue or
                                            // float.MinValue.
                                            tempHDR.res_scale = stdf_rec.ptr.res_scale;
                                            res_scale = Convert.ToInt32(stdf_rec.ptr.res_scale);

                                            tempHDR.tDesc = tempHDR.tnum + " : " + tempHDR.tName;
                                            tempHDR.filtered = false;
                                            tempHDR.ulim = stdf_rec.ptr.hi_limit * Math.Pow(10, res_scale);
                                            tempHDR.llim = stdf_rec.ptr.low_limit * Math.Pow(10, res_scale);
                                            if (stdf_rec.ptr.hlim_scale == -51)
                                                tempHDR.ulim = Double.PositiveInfinity;
                                            if (stdf_rec.ptr.llim_scale == -51)
                                                tempHDR.llim = Double.NegativeInfinity;
                                            if (Double.IsInfinity(tempHDR.ulim))
                                                tempHDR.ulim = float.MaxValue;
                                            if (Double.IsInfinity(tempHDR.llim))
                                                tempHDR.llim = float.MinValue;
                                            // index takes uid, which here equals the current
                                            // header count, and tnumIndex holds the test number as
                                            // an int for the numeric forward scan in later
                                            // records.
                                            tempHDR.index = uid;
                                            tempHDR.tnumIndex = Convert.ToInt32(tempHDR.tnum);
                                            tempHDR.ftLow = tempHDR.llim;
                                            tempHDR.ftHi = tempHDR.ulim;
                                            tempHDR.qcLow = tempHDR.llim;
                                            tempHDR.qcHi = tempHDR.ulim;
                                            tempHDR.vrHi = tempHDR.ulim;
                                            tempHDR.vrLo = tempHDR.llim;

                                            if (!addTest && !GoPastalarmFlags) //don't add the header on alarm failures and bybass marker alarms
                                            {
                                                // For a result with both the 2 and 64 bits set, the
                                                // header is not added and uid steps back one, but
                                                // not below 0; the break leaves the switch, so the
                                                // result itself is discarded as well.
                                                if (dropHeader)
                                                {
                                                    if (uid <= 0)
                                                        break;
                                                    uid--;
                                                    break;
                                                }
                                                if (addHDR)
                                                {
                                                    loopCnt += stacker;
                                                    tempHDR.filtered = true;
                                                }
                                            }
                                            tempLogFile.headers.Add(tempHDR);
                                        }
                                        else if(uid < tempLogFile.headers.Count)
                                            res_scale = tempLogFile.headers[uid].res_scale;
                                        else
                                            res_scale = 1;
                                        // When uid is before the last header it walks forward to
                                        // the header carrying this test number; for a header just
                                        // created uid already points at it.
                                        testData3 tempTest2 = new testData3();
                                        if (uid < tempLogFile.headers.Count() - 1)
                                            while (Convert.ToString(stdf_rec.ptr.test_num) != tempLogFile.headers[uid].tnum)
                                            {
                                                uid++;
                                                if (uid >= tempLogFile.headers.Count)
                                                    break;
                                            }

                                        // Only results with the 2 bit clear are stored. The part
                                        // index comes from the group arithmetic, and the value is
                                        // the raw result times 10 to the res_scale: 0.0025 with
                                        // scale 3 gives 2.5, stored under a header whose units
                                        // became "mA" from "A". An infinite product is stored as
                                        // float.MaxValue.
                                        if (addTest || doingMPR)
                                        {
                                            loopCnt = loopCnt + stacker;
                                            tempTest2.site = stdf_rec.ptr.site_num;
                                            tempTest2.head = stdf_rec.ptr.head_num;
                                            tempTest2.index = (uint)(loopCnt + stdf_rec.ptr.site_num - stackPos);
                                            if (addTest)
                                            {
                                                tempTest2.value = Convert.ToSingle(stdf_rec.ptr.result * Math.Pow(10, res_scale));
                                                if (Single.IsInfinity(tempTest2.value))
                                                    tempTest2.value = float.MaxValue;
                                            }
                                            else if (GoPastalarmFlags)
                                            {
                                                if (stdf_rec.ptr.test_flag == 0)
                                                    tempTest2.value = 0f;
                                                else
                                                    tempTest2.value = -1f;
                                            }
                                            // A value outside the minValue to maxValue window is
                                            // flagged testFiltered here but keeps its value,
                                            // whereas the tagged text parser clamps such values.
                                            if (tempTest2.value > maxValue || tempTest2.value < minValue)     // we need to filter stuff from testdata on load also
                                                tempTest2.testFiltered = true;
                                            else
                                                tempTest2.testFiltered = false;

                                            // testResult is "P" only when test_flag is exactly 0,
                                            // so any set bit, including ones that still allow
                                            // storing, marks the result failed; the alarm text
                                            // depends only on the bit of value 1.
                                            if (stdf_rec.ptr.test_flag == 0)
                                                tempTest2.testResult = "P"; // pass
                                            else
                                                tempTest2.testResult = "F"; // fail

                                            if ((stdf_rec.ptr.test_flag & 1) < 1) // remember test_flag bit 1 means alarm = 1 means not good
                                                tempTest2.testAlarm = "";
                                            else
                                                tempTest2.testAlarm = "ALARM";

                                            // The result is added only when the header at uid
                                            // carries this test number; otherwise it is dropped.
                                            tnum = Convert.ToString(stdf_rec.ptr.test_num);
                                            if (tempLogFile.testPlatform.Contains("ETS"))
                                            {
                                                if (tnum == tempLogFile.headers[uid].tnum)
                                                    tempLogFile.headers[uid].testdata.Add(tempTest2);
                                            }
                                            else if (tnum == tempLogFile.headers[uid].tnum)
                                                tempLogFile.headers[uid].testdata.Add(tempTest2);
                                        }
                                        else if (!ignoreThis && addTest && loopCnt > 0)
                                            loopCnt--;
                                        break;

                                    // MPR records follow the PTR path step for step. The
                                    // differences: a result is kept only when the 2 bit is clear
                                    // and rslt_cnt is above 0, and only the first returned value,
                                    // rtn_rslt[0], is scaled and stored.
                                    case 19: //MPR
                                        {
                                            addHDR = false; addHEAD = false; dropHeader = true; doingMPR = false;
                                            if (tempLogFile.sites.Count > 0)
                                                doSites = true;
                                            if (stopTrying)
                                            {
                                                if (bw.cancelPressed)
                                                {
                                                    if (MessageBox.Show("Do You Want to Abort File Load?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                                    {
                                                        abortLoad = true;
                                                        if (MessageBox.Show("Do You Want to use parially loaded file?", "Abort File Operation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                                        {
                                                            fileGood = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            fileGood = false;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                        bw.cancelPressed = false;
                                                }
                                                loopCnt = loopCnt + stacker;
                                                stopTrying = false;
                                                stacker = 0;
                                                stackPos = stdf_rec.mpr.site_num;
                                            }
                                            if (uid < tempLogFile.headers.Count)
                                            {
                                                while (stdf_rec.mpr.test_num > (ulong)tempLogFile.headers[uid].tnumIndex && !firstHDR)
                                                {
                                                    uid++;
                                                    if (uid >= tempLogFile.headers.Count)
                                                    {
                                                        uid = tempLogFile.headers.Count - 1;
                                                        break;
                                                    }
                                                }
                                                if (Convert.ToString(stdf_rec.mpr.test_num) != tempLogFile.headers[uid].tnum)
                                                {
                                                    List<int> indexList = new List<int>();
                                                    indexList = tempLogFile.headers.Where(headers => headers.tnum == stdf_rec.mpr.test_num.ToString()).Select(headers => headers.index).ToList();
                                                    if (indexList.Count > 0)
                                                    {
                                                        uid = indexList[0];
                                                        addHEAD = false;
                                                    }
                                                    else
                                                    {
                                                        uid = tempLogFile.headers.Last().index + 1;
                                                        addHEAD = true;
                                                    }
                                                }
                                                else
                                                    addHEAD = false;
                                            }
                                            else
                                                addHEAD = true;
                                            addTest = false; GoPastalarmFlags = false; ignoreThis = false;
                                            res_scale = 0;
                                            if ((stdf_rec.mpr.test_flag & 2) < 1 && stdf_rec.mpr.rslt_cnt > 0)      // STDF bit flag 0 indicates pass, 1 indicates fail
                                                addTest = true;
                                            if ((stdf_rec.mpr.test_flag & 64) < 1)
                                                GoPastalarmFlags = true;
                                            if ((stdf_rec.mpr.test_flag & 16) < 1)     // unreliable test - alarm and other serios test issue - always to be ignored
                                                ignoreThis = true;
                                            if (((firstHDR || uid >= tempLogFile.headers.Count) && addHEAD))
                                            {
                                                headerData tempHDR = new headerData();
                                                tempHDR.testType = 0;      // setup Header payload
                                                tempHDR.tnum = Convert.ToString(stdf_rec.mpr.test_num);
                                                if (stdf_rec.mpr.res_scale == 3)
                                                    tempHDR.units = "m" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == 6)
                                                    tempHDR.units = "u" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == 9)
                                                    tempHDR.units = "n" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == 12)
                                                    tempHDR.units = "p" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == -3)
                                                    tempHDR.units = "K" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == -6)
                                                    tempHDR.units = "M" + stdf_rec.mpr.units;
                                                else if (stdf_rec.mpr.res_scale == -9)
                                                    tempHDR.units = "G" + stdf_rec.mpr.units;
                                                else
                                                    tempHDR.units = stdf_rec.mpr.units;

                                                string t7 = stdf_rec.mpr.test_txt.TrimEnd(' ');
                                                t7 = t7.TrimEnd(',');
                                                if (t7.Contains("<>"))
                                                {
                                                    bStr = t7.Split('>');
                                                    tempHDR.tName = bStr[1];
                                                }
                                                else
                                                    tempHDR.tName = t7;

                                                tempHDR.res_scale = stdf_rec.mpr.res_scale;
                                                res_scale = Convert.ToInt32(stdf_rec.mpr.res_scale);

                                                tempHDR.tDesc = tempHDR.tnum + " : " + tempHDR.tName;
                                                tempHDR.filtered = false;
                                                tempHDR.ulim = stdf_rec.mpr.hi_limit * Math.Pow(10, res_scale);
                                                tempHDR.llim = stdf_rec.mpr.low_limit * Math.Pow(10, res_scale);
                                                if (stdf_rec.mpr.hlim_scale == -51)
                                                    tempHDR.ulim = Double.PositiveInfinity;
                                                if (stdf_rec.mpr.llim_scale == -51)
                                                    tempHDR.llim = Double.NegativeInfinity;
                                                if (Double.IsInfinity(tempHDR.ulim))
                                                    tempHDR.ulim = float.MaxValue;
                                                if (Double.IsInfinity(tempHDR.llim))
                                                    tempHDR.llim = float.MinValue;
                                                tempHDR.index = uid;
                                                tempHDR.tnumIndex = Convert.ToInt32(tempHDR.tnum);
                                                tempHDR.ftLow = tempHDR.llim;
                                                tempHDR.ftHi = tempHDR.ulim;
                                                tempHDR.qcLow = tempHDR.llim;
                                                tempHDR.qcHi = tempHDR.ulim;
                                                tempHDR.vrHi = tempHDR.ulim;
                                                tempHDR.vrLo = tempHDR.llim;

                                                if (!addTest && !GoPastalarmFlags) //don't add the header on alarm failures and bybass marker alarms
                                                {
                                                    if (dropHeader)
                                                    {
                                                        if (uid <= 0)
                                                            break;
                                                        uid--;
                                                        break;
                                                    }
                                                    if (addHDR)
                                                    {
                                                        loopCnt += stacker;
                                                        tempHDR.filtered = true;
                                                    }
                                                }
                                                tempLogFile.headers.Add(tempHDR);
                                            }
                                            else if(uid < tempLogFile.headers.Count)
                                                res_scale = tempLogFile.headers[uid].res_scale;
                                            else
                                                res_scale = 1;
                                            // As for PTR, uid walks forward to the matching header
                                            // only when it sits before the last header.
                                            testData3 tempTest = new testData3();
                                            if (uid < tempLogFile.headers.Count() - 1)
                                                while (Convert.ToString(stdf_rec.mpr.test_num) != tempLogFile.headers[uid].tnum)
                                                {
                                                    uid++;
                                                    if (uid >= tempLogFile.headers.Count)
                                                        break;
                                                }

                                            if (addTest || doingMPR)
                                            {
                                                loopCnt = loopCnt + stacker;
                                                tempTest.site = stdf_rec.mpr.site_num;
                                                tempTest.head = stdf_rec.mpr.head_num;
                                                tempTest.index = (uint)(loopCnt + stdf_rec.mpr.site_num - stackPos);
                                                if (stdf_rec.mpr.rslt_cnt > 0)
                                                {
                                                    tempTest.value = Convert.ToSingle(stdf_rec.mpr.rtn_rslt[0] * Math.Pow(10, res_scale));
                                                    if (Single.IsInfinity(tempTest.value))
                                                        tempTest.value = float.MaxValue;
                                                }
                                                else if (GoPastalarmFlags)
                                                {
                                                    if (stdf_rec.mpr.test_flag == 0)
                                                        tempTest.value = 0f;
                                                    else
                                                        tempTest.value = -1f;
                                                }
                                                if (tempTest.value > maxValue || tempTest.value < minValue)     // we need to filter stuff from testdata on load also
                                                    tempTest.testFiltered = true;
                                                else
                                                    tempTest.testFiltered = false;

                                                if (stdf_rec.mpr.test_flag == 0 || stdf_rec.mpr.rslt_cnt < 1)
                                                    tempTest.testResult = "P"; // pass
                                                else
                                                    tempTest.testResult = "F"; // fail

                                                if ((stdf_rec.mpr.test_flag & 1) < 1) // remember test_flag bit 1 means alarm = 1 means not good
                                                    tempTest.testAlarm = "";
                                                else
                                                    tempTest.testAlarm = "ALARM";

                                                tnum = Convert.ToString(stdf_rec.mpr.test_num);
                                                if (tempLogFile.testPlatform.Contains("ETS"))
                                                {
                                                    if (tnum == tempLogFile.headers[uid].tnum)
                                                        tempLogFile.headers[uid].testdata.Add(tempTest);
                                                }
                                                else if (tnum == tempLogFile.headers[uid].tnum)
                                                    tempLogFile.headers[uid].testdata.Add(tempTest);
                                            }
                                            else if (!ignoreThis && addTest && loopCnt > 0)
                                                loopCnt--;
                                            break;
                                        }

                                    // FTR records give pass/fail entries. No cancel prompt runs
                                    // here; a new header gets testType 1, units "P/F" and limits
                                    // of 0, and the stored value is test_flag itself as a float,
                                    // so 0 stands for a pass and any set bit shows as the flag's
                                    // value.
                                    case 20: // FTR
                                        {
                                            addHEAD = false;
                                            if (stopTrying)
                                            {
                                                loopCnt = loopCnt + stacker;
                                                stopTrying = false;
                                                stacker = 0;
                                                stackPos = stdf_rec.ftr.site_num;
                                            }
                                            if (uid < tempLogFile.headers.Count)
                                            {
                                                while (stdf_rec.ftr.test_num > (ulong)tempLogFile.headers[uid].tnumIndex && !firstHDR)
                                                {
                                                    uid++;
                                                    if (uid >= tempLogFile.headers.Count)
                                                    {
                                                        uid = tempLogFile.headers.Count - 1;
                                                        break;
                                                    }
                                                }
                                                if (Convert.ToString(stdf_rec.ftr.test_num) != tempLogFile.headers[uid].tnum)
                                                {
                                                    List<int> indexList = new List<int>();
                                                    indexList = tempLogFile.headers.Where(headers => headers.tnum == stdf_rec.ftr.test_num.ToString()).Select(headers => headers.index).ToList();
                                                    if (indexList.Count > 0)
                                                    {
                                                        uid = indexList[0];
                                                        addHEAD = false;
                                                    }
                                                    else
                                                    {
                                                        uid = tempLogFile.headers.Last().index + 1;
                                                        addHEAD = true;
                                                    }
                                                }
                                                else
                                                    addHEAD = false;
                                            }
                                            else
                                                addHEAD = true;
                                            if ((firstHDR || uid >= tempLogFile.headers.Count) && addHEAD)
                                            {
                                                headerData tempHDR2 = new headerData();
                                                tempHDR2.testType = 1;      // setup Header payload
                                                tempHDR2.tnum = Convert.ToString(stdf_rec.ftr.test_num);
                                                tempHDR2.units = "P/F";
                                                tempHDR2.tName = stdf_rec.ftr.test_txt;
                                                tempHDR2.tDesc = tempHDR2.tnum + " : " + tempHDR2.tName;
                                                tempHDR2.filtered = false;
                                                tempHDR2.ulim = 0;
                                                tempHDR2.llim = 0;
                                                tempHDR2.index = uid;
                                                tempHDR2.tnumIndex = Convert.ToInt32(tempHDR2.tnum);
                                                tempHDR2.ftLow = tempHDR2.llim;
                                                tempHDR2.ftHi = tempHDR2.ulim;
                                                tempHDR2.qcLow = tempHDR2.llim;
                                                tempHDR2.qcHi = tempHDR2.ulim;
                                                tempHDR2.vrHi = tempHDR2.ulim;
                                                tempHDR2.vrLo = tempHDR2.llim;
                                                tempLogFile.headers.Add(tempHDR2);
                                            }
                                            else
                                                res_scale = tempLogFile.headers[uid].res_scale;
                                            testData3 tempTest = new testData3();
                                            // Unlike the PTR path, this forward walk runs whatever
                                            // uid is, and it stops at the header count when the
                                            // test number is not found.
                                            while (Convert.ToString(stdf_rec.ftr.test_num) != tempLogFile.headers[uid].tnum)
                                            {
                                                uid++;
                                                if (uid >= tempLogFile.headers.Count)
                                                    break;
                                            }

                                            tempTest.site = stdf_rec.ftr.site_num;
                                            tempTest.head = stdf_rec.ftr.head_num;
                                            // The part index uses the same group arithmetic as PTR
                                            // results.
                                            tempTest.index = (uint)(loopCnt + stdf_rec.ftr.site_num - stackPos);
                                            tempTest.value = Convert.ToSingle(stdf_rec.ftr.test_flag);
                                            if (stdf_rec.ftr.test_flag == 0)
                                                tempTest.testResult = "P"; // pass
                                            else
                                                tempTest.testResult = "F"; // fail
                                            if ((stdf_rec.ftr.test_flag & 1) < 1) // remember test_flag bit 1 means alarm = 1 means not good
                                                tempTest.testAlarm = "";
                                            else
                                                tempTest.testAlarm = "ALARM";

                                            tnum = Convert.ToString(stdf_rec.ftr.test_num);
                                            tempTest.site = stdf_rec.ftr.site_num;
                                            tempTest.head = stdf_rec.ftr.head_num;
                                            tempTest.testFiltered = false;
                                            // The FTR fields and both index/status array pairs are
                                            // copied into the result's own FTR member; the arrays
                                            // are newly allocated with rtn_icnt and pgm_icnt
                                            // elements and filled element by element, so the
                                            // stored result has arrays of its own.
                                            tempTest.FTR.test_num = stdf_rec.ftr.test_num;
                                            tempTest.FTR.head_num = stdf_rec.ftr.head_num;
                                            tempTest.FTR.site_num = stdf_rec.ftr.site_num;
                                            tempTest.FTR.test_flag = stdf_rec.ftr.test_flag;
                                            tempTest.FTR.opt_flag = stdf_rec.ftr.opt_flag;
                                            tempTest.FTR.cycle_count = stdf_rec.ftr.cycle_count;
                                            tempTest.FTR.rel_vadr = stdf_rec.ftr.rel_vadr;
                                            tempTest.FTR.rept_cnt = stdf_rec.ftr.rept_cnt;
                                            tempTest.FTR.num_fail = stdf_rec.ftr.num_fail;
                                            tempTest.FTR.xfail_ad = stdf_rec.ftr.xfail_ad;
                                            tempTest.FTR.yfail_ad = stdf_rec.ftr.yfail_ad;
                                            tempTest.FTR.vect_off = stdf_rec.ftr.vect_off;
                                            tempTest.FTR.rtn_icnt = stdf_rec.ftr.rtn_icnt;
                                            tempTest.FTR.pgm_icnt = stdf_rec.ftr.pgm_icnt;
                                            int iloop1 = 0;
                                            tempTest.FTR.rtn_indx = new UInt16[stdf_rec.ftr.rtn_icnt];
                                            tempTest.FTR.rtn_stat = new Byte[stdf_rec.ftr.rtn_icnt];
                                            tempTest.FTR.pgn_indx = new UInt16[stdf_rec.ftr.pgm_icnt];
                                            tempTest.FTR.pgn_stat = new Byte[stdf_rec.ftr.pgm_icnt];

                                            // copy the content arrays from stdf record structure to header
                                            while (iloop1 < stdf_rec.ftr.rtn_icnt)
                                            {
                                                tempTest.FTR.rtn_indx[iloop1] = stdf_rec.ftr.rtn_indx[iloop1];
                                                tempTest.FTR.rtn_stat[iloop1] = stdf_rec.ftr.rtn_stat[iloop1];
                                                iloop1++;
                                            }
                                            int iloop2 = 0;
                                            while (iloop2 < stdf_rec.ftr.pgm_icnt)
                                            {
                                                tempTest.FTR.pgn_indx[iloop2] = stdf_rec.ftr.pgn_indx[iloop2];
                                                tempTest.FTR.pgn_stat[iloop2] = stdf_rec.ftr.pgn_stat[iloop2];
                                                iloop2++;
                                            }
                                            // FTR results are stored only when the bit of value 4
                                            // in test_flag is clear and the header at uid carries
                                            // this test number.
                                            if (tempLogFile.testPlatform.Contains("ETS"))
                                            {
                                                if (tnum == tempLogFile.headers[uid].tnum  && (stdf_rec.ftr.test_flag & 4) < 1)
                                                    tempLogFile.headers[uid].testdata.Add(tempTest);
                                            }
                                            else if (tnum == tempLogFile.headers[uid].tnum  && (stdf_rec.ftr.test_flag & 4) < 1)
                                                tempLogFile.headers[uid].testdata.Add(tempTest);
                                            break;
                                        }

                                    // PRR closes a part: stopTrying is set so the next test record
                                    // opens a new group, the device number is parsed from part_id,
                                    // and a part with a positive device number is appended to
                                    // pdata and counted in stacker.
                                    case 16: // PRR
                                        partData part_data = new partData();
                                        stopTrying = true;
                                        try
                                        {
                                            // part_id parsing: "<not specified>" gives 1; an id
                                            // containing '+', '-', '.' or '_', tested in that
                                            // order, gives the integer before the first such
                                            // character, or 1 when that fails; an '_' id starting
                                            // with p drops the first character of each side, so
                                            // "P12_T3" gives device 12 and tempID 3; any other id
                                            // must be a whole integer.
                                            if (stdf_rec.prr.part_id == "<not specified>")
                                                part_data.deviceNum = 1;
                                            else if (stdf_rec.prr.part_id.Contains("+"))
                                            {
                                                cLine = stdf_rec.prr.part_id;
                                                bStr = cLine.Split('+');
                                                try
                                                {
                                                    part_data.deviceNum = Convert.ToInt32(bStr[0]);
                                                }
                                                catch { part_data.deviceNum = 1; }

                                            }
                                            else if (stdf_rec.prr.part_id.Contains("-"))
                                            {
                                                cLine = stdf_rec.prr.part_id;
                                                bStr = cLine.Split('-');
                                                try
                                                {
                                                    part_data.deviceNum = Convert.ToInt32(bStr[0]);
                                                }
                                                catch { part_data.deviceNum = 1; }
                                            }
                                            else if (stdf_rec.prr.part_id.Contains("."))
                                            {
                                                cLine = stdf_rec.prr.part_id;
                                                bStr = cLine.Split('.');
                                                try
                                                {
                                                    part_data.deviceNum = Convert.ToInt32(bStr[0]);
                                                }
                                                catch { part_data.deviceNum = 1; }
                                            }
                                            else if (stdf_rec.prr.part_id.Contains("_"))
                                            {
                                                if (stdf_rec.prr.part_id.ToLower().StartsWith("p"))
                                                {
                                                    cLine = stdf_rec.prr.part_id;
                                                    bStr = cLine.Split('_');
                                                    try
                                                    {
                                                        string temps = bStr[0].Remove(0, 1);
                                                        part_data.deviceNum = Convert.ToInt32(temps);
                                                    }
                                                    catch { part_data.deviceNum = 1; }
                                                    try
                                                    {
                                                        string tempt = bStr[1].Remove(0, 1);
                                                        part_data.tempID = Convert.ToInt32(tempt);
                                                    }
                                                    catch { }
                                                }
                                                else
                                                {
                                                    cLine = stdf_rec.prr.part_id;
                                                    bStr = cLine.Split('_');
                                                    try
                                                    {
                                                        part_data.deviceNum = Convert.ToInt32(bStr[0]);
                                                    }
                                                    catch { part_data.deviceNum = 1; }
                                                }
                                            }
                                            else
                                            {
                                                part_data.deviceNum = Convert.ToInt32(stdf_rec.prr.part_id);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // An exception outside the inner tries, such as a null
                                            // part_id or a plain id that is not an integer, sets
                                            // -1, and the break skips the rest of the record, so
                                            // nothing is stored and firstHDR stays as it was.
                                            part_data.deviceNum = -1;
                                            break;
                                        }
                                        // Site, head and test time are copied before the device
                                        // number test, but only the branch below keeps the part.
                                        part_data.site = stdf_rec.prr.site_num;
                                        part_data.head = stdf_rec.prr.head_num;
                                        part_data.ttime = stdf_rec.prr.test_time;
                                        if (part_data.deviceNum >= 0)
                                        {
                                            try
                                            {
                                                part_data.bin = stdf_rec.prr.software_bin;
                                            }
                                            catch (Exception) { part_data.bin = 0; }
                                            // software_bin values above 2047 are replaced with 0.
                                            if (part_data.bin > 2047)
                                                part_data.bin = 0;
                                            // The part fails when any of the bits of value 4, 8 or
                                            // 16 in part_flag is set: part_flag 8 gives 8 & 28 = 8
                                            // and the result F, while 0, 1, 2 or 3 pass.
                                            if ((stdf_rec.prr.part_flag & 28) < 1)
                                            {
                                                part_data.result = "P";
                                                passCount++;
                                            }
                                            else
                                            {
                                                part_data.result = "F";
                                                failCount++;
                                            }
                                            // An x coordinate of -32768 zeroes both coordinates;
                                            // otherwise x and y are copied as they are.
                                            if (stdf_rec.prr.x_coord == -32768)
                                            {
                                                part_data.x_coord = 0;
                                                part_data.y_coord = 0;
                                            }
                                            else
                                            {
                                                part_data.x_coord = stdf_rec.prr.x_coord;
                                                part_data.y_coord = stdf_rec.prr.y_coord;
                                            }
                                            part_data.resultSummary = part_data.deviceNum + "  :  " + part_data.result + "  Bin : " + part_data.bin;
                                            // Only device numbers above 0 are stored, so a part_id
                                            // of 0 turns firstHDR off but never enters pdata or
                                            // stacker. The index uses the group arithmetic; since
                                            // post-processing reads pdata by list position, the
                                            // parts of a group have to arrive in the site order
                                            // the offsets assume.
                                            if (part_data.deviceNum > 0)
                                            {
                                                part_data.index = (uint)(loopCnt + stdf_rec.prr.site_num - stackPos);
                                                tempLogFile.pdata.Add(part_data);
                                                // Progress runs only when pCount is 0. In the first
                                                // group (loopCnt below 1) bw's title box and labels
                                                // are rewritten from the MIR data read so far.
                                                if (pCount == 0)
                                                {
                                                    if (loopCnt < 1)
                                                    {
                                                        bw.richTextBox1.Document.Blocks.Clear();
                                                        bw.richTextBox1.AppendText(tempLogFile.testName);
                                                        bw.label3.Content = "Test Platform : " + tempLogFile.testPlatform;
                                                        bw.label5.Content = "Date : " + tempLogFile.date;
                                                    }
                                                    string yieldStr2 = "Yield : ";
                                                    double yieldPer = Convert.ToDouble(passCount) / (Convert.ToDouble(loopCnt + 1)) * 100;
                                                    yieldStr2 = yieldStr2 + string.Format("{0:G3}", yieldPer);
                                                    bw.label11.Content = "File Progress";
                                                    elapsedTimeCumulative = elapsedTimeCumulative + stdf_file.Position - lastFilePosition;
                                                    elapsedTimeAverage = elapsedTimeCumulative / (countStat + 1);
                                                    remainedFileLength = stdf_file.Position;
                                                    remainingTime = remainedFileLength / fileLength;
                                                    lastFilePosition = stdf_file.Position;

                                                    if (loopCnt == 0)
                                                    {
                                                        bw.label11.Visibility = System.Windows.Visibility.Visible;
                                                        bw.progressBar1.Value = 0;
                                                        bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                                                        bw.progressBar1.Minimum = 0;
                                                        bw.progressBar1.Maximum = fileLength;
                                                    }

                                                    // The 4% refresh spacing works as in the text
                                                    // parser, with countStat as the refresh counter and
                                                    // the STDF stream position as progress.
                                                    progStep = (((double)countStat) + 1) / 25;
                                                    if ((remainingTime >= progStep) || (countStat == 0))
                                                    {
                                                        yieldPer = Convert.ToDouble(passCount) / (Convert.ToDouble(loopCnt + 1)) * 100;
                                                        yieldStr2 = "Yield : " + string.Format("{0:G3}", yieldPer);
                                                        bw.label6.Content = "Parts Processed : " + (loopCnt + 1);
                                                        bw.label1.Content = "Passing Parts : " + passCount;
                                                        bw.label7.Content = "Failing Parts : " + failCount;
                                                        bw.label8.Content = yieldStr2;
                                                        bw.label9.Content = "Number of Tests : " + tempLogFile.headers.Count;
                                                        bw.progressBar1.Value = remainedFileLength;
                                                        System.Windows.Forms.Application.DoEvents();
                                                        if (remainingTime >= progStep)
                                                            countStat++;
                                                    } // if progStep
                                                }
                                                pCount++; // we want to add the part first
                                                if (pCount > 200) // or oterwise we won't get very accurate %
                                                    pCount = 0;
                                                stacker++;
                                            }
                                            // firstHDR turns false at the first part with a device
                                            // number of 0 or more, which enables the numeric
                                            // forward header scan in later test records.
                                            firstHDR = false;
                                        }
                                        break;
                                }
                            } while (stdf_rec.valid);
                            // The stream is closed, then the helper's logClose and cleanup are
                            // called before the log is published.
                            stdf_file.Close();
                            stdf.logClose();
                            stdf.cleanup();
                            System.Windows.Forms.Application.DoEvents();
                            openDlg = false;
                            // A kept load is published and post-processed as in the text path, and
                            // then every part that no result points to (tCount below 1) is marked
                            // filtered.
                            if (fileGood)
                            {
                                if (tempLogFile.userName == null)
                                    tempLogFile.userName = tempLogFile.logFileName;
                                logFileData.Add(tempLogFile);
                                listBox1.ItemsSource = logFileData;
                                listBox1.DisplayMemberPath = "userName";
                                bw.label11.Content = "Post Processing";
                                bw.label11.Visibility = System.Windows.Visibility.Visible;
                                bw.progressBar1.Value = 0;
                                bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                                int maxprog = tempLogFile.headers.Count;
                                bw.progressBar1.Minimum = 0;
                                bw.progressBar1.Maximum = maxprog;
                                logData tempLog = tempLogFile;
                                int tpcnt = 0;
                                int tp10 = 0;
                                foreach (headerData tempHeader in tempLog.headers)
                                {
                                    tp10++;
                                    if (tp10 == 1)
                                    {
                                        bw.progressBar1.Value = tpcnt;
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    else if (tp10 > 10)
                                        tp10 = 0;
                                    foreach (testData3 tempTest in tempHeader.testdata)
                                    {
                                        if (tempTest.index < tempLog.pdata.Count)
                                        {
                                            tempLog.pdata[(int)tempTest.index].tCount++;         // used to filter parts without any tests due to filter, etc
                                            tempTest.deviceNumber = tempLog.pdata[(int)tempTest.index].deviceNum;
                                            tempTest.bin = tempLog.pdata[(int)tempTest.index].bin;
                                            tempTest.partFiltered = tempLog.pdata[(int)tempTest.index].filtered;
                                            tempTest.partResult = tempLog.pdata[(int)tempTest.index].result;
                                            tempTest.site = tempLog.pdata[(int)tempTest.index].site;
                                            tempTest.head = tempLog.pdata[(int)tempTest.index].head;
                                            tempTest.xCoord = tempLog.pdata[(int)tempTest.index].x_coord;
                                            tempTest.yCoord = tempLog.pdata[(int)tempTest.index].y_coord;
                                        }
                                    }
                                    tpcnt++;
                                }
                                foreach (partData tempParts in tempLog.pdata)
                                {
                                    if (tempParts.tCount < 1)
                                        tempParts.filtered = true;
                                }
                            }
                            System.GC.Collect();
                        }
                        else
                            System.Windows.MessageBox.Show("STDF Version Not Supported ... Yet", "File Format Error", MessageBoxButton.OK);
                    }
                    else if (fileType == 4)
                    {
                        // CSV path: the file is scanned once for a layout marker in the first
                        // field of any line, then rewound and parsed according to the layout
                        // found. An open failure shows a message, closes bw and leaves the file
                        // loop.
                        System.IO.FileStream fs1;
                        try { fs1 = new System.IO.FileStream(s, System.IO.FileMode.Open, System.IO.FileAccess.Read); } 
                        catch { 
                            System.Windows.MessageBox.Show("File in use, please close and try again.", "File Error", MessageBoxButton.OK);
                            bw.Close();
                            break;
                        }

                        System.IO.StreamReader file = new System.IO.StreamReader(fs1);
                        bool foundString = false;
                        lineMark = 0;
                        // Markers are tested case-insensitively with Contains, in this order:
                        // ".prg line#" gives layout 1, "--- csv version:" 2, "report generated by"
                        // 3, "winner" 4. With none of them the scan stops at end of file and
                        // lineMark stays 0.
                        do
                        {
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            bStr = cLine.Split(',');
                            if (bStr[0].ToLower().Contains(".prg line#"))
                            {
                                lineMark = 1;
                                foundString = true;
                            }
                            else if (bStr[0].ToLower().Contains("--- csv version:"))
                            {
                                lineMark = 2;
                                foundString = true;
                            }
                            else if (bStr[0].ToLower().Contains("report generated by"))
                            {
                                lineMark = 3;
                                foundString = true;
                            }
                            else if (bStr[0].ToLower().Contains("winner"))
                            {
                                lineMark = 4;
                                foundString = true;
                            }
                        } while (!foundString);
                        // DiscardBufferedData has to go with the seek: the reader has already
                        // buffered text past the marker line, and without discarding it the next
                        // ReadLine would continue from that buffer instead of the start of the
                        // file.
                        file.DiscardBufferedData();
                        file.BaseStream.Seek(0, SeekOrigin.Begin);

                        // headersSaved mirrors the headers the layout parsers build;
                        // resultsPresent ends the search for the title row and siteAreaFound the
                        // search through metadata rows in each layout.
                        List<headerData> headersSaved = new List<headerData>();
                        bool resultsPresent = false, siteAreaFound = false;
                        cLine = file.ReadLine();
                        if (cLine == null)
                            break;
                        bStr = cLine.Split(',');
                        // A first cell containing "test #" selects a transposed layout: row 1
                        // holds part labels after five title cells, row 2 pass/fail words, and
                        // every later row one test with number, name, units, low and high limit
                        // and then one value per part. It is tested before the marker layouts, so
                        // it takes precedence over them.
                        if (bStr[0].ToLower().Contains("test #"))
                        {
                            string[] tempStrings = bStr;
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            bStr = cLine.Split(',');
                            string[] cArr = bStr;
                            for (int i = 0; i < tempStrings.Length; i++)
                            {
                                if (tempStrings[i] != "")
                                    hold1.Add(tempStrings[i]);
                            }
                            // The first five non-empty cells of row 1 are the titles of the test
                            // columns and are dropped, leaving one label per part.
                            hold1.RemoveRange(0, 5);
                            for (int i = 0; i < cArr.Length; i++)
                            {
                                if (cArr[i] != "")
                                    hold2.Add(cArr[i]);
                            }
                            int loopCnt1 = 0;
                            int loopCnt2 = 0;
                            foreach (string tempNum in hold1)
                            {
                                partData part_data = new partData();
                                try
                                {
                                    // A label's first two characters are removed and the rest must
                                    // be an integer, so "SN12" gives device 12. A label that fails
                                    // is skipped by continue, which also skips loopCnt1, so the
                                    // next label is compared with the same pass/fail cell;
                                    // loopCnt2 counts only stored parts and becomes their pdata
                                    // index.
                                    part_data.deviceNum = Convert.ToInt32(tempNum.Remove(0, 2));
                                    part_data.index = (uint)loopCnt2;
                                    if (hold2[loopCnt1] == "PASS")
                                        part_data.result = "P";
                                    else
                                        part_data.result = "F";
                                    tempLogFile.pdata.Add(part_data);
                                    loopCnt2++;
                                }
                                catch (Exception) { continue; }
                                loopCnt1++;
                            }
                            int loopCnt3 = 0;
                            // Test rows are read until end of file. Fields 3 and 4 are the low and
                            // high limits in that order and their conversion has no try; only llim
                            // and ulim are set here, so the ft, qc and vr pairs keep their
                            // starting values.
                            do
                            {
                                cLine = file.ReadLine();
                                if (cLine == null)
                                    break;
                                bStr = cLine.Split(',');
                                headerData tempHeader = new headerData();
                                tempHeader.index = loopCnt3;
                                tempHeader.tnum = bStr[0];
                                tempHeader.tName = bStr[1];
                                tempHeader.units = bStr[2];
                                tempHeader.llim = Convert.ToDouble(bStr[3]);
                                tempHeader.ulim = Convert.ToDouble(bStr[4]);
                                List<string> tempStr1 = new List<string>();
                                foreach (string s1 in bStr)
                                {
                                    tempStr1.Add(s1);
                                }
                                tempStr1.RemoveRange(0, 5);
                                uint loopCnt = 0;
                                // Values are taken from field 5 on until the first one that does
                                // not convert, such as an empty trailing cell; each value's index
                                // is its column position among the parts, matching the pdata
                                // index.
                                foreach (string s1 in tempStr1)
                                {
                                    testData3 testTemp = new testData3();
                                    try
                                    {
                                        testTemp.value = Convert.ToSingle(s1);
                                        testTemp.index = loopCnt;
                                        tempHeader.testdata.Add(testTemp);
                                        loopCnt++;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                                tempLogFile.headers.Add(tempHeader);
                                loopCnt3++;
                            } while (bStr[0] != null);
                            logData tempLog1 = tempLogFile;
                            int loopBegin = 0;
                            int loopIn = 0;
                            // Each result copies its part's fields from pdata by index as in the
                            // other paths, with the bar and DoEvents updated every eleventh
                            // header.
                            foreach (headerData tempHeader in tempLog1.headers)
                            {
                                loopIn++;
                                if (loopIn == 1)
                                {
                                    bw.progressBar1.Value = loopBegin;
                                    System.Windows.Forms.Application.DoEvents();
                                }
                                else if (loopIn > 10)
                                    loopIn = 0;
                                foreach (testData3 tempTest in tempHeader.testdata)
                                {
                                    if (tempTest.index < tempLog1.pdata.Count)
                                    {
                                        tempLog1.pdata[(int)tempTest.index].tCount++;         // used to filter parts without any tests due to filter, etc
                                        tempTest.deviceNumber = tempLog1.pdata[(int)tempTest.index].deviceNum;
                                        tempTest.bin = tempLog1.pdata[(int)tempTest.index].bin;
                                        tempTest.partFiltered = tempLog1.pdata[(int)tempTest.index].filtered;
                                        tempTest.partResult = tempLog1.pdata[(int)tempTest.index].result;
                                        tempTest.site = tempLog1.pdata[(int)tempTest.index].site;
                                        tempTest.head = tempLog1.pdata[(int)tempTest.index].head;
                                        tempTest.xCoord = tempLog1.pdata[(int)tempTest.index].x_coord;
                                        tempTest.yCoord = tempLog1.pdata[(int)tempTest.index].y_coord;
                                    }
                                }
                                loopBegin++;
                            }
                        }
                        else
                        {
                            int tempProgBar = 0;
                            // Layout 3: the second row whose first cell starts with "test name"
                            // gives the header names; later rows up to one starting with "site"
                            // supply test numbers, units and limits by column, and every row after
                            // that is one part.
                            if (lineMark == 3)
                            {
                                int grabPart = 0;
                                while (!resultsPresent)
                                {
                                    // tempProgBar is 0 on the first pass, so the row already split
                                    // from the file's first line is examined before any new line
                                    // is read.
                                    if (tempProgBar > 0)
                                    {
                                        cLine = file.ReadLine();
                                        if (cLine == null)
                                            break;
                                        bStr = cLine.Split(',');
                                    }
                                    if (bStr[0].ToLower().StartsWith("test name"))
                                        grabPart++;
                                    // Only the second "test name" row is used. Cells starting with
                                    // "test name", "serial" or "site" are not tests, and empty
                                    // cells are skipped only before the first header, so a later
                                    // empty cell becomes a header with an empty name. Headers take
                                    // their order as both tnum and index, with units "n/a".
                                    if (bStr[0].ToLower().StartsWith("test name") && grabPart == 2)
                                    {
                                        resultsPresent = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("test name") && !s1.ToLower().StartsWith("serial"))
                                            {
                                                if (opLoop != 0 || s1.Count() >= 1)
                                                {
                                                    if (!s1.ToLower().StartsWith("site"))
                                                    {
                                                        headerData tempHeader = new headerData();
                                                        tempHeader.tName = s1;
                                                        tempHeader.tnum = opLoop.ToString();
                                                        tempHeader.units = "n/a";
                                                        tempHeader.index = opLoop;
                                                        headersSaved.Add(tempHeader);
                                                        tempLogFile.headers.Add(tempHeader);
                                                        opLoop++;
                                                    }
                                                }
                                            }
                                        }
                                        if (bStr[0].ToLower().StartsWith("serial#") || bStr[0].ToLower().StartsWith("serial #") || bStr[0].ToLower().StartsWith("site #") || bStr[0].ToLower().StartsWith("site#"))
                                        {
                                            siteAreaFound = true;
                                            break;
                                        }
                                    }
                                    tempProgBar++;
                                }
                                // Metadata rows up to one starting with "site": a row containing
                                // "test number" replaces tnum for each non-empty cell after the
                                // first, in order, and a cell beyond the header count is passed
                                // over through the catch.
                                while (!siteAreaFound)
                                {
                                    cLine = file.ReadLine();
                                    if (cLine == null)
                                        break;
                                    bStr = cLine.Split(',');
                                    if (bStr[0].ToLower().Contains("test number"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                                opLoop++;
                                            else if (s1.Length >= 1)
                                            {
                                                try
                                                {
                                                    tempLogFile.headers[opLoop - 1].tnum = s1;
                                                    opLoop++;
                                                }
                                                catch (Exception) { opLoop++; }
                                            }
                                        }
                                    }
                                    if (bStr[0].ToLower().StartsWith("site"))
                                    {
                                        siteAreaFound = true;
                                        break;
                                    }
                                    // In the units row each non-empty cell other than the title
                                    // advances opLoop, but the value is taken from column opLoop +
                                    // 1, that is by position just after the first cell.
                                    if (bStr[0].ToLower().StartsWith("units"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("units") && s1.Length >= 1)
                                            {
                                                tempLogFile.headers[opLoop].units = bStr[opLoop + 1];
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("lower"))
                                    {
                                        // Limit rows pass over the title cell and empty cells
                                        // before the first value; colLoop tracks the column and
                                        // opLoop the header. For ",Lower,0.1,0.2" the empty cell
                                        // and the title move colLoop to 2, so header 0 takes 0.1
                                        // and header 1 takes 0.2. A value that does not parse sets
                                        // llim to Double.MinValue and leaves the other three low
                                        // fields unchanged.
                                        int opLoop = 0;
                                        int colLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (s1.ToLower().StartsWith("lower") || opLoop == 0 && s1.Length < 1)
                                                colLoop++;
                                            else
                                            {
                                                try
                                                {
                                                    tempLogFile.headers[opLoop].llim = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].vrLo = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].ftLow = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].qcLow = Convert.ToDouble(bStr[colLoop]);
                                                }
                                                catch { tempLogFile.headers[opLoop].llim = Double.MinValue; }
                                                opLoop++;
                                                colLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("upper"))
                                    {
                                        // The upper-limit row is read the same way; a value that
                                        // does not parse sets ulim to Double.MaxValue.
                                        int opLoop = 0;
                                        int colLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (s1.ToLower().StartsWith("upper") || opLoop == 0 && s1.Length < 1)
                                                colLoop++;
                                            else
                                            {
                                                try
                                                {
                                                    tempLogFile.headers[opLoop].ulim = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].vrHi = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].ftHi = Convert.ToDouble(bStr[colLoop]);
                                                    tempLogFile.headers[opLoop].qcHi = Convert.ToDouble(bStr[colLoop]);
                                                }
                                                catch { tempLogFile.headers[opLoop].ulim = Double.MaxValue; }
                                                opLoop++;
                                                colLoop++;
                                            }
                                        }
                                    }
                                }
                                // Part rows: field 0 site (1 when not a number), field 1 part
                                // number (the previous one plus 1 when not a number), field 2 bin,
                                // where bin 1 passes and any other number fails; an unreadable bin
                                // becomes 1 and no result is set.
                                cLine = file.ReadLine();
                                int part_count = 0;
                                int site_count = 0;
                                while (cLine != null)
                                {
                                    testData3 tempTest = new testData3();
                                    partData tempParts = new partData();
                                    bStr = cLine.Split(',');
                                    int loopCnt1 = 0;
                                    int skipCnt = 0;
                                    try
                                    {
                                        part_count = Convert.ToInt32(bStr[1]);
                                    }
                                    catch (Exception) { part_count++; }
                                    try
                                    {
                                        tempParts.site = Convert.ToInt32(bStr[0]);
                                    }
                                    catch (Exception) { tempParts.site = 1; }
                                    try
                                    {
                                        tempParts.bin = Convert.ToInt32(bStr[2]);
                                        if (tempParts.bin != 1)
                                            tempParts.result = "F";
                                        else
                                            tempParts.result = "P";
                                    }
                                    catch (Exception) { tempParts.bin = 1; }

                                    // Fields 0 to 4 are passed over and values start at field 5,
                                    // going to header 0, 1, 2 and so on: loopCnt1 becomes 1 on
                                    // field 0, skipCnt reaches 5 after field 4, and field 5 uses
                                    // header loopCnt1 - 1 = 0.
                                    foreach (string s1 in bStr)
                                    {
                                        if (loopCnt1 < 1)
                                        {
                                            loopCnt1++;
                                            skipCnt++;
                                        }
                                        else if (skipCnt < 5)
                                            skipCnt++;
                                        else
                                        {
                                            testData3 tempTest1 = new testData3();
                                            try
                                            {
                                                double number;
                                                // A value that parses is stored with the part number
                                                // as deviceNumber and the row number as index, and
                                                // passes when it lies within the header's limits
                                                // inclusive. A cell that does not parse still adds
                                                // an empty result so later columns keep their
                                                // header. Any exception in this block, such as a
                                                // numeric column beyond the header list, shows the
                                                // corrupt-file message and returns from openFile.
                                                bool result = Double.TryParse(s1, out number);
                                                if (result == true)
                                                {
                                                    tempTest1.value = Convert.ToSingle(s1);
                                                    tempTest1.deviceNumber = Convert.ToInt32(part_count);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                    double ulim = tempLogFile.headers[loopCnt1 - 1].ulim;
                                                    double llim = tempLogFile.headers[loopCnt1 - 1].llim;
                                                    if (tempTest1.value <= ulim && tempTest1.value >= llim)
                                                        tempTest1.testResult = "P";
                                                    else
                                                        tempTest1.testResult = "F";
                                                }
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Invalid or corrupted file", "File Error", MessageBoxButton.OK);
                                                file.Close();
                                                bw.Close();
                                                return;
                                            }
                                            try { tempLogFile.headers[loopCnt1 - 1].testdata.Add(tempTest1); }
                                            catch { }
                                            loopCnt1++;
                                        }
                                    }
                                    // site_count is the row number and becomes the part's index,
                                    // so the results of row n point at pdata[n].
                                    tempParts.deviceNum = part_count;
                                    tempParts.index = Convert.ToUInt32(site_count);

                                    tempLogFile.pdata.Add(tempParts);
                                    cLine = file.ReadLine();
                                    site_count++;
                                }
                            }
                            else if (lineMark == 4)
                            {
                                int loopCnt1, site_count;
                                // Layout 4: the first row starting with "serial" gives the test
                                // columns, passing over cells named exactly serial, site, x, y,
                                // time or bin; an empty cell is not passed over and becomes a
                                // header. Later rows set test numbers, limits and units, values
                                // start at column 6, and the units row ends the metadata.
                                while (!resultsPresent)
                                {
                                    if (tempProgBar > 0)
                                    {
                                        cLine = file.ReadLine();
                                        if (cLine == null)
                                            break;
                                        bStr = cLine.Split(',');
                                    }
                                    if (bStr[0].ToLower().StartsWith("serial"))
                                    {
                                        resultsPresent = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().Equals("serial") && !s1.ToLower().Equals("site") && !s1.ToLower().Equals("x") && !s1.ToLower().Equals("y") && !s1.ToLower().Equals("time") && !s1.ToLower().Equals("bin"))
                                            {
                                                headerData tempHeader = new headerData();
                                                tempHeader.tName = s1;
                                                tempHeader.tnum = opLoop.ToString();
                                                tempHeader.units = "n/a";
                                                tempHeader.index = opLoop;
                                                headersSaved.Add(tempHeader);
                                                tempLogFile.headers.Add(tempHeader);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    tempProgBar++;
                                }

                                while (!siteAreaFound)
                                {
                                    cLine = file.ReadLine();
                                    if (cLine == null)
                                        break;
                                    bStr = cLine.Split(',');
                                    // Metadata rows: "number" assigns tnum to each non-empty cell
                                    // after the title, in order; the limit rows and the units row
                                    // read column opLoop + 6 for header opLoop, counting headers
                                    // by non-empty cells. Because the units row sets
                                    // siteAreaFound, limit rows after it would be read as parts.
                                    if (bStr[0].ToLower().Contains("number"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().Equals("number") && !s1.ToLower().Equals(String.Empty))
                                            {
                                                tempLogFile.headers[opLoop].tnum = s1;
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("units"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().Equals("units") && !s1.ToLower().Equals(String.Empty))
                                            {
                                                tempLogFile.headers[opLoop].units = bStr[opLoop + 6];
                                                opLoop++;
                                            }
                                        }
                                        siteAreaFound = true;
                                    }
                                    else if (bStr[0].ToLower().StartsWith("llimit"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().Equals("llimit") && !s1.ToLower().Equals(String.Empty))
                                            {
                                                try
                                                {
                                                    // A low limit that does not parse sets only llim to
                                                    // 0; vrLo, ftLow and qcLow keep their earlier
                                                    // values.
                                                    tempLogFile.headers[opLoop].llim = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].vrLo = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].ftLow = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].qcLow = Convert.ToDouble(bStr[opLoop + 6]);
                                                }
                                                catch { tempLogFile.headers[opLoop].llim = 0; }
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("hlimit"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().Equals("hlimit") && !s1.ToLower().Equals(String.Empty))
                                            {
                                                try
                                                {
                                                    // A high limit that does not parse sets only ulim to
                                                    // 0, leaving the other high fields unchanged.
                                                    tempLogFile.headers[opLoop].ulim = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].vrHi = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].ftHi = Convert.ToDouble(bStr[opLoop + 6]);
                                                    tempLogFile.headers[opLoop].qcHi = Convert.ToDouble(bStr[opLoop + 6]);
                                                }
                                                catch { tempLogFile.headers[opLoop].ulim = 0; }
                                                opLoop++;
                                            }
                                        }
                                    }
                                }

                                // Part rows: field 0 serial (the previous one plus 1 when not a
                                // number), field 1 site, field 2 bin with bin 1 a pass; values
                                // from field 6 on go to header field - 6.
                                cLine = file.ReadLine();
                                loopCnt1 = 0;
                                site_count = 0;
                                while (cLine != null)
                                {
                                    testData3 tempTest = new testData3();
                                    partData tempParts = new partData();
                                    bStr = cLine.Split(',');
                                    int loopCnt2 = 0;
                                    try
                                    {
                                        loopCnt1 = Convert.ToInt32(bStr[0]);
                                    }
                                    catch (Exception) { loopCnt1++; }
                                    try
                                    {
                                        tempParts.site = Convert.ToInt32(bStr[1]);
                                    }
                                    catch (Exception) { tempParts.site = 1; }
                                    try
                                    {
                                        tempParts.bin = Convert.ToInt32(bStr[2]);
                                        if (tempParts.bin != 1)
                                            tempParts.result = "F";
                                        else
                                            tempParts.result = "P";
                                    }
                                    catch (Exception) { tempParts.bin = 1; }

                                    foreach (string s1 in bStr)
                                    {
                                        if (loopCnt2 < 6)
                                            loopCnt2++;
                                        else {
                                            testData3 tempTest1 = new testData3();
                                            double number;
                                            bool result = Double.TryParse(s1, out number);
                                            if (result == true)
                                            {
                                                try
                                                {
                                                    // Convert.ToSingle can throw for text that TryParse
                                                    // accepted as a double, such as 1e300; the sign of
                                                    // the text then picks Single.MinValue or
                                                    // Single.MaxValue.
                                                    tempTest1.value = Convert.ToSingle(s1);
                                                }
                                                catch
                                                {
                                                    if (s1.StartsWith("-") == true)
                                                        tempTest1.value = Single.MinValue;
                                                    else
                                                        tempTest1.value = Single.MaxValue;
                                                }
                                                tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                tempTest1.index = Convert.ToUInt32(site_count);
                                                // A parsed value passes when it lies within the
                                                // header's limits inclusive; a cell that does not
                                                // parse adds an empty result without a pass/fail
                                                // mark, keeping the columns aligned.
                                                double ulim = tempLogFile.headers[loopCnt2 - 6].ulim;
                                                double llim = tempLogFile.headers[loopCnt2 - 6].llim;
                                                if (tempTest1.value <= ulim && tempTest1.value >= llim)
                                                    tempTest1.testResult = "P";
                                                else
                                                    tempTest1.testResult = "F";
                                            }

                                            tempLogFile.headers[loopCnt2 - 6].testdata.Add(tempTest1);
                                            loopCnt2++;
                                        }
                                    }
                                    tempParts.deviceNum = loopCnt1;
                                    tempParts.index = Convert.ToUInt32(site_count);
                                    tempLogFile.pdata.Add(tempParts);
                                    cLine = file.ReadLine();
                                    site_count++;
                                }
                            }
                            else if (lineMark == 0)
                            {
                                int loopCnt1, site_count;
                                // Layout 0, used when no marker was found: the first row starting
                                // with "test name" or "serial#" gives one header per other cell.
                                // With "serial#" the metadata search is skipped and the next line
                                // is already data; otherwise rows up to one starting with "device"
                                // give test numbers, units and limits from column opLoop + 1.
                                while (!resultsPresent)
                                {
                                    if (tempProgBar > 0)
                                    {
                                        cLine = file.ReadLine();
                                        if (cLine == null)
                                            break;
                                        bStr = cLine.Split(',');
                                    }
                                    if (bStr[0].ToLower().StartsWith("test name") || bStr[0].ToLower().StartsWith("serial#"))
                                    {
                                        resultsPresent = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("test name") && !s1.ToLower().StartsWith("serial#"))
                                            {
                                                headerData tempHeader = new headerData();
                                                tempHeader.tName = s1;
                                                tempHeader.tnum = opLoop.ToString();
                                                tempHeader.units = "n/a";
                                                tempHeader.index = opLoop;
                                                headersSaved.Add(tempHeader);
                                                tempLogFile.headers.Add(tempHeader);
                                                opLoop++;
                                            }
                                        }
                                        if (bStr[0].ToLower().StartsWith("serial#"))
                                        {
                                            siteAreaFound = true;
                                            break;
                                        }
                                    }
                                    tempProgBar++;
                                }
                                while (!siteAreaFound)
                                {
                                    cLine = file.ReadLine();
                                    if (cLine == null)
                                        break;
                                    bStr = cLine.Split(',');
                                    // The test number row assigns every cell after the first in
                                    // order, empty ones included, and the assignment has no try,
                                    // so the row may not have more cells than the header count
                                    // plus one.
                                    if (bStr[0].ToLower().Contains("test number"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                tempLogFile.headers[opLoop - 1].tnum = s1;
                                                opLoop++;
                                            }
                                        }
                                    }
                                    if (bStr[0].ToLower().StartsWith("device"))
                                    {
                                        siteAreaFound = true;
                                        break;
                                    }
                                    if (bStr[0].ToLower().StartsWith("units"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("units"))
                                            {
                                                tempLogFile.headers[opLoop].units = bStr[opLoop + 1];
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("lower"))
                                    {
                                        // A limit that does not parse sets llim, or ulim in the
                                        // upper row, to 0, leaving the ft, qc and vr fields
                                        // unchanged.
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("lower"))
                                            {
                                                try
                                                {
                                                    tempLogFile.headers[opLoop].llim = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].vrLo = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].ftLow = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].qcLow = Convert.ToDouble(bStr[opLoop + 1]);
                                                }
                                                catch { tempLogFile.headers[opLoop].llim = 0; }
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().StartsWith("upper"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("upper"))
                                            {
                                                try
                                                {
                                                    tempLogFile.headers[opLoop].ulim = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].vrHi = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].ftHi = Convert.ToDouble(bStr[opLoop + 1]);
                                                    tempLogFile.headers[opLoop].qcHi = Convert.ToDouble(bStr[opLoop + 1]);
                                                }
                                                catch { tempLogFile.headers[opLoop].ulim = 0; }
                                                opLoop++;
                                            }
                                        }
                                    }
                                }
                                // Part rows: field 0 must be an integer device number and every
                                // later cell is a result for header field - 1. This layout carries
                                // no bin or pass/fail column, so every part is stored with bin 1
                                // and result P.
                                cLine = file.ReadLine();
                                loopCnt1 = 0;
                                site_count = 0;
                                while (cLine != null)
                                {
                                    testData3 tempTest = new testData3();
                                    partData tempParts = new partData();
                                    bStr = cLine.Split(',');
                                    int loopCnt2 = 0;
                                    loopCnt1 = Convert.ToInt32(bStr[0]);
                                    foreach (string s1 in bStr)
                                    {
                                        if (loopCnt2 == 0)
                                        {
                                            loopCnt2++;
                                        }
                                        else
                                        {
                                            testData3 tempTest1 = new testData3();
                                            try
                                            {
                                                double number;
                                                // A cell that does not parse still adds an empty
                                                // result so later columns stay aligned; any
                                                // exception shows the corrupt-file message, closes
                                                // the reader and bw, and returns.
                                                bool result = Double.TryParse(s1, out number);
                                                if (result == true)
                                                {
                                                    tempTest1.value = Convert.ToSingle(s1);
                                                    tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                }
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Invalid or corrupted file", "File Error", MessageBoxButton.OK);
                                                file.Close();
                                                bw.Close();
                                                return;
                                            }
                                            tempLogFile.headers[loopCnt2 - 1].testdata.Add(tempTest1);
                                            loopCnt2++;
                                        }
                                    }
                                    tempParts.bin = 1;
                                    tempParts.result = "P";
                                    tempParts.deviceNum = loopCnt1;
                                    tempParts.index = Convert.ToUInt32(site_count);

                                    tempLogFile.pdata.Add(tempParts);
                                    cLine = file.ReadLine();
                                    loopCnt1++;
                                    site_count++;
                                }
                            }
                            else if (lineMark == 1)
                            {
                                // Layout 1 first collects column lists from metadata rows, each
                                // dropping the row's first cell: test numbers from the ".PRG
                                // Line#" row (matched case-sensitively here, unlike the marker
                                // scan), high limits from "uplimit", low limits from "downlimit"
                                // and units from "unit". The "serial" row then builds the headers
                                // from those lists by position, so they must all come before it
                                // and be at least as long.
                                bool foundProg = false, foundUpprLimit = false, foundLowLimit = false, foundUnits = false;
                                // Positions of the prober x, prober y, site and bin columns,
                                // counted from the cell after the first; -1 means the column was
                                // not found.
                                int siteLocat = -1, xLocat = -1, yLocat = -1, binLocat = -1;
                                int loopCnt1, site_count;
                                List<string> strTestName = new List<string>();
                                List<double> dblUpprLimit = new List<double>();
                                List<double> dblLowLimit = new List<double>();
                                List<string> strTestUnit = new List<string>();
                                while (!resultsPresent)
                                {
                                    if (tempProgBar > 0)
                                    {
                                        cLine = file.ReadLine();
                                        if (cLine == null)
                                            break;
                                        bStr = cLine.Split(',');
                                    }
                                    if (bStr[0].Contains(".PRG Line#"))
                                    {
                                        foundProg = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                strTestName.Add(s1.Trim());
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("uplimit"))
                                    {
                                        foundUpprLimit = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                double dblTemp;
                                                // A limit cell that does not parse is stored as 0 so
                                                // the list stays aligned with the columns.
                                                bool result = Double.TryParse(s1, out dblTemp);
                                                if (result == true)
                                                    dblTemp = Convert.ToDouble(s1);
                                                else
                                                    dblTemp = 0;
                                                dblUpprLimit.Add(dblTemp);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("downlimit"))
                                    {
                                        foundLowLimit = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                double dblTemp;
                                                bool result = Double.TryParse(s1, out dblTemp);
                                                if (result == true)
                                                    dblTemp = Convert.ToDouble(s1);
                                                else
                                                    dblTemp = 0;
                                                dblLowLimit.Add(dblTemp);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("unit"))
                                    {
                                        foundUnits = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                strTestUnit.Add(s1.Trim());
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("test_program"))
                                    {
                                        // Single-value rows copy field 1: test_program to
                                        // testName, lotid to lotID, operator to operatorName,
                                        // test_id to testStation, spec_no to spec_ver and date to
                                        // date. They are tested with Contains in this order, so a
                                        // title matching two of them takes the earlier one.
                                        string testProgram = bStr[1];
                                        tempLogFile.testName = testProgram;
                                    }
                                    else if (bStr[0].ToLower().Contains("runcard"))
                                    {
                                        string tempRuncard = bStr[1];
                                    }
                                    else if (bStr[0].ToLower().Contains("lotid"))
                                    {
                                        string tempLotID = bStr[1];
                                        tempLogFile.lotID = tempLotID;
                                    }
                                    else if (bStr[0].ToLower().Contains("operator"))
                                    {
                                        string tempOprtr = bStr[1];
                                        tempLogFile.operatorName = tempOprtr;
                                    }
                                    else if (bStr[0].ToLower().Contains("test_id"))
                                    {
                                        string tempTestID = bStr[1];
                                        tempLogFile.testStation = tempTestID;
                                    }
                                    else if (bStr[0].ToLower().Contains("probercard"))
                                    {
                                        string tempProbCard = bStr[1];
                                    }
                                    else if (bStr[0].ToLower().Contains("spec_no"))
                                    {
                                        string tempSpecNo = bStr[1];
                                        tempLogFile.spec_ver = tempSpecNo;
                                    }
                                    else if (bStr[0].ToLower().Contains("date"))
                                    {
                                        string tempDate = bStr[1];
                                        tempLogFile.date = tempDate;
                                    }

                                    // The serial row ends the search. Every cell not starting with
                                    // "serial#" becomes a header: its trimmed text is the name,
                                    // the ".PRG Line#" cell at the same position is the tnum (the
                                    // position itself when that cell is empty), and units and
                                    // limits come from the same position; index and tnumIndex are
                                    // the position.
                                    if (bStr[0].ToLower().Contains("serial"))
                                    {
                                        resultsPresent = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (!s1.ToLower().StartsWith("serial#"))
                                            {
                                                headerData tempHeader = new headerData();
                                                tempHeader.tName = s1.Trim();
                                                string tnumTemp = strTestName[opLoop];
                                                if (String.IsNullOrEmpty(tnumTemp))
                                                    tempHeader.tnum = opLoop.ToString();
                                                else
                                                    tempHeader.tnum = strTestName[opLoop];
                                                // Columns whose names contain proberx#, probery#,
                                                // site# or bin# are remembered so each part row can
                                                // read them; they stay headers with results of their
                                                // own.
                                                if (tempHeader.tName.ToLower().Contains("proberx#"))
                                                    xLocat = opLoop;
                                                else if (tempHeader.tName.ToLower().Contains("probery#"))
                                                    yLocat = opLoop;
                                                else if (tempHeader.tName.ToLower().Contains("site#"))
                                                    siteLocat = opLoop;
                                                else if (tempHeader.tName.ToLower().Contains("bin#"))
                                                    binLocat = opLoop;
                                                tempHeader.units = strTestUnit[opLoop];
                                                tempHeader.index = opLoop;
                                                tempHeader.tnumIndex = opLoop;
                                                tempHeader.llim = dblLowLimit[opLoop];
                                                tempHeader.ulim = dblUpprLimit[opLoop];
                                                tempHeader.ftLow = dblLowLimit[opLoop];
                                                tempHeader.ftHi = dblUpprLimit[opLoop];
                                                tempHeader.qcLow = dblLowLimit[opLoop];
                                                tempHeader.qcHi = dblUpprLimit[opLoop];
                                                tempHeader.vrLo = dblLowLimit[opLoop];
                                                tempHeader.vrHi = dblUpprLimit[opLoop];
                                                headersSaved.Add(tempHeader);
                                                tempLogFile.headers.Add(tempHeader);
                                                opLoop++;
                                            }
                                        }
                                        siteAreaFound = true;
                                        break;
                                    }
                                    tempProgBar++;
                                }
                                // Data rows: field 0 is the device number and each later cell a
                                // result for header field - 1, with cells that do not parse stored
                                // as 0. The located columns are read at locator + 1 because the
                                // locators count from the cell after the first.
                                cLine = file.ReadLine();
                                loopCnt1 = 0;
                                site_count = 0;
                                while (cLine != null)
                                {
                                    testData3 tempTest = new testData3();
                                    partData tempParts = new partData();
                                    bStr = cLine.Split(',');
                                    int loopCnt2 = 0;
                                    loopCnt1 = Convert.ToInt32(bStr[0]);
                                    foreach (string s1 in bStr)
                                    {
                                        if (loopCnt2 == 0)
                                        {
                                            loopCnt2++;
                                        }
                                        else
                                        {
                                            testData3 tempTest1 = new testData3();
                                            try
                                            {
                                                double number;
                                                bool result = Double.TryParse(s1, out number);
                                                if (result == true)
                                                {
                                                    tempTest1.value = Convert.ToSingle(s1);
                                                    tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                }
                                                else
                                                {
                                                    tempTest1.value = 0;
                                                    tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                }
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Invalid or corrupted file", "File Error", MessageBoxButton.OK);
                                                file.Close();
                                                bw.Close();
                                                return;
                                            }
                                            try
                                            {
                                                // Every result also copies site, bin and coordinates
                                                // from its row's located columns, falling back to 0
                                                // when the conversion throws.
                                                tempTest1.site = Convert.ToInt16(bStr[siteLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.site = 0; }
                                            try
                                            {
                                                tempTest1.bin = Convert.ToInt16(bStr[binLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.bin = 0; }
                                            try
                                            {
                                                tempTest1.xCoord = Convert.ToInt16(bStr[xLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.xCoord = 0; }
                                            try
                                            {
                                                tempTest1.yCoord = Convert.ToInt16(bStr[yLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.yCoord = 0; }
                                            // A result fails when it is above ulim or below llim:
                                            // 1.2 against limits 0 to 1 fails, while 1.0 passes.
                                            if (tempTest1.value > tempLogFile.headers[loopCnt2 - 1].ulim || tempTest1.value < tempLogFile.headers[loopCnt2 - 1].llim)
                                                tempTest1.testResult = "F";
                                            else
                                                tempTest1.testResult = "P";
                                            tempLogFile.headers[loopCnt2 - 1].testdata.Add(tempTest1);
                                            loopCnt2++;
                                        }
                                    }
                                    // Part fields come from the located columns or fall back to
                                    // bin 1, site 0 and coordinates 0; bin 1 is the only passing
                                    // bin, so bin 7 gives F.
                                    if (binLocat >= 0)
                                    {
                                        tempParts.bin = Convert.ToInt16(bStr[binLocat + 1]);
                                    }
                                    else
                                        tempParts.bin = 1;
                                    if (siteLocat >= 0)
                                    {
                                        tempParts.site = Convert.ToInt16(bStr[siteLocat + 1]);
                                    }
                                    else
                                        tempParts.site = 0;
                                    if (xLocat >= 0)
                                    {
                                        tempParts.x_coord = Convert.ToInt16(bStr[xLocat + 1]);
                                    }
                                    else
                                        tempParts.x_coord = 0;
                                    if (yLocat >= 0)
                                    {
                                        tempParts.y_coord = Convert.ToInt16(bStr[yLocat + 1]);
                                    }
                                    else
                                        tempParts.y_coord = 0;
                                    if (tempParts.bin == 1)
                                        tempParts.result = "P";
                                    else
                                        tempParts.result = "F";
                                    tempParts.deviceNum = loopCnt1;
                                    tempParts.index = Convert.ToUInt32(site_count);
                                    tempLogFile.pdata.Add(tempParts);
                                    cLine = file.ReadLine();
                                    loopCnt1++;
                                    site_count++;
                                }
                            }
                            else if (lineMark == 2)
                            {
                                // Layout 2 also builds headers from column lists, but the header
                                // list is created when the "lowl" row is read, so the "parameter",
                                // "tests#", "highl" and "unit" rows must come before it; a row
                                // whose first cell contains "pid" ends the metadata.
                                bool foundProg = false, foundUpprLimit = false, foundLowLimit = false, foundUnits = false;
                                int bin_numLocat = -1, sbin_numLocat = -1, siteLocat = -1, xLocat = -1, yLocat = -1;
                                int loopCnt1, site_count;
                                List<string> strTestName = new List<string>();
                                List<string> strTestName1 = new List<string>();
                                List<double> dblUpprLimit = new List<double>();
                                List<double> dblLowLimit = new List<double>();
                                List<string> strTestUnit = new List<string>();
                                while (!resultsPresent)
                                {
                                    if (tempProgBar > 0)
                                    {
                                        cLine = file.ReadLine();
                                        if (cLine == null)
                                            break;
                                        bStr = cLine.Split(',');
                                    }
                                    // The parameter row gives the names; die_x, die_y, site and
                                    // sbin columns are located by exact match after trimming and
                                    // lower-casing, counted from the cell after the first.
                                    if (bStr[0].ToLower().Contains("parameter"))
                                    {
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                string temp4 = s1.Trim();
                                                if (temp4.ToLower().Equals("die_x"))
                                                    xLocat = opLoop - 1;
                                                else if (temp4.ToLower().Equals("die_y"))
                                                    yLocat = opLoop - 1;
                                                else if (temp4.ToLower().Equals("site"))
                                                    siteLocat = opLoop - 1;
                                                else if (temp4.ToLower().Equals("sbin"))
                                                    sbin_numLocat = opLoop - 1;
                                                strTestName.Add(temp4);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    // The tests# row gives each column's tnum as trimmed text.
                                    if (bStr[0].ToLower().Contains("tests#"))
                                    {
                                        foundProg = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                string temp4 = s1.Trim();
                                                double dblTemp;
                                                bool result = Double.TryParse(s1, out dblTemp);
                                                if (result == true)
                                                    bin_numLocat = opLoop - 1;
                                                strTestName1.Add(temp4);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("highl"))
                                    {
                                        foundUpprLimit = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                double dblTemp;
                                                bool result = Double.TryParse(s1, out dblTemp);
                                                if (result == true)
                                                    dblTemp = Convert.ToDouble(s1);
                                                else
                                                    dblTemp = 0;
                                                dblUpprLimit.Add(dblTemp);
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("lowl"))
                                    {
                                        foundLowLimit = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                double dblTemp;
                                                bool result = Double.TryParse(s1, out dblTemp);
                                                if (result == true)
                                                    dblTemp = Convert.ToDouble(s1);
                                                else
                                                    dblTemp = 0;
                                                dblLowLimit.Add(dblTemp);
                                                opLoop++;
                                            }
                                        }
                                        // Headers are built by walking the name list; the tests#,
                                        // unit and limit lists are read at the same position, so
                                        // each must be at least as long as the name list.
                                        resultsPresent = true;
                                        int opLoop1 = 0;
                                        foreach (string s1 in strTestName)
                                        {
                                            string temp3 = strTestName1[opLoop1];
                                            headerData tempHeader = new headerData();
                                            tempHeader.tName = s1.Trim();
                                            tempHeader.tnum = temp3;
                                            tempHeader.units = strTestUnit[opLoop1];
                                            tempHeader.index = opLoop1;
                                            tempHeader.tnumIndex = opLoop1;
                                            tempHeader.llim = dblLowLimit[opLoop1];
                                            tempHeader.ulim = dblUpprLimit[opLoop1];
                                            tempHeader.ftLow = dblLowLimit[opLoop1];
                                            tempHeader.ftHi = dblUpprLimit[opLoop1];
                                            tempHeader.qcLow = dblLowLimit[opLoop1];
                                            tempHeader.qcHi = dblUpprLimit[opLoop1];
                                            tempHeader.vrLo = dblLowLimit[opLoop1];
                                            tempHeader.vrHi = dblUpprLimit[opLoop1];
                                            headersSaved.Add(tempHeader);
                                            tempLogFile.headers.Add(tempHeader);
                                            opLoop1++;
                                        }
                                    }
                                    else if (bStr[0].ToLower().Equals("unit"))
                                    {
                                        foundUnits = true;
                                        int opLoop = 0;
                                        foreach (string s1 in bStr)
                                        {
                                            if (opLoop == 0)
                                            {
                                                opLoop++;
                                            }
                                            else
                                            {
                                                strTestUnit.Add(s1.Trim());
                                                opLoop++;
                                            }
                                        }
                                    }
                                    else if (bStr[0].ToLower().Contains("programname"))
                                    {
                                        // Metadata rows: programname, programrevision, operator,
                                        // test_id and spec_no match with Contains, while lot,
                                        // sublot, testername and date must equal the title
                                        // exactly; each copies field 1 into the log.
                                        string testProgramName = bStr[1];
                                        tempLogFile.testName = testProgramName;
                                    }
                                    else if (bStr[0].ToLower().Contains("programrevision"))
                                    {
                                        string tempProgramRev = bStr[1];
                                        tempLogFile.testRevision = tempProgramRev;
                                    }
                                    else if (bStr[0].ToLower().Equals("lot"))
                                    {
                                        string tempLotID = bStr[1];
                                        tempLogFile.lotID = tempLotID;
                                    }
                                    else if (bStr[0].ToLower().Equals("sublot"))
                                    {
                                        string tempSLotID = bStr[1];
                                        tempLogFile.subLotID = tempSLotID;
                                    }
                                    else if (bStr[0].ToLower().Equals("testername"))
                                    {
                                        string test_platform = bStr[1];
                                        tempLogFile.testPlatform = test_platform;
                                    }
                                    else if (bStr[0].ToLower().Contains("operator"))
                                    {
                                        string tempOprtr = bStr[1];
                                        tempLogFile.operatorName = tempOprtr;
                                    }
                                    else if (bStr[0].ToLower().Contains("test_id"))
                                    {
                                        string tempTestID = bStr[1];
                                        tempLogFile.testStation = tempTestID;
                                    }
                                    else if (bStr[0].ToLower().Contains("probercard"))
                                    {
                                        string tempProbCard = bStr[1];
                                    }
                                    else if (bStr[0].ToLower().Contains("spec_no"))
                                    {
                                        string tempSpecNo = bStr[1];
                                        tempLogFile.spec_ver = tempSpecNo;
                                    }
                                    else if (bStr[0].ToLower().Equals("date"))
                                    {
                                        string tempDate = bStr[1];
                                        tempLogFile.date = tempDate;
                                    }

                                    if (bStr[0].ToLower().Contains("pid"))
                                    {
                                        siteAreaFound = true;
                                        break;
                                    }
                                    tempProgBar++;
                                }

                                // Data rows: the first four characters of field 0 are removed and
                                // the rest is the device number, so "PID-25" gives 25. Later cells
                                // are results for header field - 1, cells that do not parse count
                                // as 0, and the guard stops once the header list is used up.
                                cLine = file.ReadLine();
                                loopCnt1 = 0;
                                site_count = 0;
                                while (cLine != null)
                                {
                                    testData3 tempTest = new testData3();
                                    partData tempParts = new partData();
                                    bStr = cLine.Split(',');
                                    int loopCnt2 = 0;
                                    loopCnt1 = Convert.ToInt32(Convert.ToString(bStr[0]).Remove(0, 4));
                                    foreach (string s1 in bStr)
                                    {
                                        if (loopCnt2 == 0)
                                        {
                                            loopCnt2++;
                                        }
                                        else
                                        {
                                            testData3 tempTest1 = new testData3();
                                            try
                                            {
                                                double number;
                                                bool result = Double.TryParse(s1, out number);
                                                if (result == true)
                                                {
                                                    tempTest1.value = Convert.ToSingle(s1);
                                                    tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                }
                                                else
                                                {
                                                    tempTest1.value = 0;
                                                    tempTest1.deviceNumber = Convert.ToInt32(loopCnt1);
                                                    tempTest1.index = Convert.ToUInt32(site_count);
                                                }
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Invalid or corrupted file", "File Error", MessageBoxButton.OK);
                                                file.Close();
                                                bw.Close();
                                                return;
                                            }
                                            try
                                            {
                                                tempTest1.site = Convert.ToInt16(bStr[siteLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.site = 0; }
                                            try
                                            {
                                                tempTest1.bin = Convert.ToInt16(bStr[sbin_numLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.bin = 0; }
                                            try
                                            {
                                                tempTest1.xCoord = Convert.ToInt16(bStr[xLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.xCoord = 0; }
                                            try
                                            {
                                                tempTest1.yCoord = Convert.ToInt16(bStr[yLocat + 1]);
                                            }
                                            catch (Exception) { tempTest1.yCoord = 0; }
                                            if (loopCnt2 > tempLogFile.headers.Count())        // protect against more results than headers
                                                break;
                                            if (tempTest1.value > tempLogFile.headers[loopCnt2 - 1].ulim || tempTest1.value < tempLogFile.headers[loopCnt2 - 1].llim)
                                                tempTest1.testResult = "F";
                                            else
                                                tempTest1.testResult = "P";
                                            tempLogFile.headers[loopCnt2 - 1].testdata.Add(tempTest1);
                                            loopCnt2++;
                                        }
                                    }
                                    // The part bin comes from the sbin column when it was located,
                                    // else 1; bin 1 passes and any other bin fails.
                                    if (sbin_numLocat >= 0)
                                    {
                                        tempParts.bin = Convert.ToInt16(bStr[sbin_numLocat + 1]);
                                    }
                                    else
                                        tempParts.bin = 1;
                                    if (siteLocat >= 0)
                                    {
                                        tempParts.site = Convert.ToInt16(bStr[siteLocat + 1]);
                                    }
                                    else
                                        tempParts.site = 0;
                                    if (xLocat >= 0)
                                    {
                                        tempParts.x_coord = Convert.ToInt16(bStr[xLocat + 1]);
                                    }
                                    else
                                        tempParts.x_coord = 0;
                                    if (yLocat >= 0)
                                    {
                                        tempParts.y_coord = Convert.ToInt16(bStr[yLocat + 1]);
                                    }
                                    else
                                        tempParts.y_coord = 0;
                                    if (tempParts.bin == 1)
                                        tempParts.result = "P";
                                    else
                                        tempParts.result = "F";
                                    tempParts.deviceNum = loopCnt1;
                                    tempParts.index = Convert.ToUInt32(site_count);
                                    tempLogFile.pdata.Add(tempParts);
                                    cLine = file.ReadLine();
                                    loopCnt1++;
                                    site_count++;
                                }
                            }
                            // countTests runs for the marker layouts only, once all parts and
                            // results are in place; the transposed "test #" layout does not reach
                            // it.
                            countTests(tempLogFile);
                        }

                        // Every CSV load that gets here is added to the list whatever
                        // replaceLimits says, and openDlg is cleared after the add.
                        if (tempLogFile.userName == null)
                            tempLogFile.userName = tempLogFile.logFileName;
                        logFileData.Add(tempLogFile);
                        listBox1.ItemsSource = logFileData;
                        listBox1.DisplayMemberPath = "userName";
                        openDlg = false;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    else if (fileType == 6)
                    {
                        // Excel limit sheet: bw takes its background from cset and is shown, Excel
                        // is started through COM interop and the workbook opened, and the used
                        // range of the first sheet is read as one limit record per row with titles
                        // in row 1.
                        bw.Background = cset.backGroundColor;
                        bw.Show();
                        // containers for excel data
                        Microsoft.Office.Interop.Excel.Application xlApp = null;
                        Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;
                        Microsoft.Office.Interop.Excel.Worksheet xlWorksheet = null;
                        xlApp = new Microsoft.Office.Interop.Excel.Application();

                        // The third argument opens the workbook read-only.
                        xlWorkbook = xlApp.Workbooks.Open(s, 0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                        // Sheets is indexed from 1, so index 1 is the first sheet.
                        xlWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkbook.Sheets[1];
                        // load the used range of the data to an object for iteration
                        Microsoft.Office.Interop.Excel.Range xlRange = xlWorksheet.UsedRange;
                        // Rows and columns count the used range, and Value2 is indexed from 1
                        // relative to that range, so row 1 is its first row even when the sheet's
                        // data starts further down.
                        int numRows = xlRange.Rows.Count; // total rows
                        int numCols = xlRange.Columns.Count; // total columns

                        List<headerData> tempHDRs = new List<headerData>(); // limits read from the sheet
                        int tnumCol = 1, nameCol = 2, unitCol = 3, ulimCol = 4, llimCol = 5;   // default column layout
                        string fileSN;

                        // map the columns from the titles in the first row
                        for (int col = 1; col <= numCols; col++)
                        {
                            if (xlRange.Value2[1, col] == null)
                                continue;
                            // Titles are matched case-insensitively in this order: test number,
                            // name, unit, upper limit, lower limit, serial. Any title containing
                            // "name" is taken as the name column, so the test-number checks must
                            // run first; a title matching nothing leaves the default column.
                            if (xlRange.Value2[1, col].ToLower().Contains("tnum") || xlRange.Value2[1, col].ToLower().Contains("test number") || xlRange.Value2[1, col].ToLower().Contains("test #"))
                                tnumCol = col;
                            else if (xlRange.Value2[1, col].ToLower().Contains("tname") || xlRange.Value2[1, col].ToLower().Contains("test name") || xlRange.Value2[1, col].ToLower().Contains("name"))
                                nameCol = col;
                            else if (xlRange.Value2[1, col].ToLower().Contains("unit"))
                                unitCol = col;
                            else if (xlRange.Value2[1, col].ToLower().Contains("ulim") || xlRange.Value2[1, col].ToLower().Contains("upper lim") || xlRange.Value2[1, col].ToLower().Contains("hi limit"))
                                ulimCol = col;
                            else if (xlRange.Value2[1, col].ToLower().Contains("llim") || xlRange.Value2[1, col].ToLower().Contains("lower lim") || xlRange.Value2[1, col].ToLower().Contains("low limit"))
                                llimCol = col;
                            else if (xlRange.Value2[1, col].ToLower().Contains("sn"))
                            {
                                // A title containing "sn" is split on the upper-case "SN" and the
                                // text after it kept as fileSN.
                                bStr = xlRange.Value2[1, col].Split(new string[] { "SN" }, StringSplitOptions.None);
                                fileSN = bStr[1];
                            }
                        }

                        // read one limit record per row
                        for (int row = 2; row <= numRows; row++)
                        {
                            headerData tempHDR = new headerData();
                            // tnum is converted to text so a numeric cell such as 1200 compares
                            // with header tnums as "1200".
                            string limTnum = Convert.ToString(xlRange.Value2[row, tnumCol]);
                            string limName = xlRange.Value2[row, nameCol];
                            string limUnits = xlRange.Value2[row, unitCol];
                            double limHi = Convert.ToDouble(xlRange.Value2[row, ulimCol]);
                            double limLo = Convert.ToDouble(xlRange.Value2[row, llimCol]);
                            tempHDR.tnum = limTnum;
                            tempHDR.tName = limName;
                            tempHDR.ulim = limHi;
                            tempHDR.llim = limLo;
                            tempHDRs.Add(tempHDR);
                            // Progress counts rows: the bar runs from 0 to numRows and is set to
                            // row - 1 on every row, with DoEvents after each.
                            remainedFileLength = row - 1;
                            if (row == 2)
                            {
                                bw.label11.Visibility = System.Windows.Visibility.Visible;
                                bw.progressBar1.Value = 0;
                                bw.progressBar1.Visibility = System.Windows.Visibility.Visible;
                                bw.progressBar1.Minimum = 0;
                                bw.progressBar1.Maximum = numRows;
                            }
                            bw.label6.Content = "Tests Processed : " + (row - 1);
                            bw.label11.Content = "File Progress";
                            bw.progressBar1.Value = remainedFileLength;
                            System.Windows.Forms.Application.DoEvents();
                        }

                        // apply the limits to the selected log
                        logData selectedLog = (logData)listBox1.SelectedItem;
                        // Limits go onto the log selected in listBox1 only when one is selected
                        // and the sheet had rows. hdrPos stays 0, so a header whose tnum equals
                        // the first limit row's takes that row directly; every other header scans
                        // all limit rows and the last match wins. All four limit pairs are
                        // overwritten together.
                        if (selectedLog != null && tempHDRs.Count > 0)
                        {
                            int hdrPos = 0;
                            foreach (headerData logHeader in selectedLog.headers)
                            {
                                if (hdrPos < tempHDRs.Count && tempHDRs[hdrPos].tnum == logHeader.tnum)
                                {
                                    logHeader.ulim = tempHDRs[hdrPos].ulim;
                                    logHeader.llim = tempHDRs[hdrPos].llim;
                                    logHeader.ftHi = tempHDRs[hdrPos].ulim;
                                    logHeader.ftLow = tempHDRs[hdrPos].llim;
                                    logHeader.qcHi = tempHDRs[hdrPos].ulim;
                                    logHeader.qcLow = tempHDRs[hdrPos].llim;
                                    logHeader.vrHi = tempHDRs[hdrPos].ulim;
                                    logHeader.vrLo = tempHDRs[hdrPos].llim;
                                }
                                else
                                {
                                    foreach (headerData limHeader in tempHDRs)
                                    {
                                        if (limHeader.tnum == logHeader.tnum)
                                        {
                                            logHeader.ulim = limHeader.ulim;
                                            logHeader.llim = limHeader.llim;
                                            logHeader.ftHi = limHeader.ulim;
                                            logHeader.ftLow = limHeader.llim;
                                            logHeader.qcHi = limHeader.ulim;
                                            logHeader.qcLow = limHeader.llim;
                                            logHeader.vrHi = limHeader.ulim;
                                            logHeader.vrLo = limHeader.llim;
                                        }
                                    }
                                }
                            }
                        }
                        // The workbook is closed and Excel told to quit before the file is opened
                        // again as text.
                        xlWorkbook.Close();
                        xlApp.Quit();

                        // The .xlsx is then opened as a plain text stream and read line by line;
                        // only a first line whose first cell contains "test #" leads to parsing,
                        // in the same transposed layout as the CSV path, with the results going
                        // into tempLogFile.
                        System.IO.FileStream fs2;
                        try { fs2 = new System.IO.FileStream(s, System.IO.FileMode.Open, System.IO.FileAccess.Read); }
                        catch
                        {
                            System.Windows.MessageBox.Show("File is use, please close and try again.", "File Error", MessageBoxButton.OK);
                            bw.Close();
                            break;
                        }
                        System.IO.StreamReader file = new System.IO.StreamReader(fs2);
                        cLine = file.ReadLine();
                        if (cLine == null)
                            break;
                        bStr = cLine.Split(',');
                        if (bStr[0].ToLower().Contains("test #"))
                        {
                            string[] tempStrings = bStr;
                            cLine = file.ReadLine();
                            if (cLine == null)
                                break;
                            bStr = cLine.Split(',');
                            string[] cArr = bStr;
                            for (int i = 0; i < tempStrings.Length; i++)
                            {
                                if (tempStrings[i] != "")
                                    hold1.Add(tempStrings[i]);
                            }
                            hold1.RemoveRange(0, 5);
                            for (int i = 0; i < cArr.Length; i++)
                            {
                                if (cArr[i] != "")
                                    hold2.Add(cArr[i]);
                            }
                            int loopCnt1 = 0;
                            int loopCnt2 = 0;
                            foreach (string tempNum in hold1)
                            {
                                partData part_data = new partData();
                                try
                                {
                                    part_data.deviceNum = Convert.ToInt32(tempNum.Remove(0, 2));
                                    part_data.index = (uint)loopCnt2;
                                    if (hold2[loopCnt1] == "PASS")
                                        part_data.result = "P";
                                    else
                                        part_data.result = "F";
                                    tempLogFile.pdata.Add(part_data);
                                    loopCnt2++;
                                }
                                catch (Exception) { continue; }
                                loopCnt1++;
                            }
                            int loopCnt3 = 0;
                            do
                            {
                                cLine = file.ReadLine();
                                if (cLine == null)
                                    break;
                                bStr = cLine.Split(',');
                                headerData tempHeader = new headerData();
                                tempHeader.index = loopCnt3;
                                tempHeader.tnum = bStr[0];
                                tempHeader.tName = bStr[1];
                                tempHeader.units = bStr[2];
                                tempHeader.llim = Convert.ToDouble(bStr[3]);
                                tempHeader.ulim = Convert.ToDouble(bStr[4]);
                                List<string> tempStr1 = new List<string>();
                                foreach (string s1 in bStr)
                                {
                                    tempStr1.Add(s1);
                                }
                                tempStr1.RemoveRange(0, 5);
                                uint loopCnt = 0;
                                foreach (string s1 in tempStr1)
                                {
                                    testData3 testTemp = new testData3();
                                    try
                                    {
                                        testTemp.value = Convert.ToSingle(s1);
                                        testTemp.index = loopCnt;
                                        tempHeader.testdata.Add(testTemp);
                                        loopCnt++;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                                tempLogFile.headers.Add(tempHeader);
                                loopCnt3++;
                            } while (bStr[0] != null);
                            // Each result copies its part's fields from pdata by index, as in the
                            // CSV transposed layout.
                            logData tempLog1 = tempLogFile;
                            int loopBegin = 0;
                            int loopIn = 0;
                            foreach (headerData tempHeader in tempLog1.headers)
                            {
                                loopIn++;
                                if (loopIn == 1)
                                {
                                    bw.progressBar1.Value = loopBegin;
                                    System.Windows.Forms.Application.DoEvents();
                                }
                                else if (loopIn > 10)
                                    loopIn = 0;
                                foreach (testData3 tempTest in tempHeader.testdata)
                                {
                                    if (tempTest.index < tempLog1.pdata.Count)
                                    {
                                        tempLog1.pdata[(int)tempTest.index].tCount++;         // used to filter parts without any tests due to filter, etc
                                        tempTest.deviceNumber = tempLog1.pdata[(int)tempTest.index].deviceNum;
                                        tempTest.bin = tempLog1.pdata[(int)tempTest.index].bin;
                                        tempTest.partFiltered = tempLog1.pdata[(int)tempTest.index].filtered;
                                        tempTest.partResult = tempLog1.pdata[(int)tempTest.index].result;
                                        tempTest.site = tempLog1.pdata[(int)tempTest.index].site;
                                        tempTest.head = tempLog1.pdata[(int)tempTest.index].head;
                                        tempTest.xCoord = tempLog1.pdata[(int)tempTest.index].x_coord;
                                        tempTest.yCoord = tempLog1.pdata[(int)tempTest.index].y_coord;
                                    }
                                }
                                loopBegin++;
                            }
                        }
                    }
                }
            }

            // End of the pass: the list is refreshed and its last entry selected, which is the new
            // log when one was added.
            listBox1.Items.Refresh();
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            // In wafer-map mode TB_wMapPF_Click is run with a null event argument after the
            // selection changes.
            if (waferMapMode)
                TB_wMapPF_Click(this, null);
            // The arrow cursor returns only on a pass that reaches this point.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }

    }
}
