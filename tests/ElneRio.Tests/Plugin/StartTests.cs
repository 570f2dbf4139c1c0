using System.Reflection;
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
}
