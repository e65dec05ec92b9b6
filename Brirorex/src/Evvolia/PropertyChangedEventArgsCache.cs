/*
 * Each instance is built once, when the class is first used, and is then passed by reference to
 * every RaisePropertyChanged call for that name. One object can serve every sender because it
 * carries nothing but its read-only PropertyName. A binding updates only when that string matches
 * the public property name exactly, so renaming a property means renaming its string here too.
 */
using System.ComponentModel;

namespace Evvolia
{
    /// <summary>
    /// Cached change arguments, one per property name that the view models and CalibrationData
    /// raise, so a setter does not allocate a new PropertyChangedEventArgs each time.
    /// </summary>
    internal static class PropertyChangedEventArgsCache
    {
        public static readonly PropertyChangedEventArgs AdminMode = new PropertyChangedEventArgs("AdminMode");
        public static readonly PropertyChangedEventArgs CalibrationJigVm = new PropertyChangedEventArgs("CalibrationJigVm");
        public static readonly PropertyChangedEventArgs CalibrationMessage = new PropertyChangedEventArgs("CalibrationMessage");
        public static readonly PropertyChangedEventArgs CalibrationVm = new PropertyChangedEventArgs("CalibrationVm");
        public static readonly PropertyChangedEventArgs DevicesVm = new PropertyChangedEventArgs("DevicesVm");
        /// <summary>
        /// The FullLogFilePath setter in LogViewModel raises this one last, after LogFileName and
        /// LogFileFolder.
        /// </summary>
        public static readonly PropertyChangedEventArgs FullLogFilePath = new PropertyChangedEventArgs("FullLogFilePath");
        public static readonly PropertyChangedEventArgs GrblVm = new PropertyChangedEventArgs("GrblVm");
        public static readonly PropertyChangedEventArgs IoVm = new PropertyChangedEventArgs("IoVm");
        public static readonly PropertyChangedEventArgs JigData = new PropertyChangedEventArgs("JigData");
        /// <summary>
        /// LogViewModel raises this once per logged entry and when a new log resets the count to 0;
        /// setting a count that is already 0 raises nothing.
        /// </summary>
        public static readonly PropertyChangedEventArgs LogCount = new PropertyChangedEventArgs("LogCount");
        public static readonly PropertyChangedEventArgs LogEnabled_CalibrationData = new PropertyChangedEventArgs("LogEnabled_CalibrationData");
        public static readonly PropertyChangedEventArgs LogEnabled_CalibrationUnpaired = new PropertyChangedEventArgs("LogEnabled_CalibrationUnpaired");
        public static readonly PropertyChangedEventArgs LogEnabled_CurrentAndFrequency = new PropertyChangedEventArgs("LogEnabled_CurrentAndFrequency");
        public static readonly PropertyChangedEventArgs LogEnabled_PositionQuaternion = new PropertyChangedEventArgs("LogEnabled_PositionQuaternion");
        public static readonly PropertyChangedEventArgs LogEnabled_PositionXYZMat = new PropertyChangedEventArgs("LogEnabled_PositionXYZMat");
        public static readonly PropertyChangedEventArgs LogEnabled_PositionXYZRPY = new PropertyChangedEventArgs("LogEnabled_PositionXYZRPY");
        public static readonly PropertyChangedEventArgs LogEnabled_UnknownDevices = new PropertyChangedEventArgs("LogEnabled_UnknownDevices");
        public static readonly PropertyChangedEventArgs LogEnabled_UnknownMessages = new PropertyChangedEventArgs("LogEnabled_UnknownMessages");
        public static readonly PropertyChangedEventArgs LogEnabled_ValidationData = new PropertyChangedEventArgs("LogEnabled_ValidationData");
        /// <summary>
        /// Raised from the FullLogFilePath setter, since LogFileFolder has no setter and is
        /// computed from that path; the open-folder command's CanExecute also reads it.
        /// </summary>
        public static readonly PropertyChangedEventArgs LogFileFolder = new PropertyChangedEventArgs("LogFileFolder");
        public static readonly PropertyChangedEventArgs LogFileName = new PropertyChangedEventArgs("LogFileName");
        /// <summary>
        /// LogViewModel copies LogLevel into the logger only when a log starts, so a change raised
        /// here reaches the screen but not a log already running.
        /// </summary>
        public static readonly PropertyChangedEventArgs LogLevel = new PropertyChangedEventArgs("LogLevel");
        public static readonly PropertyChangedEventArgs LogVm = new PropertyChangedEventArgs("LogVm");
        public static readonly PropertyChangedEventArgs ValidationVm = new PropertyChangedEventArgs("ValidationVm");
    }
}
