/*
 * Contracts for CSV logging and serial input: loggable objects return CSV lines for a chosen
 * culture and detail level. Serial devices expose a connection flag and an event for its changes,
 * and receivers add Start, Stop and an event carrying raw received bytes.
 */
namespace Brirorex.IO
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Disabled is declared last, so its underlying value is 3, above Full.
    /// </summary>
    public enum CsvDetailLevel { Mini,Normal, Full, Disabled }
    public delegate void ConnectionStateChanged_eventHandler(object sender, bool isConnected);
    public delegate void DataRecieved_eventHandler(object sender, byte[] data);
    
    public interface ICsvLogAble
    {
        IEnumerable<string> ToCsv(CultureInfo FormatCulture, CsvDetailLevel Level);
    }

    public interface ISerialDevice
    {
        event ConnectionStateChanged_eventHandler OnConnectionStateChanged;
        Boolean IsConnected { get; }
    }

    public interface ISerialReceiver : ISerialDevice
    {
        event DataRecieved_eventHandler OnDataRecieved;

        void Start();
        void Stop();
    }
}
