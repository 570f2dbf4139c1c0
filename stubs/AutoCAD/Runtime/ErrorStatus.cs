// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        NotApplicable = 3,
        InvalidInput = 5,
        KeyNotFound = 50,
        NullObjectId = 80,
        WasErased = 84,
        NotOpenForWrite = 86,
        FileNotFound = 115,
        FilerError = 117,
        DuplicateKey = 158,
        UnknownHandle = 199,
        GeneralModelingFailure = 374,
        InvalidIndex = 106,
        DrawingFileCannotBeOpened = 302,
    }
}
