using System.Windows;

namespace galmeTec
{
    // name, limits and formula of a test derived from the selected one
    public partial class addTestWindow : Window
    {
        public addTestWindow()
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
