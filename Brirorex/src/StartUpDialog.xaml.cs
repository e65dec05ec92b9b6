/*
 * Shows a window bound directly to the AppModeConfig handed in by the caller, so edits made
 * through its bindings land on that same object, and closes on its button click.
 */
using System.Windows;
using System.Windows.Controls;
using Brirorex.Models;

namespace Brirorex
{
    /// <summary>
    /// Interaction logic for StartUpDialog.xaml
    /// </summary>
    public partial class StartUpDialog : Window
    {
        private AppModeConfig _appMode;
        public AppModeConfig AppMode
        {
            get { return _appMode; }
            set { _appMode = value; }
        }

        public StartUpDialog(AppModeConfig Initial)
        {
            InitializeComponent();

            AppMode = Initial;

            // Bindings in the XAML resolve against the config object itself.
            this.DataContext = AppMode;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
