/*
 * Shows a window with a license date and the number of whole days left until it. A button closes
 * the window, and clicked hyperlinks are opened through the shell's default handler.
 */
using System;

using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for nagScreen.xaml
    /// </summary>
    public partial class nagScreen : Window
    {
        DateTime licDate;
        public nagScreen(DateTime licenseDate)
        {
            InitializeComponent();

            DateTime Today = System.DateTime.Now;

            try
            {
                licDate = licenseDate;

            }
            catch
            {
                licDate = Today;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button1_Loaded(object sender, RoutedEventArgs e)
        {

            DateTime Today = System.DateTime.Now;

            // Each side is converted to whole days since DateTime.MinValue, so the time of day is
            // ignored. For example, a license date of 10 March 00:00 with now at 8 March 23:00
            // gives 2, and the result goes negative once the date has passed.
            int daysLeft = TimeSpan.FromTicks(licDate.Ticks).Days - TimeSpan.FromTicks(Today.Ticks).Days;

            LB_daysLeft.Content = daysLeft;
            // The date is shown as month/day/year without zero padding, for example 3/5/2025.
            LB_licenseDate.Content = licDate.Month.ToString() + "/" + licDate.Day.ToString() + "/" + licDate.Year.ToString();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
