/*
 * Both objects exist and every handler is attached before the first line is read, so no report is
 * parsed without listeners. Only the with-context events get handlers, and the plain events of
 * EvvoLia stay unsubscribed, so a report forwarded without a context prints nothing.
 */
using System;
using lib_GardazoProt_SW.NET;
using lib_GardazoProt_SW.NET.Types;

// Reads one dongle report a line from standard input, in hex, and prints every event that
// GardazoProt and EvvoLia raise for it. The context is the USB serial, as GardazoProtModel passes it.
string serial = args.Length > 0 ? args[0] : "EXAMPLE-SERIAL";

GardazoProt gardazoProt = new GardazoProt(0);
// The constructor subscribes to this same gardazoProt instance, so it must be the one whose
// ParseReceivedData is called below.
EvvoLia.EvvoLia evvoLia = new EvvoLia.EvvoLia(gardazoProt);

// The payload type prints as two uppercase hex digits, so a value of 20 appears as 0x14.
string Head(Header h) => $"packet {h.packetNumber} source {h.source} type 0x{h.payloadType:X2}";

evvoLia.OnPositionWithContextReceived += (h, x, y, z, qx, qy, qz, qw, status, sourceId, context) =>
    Console.WriteLine($"{Head(h)} position {x} {y} {z} quaternion {qx} {qy} {qz} {qw} status {status} source id {sourceId} context {context}");
evvoLia.OnBfieldXRawWithContextReceived += (h, bx, by, bz, cx, cy, cz, context) =>
    Console.WriteLine($"{Head(h)} raw B-field X coil {bx} {by} {bz} currents {cx} {cy} {cz} context {context}");
evvoLia.OnBfieldYRawWithContextReceived += (h, bx, by, bz, cx, cy, cz, context) =>
    Console.WriteLine($"{Head(h)} raw B-field Y coil {bx} {by} {bz} currents {cx} {cy} {cz} context {context}");
evvoLia.OnBfieldZRawWithContextReceived += (h, bx, by, bz, cx, cy, cz, context) =>
    Console.WriteLine($"{Head(h)} raw B-field Z coil {bx} {by} {bz} currents {cx} {cy} {cz} context {context}");
evvoLia.OnBfieldXWithContextReceived += (h, x, y, z, context) =>
    Console.WriteLine($"{Head(h)} B-field X coil per current {x} {y} {z} context {context}");
evvoLia.OnBfieldYWithContextReceived += (h, x, y, z, context) =>
    Console.WriteLine($"{Head(h)} B-field Y coil per current {x} {y} {z} context {context}");
evvoLia.OnBfieldZWithContextReceived += (h, x, y, z, context) =>
    Console.WriteLine($"{Head(h)} B-field Z coil per current {x} {y} {z} context {context}");
evvoLia.OnCurrentAndFrequencyWithContextReceived += (h, cx, cy, cz, fx, fy, fz, context) =>
    Console.WriteLine($"{Head(h)} currents {cx} {cy} {cz} frequencies {fx} {fy} {fz} context {context}");

string line;
while ((line = Console.ReadLine()) != null)
{
    // Spaces are removed first, so both 14 00 A0 and 1400A0 parse. A tab inside the line stays and
    // makes Convert.FromHexString throw, as does an odd digit count, and either ends the program.
    string hex = line.Replace(" ", "").Trim();
    if (hex.Length == 0)
        continue;
    gardazoProt.ParseReceivedData(Convert.FromHexString(hex), serial);
}
