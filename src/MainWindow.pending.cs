using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace galmeTec
{
    // pending: issue 8 fills these
    public enum viewType { line = 1, histogram = 2, scatter = 3, XvY = 4, delta = 5 }

    public delegate void UpdateLogFilesDelegate();

    public class getColor : Window
    {
        public Brush seriesColor;
    }

    public class quickCheck : Window
    {
    }

    public class addTestWindow : Window
    {
        public TextBox TB_testName = new TextBox(), TB_testNumber = new TextBox(), TB_units = new TextBox();
        public Xceed.Wpf.Toolkit.DoubleUpDown UD_lowerLimit = new Xceed.Wpf.Toolkit.DoubleUpDown(), UD_upperLimit = new Xceed.Wpf.Toolkit.DoubleUpDown(), UD_factor = new Xceed.Wpf.Toolkit.DoubleUpDown();
        public ComboBox CB_action = new ComboBox();
    }

    public partial class MainWindow : Window
    {
        private void dlog(string text)
        {
        }

        private void chartZoomIn()
        {
        }

        private void chartZoomOut()
        {
        }

        private void MenuItem_About_clicked(object sender, RoutedEventArgs e)
        {
        }

        private void chart1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void chart1_SourceUpdated(object sender, DataTransferEventArgs e)
        {
        }

        private void button5_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void button7_Click(object sender, RoutedEventArgs e)
        {
        }

        private void tabItem3_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void button2_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void gageFilterTB_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void tabVirtualRetest_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void limitTestDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void LimitsCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void testSelDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void testFilterTB_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void showDataCB_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void showDataCB_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void showLimitsMarkersCB_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void showLimitsMarkersCB_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void Save_Chart_Options_Clicked(object sender, RoutedEventArgs e)
        {
        }
    }
}
