using System.Runtime.Serialization.Formatters.Binary;
using ZENVERO.Models.Models;

// Test helper: writes a zoning the way the older plug-in stored it, a BinaryFormatter graph.
// Usage: LegacyZoningWriter <out> <drawing> <master layer name, or - for none> <zone name>...
var zoning = new Zoning { Id = "legacy", DrawingFile = new FileInfo(args[1]), Sector = new Sector() };
if (args[2] != "-")
{
    var blueprint = new Blueprint { FileInfo = new FileInfo(args[1] + ".png"), OriginalFileInfo = new FileInfo(args[1] + ".pdf") };
    zoning.MasterLayer = new MasterLayer { Name = args[2], blueprints = { blueprint } };
}
foreach (var name in args.Skip(3))
    zoning.Zones.Add(new Zone { Name = name, Observations = { new Observation { Name = name, Status = new Status { Name = "Open" } } } });
using (var stream = File.Create(args[0]))
    new BinaryFormatter().Serialize(stream, zoning);
