using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using LogicNP.CryptoLicensing;

namespace galmeTec
{
    /// <summary>
    /// The start of galmeTec, and the objects the windows share
    /// </summary>
    public partial class App : Application
    {
        public ListBox listBox1;                    // the data set list of MainWindow
        public DataGrid testSelDataGrid;            // the test list of MainWindow
        public DataGrid rrDataGrid;                 // the Gage R&R grid of MainWindow
        public DataGrid vrDataGrid;                 // the grid of the virtual retest window
        public List<logData> logFileData;           // every data set opened
        public ListCollectionView selView, testView, partView;
        public List<Brush> sBrush;                  // series colours
        public List<columnData> cColumns, vrColumns;
        public Button refreshChartBtn;

        // returns 0 for a valid licence, non-zero for an unlicensed (demo) copy
        public static int checkLicense()
        {
            CryptoLicense license = new CryptoLicense("YOUR_LICENSE_VALIDATION_KEY");

            license.LicenseServiceURL = "https://license.example/LicenseService/service.asmx";
            license.StorageMode = LicenseStorageMode.IsolatedStorage;
            if (!license.Load() || license.Status != LicenseStatus.Valid)
            {
                return 1;
            }
            if ((license.DateExpires.Date - DateTime.Now.Date).Days < 30)
            {
                nagScreen ns = new nagScreen(license.DateExpires);
                ns.ShowDialog();
            }
            return 0;
        }

        public static void InstallLicense()
        {
            textBoxDialog tb = new textBoxDialog("", "Enter your license code", "Install License");
            string code = tb.ShowMe();
            if (code == null)
            {
                return;
            }
            CryptoLicense license = new CryptoLicense("YOUR_LICENSE_VALIDATION_KEY");

            license.StorageMode = LicenseStorageMode.IsolatedStorage;
            license.LicenseCode = code.Trim();
            if (license.Status == LicenseStatus.Valid)
            {
                license.Save();
            }
            else
            {
                MessageBox.Show("The license code is not valid.", "galmeTec");
            }
        }
    }
}
