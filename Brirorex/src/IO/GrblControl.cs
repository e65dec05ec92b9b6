/*
 * Manages one serial connection at 115200 baud to a G-code controller and reports its state
 * through PropertyChanged. Connect builds the port and starts a named background thread; that
 * thread opens the port, polls every 10 ms until the volatile stop flag is set, then closes the
 * port. Disconnect closes the port, sets the flag and aborts the thread. IsConnected follows the
 * thread's lifetime and the open port, and WriteLine and ExecuteCommand depend on it, so Connect
 * must run first.
 * ExecuteCommand sends a fixed move and waits for one reply line on a separate task.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PropertyChanged;

namespace Brirorex.IO
{
    public class GrblControl : INotifyPropertyChanged
    {
        // the OnlineReceved delegate and  event handler
        public delegate void OnLineReceived_eventhandler(object sender, string line);
        public event OnLineReceived_eventhandler OnLineReceived;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        string _connectStatus;
        public string ConnectionStatus
        {
            get { return _connectStatus; }
            protected set
            {
                if (string.Equals(_connectStatus, value, StringComparison.Ordinal))
                    return;

                _connectStatus = value;
                this.OnPropertyChanged("ConnectionStatus");
            }
        }

        SerialPort _port;
        public SerialPort Port
        {
            get { return _port; }
            protected set
            {
                if (Equals(_port, value))
                    return;
                _port = value;
                this.OnPropertyChanged("Port");
            }
        }

        Thread _workerThread;

        /// <summary>
        /// Volatile so the worker thread sees a stop requested from another thread on its next loop
        /// pass, instead of a cached value.
        /// </summary>
        volatile bool _shouldStop;

        /// <summary>
        /// True only while the worker thread runs and has the port open.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if ((_workerThread != null) && (_workerThread.IsAlive) && Port.IsOpen)
                    return true;
                else
                    return false;
            }
        }

        private void workerProc()
        {
            Console.WriteLine("starting");
            try
            {
                Port.Open();
                // Discards whatever the controller sent before the loop starts.
                Port.ReadExisting();
                while (!_shouldStop)
                {
                    string line = "";
                    if (!String.IsNullOrEmpty(line))
                    {
                        // remove trailing newline
                        line = line.TrimEnd(new char[] { '\r', '\n' });

                        // call anyone which has hooked up to us
                        // note that event firing happens on the serial-port thread,
                        // not in the UI thread
                        var evt = OnLineReceived;
                        if (evt != null)
                            evt(this, line);

                        Console.WriteLine("Rx: " + line);
                    }
                    Thread.Sleep(10);
                }
                Port.Close();
            }
            catch (Exception e)
            {
                // Open and I/O errors end up here. They are printed, the status says so, and the
                // thread exits, which makes IsConnected false.
                Console.WriteLine(e.ToString());
                ConnectionStatus = "Disconnected";
            }
            Console.WriteLine("Ending");
        }

        public void Connect(string portName)
        {
            // A second Connect first tears down the earlier thread and port.
            if (_workerThread != null)
            {
                Disconnect();
            }

            _shouldStop = false;

            Port = new SerialPort(portName, 115200);

            _workerThread = new Thread(workerProc);
            _workerThread.Name = "Serial";
            // Background, so the thread does not keep the process alive on exit.
            _workerThread.IsBackground = true;
            ConnectionStatus = "Connected: " + Port.PortName;
            _workerThread.Start();
        }
        public void Disconnect()
        {
            if (Port != null)
                Port.Close();

            _shouldStop = true;
            if (_workerThread != null)
                _workerThread.Abort();
            ConnectionStatus = "Disconnected";
        }

        /// <summary>
        /// Does nothing when not connected. SerialPort.WriteLine appends the port's NewLine.
        /// </summary>
        public void WriteLine(string line)
        {
            if (IsConnected)
            {
                Port.WriteLine(line);
                Console.WriteLine(line);
            }
        }

        private async Task<string> ReadAsync()
        {
            // ReadLine blocks until NewLine arrives, so it runs as a started task to keep the
            // caller's thread free.
            Task<string> readtask = new Task<string>(() => Port.ReadLine());
            readtask.Start();
            return await readtask;
        }

        public async Task<bool> ExecuteCommand()
        {
            if (!IsConnected)
                return false;
            WriteLine("G0X0Y0");

            string line = await ReadAsync();
            // The controller acknowledges with "ok"; the case is not compared.
            if (line.IndexOf("ok", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;
            else
                return false;
        }

        public GrblControl()
        {
            ConnectionStatus = "Disconnected";
        }
    }
}
