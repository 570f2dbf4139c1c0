using System.Data;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Caliburn.Micro;
using Backend;
using ElneRio.Tests.Backend;
using ElneRio.Tests.ZoningJobs;
using ElneRio.ViewModels;
using ElneRio.ViewModels.Palettes;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.Plugin;

[Collection(BackendCollection.Name)]
public class PaletteTests(BackendFixture backend)
{
    [Fact]
    public void FPublish_offers_the_layers_of_every_zoning_of_the_project_one_column_per_exported_name()
    {
        PluginStart.Start();
        // GetTempFileName creates an empty file that both zonings point at; finally deletes it.
        var drawing = Path.GetTempFileName();
        // Builds a folder whose zoning has one zone A1 and the given secondary layers.
        Folder ZoningFolder(string name, params string[] layers)
        {
            var zoning = new Zoning { DrawingFile = new FileInfo(drawing), Zones = { new Zone { Name = "A1" } } };
            zoning.SecondaryLayers.AddRange(layers.Select(layer => new SecondaryLayer { Name = layer }));
            return new Folder { Name = name, Zoning = zoning };
        }
        var project = new Project { Id = Guid.NewGuid().ToString(), Organization = new Organization { Id = "organization" } };
        // Two layers of Level 1 are exported under one name.
        PluginStart.In(project.Root, ZoningFolder("Level 1", "Electricity", "ELECTRICITY"));
        PluginStart.In(project.Root, ZoningFolder("Level 2", "Plumbing"));
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);
            LayerChoiceViewModel choice = null;
            // The callback keeps the first LayerChoiceViewModel shown and declines every dialog,
            // that one included.
            using (PluginStart.Answer(dialog =>
            {
                choice ??= dialog as LayerChoiceViewModel;
                return false;
            }))
            {
                palette.PublishAllProject();
            }

            Assert.NotNull(choice);
            // The first three columns are skipped; after them there is one column per exported
            // layer name, Electricity and ELECTRICITY sharing one, so two columns rather than
            // three.
            Assert.Equal(["Electricity", "Plumbing"], choice.Datas.Columns.Cast<DataColumn>().Skip(3).Select(c => c.ColumnName));
            // Each row is a folder name and four values; the row with an empty name is all true,
            // and a folder without a layer has DBNull in that layer's column, so Level 1 has it
            // under Plumbing and Level 2 under Electricity.
            Assert.Equal(
            [
                ["", true, true, true, true],
                ["Level 1", true, true, true, DBNull.Value],
                ["Level 2", true, true, DBNull.Value, true],
            ], choice.Datas.Rows.Cast<DataRow>().Select(row => row.ItemArray));
        }
        finally
        {
            Project.Instance = null;
            File.Delete(drawing);
        }
    }

    // The stand-in's project as the palette shows it once the user has signed in.
    private async Task<Project> SignInAndLoadProject()
    {
        PluginStart.Start(backend.Url);
        // The project is loaded with its locations, as the palette holds it after sign-in; the
        // comment above the method names what it stands for.
        IoC.Get<ILoginService>().Login(BackendStore.UserLogin, BackendStore.UserPassword);
        var project = IoC.Get<IProjectService>().GetProject(BackendStore.ProjectId);
        await IoC.Get<IProjectService>().GetLocations(project, false);
        return project;
    }

    [Fact]
    public async Task Publishing_checks_the_zoning_of_a_folder_two_levels_down_while_the_tree_takes_in_the_webs_changes()
    {
        var project = await SignInAndLoadProject();
        // A folder added on the web since the load: the check's refresh brings it into the root.
        IoC.Get<IFolderService>().CreateFolderSave(project.Id, new Folder { Name = "Added on the web" }, IoC.Get<ILoginService>().CurrentUser.AccessToken, true);
        var drawing = new FileInfo(Path.Combine(Directory.CreateTempSubdirectory().FullName, "Level 1.dwg"));
        // Building's own zoning points at a separate temp file, deleted on its own in finally,
        // since it lies outside the directory removed there.
        var building = PluginStart.In(project.Root, new Folder { Name = "Building", Zoning = new Zoning { DrawingFile = new FileInfo(Path.GetTempFileName()) } });
        // A published zoning (its zoning.zip beside it) whose zone plan is gone from the project.
        File.WriteAllText(drawing.FullName, "");
        File.WriteAllText(Path.Combine(drawing.DirectoryName, "zoning.zip"), "");
        PluginStart.In(building, new Folder { Name = "Level 1", Zoning = new Zoning { DrawingFile = drawing, Zones = { new Zone { Name = "A1" } } } });
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);
            // Publishing starts from the root, so Level 1 is reached only two folders down,
            // through Building.
            palette.CurrentFolder = project.Root;
            ErrorViewModel notice = null;
            using (PluginStart.Answer(dialog =>
            {
                notice ??= dialog as ErrorViewModel;
                return false;
            }))
            {
                palette.PublishCurrentZones();
            }

            // The first ErrorViewModel shown must name Level 1; if none was shown, notice stays
            // null and the test fails here.
            Assert.Contains("Level 1", notice.Error);
        }
        finally
        {
            Project.Instance = null;
            drawing.Directory.Delete(true);
            building.Zoning.DrawingFile.Delete();
        }
    }

    [Fact]
    public async Task A_master_plan_picked_from_the_project_replaces_that_project_plan_once_beside_a_plan_without_media()
    {
        var project = await SignInAndLoadProject();
        var level = IoC.Get<IFolderService>().CreateFolder(project, project.Root, "Level M");
        var files = Directory.CreateTempSubdirectory();
        var png = Path.Combine(files.FullName, "plan.png");
        File.WriteAllBytes(png, new byte[100]);
        // This uploaded plan is the one the master plan replaces; its media id names the folder
        // the two pages are placed in.
        var picked = await IoC.Get<IPlanService>().CreatePlanAsync(project, level, new FileInfo(png), "image/png");
        // A local plan with no media sits in the same folder while the command runs.
        PluginStart.In(level, new Plan { Name = "Without media" });
        // The project plan choice puts a plan's pages in a folder named after its media; two are picked.
        var pages = Directory.CreateDirectory(Path.Combine(files.FullName, picked.MediaResource.Id));
        FileInfo[] picks = [new FileInfo(Path.Combine(pages.FullName, "page 1.png")), new FileInfo(Path.Combine(pages.FullName, "page 2.png"))];
        foreach (var page in picks)
            File.Copy(png, page.FullName);
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);
            palette.CurrentFolder = level;
            ErrorViewModel error = null;
            using (PluginStart.Answer(dialog =>
            {
                // The sources dialog is answered by adding both pages and setting DialogResult
                // true, which the callback also returns; any other dialog is declined and the
                // first ErrorViewModel kept.
                if (dialog is AddSourceFilesViewModel sources)
                {
                    foreach (var page in picks)
                        sources.Plans.Add(page);
                    return sources.DialogResult = true;
                }
                error ??= dialog as ErrorViewModel;
                return false;
            }))
            {
                palette.AddMasterPlan();
            }

            // error?.Description is null both when no error was shown and when one was shown
            // without a description.
            Assert.Null(error?.Description);
            Assert.DoesNotContain(picked, level.Locations);
            // The picked plan must have left the folder, and the master layer must hold two
            // blueprints, one per picked page.
            Assert.Equal(2, level.Zoning.MasterLayer.blueprints.Count);
        }
        finally
        {
            Project.Instance = null;
            files.Delete(true);
        }
    }

    [Fact]
    public async Task Deleting_a_zone_with_a_plan_made_from_a_zone_of_another_zoning_saves_both_zonings()
    {
        var project = await SignInAndLoadProject();
        var level = IoC.Get<IFolderService>().CreateFolder(project, project.Root, "Level A");
        var other = IoC.Get<IFolderService>().CreateFolder(project, project.Root, "Level B");
        var files = Directory.CreateTempSubdirectory();
        var png = Path.Combine(files.FullName, "plan.png");
        File.WriteAllBytes(png, new byte[100]);
        var plan = await IoC.Get<IPlanService>().CreatePlanAsync(project, level, new FileInfo(png), "image/png");
        var zoningService = IoC.Get<IZoningService>();
        // The documents already open are noted so that finally closes only the ones this test
        // opened.
        var documents = Application.DocumentManager.Cast<Document>().ToList();
        using var zoning = new ZoningDrawing();
        using var otherZoning = new ZoningDrawing();
        try
        {
            Project.Instance = project;
            ZoningJobsTests.AutoZoning(zoning);
            zoning.Database.SaveAs(zoning.Path, DwgVersion.Current);
            level.Zoning = zoning.Zoning;
            // Level B's zoning in the project's cache: the plan was made from its corridor.
            ZoningJobsTests.AutoZoning(otherZoning);
            // Giving Level B's first zone the plan's id is what ties the plan to a zone of another
            // zoning; after the delete only Office 1 is left there, so that zone is the one
            // removed.
            otherZoning.Zoning.Zones[0].Id = plan.Id;
            zoningService.Save(otherZoning.Database, otherZoning.Zoning);
            // The drawing is written to the path GetDrawingFilePath gives for Level B, whose
            // directory is created first since it may not exist yet.
            var otherPath = zoningService.GetDrawingFilePath(project, other);
            Directory.CreateDirectory(Path.GetDirectoryName(otherPath)!);
            otherZoning.Database.SaveAs(otherPath, DwgVersion.Current);
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);
            palette.CurrentFolder = level;
            // Every DeleteViewModel is confirmed and any other dialog declined.
            using (PluginStart.Answer(dialog => dialog is DeleteViewModel delete ? delete.DialogResult = true : false))
            {
                // After RefreshZoningDisplay, Level A's locations hold its zones, where Office 1
                // is found and selected.
                palette.RefreshZoningDisplay();
                level.Locations.OfType<Zone>().Single(z => z.Name == "Office 1").Selected = true;
                plan.Selected = true;
                // One delete covers both selections: Office 1 of Level A and, through the plan,
                // the zone of Level B linked to it.
                palette.DeleteLocalisation();
            }

            using var saved = new Database(false, true);
            // Level A's drawing is read back from disk and must keep only Corridor; Level B's
            // zoning, loaded with LoadWithoutOpen, must keep only Office 1.
            saved.ReadDwgFile(zoning.Path, FileShare.ReadWrite, false, "");
            Assert.Equal(["Corridor"], zoningService.Load(saved).Zones.Select(z => z.Name));
            Assert.Equal(["Office 1"], zoningService.LoadWithoutOpen(project, other).Zones.Select(z => z.Name));
        }
        finally
        {
            Project.Instance = null;
            foreach (var document in Application.DocumentManager.Cast<Document>().Except(documents).ToList())
                document.CloseAndDiscard();
            files.Delete(true);
            Directory.Delete(IoC.Get<IProjectService>().GetCachePath(project), true);
        }
    }

    [Fact]
    public void Closing_the_project_drawings_passes_over_a_plan_without_media_and_closes_the_zoning_after_it()
    {
        PluginStart.Start();
        var project = new Project { Id = Guid.NewGuid().ToString(), Organization = new Organization { Id = "organization" } };
        var drawing = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Level 1.dwg");
        // A new default drawing is saved to disk so that DocumentManager can open it.
        new Database(true, true).SaveAs(drawing, DwgVersion.Current);
        // The plan without media is added to the root before the zoning folder, so
        // CloseAllProjectDwg meets it first.
        PluginStart.In(project.Root, new Plan { Name = "Without media" });
        PluginStart.In(project.Root, new Folder { Name = "Level 1", Zoning = new Zoning { DrawingFile = new FileInfo(drawing) } });
        var documents = Application.DocumentManager.Cast<Document>().ToList();
        var opened = Application.DocumentManager.Open(drawing, false);
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);

            palette.CloseAllProjectDwg(project.Root, true);

            // The zoning's document must be closed by the call, which shows as IsDisposed.
            Assert.True(opened.IsDisposed);
        }
        finally
        {
            Project.Instance = null;
            foreach (var document in Application.DocumentManager.Cast<Document>().Except(documents).ToList())
                document.CloseAndDiscard();
            Directory.Delete(Path.GetDirectoryName(drawing)!, true);
        }
    }

    [Fact]
    public void Exporting_the_zone_list_without_the_server_shows_the_error_and_ends_the_wait()
    {
        // No server is started on this port, so the export's request cannot connect.
        PluginStart.Start($"http://127.0.0.1:{BusinessLogic.LoginServiceTests.FreePort()}");
        var project = new Project { Id = Guid.NewGuid().ToString(), Organization = new Organization { Id = "organization" } };
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);
            palette.CurrentFolder = project.Root;
            ErrorViewModel error = null;
            using (PluginStart.Answer(dialog =>
            {
                error ??= dialog as ErrorViewModel;
                return false;
            }))
            {
                palette.ExportZonesList();
            }

            Assert.NotNull(error);
            // Waiting is checked after the error, so a failed export must not leave the palette
            // waiting.
            Assert.False(palette.Waiting);
        }
        finally
        {
            Project.Instance = null;
        }
    }

    [Fact]
    public void The_plan_of_a_zone_two_levels_down_is_traced_to_the_zoning_that_holds_it()
    {
        PluginStart.Start();
        var project = new Project { Id = Guid.NewGuid().ToString(), Organization = new Organization { Id = "organization" } };
        var building = PluginStart.In(project.Root, new Folder { Name = "Building" });
        var level = PluginStart.In(building, new Folder { Name = "Level 1" });
        var zone = new Zone { Name = "A1" };
        // The zoning drawing of Level 1 as the plug-in saves it in the project's cache.
        var zoningService = IoC.Get<IZoningService>();
        var path = zoningService.GetDrawingFilePath(project, level);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using (var database = new Database(true, false))
        {
            // The zoning is saved with Save into a new default database, and the database is
            // written to the cache path for Level 1; the folder itself has no Zoning set.
            zoningService.Save(database, new Zoning { Id = level.Id.ToString(), DrawingFile = new FileInfo(path), MasterLayer = new MasterLayer(), Zones = { zone } });
            database.SaveAs(path, DwgVersion.Newest);
        }
        try
        {
            Project.Instance = project;
            var palette = IoC.Get<BrowserPaletteViewModel>();
            PluginStart.Detach(palette);

            // As DeleteLocalisation looks for the zone of a plan deleted elsewhere.
            var (folder, found) = ((Folder, Zone))typeof(BrowserPaletteViewModel).GetMethod("GetZoneFromFolder", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(palette, [zone.Id, project.Root])!;

            // The private GetZoneFromFolder, invoked above by reflection with the zone id and the
            // root, must return the Level 1 object itself and a zone with the same id; a change to
            // its name or parameters fails only at run time.
            Assert.Same(level, folder);
            Assert.Equal(zone.Id, found.Id);
        }
        finally
        {
            Project.Instance = null;
            // The project's cache folder, which holds the Level 1 drawing written above, is
            // deleted recursively.
            Directory.Delete(IoC.Get<IProjectService>().GetCachePath(project), true);
        }
    }
}
