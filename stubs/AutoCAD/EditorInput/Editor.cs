// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The command line. Prompts take their answers from Input, queued beforehand as a user would give them:
    /// a string as typed ("" = Enter), a Point3d clicked, an ObjectId (or (ObjectId, Point3d)) picked, an ObjectId[]
    /// selected, or a PromptStatus (Cancel = Esc). An empty queue answers Cancel.
    /// </summary>
    public sealed class Editor
    {
        private ObjectId[] implied = Array.Empty<ObjectId>();
        private ViewTableRecord view = new ViewTableRecord();

        internal Editor(Document document) { Document = document; }

        public Document Document { get; }
        public Queue<object> Input { get; } = new();
        public List<string> Messages { get; } = new();
        public List<object[]> Commands { get; } = new();
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>
        /// This is always true in this stub, whereas AutoCAD reports here whether the editor is
        /// idle and can take a command.
        /// </summary>
        public bool IsQuiescent => true;

        private object Next(string prompt)
        {
            if (!string.IsNullOrEmpty(prompt)) Messages.Add(prompt);
            return Input.Count == 0 ? PromptStatus.Cancel : Input.Dequeue();
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var a = Next(options.Message);
                if (a is PromptStatus s) return new PromptEntityResult(s, null, ObjectId.Null, default);
                if (a is string t && t.Length == 0) { if (options.AllowNone) return new PromptEntityResult(PromptStatus.None, "", ObjectId.Null, default); continue; }
                var (id, pt) = a is ValueTuple<ObjectId, Point3d> pair ? pair : a is ObjectId i ? (i, default(Point3d)) : (ObjectId.Null, default);
                if (id.IsNull) { Messages.Add(options.RejectMessage ?? "Invalid selection."); continue; }
                var picked = id.Database.Find(id.Handle.Value);
                var type = picked?.GetType();
                var locked = picked is { OnLockedLayer: true };
                if ((options.allowed.Count > 0 && !options.allowed.Any(c => c.exactMatch ? c.type == type : c.type.IsAssignableFrom(type))) || (locked && !options.AllowObjectOnLockedLayer))
                {
                    Messages.Add(options.RejectMessage);
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, null, id, pt);
            }
        }

        public PromptNestedEntityResult GetNestedEntity(string message) => GetNestedEntity(new PromptNestedEntityOptions(message));
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            var a = Next(options.Message);
            switch (a)
            {
                case ValueTuple<ObjectId, Matrix3d, ObjectId[]> n: return new PromptNestedEntityResult(PromptStatus.OK, n.Item1, default, n.Item2, n.Item3);
                case ValueTuple<ObjectId, Point3d> p: return new PromptNestedEntityResult(PromptStatus.OK, p.Item1, p.Item2, Matrix3d.Identity, Array.Empty<ObjectId>());
                case ObjectId id: return new PromptNestedEntityResult(PromptStatus.OK, id, default, Matrix3d.Identity, Array.Empty<ObjectId>());
                case string t when t.Length == 0: return new PromptNestedEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Cancel, ObjectId.Null, default, Matrix3d.Identity, Array.Empty<ObjectId>());
                case PromptStatus s: return new PromptNestedEntityResult(s, ObjectId.Null, default, Matrix3d.Identity, Array.Empty<ObjectId>());
                default: return new PromptNestedEntityResult(PromptStatus.Error, ObjectId.Null, default, Matrix3d.Identity, Array.Empty<ObjectId>());
            }
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var a = Next(options.Message);
                switch (a)
                {
                    case PromptStatus s: return new PromptPointResult(s, null, default);
                    case Point3d p: return new PromptPointResult(PromptStatus.OK, null, p);
                    case string t when t.Length == 0:
                        if (options.AllowNone) return new PromptPointResult(PromptStatus.None, "", default);
                        continue;
                    case string t:
                        var parts = t.Split(',');
                        if (parts.Length >= 2 && parts.All(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                        {
                            var v = parts.Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                            return new PromptPointResult(PromptStatus.OK, t, new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0));
                        }
                        if (options.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Keyword, t, default);
                        Messages.Add("Invalid point.");
                        continue;
                    default: return new PromptPointResult(PromptStatus.Error, null, default);
                }
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var a = Next(options.Message);
            if (a is PromptStatus s) return new PromptResult(s, null);
            var t = Convert.ToString(a, CultureInfo.InvariantCulture) ?? "";
            if (!options.AllowSpaces && t.Contains(' ')) t = t.Substring(0, t.IndexOf(' '));
            if (t.Length == 0 && options.UseDefaultValue) t = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, t);
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                var a = Next(options.Message);
                if (a is PromptStatus s) return new PromptIntegerResult(s, null, 0);
                var t = Convert.ToString(a, CultureInfo.InvariantCulture) ?? "";
                if (t.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, t, options.DefaultValue);
                    if (options.AllowNone) return new PromptIntegerResult(PromptStatus.None, t, options.DefaultValue);
                    continue;
                }
                if (int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) && (options.AllowZero || v != 0) && (options.AllowNegative || v >= 0) && v >= options.LowerLimit && v <= options.UpperLimit)
                    return new PromptIntegerResult(PromptStatus.OK, t, v);
                Messages.Add("Requires an integer value.");
            }
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                var a = Next(options.Message);
                if (a is PromptStatus s) return new PromptDoubleResult(s, null, 0);
                var t = Convert.ToString(a, CultureInfo.InvariantCulture) ?? "";
                if (t.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, t, options.DefaultValue);
                    if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, t, options.DefaultValue);
                    continue;
                }
                if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) && (options.AllowZero || v != 0) && (options.AllowNegative || v >= 0))
                    return new PromptDoubleResult(PromptStatus.OK, t, v);
                Messages.Add("Requires a number.");
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            // SinglePickInSpace and AllowDuplicates have no effect in this stub, and a queued
            // array keeps any duplicate ids exactly as given.
            var a = Next(options.MessageForAdding);
            switch (a)
            {
                case ObjectId[] ids when ids.Length > 0: return Selected(options.SingleOnly ? ids.Take(1).ToArray() : ids);
                case ObjectId id: return Selected(new[] { id });
                case PromptStatus s: return new PromptSelectionResult(s, null, null);
                default: return new PromptSelectionResult(PromptStatus.Error, null, null);
            }
        }

        private static PromptSelectionResult Selected(ObjectId[] ids) =>
            ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null, null) : new PromptSelectionResult(PromptStatus.OK, null, new SelectionSet(ids));

        /// <summary>Entities of every layout of the drawing that pass the filter.</summary>
        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var db = Document.Database;
            var ids = new List<ObjectId>();
            foreach (var entry in db.Raw<DBDictionary>(db.LayoutDictionaryId))
            {
                var layout = db.Raw<Layout>(entry.Value);
                if (db.Find(layout.BlockTableRecordId.Handle.Value) is not BlockTableRecord btr) continue;
                foreach (var e in btr.Entities()) if (filter == null || filter.Matches(e)) ids.Add(e.ObjectId);
            }
            return Selected(ids.ToArray());
        }

        public PromptSelectionResult SelectImplied() => Selected(implied.Where(i => !i.IsErased).ToArray());

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = selectedObjects == null ? Array.Empty<ObjectId>() : (ObjectId[])selectedObjects.Clone();
            Document.RaiseImpliedSelectionChanged();
        }

        public void SetImpliedSelection(SelectionSet selectionSet) => SetImpliedSelection(selectionSet?.GetObjectIds());

        public ViewTableRecord GetCurrentView() => Copy(view);
        public void SetCurrentView(ViewTableRecord value) => view = Copy(value);

        private static ViewTableRecord Copy(ViewTableRecord v) => new ViewTableRecord
        {
            Name = v.Name, CenterPoint = v.CenterPoint, Height = v.Height, Width = v.Width, ViewDirection = v.ViewDirection, Target = v.Target, ViewTwist = v.ViewTwist,
        };

        public void WriteMessage(string message) => Messages.Add(message);
        public void WriteMessage(string message, params object[] parameter) => Messages.Add(string.Format(CultureInfo.InvariantCulture, message, parameter));
        /// <summary>
        /// Runs a command as typed: QSAVE saves the drawing to its file; PLINE and RECTANGLE draw a polyline in the current
        /// space from points taken from Input (PLINE until Enter, "C" closes). Other commands are only recorded.
        /// </summary>
        public void Command(params object[] parameter)
        {
            Commands.Add(parameter);
            if (parameter == null || parameter.Length == 0) return;
            var name = Convert.ToString(parameter[0], CultureInfo.InvariantCulture).Trim().TrimStart('_', '.', '-').ToUpperInvariant();
            var rest = new Queue<object>(parameter.Skip(1));
            Document.RaiseCommandWillStart(name);
            try
            {
                switch (name)
                {
                    case "QSAVE":
                        // A drawing with no file name is left unsaved and nothing is asked,
                        // whereas AutoCAD's QSAVE asks for a file name in that case.
                        if (!string.IsNullOrEmpty(Document.Database.Filename)) Document.Database.SaveAs(Document.Database.Filename, DwgVersion.Current);
                        break;
                    // Only points and Close are understood, unlike AutoCAD's PLINE with its Arc,
                    // Width and other options. Any other answer, or "C" before three points, ends
                    // the command as Enter would.
                    case "PLINE":
                        var pts = new List<Point3d>();
                        var closed = false;
                        while (true)
                        {
                            var a = rest.Count > 0 ? rest.Dequeue() : Next(pts.Count == 0 ? "Specify start point:" : "Specify next point or [Close]:");
                            if (a is string c && c.Trim().Equals("C", StringComparison.OrdinalIgnoreCase) && pts.Count > 2) { closed = true; break; }
                            var p = ToPoint(a);
                            if (p == null) break;
                            pts.Add(p.Value);
                        }
                        if (pts.Count > 1) AddPolyline(pts, closed);
                        break;
                    // Only the two corners are taken, and the Chamfer, Fillet, Width and other
                    // options of AutoCAD's RECTANG command are not offered.
                    case "RECTANGLE":
                    case "RECTANG":
                        var p1 = ToPoint(rest.Count > 0 ? rest.Dequeue() : Next("Specify first corner point:"));
                        var p2 = p1 == null ? null : ToPoint(rest.Count > 0 ? rest.Dequeue() : Next("Specify other corner point:"));
                        if (p2 != null)
                            AddPolyline(new List<Point3d> { p1.Value, new Point3d(p2.Value.X, p1.Value.Y, p1.Value.Z), p2.Value, new Point3d(p1.Value.X, p2.Value.Y, p1.Value.Z) }, true);
                        break;
                }
            }
            finally { Document.RaiseCommandEnded(name); }
        }

        private static Point3d? ToPoint(object a)
        {
            if (a is Point3d p) return p;
            if (a is not string t) return null;
            var parts = t.Split(',');
            if (parts.Length < 2 || !parts.All(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out _))) return null;
            var v = parts.Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        /// <summary>A polyline through UCS points, in the UCS plane, appended to the current space.</summary>
        private void AddPolyline(List<Point3d> ucsPoints, bool closed)
        {
            var db = Document.Database;
            var ucs = CurrentUserCoordinateSystem;
            var normal = ucs.CoordinateSystem3d.Zaxis;
            var toPlane = Matrix3d.WorldToPlane(normal);
            var pl = new Polyline { Normal = normal, Closed = closed };
            for (int i = 0; i < ucsPoints.Count; i++)
            {
                var q = ucsPoints[i].TransformBy(ucs).TransformBy(toPlane);
                pl.AddVertexAt(i, new Point2d(q.X, q.Y), 0, 0, 0);
                pl.Elevation = q.Z;
            }
            using var tr = db.TransactionManager.StartTransaction();
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            pl.SetDatabaseDefaults(db);
            space.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            tr.Commit();
        }
        /// <summary>
        /// This does nothing in this stub, whereas AutoCAD repaints the screen here.
        /// </summary>
        public void UpdateScreen() { }
        /// <summary>
        /// This does nothing in this stub, whereas AutoCAD regenerates the drawing's display here.
        /// </summary>
        public void Regen() { }
    }
}
