/*
 * Turns application-data packets received by a GardazoProt instance into typed events for position
 * and orientation, per-axis magnetic field readings with coil currents, and coil current and
 * frequency. The constructor subscribes to the protocol object's plain and context-carrying
 * receive events. Both handlers pass into one dispatcher that switches on the header's payload
 * type byte and calls a parser. Each parser reads values at fixed offsets in the payload and
 * raises the plain event when no context carrier is passed, or the context variant with the
 * carrier's Context otherwise. Payload types not listed in the dispatcher are dropped silently.
 */
using System;
using lib_GardazoProt_SW.NET;
using lib_GardazoProt_SW.NET.Types;
using static lib_GardazoProt_SW.NET.GardazoProt;

namespace EvvoLia
{
    public class EvvoLia
    {

        /// <summary>
        /// Payload type values matched against header.payloadType in the dispatcher. Several of
        /// them lead to the same parser: all six EMF variants share the position parser, and 0x10
        /// and 0x21 share the current-and-frequency parser.
        /// </summary>
        public const byte PayloadType_CurrentAndFrequency = 0x10;
        public const byte PayloadType_SourceDataWithCalibration = 0x21;
        public const byte PayloadType_EMF = 0x14;
        public const byte PayloadType_EMF_Timestamp = 0x15;
        public const byte PayloadType_EMF_IMU = 0x16;
        public const byte PayloadType_EMF_IMU_Timestamp = 0x17;
        public const byte PayloadType_EMF_Meta = 0x81;
        public const byte PayloadType_EMF_IMU_Meta = 0x82;

        /// <summary>
        /// One payload type per sensing axis. Each goes to its own parser and raises its own X, Y
        /// or Z event set, although every packet carries all three field components.
        /// </summary>
        public const byte PayloadType_RawBfieldXSens = 0xA0;
        public const byte PayloadType_RawBfieldYSens = 0xA1;
        public const byte PayloadType_RawBfieldZSens = 0xA2;

        public const int VendorID = 0xC17;
        public const int ProductID = 0xD12;


        /// <summary>
        /// Protocol instance whose receive events feed this class. It is assigned once, in the
        /// constructor.
        /// </summary>
        private GardazoProt GardazoProt; 


        /// <summary>
        /// The delegates come in pairs that differ only in the trailing context object. The context
        /// form is raised for packets that arrived through the protocol's context-carrying event.
        /// </summary>
        public delegate void OnBfieldRawReceivedContextDelegate(Header header, float xSrcBfield, float ySrcBfield, float zSrcBfield, float xSrcCurrent, float ySrcCurrent, float zSrcCurrent, object context);
        public delegate void OnBfieldRawReceivedDelegate(Header header, float xSrcBfield, float ySrcBfield, float zSrcBfield, float xSrcCurrent, float ySrcCurrent, float zSrcCurrent);
        public delegate void OnBfieldReceivedContextDelegate(Header header, float x, float y, float z, object context);
        public delegate void OnBfieldReceivedDelegate(Header header, float x, float y, float z);
        public delegate void OnCurrentAndFrequencyReceivedContextDelegate(Header header, float currentCoilX, float currentCoilY, float currentCoilZ, float frequencyX, float frequencyY, float frequencyZ, object context);
        public delegate void OnCurrentAndFrequencyReceivedDelegate(Header header, float currentCoilX, float currentCoilY, float currentCoilZ, float frequencyX, float frequencyY, float frequencyZ);
        /// <summary>
        /// Raw position delegates carry the sign-extended 24-bit integers exactly as decoded,
        /// before scaling. The float variants below carry the scaled values.
        /// </summary>
        public delegate void OnPositionRawReceivedContextDelegate(Header header, int posX, int posY, int posZ, int QuatX, int QuatY, int QuatZ, int QuatW, byte status, byte sourceId, object context);
        public delegate void OnPositionRawReceivedDelegate(Header header, int posX, int posY, int posZ, int QuatX, int QuatY, int QuatZ, int QuatW, byte status, byte sourceId);
        public delegate void OnPositionReceivedContextDelegate(Header header, float posX, float posY, float posZ, float QuatX, float QuatY, float QuatZ, float QuatW, byte status, byte sourceId, object context);
        public delegate void OnPositionReceivedDelegate(Header header, float posX, float posY, float posZ, float QuatX, float QuatY, float QuatZ, float QuatW, byte status, byte sourceId);


        /// <summary>
        /// Raised only on the plain path, when the packet came without a context carrier. Its
        /// WithContext twin covers the other path, so a subscriber needing both must attach to
        /// both.
        /// </summary>
        public event OnPositionRawReceivedDelegate OnPositionRawReceived;
        public event OnPositionRawReceivedContextDelegate OnPositionRawWithContextReceived;

        public event OnPositionReceivedDelegate OnPositionReceived;
        public event OnPositionReceivedContextDelegate OnPositionWithContextReceived;

        /// <summary>
        /// X, Y and Z in these names refer to the payload type the packet arrived with (0xA0, 0xA1,
        /// 0xA2), not to a single component.
        /// </summary>
        public event OnBfieldRawReceivedDelegate OnBfieldXRawReceived;
        public event OnBfieldRawReceivedContextDelegate OnBfieldXRawWithContextReceived;
        public event OnBfieldRawReceivedDelegate OnBfieldYRawReceived;
        public event OnBfieldRawReceivedContextDelegate OnBfieldYRawWithContextReceived;
        public event OnBfieldRawReceivedDelegate OnBfieldZRawReceived;
        public event OnBfieldRawReceivedContextDelegate OnBfieldZRawWithContextReceived;

        /// <summary>
        /// Calibrated field events, raised after the raw ones and only when all three currents are
        /// nonzero.
        /// </summary>
        public event OnBfieldReceivedDelegate OnBfieldXReceived;
        public event OnBfieldReceivedContextDelegate OnBfieldXWithContextReceived;
        public event OnBfieldReceivedDelegate OnBfieldYReceived;
        public event OnBfieldReceivedContextDelegate OnBfieldYWithContextReceived;
        public event OnBfieldReceivedDelegate OnBfieldZReceived;
        public event OnBfieldReceivedContextDelegate OnBfieldZWithContextReceived;

        public event OnCurrentAndFrequencyReceivedDelegate OnCurrentAndFrequencyReceived;
        public event OnCurrentAndFrequencyReceivedContextDelegate OnCurrentAndFrequencyWithContextReceived;


        /// <summary>
        /// Subscribing to both receive events routes every application packet from this protocol
        /// instance through the same dispatcher, whether or not it carries a context.
        /// </summary>
        public EvvoLia(GardazoProt gardazoProt)
        {
            GardazoProt = gardazoProt;
            GardazoProt.OnReceivedApplicationData += GardazoProt_OnReceivedApplicationData;
            GardazoProt.OnReceivedApplicationDataWithContext += GardazoProt_OnReceivedApplicationDataWithContext;
        }

        

        /// <summary>
        /// Decodes seven signed 24-bit values packed three bytes each at offsets 0 to 20, then a
        /// status byte at 21 and a source id at 22. The payload must be at least 23 bytes long, or
        /// indexing throws. BitConverter uses the host byte order, so the byte placement below
        /// yields the intended value only on a little-endian host.
        /// </summary>
        private void ParsePacket_EMF(Header header, byte[] data, ContextCarrier contextCarrier)
        {
            Byte[] to32Pad = new byte[4];
            to32Pad[0] = data[0];
            to32Pad[1] = data[1];
            to32Pad[2] = data[2];
            // Sign extension: the fourth byte copies the top bit of the third byte. For example,
            // bytes FF FF FF become -1, and bytes 10 27 00 become 10000.
            to32Pad[3] = (byte)(data[2] >> 7 == 1 ? 0xFF : 0x00);
            int posX = BitConverter.ToInt32(to32Pad, 0);
            // Positions are scaled by 1/100. For example, a raw value of 10000 gives 100.0 and -1
            // gives -0.01.
            float posXf = posX / 100.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[3];
            to32Pad[1] = data[4];
            to32Pad[2] = data[5];
            to32Pad[3] = (byte)(data[5] >> 7 == 1 ? 0xFF : 0x00);
            int posY = BitConverter.ToInt32(to32Pad, 0);
            float posYf = posY / 100.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[6];
            to32Pad[1] = data[7];
            to32Pad[2] = data[8];
            to32Pad[3] = (byte)(data[8] >> 7 == 1 ? 0xFF : 0x00);
            int posZ = BitConverter.ToInt32(to32Pad, 0);
            float posZf = posZ / 100.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[9];
            to32Pad[1] = data[10];
            to32Pad[2] = data[11];
            to32Pad[3] = (byte)(data[11] >> 7 == 1 ? 0xFF : 0x00);
            int QuatX = BitConverter.ToInt32(to32Pad, 0);
            // Quaternion components are scaled by 1/1,000,000, so a raw value of 1000000 gives
            // 1.0. The 24-bit range caps magnitudes near 8.39.
            float QuatXf = QuatX / 1000000.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[12];
            to32Pad[1] = data[13];
            to32Pad[2] = data[14];
            to32Pad[3] = (byte)(data[14] >> 7 == 1 ? 0xFF : 0x00);
            int QuatY = BitConverter.ToInt32(to32Pad, 0);
            float QuatYf = QuatY / 1000000.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[15];
            to32Pad[1] = data[16];
            to32Pad[2] = data[17];
            to32Pad[3] = (byte)(data[17] >> 7 == 1 ? 0xFF : 0x00);
            int QuatZ = BitConverter.ToInt32(to32Pad, 0);
            float QuatZf = QuatZ / 1000000.0f;

            to32Pad = new byte[4];
            to32Pad[0] = data[18];
            to32Pad[1] = data[19];
            to32Pad[2] = data[20];
            to32Pad[3] = (byte)(data[20] >> 7 == 1 ? 0xFF : 0x00);
            int QuatW = BitConverter.ToInt32(to32Pad, 0);
            float QuatWf = QuatW / 1000000.0f;

            // A null carrier marks the plain path. In either branch, the raw event fires before
            // the scaled one.
            if(contextCarrier == null)
            {
                // Bytes 21 and 22 are passed through unchanged as status and sourceId.
                OnPositionRawReceived?.Invoke(header, posX, posY, posZ, QuatX, QuatY, QuatZ, QuatW, data[21], data[22]);
                OnPositionReceived?.Invoke(header, posXf, posYf, posZf, QuatXf, QuatYf, QuatZf, QuatWf, data[21], data[22]);
            }
            else
            {
                OnPositionRawWithContextReceived?.Invoke(header, posX, posY, posZ, QuatX, QuatY, QuatZ, QuatW, data[21], data[22], contextCarrier.Context);
                OnPositionWithContextReceived?.Invoke(header, posXf, posYf, posZf, QuatXf, QuatYf, QuatZf, QuatWf, data[21], data[22], contextCarrier.Context);
            }

        }

        /// <summary>
        /// Reads six consecutive 4-byte floats: three field components at offsets 0, 4 and 8, then
        /// three currents at 12, 16 and 20. The payload needs at least 24 bytes, or BitConverter
        /// throws.
        /// </summary>
        private (float Bx, float By, float Bz, float Cx, float Cy, float Cz) ParsePacket_RawBfieldSens(Header header, byte[] data)
        {
            float bx = BitConverter.ToSingle(data, 0);
            float by = BitConverter.ToSingle(data, 4);
            float bz = BitConverter.ToSingle(data, 8);
            float cx = BitConverter.ToSingle(data, 12);
            float cy = BitConverter.ToSingle(data, 16);
            float cz = BitConverter.ToSingle(data, 20);
            return (bx, by, bz, cx, cy, cz);
        }

        /// <summary>
        /// Raises the raw X-sensing event first, then divides each field component by its matching
        /// current to produce the calibrated event.
        /// </summary>
        private void ParsePacket_RawBfieldXSens(Header header, byte[] data, ContextCarrier contextCarrier)
        {
            // Parse the data
            (float Bx, float By, float Bz, float Cx, float Cy, float Cz) =  ParsePacket_RawBfieldSens(header, data);

            // The raw event is raised unconditionally, so subscribers see every packet, including
            // those later skipped for a zero current.
            if (contextCarrier == null)
            {
                OnBfieldXRawReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz);
            }
            else
            {
                OnBfieldXRawWithContextReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz, contextCarrier.Context);
            }

            // Calculate the result
            if(Cx != 0 && Cy != 0 && Cz != 0) // Don't divide by zero
            {
                // Each component is divided by its own current. For example, Bx = 2.0 and Cx = 0.5
                // give 4.0. If any one of the three currents is zero, no calibrated event is
                // raised for any component.
                float BxCalc = Bx / Cx;
                float ByCalc = By / Cy;
                float BzCalc = Bz / Cz;
                if (contextCarrier == null)
                {
                    OnBfieldXReceived?.Invoke(header, BxCalc, ByCalc, BzCalc);
                }
                else
                {
                    OnBfieldXWithContextReceived?.Invoke(header, BxCalc, ByCalc, BzCalc, contextCarrier.Context);
                }
            }
        }
        /// <summary>
        /// Same steps as the X-sensing parser, but it raises the Y event set.
        /// </summary>
        private void ParsePacket_RawBfieldYSens(Header header, byte[] data, ContextCarrier contextCarrier)
        {
            // Parse the data
            (float Bx, float By, float Bz, float Cx, float Cy, float Cz) = ParsePacket_RawBfieldSens(header, data);

            if (contextCarrier == null)
            {
                OnBfieldYRawReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz);
            }
            else
            {
                OnBfieldYRawWithContextReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz, contextCarrier.Context);
            }

            // Calculate the result
            if (Cx != 0 && Cy != 0 && Cz != 0) // Don't divide by zero
            {
                float BxCalc = Bx / Cx;
                float ByCalc = By / Cy;
                float BzCalc = Bz / Cz;
                if (contextCarrier == null)
                {
                    OnBfieldYReceived?.Invoke(header, BxCalc, ByCalc, BzCalc);
                }
                else
                {
                    OnBfieldYWithContextReceived?.Invoke(header, BxCalc, ByCalc, BzCalc, contextCarrier.Context);
                }
            }
        }
        /// <summary>
        /// Same steps as the X-sensing parser, but it raises the Z event set.
        /// </summary>
        private void ParsePacket_RawBfieldZSens(Header header, byte[] data, ContextCarrier contextCarrier)
        {
            // Parse the data
            (float Bx, float By, float Bz, float Cx, float Cy, float Cz) = ParsePacket_RawBfieldSens(header, data);

            if (contextCarrier == null)
            {
                OnBfieldZRawReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz);
            }
            else
            {
                OnBfieldZRawWithContextReceived?.Invoke(header, Bx, By, Bz, Cx, Cy, Cz, contextCarrier.Context);
            }

            // Calculate the result
            if (Cx != 0 && Cy != 0 && Cz != 0) // Don't divide by zero
            {
                float BxCalc = Bx / Cx;
                float ByCalc = By / Cy;
                float BzCalc = Bz / Cz;
                if (contextCarrier == null)
                {
                    OnBfieldZReceived?.Invoke(header, BxCalc, ByCalc, BzCalc);
                }
                else
                {
                    OnBfieldZWithContextReceived?.Invoke(header, BxCalc, ByCalc, BzCalc, contextCarrier.Context);
                }
            }
        }


        /// <summary>
        /// Reads six consecutive floats, three coil currents followed by three frequencies, so the
        /// payload needs at least 24 bytes. Payload types 0x10 and 0x21 are decoded identically
        /// here.
        /// </summary>
        private void ParsePacket_CurrentAndFrequency(Header header, byte[] data, ContextCarrier contextCarrier)
        {
            float currentCoilX = BitConverter.ToSingle(data, 0);
            float currentCoilY = BitConverter.ToSingle(data, 4);
            float currentCoilZ = BitConverter.ToSingle(data, 8);
            float frequencyX = BitConverter.ToSingle(data, 12);
            float frequencyY = BitConverter.ToSingle(data, 16);
            float frequencyZ = BitConverter.ToSingle(data, 20);

            if(contextCarrier == null)
            {
                OnCurrentAndFrequencyReceived?.Invoke(header, currentCoilX, currentCoilY, currentCoilZ, frequencyX, frequencyY, frequencyZ);
            }
            else
            {
                OnCurrentAndFrequencyWithContextReceived?.Invoke(header, currentCoilX, currentCoilY, currentCoilZ, frequencyX, frequencyY, frequencyZ, contextCarrier.Context);
            }
        }

        /// <summary>
        /// A plain packet is forwarded with a null carrier, which the parsers use to select the
        /// non-context events.
        /// </summary>
        private void GardazoProt_OnReceivedApplicationData(Header header, byte[] data)
        {
            OnReceivedApplicationData_ContextCarrier(header, data, null);
        }
        private void GardazoProt_OnReceivedApplicationDataWithContext(Header header, byte[] data, object context)
        {
            // The context is wrapped so that the carrier is never null on this path, even if the
            // context object itself is null. This keeps such packets on the WithContext events.
            ContextCarrier contextCarrier = new ContextCarrier(context);
            OnReceivedApplicationData_ContextCarrier(header, data, contextCarrier);
        }
        /// <summary>
        /// Central dispatch for both receive paths. It selects a parser by payload type and passes
        /// the header, payload and carrier along unchanged.
        /// </summary>
        private void OnReceivedApplicationData_ContextCarrier(Header header, byte[] data, ContextCarrier context)
        {
            switch (header.payloadType)
            {
                case PayloadType_EMF:
                case PayloadType_EMF_Timestamp:
                case PayloadType_EMF_IMU:
                case PayloadType_EMF_IMU_Timestamp:
                case PayloadType_EMF_Meta:
                case PayloadType_EMF_IMU_Meta:
                    ParsePacket_EMF(header, data, context);
                    break;
                case PayloadType_RawBfieldXSens:
                    ParsePacket_RawBfieldXSens(header, data, context);
                    break;
                case PayloadType_RawBfieldYSens:
                    ParsePacket_RawBfieldYSens(header, data, context);
                    break;
                case PayloadType_RawBfieldZSens:
                    ParsePacket_RawBfieldZSens(header, data, context);
                    break;
                case PayloadType_CurrentAndFrequency:
                case PayloadType_SourceDataWithCalibration:
                    ParsePacket_CurrentAndFrequency(header, data, context);
                    break;
                // Unrecognized payload types raise no event and throw nothing.
                default:
                    break;
            }
        }
    }
}
