/*
 * Device message carrying one current and one frequency reading for each of the axes X, Y and Z,
 * all stored as floats. It is built either by decoding a 24-byte payload of six floats or from six
 * values given directly. Each setter ignores a value equal to the stored one and otherwise raises
 * a change notification. ToCsv renders a tag, the sender's Uid and the six readings with two
 * decimals, and adds the base columns at Full detail.
 */
using Brirorex.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brirorex.Models
{
    public class CurrentAndFrequency : MessageBase, IDeviceMessage, ICsvLogAble
    {
        private float _xCurrent;
        public float XCurrent
        {
            get => this._xCurrent;
            set
            {
                // Float == is false for NaN against NaN, so assigning NaN notifies every time,
                // even when NaN is already stored. The other five setters behave the same way.
                if (this._xCurrent == value)
                {
                    return;
                }
                this._xCurrent = value;
                this.NotifyOfPropertyChange(() => this.XCurrent);
            }
        }

        private float _yCurrent;
        public float YCurrent
        {
            get => this._yCurrent;
            set
            {
                if (this._yCurrent == value)
                {
                    return;
                }
                this._yCurrent = value;
                this.NotifyOfPropertyChange(() => this.YCurrent);
            }
        }

        private float _zCurrent;
        public float ZCurrent
        {
            get => this._zCurrent;
            set
            {
                if (this._zCurrent == value)
                {
                    return;
                }
                this._zCurrent = value;
                this.NotifyOfPropertyChange(() => this.ZCurrent);
            }
        }

        private float _xFrequency;
        public float XFrequency
        {
            get => this._xFrequency;
            set
            {
                if (this._xFrequency == value)
                {
                    return;
                }
                this._xFrequency = value;
                this.NotifyOfPropertyChange(() => this.XFrequency);
            }
        }

        private float _yFrequency;
        public float YFrequency
        {
            get => this._yFrequency;
            set
            {
                if (this._yFrequency == value)
                {
                    return;
                }
                this._yFrequency = value;
                this.NotifyOfPropertyChange(() => this.YFrequency);
            }
        }

        private float _zFrequency;
        public float ZFrequency
        {
            get => this._zFrequency;
            set
            {
                if (this._zFrequency == value)
                {
                    return;
                }
                this._zFrequency = value;
                this.NotifyOfPropertyChange(() => this.ZFrequency);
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

        /// <summary>
        /// All six readings start at 0 and Context at null.
        /// </summary>
        public CurrentAndFrequency() : base() { }

        /// <summary>
        /// Payload layout in machine byte order: the currents for X, Y and Z at offsets 0, 4 and 8,
        /// then the frequencies at 12, 16 and 20. msg needs at least 24 bytes, and BitConverter
        /// throws on a shorter array.
        /// </summary>
        public CurrentAndFrequency(byte MsgId, Models.DeviceData.DeviceInfo from, byte[] msg) : base(MsgId, from, msg)
        {
            XCurrent = BitConverter.ToSingle(msg, 0);
            YCurrent = BitConverter.ToSingle(msg, 4);
            ZCurrent = BitConverter.ToSingle(msg, 8);

            XFrequency = BitConverter.ToSingle(msg, 12);
            YFrequency = BitConverter.ToSingle(msg, 16);
            ZFrequency = BitConverter.ToSingle(msg, 20);
        }

        /// <summary>
        /// Values that equal the default 0 skip their notification, because the setters compare
        /// against the untouched fields.
        /// </summary>
        public CurrentAndFrequency(byte MsgId, Models.DeviceData.DeviceInfo from, float xCurrent, float yCurrent, float zCurrent, float xFrequency, float yFrequency, float zFrequency) : base(MsgId, from)
        {
            this.XCurrent = xCurrent;
            this.YCurrent = yCurrent;
            this.ZCurrent = zCurrent;
            this.XFrequency = xFrequency;
            this.YFrequency = yFrequency;
            this.ZFrequency = zFrequency;
        }

        public override string ToString()
        {
            return this.From.ToString() + $": CurrentAndFrequency";
        }

        /// <summary>
        /// The row starts with the tag SourceInfo and the sender's Uid, in that order, before any
        /// reading.
        /// </summary>
        public override IEnumerable<String> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level = CsvDetailLevel.Mini)
        {
            List<string> csvEntries = new List<string>();

            csvEntries.Add("SourceInfo");
            csvEntries.Add($"{this.From.Uid.ToString(FormatCulture)}");

            // Disabled, Mini and Normal write the same six columns; only Full adds the base columns
            // after them.
            switch (Level)
            {
                case CsvDetailLevel.Disabled:
                case CsvDetailLevel.Mini:
                case CsvDetailLevel.Normal:
                    // "F2" rounds to two decimals and FormatCulture picks the decimal separator,
                    // so 3.14159f becomes "3.14" and 2.5f becomes "2.50".
                    csvEntries.Add($"{this.XCurrent.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.YCurrent.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.ZCurrent.ToString("F2", FormatCulture)}");

                    csvEntries.Add($"{this.XFrequency.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.YFrequency.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.ZFrequency.ToString("F2", FormatCulture)}");
                    break;
                case CsvDetailLevel.Full:
                    csvEntries.Add($"{this.XCurrent.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.YCurrent.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.ZCurrent.ToString("F2", FormatCulture)}");

                    csvEntries.Add($"{this.XFrequency.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.YFrequency.ToString("F2", FormatCulture)}");
                    csvEntries.Add($"{this.ZFrequency.ToString("F2", FormatCulture)}");

                    // The base columns come after the six readings, so in Full rows the readings
                    // keep the same positions as in shorter rows.
                    csvEntries.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Full));
                    break;
            }
            return csvEntries;
        }
    }
}
