// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>DXF filter: 0 = entity type names (comma-separated, * wildcards), 8 = layer names, -4 "&lt;OR"/"&lt;AND"/"&lt;NOT" groups; terms at one level are ANDed.</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }
        public TypedValue[] GetFilter() => (TypedValue[])values.Clone();

        internal bool Matches(Entity e)
        {
            int i = 0;
            return Group(e, ref i, "AND", null);
        }

        private bool Group(Entity e, ref int i, string kind, string end)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var v = values[i++];
                if (v.TypeCode == -4)
                {
                    var op = (v.Value as string ?? "").Trim().ToUpperInvariant();
                    if (op.StartsWith("<", StringComparison.Ordinal)) { var k = op.Substring(1); results.Add(Group(e, ref i, k, k + ">")); }
                    else if (op == end) break;
                    continue;
                }
                results.Add(Term(e, v));
            }
            return kind switch
            {
                "OR" => results.Any(r => r),
                "NOT" => !results.All(r => r),
                "XOR" => results.Count(r => r) == 1,
                _ => results.All(r => r),
            };
        }

        private static bool Term(Entity e, TypedValue v)
        {
            var pattern = Convert.ToString(v.Value) ?? "";
            switch (v.TypeCode)
            {
                case 0: return Like(Runtime.RXClass.GetClass(e.GetType()).DxfName, pattern);
                case 8: return Like(e.Layer, pattern);
                case 62: return e.ColorIndex == Convert.ToInt16(v.Value);
                // Any other DXF code matches every entity in this stub; AutoCAD filters on it.
                default: return true;
            }
        }

        private static bool Like(string value, string patterns) =>
            patterns.Split(',').Any(p => System.Text.RegularExpressions.Regex.IsMatch(value ?? "", "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    }
}
