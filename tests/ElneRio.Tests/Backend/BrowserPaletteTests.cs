using System.Net;
using Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.Backend;

[Collection(BackendCollection.Name)]
public sealed class BrowserPaletteTests(BackendFixture backend) : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temp directory, removed
    /// by Dispose.
    /// </summary>
    private readonly DirectoryInfo _files = Directory.CreateTempSubdirectory();

    public void Dispose() => _files.Delete(true);

    /// <summary>
    /// Seeding Random with the length makes the content repeatable: two calls with length 100 write
    /// the same 100 bytes.
    /// </summary>
    private FileInfo File(string name, int length)
    {
        var bytes = new byte[length];
        new Random(length).NextBytes(bytes);
        var path = Path.Combine(_files.FullName, name);
        // System.IO.File is spelled out because the File method of this class hides the static
        // class inside it.
        System.IO.File.WriteAllBytes(path, bytes);
        return new FileInfo(path);
    }

    [Fact]
    public async Task Folders_are_created_renamed_moved_reordered_and_deleted_and_plans_uploaded_and_read_back()
    {
        using var provider = backend.SignedIn();
        var folderService = provider.GetRequiredService<IFolderService>();
        var planService = provider.GetRequiredService<IPlanService>();
        var token = provider.GetRequiredService<ILoginService>().CurrentUser.AccessToken;
        var project = BackendFixture.OpenProject(provider);
        await provider.GetRequiredService<IProjectService>().GetLocations(project, false);

        var blockB = folderService.CreateFolder(project, project.Root, "Block B");
        var blockC = folderService.CreateFolder(project, project.Root, "Block C");
        folderService.Rename(blockB, "Block B2");
        // Rename changes the name on the local folder, and RenameFolderSave sends it; the server
        // copy read back below must show Block B2.
        folderService.RenameFolderSave(project, blockB, token);
        // MoveFolders after a drop of Block C on Block B2.
        var moved = Assert.Single(folderService.MoveToFolderSave(project, [blockC], blockB, token));
        // The local tree is moved by hand to match the server's move: out of its old parent, given
        // the order the server returned, then added under Block B2.
        folderService.Remove(blockC.Parent, blockC);
        blockC.Order = moved.Order;
        folderService.AddFolder(blockB, blockC);
        // A drop of Block B2 after Building A.
        folderService.SortByPosition(project.Root, false);
        blockB.Order = folderService.GetNewOrder(project.Root, blockB, folderService.GetFolderById(project.Root, Guid.Parse(BackendStore.BuildingFolderId)));
        // The server must keep the order computed locally and return it unchanged.
        Assert.Equal(blockB.Order, folderService.ReorderFolderSave(project, blockB, token).Order);

        var onServer = folderService.GetFolderSave(project, blockB.Id, token);
        Assert.Equal(("Block B2", blockB.Order), (onServer.Name, onServer.Order));
        Assert.Equal(blockB.Id, folderService.GetFolderSave(project, blockC.Id, token).ParentId);

        folderService.Remove(blockB, blockC);
        folderService.DeleteFolderSave(project.Id, blockC, token);
        // Deletion on the server is soft: the folder can still be read afterwards, with Enabled
        // false.
        Assert.False(folderService.GetFolderSave(project, blockC.Id, token).Enabled);

        // One file sent whole, one larger than a chunk sent in chunks; each read back from its url.
        foreach (var (file, mime) in new[] { (File("small plan.png", 70_000), "image/png"), (File("large plan.pdf", 5 * 1024 * 1024 + 70_000), "application/pdf") })
        {
            // The large file is 5 × 1024 × 1024 + 70,000 = 5,312,880 bytes, 70,000 past 5 MiB; the
            // small one is 70,000 bytes.
            var plan = await planService.CreatePlanAsync(project, blockB, file, mime);
            var readBack = planService.GetPlan(project, plan.Id, token);
            var download = Path.Combine(_files.FullName, "download");
            // Both files download to the same path, so the second download replaces the first
            // before it is compared.
            await provider.GetRequiredService<IMediaService>().GetImage(readBack.MediaResource, token, download, false);

            Assert.Equal(blockB.Id, readBack.ParentId);
            Assert.Equal(System.IO.File.ReadAllBytes(file.FullName), System.IO.File.ReadAllBytes(download));
        }
    }

    [Fact]
    public async Task A_folder_moved_on_the_web_keeps_its_subfolders_when_the_project_is_refreshed()
    {
        using var provider = backend.SignedIn();
        var folderService = provider.GetRequiredService<IFolderService>();
        var projectService = provider.GetRequiredService<IProjectService>();
        var project = BackendFixture.OpenProject(provider);
        await projectService.GetLocations(project, false);
        var blockB = folderService.CreateFolder(project, project.Root, "Block B");
        var level = folderService.CreateFolder(project, blockB, "Level 1");
        var blockC = folderService.CreateFolder(project, project.Root, "Block C");
        // Block B dropped on Block C on the web.
        folderService.MoveToFolderSave(project, [blockB], blockC, provider.GetRequiredService<ILoginService>().CurrentUser.AccessToken);

        // UpdateProjectLocations takes in the server's tree: Block B must now sit under Block C,
        // and the very same Level 1 object, not a new copy, must still be its only child.
        projectService.UpdateProjectLocations(project);

        var moved = Assert.Single(blockC.Locations.OfType<Folder>());
        Assert.Equal(blockB.Id, moved.Id);
        Assert.Same(level, Assert.Single(moved.Locations));
    }

    [Fact]
    public async Task An_error_reply_reaches_the_caller_with_its_status_and_message()
    {
        using var provider = backend.SignedIn();
        var project = BackendFixture.OpenProject(provider);
        // A folder that someone deleted on the web while the palette still shows it.
        var folder = provider.GetRequiredService<IFolderService>().AddFolder(project.Root, "Deleted on the web");

        var error = await Assert.ThrowsAsync<WebException>(() => provider.GetRequiredService<IPlanService>().CreatePlanAsync(project, folder, File("plan.png", 100), "image/png"));

        Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
        Assert.Equal($"folder {folder.Id} not found", error.Message);
    }
}
