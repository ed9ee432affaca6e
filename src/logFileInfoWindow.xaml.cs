/*
 * Fills a tree view with a report on one log: header fields, a summary, a list of tests and a list
 * of parts. The log is passed to the constructor and kept in a field, and logInfoWindow_Loaded
 * does all the work from it. It first calls get_stats with limit set 0 to get per-test fail
 * counts, then counts parts per bin and averages test times over unfiltered parts, and writes
 * these as three paragraphs of a flow document under the Summary node. The Test List and Parts
 * nodes list every test and part, whether filtered or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for logFileInfoWindow.xaml
    /// </summary>
    public partial class logFileInfoWindow : Window
    {
        /// <summary>
        /// Log given to the constructor; logInfoWindow_Loaded and get_stats read it.
        /// </summary>
        logData ld;
        /// <summary>
        /// Holds one test's number, name and units, its FT and QC low/high limit pairs, and an
        /// index.
        /// </summary>
        public struct testInfo
        {
            public string tName { get; set; }
            public string tNum { get; set; }
            public string units { get; set; }
            public double ftLow { get; set; }
            public double ftHi { get; set; }
            public double qcLow { get; set; }
            public double qcHi { get; set; }
            public int index { get; set; }

        }
        public List<testInfo> tinfo = new List<testInfo>();

        /// <summary>
        /// Stores the log before InitializeComponent, so it is ready for the Loaded handler.
        /// </summary>
        public logFileInfoWindow(logData _ld)
        {
            ld = _ld;
            InitializeComponent();
        }

        /// <summary>
        /// Builds one stats entry for each test that still has readings after filtering, judged
        /// against the limit pair chosen by limits_sel. Tests left with no readings get no entry,
        /// so the list can be shorter than ld.headers. A null log gives an empty list.
        /// </summary>
        private List<stats> get_stats(logData ld,int limits_sel)
        {
            //limits_sel 0 - PAT   1 - FT   2 - QC
            List<stats> stat_data = new List<stats>();

            
            // Shows the wait cursor while the statistics run. It is set back to the arrow just
            // before returning.
            this.Cursor = Cursors.Wait;

            if (ld != null)
            {
                // Denominator for totalPctFails. It counts the parts whose filtered flag is false,
                // once for all tests.
                int partCount = ld.pdata.Count(part => part.filtered == false);
                foreach (headerData hd in ld.headers)
                {
                    int fails = 0;
                    double sum = 0;
                    stats s = new stats();
                    s.fails = 0;
                    s.tNum = hd.tnum;
                    s.tName = hd.tName;
                    s.units = hd.units;
                    s.llim = hd.llim;
                    s.ulim = hd.ulim;
                    // Changes the shared header: on every call its range fields are reset to the
                    // llim/ulim pair, whatever limits_sel is.
                    hd.vrLo = hd.llim;
                    hd.vrHi = hd.ulim;

                    List<float> data = new List<float>();
                    // A reading's index is its part's position in ld.pdata. The reading is kept
                    // only when neither that part nor the reading itself is filtered.
                    data = hd.testdata.
                    Where(part => ld.pdata[(int)part.index].filtered == false && part.testFiltered == false)
                    .Select(part => part.value)
                    .ToList();

                    if (data.Count > 0)
                    {
                        s.mean = data.Average();
                        s.min = data.Min();
                        s.max = data.Max();
                        s.range = s.max - s.min;
                        s.sum = data.Sum();

                        //calculate how many fail predefined limits
                        foreach (float x in data)
                        {
                            // The limit pair is chosen inside the loop but depends only on
                            // limits_sel, so every reading of a test is checked against the same
                            // pair. A limits_sel outside 0–2 keeps the llim/ulim pair set above.
                            if (limits_sel == 0)
                            {
                                s.llim = hd.llim;
                                s.ulim = hd.ulim;
                            }
                            else if (limits_sel == 1)
                            {
                                s.llim = hd.ftLow;
                                s.ulim = hd.ftHi;
                            }
                            else if (limits_sel == 2)
                            {

                                s.llim = hd.qcLow;
                                s.ulim = hd.qcHi;

                                
                            }

                            // Values equal to a limit pass. Only readings strictly outside the
                            // pair count as fails.
                            if (x < s.llim || x > s.ulim)
                            {
                                fails++;
                            }
                        }

                        s.count = data.Count();
                        s.fails = fails;
                        // pctFails is relative to this test's readings and totalPctFails to all
                        // unfiltered parts. For example, 2 fails among 50 readings in a 100-part
                        // log give 4% and 2%.
                        s.pctFails = (double)s.fails / (double)s.count * 100;
                        s.totalPctFails = (double)s.fails / (double)partCount * 100;
                        
                        List<double> a = new List<double>();
                        foreach (float d in data)
                        {
                            double datad = (double)d;
                            a.Add(Math.Pow((datad - s.mean), 2));
                            sum += a[a.Count - 1];
                        }
                        // Sample standard deviation, dividing the squared deviations by n − 1.
                        // Readings 1, 2, 3 give mean 2 and sum 2, so stdev is sqrt(2/2) = 1. A
                        // single reading gives 0/0, which is NaN.
                        s.stdev = System.Math.Sqrt(sum / (a.Count() - 1));
                        stat_data.Add(s);

                    }
                }
            }

            this.Cursor = Cursors.Arrow;
            return stat_data;

        }


        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds the whole tree from the stored log. Statistics use limit set 0, which get_stats'
        /// own comment calls PAT.
        /// </summary>
        private void logInfoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            List<stats> statsList = new List<stats>();

            // get_stats sets the arrow cursor again when it finishes, so this wait cursor lasts
            // only through the statistics.
            this.Cursor = System.Windows.Input.Cursors.Wait;

            statsList = get_stats(ld, 0);

            // One slot for each bin number from 0 to 2047. A part's bin indexes these lists
            // directly, so it must fall in that range.
            List<int> binCount = new List<int>(2048);
            List<double> binPercent = new List<double>(2048);

            for (int x = 0; x < 2048; x++)
            {
                binCount.Add(0);
                binPercent.Add(0);
            }

            // Number of unfiltered parts. It is the denominator of every bin percentage and the
            // Total Parts figure.
            int testCount =0;
            foreach (partData pd in ld.pdata)
            {
                if (pd.filtered == false)
                {
                    testCount++;
                }
            }

            foreach (partData pd in ld.pdata)
            {
                if (pd.filtered == false)
                {
                    binCount[pd.bin]++;
                    // Recomputed on each increment, so after the loop it holds the bin's final
                    // share. For example, 3 of 4 unfiltered parts in bin 1 give 75.
                    binPercent[pd.bin] = (double)binCount[pd.bin] / (double)testCount * 100;
                }
            }

            List<float> ttimes = new List<float>();

            double avgTime = 0;
            double avgPassTime = 0;
            double avgFailTime = 0;

            // Averages test time over three sets of unfiltered parts: all of them, those with
            // result "P", and those with "F". Parts with any other result count only in the
            // overall average, and an empty set leaves its average at 0.
            ttimes = ld.pdata.Where(parts => parts.filtered == false).Select(parts => Convert.ToSingle(parts.ttime)).ToList();
            if (ttimes.Count > 0)
            {
                avgTime = ttimes.Average();
            }
            ttimes.Clear();
            ttimes = ld.pdata.Where(parts => parts.filtered == false && parts.result == "P").Select(parts => Convert.ToSingle(parts.ttime)).ToList();
            if (ttimes.Count > 0)
            {
                avgPassTime = ttimes.Average();
            }
            ttimes.Clear();
            ttimes = ld.pdata.Where(parts => parts.filtered == false && parts.result == "F").Select(parts => Convert.ToSingle(parts.ttime)).ToList();
            if (ttimes.Count > 0)
            {
                avgFailTime = ttimes.Average();
            }
            //setup formatting for summary

            FlowDocumentScrollViewer fdsv = new FlowDocumentScrollViewer();
            fdsv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            fdsv.Width =treeView1.ActualWidth;
            FlowDocument fd1 = new FlowDocument();
            fd1.FontFamily = new System.Windows.Media.FontFamily("Garamond");
            fd1.FontSize = 12;
            
            Paragraph p1 = new Paragraph();
            p1.Inlines.Add(new System.Windows.Documents.Run("Total Parts " + testCount + "\n"));
            // Each average line is written only when it is positive, so an average left at 0 by an
            // empty set is left out.
            if (avgTime > 0)
            {
                p1.Inlines.Add(new System.Windows.Documents.Run("\nAverage Test Time : " + avgTime.ToString("G6") + " mS"));
            }
            if (avgPassTime > 0)
            {
                p1.Inlines.Add(new System.Windows.Documents.Run("\nAverage Passing Test Time : " + avgPassTime.ToString("G6") + " mS"));
            }
            if (avgFailTime > 0)
            {
                p1.Inlines.Add(new System.Windows.Documents.Run("\nAverage Failing Test Time : " + avgFailTime.ToString("G6") + " mS\n"));
            }

            Paragraph p2 = new Paragraph();
            // Lists only bins that received parts, in ascending bin order.
            for (int x = 0; x < 2048; x++)
            {
                if (binCount[x] > 0)
                {
                    string s = "Bin \t" + x + "\t" + binPercent[x].ToString("G3") +"% \t Count " + binCount[x] + "\n";
                    p2.Inlines.Add(new System.Windows.Documents.Run(s));
                    
                    
                }
            }
            Paragraph p3 = new Paragraph();
            string s3 = "Tnum\tExec\tFailed\t% Fail\tTotal %\t\t     Test Name\n";
            p3.Inlines.Add(new System.Windows.Documents.Run(s3));
            
            // One row for each test returned by get_stats, so tests with no unfiltered readings
            // are absent here. Percentages show two significant digits.
            foreach (stats s in statsList)
            {
                string s4 = s.tNum + "\t  " + s.count + "\t  " + s.fails + "\t  " + s.pctFails.ToString("G2") + "\t  " + s.totalPctFails.ToString("G2") + "\t\t" + s.tName + "\n";
                p3.Inlines.Add(new System.Windows.Documents.Run(s4));
            }
            
            fd1.Blocks.Add(p1);
            fd1.Blocks.Add(p2);
            fd1.Blocks.Add(p3);
            fdsv.Document = fd1;

            TreeViewItem sum = new TreeViewItem();
            sum.Header = "Summary";
            
            sum.Items.Add(fdsv);
            GC.Collect();

            TreeViewItem headers = new TreeViewItem();
            headers.Header = "Headers";

            headers.Items.Add("Test Platform : " + ld.testPlatform);
            headers.Items.Add("Test Station : " + ld.testStation);
            headers.Items.Add("Lot ID : " + ld.lotID);
            headers.Items.Add("Sublot ID : " + ld.subLotID);
            headers.Items.Add("Operator Name : " + ld.operatorName);
            headers.Items.Add("Test Program Name : " + ld.testName);
            headers.Items.Add("Test Program Revision : " + ld.testRevision);
            headers.Items.Add("Test Program Modification Date : " + ld.date);
            headers.Items.Add("Test Program Origination Date : " + ld.testOriginationDate);
            headers.Items.Add("Limit File : " + ld.limitFileName + "  Date : " + ld.limitFileDate);
            headers.Items.Add("Vector File : " + ld.vecFileName + "  Date : " + ld.vecFileDate);
            foreach (string s in ld.logHeaders)
            {
                headers.Items.Add(s);
            }

            // Top-level nodes appear in the order they are added: Headers, Summary, Test List,
            // Parts.
            treeView1.Items.Add(headers);
            treeView1.Items.Add(sum);


            TreeViewItem tests = new TreeViewItem();
            tests.Header = "Test List";

            // Lists every test in the log, filtered or not, with its FT and QC limits and its fail
            // bins.
            foreach (headerData hdr in ld.headers)
            {
                TreeViewItem test = new TreeViewItem();
                test.Header = hdr.tnum + "\t" + hdr.tName;
                test.Items.Add("Test # : " + hdr.tnum);
                test.Items.Add("Test Name : " + hdr.tName);
                test.Items.Add("Units : " + hdr.units);
                test.Items.Add("FT Low Limit  : " + hdr.ftLow);
                test.Items.Add("FT High Limit : " + hdr.ftHi);
                test.Items.Add("QC Low Limit  : " + hdr.qcLow);
                test.Items.Add("QC High Limit : " + hdr.qcHi);
                test.Items.Add("Hi Fail Bin   : " + hdr.highFailBin);
                test.Items.Add("Low Fail Bin  : " + hdr.lowFailBin);
                tests.Items.Add(test);
            }

            treeView1.Items.Add(tests);

            TreeViewItem parts = new TreeViewItem();
            // Counts every part, filtered ones included, so it can differ from the Total Parts
            // figure in the summary.
            parts.Header = "Parts : " + ld.pdata.Count;

            foreach (partData pd in ld.pdata)
            {
                TreeViewItem part = new TreeViewItem();
                part.Header = pd.deviceNum + "   site " + pd.site + " bin " + pd.bin + " result " + pd.result;
                parts.Items.Add(part);
            }

            treeView1.Items.Add(parts);
        }

    }
}
