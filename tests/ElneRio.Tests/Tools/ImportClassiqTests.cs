/*
 * Builds classic worksheet drawings in a temporary folder, runs the classic import on a project
 * opened through the back-end fixture, and checks the folders and zoning drawings the import
 * creates. Each drawing file name becomes a folder under the project root. Each worksheet
 * subfolder, without its "#n " prefix, becomes a child of that folder with its own zoning drawing.
 * Only the ZONING and XREF polylines and the ZONING text reach the zoning drawing. The temporary
 * folder belongs to one test instance and is deleted with its contents on Dispose.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Caliburn.Micro;
using ElneRio.Tests.Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.Acad.BusinessLogic.Extensions;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using static ElneRio.Tests.Tools.ToolDrawing;

namespace ElneRio.Tests.Tools;

/// <summary>
/// FPIMPORTFROMCLASSIC: the import service called as ZoningToolsCommands calls it on a classic
/// zoning folder, with the project of the back-end stand-in open.
/// </summary>
[Collection(BackendCollection.Name)]
public sealed class ImportClassiqTests(BackendFixture backend) : IDisposable
{
    /// <summary>
    /// Each test instance gets a new directory, so files from another test never mix in.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task EachWorksheetDrawingBecomesAFolderWithItsZoningDrawing()
    {
        using var provider = backend.SignedIn(services => services.AddAcadServices());
        // IoC is pointed at the same signed-in provider, so code that resolves through IoC sees
        // the same services as the test.
        IoC.GetInstance = (type, key) => provider.GetService(type);
        var project = BackendFixture.OpenProject(provider);
        // The locations are loaded before the import, so project.Root already holds the tree that
        // the import adds folders to.
        await provider.GetRequiredService<IProjectService>().GetLocations(project, false);
        provider.GetRequiredService<IContextService>().CurrentFolder = project.Root;
        foreach (var level in new[] { "#1 Level A", "#2 Level B" })
        {
            var worksheet = Layers(new Database(true, true), "ZONING", "XREF", "NOTES");
            // level[3..] drops the "#n " prefix, so "#1 Level A" gives "Level A", the text each
            // zoning drawing must carry.
            Add(worksheet, Square("ZONING", 0, 0, 10), Text("ZONING", level[3..], 5, 5), Square("XREF", -10, -10, 40), Text("NOTES", "Note", 50, 50));
            // Both levels get a "Plan 1.dwg", which the import must merge into one "Plan 1" folder
            // with a child per level.
            worksheet.SaveAs(Path.Combine(_folder, "BELNOVIK Worksheets", level, "Plan 1.dwg"), DwgVersion.Current);
        }
        // A worksheet drawing with nothing on XREF or ZONING selects nothing.
        var notesOnly = Layers(new Database(true, true), "NOTES");
        Add(notesOnly, Text("NOTES", "Note", 50, 50));
        notesOnly.SaveAs(Path.Combine(_folder, "BELNOVIK Worksheets", "#1 Level A", "Plan 2.dwg"), DwgVersion.Current);

        provider.GetRequiredService<IImportClassiqService>().Import(_folder);

        // Single with a predicate fails on zero or on several folders named "Plan 1".
        var plan = Assert.Single(project.Root.Locations.OfType<Folder>(), f => f.Name == "Plan 1");
        var levels = plan.Locations.OfType<Folder>().OrderBy(f => f.Name).ToList();
        Assert.Equal(new[] { "Level A", "Level B" }, levels.Select(f => f.Name));
        var token = provider.GetRequiredService<ILoginService>().CurrentUser.AccessToken;
        foreach (var level in levels)
        {
            // The saved folder is read back from the back end, which checks that the parent link
            // was stored there and not only in the local tree.
            Assert.Equal(plan.Id, provider.GetRequiredService<IFolderService>().GetFolderSave(project, level.Id, token).ParentId);
            var zoning = new Database(false, true);
            zoning.ReadDwgFile(provider.GetRequiredService<IZoningService>().GetDrawingFilePath(project, level), FileOpenMode.OpenForReadAndAllShare, false, "");
            // Order sorts the layer names, so the check does not depend on import order. The NOTES
            // text must not be in the zoning drawing.
            Assert.Equal(new[] { "XREF", "ZONING" }, All<Polyline>(zoning).Select(p => p.Layer).Order());
            Assert.Equal(level.Name, Assert.Single(All<MText>(zoning)).Contents);
        }
        // "Plan 2" holds a single level folder whose zoning drawing exists but has no polylines,
        // because its worksheet had nothing on XREF or ZONING.
        var empty = Assert.Single(Assert.Single(project.Root.Locations.OfType<Folder>(), f => f.Name == "Plan 2").Locations.OfType<Folder>());
        var emptyZoning = new Database(false, true);
        emptyZoning.ReadDwgFile(provider.GetRequiredService<IZoningService>().GetDrawingFilePath(project, empty), FileOpenMode.OpenForReadAndAllShare, false, "");
        Assert.Empty(All<Polyline>(emptyZoning));
    }
}
