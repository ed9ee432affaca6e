/*
 * Checks statsClass.get_stats over a list of tests for each limit set. It checks the limits
 * reported, the fails per test and, through the out argument, how many distinct parts fail any
 * test.
 */
using System.Collections.Generic;
using Xunit;

namespace galmeTec.Tests
{
    public class LimitCheckTests
    {
        [Fact]
        public void LimitSetsGiveFailsPerTestAndFailingParts()
        {
            // Values 1, 2, 3, 4 belong to parts 0 to 3, so with limits 1.5..3.5 values 1 and 4
            // fail, which is 50 %.
            headerData a = StatsTests.header("1", 1.5, 3.5, 1f, 2f, 3f, 4f);
            a.ftLow = 0; a.ftHi = 10;
            a.qcLow = 2.5; a.qcHi = 10;
            a.vrLo = 0; a.vrHi = 2.5;
            headerData b = StatsTests.header("2", 4, 6, 5f, 5f, 9f, 5f);
            b.tName = "test2";
            b.ftLow = 4; b.ftHi = 6;
            b.qcLow = 4; b.qcHi = 10;
            b.vrLo = 4; b.vrHi = 6;
            List<headerData> tests = new List<headerData> { a, b };
            int parts;

            List<stats> orig = new statsClass().get_stats(tests, 0, out parts);
            Assert.Equal(2, orig.Count);
            Assert.Equal("1", orig[0].tNum);
            Assert.Equal("test2", orig[1].tName);
            Assert.Equal(4, orig[0].count);
            Assert.Equal(2, orig[0].fails);
            Assert.Equal(50.0, orig[0].pctFails, 6);
            Assert.Equal(1, orig[1].fails);
            Assert.Equal(3, parts);             // parts 0, 2 (both tests) and 3

            List<stats> ft = new statsClass().get_stats(tests, 1, out parts);
            Assert.Equal(0, ft[0].fails);
            Assert.Equal(10.0, ft[0].ulim);
            Assert.Equal(1, parts);

            // Set 2 uses the QC limits 2.5..10 (as StatsTests shows by its reported upper limit):
            // values 1 and 2 fail, in parts 0 and 1, and test 2 passes, so two parts fail. Set 3
            // is expected to give the same two counts.
            Assert.Equal(2, new statsClass().get_stats(tests, 2, out parts)[0].fails);
            Assert.Equal(2, parts);
            Assert.Equal(2, new statsClass().get_stats(tests, 3, out parts)[0].fails);
            Assert.Equal(2, parts);
        }
    }
}
