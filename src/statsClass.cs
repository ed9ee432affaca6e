/*
 * Computes summary statistics for test readings: mean, min, max, range, sum, sample standard
 * deviation, and how many readings fall outside a low/high limit pair. The overloads differ in how
 * readings and limits are picked: one test under given limits, all unfiltered tests of a log under
 * a chosen limit set, a list of tests with a count of distinct failing parts, or a bare reading
 * list with no limits. The test-list overload hands each test to the single-test overload. The log
 * overload resets each test's vrLo/vrHi fields, which limit set 3 of the test-list overload reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;


namespace galmeTec
{
    class statsClass
    {
        /// <summary>
        /// Computes statistics over every reading of one test, filtered or not, against the given
        /// limits. A test with no readings gets back a stats value left at its defaults. Name,
        /// number and units are not filled here, so callers set them. The denominator of
        /// totalPctFails is the reading count, so it always equals pctFails.
        /// </summary>
        public stats get_stats(double llim, double ulim, headerData hd)
        {
            stats s = new stats();

            if (hd.testdata.Count > 0)
            {
                int fails = 0;
                double sum = 0;

                List<float> data = new List<float>();

                foreach (testData3 td3 in hd.testdata)
                {
                    float a = td3.value;

                    data.Add(a);
                }


                if (data.Count > 0)
                {
                    s.mean = data.Average();
                    s.min = data.Min();
                    s.max = data.Max();
                    s.range = s.max - s.min;
                    s.sum = data.Sum();
                    s.llim = llim;
                    s.ulim = ulim;

                    //calculate how many fail predefined limits


                    List<double> a = new List<double>();

                    fails = 0;

                    foreach (float d in data)
                    {
                        a.Add(Math.Pow((d - s.mean), 2));
                        sum += a[a.Count - 1];

                        // A reading fails only when it is strictly below llim or above ulim;
                        // values equal to a limit pass.
                        if (d < s.llim || d > s.ulim)
                        {
                            fails++;
                        }
                    }


                    // Sample deviation over n − 1; a single reading gives 0/0, which is NaN.
                    s.stdev = System.Math.Sqrt(sum / (a.Count() - 1));

                    s.count = data.Count();
                    s.fails = fails;
                    s.pctFails = (double)s.fails / (double)s.count * 100;
                    s.totalPctFails = (double)s.fails / (double)data.Count * 100;

                }


            }

            return s;

        }

        /// <summary>
        /// Computes per-test statistics over a whole log. Tests with their filtered flag set are
        /// skipped, and tests left with no readings get no entry. A reading is kept only when
        /// neither it nor its part, found by index in ld.pdata, is filtered. Each visited test has
        /// its vrLo/vrHi set to its llim/ulim.
        /// </summary>
        public List<stats> get_stats(logData ld, int limits_sel)
        {
            //limits_sel 0 - PAT   1 - FT   2 - QC
            List<stats> stat_data = new List<stats>();

            if (ld != null)
            {
                foreach (headerData hd in ld.headers)
                {
                    if (hd.filtered == false)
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
                        hd.vrLo = hd.llim;
                        hd.vrHi = hd.ulim;

                        List<float> data = new List<float>();

                        // If selecting readings throws, data stays empty and the test is left out
                        // of the result.
                        try
                        {
                            data = hd.testdata.
                            Where(part => ld.pdata[(int)part.index].filtered == false && part.testFiltered == false)
                            .Select(part => part.value)
                            .ToList();
                        }
                        catch
                        {
                        }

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
                                // limits_sel 1 picks the FT pair and 2 the QC pair; 0 or any other
                                // value keeps llim/ulim. The choice is the same for every reading
                                // of a test.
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

                                if (x < s.llim || x > s.ulim)
                                {
                                    fails++;
                                }
                            }

                            s.count = data.Count();
                            s.fails = fails;
                            s.pctFails = (double)s.fails / (double)s.count * 100;
                            // The denominator is the unfiltered part count, recounted for every
                            // test. For example, 3 fails in a log of 150 unfiltered parts give 2%.
                            s.totalPctFails = (double)s.fails / (double)ld.pdata.Count(part => !part.filtered) * 100;

                            List<double> a = new List<double>();
                            foreach (float d in data)
                            {
                                double datad = (double)d;
                                a.Add(Math.Pow((datad - s.mean), 2));
                                sum += a[a.Count - 1];
                            }
                            s.stdev = System.Math.Sqrt(sum / (a.Count() - 1));
                            stat_data.Add(s);

                        }
                    }
                }
            }

            return stat_data;

        }

        // stats of the given tests under a limit set (0 original, 1 final test, 2 QC, 3 the limits in use),
        // and how many parts fail any of them
        public List<stats> get_stats(List<headerData> tests, int limits_sel, out int partsFailed)
        {
            List<stats> stat_data = new List<stats>();
            HashSet<uint> failed = new HashSet<uint>();

            // Every test in the list is used, filtered or not, along with every one of its
            // readings.
            foreach (headerData hd in tests)
            {
                double llim = hd.llim;
                double ulim = hd.ulim;
                // Values of limits_sel other than 1 to 3 keep the llim/ulim pair.
                if (limits_sel == 1)
                {
                    llim = hd.ftLow;
                    ulim = hd.ftHi;
                }
                else if (limits_sel == 2)
                {
                    llim = hd.qcLow;
                    ulim = hd.qcHi;
                }
                else if (limits_sel == 3)
                {
                    llim = hd.vrLo;
                    ulim = hd.vrHi;
                }

                // The single-test overload leaves tNum, tName and units unset, and also the limits
                // for a test with no readings, so they are filled in here.
                stats s = get_stats(llim, ulim, hd);
                s.tNum = hd.tnum;
                s.tName = hd.tName;
                s.units = hd.units;
                s.llim = llim;
                s.ulim = ulim;
                stat_data.Add(s);

                // Collects the indices of parts that fail this test's limits into one set, so a
                // part failing several tests counts once. For example, part 5 failing tests A and
                // B adds only 1 to partsFailed.
                foreach (testData3 td3 in hd.testdata)
                {
                    if (td3.value < llim || td3.value > ulim)
                    {
                        failed.Add(td3.index);
                    }
                }
            }

            partsFailed = failed.Count;
            return stat_data;
        }

        /// <summary>
        /// Computes statistics with no limits, so fails stays 0 and both percentages are 0 whenever
        /// there are readings. A null list returns default stats.
        /// </summary>
        public stats get_stats(List<testData3> td3)
        {
            stats s = new stats();
        
            if(td3 != null)
            {
                int fails = 0;
                double sum = 0;


                List<float> data = new List<float>();

                foreach (testData3 td in td3)
                {
                    float a = td.value;

                    data.Add(a);
                }


                if (data.Count > 0)
                {
                    s.mean = data.Average();
                    s.min = data.Min();
                    s.max = data.Max();
                    s.range = s.max - s.min;
                    s.sum = data.Sum();


                    List<double> a = new List<double>();

                    foreach (float d in data)
                    {
                        a.Add(Math.Pow((d - s.mean), 2));
                        sum += a[a.Count - 1];
                    }


                    // Same n − 1 sample deviation as in the other overloads.
                    s.stdev = System.Math.Sqrt(sum / (a.Count() - 1));

                    s.count = data.Count();
                    s.fails = fails;
                    s.pctFails = (double)s.fails / (double)s.count * 100;
                    s.totalPctFails = (double)s.fails / (double)data.Count * 100;

                }


            }

            return s;

        }



    }
}
