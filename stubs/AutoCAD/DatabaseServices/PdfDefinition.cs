// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Text;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A PDF file's page: ItemName is its number (empty = 1), the pages are the file's "/Type /Page" objects.</summary>
    public class PdfDefinition : UnderlayDefinition
    {
        internal override bool HasItem()
        {
            var pages = Regex.Matches(File.ReadAllText(SourceFileName, Encoding.Latin1), @"/Type\s*/Page(?![A-Za-z])").Count;
            return int.TryParse(string.IsNullOrEmpty(ItemName) ? "1" : ItemName, out var page) && page >= 1 && page <= pages;
        }
    }
}
