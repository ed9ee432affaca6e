/*
 * Splits one log into n new logs by taking every n-th record, so log i keeps records i, i+n, i+2n
 * and so on. For each i, the code sets filter flags on the source log's test data and part data,
 * and those flags stay set on the source afterwards. It then copies the kept parts with new
 * consecutive indexes and remaps each header's kept test data to them. Each new log is added to
 * the application's logFileData under the name T1 to Tn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for splitByIndexWindow.xaml
    /// </summary>
    public partial class splitByIndexWindow : Window
    {
        public splitByIndexWindow(logData ld, int maxID)
        {
            InitializeComponent();
            _ld = ld;
            _maxID = maxID;
        }
        public logData _ld;
        public int _maxID;

        private void runButton_Click(object sender, RoutedEventArgs e)
        {
            // If n is zero or less, the loop does not run and the window just closes.
            int n = Convert.ToInt32(this.numTemps_UD.Value);
            //foreach header and partData of the input log
            //check if its index is divisible by the step size


            int logNum = 1;
            for (int i = 0; i < n; i++)
            {
                int n0 = 0;
                //create a new logData structure
                //filter out those that do not have proper index
                logData ld = new logData(_ld);
                // New ids follow maxID, so maxID 7 with n 3 gives ids 8, 9 and 10.
                ld.id = _maxID + 1 + i;
                ld.pdata.Clear();

                //foreach header and partData
                foreach (var h in _ld.headers)
                {
                    n0 = i;
                    int record = 0;
                    // Within each header, a record's position picks it, so n=3 with i=1 keeps
                    // records 1, 4 and 7.
                    foreach (var td in h.testdata)
                    {
                        td.partFiltered = true;
                        if (record == n0)
                        {
                            td.partFiltered = false;
                            n0 = n0 + n;
                        }
                        record++;
                    }
                    logNum++;
                }

                n0 = i;
                logNum = 0;
                // Parts are picked by their position in pdata using the same stride pattern.
                foreach (var pd in _ld.pdata)
                {
                    pd.filtered = true;
                    if (logNum == n0)
                    {
                        pd.filtered = false;
                        n0 = n0 + n;
                    }
                    logNum++;
                }

                ((App)Application.Current).logFileData.Add(ld);

                //make new headers and partdata for new ld...
                List<int> pidDict = new List<int>();
                int pidIndex = 0;
                foreach (var pd in _ld.pdata)
                {
                    int setInt;
                    if (pd.filtered == false)
                    {
                        setInt = pidIndex;
                        //make new partData...
                        partData pdN = new partData(pd);
                        pdN.index = (uint)pidIndex;
                        ld.pdata.Add(pdN);
                        pidIndex++;
                    }
                    else
                    {
                        setInt = -1;
                    }
                    // pidDict maps each old part position to its new index, or to -1 if dropped.
                    // For example, flags kept, dropped, kept give 0, -1, 1.
                    pidDict.Add(setInt);
                }

                //make new headers...
                foreach (var h in _ld.headers)
                {
                    ld.headers[h.index].testdata.Clear();
                    foreach (var td in h.testdata)
                    {
                        // Test data is kept when the part it points to was kept, not by its own
                        // record position.
                        if (_ld.pdata[(int)td.index].filtered == false)
                        {
                            testData3 td3 = new testData3(td);
                            td3.index = (uint)pidDict[(int)td.index];
                            ld.headers[h.index].testdata.Add(td3);
                        }
                    }
                }

                string newName = ld.userName = "T" + (i + 1).ToString();
                ld.userName = newName;
                ld.logFileName = newName;
            }
            this.Close();
        }
    }
}
