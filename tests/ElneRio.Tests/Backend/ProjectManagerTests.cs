using System.Text.Json.Nodes;
using Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ElneRio.Tests.Backend;

[Collection(BackendCollection.Name)]
public class ProjectManagerTests(BackendFixture backend)
{
    [Fact]
    public async Task Project_manager_lists_organizations_workspaces_and_projects_and_opens_only_Enterprise_ones()
    {
        // A second organization of the user, on an offer other than Enterprise.
        var starterId = BackendStore.Id(300);
        backend.Store.Save("organizations", "", starterId, new JsonObject { ["id"] = starterId, ["name"] = "Starter Organization" });
        backend.Store.Save("subscriptions", "", starterId, new JsonObject { ["subscription_id"] = BackendStore.Id(301), ["name"] = "Starter", ["offer_type"] = "Starter", ["is_free"] = true });
        using var provider = backend.SignedIn();
        var user = provider.GetRequiredService<ILoginService>().CurrentUser;
        var userService = provider.GetRequiredService<IUserService>();
        var organizationService = provider.GetRequiredService<IOrganizationService>();
        var projectService = provider.GetRequiredService<IProjectService>();

        // ProjectManagerViewModel.Initialize, then ChangeCurrentOrganization.
        Assert.False(await userService.IsUserFromDelivery(user));
        var organizations = (await organizationService.GetUserOrganizations(user)).ToList();
        Assert.Equal([BackendStore.OrganizationId, starterId], organizations.Select(o => o.Id).Order());
        var organization = organizations.Single(o => o.Id == BackendStore.OrganizationId);
        Assert.Equal("Enterprise", (await organizationService.GetOrganizationSubscription(user, organization.Id)).OfferType);
        Assert.Equal("Starter", (await organizationService.GetOrganizationSubscription(user, starterId)).OfferType);
        var workspace = Assert.Single(await provider.GetRequiredService<IWorkspaceService>().GetAllWorkspaces(organization, user.AccessToken));
        Assert.Equal(Guid.Parse(BackendStore.WorkspaceId), workspace.Id);
        var project = Assert.Single(await projectService.GetAllProjects(organization));
        Assert.Equal(BackendStore.ProjectId, project.Id);
        Assert.Equal(workspace.Id, project.WorkSpaceId);
        Assert.Empty(await projectService.GetAllProjects(organizations.Single(o => o.Id == starterId)));

        // ThenChangeProject, and the open-by-id command with its subscription gate.
        var opened = projectService.GetProject(project.Id);
        Assert.Equal(organization.Id, opened.OrganizationId);
        Assert.True(await userService.IsProjectEditor(opened, user.FcUserId, user.AccessToken));
        Assert.True(await organizationService.HasRightToOpen(opened.OrganizationId));
        Assert.False(await organizationService.HasRightToOpen(starterId));
    }
}
