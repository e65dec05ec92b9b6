/*
 * The USB HID link to the tracker's dongle, over HidSharp. The manager finds the attached devices
 * by vendor and product ID; a device is opened with Connect, reads one input report at a time
 * with a timeout, and writes output reports as given, report ID first.
 */
using System;
using System.Collections.Generic;
using HidSharp;

namespace Brirorex.IO
{
    public class CustomHidDeviceManager
    {
        private static readonly CustomHidDeviceManager manager = new CustomHidDeviceManager();

        /// <summary>
        /// One CustomHidDevice per device path, so a device that is already open is handed out
        /// again instead of being opened a second time on the next search.
        /// </summary>
        private readonly Dictionary<string, CustomHidDevice> known = new Dictionary<string, CustomHidDevice>();

        public static CustomHidDeviceManager GetManager()
        {
            return manager;
        }

        public List<CustomHidDevice> SearchDevices(int vendorId, int productId)
        {
            List<CustomHidDevice> devices = new List<CustomHidDevice>();
            foreach (HidDevice hidDevice in DeviceList.Local.GetHidDevices(vendorId, productId))
            {
                if (!known.TryGetValue(hidDevice.DevicePath, out CustomHidDevice device))
                {
                    device = new CustomHidDevice(hidDevice);
                    known[hidDevice.DevicePath] = device;
                }
                devices.Add(device);
            }
            return devices;
        }
    }

    public class CustomHidDevice
    {
        private readonly HidDevice device;
        private HidStream stream;
        private byte[] report;

        public CustomHidDevice(HidDevice device)
        {
            this.device = device;
        }

        public bool IsConnected => stream != null;

        /// <summary>
        /// Opens the device, or keeps it open when it already is; false when it can't be opened.
        /// </summary>
        public bool Connect()
        {
            if (stream != null)
                return true;
            if (!device.TryOpen(out HidStream opened))
                return false;
            stream = opened;
            report = new byte[device.GetMaxInputReportLength()];
            return true;
        }

        public void Disconnect()
        {
            stream?.Dispose();
            stream = null;
        }

        /// <summary>
        /// Waits up to timeoutMs for one input report and copies its bytes after the report ID into
        /// buffer, at most length of them. Returns their count, or 0 on timeout or error.
        /// </summary>
        public int Read(byte[] buffer, int length, int timeoutMs)
        {
            try
            {
                stream.ReadTimeout = timeoutMs;
                int count = Math.Min(stream.Read(report) - 1, length);
                Array.Copy(report, 1, buffer, 0, count);
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Sends the report as given, report ID first; returns the bytes written, 0 on error.
        /// </summary>
        public int Write(byte[] report)
        {
            try
            {
                stream.Write(report);
                return report.Length;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string SerialNumber()
        {
            return Query(device.GetSerialNumber);
        }

        /// <summary>
        /// Asks the device each time, uncached, so it is "" once the device is gone, which is how
        /// a reader tells that it was unplugged.
        /// </summary>
        public string Manufacturer()
        {
            return Query(() => device.GetManufacturer(GetStringFlags.Uncached));
        }

        public string Product()
        {
            return Query(device.GetProductName);
        }

        public string Path()
        {
            return device.DevicePath;
        }

        private static string Query(Func<string> query)
        {
            try
            {
                return query();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
