using Autodesk.AutoCAD.DatabaseServices;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

/// <summary>
/// Recolouring operations on a drawing, each returning a success flag.
/// </summary>
public interface IDrawingColorService
{
    /// <summary>
    /// Processe the conversion of the Colored's entities to black color.
    /// </summary>
    bool ProcessBlack(Database database);
    /// <summary>
    /// Process a darker of the Colored's entities.
    /// </summary>
    bool ProcessDarker(Database database);
    /// <summary>
    /// Processes the conversion of the Colored's entities to grayscale color.
    /// </summary>
    bool ProcessGrayscale(Database database);
}
