using Brirorex.Controls;
using Brirorex.Helpers;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace Brirorex.Models.DeviceData
{
    /// <summary>
    /// Interface for the Device3d class
    /// </summary>
    public interface IDevice3D
    {

        /// <summary>
        /// Raised when the device is judged inactive; the shown contract does not say which member
        /// raises it, so handlers should not assume it comes from TimeoutTimer.
        /// </summary>
        event EventHandler OnTimeOut;

        /// <summary>
        /// Unique Identifier of the device
        /// </summary>
        UInt32 Uid { get; set; }

        /// <summary>
        /// Source identifier kept apart from Uid, so two devices may share one without clashing on
        /// identity.
        /// </summary>
        byte SourceID { get; set; }

        /// <summary>
        /// Serial number of the USB link the device talks through.
        /// </summary>
        string USBCommSerialNumber { get; set; }

        /// <summary>
        /// Identifier of 3d model
        /// </summary>
        string ModelTheme { get; set; }
        /// <summary>
        /// Kept together with ModelTheme, which names the 3D model, so both describe what Model
        /// shows.
        /// </summary>
        ModelType ModelType { get; set; }

        /// <summary>
        /// Transformation of the base model 3D, saved for visual update of model
        /// </summary>
        Transform3DCollection InitialTransform { get; set; }

        /// <summary>
        /// Rotation of 3d model
        /// </summary>
        Quaternion Rotation { get; set; }

        /// <summary>
        /// Translation of 3d model
        /// </summary>
        Vector3D Translate { get; set; }

        /// <summary>
        /// 3D Model
        /// </summary>
        Model3D Model { get; set; }

        /// <summary>
        /// Icon shown for the device outside the 3D view.
        /// </summary>
        string Icon { get; set; }

        /// <summary>
        /// Eneables this device to be recorded into log file.
        /// </summary>
        bool IncludeInLog { get; set; }
        /// <summary>
        /// Switch for drawing this device in the 3D view, independent of IncludeInLog.
        /// </summary>
        bool View3DEnabled { get; set; }

        #region Additional Propertis

        /// <summary>
        /// Timer that checks if device is active or asleep
        /// </summary>
        DispatcherTimer TimeoutTimer { get; set; }

        /// <summary>
        /// Measures packets frequency. Fires an event when packets stop arriving
        /// </summary>
        MessageCounter MessageFrequency { get; }

        /// <summary>
        /// Last battery state reported for the device.
        /// </summary>
        BatteryStatus BatteryLevel { get; set; }
        #endregion


        /// <summary>
        /// Stops the given device, and waits for the device to shut down.
        /// </summary>
        void Stop();


        /// <summary>
        /// Handles a message for the containing device
        /// </summary>
        /// <param name="message">The IDeviceMessage containing the information that the device needs for its purpose.</param>
        bool HandleMessage(IDeviceMessage message);



    }
}
