/*
 * Code-behind for a device list user control; it only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brirorex.Controls
{
    /// <summary>
    /// Interaction logic for ucDevicesListView.xaml
    /// </summary>
    public partial class ucDevicesListView : UserControl
    {
        public ucDevicesListView()
        {
            InitializeComponent();
        }
    }
}
