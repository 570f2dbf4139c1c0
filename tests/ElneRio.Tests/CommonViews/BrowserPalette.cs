/*
 * Gives the tests a concrete palette over BrowserPaletteViewModelBase. Every dependency is
 * resolved from a provider such as BusinessLogicProvider builds, and the first base argument is
 * null. Only what the base class itself keeps is meant for tests: CurrentFolder, the check flags,
 * search mode and TestAllChecked. Every override but CurrentProjectChanged throws
 * NotSupportedException, so a test path that reaches a palette command or helper fails at once
 * instead of running half of it.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.CommonViews;

/// <summary>
/// The browser palette on the services the plug-in registers, without its AutoCAD side: ElneRio's
/// subclass, which does that side, does not build here.
/// </summary>
internal sealed class BrowserPalette : BrowserPaletteViewModelBase
{
    /// <summary>
    /// The services are passed in the order the base constructor takes them. The first argument is
    /// null, so no base code that needs it may run in these tests.
    /// </summary>
    public BrowserPalette(IServiceProvider services)
        : base(null, services.GetRequiredService<IContextService>(), services.GetRequiredService<IFolderService>(),
            services.GetRequiredService<IPlanService>(), services.GetRequiredService<IProjectService>(),
            services.GetRequiredService<ILoginService>(), services.GetRequiredService<IMultiLanguagesService>(),
            services.GetRequiredService<IPluginContextService>(), services.GetRequiredService<ILayerService>(),
            services.GetRequiredService<IMediaService>(), services.GetRequiredService<IFC1Logger>())
    {
    }

    // The plug-in reloads the project from the back end here.
    protected override void CurrentProjectChanged(object sender, EventArgs e) { }

    /// <summary>
    /// Each command throws, so a test that triggers one by accident fails with
    /// NotSupportedException.
    /// </summary>
    public override void SwitchProject() => throw new NotSupportedException();
    public override Task AddLocation() => throw new NotSupportedException();
    public override void RenameLocalisation() => throw new NotSupportedException();
    public override void DeleteLocalisation() => throw new NotSupportedException();
    protected override void DeleteCurrentFolder() => throw new NotSupportedException();
    /// <summary>
    /// These protected helpers throw as well, so any base code that calls them fails in the same
    /// way.
    /// </summary>
    protected override (Folder, Zone) GetZoneFromFolder(Guid zoneId, Folder folder) => throw new NotSupportedException();
    protected override bool VerifyZoningInfos(Folder folder, Folder mainFolder) => throw new NotSupportedException();
    public override void OpenPreview(Localisation localisation) => throw new NotSupportedException();
    /// <summary>
    /// The default checkCommandInProgress = true is repeated here, but C# takes an optional
    /// argument's default from the type the call is made on, not from the override that runs.
    /// </summary>
    public override void MoveInsideFolder(Localisation localisation, bool checkCommandInProgress = true) => throw new NotSupportedException();
    public override void AddMasterPlan() => throw new NotSupportedException();
    public override void EditLayer(MasterLayer masterLayer) => throw new NotSupportedException();
    public override void AddLayer() => throw new NotSupportedException();
    public override void EditLayer(SecondaryLayer secondaryLayer) => throw new NotSupportedException();
    public override void CreatePartitioning() => throw new NotSupportedException();
    public override void PublishAllProject() => throw new NotSupportedException();
    public override void PublishCurrentFolder() => throw new NotSupportedException();
    public override void PublishCurrentZones() => throw new NotSupportedException();
    public override void PublishToProject(bool onlySelected = true, bool checkCommandInProgress = true) => throw new NotSupportedException();
    public override void DisplayProjectZonesPlansCount() => throw new NotSupportedException();
    public override void ActiveLayer(Layer layer, bool forceActive = false) => throw new NotSupportedException();
    public override void RenameLayer(Layer layer) => throw new NotSupportedException();
    public override void DeleteLayer(MasterLayer masterLayer) => throw new NotSupportedException();
    public override void DeleteLayer(SecondaryLayer layer) => throw new NotSupportedException();
    public override void RenameCurrentLocalisation() => throw new NotSupportedException();
    public override void HideZoneHatch() => throw new NotSupportedException();
    public override void ShowZoneHatch() => throw new NotSupportedException();
    public override void ShowAllHatches() => throw new NotSupportedException();
    public override void HideAllHatches() => throw new NotSupportedException();
    public override void RefreshZoningDisplay() => throw new NotSupportedException();
    public override void RefreshItems() => throw new NotSupportedException();
    public override void ExportZonesList() => throw new NotSupportedException();
    protected override void DuplicateFolder(Folder folder) => throw new NotSupportedException();
    public override void SortZones() => throw new NotSupportedException();
    public override void BatchRename() => throw new NotSupportedException();
    public override void AddCurrentFile() => throw new NotSupportedException();
}
