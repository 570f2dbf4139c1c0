// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        NotApplicable = 1,
        InvalidInput = 2,
        KeyNotFound = 3,
        NullObjectId = 4,
        WasErased = 5,
        NotOpenForWrite = 6,
        FileNotFound = 7,
        FilerError = 8,
        DuplicateKey = 9,
        UnknownHandle = 10,
        GeneralModelingFailure = 11,
        InvalidIndex = 12,
        DrawingFileCannotBeOpened = 13,
        OnLockedLayer = 14,
    }
}
