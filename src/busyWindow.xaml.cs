using System.Windows;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for busyWindow.xaml
    /// </summary>
    public partial class busyWindow : Window
    {
        // set by Cancel, read and reset by the loader
        public bool cancelPressed = false;

        public busyWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            cancelPressed = true;
        }
    }
}
