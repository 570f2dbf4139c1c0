// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A layout window onto model space: its box on the sheet and the view it shows.</summary>
    public class Viewport : Entity
    {
        internal List<ObjectId> frozenLayers = new();
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 100;
        public Point2d ViewCenter { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d ViewTarget { get; set; }
        public double TwistAngle { get; set; }
        public double ViewHeight { get; set; } = 100;
        /// <summary>Sheet units per model unit (Height / ViewHeight).</summary>
        public double CustomScale { get => ViewHeight == 0 ? 1 : Height / ViewHeight; set => ViewHeight = value == 0 ? ViewHeight : Height / value; }
        public bool On { get; set; } = true;
        public bool Locked { get; set; }
        /// <summary>
        /// Every viewport that is on gives 2 in this stub, whereas AutoCAD gives each active
        /// viewport its own number and gives -1 when the viewport is off or inactive.
        /// </summary>
        public int Number => On ? 2 : -1;
        public Point3d UcsOrigin { get; private set; }
        public Vector3d UcsXAxis { get; private set; } = Vector3d.XAxis;
        public Vector3d UcsYAxis { get; private set; } = Vector3d.YAxis;

        public void SetUcs(Point3d origin, Vector3d xAxis, Vector3d yAxis) { UcsOrigin = origin; UcsXAxis = xAxis; UcsYAxis = yAxis; }
        /// <summary>
        /// This does nothing in this stub, whereas AutoCAD redraws the viewport's display here
        /// after its properties change.
        /// </summary>
        public void UpdateDisplay() { }

        public void FreezeLayersInViewport(IEnumerator layerIds)
        {
            while (layerIds.MoveNext()) if (layerIds.Current is ObjectId id && !frozenLayers.Contains(id)) frozenLayers.Add(id);
        }

        public void ThawLayersInViewport(IEnumerator layerIds)
        {
            while (layerIds.MoveNext()) if (layerIds.Current is ObjectId id) frozenLayers.Remove(id);
        }

        public void ThawAllLayersInViewport() => frozenLayers.Clear();
        public bool IsLayerFrozenInViewport(ObjectId layerId) => frozenLayers.Contains(layerId);

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return CenterPoint - new Vector3d(Width / 2, Height / 2, 0);
            yield return CenterPoint + new Vector3d(Width / 2, Height / 2, 0);
        }

        public override void TransformBy(Matrix3d m)
        {
            var s = Vector3d.XAxis.TransformBy(m).Length;
            CenterPoint = CenterPoint.TransformBy(m); Width *= s; Height *= s; ViewHeight *= 1;
        }
    }
}
