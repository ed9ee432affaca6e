/*
 * Handles mouse and selection events on the chart. While the mouse button is held, each move
 * redraws one translucent rectangle on a canvas taken from the chart template. Selecting a point
 * in a line or scatter series finds the matching part records in the log entries of listBox1,
 * binds them to the data window dw and shows the first one there. The fields mouse_down,
 * mouseDownPos and chartType must already hold the press state, the press position and the chart
 * kind before moves arrive. The short updateChartSel overloads fill the bounds they do not take
 * with NaN.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.DataVisualization.Charting;


namespace galmeTec
{
    public partial class chartWindow : Window
    {
        /// <summary>
        /// Rebuilds the selection rectangle on every move while dragging. The rectangle spans from
        /// the press point to the current pointer, and its shape depends on chartType.
        /// </summary>
        private void CrosshairContainer_MouseMove_1(object sender, System.Windows.Input.MouseEventArgs e) {

            if (mouse_down) {
                // Records that a drag took place after the press.
                mouseMoved = true;
                Canvas can = ((Canvas)(chart1.Template.FindName("ChartSelectCanvas", chart1)));
                Grid container = ((Grid)(chart1.Template.FindName("ChartSelectGridContainer", chart1)));
                double height = container.ActualHeight;
                double ctop = Canvas.GetTop(can);
                double cbottom = Canvas.GetBottom(can);
                if (chartType == 1) {
                    LineSeries s1 = (LineSeries)chart1.Series[0];
                    // The pointer position is taken relative to the first series, the same frame
                    // as mouseDownPos is used in. Series[0] must be a LineSeries here, or the cast
                    // throws.
                    var point = e.GetPosition(s1);
                    // Clearing first keeps exactly one rectangle on the canvas and replaces the
                    // one drawn on the last move.
                    can.Children.Clear();
                    Rectangle rect = new Rectangle();
                    // Width is the absolute horizontal distance. For example, a press at X=120
                    // with the pointer at X=80 gives a width of 40.
                    if (mouseDownPos.X < point.X) {
                        rect.Width = point.X - mouseDownPos.X;
                    } else {
                        rect.Width = mouseDownPos.X - point.X;
                    }
                    if (mouseDownPos.Y < point.Y) {
                        rect.Height = point.Y - mouseDownPos.Y;
                    } else {
                        rect.Height = mouseDownPos.Y - point.Y;
                    }
                    // The left and top margin is the smaller X and Y of the two corners, so the
                    // rectangle works in any drag direction. In the example above the left edge is
                    // at 80.
                    if (mouseDownPos.X < point.X) {
                        if (mouseDownPos.Y < point.Y) {
                            rect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        } else {
                            rect.Margin = new Thickness(mouseDownPos.X, point.Y, 0, 0);
                        }
                    } else {
                        if (mouseDownPos.Y < point.Y) {
                            rect.Margin = new Thickness(point.X, mouseDownPos.Y, 0, 0);
                        } else {
                            rect.Margin = new Thickness(point.X, point.Y, 0, 0);
                        }
                    }

                    var brush2 = new SolidColorBrush(Colors.LightSteelBlue);
                    rect.Stroke = Brushes.Maroon;
                    rect.StrokeThickness = 1;
                    rect.Fill = brush2;
                    // The opacity applies to the whole shape, the maroon outline included.
                    rect.Opacity = 0.2;
                    can.Children.Add(rect);
                } else if (chartType == 2) {
                    var s1 = (ColumnSeries)chart1.Series[0];
                    var point = e.GetPosition(s1);
                    can.Children.Clear();
                    Rectangle rect = new Rectangle();
                    if (mouseDownPos.X < point.X) {
                        rect.Width = point.X - mouseDownPos.X;
                    } else {
                        rect.Width = mouseDownPos.X - point.X;
                    }
                    rect.Height = can.ActualHeight;
                    if (mouseDownPos.X < point.X) {
                        rect.Margin = new Thickness(mouseDownPos.X, 0, 0, 0);
                    } else {
                        rect.Margin = new Thickness(point.X, 0, 0, 0);
                    }

                    var brush2 = new SolidColorBrush(Colors.LightSteelBlue);
                    rect.Stroke = Brushes.Maroon;
                    rect.StrokeThickness = 1;
                    rect.Fill = brush2;
                    rect.Opacity = 0.2;
                    can.Children.Add(rect);
                }
                else if (chartType == 3 || chartType == 4) {
                    var s1 = (ScatterSeries)chart1.Series[0];
                    var point = e.GetPosition(s1);
                    can.Children.Clear();
                    Rectangle rect = new Rectangle();
                    if (mouseDownPos.X < point.X) {
                        rect.Width = point.X - mouseDownPos.X;
                    } else {
                        rect.Width = mouseDownPos.X - point.X;
                    }
                    if (mouseDownPos.Y < point.Y) {
                        rect.Height = point.Y - mouseDownPos.Y;
                    } else {
                        rect.Height = mouseDownPos.Y - point.Y;
                    }
                    
                    if (mouseDownPos.X < point.X) {
                        if (mouseDownPos.Y < point.Y) {
                            rect.Margin = new Thickness(mouseDownPos.X, mouseDownPos.Y, 0, 0);
                        }
                        else {
                            rect.Margin = new Thickness(mouseDownPos.X, point.Y, 0, 0);
                        }
                    }
                    else { 
                        if (mouseDownPos.Y < point.Y)
                        {
                            rect.Margin = new Thickness(point.X, mouseDownPos.Y, 0, 0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(point.X, point.Y, 0, 0);
                        }
                    }
                    var brush2 = new SolidColorBrush(Colors.LightSteelBlue);
                    rect.Stroke = Brushes.Maroon;
                    rect.StrokeThickness = 1;
                    rect.Fill = brush2;
                    rect.Opacity = 0.2;
                    can.Children.Add(rect);
                } 
            }
        }

        /// <summary>
        /// When a line-series point is selected, shows the parts of the chosen log file that carry
        /// that point's part index.
        /// </summary>
        private void lineseries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Does nothing unless at least one log entry is selected in listBox1.
            if (listBox1.SelectedItems.Count > 0) {
                LineSeries l = (sender as LineSeries);
                chartData cd = l.SelectedItem as chartData;
                // A selection that is cleared or not a chartData is ignored.
                if (cd == null) return;

                dw.chData.deviceNum = cd.deviceNum;
                dw.chData.value = cd.value;
                int fileNum = cd.lfIndex;
                int headerNum = cd.headerIndex;
                logData ld = new logData();
                // Matches the point to a selected log entry by id against the point's file index.
                // If no entry matches, ld stays the newly created logData.
                foreach (logData l1 in listBox1.SelectedItems) {
                    if (l1.id == cd.lfIndex) {
                        ld = l1;
                        break;
                    }
                }
                List<partData> pD = new List<partData>();

                try {
                    pD = (from parts in ld.pdata where parts.index == cd.partIndex select parts).ToList<partData>();
                } catch (Exception e1) {
                    pD = (from parts in ((logData)listBox1.SelectedItem).pdata where parts.index == cd.partIndex select parts).ToList<partData>();
                }
                // If dw cannot be activated it is shown. In WPF, Show on a window that was closed
                // throws, so a new dataWindow replaces it.
                if (!dw.Activate()) {
                    try {
                        dw.Show();
                    } catch {
                        dw = new dataWindow();
                        dw.Show();
                    }
                }
                // The grid receives every matching part, while showData gets only the first. With
                // no match, dw keeps its previous contents.
                if (pD.Count > 0) {
                    dw.lfIndex = fileNum;
                    dw.headerIndex = headerNum;

                    dw.dataGrid1.ItemsSource = pD;
                    dw.showData(this, pD[0]);
                }
            }
        }

        private void LineSeries_MouseDown(object sender, MouseButtonEventArgs e) {
            int a = 0;
            LineSeries l = (sender as LineSeries);
            DataPoint dp = l.SelectedItem as DataPoint;
        }

        /// <summary>
        /// The same lookup for scatter points, without requiring a selection in listBox1.
        /// </summary>
        private void scatterseries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            ScatterSeries l = (sender as ScatterSeries);
            chartData cd = l.SelectedItem as chartData;
            if (cd == null) return;

            dw.chData.deviceNum = cd.deviceNum;
            dw.chData.value = cd.value;
            int fileNum = cd.lfIndex;
            int headerNum = cd.headerIndex;
            List<partData> pD = new List<partData>();
            try {
                // The log entry is found by its position in listBox1.Items at the point's file
                // index, not by id. If the index is out of range, GetItemAt throws and the code
                // falls back to the selected entry.
                pD = (from parts in ((logData)listBox1.Items.GetItemAt(fileNum)).pdata where parts.index == cd.partIndex select parts).ToList<partData>();
            }
            catch (Exception e1) {
                pD = (from parts in ((logData)listBox1.SelectedItem).pdata where parts.index == cd.partIndex select parts).ToList<partData>();
            }

            if (!dw.Activate()) {
                try {
                    dw.Show();
                } catch {
                    dw = new dataWindow();
                    dw.Show();
                }
            }
            if (pD.Count > 0) {
                dw.lfIndex = fileNum;
                dw.headerIndex = headerNum;
                dw.dataGrid1.ItemsSource = pD;
                dw.showData(this, pD[0]);
            }
            // Redraws the chart selection without clearing and with no bounds given.
            updateChartSel(chart1, false);
        }

        /// <summary>
        /// Passes NaN for all four bounds.
        /// </summary>
        private void updateChartSel(Chart chart, bool clear) {
            updateChartSel(chart, clear, double.NaN, double.NaN, double.NaN, double.NaN);
        }

        /// <summary>
        /// Passes the given X range and NaN for both Y bounds.
        /// </summary>
        private void updateChartSel(Chart chartTemp, bool clear, double xmin, double xmax) {
            updateChartSel(chartTemp, clear, xmin, xmax, double.NaN, double.NaN);
        }
    }
}
