/*
 * Drives the project services against the back end that BackendFixture hosts for the whole
 * collection. Each test signs in through a fresh provider and opens the fixture's project as
 * Project.Instance. Most tests then call GetLocations before GetItems and check the model built
 * from the store's records. Some tests edit the store between two loads, or save through a
 * service, and expect the next load to reflect it. The store is shared and edits persist, so a
 * renamed folder, an added folder or form instance and a changed status remain for the tests that
 * run later.
 */
using Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;

namespace ElneRio.Tests.Backend;

[Collection(BackendCollection.Name)]
public class ProjectLoadTests(BackendFixture backend)
{
    /// <summary>
    /// Store ids are strings. G parses them into the Guids the model uses and throws on text that
    /// is not a Guid.
    /// </summary>
    private static Guid G(string id) => Guid.Parse(id);

    [Fact]
    public async Task Loading_a_project_fills_it_and_a_second_load_brings_the_changes_made_on_the_server()
    {
        using var provider = backend.SignedIn();
        var projectService = provider.GetRequiredService<IProjectService>();
        var folderService = provider.GetRequiredService<IFolderService>();
        var project = BackendFixture.OpenProject(provider);

        // BrowserPaletteViewModel.CurrentProjectChanged, then RefreshItems.
        Assert.Empty(await projectService.GetLocationsZoningNeedRefresh(project, null));
        // GetLocations builds the folder tree under project.Root. GetItems, called after it as the
        // palette does, fills plans with observations and the project with statuses, trades,
        // modules and phases.
        await projectService.GetLocations(project, false);
        await projectService.GetItems(project);

        // GetFolderById searches from the folder it is given, so the floors are looked up under
        // the building rather than under the root.
        var building = folderService.GetFolderById(project.Root, G(BackendStore.BuildingFolderId));
        var groundFloor = folderService.GetFolderById(building, G(BackendStore.GroundFloorFolderId));
        Assert.NotNull(folderService.GetFolderById(building, G(BackendStore.FirstFloorFolderId)));
        var plan = provider.GetRequiredService<IPlanService>().GetPlanFromId(groundFloor, G(BackendStore.PlanId));
        Assert.Equal(G(BackendStore.ObservationId), Assert.Single(plan.Observations).Id);
        Assert.Equal([G(BackendStore.OpenStatusId), G(BackendStore.ClosedStatusId)], project.ObservationStatus.Select(s => s.Id).Order());
        Assert.Equal(G(BackendStore.TradeId), Assert.Single(project.Trades).Id);
        // The predicate lets other modules exist. Only one of them may have this id.
        Assert.Equal(G(BackendStore.ModuleId), Assert.Single(project.Modules, m => m.Id == G(BackendStore.ModuleId)).Id);
        Assert.Equal(G(BackendStore.PhaseId), Assert.Single(project.Phases).Id);

        // Someone renames a folder and adds one on the web.
        var renamed = backend.Store.Get("folders", project.Id, BackendStore.FirstFloorFolderId);
        renamed["name"] = "Level 1";
        backend.Store.Save("folders", project.Id, BackendStore.FirstFloorFolderId, renamed);
        // DeepClone copies the renamed folder's node, so the added folder keeps every other field
        // and gets its own id and name.
        var added = (System.Text.Json.Nodes.JsonObject)renamed.DeepClone();
        added["id"] = BackendStore.Id(400);
        added["name"] = "Roof";
        backend.Store.Save("folders", project.Id, BackendStore.Id(400), added);

        // RefreshProject.
        Assert.Empty(await projectService.GetLocationsZoningNeedRefresh(project, new() { [building.Id] = building.Name }));
        await projectService.GetLocations(project, false);

        // The building is looked up again because the reload rebuilt the folder tree, and the
        // earlier reference is not relied on.
        building = folderService.GetFolderById(project.Root, G(BackendStore.BuildingFolderId));
        Assert.Equal("Level 1", folderService.GetFolderById(building, G(BackendStore.FirstFloorFolderId)).Name);
        Assert.Equal("Roof", folderService.GetFolderById(building, G(BackendStore.Id(400))).Name);
        // Trades still number one after a reload of locations only.
        Assert.Single(project.Trades);
    }

    [Fact]
    public async Task Items_palette_saves_an_observation_status_that_the_next_load_reads_back()
    {
        using var provider = backend.SignedIn();
        var projectService = provider.GetRequiredService<IProjectService>();
        var project = BackendFixture.OpenProject(provider);
        await projectService.GetLocations(project, false);
        await projectService.GetItems(project);
        var observation = Observation(provider, project);

        // ItemsPaletteViewModelBase.SetStatus then WriteObservation.
        var newStatusId = observation.Status.ToStatuses.First(s => s.Id != observation.Status.Id).Id;
        observation.Status = project.ObservationStatus.Single(s => s.Id == newStatusId);
        // The save sends the signed-in user's access token. Its reply carries the status id that
        // the server stored.
        var saved = await provider.GetRequiredService<IObservationService>().ModifyObservationSave(project, observation, provider.GetRequiredService<ILoginService>().CurrentUser.AccessToken);
        Assert.Equal(newStatusId, saved.StatusId);

        // A fresh GetItems rebuilds the observations, so the observation is looked up again
        // instead of reusing the local object.
        await projectService.GetItems(project);
        Assert.Equal(newStatusId, Observation(provider, project).Status.Id);
    }

    [Fact]
    public async Task Items_load_with_a_form_instance_that_was_never_updated()
    {
        using var provider = backend.SignedIn();
        var projectService = provider.GetRequiredService<IProjectService>();
        var project = BackendFixture.OpenProject(provider);
        var id = BackendStore.Id(500);
        // This record has created_by but no updated_by field at all.
        backend.Store.Save("form_instances", BackendStore.ProjectId, id, new System.Text.Json.Nodes.JsonObject
        {
            ["id"] = id, ["form_id"] = BackendStore.FormId, ["plan_id"] = BackendStore.PlanId, ["status_id"] = BackendStore.OpenStatusId,
            ["enabled"] = true, ["created_by"] = BackendStore.UserId
        });

        await projectService.GetLocations(project, false);
        await projectService.GetItems(project);

        var instance = Assert.Single(provider.GetRequiredService<IPlanService>().GetPlanFromId(project.Root, G(BackendStore.PlanId)).FormInstances);
        Assert.Equal(BackendStore.UserId, instance.CreatedBy.FcUserId);
        // The missing updater loads as null, and the rest of the item load goes through.
        Assert.Null(instance.UpdatedBy);
    }

    private static Observation Observation(ServiceProvider provider, Project project) =>
        provider.GetRequiredService<IPlanService>().GetPlanFromId(project.Root, G(BackendStore.PlanId)).Observations.Single(o => o.Id == G(BackendStore.ObservationId));

    [Fact]
    public async Task See_documents_on_web_finds_the_zoning_documents_folder_once_it_exists()
    {
        using var provider = backend.SignedIn();
        var documentService = provider.GetRequiredService<IFcDocumentService>();
        var token = provider.GetRequiredService<ILoginService>().CurrentUser.AccessToken;
        var project = BackendFixture.OpenProject(provider);
        const string folderName = "Plugin CAD zoning";
        // Before the folder exists, the lookup by name returns null rather than failing.
        Assert.Null(await documentService.GetFolderByName(project, folderName, token));

        // As ZoningService creates it when it publishes a zone list.
        var folder = await documentService.CreateDocumentSave(project, new FcDocument { Id = Guid.NewGuid(), Name = folderName, Type = FcDocumentType.Folder }, null, "", token);

        // The folder found by name has the id of the one just created.
        Assert.Equal(folder.Id, (await documentService.GetFolderByName(project, folderName, token)).Id);
    }
}
