/*
 * Each test gets a fresh temp directory. There the writer program produces Zoning.in for a drawing
 * path plan.dwg and the given layer and zone names, DecodeZoning.exe turns it into Zoning.out, and
 * the test asserts on the Zoning deserialized from that output after AfterImport. Both programs
 * run as child processes, and a non-zero exit code fails the test with their standard error as the
 * message.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.DecodeZoning;

// Writes a legacy zoning blob under mono, as the older plug-in did, runs the built DecodeZoning.exe
// on it under mono, and reads the JSON back the way ZENVERO.Acad.Utils' Serializer.LoadFromDwg_V1 does.
public class DecodeZoningTests
{
    [Fact]
    public void Decodes_a_legacy_zoning_with_master_layer_sector_and_zones()
    {
        var zoning = WriteAndDecode("Level 0", "Zone A", "Zone B");

        Assert.Equal("Level 0", zoning.MasterLayer.Name);
        // The single blueprint is expected at the drawing's full path with .png appended.
        Assert.Equal(zoning.DrawingFilePath + ".png", zoning.MasterLayer.blueprints.Single().FileInfo.FullName);
        Assert.NotNull(zoning.Sector);
        Assert.Equal(new[] { "Zone A", "Zone B" }, zoning.Zones.Select(z => z.Name));
    }

    [Fact]
    public void Decodes_a_legacy_zoning_without_master_layer()
    {
        // Passing "-" in the master layer position yields a null MasterLayer after decoding.
        var zoning = WriteAndDecode("-", "Zone A");

        Assert.Null(zoning.MasterLayer);
        Assert.Equal("Zone A", zoning.Zones.Single().Name);
    }

    private static Zoning WriteAndDecode(params string[] layerAndZones)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var drawing = Path.Combine(dir, "plan.dwg");
        var input = Path.Combine(dir, "Zoning.in");
        var output = Path.Combine(dir, "Zoning.out");
        Mono(Exe("tests/LegacyZoningWriter", "LegacyZoningWriter.exe"), new[] { input, drawing }.Concat(layerAndZones));
        Mono(Exe("DecodeZoning", "DecodeZoning.exe"), new[] { input, output });
        var zoning = JsonConvert.DeserializeObject<Zoning>(File.ReadAllText(output));
        // Called as the loader does after deserializing; DrawingFile is then checked against the
        // path given to the writer.
        zoning.AfterImport();
        Assert.Equal(drawing, zoning.DrawingFile.FullName);
        return zoning;
    }

    // The net48 programs are built beside their projects, in this test build's configuration.
    private static string Exe(string project, string name)
    {
        // BaseDirectory ends with a separator, so it is trimmed first to make DirectoryInfo name
        // the output folder itself. That folder's parent is the configuration folder, e.g.
        // bin/Debug/net8.0/ gives Debug.
        var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent;
        // Four steps up from the configuration folder: bin, the test project, tests, and then the
        // folder that holds both tests and DecodeZoning.
        var root = configuration.Parent.Parent.Parent.Parent.FullName;
        return Path.Combine(root, project, "bin", configuration.Name, "net48", name);
    }

    private static void Mono(string exe, IEnumerable<string> args)
    {
        var start = new ProcessStartInfo("mono") { RedirectStandardError = true };
        start.ArgumentList.Add(exe);
        foreach (var arg in args)
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        // Standard error is read to its end before WaitForExit, so a full pipe cannot leave the
        // child blocked while this test waits.
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, error);
    }
}
