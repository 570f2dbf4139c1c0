/*
 * Checks the labels an AutoIncrementText hands out for new zones. Each test builds an empty
 * in-memory database with the given texts, builds one AutoIncrementText over it from a seed label,
 * and calls GetNextText the requested number of times. The expected labels show three things: only
 * ZONING texts with the seed's prefix are counted, numbers keep their zero padding, and letter
 * suffixes carry like a base-26 count.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.Utils;

namespace ElneRio.Tests.AcadUtils;

// Zone labels as TextService.AutoLabel and ZoningService draw them: an AutoIncrementText over the
// drawing's ZONING texts, then GetNextText for each new zone.
public class AutoIncrementTextTests
{
    private static string[] NextLabels(string name, int count, params (string Layer, string Contents)[] texts)
    {
        var database = new Database(false, true);
        using var transaction = database.TransactionManager.StartTransaction();
        foreach (var (layer, contents) in texts)
            Drawing.AddMText(database, transaction, layer, contents, 0, 0);
        var autoIncrementText = new AutoIncrementText(database, transaction, name);
        // The same instance serves every call, so each label follows the one it returned before,
        // as in Zone 11 then Zone 12.
        return Enumerable.Range(0, count).Select(_ => autoIncrementText.GetNextText()).ToArray();
    }

    [Fact]
    public void Numbers_start_at_one_and_follow_the_highest_number_on_the_zoning_layer()
    {
        Assert.Equal(new[] { "Zone 1", "Zone 2" }, NextLabels("Zone", 2));
        // The highest matching ZONING number is 10 (from 9, 10 and 3). Zone 40 on layer 0 and Room
        // 20 are ignored, so counting resumes at 11.
        Assert.Equal(new[] { "Zone 11", "Zone 12" },
            NextLabels("Zone", 2, ("ZONING", "Zone 9"), ("ZONING", "Zone 10"), ("ZONING", "Zone 3"), ("0", "Zone 40"), ("ZONING", "Room 20")));
        Assert.Equal(new[] { "Zone 010" }, NextLabels("Zone 001", 1, ("ZONING", "Zone 009")));
    }

    [Fact]
    public void Letters_follow_the_highest_label_and_carry_from_Z_to_AA()
    {
        Assert.Equal(new[] { "Zone D" }, NextLabels("Zone A", 1, ("ZONING", "Zone C"), ("ZONING", "Zone B")));
        Assert.Equal(new[] { "Zone AA", "Zone AB" }, NextLabels("Zone A", 2, ("ZONING", "Zone Z")));
        Assert.Equal(new[] { "Zone BB" }, NextLabels("Zone A", 1, ("ZONING", "Zone BA"), ("ZONING", "Zone AZ")));
        // The same texts in the other order still give BB, so the highest label is found by
        // comparing, not by taking the last text read.
        Assert.Equal(new[] { "Zone BB" }, NextLabels("Zone A", 1, ("ZONING", "Zone AZ"), ("ZONING", "Zone BA")));
    }
}
