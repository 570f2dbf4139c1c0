// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>What a plug-in implements so that the host initialises it on load and terminates it on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
