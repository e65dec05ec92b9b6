/*
 * Position message that adds a battery level to the base position data. It is built either from a
 * quaternion and a translation vector, or from three translation components and three Euler angles
 * that TransformConverters turns into a quaternion. ToCsv writes a tag, a battery label and its
 * value, and then the base position columns at Mini detail.
 */
using Brirorex.Helpers;
using Brirorex.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Brirorex.Models
{
    public class PositionXYZRPY : PositionMessage, IDeviceMessage, ICsvLogAble
    {
        private double _batteryStatus;
        public double BatteryStatus
        {
            get => this._batteryStatus;
            set
            {
                if (this._batteryStatus == value)
                {
                    return;
                }
                this._batteryStatus = value;
                this.NotifyOfPropertyChange(() => this.BatteryStatus);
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

        public PositionXYZRPY() : base()
        {

        }

        public PositionXYZRPY(Models.DeviceData.DeviceInfo from, Quaternion rotation, Vector3D transform, double batteryStatus) : base(from, rotation, transform)
        {
            this.BatteryStatus = batteryStatus;
        }

        /// <summary>
        /// The base is given 0 as its first argument. The angle units and axis order are whatever
        /// EulerToQuaternion expects, and Rotation and Translate are set after the base constructor
        /// has run.
        /// </summary>
        public PositionXYZRPY(Models.DeviceData.DeviceInfo from, double translateX, double translateY, double translateZ, double rotationX, double rotationY, double rotationZ, double BatteryStatus) : base(0, from)
        {
            this.Rotation = TransformConverters.EulerToQuaternion(rotationX, rotationY, rotationZ);
            this.Translate = new Vector3D(translateX, translateY, translateZ);
            this.BatteryStatus = BatteryStatus;
        }

        public override string ToString()
        {
            return this.From.ToString() + $": XYZRPY";
        }

        /// <summary>
        /// The output does not depend on Level: the base columns are always requested at Mini. The
        /// battery value has no format string, so 0.5 is written as "0.5" in the invariant culture.
        /// </summary>
        public override IEnumerable<String> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level = CsvDetailLevel.Mini)
        {
            List<string> csvEntries = new List<string>();
            csvEntries.Add("XYZRPY");
            csvEntries.Add("Battery");
            csvEntries.Add($"{this.BatteryStatus.ToString(FormatCulture)}");
            csvEntries.AddRange(base.ToCsv(FormatCulture, CsvDetailLevel.Mini));
            return csvEntries;
        }
    }
}
