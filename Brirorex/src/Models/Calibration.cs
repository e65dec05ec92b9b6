/*
 * Device message holding one calibration sample: three magnetic field components, three coil
 * currents and the sensor channel the sample belongs to. One constructor decodes the sample from a
 * raw payload of six 4-byte floats, and another takes values that are already built. Setters skip
 * equal values and otherwise raise a change notification. ToCsv turns the message into a row of
 * text fields for logging.
 */
using Brirorex.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brirorex.Models
{
    public class Calibration : MessageBase, IDeviceMessage, ICsvLogAble
    {
        /// <summary>
        /// The values are decoded from single-precision floats but stored as doubles, so they keep
        /// float precision only.
        /// </summary>
        public class CalibrationData
        {
            public double BField_XAxis { get; set; }
            public double BField_YAxis { get; set; }
            public double BField_ZAxis { get; set; }

            public double CoilCurrent_X { get; set; }
            public double CoilCurrent_Y { get; set; }
            public double CoilCurrent_Z { get; set; }
        }




        public enum SensorChannel { X, Y, Z }



        private SensorChannel _channel;
        public SensorChannel Channel
        {
            get => this._channel;
            set
            {
                if (this._channel == value)
                {
                    return;
                }
                this._channel = value;
                this.NotifyOfPropertyChange(() => this.Channel);
            }
        }

        /// <summary>
        /// Data starts as a fresh instance so that the payload constructor can fill its fields
        /// directly.
        /// </summary>
        private CalibrationData _data = new CalibrationData();
        public CalibrationData Data
        {
            get => this._data;
            set
            {
                // CalibrationData does not override Equals, so this is a reference check: a new
                // instance with equal values still notifies. Changing fields inside Data raises no
                // notification at all.
                if (object.Equals(this._data, value))
                {
                    return;
                }
                this._data = value;
                this.NotifyOfPropertyChange(() => this.Data);
            }
        }

        private object _context;
        public object Context
        {
            get => this._context;
            set
            {
                if (object.Equals(this._context, value))
                {
                    return;
                }
                this._context = value;
                this.NotifyOfPropertyChange(() => this.Context);
            }
        }


        public Calibration() : base() { }



        /// <summary>
        /// msg must hold at least 24 bytes, and BitConverter throws if it is shorter. The floats
        /// are read in the machine's byte order: bytes 0–11 are the field components X, Y and Z,
        /// and bytes 12–23 are the coil currents, so bytes 12–15 become CoilCurrent_X.
        /// </summary>
        public Calibration(byte MsgId,
                           Models.DeviceData.DeviceInfo from,
                           byte[] msg,
                           SensorChannel sensor) : base(MsgId, from, msg)
        {
            this.Data.BField_XAxis = BitConverter.ToSingle(msg, 0);
            this.Data.BField_YAxis = BitConverter.ToSingle(msg, 4);
            this.Data.BField_ZAxis = BitConverter.ToSingle(msg, 8);

            this.Data.CoilCurrent_X = BitConverter.ToSingle(msg, 12);
            this.Data.CoilCurrent_Y = BitConverter.ToSingle(msg, 16);
            this.Data.CoilCurrent_Z = BitConverter.ToSingle(msg, 20);

            this.Channel = sensor;
        }

        /// <summary>
        /// The given data object is stored by reference, not copied, so later changes the caller
        /// makes to it show up in this message.
        /// </summary>
        public Calibration(byte MsgId, Models.DeviceData.DeviceInfo from, CalibrationData data, SensorChannel channel) : base(MsgId, from)
        {
            this.Data = data;
            this.Channel = channel;
        }

        public override string ToString()
        {
            return this.From.ToString() + $": Calibration";
        }

        /// <summary>
        /// Row layout: the tag, the sender's Uid, the channel as a number, then six values with two
        /// decimals; Full also appends the base columns. For example, BField_XAxis 1.234 gives
        /// "1.23" with the invariant culture and "1,23" with a culture that uses a decimal comma.
        /// </summary>
        public override IEnumerable<String> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level = CsvDetailLevel.Mini)
        {
            List<string> csvEntries = new List<string>();
            csvEntries.Add("Calibration");
			// As in the source rows, the Uid follows the tag.
			csvEntries.Add($"{this.From.Uid.ToString(FormatCulture)}");

			switch (Level)
            {
                case CsvDetailLevel.Disabled:
                case CsvDetailLevel.Mini:
                case CsvDetailLevel.Normal:

                    // Casting to byte writes the enum position, so X, Y and Z are logged as 0, 1
                    // and 2.
                    csvEntries.Add($"{((byte)this.Channel).ToString(FormatCulture)}");

                    csvEntries.Add($"{this.Data.BField_XAxis.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.BField_YAxis.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.BField_ZAxis.ToString("F2", FormatCulture)}");

                    csvEntries.Add($"{this.Data.CoilCurrent_X.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.CoilCurrent_Y.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.CoilCurrent_Z.ToString("F2", FormatCulture)}");
                    break;
                // The Full branch repeats the seven columns above and then adds the base columns
                // with Full detail.
                case CsvDetailLevel.Full:
                    csvEntries.Add($"{((byte)this.Channel).ToString(FormatCulture)}");

                    csvEntries.Add($"{this.Data.BField_XAxis.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.BField_YAxis.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.BField_ZAxis.ToString("F2", FormatCulture)}");

                    csvEntries.Add($"{this.Data.CoilCurrent_X.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.CoilCurrent_Y.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.Data.CoilCurrent_Z.ToString("F2", FormatCulture)}");

                    csvEntries.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Full));
                    break;
            }

            return csvEntries;
        }
    }
}
