// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class DocumentExtension
    {
        /// <summary>Closes the document without saving.</summary>
        public static void CloseAndDiscard(this Document doc) => doc.Close();

        /// <summary>Saves the drawing under the file name, then closes the document.</summary>
        public static void CloseAndSave(this Document doc, string fileName)
        {
            doc.Database.SaveAs(fileName, DwgVersion.Current);
            doc.Name = doc.Database.Filename;
            doc.Close();
        }
    }
}
