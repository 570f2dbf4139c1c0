// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A file shown by underlay references (PDF pages); kept in a dictionary of the named objects dictionary.
    /// Loaded while its file holds the item it names, unless unloaded.
    /// </summary>
    public class UnderlayDefinition : DBObject
    {
        private bool unloaded;
        public string SourceFileName { get; set; } = "";
        public string ActiveFileName { get; private set; } = "";
        public string ItemName { get; set; } = "";
        public bool Loaded => !unloaded && File.Exists(SourceFileName) && HasItem();

        internal virtual bool HasItem() => true;

        public static string GetDictionaryKey(Type underlayDefinitionType) =>
            underlayDefinitionType == typeof(PdfDefinition) ? "ACAD_PDFDEFINITIONS" : "ACAD_" + underlayDefinitionType.Name.ToUpperInvariant() + "S";

        public void Load(string password)
        {
            unloaded = false;
            ActiveFileName = Loaded ? Path.GetFullPath(SourceFileName) : "";
        }

        public void Unload() { unloaded = true; }
    }
}
