using Caliburn.Micro;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;

namespace ElneRio.Tests.CommonViews;

/// <summary>
/// The warnings ProjectService finds on a refresh, shown by the dialogs as the palette opens them.
/// </summary>
public class RefreshWarningTests
{
    // Registered as AddBelnovikCommonViews registers them (its other dialogs hold WPF types, which
    // do not load here); showing them needs WPF, not done here.
    private static readonly IServiceProvider Views = new ServiceCollection()
        .AddSingleton<IWindowManager>(_ => null)
        .AddTransient<RefreshWarningViewModel>()
        .AddTransient<RefreshFolderWarningViewModel>()
        .BuildServiceProvider();

    [Fact]
    public void The_choice_is_preset_to_the_newer_copy_and_only_the_web_copy_confirms()
    {
        var at = new DateTime(2026, 3, 1, 8, 0, 0);
        // As GetLocationsZoningNeedRefresh reports them: a zoning changed on the web, one changed
        // locally, and a folder deleted on the web, which has no dates.
        var newerOnWeb = new RefreshWarning(Guid.NewGuid(), "Level 1", RefreshWarningReason.ZoningSettingsModified, at.AddHours(1), at);
        var newerHere = new RefreshWarning(Guid.NewGuid(), "Level 2", RefreshWarningReason.FileZipModified, at, at.AddHours(1));
        var deleted = new RefreshWarning(Guid.NewGuid(), "Roof", RefreshWarningReason.FolderDeletedOnWebApp, null, null);

        var dialog = Views.GetRequiredService<RefreshWarningViewModel>();
        dialog.Initialize(new List<RefreshWarning> { newerOnWeb });
        Assert.Equal(2, dialog.Option);
        dialog.Yes();
        Assert.True(dialog.DialogResult);

        dialog = Views.GetRequiredService<RefreshWarningViewModel>();
        dialog.Initialize(new List<RefreshWarning> { newerHere, deleted });
        Assert.Equal(1, dialog.Option);
        dialog.Yes();
        Assert.False(dialog.DialogResult);

        dialog = Views.GetRequiredService<RefreshWarningViewModel>();
        dialog.Initialize(new List<RefreshWarning> { newerOnWeb, newerHere, deleted });
        Assert.Equal(3, dialog.ListNewInWeb.Count);
        Assert.Equal(0, dialog.Option);
        Assert.False(dialog.OptionSelected);
    }

    [Fact]
    public void The_zone_changes_are_listed_without_the_ok_ones_and_taken_on_option_2()
    {
        // As GetZonesModified reports them for a zoning folder.
        var renamed = new RefreshFolderWarning { ZoneId = Guid.NewGuid(), Reason = RefreshFolderWarningReason.LayerRenamed, OldName = "A1", NewName = "A1 - Base" };
        var removed = new RefreshFolderWarning { ZoneId = Guid.NewGuid(), Reason = RefreshFolderWarningReason.LayerRemoved, OldName = "B2" };
        var ok = new RefreshFolderWarning { ZoneId = Guid.NewGuid(), Reason = RefreshFolderWarningReason.Ok, OldName = "C3" };

        var dialog = Views.GetRequiredService<RefreshFolderWarningViewModel>();
        dialog.Initialize(new List<RefreshFolderWarning> { renamed, ok, removed });
        Assert.Equal(new[] { renamed, removed }, dialog.ListErrors);
        Assert.False(dialog.OptionSelected);

        dialog.Option = 1;
        dialog.Yes();
        Assert.False(dialog.DialogResult);

        dialog.Option = 2;
        dialog.Yes();
        Assert.True(dialog.DialogResult);
    }
}
