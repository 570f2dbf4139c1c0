/*
 * Exercises the folder service on in-memory folder trees made from the model types, with no back
 * end. The tests cover sorting by Order at every level, adding entries without duplicates, moving
 * a folder between parents, and the depth limit on occupied-site renovation projects.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Exceptions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.BusinessLogic;

public class FolderServiceTests
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own provider
    /// and service.
    /// </summary>
    private readonly IFolderService _folderService = BusinessLogicProvider.Build().GetRequiredService<IFolderService>();

    [Fact]
    public void SortByPosition_orders_every_level_with_unordered_entries_first()
    {
        var root = new Folder();
        var folder = new Folder { Order = 2048 };
        var plan = new Plan { Order = 1024 };
        var unordered = new Plan();
        var second = new Plan { Order = 5 };
        var first = new Plan { Order = 1 };
        _folderService.AddFolder(root, folder);
        _folderService.AddPlan(root, plan);
        _folderService.AddPlan(root, unordered);
        _folderService.AddPlan(folder, second);
        _folderService.AddPlan(folder, first);

        // Called with true, the test expects nested levels to be sorted as well: inside folder,
        // first (Order 1) comes before second (Order 5).
        _folderService.SortByPosition(root, true);

        // Unordered has no Order and comes before plan (1024) and folder (2048), so an unset Order
        // sorts first.
        Assert.Equal(new Localisation[] { unordered, plan, folder }, root.Locations);
        Assert.Equal(new Localisation[] { first, second }, folder.Locations);
    }

    [Fact]
    public void AddFolder_and_AddPlan_hang_each_entry_once_under_its_parent()
    {
        var parent = new Folder();
        var folder = _folderService.AddFolder(parent, "Level 1");
        var plan = new Plan { Id = folder.Id };

        _folderService.AddPlan(parent, plan);
        // A second plan with the same Id and a repeated AddFolder add nothing, leaving the parent
        // with two entries. The plan that shares the folder's Id is still kept alongside the
        // folder.
        _folderService.AddPlan(parent, new Plan { Id = folder.Id });
        _folderService.AddFolder(parent, folder);

        Assert.Equal(new Localisation[] { folder, plan }, parent.Locations);
        Assert.Same(parent, folder.Parent);
        Assert.Same(parent, plan.Parent);
    }

    [Fact]
    public void MoveTo_moves_a_folder_and_refuses_one_that_its_parent_does_not_hold()
    {
        var from = new Folder();
        var to = new Folder();
        var folder = _folderService.AddFolder(from, "A");

        _folderService.MoveTo(folder, to);

        Assert.Empty(from.Locations);
        Assert.Same(folder, Assert.Single(to.Locations));
        Assert.Same(to, folder.Parent);
        // A folder whose Parent points at from but which from's Locations does not hold makes
        // MoveTo throw KeyNotFoundException, and to still has just its one entry.
        Assert.Throws<KeyNotFoundException>(() => _folderService.MoveTo(new Folder { Parent = from }, to));
        Assert.Single(to.Locations);
    }

    [Fact]
    public void Renovation_projects_refuse_a_folder_below_the_third_level()
    {
        var project = new Project { Id = "project", IsOccupiedSiteRenovation = true };
        // Level 3 is the deepest level the test allows, so any child of this folder would be one
        // level too deep.
        var deepest = new Folder { Level = 3 };
        _folderService.AddFolder(project.Root, deepest);

        Assert.Throws<FolderMaxDepthException>(() => _folderService.CreateFolder(project, deepest, "Too deep"));
        // Moving a folder under deepest is refused just as creating one is, and the empty
        // Locations below confirms that neither path added a child before throwing.
        Assert.Throws<FolderMaxDepthException>(() => _folderService.MoveToFolderSave(project, [new Folder()], deepest, "token"));
        Assert.Empty(deepest.Locations);
    }
}
