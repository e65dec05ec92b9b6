/*
 * Holds two types. StandardDeviation keeps a running sample standard deviation with a
 * Welford-style update, so measurements can be added, removed or replaced without storing them.
 * ValidationData pairs a calibration jig sample with a quaternion position message and logs both
 * as one CSV row, each part at Full detail.
 */
using Brirorex.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Brirorex.Models
{
    internal class StandardDeviation
    {
        /// <summary>
        /// Running sum of squared deviations from the mean; Get divides it by count - 1.
        /// </summary>
        private double squaredDeviationSum;

        private int count;

        private double mean;

        private double previousMean;

        /// <summary>
        /// The first measurement only sets the mean. For example, adding 2 and then 4 gives count
        /// 2, mean 3 and a sum of (4 - 2) * (4 - 3) = 2.
        /// </summary>
        public void AddMeasurement(double measurement)
        {
            if (this.count == 0)
            {
                this.count = 1;
                this.mean = measurement;
                return;
            }
            this.count++;
            this.previousMean = this.mean;
            this.mean += (measurement - this.mean) / this.count;
            this.squaredDeviationSum += (measurement - this.previousMean) * (measurement - this.mean);
        }

        /// <summary>
        /// Sample standard deviation over count - 1. For {2, 4}: sqrt(2 / 1) ≈ 1.414. With one
        /// measurement the sum is 0 and the result is NaN (0 / 0).
        /// </summary>
        public double Get()
        {
            return Math.Sqrt(this.squaredDeviationSum / (this.count - 1));
        }

        /// <summary>
        /// Swaps a previously added value for a new one while the count stays the same, and needs
        /// at least two measurements because it divides by count - 1. Trace for {2, 4}, replacing 4
        /// with 6: difference 2, old deviation 1, new deviation 3, mean 4, updated deviation 2, sum
        /// = 2 - 2 * (1 - 6) - 4 = 8, which matches {2, 6}.
        /// </summary>
        public void Replace(double toReplace, double replaceWith)
        {
            double difference = replaceWith - toReplace;
            double oldDeviation = toReplace - this.mean;
            double newDeviation = replaceWith - this.mean;
            this.mean += difference / this.count;
            double newDeviationUpdated = replaceWith - this.mean;
            int countMinusOne = this.count - 1;
            this.squaredDeviationSum = this.squaredDeviationSum - (double)this.count / countMinusOne * (oldDeviation * oldDeviation - newDeviation * newDeviationUpdated) - difference * newDeviationUpdated / countMinusOne;
        }

        /// <summary>
        /// Reverses AddMeasurement for a value that was added before, and needs at least two
        /// measurements because it divides by count - 1. For {2, 4}, removing 4 gives a previous
        /// mean of (2 * 3 - 4) / 1 = 2, a sum of 2 - (4 - 3) * (4 - 2) = 0, and count 1.
        /// </summary>
        public void RemoveMeasurement(double measurement)
        {
            this.previousMean = (this.count * this.mean - measurement) / (this.count - 1);
            this.squaredDeviationSum -= (measurement - this.mean) * (measurement - this.previousMean);
            this.mean = this.previousMean;
            this.count--;
        }

        /// <summary>
        /// After this call the next AddMeasurement takes the first-measurement path again.
        /// </summary>
        public void Reset()
        {
            this.squaredDeviationSum = 0.0;
            this.count = 0;
            this.mean = 0.0;
            this.previousMean = 0.0;
        }
    }

    public class ValidationData : ICsvLogAble, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        private CalibrationJigSample _JigData;
        public CalibrationJigSample JigData
        {
            get => this._JigData;
            set
            {
                if (object.Equals(this._JigData, value))
                {
                    return;
                }
                this._JigData = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(JigData)));
            }
        }

        private PositionQuaternion _PositionMessage;
        public PositionQuaternion PositionMessage
        {
            get => this._PositionMessage;
            set
            {
                if (object.Equals(this._PositionMessage, value))
                {
                    return;
                }
                this._PositionMessage = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(PositionMessage)));
            }
        }

        public ValidationData(CalibrationJigSample JigData, PositionQuaternion PositionMessage)
        {
            this.JigData = JigData;
            this.PositionMessage = PositionMessage;
        }

        /// <summary>
        /// The row is the tag Validation, then the jig sample's columns, then the position
        /// message's columns, both at Full regardless of Level. Both parts must be set, because
        /// each one's ToCsv is called.
        /// </summary>
        public IEnumerable<String> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level = CsvDetailLevel.Mini)
        {
            List<string> retVal = new List<string>();
            retVal.Add("Validation");
            retVal.AddRange(this.JigData.ToCsv(FormatCulture, CsvDetailLevel.Full));
            retVal.AddRange(this.PositionMessage.ToCsv(FormatCulture, CsvDetailLevel.Full));
            return retVal;
        }
    }
}
