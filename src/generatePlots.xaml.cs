/*
 * Collects plot settings from the user for a caller to read after the dialog closes: which test
 * headers of the selected log to plot, an output folder, a zoom mode, limit markers, statistics
 * and a numeric chart type code. The constructor fills the grid from the log selected in the
 * application's shared list box. The OK handler copies the control states into the public fields
 * and sets DialogResult; until it runs, the fields keep their initial defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for generatePlots.xaml
    /// </summary>
    public partial class generatePlots : Window
    {
        /// <summary>
        /// Filled only by the OK handler from the grid selection.
        /// </summary>
        public List<headerData> selHeaders = new List<headerData>();
        public string outputFolder;
        private ListBox listBox1;
        public bool zoom2Data = true;
        public bool zoom2Limts;
        public bool showLimitMarkers = true;
        public bool showStats = true;
        public int chartType = 2;
        public generatePlots()
        {
            InitializeComponent();
            this.listBox1 = ((App)Application.Current).listBox1;
            logData loggy = (logData)listBox1.SelectedItem;
            // The index check keeps loggy from being dereferenced when nothing is selected,
            // leaving the grid empty; with several logs selected, only SelectedItem supplies the
            // headers.
            if (listBox1.SelectedIndex >= 0)
            {
                
                // Any exception while binding is swallowed, leaving the grid unfilled.
                try
                {
                    gPlotsGrid.ItemsSource = loggy.headers;

                }
                catch (Exception)
                {}
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true ends a modal ShowDialog with a true result; the
            // assignments below still run within this handler.
            this.DialogResult = true;
            // Taken from the text box, so a typed path counts as well as one picked through the
            // browse button.
            outputFolder = outputFolderTB.Text;

            foreach (var x in gPlotsGrid.SelectedItems)
            {
                selHeaders.Add((headerData)x);
            }

            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked; the two
            // zoom flags are always set opposite to each other.
            if (checkBox1.IsChecked == true)
            {
                this.zoom2Limts = true;
                this.zoom2Data = false;
            }
            else
            {
                this.zoom2Limts = false;
                zoom2Data = true;
            }

            if (this.checkBox3.IsChecked == true)
            {
                this.showLimitMarkers = true;
            }
            else
            {
                this.showLimitMarkers = false;
            }

            if (this.checkBox4.IsChecked == true)
            {
                this.showStats = true;
            }
            else
            {
                this.showStats = false;
            }

            // The first checked radio button sets the code; if none is checked, chartType keeps
            // its previous value, 2 by default.
            if (radioButton6.IsChecked == true)
            {
                this.chartType = 2;
            }
            else if (radioButton7.IsChecked == true)
            {
                this.chartType = 1;
            }
            else if (radioButton8.IsChecked == true)
            {
                this.chartType = 3;
            }
            else if (radioButton9.IsChecked == true)
            {
                // Code 5 is chosen only when more than one log is selected in the shared list box;
                // with one, radioButton9 gives the same code 1 as radioButton7.
                if (listBox1.SelectedItems.Count > 1)
                {
                    this.chartType = 5;
                }
                else
                {
                    this.chartType = 1;
                }
                
            }
            
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();

            // Cancelling leaves both the text box and outputFolder unchanged.
            if (fBrowserDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this.outputFolderTB.Text = fBrowserDialog1.SelectedPath;
            outputFolder = fBrowserDialog1.SelectedPath;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        { 
            // With every row selected, the OK handler copies all headers into selHeaders.
            this.gPlotsGrid.SelectAll();
           }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            gPlotsGrid.UnselectAll();
        }
    }
}
