/*
 * Modal window offering the serial port names present when it opens, with the user's choice bound
 * into SelectedPort. Pressing OK sets DialogResult to true, which closes the window and makes
 * ShowDialog return true, after which the caller reads SelectedPort. The list is filled once in
 * the constructor, so ports attached later appear only in a new dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO.Ports;

namespace Brirorex.Controls
{
    public partial class SelectSerialPortDialog : Window, INotifyPropertyChanged
    {

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        private List<string> availablePorts;

        public List<string> AvailablePorts
        {
            get
            {
                return availablePorts;
            }
            protected set
            {
                // For lists this is a reference check, so only assigning a different list raises
                // PropertyChanged, not changes to its contents.
                if (object.Equals(availablePorts, value))
                {
                    return;
                }
                availablePorts = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AvailablePorts)));
            }
        }

        private string selectedPort;

        public string SelectedPort
        {
            get
            {
                return selectedPort;
            }
            set
            {
                // Ordinal comparison; two nulls count as equal, so clearing an already empty
                // selection raises nothing.
                if (String.Equals(selectedPort, value, StringComparison.Ordinal))
                {
                    return;
                }
                selectedPort = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedPort)));
            }
        }

        public SelectSerialPortDialog()
        {
            InitializeComponent();
            AvailablePorts = new List<string>();
            // Ports are added in the order GetPortNames returns them, without sorting.
            AvailablePorts.AddRange(SerialPort.GetPortNames());
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Valid only when shown with ShowDialog; on a window opened with Show, WPF throws
            // InvalidOperationException.
            this.DialogResult = true;
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
