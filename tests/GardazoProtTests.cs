/*
 * Tests for frame parsing and the decoding built on it: test frames are laid out with the same
 * byte offsets the parser reads, sent through ParseReceivedData, and the events raised by EvvoLia
 * are recorded as strings. They check the scaling of position, B-field and current data, that the
 * plain and with-context paths each raise only their own events, that short or overlong frames
 * raise nothing, and the marshalled size of the save-as-default packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using lib_GardazoProt_SW.NET;
using lib_GardazoProt_SW.NET.Types;
using Xunit;

public class GardazoProtTests
{
    // One dongle report after its report ID: byte 3 packet number, 5 payload length, 6 source,
    // 8 payload type, payload from 9.
    static byte[] Frame(byte packet, byte source, byte type, byte[] payload) =>
        new byte[] { 0, 0, 0, packet, 0, (byte)payload.Length, source, 0, type }.Concat(payload).ToArray();

    /// <summary>
    /// Each float is written as four bytes in the machine's byte order.
    /// </summary>
    static byte[] Floats(params float[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

    /// <summary>
    /// Keeps the low three bytes of the int; on a little-endian host this keeps the sign too, so
    /// -200 becomes 0x38 0xFF 0xFF.
    /// </summary>
    static byte[] Int24(int value) => BitConverter.GetBytes(value).Take(3).ToArray();

    /// <summary>
    /// Seven 24-bit values, x, y and z and then qx, qy, qz and qw, followed by a status byte 0x21
    /// and a source id of 2.
    /// </summary>
    static byte[] PositionPayload() =>
        Int24(-200).Concat(Int24(12345)).Concat(Int24(0)).Concat(Int24(0)).Concat(Int24(500000))
            .Concat(Int24(0)).Concat(Int24(-1000000)).Concat(new byte[] { 0x21, 2 }).ToArray();

    [Fact]
    public void PositionFrameWithContextIsDecodedToScaledValues()
    {
        var prot = new GardazoProt(0);
        var evvoLia = new EvvoLia.EvvoLia(prot);
        var seen = new List<string>();
        evvoLia.OnPositionWithContextReceived += (h, x, y, z, qx, qy, qz, qw, status, sourceId, context) =>
            seen.Add($"{h.packetNumber} {h.source} {x} {y} {z} {qx} {qy} {qz} {qw} {status} {sourceId} {context}");

        prot.ParseReceivedData(Frame(7, 5, EvvoLia.EvvoLia.PayloadType_EMF, PositionPayload()), "USB123");

        // Positions are divided by 100 (-200 to -2, 12345 to 123.45) and quaternion parts by
        // 1,000,000 (500000 to 0.5, -1000000 to -1); status 0x21 shows as 33.
        Assert.Equal(new[] { "7 5 -2 123.45 0 0 0.5 0 -1 33 2 USB123" }, seen);
    }

    [Fact]
    public void PlainAndContextPathsRaiseOnlyTheirOwnEvents()
    {
        var prot = new GardazoProt(0);
        var evvoLia = new EvvoLia.EvvoLia(prot);
        var seen = new List<string>();
        evvoLia.OnPositionRawReceived += (h, x, y, z, qx, qy, qz, qw, s, src) => seen.Add("raw " + x);
        evvoLia.OnPositionReceived += (h, x, y, z, qx, qy, qz, qw, s, src) => seen.Add("plain " + x);
        evvoLia.OnPositionWithContextReceived += (h, x, y, z, qx, qy, qz, qw, s, src, c) => seen.Add("context " + (c ?? "null"));
        byte[] frame = Frame(1, 5, EvvoLia.EvvoLia.PayloadType_EMF_IMU_Meta, PositionPayload());

        prot.ParseReceivedData(frame);
        // The raw event passes -200 unscaled, the plain one passes -2, and the with-context event
        // stays silent.
        Assert.Equal(new[] { "raw -200", "plain -2" }, seen);

        // a null context still takes the with-context path
        seen.Clear();
        prot.ParseReceivedData(frame, null);
        Assert.Equal(new[] { "context null" }, seen);
    }

    [Fact]
    public void RawBfieldIsDividedByTheCurrentsUnlessOneIsZero()
    {
        var prot = new GardazoProt(0);
        var evvoLia = new EvvoLia.EvvoLia(prot);
        var seen = new List<string>();
        evvoLia.OnBfieldYRawWithContextReceived += (h, bx, by, bz, cx, cy, cz, c) => seen.Add($"raw {bx} {cy}");
        evvoLia.OnBfieldYWithContextReceived += (h, x, y, z, c) => seen.Add($"scaled {x} {y} {z}");
        evvoLia.OnBfieldXRawWithContextReceived += (h, bx, by, bz, cx, cy, cz, c) => seen.Add("X coil");

        // The six floats are bx, by and bz and then the coil currents cx, cy and cz; here cy is 0.
        prot.ParseReceivedData(Frame(1, 5, EvvoLia.EvvoLia.PayloadType_RawBfieldYSens, Floats(0.8f, 0.4f, 0.2f, 2, 0, 4)), "s");
        // With a zero current only the raw event fires, and the X-coil handler stays silent for a
        // Y payload type.
        Assert.Equal(new[] { "raw 0.8 0" }, seen);

        seen.Clear();
        prot.ParseReceivedData(Frame(2, 5, EvvoLia.EvvoLia.PayloadType_RawBfieldYSens, Floats(0.8f, 0.4f, 0.2f, 2, 2, 4)), "s");
        // Each field is divided by its own current: 0.8 / 2 = 0.4, 0.4 / 2 = 0.2, 0.2 / 4 = 0.05.
        Assert.Equal(new[] { "raw 0.8 2", "scaled 0.4 0.2 0.05" }, seen);
    }

    [Fact]
    public void CurrentAndFrequencyIsPassedOnUnscaled()
    {
        var prot = new GardazoProt(0);
        var evvoLia = new EvvoLia.EvvoLia(prot);
        var seen = new List<string>();
        evvoLia.OnCurrentAndFrequencyWithContextReceived += (h, cx, cy, cz, fx, fy, fz, c) =>
            seen.Add($"{h.source} {cx} {cy} {cz} {fx} {fy} {fz} {c}");

        prot.ParseReceivedData(Frame(3, 9, EvvoLia.EvvoLia.PayloadType_CurrentAndFrequency, Floats(1.5f, 1.25f, 1, 1000, 1200, 1400)), "USB1");

        Assert.Equal(new[] { "9 1.5 1.25 1 1000 1200 1400 USB1" }, seen);
    }

    [Fact]
    public void ShortOrOverlongFrameRaisesNothing()
    {
        var prot = new GardazoProt(0);
        int events = 0;
        prot.OnReceivedApplicationData += (h, p) => events++;
        prot.OnReceivedApplicationDataWithContext += (h, p, c) => events++;
        byte[] overlong = Frame(1, 5, EvvoLia.EvvoLia.PayloadType_EMF, PositionPayload());
        // The length byte is set to one more than the payload actually present, so the payload
        // would run one byte past the data.
        overlong[5] = (byte)(overlong.Length - 9 + 1);

        // Eight bytes is one short of the nine the header needs.
        prot.ParseReceivedData(new byte[8]);
        prot.ParseReceivedData(new byte[8], "s");
        prot.ParseReceivedData(overlong);
        prot.ParseReceivedData(overlong, "s");

        Assert.Equal(0, events);
    }

    [Fact]
    public void SaveAsDefaultMarshalsToThirteenBytes()
    {
        var packet = new SaveAsDefault { packetType = (byte)PacketType.SaveAsDefault, UUID = new uint[] { 0x04030201, 0x08070605, 0x0C0B0A09 } };
        byte[] bytes = new byte[Marshal.SizeOf<SaveAsDefault>()];
        IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
        Marshal.StructureToPtr(packet, buffer, false);
        Marshal.Copy(buffer, bytes, 0, bytes.Length);
        Marshal.FreeHGlobal(buffer);

        // The type byte comes first with no padding, then each uint in little-endian order, so the
        // expected bytes assume a little-endian host.
        Assert.Equal(new byte[] { 0x10, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, bytes);
    }
}
