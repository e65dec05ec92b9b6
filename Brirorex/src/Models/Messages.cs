/*
 * Holds the process-wide matrix scale that MatrixDecoder reads on every decode, plus the status
 * enums and lookup tables used to label decoded messages. The scale lives in one static field, so
 * a call to SetMatrixScaler changes how every later XYZMat payload is decoded.
 */
using System;
using System.Collections.Generic;

namespace Brirorex.Models
{
    public static class Messages
    {
        public static void SetMatrixScaler(MatrixScale scale)
        {
            _scale = scale;
        }

        public static MatrixScale GetMatrixScaler()
        {
            return _scale;
        }

        public enum MatrixScale
        {
            x1 = 0, x10
        }

        /// <summary>
        /// Defaults to x10, so translation values are divided by 10 until x1 is set; a raw X of
        /// 1234 decodes to 123.4, while x1 gives 1234.
        /// </summary>
        private static MatrixScale _scale = MatrixScale.x10;
        /// <summary>
        /// PositionQuaternion casts the two low status bits to this enum, so each 2-bit value from
        /// 0 to 3 has a name.
        /// </summary>
        public enum BatteryStatus
        {
            Full = 0,
            Ok = 1,
            Low = 2,
            Critical = 3,
        }
        /// <summary>
        /// Status bits 4-6 can also give 7, which has no member here, so BFieldStatusToString
        /// returns Unknown for it.
        /// </summary>
        public enum BFieldStatus
        {
            OkAndCalibrated = 0,
            OkCalibrationPosition = 1,
            OkNotCalibrated = 2,
            TooLow = 3,
            TooHigh = 4,
            SourceError = 5,
            SensorError = 6
        }
        public static string BFieldStatusToString(BFieldStatus status)
        {
            switch (status)
            {

                case BFieldStatus.OkAndCalibrated:
                    return "Ok and Calibrated";
                case BFieldStatus.OkCalibrationPosition:
                    return "In Calibration Position";
                case BFieldStatus.OkNotCalibrated:
                    return "Not Calibrated";
                case BFieldStatus.TooLow:
                    return "B-field too low";
                case BFieldStatus.TooHigh:
                    return "B-field too high";
                case BFieldStatus.SourceError:
                    return "Source Error";
                case BFieldStatus.SensorError:
                    return "Sensor Error";
                default:
                    return "Unknown";
            }
        }
        public enum MessageType
        {
            PositionQuaternion,
            CurrentAndFrequency,
            Calibration,
            PositionXYZRPY
        }
        /// <summary>
        /// PositionXYZMat has no entry, so looking it up with the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<Type, MessageType> DictTypeToEnumeration = new Dictionary<Type, MessageType>() {
            {typeof(PositionQuaternion), MessageType.PositionQuaternion},
            {typeof(CurrentAndFrequency), MessageType.CurrentAndFrequency},
            {typeof(Calibration),MessageType.Calibration},
            {typeof(PositionXYZRPY),MessageType.PositionXYZRPY},
        };
        public static readonly Dictionary<MessageType, string> DictEnumToString = new Dictionary<MessageType, string>() {
            {MessageType.PositionQuaternion, "Position Quaternion"},
            {MessageType.CurrentAndFrequency, "Current and frequency"},
            {MessageType.Calibration,"Calibration"},
            {MessageType.PositionXYZRPY,"Position XYZRPY"},
        };
    }
}
