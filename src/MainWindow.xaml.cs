using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Net.Sockets;
using System.Windows.Media.Animation;
using System.IO;

namespace galmeTec
{
    /// <summary>
    /// / -- main window -- 
    /// This is the heart of the GalmeTec application.  
    /// 
    /// This source code contains all code for the galmeTec main user interface.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region variable declaration

        /* Memory */

        public List<logData> logFileData = new List<logData>();
        public List<testData> tData = new List<testData>();
        public List<chartDataXY> chDataXY = new List<chartDataXY>();
        public List<double> tDataGrid = new List<double>();
        public List<testData2> tdatChart = new List<testData2>();
        public List<chartData> chData;
        public List<chartDataText> chDataText;
        public List<testData> tdat;
        public List<partData> pDat = new List<partData>();
        public Brush backGroundBrush = Brushes.AliceBlue;
        public Brush gridRowBrush;
        public chart_stats cs = new chart_stats();
        public List<stats> st = new List<stats>();
        public List<stats> vst = new List<stats>();
        public List<gstats> gt = new List<gstats>();
        public LinearAxis lx = new LinearAxis();
        public LinearAxis ly = new LinearAxis();
        public LinearAxis lz = new LinearAxis();

        /* Variables */
        public bool chartRedraw = true;
        public bool filterNone = true;
        public List<testData> tdata = new List<testData>();
        public List<double> c4 = new List<double>();
        public List<double> d2 = new List<double>();
        public List<double> d2_x = new List<double>();
        public List<Brush> sBrush = new List<Brush>();
        public double minValue = -3.4e+18;
        public double maxValue = +3.4e+18;
        private bool openDlg = false;
        private bool filterDialogOpen = false;
        private int chartType;
        /// <summary>
        /// Static, so every MainWindow shares this one value. GetIndex reads it, which means it
        /// must be set before GetIndex is passed to a List search.
        /// </summary>
        private static string tnum;
        /// <summary>
        /// Static and shared in the same way as tnum. GetPartIndex compares it with exact double
        /// equality, so it must hold the very value stored in partData.deviceNum.
        /// </summary>
        private static double deviceNum;
        private static string tname;
        public bool filterOverange = true;

        public int pIndex = 0;  // part number lists index
        public int logIndex = 0;  // log data index
        public int logFileLastIndex = 0;    // log file last loaded value
        public int logFileCurrentIndex = 0; // current log file index
        public int logFileIndex = 0;        // log file index, used to derive where to get the log file, which log file is our current log file
        public int waferMapIndex = 0;       // wafer map source (becomes the datafile last loaded value)
        public bool zoomToLimits = false;   // if true, chart zooms to limits
        public bool waferMapMode = false;   // display method for chart, either charting data or wafer map data
        public bool boxPlotMode = false;    // box plot mode showing percentile box and whiskers plot
        public bool filterFail = false;     // true if we will filter overage fail bin
        public bool filterPass = false;     // true if we will filter out anything not fail
        /// <summary>
        /// This lets slider handlers tell a user change apart from one made in code. It must be set
        /// before the code changes the slider and cleared afterwards.
        /// </summary>
        public bool sliderUpdate = false;   // check to see if this is a user event, or an internal programmed event
        public partData pdatGrid = new partData();
        public logData ldPub = new logData();
        public logData ldPub_testView = new logData();
        public logData ldPub_limitView = new logData();
        public logData ld_filtered = new logData();
        public double ulim, llim;           // test limits on test file in iteration
        private double z_x1, z_y1, z_x2, z_y2;
        private partDataView pd1 = new partDataView();
        private bool mouse_down = false;
        private bool mouseMoved = false;
        private Point mouseDownPos;
        private bool waferMapMouseDown = false;
        private bool waferMapMouseMoved = false;
        private Point waferMapMouseDownPos;
        private bool zoomWaferMapMode = true;
        private bool panWaferMapMode = true;
        private double scaleX1 = 1, scaleY1 = 1;

        public ListCollectionView selView;
        public ListCollectionView testView;
        public ListCollectionView limitView;
        public ListCollectionView gageView;

        public int vfs_rev = 0;             // vf screen revision which was last saved;

        private bool chartCtrlDown = false;

        public colorSettingsWindow cw;
        public colorSet cset = new colorSet();
        public licenseInfo linfo = new licenseInfo();
        public busyWindow bw;
        public waferMap wm;
        public boxPlot bp;
        public bool constrainZoomWindow = true;
        private FontFamily axFontFamily = new FontFamily("Arial");
        /// <summary>
        /// These font fields keep the starting axis font, so it can be restored after the user
        /// changes the size, weight or style.
        /// </summary>
        private double axFontSize = 12D; // defines the original font size for the axis when a size is change by the user
        private FontWeight axFontWeight = FontWeights.Bold; // defines the original font weight used for axis

        private FontStyle axFontStyle = FontStyles.Normal; // defines the original font style used for axis
        private dataWindow dw = new dataWindow();
        public bool chartDock = true;   // if true, docks the current chart to main window, if false, chart will be displayed within a floating window

        public bool chart2NewWindow = true; // can set to false, will not view chart 2 data in a separate window, just list it out in data grid

        private chartWindow chw = new chartWindow();

        /* test and part data columns */
        public List<columnData> cColumns = new List<columnData>();
        public List<columnData> vrColumns = new List<columnData>();

        public bool zoomWindow = false; // false if in pan mode, true if zoom mode is enabled

        private Rectangle oldRect = null;
        private Brush oldBrush;

        /* S593 Gage R&r items */

        private float gbSigma = 6;
        private bool zoomModeChanging = false;
        private bool panModeChanging = false;
        private int lastMapIndex = -1;
        private bool histoModeChanging = false;
        private bool wMapModeChanging = false;
        private int wMapDisplayState = 0;
        private int maxDataPoints = 0;
        private bool rrRefreshing = false;
        private bool fileClosing = false;
        private bool rrDataGrid_limitChanged = false;
        private bool rrDataGrid_cellEditing = false;
        private bool rrDataGridSort = true;
        private bool filteringActive = false;
        private bool tab5LostFocus = false;
        private bool tab4LostFocus = false;
        private bool rrNeedsRefreshed = true;
        private bool chartNeedsRefreshed = true;
        private bool stopMonitor = false;
        private bool newData = false;
        /// <summary>
        /// The window's thread copies the Send text here so the server worker never reads the UI
        /// control itself.
        /// </summary>
        private string serverSendText = string.Empty;    // Send's text, taken on the window's thread for the server worker
        private List<statListData> ccList = new List<statListData>();
        private bool debugLog = false;
        private bool stopServer = false;
        public StreamWriter srd = null;
        /* end S593 Gage R&r items */

        /* Last clicked object */
        public IInputElement lastKeyboardFocus;

        /* License expiration check */
        public bool licSub = false;  // is Licence subscription increasing days to expire if the user subscribes on this PC
        public int days2EXP;       // Days sufficient for this user license to expire, and they will have an oportunity to click upon an offer to subscribe
        public DateTime dt2;
        #endregion

        /// <summary>
        /// Main Window Constructor
        /// </summary>
        /// 
        public MainWindow()
        {
            // This is set ahead of InitializeComponent, so the flag already reads true for
            // anything that runs while the XAML loads.
            openDlg = true;
            InitializeComponent();
            this.UpdateLicense();
            /* set up our default screen colors */

            /* put this into default screen colors, until the user changes something, we just initialize the screen colors to our default

            by design, mainwindow is the only window that exists in our program until the user explictly instantiates an object which creates
            a new window.  Therefore, the only way a user can cause a window to change colors is to change a mainwindow control     */
            cset.backGroundColor = Brushes.Green;
            cset.gridRowColor = Brushes.Green;
            cset.gridAltRowColor = Brushes.White;
            chartCtrlDown = false;                       // is the ctrl key down, for mouse wheel
            vfs_rev = 0;
            chartType = 2;

            cs.xmax = 20;
            cs.xmin = 10;

            // Entry i is the c4 constant for subgroup size i + 5. For example, c4[0] = 0.94 is n =
            // 5, c4[5] = 0.9727 is n = 10 and c4[45] = 0.9949 is n = 50. Any index outside 0 to 45
            // makes List throw ArgumentOutOfRangeException.
            c4.Add(0.94);    // see Montgomery, Intro stats w/statistical process control.
            c4.Add(0.9515);
            c4.Add(0.9594);
            c4.Add(0.9650);
            c4.Add(0.9693);
            c4.Add(0.9727);
            c4.Add(0.9754);
            c4.Add(0.9776);
            c4.Add(0.9794);
            c4.Add(0.9810);
            c4.Add(0.9823);
            c4.Add(0.9835);
            c4.Add(0.9845);
            c4.Add(0.9854);
            c4.Add(0.9862);
            c4.Add(0.9869);
            c4.Add(0.9876);
            c4.Add(0.9882);
            c4.Add(0.9887);
            c4.Add(0.9892);
            c4.Add(0.9896);
            c4.Add(0.9901);
            c4.Add(0.9905);
            c4.Add(0.9908);
            c4.Add(0.9912);
            c4.Add(0.9915);
            c4.Add(0.9917);
            c4.Add(0.9920);
            c4.Add(0.9922);
            c4.Add(0.9925);
            c4.Add(0.9927);
            c4.Add(0.9929);
            c4.Add(0.9931);
            c4.Add(0.9933);
            c4.Add(0.9935);
            c4.Add(0.9936);
            c4.Add(0.9938);
            c4.Add(0.9939);
            c4.Add(0.9941);
            c4.Add(0.9942);
            c4.Add(0.9944);
            c4.Add(0.9945);
            c4.Add(0.9946);
            c4.Add(0.9947);
            c4.Add(0.9948);
            c4.Add(0.9949);

            /* S593 Gage R&R */
            d2.Add(1.128);     // these are the coefficients for the table, see quick references item d2 for compilation and explanation
            d2.Add(1.128);
            d2.Add(1.693);     // default values, from table, n=2 <= 15
            d2.Add(2.059);

            // Index 0 holds 0, so a lookup there yields a zero factor rather than an error. The 25
            // entries fall steadily from 0.709 at index 1 to 0.25 at index 24.
            d2_x.Add(0);
            d2_x.Add(0.709);
            d2_x.Add(0.524);
            d2_x.Add(0.446);
            d2_x.Add(0.403);
            d2_x.Add(0.375);
            d2_x.Add(0.353);
            d2_x.Add(0.338);
            d2_x.Add(0.325);
            d2_x.Add(0.314);
            d2_x.Add(0.306);
            d2_x.Add(0.298);
            d2_x.Add(0.292);
            d2_x.Add(0.286);
            d2_x.Add(0.281);
            d2_x.Add(0.277);
            d2_x.Add(0.273);
            d2_x.Add(0.269);
            d2_x.Add(0.266);
            d2_x.Add(0.263);
            d2_x.Add(0.26);
            d2_x.Add(0.257);
            d2_x.Add(0.255);
            d2_x.Add(0.253);
            d2_x.Add(0.25);

            /* end S593 Gage R&R Initializations */

            cw = new colorSettingsWindow(cset, sBrush);
        }

        /// <summary>
        /// The finalizer runs on the GC finalizer thread, not the UI thread. The order in which
        /// objects are finalized is not defined, so srd or the stream under it may already be
        /// finalized.
        /// </summary>
        ~MainWindow()
        {
            
            // srd is closed here only when debugLog is true. Otherwise it is left as it is.
            if ((srd != null) && (debugLog))
            {
                // Every exception is swallowed because one escaping a finalizer ends the process.
                try
                {
                    srd.Close();
                }
                catch
                {

                }
            }
        }

        private void UpdateLicense()
        {
        }

        /// <summary>
        ///  Set background user interface color
        /// </summary>
        /// <param name="backgroundBrush"></param>
        public void setBackground(Brush backgroundBrush)
        {
            this.Background = backgroundBrush;
        }

        /// <summary>
        /// This is a Predicate&lt;testData&gt; for List.Find and FindIndex. It matches on tnum
        /// through string equality, so a null tnum matches only entries whose tnum is also null.
        /// </summary>
        static bool GetIndex(testData td)
        {
            if (td.tnum == tnum)
            {
                return (true);
            }
            else { return (false); }
        }
        /// <summary>
        /// This is a Predicate&lt;partData&gt;. It matches only when deviceNum is exactly equal, so
        /// a NaN value never matches.
        /// </summary>
        static bool GetPartIndex(partData pd)
        {
            if (pd.deviceNum == deviceNum)
            {
                return (true);
            }
            else { return (false); }
        }

        /// <summary>
        /// This overload is the same tnum match as the testData version, but for headerData.
        /// </summary>
        static bool GetIndex(headerData hd)
        {
            if (hd.tnum == tnum)
            {
                return (true);
            }
            else { return (false); }
        }

        #region Background Workers
        #region Client Loader

        private BackgroundWorker worker = null;
        private BackgroundWorker workerS = null;

        private Socket m_socketServer = null;
        private Socket m_socketClient = null;

        #endregion


        #endregion background workers
    }
}
