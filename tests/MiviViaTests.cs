/*
 * Runs the Evvolia driver against a samples file named by an environment variable, one sample per
 * line, and checks that each line is raised as one event in file order, that Disconnect stops the
 * driver, and that Connect fails when the file does not exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

public class MiviViaTests
{
    // The driver reads the process environment, which Environment.SetEnvironmentVariable does not
    // change on Linux.
    [DllImport("libc", EntryPoint = "setenv")]
    static extern int SetNativeEnvironment(string name, string value, int overwrite);

    [Fact]
    public void SamplesArriveInOrderAndDisconnectStopsTheDriver()
    {
        string file = Path.GetTempFileName();
        // Each line gives time, uid, x, y, z and the quaternion qx, qy, qz, qw.
        File.WriteAllText(file, "1000 7 10.5 -20.25 300 0 0 0 1\n1010 8 -5 0 12.5 0.5 0.5 0.5 0.5\n");
        SetNativeEnvironment("EVVOLIA_DRIVER_SAMPLES", file, 1);
        var seen = new List<string>();
        MiviVia.Evvolia.EvvoliaEventHandler handler = (t, uid, x, y, z, qx, qy, qz, qw) =>
        {
            // The handler may run on another thread while the wait loop reads seen.Count, so both
            // sides share the lock.
            lock (seen) seen.Add($"{t} {uid} {x} {y} {z} {qx} {qy} {qz} {qw}");
        };
        MiviVia.Evvolia.OnDataReceived += handler;
        try
        {
            Assert.True(MiviVia.Evvolia.Connect());
            Assert.True(MiviVia.Evvolia.IsRunning);
            var clock = Stopwatch.StartNew();
            // Waits up to five seconds for both samples before disconnecting.
            while (seen.Count < 2 && clock.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
            MiviVia.Evvolia.Disconnect();

            Assert.Equal(new[] { "1000 7 10.5 -20.25 300 0 0 0 1", "1010 8 -5 0 12.5 0.5 0.5 0.5 0.5" }, seen);
            Assert.False(MiviVia.Evvolia.IsRunning);
        }
        finally
        {
            // The event is static, so the handler is removed even if an assertion fails, to keep
            // it out of later tests.
            MiviVia.Evvolia.OnDataReceived -= handler;
            File.Delete(file);
        }
    }

    [Fact]
    public void ConnectWithoutSamplesFileFails()
    {
        SetNativeEnvironment("EVVOLIA_DRIVER_SAMPLES", Path.Combine(Path.GetTempPath(), "no-such-evvolia-samples.txt"), 1);

        Assert.False(MiviVia.Evvolia.Connect());
        Assert.False(MiviVia.Evvolia.IsRunning);
    }
}
