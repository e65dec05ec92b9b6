/*
 * Enumerates the two theme values, standard and miniPcb.
 */
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace Brirorex.Models.DeviceData
{
    public enum ModelTheme
    {
        standard,
        miniPcb
    }

}
