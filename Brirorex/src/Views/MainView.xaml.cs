/*
 * Creates the main window with a new MainViewModel as its data context and calls that view model's
 * Close when the window starts closing.
 */
using System.ComponentModel;
using System.Windows;
using Brirorex.ViewModels;

namespace Brirorex.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MainViewModel vm = DataContext as MainViewModel;
            vm.Close();
        }       
    }
}
