// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Single-line text; Position is the left end of its baseline.</summary>
    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get; set; }
        public string TextStyleName => (TextStyleId.Database?.Find(TextStyleId.Handle.Value) as TextStyleTableRecord)?.Name ?? "Standard";
        public double Thickness { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
        public double WidthFactor { get; set; } = 1;
        public bool IsMirroredInX { get; set; }
        public bool IsMirroredInY { get; set; }
        public double Oblique { get; set; }

        internal override void SetTextDefaults(Database db) { TextStyleId = db.Textstyle; }
        internal override void OnAdded(Database db)
        {
            base.OnAdded(db);
            if (TextStyleId.IsNull || TextStyleId.Database != db) TextStyleId = db.Textstyle;
        }

        internal override IEnumerable<Point3d> ExtentPoints() =>
            TextBox.Corners(Position, TextBox.LineWidth(TextString, Height, WidthFactor), -Height, Rotation, Normal);

        public override void TransformBy(Matrix3d m)
        {
            var cs = new Plane(Point3d.Origin, Normal).GetCoordinateSystem();
            var dir = (cs.Xaxis * Math.Cos(Rotation) + cs.Yaxis * Math.Sin(Rotation)).TransformBy(m);
            var scale = dir.Length;
            Position = Position.TransformBy(m);
            AlignmentPoint = AlignmentPoint.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
            Rotation = dir.AngleOnPlane(new Plane(Point3d.Origin, Normal));
            Height *= scale;
        }
    }
}
