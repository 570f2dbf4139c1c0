/*
 * Revit import error with a number and a parameter string.
 */
namespace ZENVERO.Models.Models
{
    public class RevitImportError
    {
        public int NumError { get; set; }
        public string Param { get; set; }
    }
}
