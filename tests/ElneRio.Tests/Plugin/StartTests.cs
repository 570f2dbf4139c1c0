using System.Reflection;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using ZENVERO.Resources;

namespace ElneRio.Tests.Plugin;

public class StartTests
{
    // Plugin.InitializeRibbon and UpdateRibbonTheme hand Images members to the ribbon, and
    // PaletteManager.Initialize makes each palette's icon from Belnovik_v2 (new System.Drawing.Icon);
    // an image that can't be read stops the start there.
    [Fact]
    public void The_images_of_the_ribbon_and_the_palettes_load_and_the_palette_icon_is_an_icon()
    {
        var images = typeof(Images).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(byte[]));

        Assert.All(images, image => image.GetValue(null));
        Assert.NotEmpty(Images.RibpowerDark);
        Assert.Equal(new byte[] { 0, 0, 1, 0 }, Images.Belnovik_v2[..4]);
    }

    // OnInitialized awaits CheckVersion before it builds the ribbon and signs in again: with the
    // version server out of reach, the check is logged and the start goes on.
    [Fact]
    public async Task The_version_check_at_the_first_Idle_lets_the_start_go_on_when_the_server_cannot_be_reached()
    {
        PluginStart.Start($"http://127.0.0.1:{BusinessLogic.LoginServiceTests.FreePort()}");
        var plugin = (ElneRio.Plugin)RuntimeHelpers.GetUninitializedObject(typeof(ElneRio.Plugin));
        foreach (var field in typeof(ElneRio.Plugin).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
            if (field.Name is "_settingsService" or "_softwareVersionService" or "_fc1Logger")
                field.SetValue(field.IsStatic ? null : plugin, IoC.GetInstance(field.FieldType, null));

        var checkVersion = typeof(ElneRio.Plugin).GetMethod("CheckVersion", BindingFlags.NonPublic | BindingFlags.Instance)!;

        Assert.Null(await Record.ExceptionAsync(() => (Task)checkVersion.Invoke(plugin, null)!));
    }
}
