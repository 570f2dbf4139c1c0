// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An image file that raster images show; kept in the ACAD_IMAGE_DICT dictionary.</summary>
    public class RasterImageDef : DBObject
    {
        private const string DictionaryKey = "ACAD_IMAGE_DICT";
        public string SourceFileName { get; set; } = "";
        public string ActiveFileName { get; private set; } = "";
        public bool IsLoaded { get; private set; }
        public Vector2d Size { get; set; } = new Vector2d(1, 1);
        public Vector2d ResolutionMMPerPixel { get; set; } = new Vector2d(1, 1);

        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = database.Raw<DBDictionary>(database.NamedObjectsDictionaryId);
            return nod.Contains(DictionaryKey) ? nod.GetAt(DictionaryKey) : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            var existing = GetImageDictionary(database);
            if (!existing.IsNull) return existing;
            return database.OpenTracked<DBDictionary>(database.NamedObjectsDictionaryId, true).SetAt(DictionaryKey, new DBDictionary());
        }

        /// <summary>Loads the file when it exists (its pixel size is read from a PNG header).</summary>
        public void Load()
        {
            IsLoaded = File.Exists(SourceFileName);
            ActiveFileName = IsLoaded ? Path.GetFullPath(SourceFileName) : "";
            if (!IsLoaded) return;
            var head = new byte[24];
            using (var f = File.OpenRead(SourceFileName)) f.Read(head, 0, head.Length);
            if (head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                Size = new Vector2d((head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19], (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23]);
        }

        public void Unload(bool modifyDatabase) { IsLoaded = false; }
    }
}
