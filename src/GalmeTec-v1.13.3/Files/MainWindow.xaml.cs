using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Input;
using System.Windows.Threading;
using System.Printing;
using System.Windows.Xps;
using System.Drawing.Printing;
using System.Windows.Controls.DataVisualization.Charting;
using LogicNP.CryptoLicensing;
using System.Windows.Media.Animation;

using PointF = System.Windows.Point;
using Point = System.Windows.Point;
using RectangleF = System.Windows.Rect;
using Brushes = System.Windows.Media.Brushes;
using Microsoft.Win32;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Expression.Drawing.Shapes;
using Xceed.Wpf.Toolkit;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;

namespace galmeTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.galmeTecWindow = ((galmeTec.MainWindow)(target));
            this.galmeTecWindow.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            this.galmeTecWindow.KeyDown += new System.Windows.Input.KeyEventHandler(this.Window_KeyDown);
            this.galmeTecWindow.KeyUp += new System.Windows.Input.KeyEventHandler(this.Window_KeyUp);
            this.galmeTecWindow.Closed += new System.EventHandler(this.galmeTecWindow_Closed);
            this.galmeTecWindow.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.galmeTecWindow_MouseLeftButtonDown);
            this.galmeTecWindow.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.galmeTecWindow_MouseLeftButtonUp);
            return;
            case 3:
            this.mainGrid = ((System.Windows.Controls.Grid)(target));
            this.mainGrid.KeyDown += new System.Windows.Input.KeyEventHandler(this.mainGrid_KeyDown);
            return;
            case 4:
            this.gridSplitter1 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 5:
            this.gridSplitter2 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 6:
            this.menu1 = ((System.Windows.Controls.Menu)(target));
            return;
            case 7:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileMenuItem_OpenFile_Click);
            return;
            case 8:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_File_Close_Click_1);
            return;
            case 9:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileSave);
            return;
            case 10:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileMerge);
            return;
            case 11:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileOpenSession);
            return;
            case 12:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileSaveSession);
            return;
            case 13:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileLoadPrefs_Click);
            return;
            case 14:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileSavePrefs_Click);
            return;
            case 15:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileExportPrefs_Click);
            return;
            case 16:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileStats_Click);
            return;
            case 17:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.FileImportLimits_Click);
            return;
            case 18:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MI_FileExportLimits_Click);
            return;
            case 19:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_5);
            return;
            case 20:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.filterSettingsClicked);
            return;
            case 21:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.filterReportClicked);
            return;
            case 22:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.parseDataClicked);
            return;
            case 23:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.parseByIndexClicked);
            return;
            case 24:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.galmeTecSettingsClicked);
            return;
            case 25:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MI_enableDebugLog);
            return;
            case 26:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_help_clicked);
            return;
            case 27:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_About_clicked);
            return;
            case 28:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_EnterLicense_clicked);
            return;
            case 29:
            this.canvas1 = ((System.Windows.Controls.Canvas)(target));
            return;
            case 30:
            this.grid3 = ((System.Windows.Controls.Grid)(target));
            return;
            case 31:
            this.tabControl5 = ((System.Windows.Controls.TabControl)(target));
            this.tabControl5.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tabControl5_SelectionChanged);
            this.tabControl5.LostFocus += new System.Windows.RoutedEventHandler(this.tabControl5_LostFocus);
            return;
            case 32:
            this.tabItem7 = ((System.Windows.Controls.TabItem)(target));
            this.tabItem7.GotFocus += new System.Windows.RoutedEventHandler(this.tabItem7_GotFocus);
            return;
            case 33:
            this.chartTabGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 34:
            this.gridChartContainer = ((System.Windows.Controls.Grid)(target));
            return;
            case 35:
            this.waferGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 36:
            this.waferMapTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 37:
            this.waferMapCanvasContainer = ((System.Windows.Controls.Grid)(target));
            return;
            case 38:
            this.waferMapCanvas = ((System.Windows.Controls.Canvas)(target));
            this.waferMapCanvas.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.waferMap_MouseLeftButtonUp);
            this.waferMapCanvas.SizeChanged += new System.Windows.SizeChangedEventHandler(this.waferMapCanvas_SizeChanged);
            return;
            case 39:
            this.waferMapCanvasZoom = ((System.Windows.Controls.Canvas)(target));
            this.waferMapCanvasZoom.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.waferMapCanvas_MouseLeftButtonUp);
            this.waferMapCanvasZoom.SizeChanged += new System.Windows.SizeChangedEventHandler(this.waferMapCanvas_SizeChanged);
            this.waferMapCanvasZoom.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.waferMapCanvas_MouseLeftButtonDown);
            this.waferMapCanvasZoom.MouseMove += new System.Windows.Input.MouseEventHandler(this.waferMapCanvas_MouseMove);
            return;
            case 40:
            this.waferMapLegendContainer = ((System.Windows.Controls.Grid)(target));
            return;
            case 41:
            this.waferLegendTitle_stackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 42:
            this.waferLegendTitle_textBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 43:
            this.waferLegendValue_stackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 44:
            this.waferLegendColor_stackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 45:
            this.gridSplitter7 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 46:
            this.border1 = ((System.Windows.Controls.Border)(target));
            return;
            case 47:
            this.gridChart = ((System.Windows.Controls.Grid)(target));
            return;
            case 48:
            this.flowDoc2 = ((System.Windows.Controls.FlowDocumentReader)(target));
            return;
            case 49:
            this.gridSplitter3 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 50:
            this.chart1 = ((System.Windows.Controls.DataVisualization.Charting.Chart)(target));
            ((System.Windows.FrameworkElement)(this.chart1)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.chart1_SizeChanged);
            ((System.Windows.FrameworkElement)(this.chart1)).SourceUpdated += new System.EventHandler<System.Windows.Data.DataTransferEventArgs>(this.chart1_SourceUpdated);
            ((System.Windows.UIElement)(this.chart1)).MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.chart1_MouseWheel);
            ((System.Windows.UIElement)(this.chart1)).MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.chart1_MouseRightButtonUp);
            ((System.Windows.UIElement)(this.chart1)).KeyDown += new System.Windows.Input.KeyEventHandler(this.chart1_KeyDown);
            ((System.Windows.UIElement)(this.chart1)).KeyUp += new System.Windows.Input.KeyEventHandler(this.chart1_KeyUp);
            return;
            case 51:
            this.chart1CM = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 52:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartHistoCM_Clicked);
            ((System.Windows.Controls.MenuItem)(target)).Checked += new System.Windows.RoutedEventHandler(this.chartHistoCM_Checked);
            return;
            case 53:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartLineCM_Clicked);
            return;
            case 54:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartScatterCM_Clicked);
            return;
            case 55:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartCMXVY_clicked);
            return;
            case 56:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartDelta_clicked);
            return;
            case 57:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartBox_clicked);
            return;
            case 58:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.zoomToLimitsCM_Clicked);
            return;
            case 59:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.zoomToDataCM_Clicked);
            return;
            case 60:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.zoomOutCM_Clicked);
            return;
            case 61:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartCM_saveToPNG);
            return;
            case 62:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartCM_printChart);
            return;
            case 63:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartCM_copyChart);
            return;
            case 64:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartHeaderRename_Click);
            return;
            case 65:
            this.label1 = ((System.Windows.Controls.Label)(target));
            return;
            case 66:
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 67:
            this.chartTabSplitter = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 68:
            this.grid6 = ((System.Windows.Controls.Grid)(target));
            return;
            case 69:
            this.dataGrid3 = ((System.Windows.Controls.DataGrid)(target));
            this.dataGrid3.CellEditEnding += new System.EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs>(this.dataGrid3_CellEditEnding);
            this.dataGrid3.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.dataGrid3_MouseDoubleClick);
            this.dataGrid3.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.dataGrid3_SelectionChanged);
            return;
            case 70:
            this.chartDataGrid = ((System.Windows.Controls.ContextMenu)(target));
            this.chartDataGrid.AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(this.chartDataGrid_Click));
            return;
            case 71:
            this.chartViewPartData_CM = ((System.Windows.Controls.MenuItem)(target));
            this.chartViewPartData_CM.Click += new System.Windows.RoutedEventHandler(this.chartViewPartData_CM_Click);
            return;
            case 72:
            this.chartFilterTest_CM = ((System.Windows.Controls.MenuItem)(target));
            this.chartFilterTest_CM.Click += new System.Windows.RoutedEventHandler(this.chartFilterTestCM_Click);
            return;
            case 73:
            this.chartFilterPart_CM = ((System.Windows.Controls.MenuItem)(target));
            this.chartFilterPart_CM.Click += new System.Windows.RoutedEventHandler(this.chartFilterPartCM_Click);
            return;
            case 74:
            this.chartSelectAll_CM = ((System.Windows.Controls.MenuItem)(target));
            this.chartSelectAll_CM.Click += new System.Windows.RoutedEventHandler(this.chartSelectAll_CM_Click);
            return;
            case 75:
            this.chartDeSelectAll_CM = ((System.Windows.Controls.MenuItem)(target));
            this.chartDeSelectAll_CM.Click += new System.Windows.RoutedEventHandler(this.chartDeSelectAll_CM_Click);
            return;
            case 76:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.chartDataCopy);
            return;
            case 77:
            this.toolBarTray2 = ((System.Windows.Controls.ToolBarTray)(target));
            return;
            case 78:
            this.toolBar2 = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 79:
            this.refreshTbarBtn = ((System.Windows.Controls.Button)(target));
            this.refreshTbarBtn.Click += new System.Windows.RoutedEventHandler(this.refreshChart_Click);
            return;
            case 80:
            this.button5 = ((System.Windows.Controls.Button)(target));
            this.button5.Click += new System.Windows.RoutedEventHandler(this.button5_Click_1);
            return;
            case 81:
            this.button7 = ((System.Windows.Controls.Button)(target));
            this.button7.Click += new System.Windows.RoutedEventHandler(this.button7_Click);
            return;
            case 82:
            this.button15 = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.button15.Click += new System.Windows.RoutedEventHandler(this.button15_Click_1);
            return;
            case 83:
            this.zoomSelectPart_BT = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.zoomSelectPart_BT.Click += new System.Windows.RoutedEventHandler(this.zoomSelectPart_Click);
            return;
            case 84:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_1);
            return;
            case 85:
            this.panChart_BT = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.panChart_BT.Click += new System.Windows.RoutedEventHandler(this.pan_Click);
            return;
            case 86:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_1);
            return;
            case 87:
            this.button16 = ((System.Windows.Controls.Button)(target));
            this.button16.Click += new System.Windows.RoutedEventHandler(this.button16_Click);
            return;
            case 88:
            this.button17 = ((System.Windows.Controls.Button)(target));
            this.button17.Click += new System.Windows.RoutedEventHandler(this.button17_Click);
            return;
            case 89:
            this.waferMapToolBar = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 90:
            this.TB_wMapPF = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_wMapPF.Click += new System.Windows.RoutedEventHandler(this.TB_wMapPF_Click);
            return;
            case 91:
            this.TB_wMapBin = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_wMapBin.Click += new System.Windows.RoutedEventHandler(this.TB_wMapBin_Click);
            return;
            case 92:
            this.TB_wMapTest = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_wMapTest.Click += new System.Windows.RoutedEventHandler(this.TB_wMapTest_Click);
            return;
            case 93:
            this.chartToolBar = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 94:
            this.TB_chartHisto = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartHisto.Click += new System.Windows.RoutedEventHandler(this.chartHistoCM_Clicked);
            return;
            case 95:
            this.TB_charTLine = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_charTLine.Click += new System.Windows.RoutedEventHandler(this.chartLineCM_Clicked);
            return;
            case 96:
            this.TB_chartScatter = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartScatter.Click += new System.Windows.RoutedEventHandler(this.TB_chartScatter_Click);
            return;
            case 97:
            this.TB_chartXvY = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartXvY.Click += new System.Windows.RoutedEventHandler(this.TB_chartXvY_Click);
            return;
            case 98:
            this.TB_chartDelta = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartDelta.Click += new System.Windows.RoutedEventHandler(this.TB_chartDelta_Click);
            return;
            case 99:
            this.chartDisplayToolBar = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 100:
            this.TB_zoomToData = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_zoomToData.Click += new System.Windows.RoutedEventHandler(this.TB_zoomToData_Click);
            return;
            case 101:
            this.TB_zoomToLimits = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_zoomToLimits.Click += new System.Windows.RoutedEventHandler(this.TB_zoomToLimits_Click);
            return;
            case 102:
            this.tabItem9 = ((System.Windows.Controls.TabItem)(target));
            return;
            case 103:
            this.dataGrid1 = ((System.Windows.Controls.DataGrid)(target));
            this.dataGrid1.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.dataGrid1_SelectionChanged);
            return;
            case 104:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.partGridSaveClicked);
            return;
            case 105:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.partGridPrintClicked);
            return;
            case 106:
            this.tabItem3 = ((System.Windows.Controls.TabItem)(target));
            this.tabItem3.GotFocus += new System.Windows.RoutedEventHandler(this.tabItem3_GotFocus);
            return;
            case 107:
            this.rrDataGrid = ((System.Windows.Controls.DataGrid)(target));
            this.rrDataGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.rrDataGrid_MouseDoubleClick);
            this.rrDataGrid.CellEditEnding += new System.EventHandler<System.Windows.Controls.DataGridCellEditEndingEventArgs>(this.rrDataGrid_CellEditEnding);
            this.rrDataGrid.BeginningEdit += new System.EventHandler<System.Windows.Controls.DataGridBeginningEditEventArgs>(this.rrDataGrid_BeginningEdit);
            this.rrDataGrid.Sorting += new System.Windows.Controls.DataGridSortingEventHandler(this.rrDataGrid_Sorting);
            this.rrDataGrid.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.rrDataGrid_SelectionChanged);
            this.rrDataGrid.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.rrDataGrid_MouseRightButtonDown);
            this.rrDataGrid.CurrentCellChanged += new System.EventHandler<System.EventArgs>(this.rrDataGrid_CurrentCellChanged);
            return;
            case 108:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.ccClicked);
            return;
            case 109:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MI_resetCurrentLimits);
            return;
            case 110:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MI_detailedStats_Click);
            return;
            case 111:
            this.toolBarTray3 = ((System.Windows.Controls.ToolBarTray)(target));
            return;
            case 112:
            this.toolBar1 = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 113:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.button2_Click_1);
            return;
            case 114:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ccClicked);
            return;
            case 115:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.grrRefreshBtn_Clicked);
            return;
            case 116:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_2);
            return;
            case 117:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.showPlot_Click);
            return;
            case 118:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MI_detailedStats_Click);
            return;
            case 119:
            this.toolBar3 = ((System.Windows.Controls.ToolBar)(target));
            return;
            case 120:
            this.CB_statView = ((System.Windows.Controls.ComboBox)(target));
            this.CB_statView.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboBox1_SelectionChanged_1);
            return;
            case 121:
            this.gageFilterCB = ((System.Windows.Controls.ComboBox)(target));
            this.gageFilterCB.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.gageFilterCB_SelectionChanged);
            return;
            case 122:
            this.gageFilterACB = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 123:
            this.gageFilterTB = ((System.Windows.Controls.TextBox)(target));
            this.gageFilterTB.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.gageFilterTB_TextChanged);
            this.gageFilterTB.KeyDown += new System.Windows.Input.KeyEventHandler(this.gageFilterTB_KeyDown);
            return;
            case 124:
            this.button11 = ((System.Windows.Controls.Button)(target));
            this.button11.Click += new System.Windows.RoutedEventHandler(this.button11_Click);
            return;
            case 125:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TB_statsClearFilter);
            return;
            case 126:
            this.gbSigmaUD = ((Xceed.Wpf.Toolkit.DoubleUpDown)(target));
            return;
            case 127:
            this.Summary = ((System.Windows.Controls.TabItem)(target));
            this.Summary.GotFocus += new System.Windows.RoutedEventHandler(this.SummaryTab_GotFocus);
            return;
            case 128:
            this.flowDocReader = ((System.Windows.Controls.FlowDocumentReader)(target));
            return;
            case 129:
            this.button8 = ((System.Windows.Controls.Button)(target));
            this.button8.Click += new System.Windows.RoutedEventHandler(this.button8_Click_1);
            return;
            case 130:
            this.button10 = ((System.Windows.Controls.Button)(target));
            this.button10.Click += new System.Windows.RoutedEventHandler(this.button10_Click);
            return;
            case 131:
            this.button13 = ((System.Windows.Controls.Button)(target));
            this.button13.Click += new System.Windows.RoutedEventHandler(this.button13_Click_1);
            return;
            case 132:
            this.virtualRetestTI = ((System.Windows.Controls.TabItem)(target));
            this.virtualRetestTI.GotFocus += new System.Windows.RoutedEventHandler(this.tabVirtualRetest_GotFocus);
            return;
            case 133:
            this.grid1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 134:
            this.limitTestDG = ((System.Windows.Controls.DataGrid)(target));
            this.limitTestDG.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.limitTestDG_SelectionChanged);
            return;
            case 135:
            this.limitResDG = ((System.Windows.Controls.DataGrid)(target));
            return;
            case 136:
            this.gridSplitter4 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 137:
            this.button6 = ((System.Windows.Controls.Button)(target));
            this.button6.Click += new System.Windows.RoutedEventHandler(this.LimitsCalc_Click);
            return;
            case 138:
            this.limit_useOrig_RB = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 139:
            this.limit_useVPD_RB = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 140:
            this.limit_useVQC_RB = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 141:
            this.gridSplitter6 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 142:
            this.flowDocumentReader1 = ((System.Windows.Controls.FlowDocumentReader)(target));
            return;
            case 143:
            this.tabItem1 = ((System.Windows.Controls.TabItem)(target));
            return;
            case 144:
            this.radioButton1 = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 145:
            this._installButton = ((System.Windows.Controls.Button)(target));
            this._installButton.Click += new System.Windows.RoutedEventHandler(this._installButton_Click);
            return;
            case 146:
            this.button14 = ((System.Windows.Controls.Button)(target));
            this.button14.Click += new System.Windows.RoutedEventHandler(this.button14_Click_1);
            return;
            case 147:
            this.textBox1 = ((System.Windows.Controls.TextBox)(target));
            return;
            case 148:
            this.label14 = ((System.Windows.Controls.Label)(target));
            return;
            case 149:
            this.grid2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 150:
            this.listBox1 = ((System.Windows.Controls.ListBox)(target));
            this.listBox1.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.listBox1_SelectionChanged);
            this.listBox1.GotFocus += new System.Windows.RoutedEventHandler(this.listBox1_GotFocus);
            this.listBox1.KeyDown += new System.Windows.Input.KeyEventHandler(this.listBox1_KeyDown);
            this.listBox1.KeyUp += new System.Windows.Input.KeyEventHandler(this.listBox1_KeyUp);
            return;
            case 151:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_File_Save_Click_1);
            return;
            case 152:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_File_Close_Click_1);
            return;
            case 153:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.logFileNameClicked);
            return;
            case 154:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.resetNameClicked);
            return;
            case 155:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.setPlotColorClicked);
            return;
            case 156:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.useFileLimtisClicked);
            return;
            case 157:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.useFTLimtisClicked);
            return;
            case 158:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.useQCLimtisClicked);
            return;
            case 159:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.infoClicked);
            return;
            case 160:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.filterSettingsClicked);
            return;
            case 161:
            this.gridSplitter5 = ((System.Windows.Controls.GridSplitter)(target));
            return;
            case 162:
            this.tabControl4 = ((System.Windows.Controls.TabControl)(target));
            this.tabControl4.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tabControl4_SelectionChanged);
            this.tabControl4.LostFocus += new System.Windows.RoutedEventHandler(this.tabControl4_LostFocus);
            return;
            case 163:
            this.TI_testList = ((System.Windows.Controls.TabItem)(target));
            return;
            case 164:
            this.grid4 = ((System.Windows.Controls.Grid)(target));
            return;
            case 165:
            this.testSelDataGrid = ((System.Windows.Controls.DataGrid)(target));
            this.testSelDataGrid.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.testSelDataGrid_SelectionChanged);
            this.testSelDataGrid.LostFocus += new System.Windows.RoutedEventHandler(this.testSelDataGrid_LostFocus);
            this.testSelDataGrid.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.testSelDataGrid_LostKeyboardFocus);
            this.testSelDataGrid.LayoutUpdated += new System.EventHandler(this.testSelDataGrid_LayoutUpdated);
            this.testSelDataGrid.KeyUp += new System.Windows.Input.KeyEventHandler(this.testSelDataGrid_KeyUp);
            return;
            case 166:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.testSelectDataGrid_resetSort_Click);
            return;
            case 167:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.testSelectDataGrid_addTestFrom_Click);
            return;
            case 168:
            this.testFilterTB = ((System.Windows.Controls.TextBox)(target));
            this.testFilterTB.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.testFilterTB_TextChanged);
            this.testFilterTB.KeyDown += new System.Windows.Input.KeyEventHandler(this.testFilterTB_KeyDown);
            this.testFilterTB.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.testFilterTB_IsVisibleChanged);
            this.testFilterTB.LostFocus += new System.Windows.RoutedEventHandler(this.testFilterTB_LostFocus);
            this.testFilterTB.GotFocus += new System.Windows.RoutedEventHandler(this.testFilterTB_GotFocus);
            return;
            case 169:
            this.filterByNameRB = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 170:
            this.filterByNumRB = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 171:
            this.testFilterApplyBTN = ((System.Windows.Controls.Button)(target));
            this.testFilterApplyBTN.Click += new System.Windows.RoutedEventHandler(this.testFilterApplyBTN_Click);
            return;
            case 172:
            this.checkBox1 = ((System.Windows.Controls.CheckBox)(target));
            this.checkBox1.Checked += new System.Windows.RoutedEventHandler(this.checkBox1_Checked);
            this.checkBox1.Unchecked += new System.Windows.RoutedEventHandler(this.checkBox1_Unchecked);
            return;
            case 173:
            this.button1 = ((System.Windows.Controls.Button)(target));
            this.button1.Click += new System.Windows.RoutedEventHandler(this.button1_Click_1);
            return;
            case 174:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_3);
            return;
            case 175:
            this.CB_chartSeries = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 176:
            this.tabItem6 = ((System.Windows.Controls.TabItem)(target));
            return;
            case 177:
            this.selDataGrid = ((System.Windows.Controls.DataGrid)(target));
            this.selDataGrid.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.selDataGrid_SelectionChanged);
            this.selDataGrid.LostFocus += new System.Windows.RoutedEventHandler(this.selDataGrid_LostFocus);
            this.selDataGrid.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.selDataGrid_LostKeyboardFocus);
            this.selDataGrid.KeyUp += new System.Windows.Input.KeyEventHandler(this.selDataGrid_KeyUp);
            return;
            case 178:
            this.selGridCM = ((System.Windows.Controls.ContextMenu)(target));
            this.selGridCM.AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(this.selGridCM_Click));
            return;
            case 179:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_4);
            return;
            case 180:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.selDataGrid_CM_resetSort_Click);
            return;
            case 181:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.testSelectDataGrid_reserialize_Click);
            return;
            case 182:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.selDataGrid_moveUp_Click);
            return;
            case 183:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.selDataGrid_moveDown_Click);
            return;
            case 184:
            this.grid5 = ((System.Windows.Controls.Grid)(target));
            return;
            case 185:
            this.groupBox1 = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 186:
            this.numBinsUD = ((Xceed.Wpf.Toolkit.DecimalUpDown)(target));
            return;
            case 187:
            this.button4 = ((System.Windows.Controls.Button)(target));
            this.button4.Click += new System.Windows.RoutedEventHandler(this.button4_Click);
            return;
            case 188:
            this.label10 = ((System.Windows.Controls.Label)(target));
            return;
            case 189:
            this.showDataCB = ((System.Windows.Controls.CheckBox)(target));
            this.showDataCB.Checked += new System.Windows.RoutedEventHandler(this.showDataCB_Checked);
            this.showDataCB.Unchecked += new System.Windows.RoutedEventHandler(this.showDataCB_Unchecked);
            return;
            case 190:
            this.showStatsCB = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 191:
            this.showLimitsMarkersCB = ((System.Windows.Controls.CheckBox)(target));
            this.showLimitsMarkersCB.Checked += new System.Windows.RoutedEventHandler(this.showLimitsMarkersCB_Checked);
            this.showLimitsMarkersCB.Unchecked += new System.Windows.RoutedEventHandler(this.showLimitsMarkersCB_Unchecked);
            return;
            case 192:
            this.button9 = ((System.Windows.Controls.Button)(target));
            this.button9.Click += new System.Windows.RoutedEventHandler(this.Save_Chart_Options_Clicked);
            return;
            case 193:
            this.showDataPointsCB = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 194:
            this.groupBox2 = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 195:
            this.stackPanel1 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 196:
            this.RB_dpDynamic = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 197:
            this.RB_dpAlways = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 198:
            this.RB_dpNever = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 199:
            this.groupBox4 = ((System.Windows.Controls.GroupBox)(target));
            return;
            case 200:
            this.CB_yAxisGridLines = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 201:
            this.CB_xAxisGridlines = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 202:
            this.maxDataPointsUD = ((Xceed.Wpf.Toolkit.DecimalUpDown)(target));
            return;
            case 203:
            this.maxDatapointsSet = ((System.Windows.Controls.Button)(target));
            this.maxDatapointsSet.Click += new System.Windows.RoutedEventHandler(this.maxDatapointsSet_Click);
            return;
            case 204:
            this.label5 = ((System.Windows.Controls.Label)(target));
            return;
            case 205:
            this.statusBar1 = ((System.Windows.Controls.Primitives.StatusBar)(target));
            return;
            case 206:
            this.toolBarTray1 = ((System.Windows.Controls.ToolBarTray)(target));
            return;
            case 207:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.FileMenuItem_OpenFile_Click);
            return;
            case 208:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.FileSave);
            return;
            case 209:
            this.histoToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.histoToggle.Click += new System.Windows.RoutedEventHandler(this.histogramClicked);
            return;
            case 210:
            this.wMapToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.wMapToggle.Click += new System.Windows.RoutedEventHandler(this.waferMapClickedEmbedded);
            return;
            case 211:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed);
            return;
            case 212:
            this.TB_chartDock = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartDock.Click += new System.Windows.RoutedEventHandler(this.TB_chartDock_Click);
            return;
            case 213:
            this.TB_chartNewWindow = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.TB_chartNewWindow.Click += new System.Windows.RoutedEventHandler(this.TB_chartNewWindow_Click);
            return;
            case 214:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.moveItemDown_Click);
            return;
            case 215:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.moveItemUp_Click);
            return;
            case 216:
            ((System.Windows.Controls.Image)(target)).GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.Image_GotKeyboardFocus);
            return;
            case 217:
            this.UD_filterOutlierSigma = ((Xceed.Wpf.Toolkit.DoubleUpDown)(target));
            return;
            case 218:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filterOutliers_Click);
            return;
            case 219:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filterFailingParts_Click);
            return;
            case 220:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filterPassingParts_Click);
            return;
            case 221:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filterAdd_Click);
            return;
            case 222:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_4);
            return;
            case 223:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filterSettingsClicked);
            return;
            case 224:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.filtersClear_Click);
            return;
            case 225:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.TB_limitResetBTN_Click);
            return;
            case 226:
            this.TB_monitorEagleFile = ((System.Windows.Controls.Button)(target));
            this.TB_monitorEagleFile.Click += new System.Windows.RoutedEventHandler(this.TB_monitorEagleFile_Click);
            return;
            case 227:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_6);
            return;
            case 228:
            this.TB_startServer = ((System.Windows.Controls.Button)(target));
            this.TB_startServer.Click += new System.Windows.RoutedEventHandler(this.TB_startServer_Click);
            return;
            case 229:
            this.TB_startClient = ((System.Windows.Controls.Button)(target));
            this.TB_startClient.Click += new System.Windows.RoutedEventHandler(this.TB_startClient_Click);
            return;
            case 230:
            this.TB_serverSend = ((System.Windows.Controls.TextBox)(target));
            return;
            case 231:
            this.BTN_serverSend = ((System.Windows.Controls.Button)(target));
            this.BTN_serverSend.Click += new System.Windows.RoutedEventHandler(this.serverSendBytes_Click);
            return;
            case 232:
            ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(this.Image_ImageFailed_5);
            return;
            case 233:
            this.TB_clientRCV = ((System.Windows.Controls.TextBox)(target));
            return;
            case 234:
            this.BTN_clientRcv = ((System.Windows.Controls.Button)(target));
            this.BTN_clientRcv.Click += new System.Windows.RoutedEventHandler(this.clientRcvBytes_Click);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
