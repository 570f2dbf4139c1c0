// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        LayerName = 8,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataReal = 1040,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
    }
}
