/*
 * Two tests of renaming through an Excel sheet. The first builds a project tree in memory and lets
 * the dialog write its sheet. It checks the rows (parent folder, folder, plan or zone, new folder
 * name, new plan or zone name, hidden id), edits two cells and reads them back as renames. The
 * second signs in to the shared back end and loads the seeded project. It runs the palette's
 * BatchRename with a callback that edits the sheet and adds a row for an unknown folder. It then
 * checks both renames on the server and restores the old names in finally.
 */
using Backend;
using Caliburn.Micro;
using ClosedXML.Excel;
using ElneRio.Tests.Backend;
using ElneRio.ViewModels;
using ElneRio.ViewModels.Palettes;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.Plugin;

[Collection(BackendCollection.Name)]
public class BatchRenameTests(BackendFixture backend)
{
    [Fact]
    public void The_sheet_lists_the_plans_folders_and_zones_and_an_edited_sheet_reads_back_as_renames()
    {
        PluginStart.Start();
        var project = new Project { Id = Guid.NewGuid().ToString() };
        var sitePlan = PluginStart.In(project.Root, new Plan { Name = "Site plan" });
        var building = PluginStart.In(project.Root, new Folder { Name = "Building" });
        var level = PluginStart.In(building, new Folder { Name = "Level 1" });
        var zone = new Zone { Name = "A1" };
        // The collection initializer adds zone to the Zones list the new Zoning already holds.
        level.Zoning = new Zoning { Zones = { zone } };
        // The plan published from zone A1 is listed as the zone only.
        PluginStart.In(level, new Plan { Name = "A1", Id = zone.Id });
        var facade = PluginStart.In(level, new Plan { Name = "Facade" });
        var dialog = IoC.Get<BatchRenameViewModel>();
        dialog.InitData(project);
        try
        {
            dialog.LoadZonesData();

            using (var book = new XLWorkbook(dialog.FilePath))
            {
                var sheet = book.Worksheet(dialog.SheetName);
                // Reads columns 1 to 6 of row r as text; an empty cell gives "".
                string[] Row(int r) => [.. new[] { 1, 2, 3, 4, 5, 6 }.Select(c => sheet.Cell(r, c).GetString())];
                // Rows 2 to 7 are compared, leaving out row 1. Row 7 must be blank, so nothing
                // follows Facade.
                Assert.Equal(
                [
                    ["", "", "Site plan", "", "Site plan", sitePlan.Id.ToString()],
                    ["", "Building", "", "Building", "", building.Id.ToString()],
                    ["Building", "Level 1", "", "Level 1", "", level.Id.ToString()],
                    ["", "", "A1", "", "A1", zone.Id.ToString()],
                    ["", "", "Facade", "", "Facade", facade.Id.ToString()],
                    ["", "", "", "", "", ""],
                ], Enumerable.Range(2, 6).Select(Row));
                // The id column is hidden in the sheet but is carried into each rename as Id.
                Assert.True(sheet.Column(6).IsHidden);
                // Row 3 is Building, and column 4 holds its new folder name. Row 5 is zone A1, and
                // column 5 holds its new name.
                sheet.Cell(3, 4).Value = "Block B";
                sheet.Cell(5, 5).Value = "A2";
                // Saved, with the workbook disposed at the end of the block, before ReadExcel
                // opens the same file.
                book.Save();
            }
            dialog.ReadExcel();
            dialog.Rename();

            Assert.True(dialog.DialogResult);
            Assert.Equal(
                [("Building", "Block B", null, null, building.Id.ToString()), (null, null, "A1", "A2", zone.Id.ToString())],
                dialog.ListRename.Where(r => r.FolderName != r.FolderNewName || r.ZoneName != r.ZoneNewName)
                    .Select(r => (NullIfEmpty(r.FolderName), NullIfEmpty(r.FolderNewName), NullIfEmpty(r.ZoneName), NullIfEmpty(r.ZoneNewName), r.Id)));
        }
        finally
        {
            // The sheet file is removed even when an assertion above fails.
            File.Delete(dialog.FilePath);
        }
    }

    private static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;

    [Fact]
    public async Task The_palette_renames_on_the_server_what_the_sheet_renames_also_after_a_row_whose_folder_is_unknown()
    {
        PluginStart.Start(backend.Url);
        IoC.Get<ILoginService>().Login(BackendStore.UserLogin, BackendStore.UserPassword);
        var token = IoC.Get<ILoginService>().CurrentUser.AccessToken;
        var projectService = IoC.Get<IProjectService>();
        var project = projectService.GetProject(BackendStore.ProjectId);
        Project.Instance = null;
        Project.Instance = project;
        await projectService.GetLocations(project, false);
        var palette = IoC.Get<BrowserPaletteViewModel>();
        PluginStart.Detach(palette);
        var groundFloorId = Guid.Parse(BackendStore.GroundFloorFolderId);
        var planId = Guid.Parse(BackendStore.PlanId);
        var folderService = IoC.Get<IFolderService>();
        var planService = IoC.Get<IPlanService>();
        try
        {
            using (PluginStart.Answer(dialog =>
            {
                // Any dialog other than the rename dialog gets false. For the rename dialog the
                // callback does what the user would and returns its DialogResult.
                if (dialog is not BatchRenameViewModel rename)
                    return false;
                // The user writes the sheet, renames in it and reads it back, with a first row of a
                // folder deleted meanwhile.
                rename.LoadZonesData();
                using (var book = new XLWorkbook(rename.FilePath))
                {
                    var sheet = book.Worksheet(rename.SheetName);
                    // Rows are keyed by the hidden id column, so the edits reach the seeded folder
                    // and plan whatever order the sheet lists them in.
                    var rows = sheet.RowsUsed().ToDictionary(row => row.Cell(6).GetString());
                    rows[BackendStore.GroundFloorFolderId].Cell(4).Value = "Ground floor B";
                    rows[BackendStore.PlanId].Cell(5).Value = "Ground floor plan B";
                    // Inserted above row 2, so the row for the unknown folder is read first; its
                    // fresh Guid matches no folder in the project.
                    var deleted = sheet.Row(2).InsertRowsAbove(1).Single();
                    deleted.Cell(2).Value = "Deleted";
                    deleted.Cell(4).Value = "Deleted B";
                    deleted.Cell(6).Value = Guid.NewGuid().ToString();
                    book.Save();
                }
                rename.ReadExcel();
                rename.Rename();
                return rename.DialogResult;
            }))
            {
                palette.BatchRename();
            }

            // Both names are fetched with the user's token after the rename, which shows that the
            // row for the unknown folder did not stop the later renames.
            Assert.Equal("Ground floor B", folderService.GetFolderSave(project, groundFloorId, token).Name);
            Assert.Equal("Ground floor plan B", planService.GetPlan(project, planId, token).Name);
        }
        finally
        {
            // Puts the seeded names back both in the tree and through the save calls, so later
            // tests in the collection find them unchanged.
            var groundFloor = folderService.GetFolderById(project.Root, groundFloorId);
            folderService.Rename(groundFloor, "Ground floor");
            folderService.RenameFolderSave(project, groundFloor, token);
            var plan = planService.GetPlanFromId(project.Root, planId);
            planService.Rename(plan, "Ground floor plan");
            planService.RenamePlanSave(project, plan, token);
        }
    }
}
