using System.Windows;

namespace Brirorex
{
    public partial class App : Application
    {
    }
}
