/*
 * Shows one part's details: its coordinates, device number, result and bin in labels, and one grid
 * row for each of its test readings. showData takes the part, but reads the log from the selected
 * item of the application's listBox1 and the highlighted test from its testSelDataGrid, both
 * reached through App.Current. The grid is bound to the tdata list, which is emptied and refilled
 * on every call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for partDataView.xaml
    /// </summary>
    public partial class partDataView : Window
    {
        /// <summary>
        /// Rows bound to dataGrid1. The same list instance is cleared and refilled by each showData
        /// call.
        /// </summary>
        public List<testData> tdata= new List<testData>();

        public partData pd = new partData();

        public partDataView()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Fills the labels and grid for the given part; a null part leaves the window unchanged.
        /// The part's index is matched against each reading's index, so the part must come from the
        /// log selected in listBox1. The parameter hides the pd field, which this method does not
        /// read.
        /// </summary>
        public void showData(partData pd)
        {
            if (pd != null)
            {
                this.Activate();
                uint partIndex = pd.index;


                ListBox lb1 = ((App)App.Current).listBox1;
                logData selectedLogData = (logData)((ListBox)lb1).SelectedItem;
                DataGrid selectedtestDataGrid = ((App)App.Current).testSelDataGrid;


                label1.Content = "X : " + pd.x_coord;
                label2.Content = "Y : " + pd.y_coord;
                label3.Content = "Device : " + pd.deviceNum;
                label4.Content = "Result : " + pd.result;

                label5.Content = "";    //clear test number label

                label6.Content = ""; //clear test value label

                label7.Content = "Bin : " + pd.bin;

                // With no log selected, only the basic labels are filled. The result label keeps
                // its raw text and colours, and the grid keeps its previous rows.
                if (selectedLogData == null)
                    return;

                label8.Content = "Log Name : " + selectedLogData.userName;

                // Any result other than "P" is shown in red as FAIL.
                if (pd.result == "P")
                {
                    label4.Foreground = new SolidColorBrush(Colors.White);
                    label4.Background = new SolidColorBrush(Colors.Green);
                    label4.Content = "Result : PASS";
                }
                else
                {
                    label4.Foreground = new SolidColorBrush(Colors.White);
                    label4.Background = new SolidColorBrush(Colors.Red);
                    label4.Content = "Result : FAIL";
                }

                // The list is cleared and the grid detached here, then re-attached and refreshed
                // at the end. A plain List raises no change notifications, so the grid would not
                // pick up the new rows otherwise.
                tdata.Clear();
                dataGrid1.ItemsSource = null;


                foreach (headerData hd in selectedLogData.headers)
                {
                    // Filtered tests get no grid row. The limits shown are each test's llim/ulim
                    // pair.
                    if (hd.filtered == false)
                    {
                        // Bolds the name of the test selected in the test grid, whether or not
                        // this part has a reading for it.
                        if (selectedtestDataGrid.SelectedItems.Count > 0 && hd.index == ((headerData)selectedtestDataGrid.SelectedItem).index) //highlight the test selected from the test view
                        {
                            label5.Content = "Test Name : " + hd.tnum + " " + hd.tName;
                            label5.FontWeight = FontWeights.Bold;
                        }
                        foreach (testData3 td3 in hd.testdata)
                        {
                            if (td3.index == partIndex)
                            {
                                testData td = new testData();

                                td.tname = hd.tName;
                                td.tnum = hd.tnum;
                                    td.result = td3.testResult;
                                
                                td.units = hd.units;
                                td.llim = hd.llim;
                                td.ulim = hd.ulim;
                                td.alarm = td3.testAlarm;
                                td.value = td3.value;
                                td.filtered = td3.testFiltered;

                                // The value label is filled only when this part has a reading for
                                // the selected test; otherwise it stays empty after the clear
                                // above.
                                if (((headerData)selectedtestDataGrid.SelectedItem) != null && ((headerData)selectedtestDataGrid.SelectedItem).index == hd.index)
                                {
                                    label6.Content = "Value : " + td.value.ToString("G5") + " " + hd.units;
                                    label6.FontWeight = FontWeights.Bold;
                                    label6.Visibility = System.Windows.Visibility.Visible;
                                }


                                tdata.Add(td);
 
                            }
                        }
                    
                    }
            }



            if (selectedLogData != null)
            {
                dataGrid1.ItemsSource = tdata;
                dataGrid1.Items.Refresh();
            }
            }



        }
    }
}
