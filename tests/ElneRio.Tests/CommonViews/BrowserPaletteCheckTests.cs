/*
 * Checks how TestAllChecked turns the Selected flags of a folder's entries into the palette's
 * check-all boxes and action flags, and how a set check-all box selects entries. Browse builds one
 * folder holding a plain plan, a plan whose Source is Ged, a subfolder and two zones, and makes it
 * the palette's CurrentFolder. Each test selects entries, calls TestAllChecked, then reads the
 * flags.
 */
using ElneRio.Tests.BusinessLogic;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.CommonViews;

public class BrowserPaletteCheckTests
{
    private static (BrowserPalette Palette, Folder Folder, Plan Plan, Plan GedPlan, Folder SubFolder, Zone Zone, Zone OtherZone) Browse()
    {
        var folder = new Folder { Name = "Level 1" };
        var plan = new Plan { Name = "Facade" };
        var gedPlan = new Plan { Name = "Site plan", Source = "Ged" };
        var subFolder = new Folder { Name = "Roof" };
        var zone = new Zone { Name = "A1" };
        var otherZone = new Zone { Name = "B2" };
        foreach (var location in new Localisation[] { plan, gedPlan, subFolder, zone, otherZone })
            folder.Locations.Add(location);
        var palette = new BrowserPalette(BusinessLogicProvider.Build()) { CurrentFolder = folder };
        return (palette, folder, plan, gedPlan, subFolder, zone, otherZone);
    }

    /// <summary>
    /// The check-all boxes and the flags that enable the palette's actions.
    /// </summary>
    private sealed record Checks(bool? All, bool? AllZones, bool OneOnly, bool OnlyOnePlan, bool OnlyFolder, bool OnlyOneZone,
        bool Zone, bool CheckedExceptZone, bool OnlyOneNoGed, bool SomeOnlyGed);

    [Fact]
    public void TestAllChecked_gives_each_check_box_and_action_the_state_of_the_selection()
    {
        var (palette, folder, plan, gedPlan, subFolder, zone, otherZone) = Browse();
        // Marks exactly the given entries and clears the rest, recomputes, then copies the flags
        // in Checks' field order, so record equality compares a whole state in one assertion.
        Checks Select(params Localisation[] selected)
        {
            foreach (var location in folder.Locations)
                location.Selected = selected.Contains(location);
            palette.TestAllChecked();
            return new Checks(palette.IsAllChecked, palette.IsAllZonesChecked, palette.IsOneOnlyChecked, palette.IsOnlyOnePlanChecked,
                palette.IsOnlyFolderChecked, palette.IsOnlyOneZoneChecked, palette.IsZoneChecked, palette.IsCheckedExceptZone,
                palette.IsOnlyOneNoGedChecked, palette.IsSomeOnlyGedChecked);
        }

        // With nothing selected, All and AllZones are false rather than null, yet SomeOnlyGed is
        // still true.
        Assert.Equal(new Checks(false, false, false, false, false, false, false, false, false, true), Select());
        Assert.Equal(new Checks(null, false, true, true, false, false, false, true, true, true), Select(plan));
        // One non-zone entry makes All null, meaning partly checked. The Ged plan differs from the
        // plain plan only in OnlyOneNoGed and SomeOnlyGed, which turn false.
        Assert.Equal(new Checks(null, false, true, true, false, false, false, true, false, false), Select(gedPlan));
        Assert.Equal(new Checks(null, false, true, false, true, false, false, true, true, true), Select(subFolder));
        // All three non-zone entries give All true while the zones stay unselected, so zones do
        // not count toward All.
        Assert.Equal(new Checks(true, false, false, false, false, false, false, true, false, false), Select(plan, gedPlan, subFolder));
        // One zone of two makes AllZones null, leaves All false and turns CheckedExceptZone false.
        Assert.Equal(new Checks(false, null, true, false, false, true, true, false, true, true), Select(zone));
        Assert.Equal(new Checks(false, true, false, false, false, true, true, false, false, true), Select(zone, otherZone));
    }

    [Fact]
    public void Checking_all_of_one_kind_unchecks_the_other_and_search_counts_only_the_names_found()
    {
        var (palette, _, plan, gedPlan, subFolder, zone, otherZone) = Browse();
        // Setting the flag and then calling TestAllChecked applies it, which selects both zones.
        palette.IsAllZonesChecked = true;
        palette.TestAllChecked();
        Assert.True(zone.Selected && otherZone.Selected);
        Assert.True(palette.IsAllZonesChecked);

        // Checking all non-zone entries clears the zone selection and resets AllZones to false.
        palette.IsAllChecked = true;
        palette.TestAllChecked();
        Assert.True(plan.Selected && gedPlan.Selected && subFolder.Selected);
        Assert.False(zone.Selected || otherZone.Selected);
        Assert.True(palette.IsAllChecked);
        Assert.False(palette.IsAllZonesChecked);

        palette.IsAllChecked = false;
        palette.SwitchToSearchMode(true);
        palette.TextSearch = "a";
        // In search mode the box acts only on entries whose names contain TextSearch, and
        // IsAllChecked stays true because every match is selected.
        palette.IsAllChecked = true;
        palette.TestAllChecked();
        // "Facade" and "Site plan" hold an a, "Roof" does not and stays unchecked.
        Assert.True(plan.Selected && gedPlan.Selected);
        Assert.False(subFolder.Selected);
        Assert.True(palette.IsAllChecked);

        // With the search cleared, Roof counts again, and since it is unselected the box becomes
        // null.
        palette.TextSearch = "";
        palette.TestAllChecked();
        Assert.Null(palette.IsAllChecked);
    }
}
