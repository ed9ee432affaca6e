/*
 * Checks that the copy constructors of headerData and partData give copies whose fields, lists and
 * list elements can change without touching the source. It also checks that twoPointData, cellData
 * and pairData sort by dev, index and key.
 */
using System.Collections.Generic;
using Xunit;

namespace galmeTec.Tests
{
    public class LogDataCopyTests
    {
        // logData(logData) copies seriesColor (a WPF Brush), so it cannot run without WPF;
        // this takes its headers and parts the way it does: new headerData(h), new partData(p)
        [Fact]
        public void CopiedHeadersAndPartsOwnTheirData()
        {
            logData ld = new logData();
            for (int i = 0; i < 3; i++)
            {
                partData pd = new partData();
                pd.index = (uint)i;
                pd.deviceNum = i + 1;
                // One entry, so clearing the copy's tdata shows whether the source keeps a list of
                // its own.
                pd.tdata.Add(new testData());
                ld.pdata.Add(pd);
            }
            headerData hd = new headerData();
            hd.tnum = "1.1";
            hd.ulim = 2.5;
            for (int i = 0; i < 3; i++)
            {
                testData3 td = new testData3();
                td.index = (uint)i;
                // The values 0, 1, 2 match the indexes, so the copy's third value is 2.
                td.value = i;
                hd.testdata.Add(td);
            }
            ld.headers.Add(hd);

            logData copy = new logData();
            foreach (headerData h in ld.headers)
            {
                copy.headers.Add(new headerData(h));
            }
            foreach (partData p in ld.pdata)
            {
                copy.pdata.Add(new partData(p));
            }
            Assert.Equal(2.5, copy.headers[0].ulim);
            Assert.Equal(3, copy.headers[0].testdata.Count);
            Assert.Equal(2f, copy.headers[0].testdata[2].value);
            Assert.Equal(3, copy.pdata[2].deviceNum);

            // what Filter and splitByIndex do with the copy
            copy.pdata[1].filtered = true;
            copy.pdata[0].index = 7;
            copy.pdata[0].tdata.Clear();
            // The elements are changed before the lists are cleared. The checks on the source's
            // elements below therefore show that the testData3 objects themselves were copied, and
            // not only the list that holds them.
            copy.headers[0].testdata[0].testFiltered = true;
            copy.headers[0].testdata[2].index = 9;
            copy.headers[0].tnum = "2";
            copy.headers[0].testdata.Clear();

            Assert.False(ld.pdata[1].filtered);
            Assert.Equal(0u, ld.pdata[0].index);
            Assert.Single(ld.pdata[0].tdata);
            Assert.Equal("1.1", ld.headers[0].tnum);
            Assert.Equal(3, ld.headers[0].testdata.Count);
            Assert.False(ld.headers[0].testdata[0].testFiltered);
            Assert.Equal(2u, ld.headers[0].testdata[2].index);
        }

        [Fact]
        public void SortOrdersPointsCellsAndPairsByKey()
        {
            List<twoPointData> tp = new List<twoPointData>();
            List<cellData> cd = new List<cellData>();
            List<pairData> pd = new List<pairData>();
            // Key 1 comes twice, so the sort must keep duplicates. List.Sort with no comparer
            // needs each type to implement IComparable and throws InvalidOperationException
            // otherwise.
            foreach (int k in new int[] { 3, 1, 2, 1 })
            {
                tp.Add(new twoPointData { dev = k });
                cd.Add(new cellData { index = (uint)k });
                // k * 0.5 gives the keys 1.5, 0.5, 1 and 0.5, which sort to 0.5, 0.5, 1, 1.5.
                pd.Add(new pairData { key = k * 0.5 });
            }
            tp.Sort();
            cd.Sort();
            pd.Sort();
            Assert.Equal(new int[] { 1, 1, 2, 3 }, tp.ConvertAll(t => t.dev));
            Assert.Equal(new uint[] { 1, 1, 2, 3 }, cd.ConvertAll(c => c.index));
            Assert.Equal(new double[] { 0.5, 0.5, 1, 1.5 }, pd.ConvertAll(p => p.key));
        }
    }
}
