using System.Windows;

namespace galmeTec
{
    // counts, for every test of the selected data set, the results outside the limits in use
    public partial class quickCheck : Window
    {
        public quickCheck()
        {
            InitializeComponent();

            logData ld = (logData)((App)Application.Current).listBox1.SelectedItem;
            if (ld == null)
            {
                summaryTB.Text = "No data set selected";
                return;
            }
            int partsFailed;
            resultDG.ItemsSource = new statsClass().get_stats(ld.headers, 3, out partsFailed);
            summaryTB.Text = ld.logFileName + " : " + partsFailed + " of " + ld.pdata.Count + " parts fail the limits in use";
        }
    }
}
