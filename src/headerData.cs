/*
 * Holds one test's limits, scale factors, format strings and flags together with the list of that
 * test's per-part results. The copy constructor builds a copy whose result list and result objects
 * are new, though each result still shares its FTR record with the original (see testData3).
 */
using System.Collections.Generic;

namespace galmeTec
{
    // one test (a column of the datalog) with all of its results
    public class headerData
    {
        public int index { get; set; }
        public string tnum { get; set; }
        public string tName { get; set; }
        public string units { get; set; }
        /// <summary>
        /// Starts as empty text, so a description that is never set is not null; the other strings
        /// start null.
        /// </summary>
        public string tDesc { get; set; } = "";
        /// <summary>
        /// Never null after either constructor, although the setter can still replace it.
        /// </summary>
        public List<testData3> testdata { get; set; }
        public double llim { get; set; }
        public double ulim { get; set; }
        public double ftLow { get; set; }
        public double ftHi { get; set; }
        public double qcLow { get; set; }
        public double qcHi { get; set; }
        public double vrLo { get; set; }
        public double vrHi { get; set; }
        public double lowVal { get; set; }
        public double hiVal { get; set; }
        public double res_scale { get; set; }
        public double llim_scale { get; set; }
        public double ulim_scale { get; set; }
        public bool filtered { get; set; }
        public int numDecimals { get; set; }
        public int highFailBin { get; set; }
        public int lowFailBin { get; set; }
        public int tnumIndex { get; set; }
        public byte testFlag { get; set; }
        public byte paramFlag { get; set; }
        public byte optFlag { get; set; }
        public string c_hlimfmt { get; set; }
        public string c_llimfmt { get; set; }
        public string c_resfmt { get; set; }
        public bool header_written { get; set; }
        public int testType { get; set; }
        public bool showDataSet { get; set; }

        public headerData()
        {
            testdata = new List<testData3>();
        }

        // copy with its own result list (copies of the results)
        public headerData(headerData hd)
        {
            // Every property except testdata is copied directly; they are all numbers, flags or
            // immutable strings, so later changes to hd cannot reach the copy through them.
            index = hd.index;
            tnum = hd.tnum;
            tName = hd.tName;
            units = hd.units;
            tDesc = hd.tDesc;
            llim = hd.llim;
            ulim = hd.ulim;
            ftLow = hd.ftLow;
            ftHi = hd.ftHi;
            qcLow = hd.qcLow;
            qcHi = hd.qcHi;
            vrLo = hd.vrLo;
            vrHi = hd.vrHi;
            lowVal = hd.lowVal;
            hiVal = hd.hiVal;
            res_scale = hd.res_scale;
            llim_scale = hd.llim_scale;
            ulim_scale = hd.ulim_scale;
            filtered = hd.filtered;
            numDecimals = hd.numDecimals;
            highFailBin = hd.highFailBin;
            lowFailBin = hd.lowFailBin;
            tnumIndex = hd.tnumIndex;
            testFlag = hd.testFlag;
            paramFlag = hd.paramFlag;
            optFlag = hd.optFlag;
            c_hlimfmt = hd.c_hlimfmt;
            c_llimfmt = hd.c_llimfmt;
            c_resfmt = hd.c_resfmt;
            header_written = hd.header_written;
            testType = hd.testType;
            showDataSet = hd.showDataSet;
            testdata = new List<testData3>();
            foreach (testData3 td in hd.testdata)
            {
                // Each result goes through testData3's copy constructor, so copying takes time and
                // memory in proportion to the number of parts.
                testdata.Add(new testData3(td));
            }
        }
    }
}
