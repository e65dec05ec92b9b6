namespace Brirorex.Models.DeviceData
{
    using System.Runtime.CompilerServices;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Two device classifications whose numeric values do not line up; for example,
    /// DeviceType.Sensor is 0 but ModelType.sensor is 1.
    /// </summary>
    public enum DeviceType { Sensor, Source, AnimatedSensor, SimulatedSensor }
    public enum ModelType { source, sensor,virtualSensor, animatedSensor }
}
