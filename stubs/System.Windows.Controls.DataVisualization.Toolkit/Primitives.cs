// Stand-in for the WPF Toolkit DataVisualization charting library, not the real one: it draws nothing.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting.Primitives
{
    // Panel of the chart area; here every child fills it (no edges).
    public class EdgePanel : Grid
    {
    }
}
