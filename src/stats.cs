/*
 * Row and setting types for the statistics grids. stats carries one test's summary figures, and
 * gstats is the wider row for one test and one data set with Gage R&R and capability figures.
 * columnData and colorKey describe how a grid column is shown and coloured, while statListData and
 * stats_view keep named sets of column settings. None of these types computes anything; they are
 * only filled and read.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace galmeTec
{
    // summary statistics of one test
    public class stats
    {
        public double mean { get; set; }
        public double min { get; set; }
        public double max { get; set; }
        public double range { get; set; }
        public double stdev { get; set; }
        public double sum { get; set; }
        public int count { get; set; }
        public int fails { get; set; }
        public double pctFails { get; set; }
        public double totalPctFails { get; set; }
        public double llim { get; set; }
        public double ulim { get; set; }
        public string tNum { get; set; }
        public string tName { get; set; }
        public string units { get; set; }
        public double sqr { get; set; }
        public double rxy { get; set; }

        public stats()
        {
        }

        /// <summary>
        /// Copies every property; they are all numbers or strings, so the copy shares nothing that
        /// can change under it.
        /// </summary>
        public stats(stats s)
        {
            mean = s.mean;
            min = s.min;
            max = s.max;
            range = s.range;
            stdev = s.stdev;
            sum = s.sum;
            count = s.count;
            fails = s.fails;
            pctFails = s.pctFails;
            totalPctFails = s.totalPctFails;
            llim = s.llim;
            ulim = s.ulim;
            tNum = s.tNum;
            tName = s.tName;
            units = s.units;
            sqr = s.sqr;
            rxy = s.rxy;
        }
    }

    // gage R&R and capability row of one test and data set
    public class gstats
    {
        public string dataSet { get; set; }
        public int dataSetID { get; set; }
        public bool useDataSet { get; set; }
        public int index { get; set; }
        public string tNum { get; set; }
        public string tName { get; set; }
        public string units { get; set; }
        public double llim { get; set; }
        public double ulim { get; set; }
        public double ftLowLim { get; set; }
        public double ftHiLim { get; set; }
        public double qcLowLim { get; set; }
        public double qcHiLim { get; set; }
        public double min { get; set; }
        public double max { get; set; }
        public double range { get; set; }
        public double mean { get; set; }
        public double sum { get; set; }
        public int count { get; set; }
        public int fails { get; set; }
        public double pctFails { get; set; }
        public double totalPctFails { get; set; }
        public double stdev { get; set; }
        public double gb_sigma { get; set; }
        public double stdev_max { get; set; }
        public double stdev_max_mean { get; set; }
        public double mean_max { get; set; }
        public double mean_min { get; set; }
        public double range_max { get; set; }
        public double range_sum { get; set; }
        public double stdev_sum { get; set; }
        public double stdev_sum_sqr { get; set; }
        public double rBar { get; set; }
        public double sBar { get; set; }
        public double sigma_est { get; set; }
        public double xBar { get; set; }
        public double cp { get; set; }
        public double cpu { get; set; }
        public double cpl { get; set; }
        public double cpk { get; set; }
        public double pp { get; set; }
        public double ppu { get; set; }
        public double ppl { get; set; }
        public double ppk { get; set; }
        public double ppk_min { get; set; }
        public double gb { get; set; }
        public double r1 { get; set; }
        public double r2 { get; set; }
        public double rr { get; set; }
        public double rr_check { get; set; }
        public int rr_check_cl { get; set; }
        public double mean_nxsig { get; set; }
        public double mean_pxsig { get; set; }
        public double cc { get; set; }
        /// <summary>
        /// The only list in gstats, and it has no initializer, so it stays null until it is set.
        /// </summary>
        public List<double> uc { get; set; }
    }

    // a stats grid column: header, visibility, format and colour keys
    public class columnData
    {
        public string header { get; set; }
        public int index { get; set; }
        public bool vis { get; set; }
        public string format { get; set; }
        /// <summary>
        /// Started empty by the constructor, so keys can be added without a null check.
        /// </summary>
        public List<colorKey> ckey { get; set; }

        public columnData()
        {
            ckey = new List<colorKey>();
        }
    }

    // threshold and the colours of cells beyond it
    public class colorKey
    {
        public double value { get; set; }
        public SolidColorBrush color { get; set; }
        public SolidColorBrush foreColor { get; set; }
    }

    // a named stats view: the columns it shows
    public class statListData
    {
        public string name { get; set; }
        /// <summary>
        /// Started empty by the constructor; the setter can still replace it.
        /// </summary>
        public List<string> showList { get; set; }

        public statListData()
        {
            showList = new List<string>();
        }
    }

    /// <summary>
    /// Unlike statListData, which keeps only column names, each entry here also carries a
    /// visibility and a format.
    /// </summary>
    public class stats_view
    {
        public string name { get; set; }
        public List<statOptionsStruct> statOptions { get; set; }

        public stats_view()
        {
            statOptions = new List<statOptionsStruct>();
        }
    }

    /// <summary>
    /// A struct, so an entry read from statOptions is a copy: statOptions[i].visible = x does not
    /// compile, and a changed copy must be stored back as a whole value.
    /// </summary>
    public struct statOptionsStruct
    {
        public string name { get; set; }
        public bool visible { get; set; }
        public string format { get; set; }
    }
}
