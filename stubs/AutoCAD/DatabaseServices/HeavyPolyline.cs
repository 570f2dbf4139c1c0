// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Heavy polyline whose vertices are objects of their own; enumerates their ids.</summary>
    public abstract class HeavyPolyline<TVertex> : Curve, IEnumerable where TVertex : HeavyVertex
    {
        internal List<ObjectId> vertexIds = new();
        private bool closed;
        public override bool Closed { get => closed; set => closed = value; }

        public ObjectId AppendVertex(TVertex vertex)
        {
            if (database == null) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "The polyline is not in a database.");
            database.TransactionManager.TopTransaction?.Track(this, true);
            var id = database.AddObject(vertex, ObjectId);
            vertexIds.Add(id);
            return id;
        }

        private IEnumerable<TVertex> Vertices => vertexIds.Select(id => database?.Find(id.Handle.Value) as TVertex).Where(v => v != null);

        internal override IList<CurvePiece> Pieces()
        {
            var p = Vertices.Where(v => !v.IsErased).Select(v => v.Position).ToList();
            int n = p.Count < 2 ? 0 : closed ? p.Count : p.Count - 1;
            return Enumerable.Range(0, n).Select(i => CurvePiece.Line(p[i], p[(i + 1) % p.Count], i, i + 1)).ToList();
        }

        public override void TransformBy(Matrix3d m)
        {
            foreach (var v in Vertices) v.Position = v.Position.TransformBy(m);
        }

        public IEnumerator<ObjectId> GetEnumerator() => vertexIds.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
