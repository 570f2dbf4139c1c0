// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Hatch whose loops keep the boundary points of the curves they were built from (and their ids while associative).</summary>
    public class Hatch : Entity
    {
        internal List<HatchLoopTypes> loopTypes = new();
        internal List<List<Point3d>> loops = new();
        internal List<ObjectId> associatedIds = new();

        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Elevation { get; set; }
        public string PatternName { get; private set; } = "SOLID";
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public HatchStyle HatchStyle { get; set; }
        public bool Associative { get; set; }
        public int NumberOfLoops => loops.Count;
        public bool IsSolidFill => PatternName.Equals("SOLID", StringComparison.OrdinalIgnoreCase);

        public void SetHatchPattern(HatchPatternType patType, string patName) { PatternType = patType; PatternName = patName; }

        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var pts = new List<Point3d>();
            foreach (ObjectId id in dbObjIds)
            {
                var curve = id.Database?.Find(id.Handle.Value) as Curve ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "A hatch loop needs curves.");
                foreach (var p in curve.Pieces()) pts.AddRange(p.Sample());
                if (curve.Pieces().Count > 0) pts.Add(curve.Pieces()[^1].End);
                if (Associative) associatedIds.Add(id);
            }
            loopTypes.Add(loopType);
            loops.Add(pts);
        }

        public HatchLoopTypes LoopTypeAt(int index) => loopTypes[index];

        /// <summary>The loop as a polyline in the hatch's plane (its boundary points, straight segments).</summary>
        public HatchLoop GetLoopAt(int index)
        {
            var loop = new HatchLoop(loopTypes[index]);
            var plane = new Plane(Point3d.Origin, Normal);
            foreach (var p in loops[index]) loop.Polyline.Add(new BulgeVertex(p.Convert2d(plane), 0));
            return loop;
        }
        public ObjectIdCollection GetAssociatedObjectIds() => new ObjectIdCollection(associatedIds.ToArray());
        public void RemoveAssociatedObjectIds() => associatedIds.Clear();
        public void EvaluateHatch(bool underEstimateNumLines) { }
        public double Area => loops.Sum(l => Math.Abs(Enumerable.Range(0, l.Count).Sum(i => l[i].X * l[(i + 1) % l.Count].Y - l[(i + 1) % l.Count].X * l[i].Y) / 2));

        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l);

        public override void TransformBy(Matrix3d m)
        {
            loops = loops.Select(l => l.Select(p => p.TransformBy(m)).ToList()).ToList();
            Normal = Normal.TransformBy(m).GetNormal();
        }
    }
}
