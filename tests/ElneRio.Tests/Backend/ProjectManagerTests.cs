/*
 * Walks through the service calls the project manager makes, against the shared test back end. On
 * the Free offer, a signed-in user sees exactly one organization, one workspace and one project,
 * and each matches the ids the store seeds. The project then links back to that workspace and
 * organization. The user is checked as an editor, and the right to open is read before and after
 * the fixture's offer is switched to Enterprise. The offer is fixture state shared across the
 * collection, so the test sets it first.
 */
using Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ElneRio.Tests.Backend;

/// <summary>
/// Shares the back end fixture with the other classes of this collection, whose tests xUnit runs
/// one after another rather than in parallel.
/// </summary>
[Collection(BackendCollection.Name)]
public class ProjectManagerTests(BackendFixture backend)
{
    [Fact]
    public async Task Project_manager_lists_organizations_workspaces_and_projects_and_opens_only_Enterprise_ones()
    {
        // Set first so the subscription read below sees Free, whatever offer an earlier test in
        // the collection left.
        backend.SetOffer("Free");
        using var provider = backend.SignedIn();
        var user = provider.GetRequiredService<ILoginService>().CurrentUser;
        var userService = provider.GetRequiredService<IUserService>();
        var organizationService = provider.GetRequiredService<IOrganizationService>();
        var projectService = provider.GetRequiredService<IProjectService>();

        // ProjectManagerViewModel.Initialize, then ChangeCurrentOrganization.
        Assert.False(await userService.IsUserFromDelivery(user));
        var organization = Assert.Single(await organizationService.GetUserOrganizations(user));
        Assert.Equal(BackendStore.OrganizationId, organization.Id);
        Assert.Equal("Free", (await organizationService.GetOrganizationSubscription(user, organization.Id)).OfferType);
        var workspace = Assert.Single(await provider.GetRequiredService<IWorkspaceService>().GetAllWorkspaces(organization, user.AccessToken));
        Assert.Equal(Guid.Parse(BackendStore.WorkspaceId), workspace.Id);
        var project = Assert.Single(await projectService.GetAllProjects(organization));
        Assert.Equal(BackendStore.ProjectId, project.Id);
        Assert.Equal(workspace.Id, project.WorkSpaceId);

        // ThenChangeProject, and the open-by-id command with its subscription gate: refused on the
        // unpaid offer, allowed once the organization is on Enterprise.
        var opened = projectService.GetProject(project.Id);
        Assert.Equal(organization.Id, opened.OrganizationId);
        Assert.True(await userService.IsProjectEditor(opened, user.FcUserId, user.AccessToken));
        // The same call on the same organization id answers false here and true after SetOffer, so
        // the open gate follows the offer at call time and not the project already fetched.
        Assert.False(await organizationService.HasRightToOpen(opened.OrganizationId));
        backend.SetOffer("Enterprise");
        Assert.True(await organizationService.HasRightToOpen(opened.OrganizationId));
    }
}
