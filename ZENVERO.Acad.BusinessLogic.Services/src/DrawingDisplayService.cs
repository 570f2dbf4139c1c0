/*
 * Moves the current AutoCAD view to show the whole drawing, a given rectangle or one entity. Each
 * public method locks the document, changes the view and refreshes the screen. ZoomAll goes
 * through the late-bound COM application object. The other two convert world points into the
 * view's own plane, then set the view's width, height and center there before handing it back with
 * SetCurrentView.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class DrawingDisplayService : IDrawingDisplayService
    {
        public void ZoomAll(Document document)
        {
            using (document.LockDocument())
            {
                var editor = document.Editor;
                // With dynamic, ZoomExtents is bound at run time on the COM object, so no interop
                // type is needed here.
                dynamic acadApp = Application.AcadApplication;
                acadApp.ZoomExtents();
                editor.UpdateScreen();
            }
        }

        public void ZoomOnObject(Document document, Point3d pointLeftBottom, Point3d pointRightTop)
        {
            using (document.LockDocument())
            {
                var editor = document.Editor;
                ZoomOnRectangle(editor, pointLeftBottom, pointRightTop);
                editor.UpdateScreen();
            }
        }

        public void ZoomOnObject(Document document, ObjectId objectId)
        {
            using (document.LockDocument())
            {
                var database = document.Database;
                var editor = document.Editor;
                // The transaction is used only to open the entity and read its extents; nothing is
                // written.
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    ZoomOnObject(editor, transaction, objectId);
                    transaction.Commit();
                }

                editor.UpdateScreen();
            }
        }

        private static void ZoomOnObject(Editor editor, Transaction transaction, ObjectId objId)
        {
            using (var view = editor.GetCurrentView())
            {
                // Composes the display-to-world transform from view direction, target and twist,
                // then inverts it. The inverse turns world points into the view-plane coordinates
                // in which CenterPoint, Width and Height are measured.
                var viewMatrix = Matrix3d.PlaneToWorld(view.ViewDirection);
                viewMatrix = Matrix3d.Displacement(view.Target - Point3d.Origin) * viewMatrix;
                viewMatrix = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * viewMatrix;
                viewMatrix = viewMatrix.Inverse();
                // An id that is not an entity leaves the view unchanged.
                if (!(transaction.GetObject(objId, OpenMode.ForRead) is Entity entity)) return;
                {
                    var ext = entity.GeometricExtents;
                    ext.TransformBy(viewMatrix);
                    // Extents are not padded, so the object fills the view edge to edge; a
                    // flat side takes the current view's proportions, and a point-like entity
                    // keeps the current view size.
                    var width = ext.MaxPoint.X - ext.MinPoint.X;
                    var height = ext.MaxPoint.Y - ext.MinPoint.Y;
                    if (width <= 0 && height <= 0) { width = view.Width; height = view.Height; }
                    else if (width <= 0) width = height * view.Width / view.Height;
                    else if (height <= 0) height = width * view.Height / view.Width;
                    view.Width = width;
                    view.Height = height;
                    // The view is centered on the midpoint of the transformed extents.
                    view.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2.0,
                        (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0);
                    editor.SetCurrentView(view);
                }
            }
        }

        /// <summary>
        /// Math.Abs makes the corner order irrelevant. In a plan view with the target at the origin
        /// and no twist, the transform is the identity, so corners (0,0) and (10,4) give width 10,
        /// height 4 and center (5,2).
        /// </summary>
        private static void ZoomOnRectangle(Editor editor, Point3d pointLeftBottom, Point3d pointRightTop)
        {
            using (var view = editor.GetCurrentView())
            {
                var viewMatrix = Matrix3d.PlaneToWorld(view.ViewDirection);
                viewMatrix = Matrix3d.Displacement(view.Target - Point3d.Origin) * viewMatrix;
                viewMatrix = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * viewMatrix;
                viewMatrix = viewMatrix.Inverse();
                pointLeftBottom = pointLeftBottom.TransformBy(viewMatrix);
                pointRightTop = pointRightTop.TransformBy(viewMatrix);
                view.Width = Math.Abs(pointRightTop.X - pointLeftBottom.X);
                view.Height = Math.Abs(pointRightTop.Y - pointLeftBottom.Y);
                view.CenterPoint = new Point2d((pointRightTop.X + pointLeftBottom.X) / 2.0,
                    (pointRightTop.Y + pointLeftBottom.Y) / 2.0);
                editor.SetCurrentView(view);
            }
        }
    }
}
