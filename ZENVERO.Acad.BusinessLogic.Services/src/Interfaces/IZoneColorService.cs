/*
 * Maps a Zone to an AutoCAD Color, and a Color back to a zone type string.
 */
using Autodesk.AutoCAD.Colors;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IZoneColorService
{
    Color GetZoneColor(Zone zone);
    string GetZoneTypeByColor(Color color);
}
