/*
 * Shows a list of gstats entries, each displayed by its uc value, in a window that the button
 * simply closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for userColumnWindow.xaml
    /// </summary>
    public partial class userColumnWindow : Window
    {
        private List<gstats> gs;
        public userColumnWindow(List<gstats> _gs)
        {
            gs = _gs;
            this.InitializeComponent();
            listBox1.ItemsSource = gs;
            // DisplayMemberPath names uc as a string, so renaming that property on gstats leaves
            // the entries blank.
            listBox1.DisplayMemberPath = "uc";
            
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
