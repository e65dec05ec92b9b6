/*
 * Wraps a CalibrationJig for the UI and exposes connect, disconnect and reset commands whose
 * availability follows the jig's IsConnected state. Connecting first asks the user for a serial
 * port in a modal dialog and starts the jig only when that dialog returns true. The jig is created
 * once in the constructor and is read by other view models through the Jig property.
 */
using Brirorex.Controls;
using Brirorex.Helpers;
using Brirorex.Models;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Brirorex.ViewModels
{
    public class CalibrationJigViewModel : INotifyPropertyChanged
    {
        #region Commands
        public ICommand ConnectCommand { get; }
        public ICommand DisconnectCommand { get; }
        public ICommand ResetPositionCommand { get; }
        public ICommand ResetRotationCommand { get; }
        #endregion

        #region Properties
        public CalibrationJig Jig
        {
            get => jig;
            // The protected setter raises PropertyChanged only when a different instance is
            // assigned.
            protected set
            {
                if (Equals(jig, value)) return;
                jig = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public CalibrationJigViewModel()
        {
            Jig = new CalibrationJig();

            ConnectCommand = new RelayCommand(() => {
                SelectSerialPortDialog serialPort = new SelectSerialPortDialog();
                serialPort.ShowDialog();
                // DialogResult is nullable; cancelling or closing the dialog leaves it false or
                // null, so nothing is started.
                if(serialPort.DialogResult == true)
                {
                    Jig.Start(serialPort.SelectedPort);
                }

            }, () =>
            {
                // Connect is enabled only while the jig is not connected, and the other three
                // commands use the opposite test, so only one side is usable at a time.
                return !Jig.IsConnected;
            });

            DisconnectCommand = new RelayCommand(() => {
                Jig.Stop();
            }, () =>
            {
                return Jig.IsConnected;
            });


            ResetPositionCommand = new RelayCommand(() => {
                Jig.ResetPosition();
            }, () =>
            {
                return Jig.IsConnected;
            });

            ResetRotationCommand = new RelayCommand(() => {
                Jig.ResetRotation();
            }, () =>
            {
                return Jig.IsConnected;
            });


        }

        #region Fields
        private CalibrationJig jig;
        #endregion
        #region Events
        #endregion

        #region INotifyPropertyChanged implementation        
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
