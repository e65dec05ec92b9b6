using System;
using System.Globalization;
using System.IO;
using Brirorex.DataStructures;
using Brirorex.Helpers.CustomCollections;
using Brirorex.IO;
using Brirorex.Models;
using Brirorex.Models.DeviceData;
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
        var message = new Calibration(7, new DeviceInfo(DeviceType.Sensor, 42), data, Calibration.SensorChannel.Y);

        var logger = new CsvLogger(file);
        logger.Log(new CalibrationData(jig, message));
        logger.DetailLevel = CsvDetailLevel.Normal;
        logger.Log(message);
        logger.Close();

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
        Assert.Equal(35.792, sample.Distance, 9);
        Assert.Equal(665.64, sample.Angle, 9);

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
        foreach (double key in new[] { 5.0, 1, 9, 3, 7, 3, -2.5 })
        {
            min.HeapInsert(new HeapData(key));
            max.HeapInsert(new HeapData(key));
        }
        Assert.Equal(-2.5, min.HeapPeekRoot().Key);
        Assert.Equal(9, max.HeapPeekRoot().Key);

        foreach (double key in new[] { -2.5, 1, 9, 3 })
        {
            min.HeapDelete(new HeapData(key));
            max.HeapDelete(new HeapData(key));
        }
        // one of the two 3s is left
        Assert.Equal(3, min.HeapPeekRoot().Key);
        Assert.Equal(7, max.HeapPeekRoot().Key);
        min.HeapDelete(new HeapData(3));
        Assert.Equal(5, min.HeapPeekRoot().Key);
    }

    [Fact]
    public void EveryThemeNamesModelsThatShipWithTheProgram()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "resources");
        var themes = JsonConvert.DeserializeObject<ThemesDescriptor>(File.ReadAllText(Path.Combine(dir, "themes.json")));
        var models = JsonConvert.DeserializeObject<Device3DModels.jsonModels>(File.ReadAllText(Path.Combine(dir, "models.json")));

        foreach (string themeName in new[] { "Normal", "Fast", "Pcb Normal", "Pcb Fast" })
        {
            var theme = themes.getThemeFromName(themeName);
            foreach (string modelName in new[] { theme.Source, theme.Sensor, theme.VirtualSensor, theme.AnimatedSensor })
            {
                var model = models.getModelFromName(modelName);
                Assert.True(File.Exists(Path.Combine(dir, model.Model)), model.Model);
                Assert.True(File.Exists(Path.Combine(dir, model.Icon)), model.Icon);
                Assert.Equal(3, model.Translation.Length);
                Assert.Equal(3, model.Rotation.Length);
            }
        }
    }
}
