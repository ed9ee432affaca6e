/*
 * Checks statsClass.get_stats in two forms: on one test's results with limits passed as arguments,
 * and on a whole logData with a chosen limit set. In the second form, filtered parts, results and
 * tests are expected to be left out, and a test with no results gives no row.
 */
using System.Collections.Generic;
using Xunit;

namespace galmeTec.Tests
{
    public class StatsTests
    {
        /// <summary>
        /// Each value becomes one result whose index is its position, so values[i] belongs to part
        /// i.
        /// </summary>
        internal static headerData header(string tnum, double llim, double ulim, params float[] values)
        {
            headerData hd = new headerData();
            hd.tnum = tnum;
            hd.llim = llim;
            hd.ulim = ulim;
            for (int i = 0; i < values.Length; i++)
            {
                testData3 td = new testData3();
                td.index = (uint)i;
                td.value = values[i];
                hd.testdata.Add(td);
            }
            return hd;
        }

        [Fact]
        public void GetStatsOfHeaderGivesMeanSampleStdevAndFails()
        {
            // The header's own limits are 0 and 0, so the fails come from the 1.0 and 2.5 passed
            // in: 2.75 lies above and 0.5 below. The mean is 6 / 4 = 1.5. The squared deviations
            // are 0.0625 + 1.5625 + 1 + 0 = 2.625, and the sample deviation divides by n - 1 = 3.
            stats s = new statsClass().get_stats(1.0, 2.5, header("1", 0, 0, 1.25f, 2.75f, 0.5f, 1.5f));

            Assert.Equal(4, s.count);
            Assert.Equal(1.5, s.mean, 6);
            Assert.Equal(0.5, s.min, 6);
            Assert.Equal(2.25, s.range, 6);
            Assert.Equal(System.Math.Sqrt(2.625 / 3), s.stdev, 6);
            Assert.Equal(2, s.fails);
            Assert.Equal(50.0, s.pctFails, 6);
            // No results gives count 0 rather than an exception.
            Assert.Equal(0, new statsClass().get_stats(1.0, 2.5, header("2", 0, 0)).count);
        }

        [Fact]
        public void GetStatsOfLogSkipsFilteredDataAndUsesSelectedLimits()
        {
            logData ld = new logData();
            for (int i = 0; i < 5; i++)
            {
                partData pd = new partData();
                pd.index = (uint)i;
                ld.pdata.Add(pd);
            }
            ld.pdata[4].filtered = true;
            // Value 100 belongs to part 4, which is filtered, and the result at index 3 is
            // filtered itself. That leaves 1, 3 and 5: mean 3, sample deviation sqrt((4 + 0 + 4) /
            // 2) = 2, and with limits 2..4 both 1 and 5 fail.
            headerData hd = header("1", 2, 4, 1f, 3f, 5f, 3f, 100f);
            hd.ftLow = 0;
            hd.ftHi = 4;
            hd.qcLow = 2;
            hd.qcHi = 10;
            hd.testdata[3].testFiltered = true;
            ld.headers.Add(hd);
            headerData off = header("2", 0, 1, 1f);
            off.filtered = true;
            ld.headers.Add(off);
            // Test 2 is filtered and test 3 has no results, so both are expected to be left out,
            // which gives the single row.
            ld.headers.Add(header("3", 0, 1));

            List<stats> pat = new statsClass().get_stats(ld, 0);
            Assert.Single(pat);
            Assert.Equal("1", pat[0].tNum);
            Assert.Equal(3, pat[0].count);
            Assert.Equal(3.0, pat[0].mean, 6);
            Assert.Equal(2.0, pat[0].stdev, 6);
            Assert.Equal(2, pat[0].fails);
            Assert.Equal(50.0, pat[0].totalPctFails, 6);     // of the 4 parts left, not of the 3 tested
            // Set 1 checks against ftLow..ftHi = 0..4, where only 5 fails. Set 2 checks against
            // qcLow..qcHi = 2..10, where only 1 fails, and it reports 10 as its upper limit.
            Assert.Equal(1, new statsClass().get_stats(ld, 1)[0].fails);
            stats qc = new statsClass().get_stats(ld, 2)[0];
            Assert.Equal(1, qc.fails);
            Assert.Equal(10.0, qc.ulim);
        }
    }
}
