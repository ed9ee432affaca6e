/*
 * Reads a comma-separated text log one line at a time and builds a logData model from it.
 * get_record reads the next line through the shared reader sr and splits it on commas. The number
 * in the first field picks which section of a log_record to fill, and missing trailing fields get
 * defaults. parse_file calls get_record until the stream ends and merges each record into ld: type
 * 10 lines become test headers, type 100 lines become results attached to the header with the same
 * test number, and type 130 lines close a part. The object must come from a constructor that
 * creates sr before either method is called.
 */
using System;
using System.Windows;
using System.IO;

using System.Drawing.Imaging;

namespace galmeTec
{
    class eagleLogHelper
    {

        /// <summary>
        /// The stream that the reader or writer wraps. The Stream constructors store the caller's
        /// object as given, while the path constructor opens its own.
        /// </summary>
        private Stream fs;
        /// <summary>
        /// Set only by the read/write constructor when read_write is not 0, and in that case sr
        /// stays null.
        /// </summary>
        private StreamWriter sw;
        /// <summary>
        /// Used by get_record and tested in parse_file's loop condition. It is null only when the
        /// object was built for writing.
        /// </summary>
        private StreamReader sr;

        private Boolean testDataFlag;

        // constructor only for reader
        public eagleLogHelper(string fname)
        {
            // FileMode.Open needs the file to exist, so a missing path throws here instead of
            // creating an empty log.
            fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
            sr = new StreamReader(fs);
            testDataFlag = false;
        }

        // only for reading as well
        public eagleLogHelper(Stream _fs)
        {
            // The caller's stream is read from its current position and must be readable. Closing
            // sr later also closes this stream.
            fs = _fs;

            sr = new StreamReader(fs);
            testDataFlag = false;
        }

        // read write constructor
        public eagleLogHelper(Stream _fs, int read_write)
        {
            fs = _fs;

            // Only 0 selects reading. Any other value, such as 1 or -1, creates a writer and
            // leaves sr null, so get_record and parse_file need read_write set to 0.
            if (read_write == 0)
            {
                sr = new StreamReader(fs);
            }
            else
            {
                sw = new StreamWriter(fs);
            }
            testDataFlag = false;
        }

        // destroyer
        ~eagleLogHelper()
        {
            // sr is null for an object made in write mode. Closing the reader also closes the
            // stream it wraps, and this runs whenever the garbage collector finalizes the object,
            // not at a fixed point in the caller's code.
            if (sr != null)
            {
                sr.Close();
            }

        }


        /// <summary>
        /// Reads one line and returns it as a log_record. Its record_type tells which section
        /// (lr120, lr125, lr140, lr145, lr10, lr100 or lr130) was filled.
        /// </summary>
        public log_record get_record()
        {
            // lr is returned even when no line was read or the code matches no case. parse_file
            // tells records apart only by record_type, not by a status value.
            log_record lr = new log_record();

            int stat = 0;

            string line;
            string[] field;

            int recType = 0;

            // Returns null once the stream is exhausted, and the else branch then returns lr
            // without filling any section.
            line = sr.ReadLine();

            if (line != null)
            {
                // have to strip quotes from the string...
                line = line.Replace("\"", "");

                // A field that is present but empty is "" rather than null, so the null checks
                // below do not catch it: string fields store "", and numeric conversions outside a
                // try block throw FormatException. A line with more than 11 fields keeps its
                // length, and the extra fields are ignored.
                field = line.Split(',');
                // missing trailing fields read as null, so their defaults apply
                Array.Resize(ref field, Math.Max(field.Length, 11));

                // The code must be an integer. An empty line splits into a single "", and that or
                // any non-numeric code throws FormatException out of get_record and parse_file. A
                // code not listed below leaves lr with only its initial values.
                recType = Convert.ToInt32(field[0]);

                switch (recType)
                {
                    case 120:
                        // Ten fields follow the code. Head number, site count and field width
                        // default to 1 when absent, and the text fields to an empty string; a
                        // non-numeric value in the integer fields throws.
                        lr.record_name = "Test Head Information Record";
                        lr.record_type = 120;
                        lr.record_subtype = 0;

                        // set record type
                        lr.lr120.recordType = 120;

                        // parse accordingly

                        // record number 1
                        if (field[1] != null)
                        {
                            lr.lr120.head_num = Convert.ToInt32(field[1]);
                        }
                        else
                        {
                            lr.lr120.head_num = 1;
                        }

                        // record number 2
                        if (field[2] != null)
                        {
                            lr.lr120.tester_type = field[2];
                        }
                        else
                        {
                            lr.lr120.tester_type = string.Empty;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            lr.lr120.max_site = Convert.ToInt32(field[3]);
                        }
                        else
                        {
                            lr.lr120.max_site = 1;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            lr.lr120.field_width = Convert.ToInt32(field[4]);
                        }
                        else
                        {
                            lr.lr120.field_width = 1;
                        }

                        // record number 5
                        if (field[5] != null)
                        {
                            lr.lr120.lot_id = field[5];
                        }
                        else
                        {
                            lr.lr120.lot_id = string.Empty;
                        }

                        // record number 6
                        if (field[6] != null)
                        {
                            lr.lr120.sublot_id = field[6];
                        }
                        else
                        {
                            lr.lr120.sublot_id = string.Empty;
                        }

                        // record number 7
                        if (field[7] != null)
                        {
                            lr.lr120.operator_id = field[7];
                        }
                        else
                        {
                            lr.lr120.operator_id = string.Empty;
                        }

                        // record number 8
                        if (field[8] != null)
                        {
                            lr.lr120.station_id = field[8];
                        }
                        else
                        {
                            lr.lr120.station_id = string.Empty;
                        }

                        // record number 9
                        if (field[9] != null)
                        {
                            lr.lr120.util_rev = field[9];
                        }
                        else
                        {
                            lr.lr120.util_rev = string.Empty;
                        }

                        // record number 10
                        if (field[10] != null)
                        {
                            lr.lr120.file_format_rev = field[10];
                        }
                        else
                        {
                            lr.lr120.file_format_rev = string.Empty;
                        }


                        break;
                    case 125:
                        lr.record_name = "Test Information Extension Record";
                        lr.record_type = 125;
                        lr.record_subtype = 0;

                        // set record type
                        lr.lr125.recordType = 125;

                        // record number 1
                        if (field[1] != null)
                        {
                            // Convert.ToChar needs a string of exactly one character, so "P" works
                            // but "PX" or "" throws. An absent field defaults to 'P'.
                            lr.lr125.data_type = Convert.ToChar(field[1]);
                        }
                        else
                        {
                            lr.lr125.data_type = 'P';
                        }

                        // record number 2
                        if (field[2] != null)
                        {
                            lr.lr125.pc_zone = field[2];
                        }
                        else
                        {
                            lr.lr125.pc_zone = string.Empty;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            lr.lr125.pc_zone = field[3];
                        }
                        else
                        {
                            lr.lr125.pc_zone = string.Empty;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            lr.lr125.pc_step = field[4];
                        }
                        else
                        {
                            lr.lr125.pc_step = string.Empty;
                        }

                        // record number 5
                        if (field[5] != null)
                        {
                            lr.lr125.handler_num = field[5];
                        }
                        else
                        {
                            lr.lr125.handler_num = string.Empty;
                        }

                        // record number 6
                        if (field[6] != null)
                        {
                            lr.lr125.dut_board_id = field[6];
                        }
                        else
                        {
                            lr.lr125.dut_board_id = string.Empty;
                        }

                        break;
                    case 140:
                        lr.record_name = "DataFile Information Record";
                        lr.record_type = 140;
                        lr.record_subtype = 0;

                        // set record type
                        lr.lr140.recordType = 140;

                        // record number 1
                        if (field[1] != null)
                        {
                            // The second field sets record_subtype, and it is copied into
                            // dataFileType below. When the field is absent, both stay 0.
                            lr.record_subtype = Convert.ToInt32(field[1]);
                        }
                        else
                        {
                            lr.record_subtype = 0;
                        }

                        lr.lr140.dataFileType = lr.record_subtype;

                        // record number 2
                        if (field[2] != null)
                        {
                            lr.lr140.dataFileName = field[2];
                        }
                        else
                        {
                            lr.lr140.dataFileName = string.Empty;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            lr.lr140.product = field[3];
                        }
                        else
                        {
                            lr.lr140.product = string.Empty;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            lr.lr140.revision = field[4];
                        }
                        else
                        {
                            lr.lr140.revision = string.Empty;
                        }

                        // record number 5
                        if (field[5] != null)
                        {
                            lr.lr140.orig_date = field[5];
                        }
                        else
                        {
                            lr.lr140.orig_date = string.Empty;
                        }

                        // record number 6
                        if (field[6] != null)
                        {
                            lr.lr140.mod_date = field[6];
                        }
                        else
                        {
                            lr.lr140.mod_date = string.Empty;
                        }

                        break;
                    case 145:
                        lr.record_name = "Generic Header Record";
                        lr.record_type = 145;
                        lr.record_subtype = 0;

                        lr.lr145.recordType = 145;

                        // record number 1
                        if (field[1] != null)
                        {
                            lr.lr145.userText = field[1];
                        }
                        else
                        {
                            lr.lr145.userText = string.Empty;
                        }

                        break;
                    // Header for one test. parse_file turns each one into a headerData appended to
                    // ld.headers, and later type 100 lines are matched to it by test_number.
                    case 10:
                        lr.record_name = "Datalog Header Record";
                        lr.record_type = 10;
                        lr.record_subtype = 0;


                        lr.lr10.recordType = 10;

                        // record number 1
                        if (field[1] != null)
                        {
                            lr.lr10.test_number = field[1];
                        }
                        else
                        {
                            lr.lr10.test_number = string.Empty;
                        }

                        // field number 2
                        if (field[2] != null)
                        {
                            // A format that is not an integer is swallowed by the empty catch, so
                            // format keeps whatever value lr already held. Only an absent field
                            // gets the default of 3.
                            try
                            {
                                lr.lr10.format = Convert.ToInt32(field[2]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr10.format = 3;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            // The text "∞" in either limit field means no limit, and its sign
                            // comes from the field's position: the upper limit becomes positive
                            // infinity here and the lower limit negative infinity below. Absent
                            // limits behave the same way, and other text is converted with the
                            // current culture's number format.
                            if (field[3] != "∞")
                            {
                                lr.lr10.ulim = Convert.ToSingle(field[3]);
                            }
                            else
                            {
                                lr.lr10.ulim = float.PositiveInfinity;
                            }
                        }
                        else
                        {
                            lr.lr10.ulim = float.PositiveInfinity;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            if (field[4] != "∞")
                            {
                                lr.lr10.llim = Convert.ToSingle(field[4]);
                            }
                            else
                            {
                                lr.lr10.llim = float.NegativeInfinity;
                            }
                        }
                        else
                        {
                            lr.lr10.llim = float.NegativeInfinity;
                        }

                        // field number 5
                        if (field[5] != null)
                        {
                            lr.lr10.units = field[5];
                        }
                        else
                        {
                            lr.lr10.units = string.Empty;
                        }

                        // field number 6
                        if (field[6] != null)
                        {
                            lr.lr10.test_name = field[6];
                        }
                        else
                        {
                            lr.lr10.test_name = string.Empty;
                        }

                        break;
                    // One measured value. Its test_number must equal a header's test_number as
                    // plain text for parse_file to keep it, so "01" and "1" do not match.
                    case 100:
                        lr.record_name = "DUT Results Record";
                        lr.record_type = 100;
                        lr.record_subtype = 0;

                        lr.lr100.recordType = 100;

                        // field number 1
                        if (field[1] != null)
                        {
                            lr.lr100.test_number = field[1];
                        }
                        else
                        {
                            lr.lr100.test_number = string.Empty;
                        }

                        // field number 2
                        if (field[2] != null)
                        {
                            lr.lr100.alarm = field[2];
                        }
                        else
                        {
                            lr.lr100.alarm = string.Empty;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            lr.lr100.result = field[3];
                        }
                        else
                        {
                            lr.lr100.result = string.Empty;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            lr.lr100.data = Convert.ToDouble(field[4]);
                        }
                        else
                        {
                            lr.lr100.data = float.MaxValue;
                        }

                        break;
                    case 130:
                        // Part line. In parse_file it closes the current part and resets the
                        // header search.
                        lr.record_name = "Part Results Record";
                        lr.record_type = 130;
                        lr.record_subtype = 0;

                        lr.lr130.recordType = 130;

                        // field number 1
                        if (field[1] != null)
                        {
                            // Each integer field of this record sits in its own try, so a bad
                            // value leaves that one field at its prior value while the rest still
                            // parse. Absent fields default to site 1 and to zero for the others.
                            try
                            {
                                lr.lr130.test_site = Convert.ToInt32(field[1]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.test_site = 1;
                        }

                        // field number 2
                        if (field[2] != null)
                        {
                            lr.lr130.timestamp = field[2];
                        }
                        else
                        {
                            lr.lr130.timestamp = string.Empty;
                        }

                        // field number 3
                        if (field[3] != null)
                        {
                            try
                            {
                                lr.lr130.sn = Convert.ToInt32(field[3]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.sn = 0;
                        }

                        // field number 4
                        if (field[4] != null)
                        {
                            lr.lr130.result = field[4];
                        }
                        else
                        {
                            lr.lr130.result = string.Empty;
                        }

                        // field number 5
                        if (field[5] != null)
                        {
                            try
                            {
                                lr.lr130.x_coord = Convert.ToInt32(field[5]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.x_coord = 0;
                        }

                        // field number 6
                        if (field[6] != null)
                        {
                            try
                            {
                                lr.lr130.y_coord = Convert.ToInt32(field[6]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.y_coord = 0;
                        }

                        // field number 7
                        if (field[7] != null)
                        {
                            try
                            {
                                lr.lr130.soft_bin = Convert.ToInt32(field[7]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.soft_bin = 0;
                        }

                        // field number 8
                        if (field[8] != null)
                        {
                            try
                            {
                                lr.lr130.hard_bin = Convert.ToInt32(field[8]);
                            }
                            catch
                            { }
                        }
                        else
                        {
                            lr.lr130.hard_bin = 0;
                        }

                        break;
                }

                stat = 0;
            }
            else
            {
                stat = -1;
            }

            return lr;
        }


        /// <summary>
        /// Reads records until the reader reaches the end of the stream and merges them into ld,
        /// whose headers, pdata and rec140 lists must already exist. Result lines must follow the
        /// header lines they refer to and come before the part line (type 130) that closes their
        /// part.
        /// </summary>
        public void parse_file(ref logData ld)
        {
            // Counts the type 10 records read in this call, starting at 0. hd.index equals the
            // header's position in the list only if ld.headers starts empty.
            int header_ctr = 0;

            int stat = 0;

            bool startFlag = true;
            // Number of type 130 records seen so far. Results read before a part's 130 line get
            // the same value, so td.index matches the pd.index of the part line that follows them.
            int partCounter = 0;
            
            // Position in ld.headers where the search for the next result's test number starts. It
            // only moves forward within a part and returns to 0 after each part line.
            int headerIndex = 0;
            do
            {
                log_record lr = get_record();

                if (stat < 0)
                {
                    break;
                }


                // A later type 120 record overwrites every field of an earlier one, so ld.rec120
                // keeps the last one read.
                if (lr.record_type == 120)
                {
                    ld.rec120.field_width = lr.lr120.field_width;
                    ld.rec120.file_format_rev = lr.lr120.file_format_rev;
                    ld.rec120.head_num = lr.lr120.head_num;
                    ld.rec120.lot_id = lr.lr120.lot_id;
                    ld.rec120.max_site = lr.lr120.max_site;
                    ld.rec120.operator_id = lr.lr120.operator_id;
                    ld.rec120.recordType = lr.lr120.recordType;
                    ld.rec120.station_id = lr.lr120.station_id;
                    ld.rec120.sublot_id = lr.lr120.sublot_id;
                    ld.rec120.tester_type = lr.lr120.tester_type;
                    ld.rec120.util_rev = lr.lr120.util_rev;
                }
                else if (lr.record_type == 125)
                {
                    ld.rec125.data_type = lr.lr125.data_type;
                    ld.rec125.dut_board_id = lr.lr125.dut_board_id;
                    ld.rec125.handler_num = lr.lr125.handler_num;
                    ld.rec125.pc_step = lr.lr125.pc_step;
                    ld.rec125.pc_zone = lr.lr125.pc_zone;
                    ld.rec125.recordType = lr.lr125.recordType;
                }
                else if (lr.record_type == 140)
                {
                    // Each type 140 record is copied into a new entry and appended, so several
                    // data file records all stay in ld.rec140 in file order.
                    log_record_140 lr140;

                    lr140.dataFileName = lr.lr140.dataFileName;
                    lr140.dataFileType = lr.lr140.dataFileType;
                    lr140.mod_date = lr.lr140.mod_date;
                    lr140.orig_date = lr.lr140.orig_date;
                    lr140.product = lr.lr140.product;
                    lr140.recordType = lr.lr140.recordType;
                    lr140.revision = lr.lr140.revision;

                    ld.rec140.Add(lr140);
                }
                else if (lr.record_type == 145)
                {
                    log_record_145 lr145;

                    lr145.recordType = lr.lr145.recordType;
                    lr145.userText = lr.lr145.userText;
                }
                else if (lr.record_type == 10)
                {
                    // The one limit pair is stored three times, so ftHi/qcHi and ftLow/qcLow start
                    // equal to ulim and llim. For example, test "12" named "Vout" gets tDesc "12 :
                    // Vout".
                    headerData hd = new headerData();
                    
                    hd.tnum = lr.lr10.test_number;
                    hd.numDecimals = lr.lr10.format;

                    hd.ulim = lr.lr10.ulim;
                    hd.ftHi = lr.lr10.ulim;
                    hd.qcHi = lr.lr10.ulim;

                    hd.llim = lr.lr10.llim;
                    hd.ftLow = lr.lr10.llim;
                    hd.qcLow = lr.lr10.llim;

                    hd.units = lr.lr10.units;
                    hd.tName = lr.lr10.test_name;

                    hd.tDesc = hd.tnum + " : " + hd.tName;
                    hd.filtered = false;
                    hd.index = header_ctr;

                    ld.headers.Add(hd);
                    header_ctr++;
                }
                else if (lr.record_type == 100)
                {
                    // test data - need to find first test number
                    using (testData3 td = new testData3())
                    {
                        // startFlag is true before the first result of the file and again after
                        // every part line.
                        if (startFlag)
                        {
                            headerIndex = 0;
                            startFlag = false;
                        }

                        if (headerIndex < ld.headers.Count)
                        {
                            // need to find the test number - searching for it
                            while (lr.lr100.test_number != ld.headers[headerIndex].tnum)
                            {
                                headerIndex++;
                                if (headerIndex >= ld.headers.Count)
                                {
                                    // When no header matches, headerIndex ends at Count and the
                                    // value is not stored. The increment below then pushes it past
                                    // Count, so every later result in the same part takes the
                                    // continue branch until a part line resets it.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // In this do-while, continue jumps to the end-of-stream test, and
                            // leaving the using block still disposes td.
                            continue;
                        }

                        // The double is narrowed to float, keeping roughly seven significant
                        // digits.
                        td.value = (float)lr.lr100.data;
                        td.testAlarm = lr.lr100.alarm;
                        td.testResult = lr.lr100.result;
                        td.testFiltered = false;
                        td.index = (uint)partCounter;

                        // now update with new data

                        if (headerIndex < ld.headers.Count && lr.lr100.test_number == ld.headers[headerIndex].tnum)
                        {
                            ld.headers[headerIndex].testdata.Add(td);
                        }

                        // Moving past the matched header means a second result with the same test
                        // number in one part searches only later headers and is not stored.
                        headerIndex++;
                    }

                }
                else if (lr.record_type == 130)
                {
                    // record part results - not as critical or important as the part info

                    partData pd = new partData();
                    pd.deviceNum = lr.lr130.sn;
                    pd.date = lr.lr130.timestamp;
                    pd.bin = lr.lr130.soft_bin;
                    // The cast is unchecked by default, so a negative bin such as -1 becomes
                    // 65535.
                    pd.hard_bin = (ushort)lr.lr130.hard_bin;
                    pd.result = lr.lr130.result;

                    string lresult = " ";

                    // Only "P" and "F" are named, and any other result leaves the summary word as
                    // a single space. Example: sn 42, result "P", soft bin 3 gives "42  :  PASS
                    // Bin : 3".
                    if (pd.result == "P")
                    {
                        lresult = "PASS";
                    }
                    else if (pd.result == "F")
                    {
                        lresult = "FAIL";
                    }
                    
                    pd.resultSummary = pd.deviceNum + "  :  " + lresult + "  Bin : " + pd.bin;

                    pd.filtered = false;
                    pd.index = (uint)partCounter;

                    ld.pdata.Add(pd);

                    // The part is closed here: the counter moves on for the next part's results,
                    // and the header search starts again from the top.
                    partCounter++;
                    headerIndex = 0;
                    startFlag = true;
                }
                
            } while (sr != null && !sr.EndOfStream);

        }

    }
}
