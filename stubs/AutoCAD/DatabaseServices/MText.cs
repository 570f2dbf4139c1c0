// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Paragraph text placed at Location by its attachment point; sized with the stand-in's text metrics (TextBox).</summary>
    public class MText : Entity
    {
        private double rotation;
        private Vector3d normal = Vector3d.ZAxis;

        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public double TextHeight { get; set; } = 2.5;
        /// <summary>Defined box height (0 = fits the text).</summary>
        public double Height { get; set; }
        /// <summary>Defined box width (0 = no wrapping).</summary>
        public double Width { get; set; }
        public double Rotation { get => rotation; set => rotation = value; }
        public Vector3d Normal { get => normal; set => normal = value.GetNormal(); }
        public ObjectId TextStyleId { get; set; }
        public double LineSpacingFactor { get; set; } = 1;
        public ColumnType ColumnType { get; set; } = ColumnType.NoColumns;
        public bool ColumnAutoHeight { get; set; }
        public int ColumnCount { get; set; }
        public double ColumnGutterWidth { get; set; }
        public double ColumnWidth { get; set; }
        public bool BackgroundFill { get; set; }
        public Color BackgroundFillColor { get; set; }
        public bool UseBackgroundColor { get; set; }
        public double BackgroundScaleFactor { get; set; } = 1.5;

        public Vector3d Direction
        {
            get { var cs = new Plane(Point3d.Origin, normal).GetCoordinateSystem(); return cs.Xaxis * Math.Cos(rotation) + cs.Yaxis * Math.Sin(rotation); }
            set => rotation = value.AngleOnPlane(new Plane(Point3d.Origin, normal));
        }

        /// <summary>The text without its formatting codes; paragraphs become line breaks.</summary>
        public string Text
        {
            get
            {
                var s = Contents ?? "";
                s = s.Replace("\\\\", "\u0001").Replace("\\{", "\u0002").Replace("\\}", "\u0003");
                s = Regex.Replace(s, @"\\P", "\n");
                s = Regex.Replace(s, @"\\~", " ");
                s = Regex.Replace(s, @"\\[ACcFfHhQqTtWwp][^;]*;", "");
                s = Regex.Replace(s, @"\\S([^;]*);", m => m.Groups[1].Value.Replace("^", "/").Replace("#", "/"));
                s = Regex.Replace(s, @"\\[LlOoKkNn]", "");
                s = s.Replace("{", "").Replace("}", "");
                return s.Replace("\u0001", "\\").Replace("\u0002", "{").Replace("\u0003", "}");
            }
        }

        private string[] Lines() => Text.Split('\n');
        public double ActualWidth => Width > 0 ? Math.Min(Width, Lines().Max(l => TextBox.LineWidth(l, TextHeight))) : Lines().Max(l => TextBox.LineWidth(l, TextHeight));
        public double ActualHeight => TextHeight + (Lines().Length - 1) * TextHeight * TextBox.LineSpacing * LineSpacingFactor;

        internal override void SetTextDefaults(Database db) { TextStyleId = db.Textstyle; }
        internal override void OnAdded(Database db)
        {
            base.OnAdded(db);
            if (TextStyleId.IsNull || TextStyleId.Database != db) TextStyleId = db.Textstyle;
        }

        /// <summary>Top-left corner of the text box, from Location and the attachment point.</summary>
        private Point3d TopLeft(AttachmentPoint attachment, Point3d location)
        {
            double w = ActualWidth, h = ActualHeight;
            int a = (int)attachment;
            if (a > 9) a = 7;
            double fx = ((a - 1) % 3) / 2.0, fy = ((a - 1) / 3) / 2.0;
            var x = Direction.GetNormal();
            var y = normal.CrossProduct(x);
            return location - x * (w * fx) + y * (h * fy);
        }

        /// <summary>Corners: top-left, top-right, bottom-left, bottom-right.</summary>
        public Point3dCollection GetBoundingPoints() => new Point3dCollection(TextBox.Corners(TopLeft(Attachment, Location), ActualWidth, ActualHeight, rotation, normal));

        /// <summary>Changes the attachment point and moves Location so that the text stays where it is.</summary>
        public void SetAttachmentMovingLocation(AttachmentPoint value)
        {
            var topLeft = TopLeft(Attachment, Location);
            Attachment = value;
            var offset = TopLeft(value, Location) - Location;
            Location = topLeft - offset;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => GetBoundingPoints().Cast<Point3d>();

        public override void TransformBy(Matrix3d m)
        {
            var dir = Direction.TransformBy(m);
            var scale = dir.Length;
            Location = Location.TransformBy(m);
            normal = normal.TransformBy(m).GetNormal();
            rotation = dir.AngleOnPlane(new Plane(Point3d.Origin, normal));
            TextHeight *= scale; Width *= scale; Height *= scale;
        }
    }
}
