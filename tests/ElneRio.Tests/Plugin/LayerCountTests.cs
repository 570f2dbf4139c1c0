/*
 * Feeds two zoning rows to the layer count view model and checks the DataTable it builds. The
 * table has a name column, a zone count column and a main-layer column, then one column per
 * secondary layer, with null counts stored as DBNull. Setting ShowDiffOnly and calling InitData
 * with no arguments rebuilds the table from the rows given before, keeping only the row marked
 * HasDiff.
 */
using System.Data;
using Caliburn.Micro;
using ElneRio.Tests.Backend;
using ElneRio.ViewModels;

namespace ElneRio.Tests.Plugin;

[Collection(BackendCollection.Name)]
public class LayerCountTests
{
    [Fact]
    public void The_table_has_a_row_per_zoning_with_its_zones_and_plans_per_layer_and_can_keep_the_short_ones()
    {
        PluginStart.Start();
        var count = IoC.Get<LayerCountViewModel>();
        count.ShowDiffOnly = false;
        // As DisplayProjectZonesPlansCount counts them: zones, then the plans of the main layer and
        // of each secondary layer, none where the zoning has no such layer.
        count.InitData(
        [
            new LayerCountList { ZoningName = "Building / Level 1", ZoningCount = 3, LayerCount = [3, 3, null] },
            new LayerCountList { ZoningName = "Building / Level 2", ZoningCount = 2, LayerCount = [2, null, 1], HasDiff = true },
        ], ["Electricity", "Plumbing"]);

        object[][] Rows() => count.Datas.Rows.Cast<DataRow>().Select(row => row.ItemArray).ToArray();
        // Skip(3) passes over the name, zone and main-layer columns, so the remaining names must
        // follow the layer list in its order.
        Assert.Equal(["Electricity", "Plumbing"], count.Datas.Columns.Cast<DataColumn>().Skip(3).Select(c => c.ColumnName));
        // Level 1's missing Plumbing plan and Level 2's missing Electricity plan both show up as
        // DBNull.Value in the item arrays.
        Assert.Equal([["Building / Level 1", 3, 3, 3, DBNull.Value], ["Building / Level 2", 2, 2, DBNull.Value, 1]], Rows());

        count.ShowDiffOnly = true;
        count.InitData();
        Assert.Equal([["Building / Level 2", 2, 2, DBNull.Value, 1]], Rows());
    }
}
