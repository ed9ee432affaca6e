/*
 * Builds small comma-separated logs as text, parses them with eagleLogHelper.parse_file into a
 * logData and checks what comes out. It expects the 120 and 140 records, one headerData per 10
 * record in file order, one partData per 130 record, and each 100 result filed under its test with
 * the index of its part. The second test feeds records cut short and expects missing fields to
 * become empty strings or an unbounded lower limit.
 */
using System.Globalization;
using System.IO;
using System.Text;
using Xunit;

namespace galmeTec.Tests
{
    public class EagleLogTests
    {
        [Fact]
        public void ParseFileReadsHeadersPartsAndResults()
        {
            // The lower limits below are written with culture-dependent t.ToString(), and the
            // expected numbers use '.' as the decimal separator, so the invariant culture is set
            // before the log is built.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("120,1,\"ETS-364\",4,9,\"LOT123\",\"SUB1\",\"OPER1\",\"STATION7\",\"2011.1\",\"1.0\"");
            sb.AppendLine("125,P,\"ZONE\",\"ZONE2\",\"STEP1\",\"HANDLER1\",\"DUT42\"");
            sb.AppendLine("140,1,\"myprog\",\"PRODUCT\",\"A\",\"01/02/2020\",\"03/04/2020\"");
            // tests 1..10; test 3 has no upper limit, test 4 no lower limit
            for (int t = 1; t <= 10; t++)
            {
                // The upper limit is t + 0.5, so test 5 gets 5.5 as checked below. An ∞ in the
                // upper column is expected to read as positive infinity, and one in the lower
                // column (test 4) as negative infinity.
                string hi = t == 3 ? "∞" : (t + 0.5).ToString(CultureInfo.InvariantCulture);
                string lo = t == 4 ? "∞" : t.ToString();
                sb.AppendLine("10," + t + ",3," + hi + "," + lo + ",\"V\",\"T" + t + "\"");
            }
            // part 1 passes, part 2 fails test 5 (and skips test 7)
            for (int p = 1; p <= 2; p++)
            {
                for (int t = 1; t <= 10; t++)
                {
                    if (p == 2 && t == 7) continue;
                    bool fail = p == 2 && t == 5;
                    // A passing value is t + 0.1 * p, so test 10 in part 2 gives 10.2. The failing
                    // 9.0 lies above test 5's upper limit of 5.5.
                    double v = fail ? 9.0 : t + 0.1 * p;
                    sb.AppendLine("100," + t + ",\"" + (fail ? "ALARM" : "        ") + "\",\"" + (fail ? "F" : "P") + "\"," + v.ToString(CultureInfo.InvariantCulture));
                }
                // Closes the part: the results since the previous 130 record belong to it. The
                // last two fields are expected as bin and hard bin, so part 2 gets bin 7 and hard
                // bin 8.
                sb.AppendLine("130,1,\"10/11/2020 10:0" + p + "\",\"" + p + "\",\"" + (p == 1 ? "P" : "F") + "\",3,4," + (p == 1 ? "1,1" : "7,8"));
            }
            string path = Path.GetTempFileName();
            // UTF-8 without a byte-order mark, so the ∞ characters are stored as UTF-8 and the
            // file starts directly with the 120 record.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
            logData ld = new logData();
            using (FileStream fs = File.OpenRead(path))
            {
                new eagleLogHelper(fs).parse_file(ref ld);
            }
            // Runs only after the using block has closed the stream, because File.OpenRead shares
            // read access only and the delete would fail on Windows while the file is open.
            File.Delete(path);

            Assert.Equal("LOT123", ld.rec120.lot_id);
            Assert.Single(ld.rec140);
            Assert.Equal(10, ld.headers.Count);
            Assert.Equal("3", ld.headers[2].tnum);
            Assert.Equal(9, ld.headers[9].index);
            Assert.True(double.IsPositiveInfinity(ld.headers[2].ulim));
            Assert.True(double.IsNegativeInfinity(ld.headers[3].llim));
            Assert.Equal(5.5, ld.headers[4].ulim, 5);
            // The QC low limit is expected to start out as the test's lower limit, 5.
            Assert.Equal(5.0, ld.headers[4].qcLow, 5);
            Assert.Equal("5 : T5", ld.headers[4].tDesc);

            Assert.Equal(2, ld.pdata.Count);
            Assert.Equal("P", ld.pdata[0].result);
            Assert.Equal(1, ld.pdata[0].bin);
            Assert.Equal("F", ld.pdata[1].result);
            Assert.Equal(7, ld.pdata[1].bin);
            Assert.Equal(8, ld.pdata[1].hard_bin);
            Assert.Equal(1u, ld.pdata[1].index);
            // Made from the quoted part number "2" and bin 7, with the spacing exactly as shown.
            Assert.Equal("2  :  FAIL  Bin : 7", ld.pdata[1].resultSummary);

            Assert.Equal(2, ld.headers[0].testdata.Count);
            // Test 7 had no result in part 2, so its list holds only part 1's entry and no
            // placeholder.
            Assert.Single(ld.headers[6].testdata);
            Assert.Equal(0u, ld.headers[6].testdata[0].index);
            testData3 failed = ld.headers[4].testdata[1];
            Assert.Equal(1u, failed.index);
            Assert.Equal(9f, failed.value);
            Assert.Equal("F", failed.testResult);
            Assert.Equal("ALARM", failed.testAlarm);
            // Compared to 4 places because 10.2 has no exact float value.
            Assert.Equal(10.2f, ld.headers[9].testdata[1].value, 4);
        }

        [Fact]
        public void ShortRecordsTakeTheirDefaults()
        {
            // 125 and 140 as the program's own log writer gives them, a test record without a lower limit
            string log = "125,P,\"\",\"\",\"\",\n140,1,\"myprog\"\n10,1,3,1.5\n100,1,\"\",\"P\",1.2\n130,1\n";
            logData ld = new logData();
            // Encoding.GetBytes writes no byte-order mark, so the stream starts with the 125
            // record.
            new eagleLogHelper(new MemoryStream(Encoding.UTF8.GetBytes(log))).parse_file(ref ld);

            Assert.Equal("myprog", ld.rec140[0].dataFileName);
            Assert.Equal("", ld.rec140[0].product);
            Assert.Equal(1.5, ld.headers[0].ulim, 5);
            // With no lower-limit field, the limit is expected to be unbounded below and the units
            // empty.
            Assert.True(double.IsNegativeInfinity(ld.headers[0].llim));
            Assert.Equal("", ld.headers[0].units);
            Assert.Single(ld.headers[0].testdata);
            Assert.Single(ld.pdata);
        }
    }
}
