using Autodesk.AutoCAD.Colors;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadServices;

[Collection(AcadDocuments.Name)]
public class ZoneColorTests : AcadDocumentTest
{
    /// <summary>
    /// The colour a new zone's hatch takes (ZoneService through IZoneColorService): that of the
    /// keyword of the project's language, from the ZoneColors table, that starts the zone name or
    /// one of its words.
    /// </summary>
    [Theory]
    [InlineData("fr", "Séjour 2", "76,171,242")]
    [InlineData("fr", "Grand couloir", "132,143,157")]
    [InlineData("fr", "Escalier B", "235,187,28")]
    [InlineData("en", "Roof 2", "233,79,61")]
    // The longest keyword found wins.
    [InlineData("en", "Roof terrace", "73,203,12")]
    // Inside a word: the default orange.
    [InlineData("en", "Townhall", "255,128,41")]
    [InlineData("", "Main hall", "76,171,242")]
    [InlineData("de", "Balcony", "255,128,41")]
    public void A_zone_takes_the_colour_of_the_keyword_its_name_starts_a_word_with(string locale, string name, string rgb)
    {
        var previous = Project.Instance;
        Project.Instance = new Project { Id = Guid.NewGuid().ToString(), Locale = locale };
        try
        {
            var color = Service<IZoneColorService>().GetZoneColor(new Zone { Id = Guid.NewGuid(), Name = name });

            Assert.Equal(new ColorConverter().ConvertFromString(rgb) as Color, color);
        }
        finally
        {
            Project.Instance = previous;
        }
    }
}
