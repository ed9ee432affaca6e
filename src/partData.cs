/*
 * Holds one part's bin, result text, position and timing fields, together with the rows shown in
 * its test result grid. The copy constructor copies every field and gives the copy a list of its
 * own.
 */
using System.Collections.Generic;

namespace galmeTec
{
    // one part (a row of the datalog)
    public class partData
    {
        public uint index { get; set; }
        public int deviceNum { get; set; }
        public int bin { get; set; }
        public ushort hard_bin { get; set; }
        /// <summary>
        /// result and resultSummary start empty rather than null; date and part_txt start null.
        /// </summary>
        public string result { get; set; } = "";
        public string resultSummary { get; set; } = "";
        public bool filtered { get; set; }
        public int site { get; set; }
        public int head { get; set; }
        public string date { get; set; }
        public ulong ttime { get; set; }
        public int vBin { get; set; }
        public bool vResult { get; set; }
        public short x_coord { get; set; }
        public short y_coord { get; set; }
        public int tCount { get; set; }
        public string part_txt { get; set; }
        public int tempID { get; set; }
        public List<testData> tdata { get; set; }

        public partData()
        {
            tdata = new List<testData>();
        }

        // copy with its own display row list
        public partData(partData pd)
        {
            index = pd.index;
            deviceNum = pd.deviceNum;
            bin = pd.bin;
            hard_bin = pd.hard_bin;
            result = pd.result;
            resultSummary = pd.resultSummary;
            filtered = pd.filtered;
            site = pd.site;
            head = pd.head;
            date = pd.date;
            ttime = pd.ttime;
            vBin = pd.vBin;
            vResult = pd.vResult;
            x_coord = pd.x_coord;
            y_coord = pd.y_coord;
            tCount = pd.tCount;
            part_txt = pd.part_txt;
            tempID = pd.tempID;
            // A new list holding the same testData objects, so adding or removing rows on the copy
            // leaves pd's list alone, but editing a row changes it in both.
            tdata = new List<testData>(pd.tdata);
        }
    }
}
