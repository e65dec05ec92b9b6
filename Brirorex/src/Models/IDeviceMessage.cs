/*
 * A device message names its sender device and a byte message id, carries a free user Context
 * object, and must be loggable as CSV lines.
 */
namespace Brirorex.Models
{
    using Brirorex.IO;
    using Brirorex.Models.DeviceData;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Media.Media3D;

    public interface IDeviceMessage : ICsvLogAble
    {
        // Device Data 
        Brirorex.Models.DeviceData.DeviceInfo From { get; set; }
        byte MsgId { get; set; }

        // UserData
        Object Context { get; set; }

    }
    
    /// <summary>
    /// Handlers receive the sending object and the message.
    /// </summary>
    public delegate void MessageRecieved_eventHandler(Object Sender, IDeviceMessage Message);
}
