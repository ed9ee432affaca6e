/*
 * Three row shapes for test results. testData is a grid row of one part, and testData2 is a
 * selected chart point that also records its part, log and header indexes and file. testData3 is
 * one measured result kept in a test's result list; its copy constructor shares the FTR record
 * instead of copying it, and its Dispose does nothing.
 */
using System;

namespace galmeTec
{
    // row of a part's test results grid
    public class testData
    {
        public string tname { get; set; }
        public string tnum { get; set; }
        public string units { get; set; }
        public string result { get; set; }
        public string alarm { get; set; }
        public double llim { get; set; }
        public double ulim { get; set; }
        /// <summary>
        /// A single-precision result, while llim and ulim are double, so comparing a result with a
        /// limit widens the float first.
        /// </summary>
        public float value { get; set; }
        public bool filtered { get; set; }
    }

    // row of the selected chart points grid
    public class testData2
    {
        public string tname { get; set; }
        public string tnum { get; set; }
        public string units { get; set; }
        public string result { get; set; }
        public double llim { get; set; }
        public double ulim { get; set; }
        public float value { get; set; }
        public int dnum { get; set; }
        public uint pindex { get; set; }
        public uint lindex { get; set; }
        public uint hindex { get; set; }
        public string lfile { get; set; }
        public bool filtered { get; set; }
    }

    // one measured result (test x part)
    public class testData3 : IDisposable
    {
        public float value { get; set; }
        public uint index { get; set; }
        public int deviceNumber { get; set; }
        public int bin { get; set; }
        public int head { get; set; }
        public int site { get; set; }
        public int xCoord { get; set; }
        public int yCoord { get; set; }
        public string testResult { get; set; } = "";
        public string testAlarm { get; set; }
        public string partResult { get; set; }
        public bool testFiltered { get; set; }
        public bool partFiltered { get; set; }
        public int testType { get; set; }
        public stdf_record_FTR FTR { get; set; }

        public testData3()
        {
            // Each result made this way gets its own FTR record, so FTR is not null unless it is
            // set to null.
            FTR = new stdf_record_FTR();
        }

        public testData3(testData3 td)
        {
            value = td.value;
            index = td.index;
            deviceNumber = td.deviceNumber;
            bin = td.bin;
            head = td.head;
            site = td.site;
            xCoord = td.xCoord;
            yCoord = td.yCoord;
            testResult = td.testResult;
            testAlarm = td.testAlarm;
            partResult = td.partResult;
            testFiltered = td.testFiltered;
            partFiltered = td.partFiltered;
            testType = td.testType;
            // Shared by reference, not copied: a change made to the FTR record through the copy
            // also shows in td.
            FTR = td.FTR;
        }

        // results stay in their lists after using(), so nothing is released
        public void Dispose()
        {
        }
    }
}
