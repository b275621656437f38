/*
 * Checks that Esa2File survives a save and read intact, and what Read does with input that is not
 * a test file. The round-trip test saves a file with a name, notes, image bytes, one binary and
 * two test points. It then reads back a copy and compares every field. The second test feeds Read
 * a literal JSON null and then plain text.
 */
using System.IO;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Files.Internal;
using Newtonsoft.Json;
using Xunit;

namespace ECUTesterSoftware.Tests;

public class Esa2FileTests
{
    /// <summary>
    /// Each field is set so that the two points differ and a dropped or swapped field would fail
    /// the comparison. Buffer sample i is (start + i, start * 2 + i), so start 100 gives (100, 200)
    /// first and (131, 231) last.
    /// </summary>
    private static TestPoint MakeTestPoint(int index, float start)
    {
        var tp = new TestPoint
        {
            UnscaledPosition = new Vector2(10 + index, 20 + index),
            frequency = 1908,
            voltage = 1030,
            resistance = 3,
            index = index,
            comparisonTolerance = 7,
            toleranceForOpenChannel = 9,
        };
        for (int i = 0; i < 32; i++)
            tp.Buffer[i] = new Vector2(start + i, start * 2 + i);
        return tp;
    }

    [Fact]
    public void SavedFileReadsBackWhole()
    {
        // A random folder under the temp path keeps this test's files apart from other runs.
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        var file = new Esa2File(Path.Combine(dir, "board.rfe"))
        {
            Name = "Board",
            Notes = "Check GND first",
            Image = new byte[] { 0x89, 0x50, 0x4E, 0x47 },
        };
        file.Binaries.Add(new BinaryFile { Name = "flash.bin", Data = new byte[] { 1, 2, 3 } });
        file.TestPoints.Add(MakeTestPoint(0, 100));
        file.TestPoints.Add(MakeTestPoint(1, 300));
        file.Save();
        // Reading a copy instead of the saved file, with the check on read.Path below, shows that
        // Read takes Path from its argument rather than from the file's content.
        string copy = Path.Combine(dir, "copy.rfe");
        File.Copy(file.Path, copy);

        var read = Esa2File.Read(copy);

        Assert.Equal(copy, read.Path);
        // A file that has just been read counts as saved.
        Assert.True(read.isSaved);
        Assert.Equal("Board", read.Name);
        Assert.Equal("Check GND first", read.Notes);
        Assert.Equal(file.Image, read.Image);
        Assert.Equal("flash.bin", Assert.Single(read.Binaries).Name);
        Assert.Equal(new byte[] { 1, 2, 3 }, read.Binaries[0].Data);
        Assert.Equal(2, read.TestPoints.Count);
        for (int p = 0; p < 2; p++)
        {
            TestPoint expected = file.TestPoints[p], actual = read.TestPoints[p];
            Assert.Equal(expected.UnscaledPosition, actual.UnscaledPosition);
            Assert.Equal(expected.Buffer, actual.Buffer);
            // Tuples let one assertion cover several scalar fields while still naming each
            // mismatch.
            Assert.Equal((expected.frequency, expected.voltage, expected.resistance, expected.index),
                (actual.frequency, actual.voltage, actual.resistance, actual.index));
            Assert.Equal((expected.comparisonTolerance, expected.toleranceForOpenChannel),
                (actual.comparisonTolerance, actual.toleranceForOpenChannel));
        }
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ReadGivesNullForNullJsonAndThrowsForNonJson()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "null");
        // A literal JSON null gives no object, and Read returns null instead of throwing.
        Assert.Null(Esa2File.Read(path));

        File.WriteAllText(path, "not a test file");
        // Text that is not JSON surfaces Newtonsoft's reader exception from Read instead of a
        // null.
        Assert.Throws<JsonReaderException>(() => Esa2File.Read(path));
        File.Delete(path);
    }
}
