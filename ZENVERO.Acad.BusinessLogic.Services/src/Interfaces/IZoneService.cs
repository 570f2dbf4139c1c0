/*
 * Zone handling inside a drawing: creating a zone from an MText, a boundary Polyline and optional
 * islands, then recoloring, renaming, deleting, invalidating, zooming and toggling hatches.
 * Coordinates can also be read back as DTOs. Members that take a Transaction must run while the
 * caller's transaction is open.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Dtos.Metadata;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IZoneService
{
    /// <summary>
    /// islands is nullable, so a caller may pass null instead of a list.
    /// </summary>
    void AddZone(Zoning zoning,
        Database database, 
        Transaction transaction, 
        MText text,
        Polyline polyline,
        List<Entity>? islands,
        EventHandler eventHandler);
    
    void UpdateColor(Zone zone, string color, Database database, Transaction transaction);
    void GenerateLayout(Zone zone, Database database, Transaction transaction);
    void ZoomOnZone(Zone zone, Folder folder);
    void ZoneHatchOnOff(Zone zone, Folder folder, bool Off);
    /// <summary>
    /// This is the list overload of the single-zone ZoneHatchOnOff, taking the same folder and
    /// flag.
    /// </summary>
    void ZoneHatchOnOff(List<Zone> zones, Folder folder, bool Off);
    void RenameZone(Database database, Transaction transaction, Zone zone, string newName, bool ignoreMtext = false);
    void DeleteZone(Database database, Transaction transaction, Zone zone, bool ignoreWorkHatch = false);
    void InvalidateZone(Database database, Transaction transaction, Zone zone, EventHandler eventHandler);
    bool CheckHasHatchOn(Folder folder);

    string GetColor(Database database, Transaction transaction, Zone zone);

    List<PointDto> GetCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone);

    TextCoordinatesDto GetTextCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone);

    /// <summary>
    /// Returns a list of point lists, unlike GetCoordinate, which returns a single list.
    /// </summary>
    List<List<PointDto>> GetislandsCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone);
}
