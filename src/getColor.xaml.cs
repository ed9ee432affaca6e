/*
 * Dialog that edits seriesColor: the caller sets it before showing the window and reads it back
 * after the window closes.
 */
using System.Windows;
using System.Windows.Media;

namespace galmeTec
{
    // asks for the plot colour of a data set
    public partial class getColor : Window
    {
        public Brush seriesColor;

        public getColor()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a solid brush has a single colour to preload; for a gradient or null the picker
            // keeps its default.
            if (seriesColor is SolidColorBrush)
            {
                colorPicker1.SelectedColor = ((SolidColorBrush)seriesColor).Color;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A new brush, so a brush shared with other series is not altered; closing the window
            // any other way leaves seriesColor as it was.
            seriesColor = new SolidColorBrush(colorPicker1.SelectedColor);
            this.Close();
        }
    }
}
