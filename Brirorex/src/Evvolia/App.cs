using System.Windows;

namespace Evvolia
{
    /// <summary>
    /// A second App type in a different namespace; the XAML application uses the Brirorex one with
    /// its StartupUri.
    /// </summary>
    public class App : Application
    {
        public App()
        {
        }
    }
}
