using System;
using lib_GardazoProt_SW.NET.Types;

namespace lib_GardazoProt_SW.NET
{
    /// <summary>
    /// Splits one report received from the dongle into its header and payload and raises one
    /// event for it. Report layout, counted after the report ID: byte 3 packet number, byte 5
    /// payload length, byte 6 source uid, byte 8 payload type, payload from byte 9.
    /// </summary>
    public class GardazoProt
    {
        private const int PacketNumberIndex = 3;
        private const int PayloadLengthIndex = 5;
        private const int SourceIndex = 6;
        private const int PayloadTypeIndex = 8;
        private const int PayloadIndex = 9;

        public delegate void OnReceivedApplicationDataDelegate(Header header, byte[] payload);
        public delegate void OnReceivedApplicationDataWithContextDelegate(Header header, byte[] payload, object context);

        public event OnReceivedApplicationDataDelegate OnReceivedApplicationData;
        public event OnReceivedApplicationDataWithContextDelegate OnReceivedApplicationDataWithContext;

        /// <summary>
        /// Carries the caller's context with a frame, so that a null context still marks the
        /// with-context path.
        /// </summary>
        public class ContextCarrier
        {
            public object Context { get; }

            public ContextCarrier(object context)
            {
                Context = context;
            }
        }

        /// <param name="id">this end's id on the link; received frames are not filtered by it</param>
        public GardazoProt(int id)
        {
        }

        /// <summary>
        /// Raises OnReceivedApplicationDataWithContext for the frame, even when context is null.
        /// </summary>
        public void ParseReceivedData(byte[] data, object context)
        {
            if (TryParse(data, out Header header, out byte[] payload))
                OnReceivedApplicationDataWithContext?.Invoke(header, payload, context);
        }

        /// <summary>
        /// Raises OnReceivedApplicationData for the frame.
        /// </summary>
        public void ParseReceivedData(byte[] data)
        {
            if (TryParse(data, out Header header, out byte[] payload))
                OnReceivedApplicationData?.Invoke(header, payload);
        }

        /// <summary>
        /// A frame under 9 bytes, or whose payload length runs past the data, gives false.
        /// </summary>
        private static bool TryParse(byte[] data, out Header header, out byte[] payload)
        {
            header = new Header();
            payload = null;
            if (data.Length < PayloadIndex)
                return false;

            int length = data[PayloadLengthIndex];
            if (PayloadIndex + length > data.Length)
                return false;

            header.packetNumber = data[PacketNumberIndex];
            header.source = data[SourceIndex];
            header.payloadType = data[PayloadTypeIndex];
            payload = new byte[length];
            Array.Copy(data, PayloadIndex, payload, 0, length);
            return true;
        }
    }
}
