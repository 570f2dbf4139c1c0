/*
 * Checks that ZipHelper.ZipFolder overwrites an archive already at the target path instead of
 * adding to it. Each file is stored under its bare name, even when it sits in a subfolder, and its
 * contents come back unchanged.
 */
using System.IO.Compression;
using ZENVERO.Utils.Helper;

namespace ElneRio.Tests.Utils;

public class ZipHelperTests
{
    [Fact]
    public void ZipFolder_replaces_a_report_of_the_same_name_with_the_log_and_the_folder_files()
    {
        // A unique temporary folder, removed in the finally block whatever the outcome.
        var directory = Directory.CreateTempSubdirectory("ziphelper").FullName;
        try
        {
            var logPath = Path.Combine(directory, "error.log");
            File.WriteAllText(logPath, "Error : title");
            var drawingPath = Path.Combine(Directory.CreateDirectory(Path.Combine(directory, "cache")).FullName, "plan.dwg");
            File.WriteAllBytes(drawingPath, new byte[] { 1, 2, 3 });
            // The report of the same day has the same name and is already there.
            var zipPath = Path.Combine(directory, "2026-01-01-report.zip");
            // An archive with an unrelated entry, so any leftover would show up among the entries.
            using (var stale = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                stale.CreateEntry("old.log");

            ZipHelper.ZipFolder(zipPath, new List<string> { logPath, drawingPath });

            using var archive = ZipFile.OpenRead(zipPath);
            // "old.log" must be gone, and the entries follow the order of the list passed in.
            Assert.Equal(new[] { "error.log", "plan.dwg" }, archive.Entries.Select(e => e.FullName));
            using (var reader = new StreamReader(archive.GetEntry("error.log").Open()))
                Assert.Equal("Error : title", reader.ReadToEnd());
            using var drawing = new MemoryStream();
            archive.GetEntry("plan.dwg").Open().CopyTo(drawing);
            Assert.Equal(new byte[] { 1, 2, 3 }, drawing.ToArray());
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }
}
