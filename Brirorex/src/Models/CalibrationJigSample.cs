using Brirorex.IO;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Brirorex.Models
{
    //This file add the serialization of the calibration jig samples to output CSV
    public class CalibrationJigSample : ICsvLogAble, INotifyPropertyChanged
    {
        /// <summary>
        /// System Timestamp of the recorded data
        /// </summary>
        public DateTime Timestamp
        {
            get => this._timestamp;
            set
            {
                if (DateTime.Equals(this._timestamp, value))
                {
                    return;
                }
                this._timestamp = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Timestamp)));
            }
        }
        DateTime _timestamp;
        /// <summary>
        /// Distance from calibration jig
        /// </summary>
        public double Distance
        {
            get => this._distance;
            set
            {
                if (this._distance == value)
                {
                    return;
                }
                this._distance = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Distance)));
            }
        }
        double _distance;
        /// <summary>
        /// Angle from calibration jig
        /// </summary>
        public double Angle
        {
            get => this._angle;
            set
            {
                if (this._angle == value)
                {
                    return;
                }
                this._angle = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Angle)));
            }
        }
        double _angle;

        /// <summary>
        /// Create a sample of the calibration. note that value passed to this constructor need to be converterted
        /// to mm and deg, not calibration jig counts.
        /// </summary>
        /// <param name="distance">Measured distance</param>
        /// <param name="angle">measured angle</param>
        public CalibrationJigSample(double distance, double angle)
        {
            Timestamp = DateTime.Now;
            Distance = distance;
            Angle = angle;
        }

        /// <summary>
        /// Create sample from raw message from wired connection
        /// Raw data structure is: A: 17896 B: 36980
        /// </summary>
        /// <param name="rawMessage"></param>
        public CalibrationJigSample(string rawMessage)
        {
            var reg = new Regex("^A:([-+0-9]+)B:([-+0-9]+)");
            string[] split = reg.Split(rawMessage);
            //Preformat with 4 elemnts because of split
            if (split.Length == 4)
            {
                Timestamp = DateTime.Now;
                long da = long.Parse(split[1], CultureInfo.InvariantCulture);
                long db = long.Parse(split[2], CultureInfo.InvariantCulture);

                Distance = (da * 16.0 * 2.5) / 20000.0;
                Angle = (db * 360.0) / 20000.0;
            }
        }

        public override string ToString()
        {
            return string.Format("Time: {0} Distance: {1} Angle: {2}",
                Timestamp.ToShortTimeString(),
                Distance,
                Angle);
        }
        /// <summary>
        /// Serialize data to CSV
        /// </summary>
        /// <param name="FormatCulture"></param>
        /// <param name="Level"></param>
        /// <returns>Serialized CSV data</returns>
        public IEnumerable<String> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level)
        {
            List<String> sl = new List<String>();

            sl.Add("Jig");

            switch (Level)
            {
                case CsvDetailLevel.Mini:
                    sl.Add(Distance.ToString(FormatCulture));
                    sl.Add(Angle.ToString(FormatCulture));
                    break;
                case CsvDetailLevel.Normal:
                case CsvDetailLevel.Full:
                    sl.Add(Timestamp.ToString("yyyy-MM-dd HH:mm:ss.ffff", FormatCulture));
                    sl.Add(Distance.ToString(FormatCulture));
                    sl.Add(Angle.ToString(FormatCulture));
                    break;
            }
            return sl;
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
    }
}
