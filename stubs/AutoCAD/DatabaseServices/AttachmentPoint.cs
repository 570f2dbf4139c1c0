// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseLeft = 10,
        BaseCenter = 11,
        BaseRight = 12,
        BaseAlign = 13,
        BottomAlign = 14,
        MiddleAlign = 15,
        TopAlign = 16,
        BaseFit = 17,
        BottomFit = 18,
        MiddleFit = 19,
        TopFit = 20,
        BaseMid = 21,
        BottomMid = 22,
        MiddleMid = 23,
        TopMid = 24,
    }
}
