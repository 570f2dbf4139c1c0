/*
 * Lets the user browse folders below a given root to choose a destination. Initialize(rootId,
 * folder) sets the top boundary and the starting folder, and Up or Down move CurrentFolder.
 * ChangeFolder then rebuilds SubFolders from the folder's locations, keeping only folders. Done or
 * Cancel sets DialogResult, and CurrentFolder holds the chosen destination.
 */
using Caliburn.Micro;
using ZENVERO.Models.Models;
using ZENVERO.Utils.ViewModels;
using BELNOVIK.Switch.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZENVERO.CommonViews.ViewModels.PlansAndFolders;

public class MoveToViewModel : ViewModelBase
{
    private Guid RootId;
    public ObservableCollection<Folder> SubFolders { get; set; } = new ObservableCollection<Folder>();

    public MoveToViewModel(IWindowManager windowManager) : base(windowManager)
    {
    }

    public void Initialize()
    {
    }

    public void Initialize(Guid rootId, Folder folder)
    {
        RootId = rootId;
        CurrentFolder = folder;
        ChangeFolder();
    }

    public Folder CurrentFolder { get; set; }
    /// <summary>
    /// False at the root folder, e.g. after Initialize(rootId, root), which tells the view that
    /// going up is not allowed.
    /// </summary>
    public bool HasParent => CurrentFolder.Id != RootId;

    public void Up()
    {
        // Up does not check HasParent itself, so it relies on the view not offering it at the
        // root.
        CurrentFolder = CurrentFolder.Parent;
        ChangeFolder();
    }

    public void Down(Folder newFolder)
    {
        CurrentFolder = newFolder;
        ChangeFolder();
    }

    private void ChangeFolder()
    {
        // A new collection replaces the bound one, so SubFolders must be re-notified, and
        // HasParent is re-notified because CurrentFolder changed.
        SubFolders = new ObservableCollection<Folder>();
        SubFolders.AddRange(CurrentFolder.Locations.Where(l => l is Folder).Select(l => (Folder)l));
        NotifyOfPropertyChange(() => SubFolders);
        NotifyOfPropertyChange(() => HasParent);
        NotifyOfPropertyChange(() => CurrentFolder);
    }

    public void Done()
    {
        DialogResult = true;
    }

    public void Cancel()
    {
        DialogResult = false;
    }
}
