using Brirorex.Helpers;
using Brirorex.IO;
using Brirorex.Models.DeviceData;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using static Brirorex.Models.Messages;

namespace Brirorex.Models
{
    //This is the base for all data packages being parced from serial interface
    public abstract class MessageBase : ICsvLogAble, INotifyPropertyChanged
    {
        public DeviceInfo From
        {
            get => _from;
            set
            {
                if (object.Equals(_from, value))
                {
                    return;
                }
                _from = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(From)));
            }
        }
        DeviceInfo _from = new DeviceInfo();
        public byte[] RawMessage
        {
            get => _rawMessage;
            set
            {
                if (object.Equals(_rawMessage, value))
                {
                    return;
                }
                _rawMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RawMessage)));
            }
        }
        byte[] _rawMessage;
        public byte MsgId
        {
            get => _msgId;
            set
            {
                if (_msgId == value)
                {
                    return;
                }
                _msgId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MsgId)));
            }
        }
        byte _msgId;

        public MessageBase()
        {
        }

        public MessageBase(byte MsgId, DeviceInfo from, byte[] msg = null)
        {
            From = from;
            RawMessage = msg;
            this.MsgId = MsgId;
        }

        public virtual IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
        {
            return new List<string>() { "UID", From.Uid.ToString(), "MsgID", MsgId.ToString() };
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

        /// <summary>
        /// Raises PropertyChanged for the member that the expression names, as in
        /// NotifyOfPropertyChange(() => this.Channel).
        /// </summary>
        protected void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }

    //This is the base that all position massages are build upon.
    public abstract class PositionMessage : MessageBase
    {
        public Quaternion Rotation
        {
            get => _rotation;
            set
            {
                if (global::System.Windows.Media.Media3D.Quaternion.Equals(_rotation, value))
                {
                    return;
                }
                _rotation = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Rotation)));
            }
        }
        Quaternion _rotation;
        public Vector3D Translate
        {
            get => _translate;
            set
            {
                if (global::System.Windows.Media.Media3D.Vector3D.Equals(_translate, value))
                {
                    return;
                }
                _translate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Translate)));
            }
        }
        Vector3D _translate;
        public PositionMessage()
        {
        }

        public PositionMessage(byte MsgId, DeviceInfo from, byte[] msg = null) : base(MsgId, from, msg)
        {
        }

        public PositionMessage(DeviceInfo from, Quaternion rotation, Vector3D transform) : base(0, from)
        {
            Rotation = rotation;
            Translate = transform;
        }

        public override IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
        {
            List<String> sl = new List<String>();
            switch (Level)
            {
                case CsvDetailLevel.Full:
                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Full));
                    break;
                default:
                    break;
            }

            return sl;
        }
    }

    //This is one type of posotion message. This includes rotation and some details about the system
    public class PositionQuaternion : PositionMessage, IDeviceMessage, ICsvLogAble
    {
        public byte StatusBitfield
        {
            get => _statusBitfield;
            set
            {
                if (_statusBitfield == value)
                {
                    return;
                }
                _statusBitfield = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryStatus)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryIsCharging)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SourceRFConnected)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BFieldStatus)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ButtonPressedStatus)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StatusBitfield)));
            }
        }
        byte _statusBitfield;
        public byte SampleIndex
        {
            get => _sampleIndex;
            set
            {
                if (_sampleIndex == value)
                {
                    return;
                }
                _sampleIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SampleIndex)));
            }
        }
        byte _sampleIndex;
        public byte SourceID
        {
            get => _sourceId;
            set
            {
                if (_sourceId == value)
                {
                    return;
                }
                _sourceId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SourceID)));
            }
        }
        byte _sourceId;
        public BatteryStatus BatteryStatus => (BatteryStatus)(StatusBitfield & 0b00000011);
        public bool BatteryIsCharging
        {
            get
            {
                if ((StatusBitfield & 0b00000100) > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public bool SourceRFConnected
        {
            get
            {
                if ((StatusBitfield & 0b00001000) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public BFieldStatus BFieldStatus => (BFieldStatus)((StatusBitfield & 0b01110000) >> 4);

        public bool ButtonPressedStatus
        {
            get
            {
                if ((StatusBitfield & 0b10000000) > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public object Context
        {
            get => _context;
            set
            {
                if (object.Equals(_context, value))
                {
                    return;
                }
                _context = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Context)));
            }
        }
        object _context;
        public PositionQuaternion()
        {
        }

        public PositionQuaternion(byte MsgId, DeviceInfo from, Quaternion rotation, Vector3D translate, byte status, byte sourceId) : base(MsgId, from)
        {
            Rotation = rotation;
            Translate = translate;
            StatusBitfield = status;
            SourceID = sourceId;
        }

        public override string ToString()
        {
            return From.ToString() + ": Quaternion";
        }
        public override IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
        {
            List<String> sl = new List<String>();

            sl.Add("Quaternion");
            sl.Add("Status");
            sl.Add(StatusBitfield.ToString(FormatCulture));
            switch (Level)
            {
                case CsvDetailLevel.Mini:
                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Mini));
                    sl.Add("SampleIndex");
                    sl.Add(SampleIndex.ToString(FormatCulture));
                    break;
                case CsvDetailLevel.Normal:
                    sl.Add("Quaternion");
                    sl.Add(Translate.X.ToString("F2", FormatCulture));
                    sl.Add(Translate.Y.ToString("F2", FormatCulture));
                    sl.Add(Translate.Z.ToString("F2", FormatCulture));
                    sl.Add(Rotation.X.ToString("F6", FormatCulture));
                    sl.Add(Rotation.Y.ToString("F6", FormatCulture));
                    sl.Add(Rotation.Z.ToString("F6", FormatCulture));
                    sl.Add(Rotation.W.ToString("F6", FormatCulture));
                    sl.Add("SampleIndex");
                    sl.Add(SampleIndex.ToString(FormatCulture));

                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Normal));

                    break;
                case CsvDetailLevel.Full:
                    sl.Add("Quaternion");
                    sl.Add(Translate.X.ToString("F2", FormatCulture));
                    sl.Add(Translate.Y.ToString("F2", FormatCulture));
                    sl.Add(Translate.Z.ToString("F2", FormatCulture));
                    sl.Add(Rotation.X.ToString("F6", FormatCulture));
                    sl.Add(Rotation.Y.ToString("F6", FormatCulture));
                    sl.Add(Rotation.Z.ToString("F6", FormatCulture));
                    sl.Add(Rotation.W.ToString("F6", FormatCulture));
                    sl.Add("SampleIndex");
                    sl.Add(SampleIndex.ToString(FormatCulture));


                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Full));
                    break;
            }
            sl.Add("Source");
            sl.Add(SourceID.ToString());
            return sl;
        }

    }

    //This is the second type of position message, just focusing on position
    public class PositionXYZMat : PositionMessage, IDeviceMessage, ICsvLogAble
    {
        public MatrixDecoder Matrix
        {
            get => _matrix;
            protected set
            {
                if (object.Equals(_matrix, value))
                {
                    return;
                }
                _matrix = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Matrix)));
            }
        }
        MatrixDecoder _matrix;

        public double BatteryStatus
        {
            get => _batteryStatus; set
            {
                if (_batteryStatus == value)
                {
                    return;
                }
                _batteryStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryStatus)));
            }
        }
        double _batteryStatus;
        public object Context
        {
            get => _context;
            set
            {
                if (object.Equals(_context, value))
                {
                    return;
                }
                _context = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Context)));
            }
        }
        object _context;
        public PositionXYZMat()
        {
        }

        public PositionXYZMat(byte MsgId, DeviceInfo from, byte[] msg) : base(MsgId, from, msg)
        {
            Matrix = new MatrixDecoder(msg);
            Rotation = TransformConverters.ToQuaternion(Matrix.M11, Matrix.M12, Matrix.M13,
                Matrix.M21, Matrix.M22, Matrix.M23,
                Matrix.M31, Matrix.M32, Matrix.M33);
            Translate = new Vector3D(Matrix.X, Matrix.Y, Matrix.Z);
            BatteryStatus = Matrix.BatteryStatus;
        }

        public override string ToString()
        {
            return From.ToString() + ": XYZMat";
        }

        public override IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
        {
            List<String> sl = new List<String>();

            sl.Add("XYZMat");
            sl.Add("Battery");
            sl.Add(BatteryStatus.ToString(FormatCulture));

            switch (Level)
            {
                case CsvDetailLevel.Mini:
                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Mini));
                    break;
                case CsvDetailLevel.Normal:
                    sl.AddRange(Matrix.ToCsvPayload(FormatCulture));
                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Normal));
                    break;
                case CsvDetailLevel.Full:
                    sl.AddRange(Matrix.ToCsvPayload(FormatCulture));
                    sl.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Full));

                    break;
            }
            return sl;
        }

        public class MatrixDecoder
        {
            public MatrixDecoder(byte[] msg)
            {
                switch (Messages.GetMatrixScaler())
                {
                    case Messages.MatrixScale.x1:
                        X = BitConverter.ToInt16(msg, 0) / 1f;
                        Y = BitConverter.ToInt16(msg, 2) / 1f;
                        Z = BitConverter.ToInt16(msg, 4) / 1f;
                        M11 = BitConverter.ToInt16(msg, 6) / 10000f;
                        M12 = BitConverter.ToInt16(msg, 8) / 10000f;
                        M13 = BitConverter.ToInt16(msg, 10) / 10000f;
                        M21 = BitConverter.ToInt16(msg, 12) / 10000f;
                        M22 = BitConverter.ToInt16(msg, 14) / 10000f;
                        M23 = BitConverter.ToInt16(msg, 16) / 10000f;
                        M31 = BitConverter.ToInt16(msg, 18) / 10000f;
                        M32 = BitConverter.ToInt16(msg, 20) / 10000f;
                        M33 = BitConverter.ToInt16(msg, 22) / 10000f;
                        BatteryStatus = msg[24];
                        break;
                    case Messages.MatrixScale.x10:
                        X = BitConverter.ToInt16(msg, 0) / 10f;
                        Y = BitConverter.ToInt16(msg, 2) / 10f;
                        Z = BitConverter.ToInt16(msg, 4) / 10f;
                        M11 = BitConverter.ToInt16(msg, 6) / 10000f;
                        M12 = BitConverter.ToInt16(msg, 8) / 10000f;
                        M13 = BitConverter.ToInt16(msg, 10) / 10000f;
                        M21 = BitConverter.ToInt16(msg, 12) / 10000f;
                        M22 = BitConverter.ToInt16(msg, 14) / 10000f;
                        M23 = BitConverter.ToInt16(msg, 16) / 10000f;
                        M31 = BitConverter.ToInt16(msg, 18) / 10000f;
                        M32 = BitConverter.ToInt16(msg, 20) / 10000f;
                        M33 = BitConverter.ToInt16(msg, 22) / 10000f;
                        BatteryStatus = msg[24];
                        break;
                    default:
                        throw new NotSupportedException("Unsupported matrix scale");
                }
            }

            public float X, Y, Z;
            public float M11, M12, M13, M21, M22, M23, M31, M32, M33;
            public float BatteryStatus;

            public IEnumerable<string> ToCsvPayload(CultureInfo FormatCulture)
            {
                string[] sl = { "Matrix",X.ToString(FormatCulture), Y.ToString(FormatCulture), Z.ToString(FormatCulture), M11.ToString(FormatCulture), M12.ToString(FormatCulture), M13.ToString(FormatCulture),
                            M21.ToString(FormatCulture), M22.ToString(FormatCulture), M23.ToString(FormatCulture), M31.ToString(FormatCulture), M32.ToString(FormatCulture), M33.ToString(FormatCulture) };

                return new List<String>(sl);
            }
        }
    }
}
