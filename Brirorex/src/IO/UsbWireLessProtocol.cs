/*
 * Turns raw byte arrays from the USB dongle into IDeviceMessage objects and raises
 * OnMessageRecieved for each one it builds. DecodeRaw hands the bytes to layer1, which slices out
 * the header fields and the payload. It then passes that to layer2, which picks the message class
 * by the property byte. Any exception during decoding is logged and swallowed, so a bad packet
 * produces no event rather than an error for the caller. Property values with no message class
 * produce null and at most a log line.
 */
using Brirorex.Helpers;
using Brirorex.Models;
using Brirorex.Models.DeviceData;
using System;
using System.Linq;

namespace Brirorex.IO
{
    /// <summary>
    /// The protocol that is sent from and to the usb dongle. Usage: Decode incoming bytes into meaningfull messages.
    /// </summary> 
    public class UsbWireLessProtocol
    {
        #region Socket enums
        /// <summary>
        /// Values are compared against the property byte at offset 8 of a raw message.
        /// </summary>
        private enum SupportedProperties
        {
            Radiomsg = 0x03,
            EmfControl = 0x08,
            EmfStatus = 0x09,
            ClipperControl = 0x0E, //14
            ClipperStatus = 0x0F, //15
            CurrentAndFrequency = 0x10, //16
            PositionXYZ = 0x12, //18
            PositionXYZMat = 0x13, //19
            PositionQuaternion = 0x14, //20
            Calibration = 0xC0, //192
            XTalkCalibration = 0xC1, //193
        };

        #endregion

        #region Events and delegates
        public delegate void MessageRecieved_eventHandler(object Sender, IDeviceMessage Message);
        public event MessageRecieved_eventHandler OnMessageRecieved;
        #endregion

        public UsbWireLessProtocol() { }

        #region Public Functions

        /// <summary>
        /// Process an incoming byte array through the decode chain and emits a message if possible
        /// </summary>
        /// <param name="rawData">the byte array that is received</param>
        public void DecodeRaw(byte[] rawData)
        {
            try
            {
                IDeviceMessage msg;
                // Either step may throw; the catch below turns that into a log line, and no event
                // is raised.
                msg = layer2.decode(new layer1(rawData));
                if (msg != null)
                {
                    if (OnMessageRecieved != null)
                    {
                        OnMessageRecieved(this, msg);
                    }
                }
            }
            catch (Exception ex) { DebugTools.ConsoleLog(ex.Message); }
        }
        #endregion        

        #region Message layers
        /*
         * structure of usb wireless protocol messages:
         * first we get the raw bytes: Layer1,
         * Layer1 processes the bytes into IDs, length and the raw content that is carried by the message: Layer2,
         * Layer2 processes the content into meaningfull C# objects: Layer3,
         */

        private class layer1
        {
            public byte MsgId { get; private set; }
            public uint Uid { get; private set; }
            public SupportedProperties Property { get; private set; }
            public byte[] Data { get; private set; }

            /// <summary>
            /// Header layout: offset 3 is the message id, 5 the payload length, 6 the uid and 8 the
            /// property, with the payload starting at 9.
            /// </summary>
            public layer1(byte[] msg)
            {
                // Ten bytes covers the header through offset 8 plus one payload byte.
                if (msg.Length < 10)
                {
                    DebugTools.ConsoleLog("Message too short: " + BitConverter.ToString(msg));
                    throw new Exception("l1: message too short");
                }

                MsgId = msg[3];
                byte len = msg[5];
                // Taken from a single byte, so Uid is always 0 to 255.
                Uid = msg[6];
                // The cast does not check the enum; an unlisted value matches no case in layer2
                // and yields null without a log line.
                Property = (SupportedProperties)msg[8];
                Data = new byte[len];
                // If len exceeds the bytes after offset 9, this throws. For example, a 10-byte
                // message with msg[5] = 4 has only 1 payload byte, and DecodeRaw catches the
                // exception.
                Array.Copy(msg, 9, Data, 0, len);
            }
        }

        private static class layer2
        {
            public static IDeviceMessage decode(layer1 msg)
            {
                IDeviceMessage imsg = null;

                switch (msg.Property)
                {              
                    case SupportedProperties.Calibration:
                        // Calibration and both position messages are tagged as Sensor devices;
                        // CurrentAndFrequency is tagged as Source.
                        imsg = new Calibration(msg.MsgId, new DeviceInfo(Models.DeviceData.DeviceType.Sensor, msg.Uid), msg.Data);
                        break;
                    case SupportedProperties.CurrentAndFrequency:
                        imsg = new CurrentAndFrequency(msg.MsgId, new DeviceInfo(Models.DeviceData.DeviceType.Source, msg.Uid), msg.Data);
                        break;
                    case SupportedProperties.PositionXYZMat:
                        imsg = new PositionXYZMat(msg.MsgId, new DeviceInfo(Models.DeviceData.DeviceType.Sensor, msg.Uid), msg.Data);
                        break;
                    case SupportedProperties.PositionQuaternion:
                        imsg = new PositionQuaternion(msg.MsgId, new DeviceInfo(Models.DeviceData.DeviceType.Sensor, msg.Uid), msg.Data);
                        break;
                    // Known properties that have no message class yet are only logged.
                    case SupportedProperties.Radiomsg:
                    case SupportedProperties.EmfControl:
                    case SupportedProperties.EmfStatus:
                    case SupportedProperties.ClipperControl:
                    case SupportedProperties.ClipperStatus:
                    case SupportedProperties.PositionXYZ:
                    case SupportedProperties.XTalkCalibration:
                        DebugTools.ConsoleLog("Not yet implemented message: " + msg.Property.ToString());
                        break;
                }
                // Null here means DecodeRaw raises no event.
                return imsg;
            }
        }
        #endregion
    }
}
