/*
 * Builds keyword-to-colour tables from an embedded zone-colour CSV and uses them to pick a hatch
 * colour from a zone's name, or to map a colour back to a zone type. The constructor parses every
 * row, fills one keyword table per language column and a colour-to-type table, and stores both in
 * static fields shared by all instances. GetZoneColor reads the project locale to choose a table;
 * GetZoneTypeByColor only reads the colour table.
 */
using Autodesk.AutoCAD.Colors;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils.Extensions;
using LumenWorks.Framework.IO.Csv;
using System.Resources;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class ZoneColorService : IZoneColorService
    {
        private readonly IContextService _contextService;
        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// Keyed by the CSV header of each language column; each value lists that language's
        /// keywords, longest first.
        /// </summary>
        private static Dictionary<string, IOrderedEnumerable<KeyValuePair<string, Color>>> _colorFromKeywordsByLanguages =
            new Dictionary<string, IOrderedEnumerable<KeyValuePair<string, Color>>>();

        /// <summary>
        /// Holds the first row's name seen for each colour, across all rows.
        /// </summary>
        private static Dictionary<Color, string> _typesByColor = new Dictionary<Color, string>();

        public ZoneColorService(IContextService contextService, IFC1Logger fc1Logger)
        {
            _contextService = contextService;
            _fc1Logger = fc1Logger;

            _fc1Logger.Information(FC1LoggerForWhat.FC1Business, $"Read zonoeColors file");

            using StreamReader stream = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(ZENVERO.Resources.Files.ZoneColors)));
            CsvReader zoneColorsCsv = new CsvReader(stream, true);
            var headers = zoneColorsCsv.GetFieldHeaders();
            var rows = zoneColorsCsv.ToArray();
            // Language columns start at index 2, so a CSV with only Name and Color fills no
            // keyword table.
            for (int i = 2; i < headers.Length; i++)
            {
                // First two columns are Name (always being in the default language) and Color
                var dico = new Dictionary<string, Color>();
                foreach (var r in rows)
                {
                    var color = new ColorConverter().ConvertFromString(r[1]) as Color;
                    var keywords = r[i].Split(';');
                    foreach (var keyword in keywords)
                    {
                        // When two rows share a keyword, the earlier row's colour is kept. Empty
                        // entries, such as those from a blank cell, are skipped.
                        if (!dico.ContainsKey(keyword) && !string.IsNullOrEmpty(keyword))
                            dico.Add(keyword, color);
                    }

                    if (!_typesByColor.ContainsKey(color))
                    {
                        _typesByColor.Add(color, r[0]);
                    }
                }

                // We sort the keywords per string legnth so that we can catch the longesr one (e.g. rather catch "V.R.D" than catching only "V.R." if it exists)
                _colorFromKeywordsByLanguages[headers[i]] = dico.OrderByDescending(kv => kv.Key.Length);
            }
        }

        public Color GetZoneColor(Zone zone)
        {
            _fc1Logger.Information(
                FC1LoggerForWhat.FC1Business, $"ZoneColorService/GetZoneColor zone={zone.Id}"
            );

            var defaultColor = new ColorConverter().ConvertFromString(ZENVERO.Acad.Utils.Constants.DefaultWorkHatchColor) as Color; // Orange
            var locale = _contextService.Project.Locale;
            // With no project locale, the "en" column is used; a locale that matches no header
            // falls through to the default colour.
            if (string.IsNullOrEmpty(locale)) locale = "en";
            if (_colorFromKeywordsByLanguages.ContainsKey(locale))
            {
                foreach (var kv in _colorFromKeywordsByLanguages[locale])
                {
                    // The keyword is searched in the accent-stripped name, but the preceding
                    // character is read from the original name. Only the first occurrence is
                    // checked.
                    int index = zone.Name
                        .RemoveAccents()
                        .IndexOf(kv.Key, StringComparison.InvariantCultureIgnoreCase);
                    // A match counts only at the start of the name or right after a space. For
                    // example, in "Zone VRD", "VRD" is at index 5 and index 4 is a space, so it
                    // matches. A miss gives -1, which fails both tests.
                    if ((index - 1 >= 0 && zone.Name[index - 1] == ' ') || index == 0)
                        return kv.Value;
                }
            }

            return defaultColor;
        }

        public string GetZoneTypeByColor(Color color)
        {
            string type = "";
            foreach (var kv in _typesByColor)
            {
                // The loop does not stop at a match, so the last equal colour wins. It returns ""
                // if no colour matches.
                if (kv.Key == color)
                {
                    type = kv.Value;
                }
            }

            return type;
        }
    }
}
