using System;
using System.Threading;
using MiviVia;

// Prints every sample the tracker's driver delivers for a moment, then disconnects.
Evvolia.OnDataReceived += (timestamp, uid, posX, posY, posZ, quatX, quatY, quatZ, quatW) =>
    Console.WriteLine($"{timestamp} uid {uid} position {posX} {posY} {posZ} quaternion {quatX} {quatY} {quatZ} {quatW}");

if (!Evvolia.Connect())
{
    Console.WriteLine("could not connect to the driver");
    return 1;
}
Console.WriteLine("IsRunning: " + Evvolia.IsRunning);
Thread.Sleep(500);
Evvolia.Disconnect();
Console.WriteLine("IsRunning: " + Evvolia.IsRunning);
return 0;
