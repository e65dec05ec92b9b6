/*
 * Runs a background thread that looks up the first HID device matching the stored vendor and
 * product IDs, opens it and reads reports from it one after another. Data from reports with id
 * 0x02 goes to OnDataRecieved. Any other report id closes the device, raises
 * OnConnectionStateChanged with false, and sends the outer loop back to searching. Both events are
 * raised on the worker thread. Start replaces any running worker by calling Stop, which sets the
 * stop flag and aborts the thread.
 */
using System.Linq;
using HidLibrary;
using System.Threading;
using Brirorex.Helpers;

namespace Brirorex.IO
{
    /// <summary>
    /// USB HID worker class, uses threading to keep the main thread from freezing from the USB wait
    /// Reports are passed via events
    /// </summary>
    public class AtUsbHid : ISerialReceiver, ISerialDevice
    {
        /// <summary>
        /// Backing delegate, so the worker can invoke subscribers directly; it is null with no
        /// subscribers, which is why each call is guarded.
        /// </summary>
        private DataRecieved_eventHandler _OnDataRecieved;
        public event DataRecieved_eventHandler OnDataRecieved 
        {
            add {
                _OnDataRecieved += value;
            }
            remove {
                _OnDataRecieved -= value;
            }
        }
        
        /// <summary>
        /// Raised with true once the device is opened and with false when a non-0x02 report closes
        /// it; the finally-block close does not raise it.
        /// </summary>
        private ConnectionStateChanged_eventHandler _OnConnectionStateChanged;
        public event ConnectionStateChanged_eventHandler OnConnectionStateChanged
        {
            add {
                _OnConnectionStateChanged += value;
            }
            remove {
                _OnConnectionStateChanged -= value;
            }
        }

        /// <summary>
        /// Written only by the worker thread; it also ends the inner read loop when cleared.
        /// </summary>
        private bool _isConnected;
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
        }

        private Thread _workerThread;
        /// <summary>
        /// Volatile, so the worker loop sees the write made by Stop on another thread.
        /// </summary>
        private volatile bool _shouldStop;
        private int _vendorId;
        public int VendorId
        {
            get
            {
                return _vendorId;
            }
        }
        private int _productId;
        public int ProductId
        {
            get
            {
                return _productId;
            }
        }

        private void workerProc()
        {        
            while (!_shouldStop)
            {
                // A fresh enumerator is made on every pass, and any enumeration failure is
                // swallowed, so the loop simply tries again.
                var enumerator = new HidFastReadEnumerator();
                HidFastReadDevice device = null;
                try
                {
                    // Only the first matching device is used, even if several share these IDs.
                    var dev = (enumerator.Enumerate(VendorId, ProductId)).FirstOrDefault(); ;
                    if (dev != null)
                    {           
                        device = enumerator.GetDevice(dev.DevicePath) as HidFastReadDevice;
                    }                  
                }
                catch { }
                if (device != null)
                {                   
                    device.OpenDevice();
                    _isConnected = true;
                    if (_OnConnectionStateChanged != null)
                    {
                        _OnConnectionStateChanged(this, _isConnected);                       
                    }
                    try
                    {
                        // Ends only when the else branch below clears _isConnected; otherwise it
                        // keeps reading until the thread is aborted.
                        while (_isConnected)
                        {
                            // Blocks the worker until a report arrives, which is why reading runs
                            // off the caller's thread.
                            HidReport report = device.FastReadReport();
                            if(report.ReportId == 0x02)
                            {
                                if (_OnDataRecieved != null)
                                {
                                    _OnDataRecieved(this, report.Data);
                                }
                            }
                            else
                            {
                                // Any report id other than 0x02 is treated as a disconnect, and
                                // the outer loop then searches for the device again.
                                device.CloseDevice();
                                _isConnected = false;
                                if (_OnConnectionStateChanged != null)
                                {
                                    _OnConnectionStateChanged(this, _isConnected);                           
                                }                            
                            }                        
                        }
                    }
                    finally
                    {
                        // Stop aborts this thread in the middle of a read; the device is closed here.
                        if (_isConnected)
                        {
                            device.CloseDevice();
                            _isConnected = false;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Only stores the IDs; no device is searched or opened until Start is called.
        /// </summary>
        public AtUsbHid(int vendorId, int productId)
        {
            _vendorId = vendorId;
            _productId = productId;
        }

        public void Start()
        {
            if (_workerThread != null)
            {
                Stop();
            }
            _shouldStop = false;
            _workerThread = new Thread(workerProc);
            _workerThread.Name = "UsbThread";
            // A background thread, so it does not keep the process alive on exit.
            _workerThread.IsBackground = true;
            _workerThread.Start();
        }

        public void Stop()
        {
            _shouldStop = true;
            _workerThread?.Abort();
        }
    }
}
