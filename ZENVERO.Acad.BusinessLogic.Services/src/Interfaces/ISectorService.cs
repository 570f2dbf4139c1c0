/*
 * Sector work for a Zoning: adding sectors, generating layouts, building a zone-list layout whose
 * ObjectId is returned, switching sector hatches on or off per folder, and changing sectors from
 * the UCS.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface ISectorService
{
    void AddSector(Database database, Transaction transaction, Zoning zoning);
    void GenerateLayout(Sector sector, Database database, Transaction transaction);
    ObjectId GenerateZoneListLayout(Project project, Zoning zoning, Database database, Transaction transaction, string exportPath, Folder folder, List<Plan> plans);
    void SectorHatchOnOff(Folder folder, bool off);
    bool CheckHasHatchOn(Folder folder);
    void ChangeSectorFromUcs(Database database, Transaction transaction, Zoning zoning);
}
