/*
 * Describes a device by a hardware uid and a DeviceType, raising PropertyChanged only when either
 * value actually changes, and serializes both through protobuf-net field tags. ToString builds a
 * display label from the type and the uid.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Brirorex.Models.DeviceData
{
    /// <summary>
    /// Representation of a device with a uid and type
    /// </summary>
    [ProtoContract]
    public class DeviceInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Tags 1 and 2 identify these fields in serialized data, so renumbering them stops stored
        /// data from matching. protobuf-net writes and fills the fields directly, so loading a
        /// device bypasses the setters and raises no change events.
        /// </summary>
        [ProtoMember(1)]
        private uint _uid;
        [ProtoMember(2)]
        private DeviceType _deviceType;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// The unique identifier of the device as hardware address
        /// </summary>
        public uint Uid
        {
            get { return _uid; }
            set
            {
                // Equal values return early, so bindings see only real changes.
                if (_uid == value)
                    return;
                _uid = value;
                OnPropertyChanged("Uid");
            }
        }

        /// <summary>
        /// The type of the device
        /// </summary>
        public DeviceType DeviceType
        {
            get { return _deviceType; }
            set
            {
                if (_deviceType == value)
                    return;
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        public DeviceInfo()
        {

        }

        public DeviceInfo(DeviceType Type, uint Uid)
        {
            DeviceType = Type;
            this.Uid = Uid;
        }

        /// <summary>
        /// Unrecognized enum values fall to the default label. For example, a Sensor with uid 42
        /// gives "Sensor [42]".
        /// </summary>
        public override string ToString()
        {
            switch (DeviceType)
            {
                case DeviceType.Sensor:
                    return "Sensor [" + _uid.ToString() + "]";

                case DeviceType.Source:
                    return "Source [" + _uid.ToString() + "]";

                case DeviceType.AnimatedSensor:
                    return "Animated sensor [" + _uid.ToString() + "]";

                case DeviceType.SimulatedSensor:
                    return "Simulated sensor [" + _uid.ToString() + "]";

                default:
                    return "Unknown type [" + _uid.ToString() + "]";
            }
        }
    }
}
