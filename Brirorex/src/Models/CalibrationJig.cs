using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace Brirorex.Models
{
    //This is the "controller" for the serial interface [PC <-> Calibration jig] - A/B
    public class CalibrationJig : INotifyPropertyChanged
    {
        public CalibrationJigSample Position
        {
            get => _position;
            protected set
            {
                if (object.Equals(_position, value))
                {
                    return;
                }
                _position = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Position)));
            }
        }
        CalibrationJigSample _position;
        public string ConnectionStatus
        {
            get => _connectionStatus;
            protected set
            {
                if (string.Equals(_connectionStatus, value, StringComparison.Ordinal))
                {
                    return;
                }
                _connectionStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConnectionStatus)));
            }
        }
        string _connectionStatus;
        public SerialPort Port
        {
            get => _port;
            protected set
            {
                if (object.Equals(_port, value))
                {
                    return;
                }
                _port = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Port)));
            }
        }
        SerialPort _port;

        private Thread _workerThread;
        private volatile bool _shouldStop;

        public bool IsConnected
        {
            get
            {
                if (_workerThread != null && _workerThread.IsAlive && Port.IsOpen)
                { return true; }

                return false;
            }
        }

        private void workerProc()
        {
            Console.WriteLine("starting");
            try
            {
                Port.Open();
                Port.ReadExisting(); //Kick the dog
                while (!_shouldStop)
                {
                    string line = Port.ReadLine();
                    Position = new CalibrationJigSample(line);
                    Thread.Sleep(1);
                }
                Port.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                ConnectionStatus = "Disconnected";
            }
            Console.WriteLine("Ending");
        }
        public void Start(string portName)
        {
            if (_workerThread != null)
            {
                Stop();
            }

            _shouldStop = false;
            Port = new SerialPort(portName, 115200);
            _workerThread = new Thread(workerProc);
            _workerThread.Name = "Serial";
            _workerThread.IsBackground = true;
            ConnectionStatus = "Connected: " + Port.PortName;
            _workerThread.Start();
        }
        public void Stop()
        {
            if (Port != null)
                Port.Close();

            _shouldStop = true;
            _workerThread?.Abort();
            ConnectionStatus = "Disconnected";
        }

        private void WriteCmd(string cmd)
        {
            if (IsConnected)
            {
                var message = new byte[cmd.Length + 1];
                byte[] msg = System.Text.Encoding.ASCII.GetBytes(cmd);
                Array.Copy(msg, message, msg.Length);
                message[message.Length - 1] = 13;  //char \r 

                //add \r
                Port.Write(message, 0, message.Length);
            }
        }
        public void ResetPosition()
        {
            WriteCmd("A");
        }
        public void ResetRotation()
        {
            WriteCmd("B");
        }
        public CalibrationJig()
        {
            ConnectionStatus = "Disconnected";
        }
        //PropertyChanged.Fody v3.2.6 generated code:
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [DebuggerNonUserCode]
        [GeneratedCode("PropertyChanged.Fody", "3.2.6.0")]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, eventArgs);
        }
    }
}
