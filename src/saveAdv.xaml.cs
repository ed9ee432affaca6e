/*
 * Writes a loaded test log out to a file the user picks, in one of several formats: a comma-based
 * log format, STDF V4 records, a transposed CSV, a per-part datalog CSV, an Excel workbook built
 * through Office Interop, and a wide one-row-per-part CSV. The log is a logData whose headers hold
 * the tests, each with per-part testdata records, and whose pdata holds the parts. It comes either
 * from the application's selected list item or from the constructor argument, and its headers are
 * bound to a grid. There are two save paths. saveBTN1_Click asks for a path and takes the format
 * from the dialog's filter index. button2_Click builds its dialog from the file-type combo box and
 * hands the path to saveFile, which reads the format back from the combo. Both narrow the parts by
 * the checked radio button, number them by device number or by a running counter, show a
 * busyWindow while writing, and then close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Window = System.Windows.Window;
using Range = Microsoft.Office.Interop.Excel.Range;
using Microsoft.CSharp.RuntimeBinder;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for saveAdv.xaml
    /// </summary>
    public partial class saveAdv : Window
    {
        /// <summary>
        /// Shared list box taken from the App object. Its selected item supplies the log to save in
        /// the parameterless constructor; the other constructor leaves this field unset.
        /// </summary>
        System.Windows.Controls.ListBox listBox1;
        /// <summary>
        /// Stream behind the log-format writer. It is reassigned on each log-format save and closed
        /// through the StreamWriter that wraps it.
        /// </summary>
        System.IO.Stream fstream;
        /// <summary>
        /// Output format code, equal to the zero-based position in the file filters. saveFile reads
        /// it from the combo box, saveBTN1_Click from the dialog's FilterIndex, and
        /// SelectFile_clicked from the file extension.
        /// </summary>
        int filetype;
        /// <summary>
        /// Replaced in both constructors by the application's shared logFileData list, so this
        /// initial empty list is discarded.
        /// </summary>
        List<logData> logFileData = new List<logData>();
        public List<headerData> hData = new List<headerData>();
        List<fileFilterData> filterData = new List<fileFilterData>();
        /// <summary>
        /// Set to 0 by the parameterless constructor and to 1 by the constructor that takes a log.
        /// </summary>
        int caller;
        /// <summary>
        /// Path of the last file chosen for saving; both save paths set it before writing.
        /// </summary>
        public string filename;
        /// <summary>
        /// The log being exported. It is null when nothing is selected in the list box or null is
        /// passed in, and the save paths then throw as soon as they read its fields.
        /// </summary>
        private logData ld = new logData();
        /// <summary>
        /// Busy window used by saveFile. button2_Click's error handler closes it if it is still
        /// visible, while saveBTN1_Click uses a local window of its own instead.
        /// </summary>
        busyWindow bw;
        /// <summary>
        /// Builds the dialog around the log selected in the shared list box. The grid starts
        /// disabled and is bound to the log's headers only when an item is selected, with the
        /// all-parts option checked as the default. The file-type combo gets five formats with ids
        /// 0 to 4, so the wide one-row-per-part CSV offered by the other constructor is not listed
        /// here.
        /// </summary>
        public saveAdv()
        {
            caller = 0;
            listBox1 = ((App)System.Windows.Application.Current).listBox1;
            logFileData = ((App)System.Windows.Application.Current).logFileData;

            // SelectedItem is null when nothing is selected; the cast then yields a null ld rather
            // than throwing.
            ld = (logData)listBox1.SelectedItem;

            this.InitializeComponent();
            dataGrid1.IsEnabled = false;
            if (listBox1.SelectedIndex >= 0)
            {

                try
                {
                    // Any exception raised while binding is swallowed, which leaves the grid
                    // without items.
                    dataGrid1.ItemsSource = ld.headers;
                }
                catch (Exception)
                {

                }
                saveAllParts_RB.IsChecked = true;
            }

            // Each fileFilterData pairs a display text (Content, shown via DisplayMemberPath) with
            // a dialog filter string and an id. button2_Click joins the Filter strings and uses id
            // + 1 as the dialog's one-based FilterIndex, so every id must equal its position in
            // the list.
            fileFilterData f1 = new fileFilterData();
            // Items must be cleared before ItemsSource is set, because WPF rejects direct Items
            // changes on an ItemsControl that is bound to a source.
            fileTypeCB.Items.Clear();
            fileTypeCB.ItemsSource = filterData;
            fileTypeCB.DisplayMemberPath = "Content";

            f1.Content = "Eagle Log File (*.log)";
            f1.Filter = "Eagle Log File (*.log)|*.log";
            f1.id = 0;
            filterData.Add(f1);
            fileFilterData f2 = new fileFilterData();
            f2.Content = "STDF files (*.stdf, *.std_1)";
            f2.Filter = "STDF files (*.stdf, *.std_1)|*.stdf;*.std_1";
            f2.id = 1;
            filterData.Add(f2);
            fileFilterData f3 = new fileFilterData();
            f3.Content = "CSV file (*.csv)";
            f3.Filter = "CSV file (*.csv)|*.csv";
            f3.id = 2;
            filterData.Add(f3);
            fileFilterData f4 = new fileFilterData();
            f4.Content = "Datalog Format CSV file (*.csv)";
            f4.Filter = "Datalog Format CSV file (*.csv)|*.csv";
            f4.id = 3;
            filterData.Add(f4);
            fileFilterData f5 = new fileFilterData();
            f5.Content = "Excel Workbook (*.xls)";
            f5.Filter = "Excel Workbook File (*.xls)|*.xls";
            f5.id = 4;
            filterData.Add(f5);
            // filterData is a plain List that raises no change notifications, so the combo box is
            // refreshed after the entries have been added.
            fileTypeCB.Items.Refresh();
            fileTypeCB.SelectedIndex = 0;


        }

        /// <summary>
        /// Same setup as the parameterless constructor, but for a log passed in directly without
        /// touching the shared list box. A null argument leaves the grid unbound.
        /// </summary>
        public saveAdv(logData ld1)
        {
            caller = 1;
            logFileData = ((App)System.Windows.Application.Current).logFileData;

            ld = ld1;

            this.InitializeComponent();
            dataGrid1.IsEnabled = false;
            if (ld != null)
            {

                try
                {
                    dataGrid1.ItemsSource = ld.headers;
                }
                catch (Exception)
                {

                }
                saveAllParts_RB.IsChecked = true;
            }

            fileFilterData f1 = new fileFilterData();
            fileTypeCB.Items.Clear();
            fileTypeCB.ItemsSource = filterData;
            fileTypeCB.DisplayMemberPath = "Content";

            f1.Content = "Eagle Log File (*.log)";
            f1.Filter = "Eagle Log File (*.log)|*.log";
            f1.id = 0;
            filterData.Add(f1);
            fileFilterData f2 = new fileFilterData();
            f2.Content = "STDF files (*.stdf, *.std_1)";
            f2.Filter = "STDF files (*.stdf, *.std_1)|*.stdf;*.std_1";
            f2.id = 1;
            filterData.Add(f2);
            fileFilterData f3 = new fileFilterData();
            f3.Content = "CSV file (*.csv)";
            f3.Filter = "CSV file (*.csv)|*.csv";
            f3.id = 2;
            filterData.Add(f3);
            fileFilterData f4 = new fileFilterData();
            f4.Content = "Datalog Format CSV file (*.csv)";
            f4.Filter = "Datalog Format CSV file (*.csv)|*.csv";
            f4.id = 3;
            filterData.Add(f4);
            fileFilterData f5 = new fileFilterData();
            f5.Content = "Excel Workbook (*.xls)";
            f5.Filter = "Excel Workbook File (*.xls)|*.xls";
            f5.id = 4;
            filterData.Add(f5);
            // This sixth entry has id 5 and is offered only by this constructor.
            fileFilterData f6 = new fileFilterData();
            f6.Content = "JMP CSV file (*.csv)";
            f6.Filter = "JMP CSV file (*.csv)|*.csv";
            f6.id = 5;
            filterData.Add(f6);
            fileTypeCB.Items.Refresh();
            fileTypeCB.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes ld to disk in the format chosen in fileTypeCB; button2_Click calls it after the
        /// user picks a path. The path actually opened is read from fileNameTB, which button2_Click
        /// has just set to the same value as selFileName. For most formats, exceptions from opening
        /// the file, parsing test numbers or a null ld are not caught here and surface in
        /// button2_Click's handler. The dialog closes at the end whenever no exception escapes.
        /// </summary>
        private void saveFile(string selFileName)
        {
            // offset is the N of the every-Nth-part option, and index is the one-based position
            // within each group of N; both feed the radioButton3 filter.
            int offset = Convert.ToInt32(saveEveryN_UD.Value);
            int index = Convert.ToInt32(offsetUD.Value);
            bool flParse;
            int fl_pn = 0;
            // Running part number for the counter numbering option. It starts at numericUpDown1
            // and grows by numericUpDown2 for each written part, so a start of 100 with a step of
            // 2 gives 100, 102, 104.
            int partNum = (int)numericUpDown1.Value;

            int pCount = 0;
            int pPass = 0;
            int pFail = 0;
            int pTotal = 0;

            filename = selFileName;
            // flParse decides whether anything is written at all; a file is produced only when the
            // text box's Text is not null.
            if (fileNameTB.Text != null)
            {
                flParse = true;
            }
            else
            {
                flParse = false;
            }
            string selFilename = string.Empty;

            if (flParse)
            {
                selFilename = fileNameTB.Text;
                // SelectedIndex equals the format id because the combo items were added in id
                // order. An index of -1 matches no branch, so nothing is written.
                filetype = fileTypeCB.SelectedIndex;
                // The busy window is shown before the parts are filtered and stays open until the
                // chosen writer finishes; it is closed just before the dialog.
                bw = new busyWindow();
                bw.Background = this.Background;
                bw.Show();
                bw.richTextBox2.AppendText(System.IO.Path.GetFileName(ld.logFileName));
                bw.richTextBox1.AppendText(ld.testName);
                bw.label5.Content = "Date : " + ld.date;
                bw.label3.Content = "Test Platform : " + ld.testPlatform;
                bw.Title = "Saving Log File";
                List<partData> partsToSave = new List<partData>();


                // Narrows pdata by the checked radio button. With none of the listed buttons
                // checked, the list stays empty and only file headers are written. The all-parts
                // choice reuses ld.pdata itself rather than a copy.
                if (saveAllParts_RB.IsChecked == true || radioButton6.IsChecked == true)
                {
                    partsToSave = ld.pdata;
                }
                else if (radioButton1.IsChecked == true)
                {
                    // Result letters are compared after lowercasing, so both "P" and "p" count as
                    // passing.
                    partsToSave = ld.pdata.Where(parts => parts.result.ToLower() == "p").ToList();
                }
                else if (radioButton2.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => parts.result.ToLower() == "f").ToList();
                }
                else if (radioButton4.IsChecked == true)
                {
                    // Keeps only parts whose filtered flag is set; radioButton5 below keeps the
                    // complement.
                    partsToSave = ld.pdata.Where(parts => parts.filtered).ToList();
                }
                else if (radioButton5.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => !parts.filtered).ToList();
                }
                else if (radioButton3.IsChecked == true)
                {
                    // Keeps the parts whose zero-based position i satisfies i % N == start - 1.
                    // With N = 3 and start 2 this keeps positions 1, 4, 7 and so on. A start of 0
                    // keeps nothing, and N = 0 throws DivideByZeroException when ToList runs the
                    // query.
                    var mods = ld.pdata.Where((z, i) => i % offset == index - 1);
                    partsToSave = mods.ToList();
                }

                // Save document 
                if (filetype == 0)
                {
                    // Comma-based log format; FileMode.Create replaces any existing file. The
                    // layout is three fixed header lines and one definition line per unfiltered
                    // test. Then, for each part, come its result lines followed by a closing part
                    // line.
                    fstream = new FileStream(selFilename, FileMode.Create);
                    StreamWriter outFileStream = new StreamWriter(fstream);
                    // Header fields are wrapped in double quotes by string concatenation, so a
                    // value that itself contains a double quote is written as it is.
                    outFileStream.WriteLine("120,1,\"" + ld.testPlatform + "\",4,9,\"" + ld.lotID + "\",\"<not specified>\",\"\",\"" + ld.testStation + "\",\"" + ld.utilVersion + "\",\"" + ld.fileFormatRevision + "\",");
                    outFileStream.WriteLine("125,P,\"\",\"\",\"\",");
                    outFileStream.WriteLine("140,1,\"" + ld.testName + "\"");

                    // Tests whose filtered flag is set get no definition line here and no result
                    // lines below.
                    foreach (headerData hd in ld.headers)
                    {
                        if (!hd.filtered)
                            outFileStream.WriteLine("10," + hd.tnum + "," + hd.numDecimals + "," + hd.ulim + "," + hd.llim + ",\"" + hd.units + "\",\"" + hd.tName + "\",");
                    }

                    foreach (partData pd in partsToSave)
                    {
                        // radioButton7 numbers parts by their own device number and radioButton8
                        // by the running counter. With neither checked, fl_pn keeps its last
                        // value, starting at 0.
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;

                        foreach (headerData hd in ld.headers)
                        {
                            if (!hd.filtered)
                            {
                                // Finds this part's record in the test's testdata by position. The
                                // search starts at the part's index, clamped to the last element,
                                // then walks up while the record's index is smaller or down while
                                // it is larger. For pd.index 5 and record indexes [0, 1, 3, 5, 7],
                                // the start of 5 is clamped to 4 (index 7), and the walk down
                                // stops at position 3 (index 5), so a result line is written. The
                                // walk only works when testdata is sorted by index.
                                int tdIndex = (int)pd.index;
                                if (tdIndex >= hd.testdata.Count)
                                {
                                    tdIndex = hd.testdata.Count - 1;
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index < pd.index)
                                    {
                                        while (hd.testdata[tdIndex].index < pd.index)
                                        {
                                            tdIndex++;
                                            if (tdIndex >= hd.testdata.Count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else if (hd.testdata[tdIndex].index > pd.index)
                                    {
                                        // The downward walk stops at position 0 even if that
                                        // record's index is still larger; the exact-match check
                                        // below then skips writing.
                                        while (hd.testdata[tdIndex].index > pd.index)
                                        {
                                            tdIndex--;
                                            if (tdIndex <= 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Nothing is written when no record has exactly this part's index,
                                // for example when the upward walk ran past the end or the test
                                // has no record for this part.
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index == pd.index)
                                    {
                                        outFileStream.WriteLine("100," + hd.tnum + ",\"        \",\"" + hd.testdata[tdIndex].testResult + "\"," + hd.testdata[tdIndex].value + ",");
                                    }
                                }
                            }
                        }

                        // Closing part line with the date, the part number, the result, the
                        // negated x coordinate, the y coordinate, and the software bin written
                        // twice. The second field is fixed to 2 here, whereas saveBTN1_Click
                        // writes pd.site in that place.
                        outFileStream.WriteLine("130,2,\"" + pd.date + "\",\"" + fl_pn + "\",\"" + pd.result + "\"," + -pd.x_coord + "," + pd.y_coord + "," + pd.bin + "," + pd.bin + ",0,");
                        // The counter advances for every written part, whichever numbering option
                        // is checked.
                        partNum += (int)numericUpDown2.Value;
                    }
                    outFileStream.Close();

                }
                else if (filetype == 1) //Used for .std_1 (STDF files)
                {
                    // Records are handed to stdfHelper.write_record in STDF order: a FAR, then the
                    // MIR, then for each part a PIR, its PTRs and a PRR.
                    FileStream stream_ = new FileStream(selFilename, FileMode.Create);

                    stdfHelper sh_ = new stdfHelper(stream_, stdfHelper.SHARE_MODE.R_SHARE);

                    #region Write File Info

                    // The FAR must be the first record of an STDF file. default() zeroes its other
                    // fields before the version and CPU type are set.
                    stdf_record_FAR r = default(stdf_record_FAR);
                    r.stdf_ver = 4;
                    r.cpu_type = 2;
                    sh_.write_record(r);
                    #region MIR_Data
                    // The MIR is reused unchanged from the loaded log, so lot and tester details
                    // come from the source file.
                    sh_.write_record(ld.mir_rec);
                    #endregion
                    #endregion
                    // header_written is reset only once, before the part loop. Within this file
                    // each test's limits, scales, formats and units therefore go only into its
                    // first PTR, and later PTRs for the same test carry the reduced form.
                    foreach (headerData hd in ld.headers)
                        hd.header_written = false;
                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;

                        // The PIR opens the part's record group; the site and head numbers are
                        // cast to byte.
                        stdf_record_PIR pir;
                        pir.site_num = (byte)pd.site;
                        pir.head_num = (byte)pd.head;
                        sh_.write_record(pir);

                        foreach (headerData hd in ld.headers)
                        {
                            if (!hd.filtered)
                            {
                                int tdIndex = (int)pd.index;
                                if (tdIndex >= hd.testdata.Count)
                                {
                                    tdIndex = hd.testdata.Count - 1;
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index != pd.index)
                                    {
                                        // Jumps by the index gap before walking. If position 4
                                        // holds index 7 and the part's index is 5, the estimate is
                                        // 4 - (7 - 5) = 2. The estimate is kept only when it lies
                                        // inside the list, and the walk below finishes the search
                                        // from there.
                                        int ind = (tdIndex - (int)(hd.testdata[tdIndex].index - pd.index));
                                        if (ind < hd.testdata.Count && ind >= 0)
                                        {
                                            tdIndex = ind;
                                        }
                                    }
                                    if (hd.testdata[tdIndex].index < pd.index)
                                    {
                                        while (hd.testdata[tdIndex].index < pd.index)
                                        {
                                            tdIndex++;
                                            if (tdIndex >= hd.testdata.Count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else if (hd.testdata[tdIndex].index > pd.index)
                                    {
                                        while (hd.testdata[tdIndex].index > pd.index)
                                        {
                                            tdIndex--;
                                            if (tdIndex <= 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    // Only records with testType 0 become PTRs; other records of
                                    // the test are left out of the STDF file.
                                    if (hd.testdata[tdIndex].index == pd.index && hd.testdata[tdIndex].testType == 0)
                                    {
                                        testData3 td = hd.testdata[tdIndex];

                                        stdf_record_PTR ptr = new stdf_record_PTR();

                                        // A dotted test number becomes main * 100000 + sub, so
                                        // "12.3" gives 1200003 and "12.30" gives 1200030. Any part
                                        // after a second dot is ignored, and a non-numeric part
                                        // throws FormatException.
                                        if (hd.tnum.Contains("."))
                                        {
                                            int ftnum = 0;
                                            var tn = hd.tnum.Split('.');
                                            int tn1 = Convert.ToInt32(tn[0]);
                                            tn1 = tn1 * 100000;
                                            ftnum = tn1 + Convert.ToInt32(tn[1]);
                                            ptr.test_num = (UInt32)(ftnum);

                                        }
                                        else
                                            ptr.test_num = Convert.ToUInt32(hd.tnum);
                                        ptr.head_num = (byte)td.head;
                                        ptr.site_num = (byte)td.site;
                                        ptr.test_flag = hd.testFlag;
                                        ptr.parm_flag = hd.paramFlag;
                                        // Values are divided by 10^res_scale before writing, so
                                        // with res_scale 3 a stored 2.5 is written as 0.0025. The
                                        // limits and spec values below use the same divisor.
                                        ptr.result = td.value / (float)Math.Pow(10, hd.res_scale);
                                        ptr.test_txt = hd.tName;
                                        ptr.alarm_id = td.testAlarm;

                                        // The first record of each test gets a full PTR with
                                        // option flags, format strings, limits, spec limits,
                                        // scales and units.
                                        if (!hd.header_written)
                                        {
                                            ptr.opt_flag = hd.optFlag;
                                            ptr.c_hlmfrm = hd.c_hlimfmt;
                                            ptr.c_llmfmt = hd.c_llimfmt;
                                            ptr.c_resfmt = hd.c_resfmt;
                                            ptr.hi_limit = (float)hd.ftHi / (float)Math.Pow(10, hd.res_scale);
                                            ptr.low_limit = (float)hd.ftLow / (float)Math.Pow(10, hd.res_scale);
                                            ptr.hi_spec = (float)hd.qcHi / (float)Math.Pow(10, hd.res_scale);
                                            ptr.lo_spec = (float)hd.qcLow / (float)Math.Pow(10, hd.res_scale);
                                            ptr.llim_scale = (sbyte)hd.llim_scale;
                                            ptr.hlim_scale = (sbyte)hd.ulim_scale;

                                            ptr.res_scale = (sbyte)hd.res_scale;
                                            // With a scale of 0 the units are copied unchanged;
                                            // otherwise the first character is dropped, so "mV"
                                            // becomes "V". Empty or null units leave the field at
                                            // its default.
                                            if (hd.units != null)
                                            {
                                                if (Math.Abs(hd.res_scale) < 0.001)
                                                {
                                                    ptr.units = hd.units;
                                                }
                                                else if (hd.units.Length > 0)
                                                {
                                                    ptr.units = hd.units.Remove(0, 1);
                                                }
                                            }
                                            hd.header_written = true;

                                        }
                                        else
                                        {
                                            // Later PTRs of the same test set opt_flag to 255 and
                                            // leave the limit fields at their defaults.
                                            ptr.opt_flag = 255;
                                        }

                                        sh_.write_record(ptr);
                                    }
                                }

                            }

                        }
                        // The PRR closes the part's group with its bins, coordinates, test time
                        // and part id.
                        stdf_record_PRR prr = new stdf_record_PRR();
                        prr.hardware_bin = pd.hard_bin;
                        prr.head_num = (byte)pd.head;
                        // num_tests counts every header, including filtered tests and tests that
                        // have no record for this part.
                        prr.num_tests = (ushort)ld.headers.Count;
                        // Only an exact uppercase "P" yields part_flag 0; any other result,
                        // including a lowercase "p", gives 8.
                        if (pd.result == "P")
                            prr.part_flag = 0;
                        else
                        {
                            prr.part_flag = 8;
                        }

                        prr.part_id = fl_pn.ToString();
                        prr.part_txt = pd.part_txt;
                        prr.site_num = (byte)pd.site;
                        prr.software_bin = (ushort)pd.bin;
                        prr.test_time = pd.ttime;
                        prr.x_coord = pd.x_coord;
                        prr.y_coord = pd.y_coord;

                        sh_.write_record(prr);
                        partNum += (int)numericUpDown2.Value;

                        // pCount runs from 1 to 201 and then resets, and the labels refresh only
                        // when it equals 1. They therefore update on the first part and then every
                        // 201 parts.
                        pCount++;
                        if (pCount == 1)
                        {
                            // Yield is pPass / (pTotal + 1) * 100, formatted to three significant
                            // digits. With 45 passes after 100 parts (pTotal 99) it reads 45.
                            string ys = "Yield : " + ((double)(pPass) / (double)(pTotal + 1) * 100.00).ToString("G3");
                            bw.label6.Content = "Parts Processed : " + (pTotal + 1);
                            bw.label1.Content = "Passing Parts : " + pPass;
                            bw.label7.Content = "Failing Parts : " + pFail;
                            bw.label8.Content = ys;
                            bw.label9.Content = "Number of Tests : " + ld.headers.Count;
                            // DoEvents from Windows Forms pumps pending messages, so the busy
                            // window can repaint while this loop holds the UI thread.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        else if (pCount > 200)
                        {
                            pCount = 0;
                        }

                        pTotal++;
                    }
                    stream_.Close();

                }
                else if (filetype == 2)
                {
                    // Transposed CSV with one column per part that has a nonnegative device
                    // number. The first row holds SN labels and the second PASS/FAIL. Then comes
                    // one row per test, with five fixed columns followed by each part's value.
                    // Unlike the log and STDF writers, this writer also writes filtered tests.
                    StreamWriter outputFile = new StreamWriter(selFilename);

                    string testInfoMainTest = "Test #,Test Name,Units,llim,ulim,";
                    string testInfoSubTest = ",,,,,";

                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        // Parts with a negative device number get no column label, and the counter
                        // advances only for labelled parts.
                        if (pd.deviceNum >= 0)
                        {
                            testInfoMainTest = testInfoMainTest + "SN" + pd.deviceNum + ",";
                            if (pd.result.ToLower() == "f")
                            {
                                testInfoSubTest = testInfoSubTest + "FAIL,";
                            }
                            else
                                testInfoSubTest = testInfoSubTest + "PASS,";
                            partNum += (int)numericUpDown2.Value;
                        }
                    }

                    outputFile.WriteLine(testInfoMainTest);
                    outputFile.WriteLine(testInfoSubTest);

                    foreach (headerData hd in ld.headers)
                    {
                        testInfoMainTest = hd.tnum + "," + hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;

                        foreach (partData pd in partsToSave)
                        {
                            List<float> tdPass = new List<float>();
                            // Takes the first record whose index equals the part's, scanning the
                            // whole testdata list for every part and test. A part with no record
                            // gets a single-space cell.
                            tdPass = (from part in hd.testdata where part.index == pd.index select part.value).ToList();

                            if (tdPass.Count > 0)
                            {
                                testInfoMainTest = testInfoMainTest + "," + tdPass[0];
                            }
                            else if (tdPass.Count < 1)
                            {
                                testInfoMainTest = testInfoMainTest + ", ";
                            }
                        }
                        outputFile.WriteLine(testInfoMainTest);
                    }


                    outputFile.Close();
                }
                else if (filetype == 4)
                {
                    // Writes the same plain comma-separated layout as type 2 to the chosen path.
                    // No workbook is built here, unlike saveBTN1_Click's type 4.
                    StreamWriter outputFile = new StreamWriter(selFilename);
                    string testInfoMainTest = "Test #,Test Name,Units,llim,ulim,";
                    string testInfoSubTest = ",,,,,";

                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        if (pd.deviceNum >= 0)
                        {
                            testInfoMainTest = testInfoMainTest + "SN" + pd.deviceNum + ",";
                            if (pd.result.ToLower() == "f")
                            {
                                testInfoSubTest = testInfoSubTest + "FAIL,";
                            }
                            else
                                testInfoSubTest = testInfoSubTest + "PASS,";
                            partNum += (int)numericUpDown2.Value;
                        }
                    }

                    outputFile.WriteLine(testInfoMainTest);
                    outputFile.WriteLine(testInfoSubTest);

                    foreach (headerData hd in ld.headers)
                    {
                        testInfoMainTest = hd.tnum + "," + hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;

                        foreach (partData pd in partsToSave)
                        {
                            List<float> tdPass = new List<float>();
                            tdPass = (from part in hd.testdata where part.index == pd.index select part.value).ToList();

                            if (tdPass.Count > 0)
                            {
                                testInfoMainTest = testInfoMainTest + "," + tdPass[0];
                            }
                            else if (tdPass.Count < 1)
                            {
                                testInfoMainTest = testInfoMainTest + ", ";
                            }
                        }
                        outputFile.WriteLine(testInfoMainTest);
                    }

                    outputFile.Close();
                }
                else if (filetype == 3)
                {

                    // Opening the file is the only guarded step. On failure the message is shown,
                    // the busy window closes, and the dialog stays open.
                    StreamWriter outputFile = null;
                    try
                    {
                        outputFile = new StreamWriter(selFilename);

                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message, "File Error", MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }

                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        // Each part becomes a block of four label lines, a column header, one line
                        // per matching test record, and two spacer lines.
                        outputFile.WriteLine("Device Number : " + fl_pn);
                        outputFile.WriteLine("Test Results : " + pd.result);
                        outputFile.WriteLine("Software Bin : " + pd.bin);
                        outputFile.WriteLine("Test Site : " + pd.site);
                        outputFile.WriteLine(" ");
                        outputFile.WriteLine("Test Number,Test Name,Value,Units,Pass-Fail,Low Limits,High Limts,Alarm");
                        foreach (headerData hd in ld.headers)
                        {
                            List<testData3> tdPass = new List<testData3>();
                            // Every record with this part's index is written, so a test with
                            // several records for the part produces several lines. Values use G6,
                            // which gives up to six significant digits.
                            tdPass = (from test in hd.testdata where test.index == pd.index select test).ToList();
                            foreach (testData3 t in tdPass)
                            {
                                outputFile.WriteLine(hd.tnum + "," + hd.tName + "," + t.value.ToString("G6") + "," + hd.units + "," + t.testResult + "," + hd.llim + "," + hd.ulim + "," + t.testAlarm);
                            }
                        }
                        outputFile.WriteLine(" ");
                        outputFile.WriteLine(" ");
                        partNum += (int)numericUpDown2.Value;
                    }

                    outputFile.Close();
                }
                else if (filetype == 5)
                {
                    // Type 5 in this method also writes the transposed layout of type 2; the wide
                    // one-row-per-part layout exists only in saveBTN1_Click.
                    StreamWriter outputFile = new StreamWriter(selFilename);
                    string testInfoMainTest = "Test #,Test Name,Units,llim,ulim,";
                    string testInfoSubTest = ",,,,,";

                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        if (pd.deviceNum >= 0)
                        {
                            testInfoMainTest = testInfoMainTest + "SN" + pd.deviceNum + ",";
                            if (pd.result.ToLower() == "f")
                            {
                                testInfoSubTest = testInfoSubTest + "FAIL,";
                            }
                            else
                                testInfoSubTest = testInfoSubTest + "PASS,";
                            partNum += (int)numericUpDown2.Value;
                        }
                    }

                    outputFile.WriteLine(testInfoMainTest);
                    outputFile.WriteLine(testInfoSubTest);

                    foreach (headerData hd in ld.headers)
                    {
                        testInfoMainTest = hd.tnum + "," + hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;

                        foreach (partData pd in partsToSave)
                        {
                            List<float> tdPass = new List<float>();
                            tdPass = (from part in hd.testdata where part.index == pd.index select part.value).ToList();

                            if (tdPass.Count > 0)
                            {
                                testInfoMainTest = testInfoMainTest + "," + tdPass[0];
                            }
                            else if (tdPass.Count < 1)
                            {
                                testInfoMainTest = testInfoMainTest + ", ";
                            }
                        }
                        outputFile.WriteLine(testInfoMainTest);
                    }

                    outputFile.Close();
                }
                // Reached only after a writer returns normally; when an exception escapes,
                // button2_Click closes the window instead.
                bw.Close();
            }
            // The dialog closes after every save that did not throw, including when no format
            // branch matched.
            Close();

        }
        /// <summary>
        /// Save path driven by its own file dialog, so the format follows the filter the user picks
        /// there rather than the combo box. It filters and numbers parts the same way as saveFile,
        /// but guards file creation for most formats with a message and an early return. It also
        /// adds extra header lines to the log format, writes full STDF limits in every PTR, and for
        /// types 4 and 5 builds an Excel workbook or a wide per-part CSV.
        /// </summary>
        private void saveBTN1_Click(object sender, RoutedEventArgs e)
        {
            int offset = Convert.ToInt32(saveEveryN_UD.Value);
            int index = Convert.ToInt32(offsetUD.Value);
            int fl_pn = 0;
            int partNum = (int)numericUpDown1.Value;

            int pCount = 0;
            int pPass = 0;
            int pFail = 0;
            int pTotal = 0;

            // Create SaveFileDialog 
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.DefaultExt = "*.log";
            // The filter order sets the format codes: log 0, STDF 1, CSV 2, datalog CSV 3, Excel
            // 4, wide CSV 5, all files 6. Choosing all files sets filetype 6, which matches no
            // branch, so the busy window just opens and closes.
            dlg.Filter = "Eagle Log File (*.log)|*.log|STDF files (*.stdf, *.std_1)|*.stdf;*.std_1|CSV file (*.csv)|*.csv|Datalog Format CSV file (*.csv)|*.csv|Excel file (*.xlsx)|*.xlsx|JMP CSV file (*.csv)|*.csv|All files (*.*)|*.*";
            dlg.FileName = "log1";
            dlg.AddExtension = true;
            bool? result = dlg.ShowDialog();
            string filename = string.Empty;

        
            if (result == true)
            {
                filename = dlg.FileName;
                this.filename = filename;
                // FilterIndex is one-based, hence the subtraction.
                filetype = dlg.FilterIndex-1;
                // This local busy window hides the bw field, so only this method closes it.
                busyWindow bw = new busyWindow();
                bw.Background = this.Background;
                bw.Show();
                bw.richTextBox2.AppendText(System.IO.Path.GetFileName(ld.logFileName));
                bw.richTextBox1.AppendText(ld.testName);
                bw.label5.Content = "Date : " + ld.date;
                bw.label3.Content = "Test Platform : " + ld.testPlatform;
                bw.Title = "Saving Log File";
                List<partData> partsToSave = new List<partData>();


                if (saveAllParts_RB.IsChecked == true || radioButton6.IsChecked == true)
                {
                    partsToSave = ld.pdata;
                }
                else if (radioButton1.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => parts.result.ToLower() == "p").ToList();
                }
                else if (radioButton2.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => parts.result.ToLower() == "f").ToList();
                }
                else if (radioButton4.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => parts.filtered).ToList();
                }
                else if (radioButton5.IsChecked == true)
                {
                    partsToSave = ld.pdata.Where(parts => !parts.filtered).ToList();
                }
                else if (radioButton3.IsChecked == true)
                {
                    var mods = ld.pdata.Where((z, i) => i % offset == index - 1);
                    partsToSave = mods.ToList();
                }
                 
               // Save document 
                if (filetype==0)
                {
                    try
                    {
                        // Opening is guarded here, unlike in saveFile. A failure reports the
                        // message and returns with the dialog still open.
                        fstream = new FileStream(filename, FileMode.Create);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show(exc.Message, "File Error", System.Windows.MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }
                    StreamWriter outFileStream = new StreamWriter(fstream);
                    outFileStream.WriteLine("120,1,\"" + ld.testPlatform + "\",4,9,\"" + ld.lotID + "\",\"<not specified>\",\"\",\"" + ld.testStation + "\",\"" + ld.utilVersion + "\",\"" + ld.fileFormatRevision + "\",");
                    outFileStream.WriteLine("125,P,\"\",\"\",\"\",");
                    outFileStream.WriteLine("140,1,\"" + ld.testName + "\"");
                    // Adds one quoted line per stored log header string after the fixed header
                    // lines; saveFile does not write these.
                    foreach (string s in ld.logHeaders)
                    {
                        outFileStream.WriteLine("145,\"" + s + "\"");
                    }

                    foreach (headerData hd in ld.headers)
                    {
                        if (!hd.filtered)
                            outFileStream.WriteLine("10," + hd.tnum + "," + hd.numDecimals + "," + hd.ulim + "," + hd.llim + ",\"" + hd.units + "\",\"" + hd.tName + "\",");
                    }

                    // The labels refresh once pCount passes 2.5% of the parts to save. For 400
                    // parts delay is 10, so an update comes every 11 parts. With fewer than 40
                    // parts delay is below 1, so every part updates.
                    double delay = (double)(partsToSave.Count) * 0.025;

                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        // findex carries the gap between the guessed and the found position from
                        // one test to the next within this part; -9999 marks that no gap is known
                        // yet.
                        int findex = -9999;


                        foreach (headerData hd in ld.headers)
                        {
                            if (!hd.filtered)
                            {
                                int tdIndex = (int)pd.index;
                                if (tdIndex >= hd.testdata.Count)
                                {
                                    tdIndex = hd.testdata.Count - 1;
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    // A direct hit at the part's own index sets the gap to 0 for
                                    // the following tests.
                                    if (hd.testdata[tdIndex].index == pd.index)
                                    {
                                        findex = 0;
                                    }
                                    else
                                    {
                                        int indCor = tdIndex;
                                        // Starts the walk from the guess shifted by the last gap.
                                        // The initial -9999 moves the guess 9999 places up, and on
                                        // a shorter list the clamp below puts it on the last
                                        // record.
                                        tdIndex = tdIndex - findex;

                                        if (tdIndex < 0)
                                            tdIndex = 0;
                                        else if (tdIndex >= hd.testdata.Count)
                                            tdIndex = hd.testdata.Count - 1;

                                        if (hd.testdata[tdIndex].index < pd.index)
                                        {
                                            while (hd.testdata[tdIndex].index < pd.index)
                                            {
                                                tdIndex++;
                                                if (tdIndex >= hd.testdata.Count)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else if (hd.testdata[tdIndex].index > pd.index)
                                        {
                                            while (hd.testdata[tdIndex].index > pd.index)
                                            {
                                                tdIndex--;
                                                if (tdIndex <= 0)
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        // Stores the new gap. If the guess was 10 and the record
                                        // was found at 7, findex becomes 3, so the next test
                                        // starts its walk at 7.
                                        findex = indCor - tdIndex;

                                    }
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index == pd.index)
                                    {
                                        outFileStream.WriteLine("100," + hd.tnum + ",\"        \",\"" + hd.testdata[tdIndex].testResult + "\"," + hd.testdata[tdIndex].value + ",");
                                    }
                                }
                            }
                        }

                        // Closing part line; here the second field is the part's site rather than
                        // a fixed value.
                        outFileStream.WriteLine("130," + pd.site +",\""+ pd.date + "\",\"" + fl_pn + "\",\"" + pd.result + "\"," + -pd.x_coord + "," + pd.y_coord + "," + pd.bin + "," + pd.bin + ",0,");
                        partNum += (int)numericUpDown2.Value;

                        pCount++;
                        // On the first part after each reset, the progress bar is shown, its value
                        // is returned to 0, and its range is set from 0 to the total number of
                        // parts in the log.
                        if (pCount == 1)
                        {
                            bw.label11.Visibility = Visibility.Visible;
                            bw.progressBar1.Value = 0;
                            bw.progressBar1.Visibility = Visibility.Visible;
                            bw.progressBar1.Minimum = 0;
                            bw.progressBar1.Maximum = ld.pdata.Count;
                        }
                        // Refreshes the labels and sets the bar to pTotal, pumps messages, and
                        // then starts the next interval.
                        if (pCount > delay)
                        {
                            string ys = "Yield : " + ((double)(pPass) / (double)(pTotal + 1) * 100.00).ToString("G3");
                            bw.label6.Content = "Parts Processed : " + (pTotal + 1);
                            bw.label1.Content = "Passing Parts : " + pPass;
                            bw.label7.Content = "Failing Parts : " + pFail;
                            bw.label8.Content = ys;
                            bw.label9.Content = "Number of Tests : " + ld.headers.Count;
                            bw.progressBar1.Value = (double)pTotal;
                            System.Windows.Forms.Application.DoEvents();

                            pCount = 0;
                        }
                        pTotal++;
                    }
                    outFileStream.Close();

                }
                else if (filetype==1) //Used for .std_1 (STDF files)
                {
                    FileStream stream_ = null;
                    try
                    {
                        stream_ = new FileStream(filename, FileMode.Create);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show(exc.Message, "File Error", System.Windows.MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }

                    stdfHelper sh_ = new stdfHelper(stream_, stdfHelper.SHARE_MODE.R_SHARE);

                    #region Write File Info

                    stdf_record_FAR r = default(stdf_record_FAR);
                    r.stdf_ver = 4;
                    r.cpu_type = 2;
                    sh_.write_record(r);
                    #region MIR_Data
                    sh_.write_record(ld.mir_rec);
                    #endregion
                    #endregion
                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;

                        stdf_record_PIR pir;
                        pir.site_num = (byte)pd.site;
                        pir.head_num = (byte)pd.head;
                        sh_.write_record(pir);

                        foreach (headerData hd in ld.headers)
                        {
                            // header_written is cleared for every test of every part just before
                            // its PTR is built. Each PTR in this file therefore carries the full
                            // limits, scales, formats and units, and the opt_flag 255 branch below
                            // is not reached here.
                            hd.header_written = false;
                            if (!hd.filtered)
                            {
                                int tdIndex = (int)pd.index;
                                if (tdIndex >= hd.testdata.Count)
                                {
                                    tdIndex = hd.testdata.Count - 1;
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index != pd.index)
                                    {
                                        int ind = (tdIndex - (int)(hd.testdata[tdIndex].index - pd.index));
                                        if (ind < hd.testdata.Count && ind >= 0)
                                        {
                                            tdIndex = ind;
                                        }
                                    }
                                    if (hd.testdata[tdIndex].index < pd.index)
                                    {
                                        while (hd.testdata[tdIndex].index < pd.index)
                                        {
                                            tdIndex++;
                                            if (tdIndex >= hd.testdata.Count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else if (hd.testdata[tdIndex].index > pd.index)
                                    {
                                        while (hd.testdata[tdIndex].index > pd.index)
                                        {
                                            tdIndex--;
                                            if (tdIndex <= 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (tdIndex < hd.testdata.Count && tdIndex >= 0)
                                {
                                    if (hd.testdata[tdIndex].index == pd.index && hd.testdata[tdIndex].testType == 0)
                                    {
                                        testData3 td = hd.testdata[tdIndex];

                                        stdf_record_PTR ptr = new stdf_record_PTR();

                                        if (hd.tnum.Contains("."))
                                        {
                                            int ftnum = 0;
                                            var tn = hd.tnum.Split('.');
                                            int tn1 = Convert.ToInt32(tn[0]);
                                            tn1 = tn1 * 100000;
                                            ftnum = tn1 + Convert.ToInt32(tn[1]);
                                            ptr.test_num = (UInt32)(ftnum);

                                        }
                                        else
                                            ptr.test_num = Convert.ToUInt32(hd.tnum);
                                        ptr.head_num = (byte)td.head;
                                        ptr.site_num = (byte)td.site;
                                        ptr.test_flag =  hd.testFlag;
                                        ptr.parm_flag =  hd.paramFlag;
                                        ptr.result = td.value / (float)Math.Pow(10, hd.res_scale);
                                        ptr.test_txt = hd.tName;
                                        ptr.alarm_id = td.testAlarm;

                                        // The header's test_flag is replaced for each record: 1
                                        // when the alarm text is "ALARM", 0 for a "P" result, and
                                        // 64 otherwise.
                                        if (td.testAlarm == "ALARM")
                                        {
                                            ptr.test_flag = 1;
                                        }
                                        else
                                        {
                                            if (td.testResult == "P")
                                            {
                                                ptr.test_flag = 0;
                                            }
                                            else
                                            {
                                                ptr.test_flag = 64;//test pass flag = false                                            
                                            }
                                        }

                                        if (!hd.header_written)
                                        {
                                            ptr.opt_flag = hd.optFlag;
                                            ptr.c_hlmfrm = hd.c_hlimfmt;
                                            ptr.c_llmfmt = hd.c_llimfmt;
                                            ptr.c_resfmt = hd.c_resfmt;
                                            ptr.hi_limit = (float)hd.ftHi / (float)Math.Pow(10, hd.res_scale);
                                            ptr.low_limit = (float)hd.ftLow / (float)Math.Pow(10, hd.res_scale);
                                            ptr.hi_spec = (float)hd.qcHi / (float)Math.Pow(10, hd.res_scale);
                                            ptr.lo_spec = (float)hd.qcLow / (float)Math.Pow(10, hd.res_scale);
                                            ptr.llim_scale = (sbyte)hd.llim_scale;
                                            ptr.hlim_scale = (sbyte)hd.ulim_scale;

                                            ptr.res_scale = (sbyte)hd.res_scale;
                                            if (hd.units != null)
                                            {
                                                if (Math.Abs(hd.res_scale) < 0.001)
                                                {
                                                    ptr.units = hd.units;
                                                }
                                                else if (hd.units.Length > 0)
                                                {
                                                    ptr.units = hd.units.Remove(0, 1);
                                                }
                                            }
                                            hd.header_written = true;

                                        }
                                        else
                                        {
                                            ptr.opt_flag = 255;
                                        }

                                        sh_.write_record(ptr);
                                    }
                                }

                            }

                        }
                        stdf_record_PRR prr=new stdf_record_PRR();
                        prr.hardware_bin = pd.hard_bin;
                        prr.head_num = (byte)pd.head;
                        prr.num_tests = (ushort)ld.headers.Count;
                        if (pd.result == "P")
                            prr.part_flag = 0;
                        else
                        {
                            prr.part_flag = 8;
                        }

                        prr.part_id = fl_pn.ToString();
                        prr.part_txt =  pd.part_txt;
                        prr.site_num = (byte)pd.site;
                        prr.software_bin = (ushort)pd.bin;
                        prr.test_time = pd.ttime;
                        prr.x_coord = pd.x_coord;
                        prr.y_coord = pd.y_coord;

                        sh_.write_record(prr);
                        partNum += (int)numericUpDown2.Value;

                        // Same 2.5% refresh interval as the log branch, recomputed for each part.
                        double delay = (double)(partsToSave.Count) * 0.025;
                        pCount++;
                        if (pCount == 1)
                        {
                            bw.label11.Visibility = Visibility.Visible;
                            bw.progressBar1.Value = 0;
                            bw.progressBar1.Visibility = Visibility.Visible;
                            bw.progressBar1.Minimum = 0;
                            bw.progressBar1.Maximum = ld.pdata.Count;
                        }
                        if (pCount > delay)
                        {
                            string ys = "Yield : " + ((double)(pPass) / (double)(pTotal + 1) * 100.00).ToString("G3");
                            bw.label6.Content = "Parts Processed : " + (pTotal + 1);
                            bw.label1.Content = "Passing Parts : " + pPass;
                            bw.label7.Content = "Failing Parts : " + pFail;
                            bw.label8.Content = ys;
                            bw.label9.Content = "Number of Tests : " + ld.headers.Count;
                            bw.progressBar1.Value = (double)pTotal;
                            System.Windows.Forms.Application.DoEvents();

                            pCount = 0;
                        }

                        pTotal++;
                    }
                    stream_.Close();

                }
                else if (filetype==2)
                {
                    StreamWriter outputFile = null;
                    try
                    {
                        outputFile = new StreamWriter(filename);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show(exc.Message, "File Error", System.Windows.MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }

                    // This CSV splits the test number into main and sub columns, so there are six
                    // fixed columns and six leading commas in the status row.
                    string testInfoMainTest = "MainTest #,SubTest #,Name,Units,llim,ulim,";
                    string testInfoSubTest = ",,,,,,";

                    foreach(partData pd in partsToSave)
                    {
                        bool chkP = false;
                        // chkP repeats the radio-button filter for each part. Because partsToSave
                        // is already filtered, chkP is true for each part whenever one of the
                        // listed modes is checked.
                        if (saveAllParts_RB.IsChecked == true || radioButton6.IsChecked == true || radioButton1.IsChecked == true || radioButton2.IsChecked == true || radioButton3.IsChecked == true)
                            chkP = true;
                        else if (radioButton4.IsChecked == true&&pd.filtered)
                            chkP = true;
                        else if (radioButton5.IsChecked == true && !pd.filtered)
                            chkP = true;

                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        // The single & on two bools evaluates both sides and is true only when
                        // both are. The part's SN column is then named with fl_pn, not with the
                        // device number that saveFile uses.
                        if(pd.deviceNum>=0 &chkP == true)
                        {
                            testInfoMainTest = testInfoMainTest + "SN" + fl_pn + ",";
                            if(pd.result.ToLower()=="f")
                            {
                                testInfoSubTest = testInfoSubTest + "FAIL,";
                            }
                            else
                                testInfoSubTest = testInfoSubTest + "PASS,";
                            partNum += (int)numericUpDown2.Value;
                        }
                    }

                   outputFile.WriteLine(testInfoMainTest);
                   outputFile.WriteLine(testInfoSubTest);

                    foreach (headerData hd in ld.headers)
                    {
                        // A number without a dot has no second element, so tnum[1] throws and the
                        // catch writes the whole number with "N/A". For example, "12.3" gives 12
                        // and 3, while "7" gives 7 and N/A.
                        List<string> tnum = new List<string>(hd.tnum.Split('.'));

                        string tnum1 = string.Empty;
                        string tnum2 = string.Empty;
                        try
                        {
                            tnum1 = tnum[0];
                            tnum2 = tnum[1];
                        }
                        catch(Exception )
                        {
                            tnum1 = hd.tnum;
                            tnum2 = "N/A";
                        }

                        testInfoMainTest = tnum1 + "," + tnum2 +","+ hd.tName + "," + hd.units + "," + hd.llim + "," + hd.ulim;

                        foreach (partData pd in partsToSave)
                        {
                            List<float> tdPass = new List<float>();
                            // For the filter modes, the record's own partFiltered flag must also
                            // match. With none of the listed buttons checked, tdPass stays empty
                            // and the cell is blank.
                            if (saveAllParts_RB.IsChecked == true || radioButton6.IsChecked == true || radioButton1.IsChecked == true || radioButton2.IsChecked == true || radioButton3.IsChecked == true)
                                tdPass = (from part in hd.testdata where part.index == pd.index select part.value).ToList();
                            else if (radioButton4.IsChecked == true)
                                tdPass = (from part in hd.testdata where (part.index == pd.index && part.partFiltered) select part.value).ToList();
                            else if (radioButton5.IsChecked == true)
                                tdPass = (from part in hd.testdata where (part.index == pd.index && !part.partFiltered) select part.value).ToList();

                            if (tdPass.Count > 0)
                            {
                                testInfoMainTest = testInfoMainTest + "," + tdPass[0];
                            }
                            else if(tdPass.Count<1)
                            {
                                testInfoMainTest = testInfoMainTest + ", ";
                            }
                        }
                        outputFile.WriteLine(testInfoMainTest);
                    }


                    outputFile.Close();
                }
                else if (filetype==4)
                {
                    // Excel export. The data is first gathered into a DataTable of strings with
                    // six fixed columns plus one SN column per part, holding a status row followed
                    // by one row per test. It is then pushed into a new workbook in blocks through
                    // Office Interop, failing cells are colored, and the workbook is saved under
                    // the chosen name.
                    System.Data.DataTable tb = new System.Data.DataTable();
                    object missing = Type.Missing;

                    tb.Columns.Add("MainTest #", typeof(string));
                    tb.Columns.Add("SubTest #", typeof(string));
                    tb.Columns.Add("Test Name", typeof(string));
                    tb.Columns.Add("Units", typeof(string));
                    tb.Columns.Add("llim", typeof(string));
                    tb.Columns.Add("ulim", typeof(string));

                    // Five blank cells pad the status row so that its PASS/FAIL entries start at
                    // index 5, which the sheet-writing loop below reads with i + 5.
                    List<string> infoStrings = new List<string>();
                    infoStrings.Add(" ");
                    infoStrings.Add(" ");
                    infoStrings.Add(" ");
                    infoStrings.Add(" ");
                    infoStrings.Add(" ");

                    foreach (partData pd in partsToSave)
                    {

                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        if (pd.deviceNum >= 0)
                        {
                            int i = 0;
                            bool added = false;
                            string addTo = string.Empty;
                            // Column names must be unique, so a repeated device number gets a
                            // suffix: three parts numbered 5 produce SN5, SN5_1 and SN5_2.
                            while(!added)
                            {
                                i = i + 1;
                                try
                                {
                                    tb.Columns.Add("SN" + pd.deviceNum+addTo, typeof(string));
                                    added = true;
                                }
                                catch (System.Data.DuplicateNameException)
                                {
                                    addTo ="_"+i;

                                }

                            }
                           
                            if (pd.result.ToLower() == "f")
                            {
                                infoStrings.Add("FAIL");
                            }
                            else
                                infoStrings.Add("PASS");
                            partNum += (int)numericUpDown2.Value;
                        }
                    }

                    tb.Rows.Add(infoStrings.ToArray());
                    foreach (headerData hd in ld.headers)
                    {
                        List<string> sendinStrings = new List<string>();
                        List<string> tnum = new List<string>(hd.tnum.Split('.'));
                        string tnum1 = string.Empty;
                        string tnum2 = string.Empty;
                        try
                        {
                            tnum1 = tnum[0];
                            tnum2 = tnum[1];
                        }
                        catch (Exception)
                        {
                            tnum1 = hd.tnum;
                            tnum2 = "N/A";
                        }
                        sendinStrings.Add(tnum1);
                        sendinStrings.Add(tnum2);
                        sendinStrings.Add(hd.tName);
                        sendinStrings.Add(hd.units);
                        sendinStrings.Add(hd.llim.ToString());
                        sendinStrings.Add(hd.ulim.ToString());

                        foreach (partData pd in partsToSave)
                        {
                            List<float> tdPass = new List<float>();
                            tdPass = (from part in hd.testdata where part.index == pd.index select part.value).ToList();

                            if (tdPass.Count > 0)
                            {
                                string toPass;
                                // Pass or fail is decided here from the header limits, not from
                                // the record's result. A value below llim or above ulim is tagged
                                // "=FAIL", anything else "=PASS", and the tag is split off again
                                // when the sheet is filled.
                                if (tdPass[0] < hd.llim || tdPass[0] > hd.ulim)
                                {//out of spec fail
                                    toPass = tdPass[0]+"=FAIL";
                                }
                                else
                                {
                                    toPass = tdPass[0] + "=PASS";
                                }
                                sendinStrings.Add(toPass);
                            }
                            else if (tdPass.Count < 1)
                            {
                                sendinStrings.Add(" ");
                            }
                        }

                        tb.Rows.Add(sendinStrings.ToArray());

                    }

                    //Start Excel and get Application object.
                    Microsoft.Office.Interop.Excel.Application fExcel = new Microsoft.Office.Interop.Excel.Application();
                    // Starts an Excel application through Interop; Type.Missing fills the optional
                    // arguments of the COM calls.
                    Workbook fWB = fExcel.Workbooks.Add(missing);
                    Worksheet fSheet = fExcel.ActiveWorkbook.ActiveSheet as Worksheet;

                    Range c1 = fSheet.get_Range("A1", missing);
                    c1 = c1.get_Resize(1, tb.Columns.Count);
                    //create an array the same size as our headings
                    string[] headings = new string[tb.Columns.Count];

                    //loop through each of our columns and put the header in the array
                    for (int i = 0; i < tb.Columns.Count; i++)
                    {
                        headings[i] = tb.Columns[i].ColumnName;
                    }

                    //set the values of the header cells (Horizontally because we have an array)
                    c1.set_Value(missing, headings);

                    // Row 2, starting at column G, holds the part statuses, under the SN headers
                    // that start at G in row 1.
                    Range c2 = fSheet.get_Range("G2", missing);
                    c2 = c2.get_Resize(1, tb.Columns.Count - 5);

                    //create an array for the pass/fail row
                    string[,] sn = new string[1, tb.Columns.Count - 5];

                    //loop through the part columns and mark the failing ones
                    for (int i = 0; i < tb.Columns.Count - 5; i++)
                    {
                        try
                        {
                            // Table row 0 is the status row. A FAIL entry turns its cell at row 2,
                            // column i + 7 red with white text.
                            sn[0, i] = tb.Rows[0][i + 5].ToString();
                            if (sn[0, i].Contains("FAIL"))
                            {
                                fSheet.Cells[2, i + 7].Interior.Color = XlRgbColor.rgbRed;
                                fSheet.Cells[2, i + 7].Font.Color = XlRgbColor.rgbWhite;
                            }
                        }
                        catch (Exception)
                        {}

                    }


                    //Create a second Range object that will be the size of all our data
                    //this way we can insert it all at once instead of cell by cell
                    Range c3 = fSheet.get_Range("A3", missing);

                    //resize it to be the right size

                    c3 = c3.get_Resize(tb.Rows.Count - 1, 2);

                    //create an array the size of all our data
                    double[,] rowData = new double[tb.Rows.Count, 2];

                    //loop through our DataTable and populate the array
                    for (int r = 0; r < tb.Rows.Count - 1; r++)
                    {
                        try
                        {
                            // Main and sub test numbers go to columns A and B as numbers. A sub
                            // number that does not parse, such as N/A, becomes 0, and if the main
                            // number fails to parse both stay 0.
                            rowData[r, 0] = Convert.ToDouble(tb.Rows[r + 1][0]);
                            rowData[r, 1] = Convert.ToDouble(tb.Rows[r + 1][1]);
                        }
                        catch (Exception)
                        {
                            rowData[r, 1] = 0.0;
                        }
                    }

                    Range c31 = fSheet.get_Range("C3", missing);

                    //resize it to be the right size

                    c31 = c31.get_Resize(tb.Rows.Count - 1, 1);

                    //create an array the size of all our data
                    string[,] rowData1 = new string[tb.Rows.Count, 1];

                    //loop through our DataTable and populate the array
                    for (int r = 0; r < tb.Rows.Count - 1; r++)
                    {
                        try
                        {
                            // A leading apostrophe makes Excel store the test name as text rather
                            // than interpreting it; the units column below is handled the same
                            // way.
                            rowData1[r, 0] = "'" + tb.Rows[r + 1][2].ToString();
                        }
                        catch (Exception)
                        {
                            rowData1[r, 0] = "";
                        }
                    }

                    Range c32 = fSheet.get_Range("D3", missing);

                    //resize it to be the right size

                    c32 = c32.get_Resize(tb.Rows.Count - 1, 1);

                    //create an array the size of all our data
                    string[,] rowData2 = new string[tb.Rows.Count, 1];

                    //loop through our DataTable and populate the array
                    for (int r = 0; r < tb.Rows.Count - 1; r++)
                    {
                        try
                        {
                            rowData2[r, 0] = "'" + tb.Rows[r + 1][3].ToString();
                        }
                        catch (Exception)
                        {
                            rowData2[r, 0] = "";
                        }
                    }

                    Range c33 = fSheet.get_Range("E3", missing);

                    //resize it to be the right size

                    c33 = c33.get_Resize(tb.Rows.Count - 1, tb.Columns.Count - 4);

                    //create an array the size of all our data
                    double[,] rowDatums = new double[tb.Rows.Count, tb.Columns.Count];

                    //loop through our DataTable and populate the array
                    for (int r = 0; r < tb.Rows.Count - 1; r++)
                    {
                        // Columns start at E: c = 0 is llim, c = 1 is ulim, and c = 2 onward are
                        // part values, read from table column c + 4.
                        for (int c = 0; c < tb.Columns.Count-4; c++)
                        {
                            string st = tb.Rows[r + 1][c + 4].ToString();
                            // Splitting on '=' turns "2.5=FAIL" into ["2.5", "FAIL"]. A cell whose
                            // number does not parse, such as the blank placeholder, stays 0 in the
                            // array.
                            List<string> strings = new List<string>(st.Split('='));

                            bool success = false;
                            if (strings.Count > 0)
                            {
                                double dummy;
                                success = double.TryParse(strings[0], out dummy);
                                if (success)
                                {
                                    success = true;
                                }
                            }
                            if (success)
                            {
                                double val = Convert.ToDouble(strings[0]);
                                if (strings.Count == 1)
                                {
                                    rowDatums[r, c] = val;
                                }
                                else if(strings.Count == 2)
                                {
                                    // The c > 1 check keeps the limit columns from being colored.
                                    // A FAIL part value colors its sheet cell at row r + 3, column
                                    // c + 5, since E is column 5.
                                    if (strings[1].Contains("PASS")&&c>1)
                                    {
                                        rowDatums[r, c] = val;
                                    }
                                    else if (strings[1].Contains("FAIL") && c > 1)
                                    {
                                        rowDatums[r, c] = val;
                                        fSheet.Cells[r + 3, c + 5].Interior.Color = XlRgbColor.rgbRed;
                                        fSheet.Cells[r + 3, c + 5].Font.Color = XlRgbColor.rgbWhite;

                                    }
                                }
                                else
                                {
                                    rowDatums[r, c] = val;
                                }
                            }
                        }
                    }

                    //Put the spreadsheet into Excel
                    c2.set_Value(missing, sn);
                    c3.set_Value(missing, rowData);
                    c31.set_Value(missing, rowData1);
                    c32.set_Value(missing, rowData2);
                    c33.set_Value(missing, rowDatums);
                    // Closing with true saves the workbook under the chosen path before Excel is
                    // quit.
                    fWB.Close(true, filename, missing);
                    fExcel.Quit();
                }
                else if (filetype==3)
                {

                    StreamWriter outputFile = null;
                    try
                    {
                        outputFile = new StreamWriter(filename);

                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show(exc.Message, "File Error", System.Windows.MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }

                    // Same per-part datalog blocks as in saveFile.
                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        outputFile.WriteLine("Device Number : " + fl_pn);
                        outputFile.WriteLine("Test Results : " + pd.result);
                        outputFile.WriteLine("Software Bin : " + pd.bin);
                        outputFile.WriteLine("Test Site : " + pd.site);
                        outputFile.WriteLine(" ");
                        outputFile.WriteLine("Test Number,Test Name,Value,Units,Pass-Fail,Low Limits,High Limts,Alarm");
                        foreach (headerData hd in ld.headers)
                        {
                            List<testData3> tdPass = new List<testData3>();
                            tdPass = (from test in hd.testdata where test.index == pd.index select test).ToList();
                            foreach (testData3 t in tdPass)
                            {
                                outputFile.WriteLine(hd.tnum + "," + hd.tName + "," + t.value.ToString("G6") + "," + hd.units + "," + t.testResult + "," + hd.llim + "," + hd.ulim + "," + t.testAlarm);
                            }
                        }
                        outputFile.WriteLine(" ");
                        outputFile.WriteLine(" ");
                        partNum += (int)numericUpDown2.Value;
                    }

                    outputFile.Close();
                }
                else if (filetype==5)
                {

                    StreamWriter outputFile = null;
                    try
                    {
                        outputFile = new StreamWriter(filename);

                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show(exc.Message, "File Error", System.Windows.MessageBoxButton.OK);
                        bw.Close();
                        return;
                    }

                    // Wide CSV begins with two banner lines, three empty lines and two blank-space
                    // lines. Then come header rows for names, test numbers, a Patterns line, units
                    // and both limits.
                    outputFile.WriteLine("Created with GalmeTec");
                    outputFile.WriteLine("www.galmetec.example");
                    outputFile.WriteLine("");
                    outputFile.WriteLine("");
                    outputFile.WriteLine("");
                    // Thirteen fixed columns precede the test columns. Each header row below pads
                    // them with commas so that the tests line up from column 14.
                    string testHeader = "Parameter,SBIN,HBIN,DIE_X,DIE_Y,SITE,TIME,TOTAL_TESTS,LOT_ID,WAFER_ID,insertCount,passCount,failCount deviceYield,";
                    string testNums = "Tests#,,,,,,,,,,,,,";
                    string testUnits = "Unit,,,,,,sec.,,,,,,,";
                    string hiLimit = "HighL,,,,,,,,,,,,,";
                    string loLimit = "LowL,,,,,,,,,,,,,";
                    string results = string.Empty;
                    foreach (headerData hd in ld.headers)
                    {
                        testHeader += hd.tName + ",";
                        testNums += hd.tnum + ",";
                        testUnits += hd.units + ",";
                        hiLimit += hd.ulim + ",";
                        loLimit += hd.llim + ",";
                    }
                    outputFile.WriteLine(" ");
                    outputFile.WriteLine(" ");
                    outputFile.WriteLine(testHeader);
                    outputFile.WriteLine(testNums);
                    outputFile.WriteLine("Patterns");
                    outputFile.WriteLine(testUnits);
                    outputFile.WriteLine(hiLimit);
                    outputFile.WriteLine(loLimit);
                    foreach (partData pd in partsToSave)
                    {
                        if (radioButton7.IsChecked == true)
                            fl_pn = pd.deviceNum;
                        else if (radioButton8.IsChecked == true)
                            fl_pn = partNum;
                        // The part row fills the 13 fixed columns: part number, software and
                        // hardware bin, x, y, site, test time, an empty total, lot id, an empty
                        // wafer id, the one-based part index, and two empties.
                        results = fl_pn + "," + pd.bin + "," + pd.hard_bin + "," + pd.x_coord + "," + pd.y_coord + "," + pd.site + "," + pd.ttime + ",," + ld.lotID + ",,"+ (pd.index + 1) + ",,,";
                        foreach (headerData hd in ld.headers)
                        {
                            List<testData3> tdPass = new List<testData3>();
                            tdPass = (from test in hd.testdata where test.index == pd.index select test).ToList();
                            // One value is added per record matching the part, so the columns line
                            // up with the header only when every test has exactly one record for
                            // the part.
                            foreach (testData3 t in tdPass)
                            {
                                results = results + t.value + ",";
                            }
                        }
                        outputFile.WriteLine(results);
                        partNum += (int)numericUpDown2.Value;
                    }

                    outputFile.Close();
                }
                bw.Close();
            }
            Close();
        }

        /// <summary>
        /// Closes the dialog without writing anything.
        /// </summary>
        private void cancelBTN1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enables the header grid, while the other handlers below disable it. The null check
        /// covers calls made before dataGrid1 is assigned during InitializeComponent.
        /// </summary>
        private void radioButton6_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = true;

        }

        /// <summary>
        /// Disables the header grid, as the handlers below do for the other part-selection buttons.
        /// </summary>
        private void savePassingParts_RB_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;
        }

        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;

        }

        private void radioButton3_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;
        }

        private void radioButton4_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;
        }

        private void radioButton5_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid1 != null)
                dataGrid1.IsEnabled = false;
        }

        /// <summary>
        /// Picks a log or STDF path for textBox1 and sets filetype from the extension; .std_1,
        /// .stdf and .std all give 1. The comparison is case-sensitive, so ".LOG" or any other
        /// extension leaves filetype unchanged.
        /// </summary>
        private void SelectFile_clicked(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // Set filter for file extension and default file extension 
            dlg.DefaultExt = "*.log";
            dlg.Filter = "Eagle Log File (*.log)|*.log|STDF files (*.stdf, *.std_1)|*.stdf;*.std_1|All files (*.*)|*.*";
            dlg.FileName = "log1";
            dlg.AddExtension = true;
            bool? result = dlg.ShowDialog();
            string filename = string.Empty;

            // Process save file dialog box results 
            if (result == true)
            {
                filename = dlg.FileName;
                if ((System.IO.Path.GetExtension(filename) == ".log"))
                {
                    filetype = 0;
                }
                else if ((System.IO.Path.GetExtension(filename) == ".std_1"))
                {
                    filetype = 1;
                }
                else if ((System.IO.Path.GetExtension(filename) == ".stdf"))
                {
                    filetype = 1;
                }
                else if ((System.IO.Path.GetExtension(filename) == ".std"))
                {
                    filetype = 1;
                }

                textBox1.Text = filename;

            }
        }


        /// <summary>
        /// Builds the save dialog from the combo's entries and preselects the entry chosen in the
        /// combo. The picked path and filter are then copied back into fileNameTB and fileTypeCB
        /// before saveFile is called, since saveFile reads both. Any exception, whether from the
        /// dialog setup or from saveFile, closes a visible busy window and is shown as a message.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            string filter = string.Empty;
            foreach (fileFilterData f in fileTypeCB.Items)
            {
                filter = filter + f.Filter + "|";
            }

            try {
                // Drops the trailing '|'. With no combo items the string is empty, Remove throws,
                // and the catch reports it.
                filter = filter.Remove(filter.Length - 1);
                dlg.Filter = filter;
                // FilterIndex is one-based, so id 0 selects the first filter; a null SelectedItem
                // throws here.
                dlg.FilterIndex = ((fileFilterData)fileTypeCB.SelectedItem).id+1;
                string s = fileTypeCB.SelectedValue.ToString();
                dlg.FileName = "log1";
                dlg.AddExtension = true;
                if (dlg.ShowDialog() != true)
                    return;
                fileNameTB.Text = dlg.FileName;
                // Writing the dialog's choice back into the combo makes saveFile use the format
                // picked in the dialog rather than the earlier combo selection.
                fileTypeCB.SelectedIndex = dlg.FilterIndex - 1;
                saveFile(dlg.FileName);
            }
            catch (Exception exc)
            {
                // bw is the field that saveFile sets, so a busy window it opened before failing is
                // closed here.
                if (bw != null && bw.IsVisible)
                    bw.Close();
                MessageBox.Show(exc.Message, "File Error", MessageBoxButton.OK);
            }

        }
    }
}
