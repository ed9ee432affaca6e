/*
 * Builds a report of the filtered parts, tests and test results for each log entry selected in the
 * application's shared list box, shows it in the window's document viewer, and lets the user save
 * it as XAML or print it. The constructor fetches the shared list box before calling
 * updateDisplay, which rebuilds the whole document from the current selection. The save and print
 * handlers work on the document already held by the viewer.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Xps.Packaging;


namespace galmeTec
{
    /// <summary>
    /// Interaction logic for filterInfo.xaml
    /// </summary>
    public partial class filterInfo : Window
    {
        /// <summary>
        /// The application-wide list box whose selected items are the log entries reported on; this
        /// window reads it but does not own it.
        /// </summary>
        private ListBox listBox1;
        public filterInfo()
        {
            InitializeComponent();
            // Must be set before updateDisplay runs, because the report reads its selection; the
            // window shows the selection as it stood at opening unless updateDisplay is called
            // again.
            this.listBox1 = ((App)Application.Current).listBox1;
            updateDisplay();
        }
        

        public void updateDisplay()
        {
            // A new document is built on every call and replaces the viewer's document at the end,
            // so repeated calls never append to an earlier report.
            FlowDocument flowDoc = new FlowDocument();
            flowDoc.FontFamily = new System.Windows.Media.FontFamily("Garamond");
            flowDoc.FontSize = 14;
            // Each selected log adds four paragraphs in the order header, filtered parts, filtered
            // tests, filtered results; with no selection the document stays empty.
            foreach (logData ld in listBox1.SelectedItems)
            {
                Paragraph header = new Paragraph();
                header.Inlines.Add(new Run("\n" + "File Name : " + ld.logFileName + "\n"));
                header.Inlines.Add(new Run("----------------------------------------------------------------------------------" + "\n"));
                header.Inlines.Add(new Run("----------------------------------------------------------------------------------" + "\n"));

                Paragraph partInfoParagraph = new Paragraph();
                partInfoParagraph.Inlines.Add(new Run("Filtered Parts" + "\n"));
                partInfoParagraph.Inlines.Add(new Run("--------------" + "\n"));
                // Only parts flagged as filtered are listed; a log with none still gets the
                // section title and underline.
                foreach (partData y in ld.pdata)
                {
                    if (y.filtered)
                    {
                        partInfoParagraph.Inlines.Add(new Run("Device Number :" + y.deviceNum + "  Bin : " + y.bin + "  Result : " + y.result + "\n"));
                    }

                }

                Paragraph testInfoParagraph = new Paragraph();
                testInfoParagraph.Inlines.Add(new Run("\n" + "Filtered Tests" + "\n"));
                testInfoParagraph.Inlines.Add(new Run("----------------" + "\n"));

                foreach (var x in ld.headers)
                {
                    if (x.filtered)
                    {
                        testInfoParagraph.Inlines.Add(new Run("Test Number : " + x.tnum + "  Test Name : " + x.tName + "  Units : " + x.units + "  Ulim : " + x.ulim + "Llim : " + x.llim + "\n"));
                    }
                }

                Paragraph filteredResultsParagraph = new Paragraph();
                filteredResultsParagraph.Inlines.Add(new Run("Filtered Tests Results" + "\n"));
                filteredResultsParagraph.Inlines.Add(new Run("----------------------" + "\n"));

                // A result is listed when its own testFiltered flag is set, whether or not its
                // header is marked filtered; each line repeats that header's number, name, units
                // and limits.
                foreach (var x in ld.headers)
                {
                    foreach (var y in x.testdata)
                    {
                        if (y.testFiltered)
                        {
                            filteredResultsParagraph.Inlines.Add(new Run("Part Number : " + y.deviceNumber + "  Test Number : " + x.tnum + "  Test Name : " + x.tName
                                + "Units : " + x.units + "Test Result : " + y.value + " Ulim : " + x.ulim + " Llim : " + x.llim + "\n"));
                        }
                    }
                }

                flowDoc.Blocks.Add(header);
                flowDoc.Blocks.Add(partInfoParagraph);
                flowDoc.Blocks.Add(testInfoParagraph);
                flowDoc.Blocks.Add(filteredResultsParagraph);
            }
            filterInfoViewer.Document = flowDoc;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            // Only XAML is offered, matching the XamlWriter serialisation below.
            dlg.Filter = "XAML Files (*.xaml)|*.xaml"; // Filter files by extension

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // FileMode.Create creates the file or truncates an existing one before the save is
                // attempted.
                using (FileStream stream = File.Open(dlg.FileName, FileMode.Create))
                {
                    try
                    {
                        XamlWriter.Save(this.filterInfoViewer.Document, stream);
                    }
                    catch
                    {
                        // If serialisation throws, the handler returns quietly; the using block
                        // still closes the file, which keeps whatever was written, possibly
                        // nothing.
                        return;
                    }
                }

            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Printing is handed to the viewer's own print handling.
            filterInfoViewer.Print();
        }
    }
}
