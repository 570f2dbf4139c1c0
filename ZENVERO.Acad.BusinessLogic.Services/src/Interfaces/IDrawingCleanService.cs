using Autodesk.AutoCAD.DatabaseServices;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

/// <summary>
/// Bulk cleanup operations on a drawing database; each Process method reports success as a bool.
/// </summary>
public interface IDrawingCleanService
{
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all except the descriptive layer, all external references,
    /// all unwanted blocks and orphaned entries, plot settings, and Groups. Also, sorts geometries into z-order and
    /// finally audits the drawing for any errors.
    /// </summary>
    bool ProcessClean(Database database);
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all hatches.
    /// </summary>
    bool ProcessHatchClean(Database database);
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all Lineweight except the argument.
    /// </summary>
    bool ProcessLineWeightCleanCommand(Database database, LineWeight lineWeight);
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all items selected.
    /// </summary>
    bool ProcessRemoveEntities(Database database, ObjectId[] selectedIds);
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all layouts except Work and Model.
    /// </summary>
    bool ProcessRemoveLayouts(Database database);
    /// <summary>
    /// Processes the cleaning of a drawing's database by removing all Wipeout entities.
    /// </summary>
    bool ProcessWipeoutClean(Database database);
    /// <summary>
    /// Modifications to achieve a 1:1 scale in the current drawing.
    /// </summary>
    /// <param name="ratio">The actual drawing scale</param>
    bool ProcessFScale(Database database, double ratio);
    /// <summary>
    /// Unlike the Process methods, this works inside a transaction the caller owns, so the caller
    /// must commit it.
    /// </summary>
    void PurgeLayers(Database database,Transaction transaction, string layerPrefix);
    /// <summary>
    /// Runs in the caller's transaction; the prefix selects which block names are affected.
    /// </summary>
    void PurgeBlocks(Database database, Transaction transaction, string prefix);
    /// <summary>
    /// Takes only the database, so it manages its own transaction rather than joining the caller's.
    /// </summary>
    void EraseProxies(Database database);
}
