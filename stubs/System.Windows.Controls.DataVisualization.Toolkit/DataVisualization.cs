// Stand-in for the WPF Toolkit DataVisualization charting library, not the real one: it draws nothing.
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace System.Windows.Controls.DataVisualization
{
    // Unit of a UnitValue.
    public enum Unit
    {
        Pixels
    }

    // A coordinate on the plot area; Y values are counted from the bottom.
    public struct UnitValue
    {
        public UnitValue(double value, Unit unit)
            : this()
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }
        public Unit Unit { get; private set; }
    }

    // Title of a chart or an axis.
    public class Title : ContentControl
    {
    }
}
