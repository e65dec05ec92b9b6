/*
 * Keeps a USB device connected through GardazoProtModel and turns its raw callbacks into
 * IDeviceMessage objects for listeners. The constructor starts a background thread that retries
 * Connect once a second until Close, then subscribes five handlers to EvvoLia events. Each handler
 * packs its arguments into a CurrentAndFrequency, a channel-tagged Calibration or a
 * PositionQuaternion. Each carries the header's packet number, a DeviceInfo built from the
 * header's source, and the supplied context. FireMessageReceived counts each one and invokes
 * OnMessageReceived. Close stops the thread before disconnecting.
 */
using Brirorex.Helpers;
using Brirorex.Models;
using static Brirorex.Models.Calibration;
using CalibrationData = Brirorex.Models.Calibration.CalibrationData;
using Brirorex.Models.DeviceData;
using lib_GardazoProt_SW.NET.Types;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Brirorex.ViewModels
{
    public class IoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Counts every message that reaches FireMessageReceived, whether or not anyone is
        /// listening.
        /// </summary>
        MessageCounter counterUsb = new MessageCounter();
        GardazoProtModel GardazoProtModel = new GardazoProtModel();

        public event PropertyChangedEventHandler PropertyChanged;

        public MessageCounter CounterUsb { get => counterUsb; set
            {
                if (object.Equals(counterUsb, value))
                    return;

                counterUsb = value;
            }
        }

        /// <summary>
        /// Invoked with this view model as sender for each built message; when null, messages are
        /// only counted.
        /// </summary>
        public MessageRecieved_eventHandler OnMessageReceived;

        bool usbConnected = false;
        public bool UsbConnected
        {
            get => usbConnected; set
            {
                if (usbConnected == value)
                    return;

                usbConnected = value;
            }
        }
        /// <summary>
        /// Set by Close and checked by the connect thread at the top of each pass.
        /// </summary>
        bool shouldClose = false;
        Thread connectThread;

        /// <summary>
        /// Derived entirely from UsbConnected, so it has no backing field.
        /// </summary>
        public string UsbStatusMessage
        {
            get => UsbConnected ? "Usb connected" : "Usb disconnected";
        }

        public IoViewModel()
        {
            connectThread = new Thread(ConnectThread);
            connectThread.Start();

            // Setup our delegates to get messages from our EvvoLia
            GardazoProtModel.EvvoLia.OnBfieldXRawWithContextReceived += new EvvoLia.EvvoLia.OnBfieldRawReceivedContextDelegate(EvvoLia_OnBfieldXRawWithContextReceived);
            GardazoProtModel.EvvoLia.OnBfieldYRawWithContextReceived += new EvvoLia.EvvoLia.OnBfieldRawReceivedContextDelegate(EvvoLia_OnBfieldYRawWithContextReceived);
            GardazoProtModel.EvvoLia.OnBfieldZRawWithContextReceived += new EvvoLia.EvvoLia.OnBfieldRawReceivedContextDelegate(EvvoLia_OnBfieldZRawWithContextReceived);
            GardazoProtModel.EvvoLia.OnCurrentAndFrequencyWithContextReceived += new EvvoLia.EvvoLia.OnCurrentAndFrequencyReceivedContextDelegate(EvvoLia_OnCurrentAndFrequencyWithContextReceived);
            GardazoProtModel.EvvoLia.OnPositionWithContextReceived += new EvvoLia.EvvoLia.OnPositionReceivedContextDelegate(EvvoLia_OnPositionWithContextReceived);
        }

        /// <summary>
        /// A successful Connect marks the link up. A failed one marks it down only when the model
        /// also reports not connected, and otherwise leaves the previous value. Each pass then
        /// sleeps 1000 ms, which also bounds how quickly Close is noticed.
        /// </summary>
        private void ConnectThread()
        {
            while (!shouldClose)
            {
                if (GardazoProtModel.Connect())
                    UsbConnected = true;
                else if (GardazoProtModel.IsConnected == false)
                    UsbConnected = false;

                Thread.Sleep(1000);
            }
        }

        private void FireMessageReceived(IDeviceMessage message)
        {
            CounterUsb.Count();

            if (OnMessageReceived != null)
                OnMessageReceived.Invoke(this, message);
        }

        private void EvvoLia_OnCurrentAndFrequencyWithContextReceived(Header header, float CurrentCoilX, float CurrentCoilY, float CurrentCoilZ, float FrequencyX, float FrequencyY, float FrequencyZ, Object context)
        {
            // Current and frequency readings are tagged as coming from a Source device, while
            // every other handler here tags a Sensor.
            FireMessageReceived(new CurrentAndFrequency(header.packetNumber, new DeviceInfo(DeviceType.Source, header.source), CurrentCoilX, CurrentCoilY, CurrentCoilZ, FrequencyX, FrequencyY, FrequencyZ) { Context = context });
        }

        private void EvvoLia_OnBfieldXRawWithContextReceived(Header header, float xSrcBfield, float ySrcBfield, float zSrcBfield, float xSrcCurrent, float ySrcCurrent, float zSrcCurrent, Object context)
        {
            // The X, Y and Z B-field handlers copy the same six values and differ only in the
            // SensorChannel tag passed to Calibration.
            CalibrationData cali = new CalibrationData();
            cali.BField_XAxis = xSrcBfield;
            cali.BField_YAxis = ySrcBfield;
            cali.BField_ZAxis = zSrcBfield;
            cali.CoilCurrent_X = xSrcCurrent;
            cali.CoilCurrent_Y = ySrcCurrent;
            cali.CoilCurrent_Z = zSrcCurrent;

            FireMessageReceived(new Calibration(header.packetNumber, new DeviceInfo(DeviceType.Sensor, header.source), cali, Calibration.SensorChannel.X) { Context = context });
        }

        private void EvvoLia_OnBfieldYRawWithContextReceived(Header header, float xSrcBfield, float ySrcBfield, float zSrcBfield, float xSrcCurrent, float ySrcCurrent, float zSrcCurrent, Object context)
        {
            CalibrationData cali = new CalibrationData();
            cali.BField_XAxis = xSrcBfield;
            cali.BField_YAxis = ySrcBfield;
            cali.BField_ZAxis = zSrcBfield;
            cali.CoilCurrent_X = xSrcCurrent;
            cali.CoilCurrent_Y = ySrcCurrent;
            cali.CoilCurrent_Z = zSrcCurrent;

            FireMessageReceived(new Calibration(header.packetNumber, new DeviceInfo(DeviceType.Sensor, header.source), cali, Calibration.SensorChannel.Y) { Context = context });
        }

        private void EvvoLia_OnBfieldZRawWithContextReceived(Header header, float xSrcBfield, float ySrcBfield, float zSrcBfield, float xSrcCurrent, float ySrcCurrent, float zSrcCurrent, Object context)
        {
            CalibrationData cali = new CalibrationData();
            cali.BField_XAxis = xSrcBfield;
            cali.BField_YAxis = ySrcBfield;
            cali.BField_ZAxis = zSrcBfield;
            cali.CoilCurrent_X = xSrcCurrent;
            cali.CoilCurrent_Y = ySrcCurrent;
            cali.CoilCurrent_Z = zSrcCurrent;

            FireMessageReceived(new Calibration(header.packetNumber, new DeviceInfo(DeviceType.Sensor, header.source), cali, Calibration.SensorChannel.Z) { Context = context });
        }

        private void EvvoLia_OnPositionWithContextReceived(Header header, float posX, float posY, float posZ, float QuatX, float QuatY, float QuatZ, float QuatW, byte status, byte sourceId, Object context)
        {
            // The WPF Quaternion constructor takes its components in x, y, z, w order, matching
            // the arguments received.
            Quaternion q = new Quaternion(QuatX, QuatY, QuatZ, QuatW);
            Vector3D v = new Vector3D(posX, posY, posZ);
            FireMessageReceived(new PositionQuaternion(header.packetNumber, new DeviceInfo(DeviceType.Sensor, header.source), q, v, status, sourceId) { Context = context });
        }

        /// <summary>
        /// Joining before Disconnect waits out the thread's current sleep and Connect attempt, so
        /// the loop cannot reconnect after the device is disconnected.
        /// </summary>
        public void Close()
        {
            shouldClose = true;
            connectThread?.Join();

            UsbConnected = false;

            GardazoProtModel?.Disconnect();
        }
    }
}
