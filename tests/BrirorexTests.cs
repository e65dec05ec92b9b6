/*
 * Tests for the Brirorex side of the program, each against real files, ports or resources rather
 * than mocks. They cover how a calibration message and a jig sample end up as CSV rows, how a jig
 * text line becomes millimetres and degrees, the heap's root after inserts and deletes, the
 * shipped theme and model resources, the standard deviation after a replaced sample, and how the
 * jig and GRBL serial clients report a port that will not open. The GRBL test also runs a full
 * command and acknowledgement exchange over a pseudo-terminal pair.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brirorex.DataStructures;
using Brirorex.Helpers.CustomCollections;
using Brirorex.IO;
using Brirorex.Models;
using Brirorex.Models.DeviceData;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Xunit;

public class BrirorexTests
{
    [Fact]
    public void CalibrationPairIsLoggedAsOneCsvRow()
    {
        string file = Path.GetTempFileName();
        var jig = new CalibrationJigSample(12.5, 90);
        var data = new Calibration.CalibrationData
        {
            BField_XAxis = 0.8, BField_YAxis = -0.4, BField_ZAxis = 0.2,
            CoilCurrent_X = 2, CoilCurrent_Y = 2.5, CoilCurrent_Z = 3
        };
        // Channel Y is written to the CSV as 1, which is where the 1 after the uid 42 comes from
        // in both expected rows.
        var message = new Calibration(7, new DeviceInfo(DeviceType.Sensor, 42), data, Calibration.SensorChannel.Y);

        var logger = new CsvLogger(file);
        // This row is logged before DetailLevel is set, at the logger's starting level, and is
        // expected to carry the jig fields plus the UID and MsgID tail; the second row, at Normal,
        // keeps only the calibration fields.
        logger.Log(new CalibrationData(jig, message));
        logger.DetailLevel = CsvDetailLevel.Normal;
        logger.Log(message);
        logger.Close();

        // The timestamp is formatted with invariant culture and four fractional digits so that it
        // matches the logger's row whatever culture the test runs under.
        string stamp = jig.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture);
        Assert.Equal(new[] { $"Calibration;Jig;{stamp};12.5;90;Calibration;42;1;0.80;-0.40;0.20;2.00;2.50;3.00;UID;42;MsgID;7",
            "Calibration;42;1;0.80;-0.40;0.20;2.00;2.50;3.00" },
            File.ReadAllLines(file));
        File.Delete(file);
    }

    [Fact]
    public void JigLineIsConvertedToMillimetresAndDegrees()
    {
        var sample = new CalibrationJigSample("A:17896B:36980\r");
        // Both readings are scaled linearly: 17896 × 0.002 = 35.792 mm and 36980 × 0.018 = 665.64
        // degrees, compared to nine decimal places.
        Assert.Equal(35.792, sample.Distance, 9);
        Assert.Equal(665.64, sample.Angle, 9);

        // A line that does not parse leaves distance, angle and timestamp at their defaults
        // instead of throwing.
        var malformed = new CalibrationJigSample("A:12 B:x");
        Assert.Equal(0, malformed.Distance);
        Assert.Equal(0, malformed.Angle);
        Assert.Equal(default(DateTime), malformed.Timestamp);
    }

    [Fact]
    public void HeapRootsFollowInsertsAndDeletes()
    {
        var min = new Heap();
        var max = new Heap(null, Heap.HeapProperty.MaxHeap);
        // Both heaps get the same keys, including a duplicate 3 and a negative key, so each root
        // has to be found among ties and signs.
        foreach (double key in new[] { 5.0, 1, 9, 3, 7, 3, -2.5 })
        {
            min.HeapInsert(new HeapData(key));
            max.HeapInsert(new HeapData(key));
        }
        Assert.Equal(-2.5, min.HeapPeekRoot().Key);
        Assert.Equal(9, max.HeapPeekRoot().Key);

        // Four deletions leave 5, 7 and one 3 in each heap, matched by key.
        foreach (double key in new[] { -2.5, 1, 9, 3 })
        {
            min.HeapDelete(new HeapData(key));
            max.HeapDelete(new HeapData(key));
        }
        // one of the two 3s is left
        Assert.Equal(3, min.HeapPeekRoot().Key);
        Assert.Equal(7, max.HeapPeekRoot().Key);
        // Deleting the remaining 3 leaves 5 and 7, so the min root moves up to 5.
        min.HeapDelete(new HeapData(3));
        Assert.Equal(5, min.HeapPeekRoot().Key);
    }

    [Fact]
    public void EveryThemeNamesModelsThatShipWithTheProgram()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "resources");
        // Resources are read from the build output folder, so themes.json, models.json and the
        // files they name must be copied there.
        var themes = JsonConvert.DeserializeObject<ThemesDescriptor>(File.ReadAllText(Path.Combine(dir, "themes.json")));
        var models = JsonConvert.DeserializeObject<Device3DModels.jsonModels>(File.ReadAllText(Path.Combine(dir, "models.json")));

        foreach (string themeName in new[] { "Normal", "Fast", "Pcb Normal", "Pcb Fast" })
        {
            var theme = themes.getThemeFromName(themeName);
            foreach (string modelName in new[] { theme.Source, theme.Sensor, theme.VirtualSensor, theme.AnimatedSensor })
            {
                var model = models.getModelFromName(modelName);
                // The failing file name is passed as the message, so a missing resource is named
                // in the test output.
                Assert.True(File.Exists(Path.Combine(dir, model.Model)), model.Model);
                Assert.True(File.Exists(Path.Combine(dir, model.Icon)), model.Icon);
                Assert.Equal(3, model.Translation.Length);
                Assert.Equal(3, model.Rotation.Length);
            }
        }
    }

    [Fact]
    public void StandardDeviationFollowsAReplacedSample()
    {
        var sd = new StandardDeviation();
        foreach (double sample in new[] { 1.0, 2, 3 })
            sd.AddMeasurement(sample);

        // Of the samples 1, 2 and 3, the 3 is replaced by 6, and the deviation is expected to
        // follow as if 6 had been added in its place.
        sd.Replace(3, 6);

        // 1, 2 and 6: mean 3, squared deviations 4 + 1 + 9 over n - 1 = 2
        Assert.Equal(Math.Sqrt(7), sd.Get(), 9);
    }

    /// <summary>
    /// A temp-folder path that is expected not to exist, so opening it as a serial port fails.
    /// </summary>
    static readonly string MissingPort = Path.Combine(Path.GetTempPath(), "no-such-serial-port");

    [Fact]
    public void JigStoppedFirstOrOnAPortThatWillNotOpenSaysDisconnected()
    {
        var jig = new CalibrationJig();
        // Stop is called before any Start to check that stopping an idle jig does not throw.
        jig.Stop();

        jig.Start(MissingPort);

        // Connection status is set asynchronously, so it is polled for up to five seconds; on
        // failure the message shows the status it last held.
        Assert.True(SpinWait.SpinUntil(() => jig.ConnectionStatus == "Disconnected", 5000), jig.ConnectionStatus);
        Assert.False(jig.IsConnected);
    }

    /// <summary>
    /// openpty returns 0 on success and writes the slave device path, NUL-terminated, into name.
    /// </summary>
    [DllImport("libc")]
    static extern int openpty(out int master, out int slave, byte[] name, IntPtr termp, IntPtr winp);

    [Fact]
    public void GrblCommandIsAcknowledgedByOkAndAPortThatWillNotOpenSaysDisconnected()
    {
        var missing = new GrblControl();
        missing.Connect(MissingPort);
        Assert.True(SpinWait.SpinUntil(() => missing.ConnectionStatus == "Disconnected", 5000), missing.ConnectionStatus);

        // A pseudo-terminal pair stands in for the controller's serial port.
        byte[] name = new byte[128];
        Assert.Equal(0, openpty(out int master, out int slave, name, IntPtr.Zero, IntPtr.Zero));
        // A buffer size of 1 keeps the stream from holding bytes back, so reads and writes reach
        // the pty at once.
        using (var controller = new FileStream(new SafeFileHandle((IntPtr)master, true), FileAccess.ReadWrite, 1))
        using (new SafeFileHandle((IntPtr)slave, true))
        {
            var grbl = new GrblControl();
            // The client opens the slave path, and the test plays the controller on the master
            // side.
            grbl.Connect(Encoding.ASCII.GetString(name).TrimEnd('\0'));
            Assert.True(SpinWait.SpinUntil(() => grbl.Port.IsOpen, 5000));

            Task<bool> acknowledged = grbl.ExecuteCommand();
            byte[] command = new byte[64];
            // The command is expected to reach the controller as G0X0Y0 followed by a newline.
            Assert.Equal("G0X0Y0\n", Encoding.ASCII.GetString(command, 0, controller.Read(command, 0, command.Length)));
            controller.Write(Encoding.ASCII.GetBytes("ok\n"));

            // The task completes with true only after the ok line has been read back.
            Assert.True(acknowledged.Wait(5000) && acknowledged.Result);
            grbl.Port.Close();
        }
    }
}
