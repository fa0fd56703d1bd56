// Stand-in for LiveCharts.Wpf.CartesianChart: the chart control the VPN traffic view hosts. It
// draws nothing here; it is a plain control the view can place and colour.
using System.Windows.Controls;

namespace LiveCharts.Wpf
{
    public class CartesianChart : Control
    {
    }
}
