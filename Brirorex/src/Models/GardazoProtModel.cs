/*
 * Finds USB HID devices by the EvvoLia vendor and product IDs, opens each one not already open,
 * and gives each its own read thread. That thread passes every 64-byte packet to the one shared
 * GardazoProt parser, tagged with the device's serial number. The nested USBHID wraps a single
 * device: Connect starts its read thread, Disconnect stops and joins it, and Transmit pads
 * outgoing data into a report. When a read thread finds its device gone, the model drops that
 * wrapper from its list and disconnects it. The EvvoLia object is built around the same parser
 * instance.
 */
using Brirorex.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using lib_GardazoProt_SW.NET;

namespace Brirorex.Models
{
    /// <summary>
    /// Owns the USB HID connections and sends every packet received to one shared GardazoProt parser.
    /// </summary>
    public class GardazoProtModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the first wrapper is checked: true when the list is non-empty and that first
        /// device's read loop is running.
        /// </summary>
        public bool IsConnected => hids.Count > 0 && hids.First()?.IsRunning == true;

        public EvvoLia.EvvoLia EvvoLia;
        public GardazoProt GardazoProt = new GardazoProt(0);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        private class USBHID
        {
            private enum USBReportID
            {
                PcToDevice = 0x01,
                DeviceToPC = 0x02
            }

            private const int USB_DATA_PACKET_SIZE = 64;

            public delegate void DataReceivedCallback(USBHID sender, byte[] data);
            public event DataReceivedCallback OnDataReceived;

            public delegate void USBDisconnectedCallback(USBHID sender);
            public event USBDisconnectedCallback OnUSBDisconnected;



            public bool IsRunning { get; protected set; }
            public String SerialNumber
            {
                get
                {
                    // The serial number is read lazily and cached; an empty string means not read
                    // yet, so a device that reports an empty serial is queried again on every
                    // access.
                    if (_serialNumber == "")
                        _serialNumber = device.SerialNumber();

                    return _serialNumber;
                }
            }


            private CustomHidDevice device = null;
            private String _serialNumber = "";
            private System.Threading.Thread readThread;

            public USBHID(CustomHidDevice device)
            {
                this.device = device;
            }

            private void ReadThreadFunc()
            {
                // One buffer is reused for every read and handlers run on this thread, so a
                // handler must use or copy the bytes before it returns; the next Read overwrites
                // them.
                byte[] buffer = new byte[USB_DATA_PACKET_SIZE];

                while(IsRunning)
                {
                    // The loop also ends when Disconnect clears IsRunning, at the latest after the
                    // current 500 ms read times out.
                    if (!device.IsConnected)
                        break;

                    // only read if data is being sent
                    if (device.Read(buffer, buffer.Length, 500) > 0) // we set a timeout of 500ms
                    {
                        OnDataReceived?.Invoke(this, buffer);
                    }
                    // if we get no data we still need to make sure the USB device hasnt been disconnected
                    else if (device.Manufacturer() == "")
                    {
                        // Raised on a separate thread because the handler calls Disconnect, which
                        // joins this read thread and would deadlock if called from it. The loop
                        // ends here, so the disconnect is raised once.
                        System.Threading.Thread thread = new System.Threading.Thread(() =>
                        {
                            OnUSBDisconnected?.Invoke(this);
                        });
                        thread.Start();
                        break;
                    }

                    System.Threading.Thread.Yield();
                }
            }

            public bool Connect()
            {
                if (device == null)
                    return false;

                // IsRunning is set before the thread starts, so the read loop's condition already
                // holds on its first pass.
                this.IsRunning = device.Connect();

                if (this.IsRunning)
                {
                    // Print out characteristics of the USB device. Do this only once.
                    System.Console.WriteLine("device: " + device.Path() + "\nmanufacturer: " + device.Manufacturer() + "\nproduct: " + device.Product() + "\nserial number: " + device.SerialNumber() + "\n");

                    this.readThread = new System.Threading.Thread(ReadThreadFunc);
                    readThread.Start();
                }

                return IsRunning;
            }

            public void Disconnect()
            {
                if (device == null)
                    return;

                // IsRunning is cleared before Join so that the read loop can exit; Join then waits
                // up to one read timeout for it.
                this.IsRunning = false;
                this.readThread?.Join();
                device.Disconnect();
            }

            public int Transmit(byte[] data)
            {
                List<byte> buffer = new List<byte>();
                // Report layout: byte 0 is report ID 0x01, then the data, then zeros up to 64
                // bytes. For example, 10 data bytes give 1 + 10 + 53 zero bytes. Data longer than
                // 63 bytes is not cut, so the written array is longer than 64.
                buffer.Add((byte)USBReportID.PcToDevice);
                buffer.AddRange(data);

                while (buffer.Count < USB_DATA_PACKET_SIZE)
                    buffer.Add(0);

                return device.Write(buffer.ToArray());
            }

            public static List<CustomHidDevice> FindDevices(int vendorID, int productID)
            {
                CustomHidDeviceManager manager = CustomHidDeviceManager.GetManager();
                return manager.SearchDevices(vendorID, productID);
            }
        }

        public GardazoProtModel()
        {
            // EvvoLia receives the same parser that the read threads feed.
            EvvoLia = new EvvoLia.EvvoLia(GardazoProt);
        }
        /// <summary>
        /// The list is changed by Connect and Disconnect and also by Hid_OnUSBDisconnected, which
        /// runs on the helper thread a read loop starts.
        /// </summary>
        private List<USBHID> hids = new List<USBHID>();

        /// <summary>
        /// Runs on the sending device's read thread, once per packet received.
        /// </summary>
        private void Hid_OnDataReceived(USBHID sender, byte[] data)
        {
            GardazoProt.ParseReceivedData(data, sender.SerialNumber);
        }

        /// <summary>
        /// Each wrapper's Disconnect joins its read thread, so this can block for up to a read
        /// timeout per device before the list is cleared.
        /// </summary>
        public void Disconnect()
        {
            for (int i = 0; i < hids.Count; i++)
            {
                hids[i].Disconnect();
            }

            hids.Clear();
        }

        public bool Connect()
        {
            List<CustomHidDevice> devices = USBHID.FindDevices(global::EvvoLia.EvvoLia.VendorID, global::EvvoLia.EvvoLia.ProductID);
            for (int i = 0; i < devices.Count; i++)
            {
                // Every device found is opened here so that its serial number can be read,
                // including devices already held in the list.
                devices[i].Connect();
                string newSerial = devices[i].SerialNumber();
                bool exists = false;
                // Duplicates are detected by serial number, so calling Connect again only adds
                // devices that are newly plugged in.
                for (int k = 0; k < hids.Count; k++)
                {
                    if (newSerial == hids[k].SerialNumber)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    USBHID hid = new USBHID(devices[i]);
                    // The handlers are attached before Connect starts the read thread, so no
                    // packet or disconnect is missed.
                    hid.OnDataReceived += Hid_OnDataReceived;
                    hid.OnUSBDisconnected += Hid_OnUSBDisconnected;

                    // If the device fails to connect, the wrapper is not kept, and the handlers
                    // stay attached only to that discarded object.
                    if (hid.Connect())
                    {
                        Console.WriteLine("Connected to UBS device with serial number " + hid.SerialNumber);
                        hids.Add(hid);
                    }
                }
            }

            // we just check that we have at least 1 connected device
            return IsConnected;
        }

        /// <summary>
        /// Runs on the helper thread started by the read loop, after that loop has broken out, so
        /// the Join inside Disconnect does not wait on a running loop.
        /// </summary>
        private void Hid_OnUSBDisconnected(USBHID sender)
        {
            hids.Remove(sender);
            sender.Disconnect();
        }
    }
}
