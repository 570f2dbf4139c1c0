using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
namespace ZENVERO.Acad.Utils
{
    public static class EditorUtils
    {
        /// <summary>
        /// Request to select a polyline
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="objectId">object ID</param>
        /// <returns>object result</returns>
        public static PromptEntityResult GetPolylineVertex(Editor editor, ObjectId objectId)
        {
            // Prompt texts come from the language service resolved through IoC, so the service
            // must be registered before any call.
            IMultiLanguagesService multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            PromptEntityOptions peo = new PromptEntityOptions(Environment.NewLine + multiLanguagesService.GetString("commands.select.polyline"));
            peo.SetRejectMessage(Environment.NewLine + multiLanguagesService.GetString("commands.select.wrong"));
            peo.AllowNone = false;
            peo.AllowObjectOnLockedLayer = false;
            // true lets classes derived from Polyline be picked as well.
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per;
            do
            {
                per = editor.GetEntity(peo);
                // Escape returns null; any other failed status prompts again.
                if (per.Status == PromptStatus.Cancel)
                {
                    return null;
                }
            }
            while (per.Status != PromptStatus.OK || (objectId != ObjectId.Null && per.ObjectId != objectId));
            return per;
        }
        /// <summary>
        /// Get the last created polyline in the drawing
        /// </summary>
        /// <returns>object result</returns>
        public static Polyline GetLastCreatedPolyline(Database database, Transaction transaction)
        {
            // Only model space is scanned, so polylines inside blocks or on layouts are never
            // returned; returns null when model space holds no polyline.
            BlockTableRecord btr = transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead) as BlockTableRecord;
            if (btr == null)
            {
                return null;
            }
            Polyline plineRet = null;
            foreach (ObjectId id in btr)
            {
                if (transaction.GetObject(id, OpenMode.ForRead, false) is Polyline pline)
                {
                    if (plineRet == null)
                    {
                        plineRet = pline;
                    }
                    else
                    {
                        // Handles are handed out in increasing order, so the highest handle marks
                        // the newest polyline; for handles 0x2A and 0x2F the one at 0x2F wins.
                        // Deleting and undoing does not reorder handles.
                        if (pline.ObjectId.Handle.Value > plineRet.ObjectId.Handle.Value)
                        {
                            plineRet = pline;
                        }
                    }
                }
            }
            return plineRet;
        }
        /// <summary>
        /// Ask for point 2 with a base point
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="wcsStartPt">base point</param>
        /// <param name="wcsEndPt">out secon point</param>
        /// <returns>result status</returns>
        public static bool GetPointFromBasePoint(Editor editor, Point3d wcsStartPt, out Point3d wcsEndPt)
        {
            IMultiLanguagesService multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            PromptPointOptions ppo2 = new PromptPointOptions(Environment.NewLine + multiLanguagesService.GetString("commands.select.pair_of_point.ask_second"));
            ppo2.AllowArbitraryInput = false;
            ppo2.AllowNone = false;
            // The rubber band is drawn from the base point, which is converted to UCS for the
            // prompt.
            ppo2.UseBasePoint = true;
            ppo2.BasePoint = wcsStartPt.TransformBy(editor.CurrentUserCoordinateSystem.Inverse());

            PromptPointResult ppr = editor.GetPoint(ppo2);
            if (ppr.Status != PromptStatus.OK)
            {
                // If there was an error, exit
                wcsEndPt = new Point3d();
                return false;
            }
            // If so, convert it to WCS
            wcsEndPt = ppr.Value.TransformBy(editor.CurrentUserCoordinateSystem);
            return true;
        }
        /// <summary>
        /// Give two point
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="wcsStartPt">first point</param>
        /// <param name="wcsEndPt">second point</param>
        /// <returns>result status</returns>
        public static bool GetPairOfPoint(this Editor editor, out Point3d wcsStartPt, out Point3d wcsEndPt)
        {
            // Both points are returned in WCS; each is converted from the UCS value the prompt
            // returns.
            IMultiLanguagesService multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            // Prend en compte le WCS/UCS
            // Prompt for the start point
            PromptPointOptions ppo = new PromptPointOptions(Environment.NewLine + multiLanguagesService.GetString("commands.select.pair_of_point.ask_first"));
            ppo.AllowArbitraryInput = false;
            ppo.AllowNone = false;
            ppo.UseBasePoint = false;
            PromptPointResult ppr = editor.GetPoint(ppo);
            if (ppr.Status != PromptStatus.OK)
            {
                // If there was an error, exit
                wcsStartPt = new Point3d();
                wcsEndPt = new Point3d();
                return false;
            }
            // If so, convert it to WCS
            wcsStartPt = ppr.Value.TransformBy(editor.CurrentUserCoordinateSystem);
            // Prompt for the end point
            PromptPointOptions ppo2 = new PromptPointOptions(Environment.NewLine + multiLanguagesService.GetString("commands.select.pair_of_point.ask_second"));
            ppo2.AllowArbitraryInput = false;
            ppo2.AllowNone = false;
            ppo2.UseBasePoint = true;
            // The raw UCS value of the first point is used as base point, since the prompt works
            // in UCS.
            ppo2.BasePoint = ppr.Value;

            PromptPointResult ppr2 = editor.GetPoint(ppo2);
            if (ppr2.Status != PromptStatus.OK)
            {
                // If there was an error, exit
                wcsStartPt = new Point3d();
                wcsEndPt = new Point3d();
                return false;
            }
            // If no error, convert it to WCS
            wcsEndPt = ppr2.Value.TransformBy(editor.CurrentUserCoordinateSystem);
            return true;
        }
        /// <summary>
        /// Get multiple element IDs
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="message">message</param>
        /// <param name="elementTypes">types of element</param>
        /// <returns>list of element ID</returns>
        public static List<ObjectId> GetMultipleElementId(Database database, Editor editor, string message, params Type[] elementTypes)
        {
            List<ObjectId> objectIds = new List<ObjectId>();

            PromptEntityOptions peo = new PromptEntityOptions(message);
            peo.AllowNone = true;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // A true result means the user cancelled; the whole pick is then discarded and
                // null is returned instead of a partial list.
                if (GetMultipleElementId(elementTypes, editor, peo, objectIds, transaction))
                {
                    return null;
                }
                // Committed only after a normal finish; on cancel the using block disposes the
                // transaction without commit.
                transaction.Commit();
            }
            return objectIds;
        }
        private static bool GetMultipleElementId(Type[] elementTypes, Editor editor, PromptEntityOptions peo, List<ObjectId> objectIds, Transaction transaction)
        {
            // Loops until the user cancels or ends with Enter; every accepted pick is appended to
            // the caller's list.
            while (true)
            {
                PromptEntityResult res = editor.GetEntity(peo);
                if (res == null)
                {
                    continue;
                }
                // The id does not already exist in selecteds?
                if (!objectIds.Contains(res.ObjectId))
                {
                    if (res.Status == PromptStatus.Cancel)
                    {
                        return true;
                    }
                    if (res.Status == PromptStatus.OK)
                    {
                        DBObject element = transaction.GetObject(res.ObjectId, OpenMode.ForRead);
                        // Accepts an exact type match or a type whose direct base class is listed;
                        // deeper ancestors are not matched.
                        if (elementTypes == null || elementTypes.Length == 0 || elementTypes.Any(elementType => element.GetType() == elementType) || elementTypes.Any(elementType => element.GetType().BaseType == elementType))
                        {
                            objectIds.Add(res.ObjectId);
                            continue;
                        }
                    }
                    // Escape the request
                    if (res.Status == PromptStatus.None)
                    {
                        // Enter with nothing picked ends the selection normally and keeps the ids
                        // gathered so far.
                        break;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Select a single entity by user
        /// </summary>
        /// <param name="transaction">current transaction</param>
        /// <param name="editor">the editor</param>
        /// <param name="message">message for user</param>
        /// <param name="elementTypes">type of entity</param>
        /// <returns>entity or null</returns>
        public static Entity GetEntity(Transaction transaction, Editor editor, string message, params Type[] elementTypes)
        {
            IMultiLanguagesService multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            PromptEntityOptions peo = new PromptEntityOptions(Environment.NewLine + message);
            peo.AllowNone = false;
            // Only Escape leaves this loop without an entity; Enter just prompts again because
            // AllowNone is false.
            while (true)
            {
                PromptEntityResult res = editor.GetEntity(peo);
                // if user escape the command, stop the selection
                if (res.Status == PromptStatus.Cancel)
                {
                    return null;
                }
                // if user validate, continue the selection
                if (res.Status == PromptStatus.None)
                {
                    continue;
                }

                // if user not escape the selection, add the entity to list
                DBObject element = transaction.GetObject(res.ObjectId, OpenMode.ForRead);
                // With no types given any object is accepted; otherwise the runtime type must
                // match exactly, so subclasses are rejected.
                if (elementTypes != null && elementTypes.Any() && !elementTypes.Any(elementType => element.GetType() == elementType))
                {
                    editor.WriteMessage(Environment.NewLine + multiLanguagesService.GetString("commands.select.invalid") + Environment.NewLine);
                    continue;
                }
                // Returns null if the picked object is not an Entity.
                return element as Entity;
            }
        }

        /// <summary>
        /// Select a polygone by user and return it
        /// </summary>
        /// <param name="transaction">current transaction</param>
        /// <param name="editor">the editor</param>
        /// <param name="message">message for user</param>
        /// <returns>out polygone</returns>
        public static Polyline GetPolygone(Transaction transaction, Editor editor, string message)
        {
            IMultiLanguagesService multiLanguagesService = IoC.Get<IMultiLanguagesService>();
            PromptEntityOptions peo = new PromptEntityOptions(Environment.NewLine + message);
            peo.AllowNone = false;
            while (true)
            {
                PromptEntityResult per = editor.GetEntity(peo);
                // if user escape the command, stop the selection
                if (per.Status == PromptStatus.Cancel)
                {
                    return null;
                }
                // if user validate, continue the selection
                if (per.Status == PromptStatus.None)
                {
                    continue;
                }

                // if user didn't escape the selection, add the polygone to list and return it
                if (transaction.GetObject(per.ObjectId, OpenMode.ForRead) is Polyline selPoly && selPoly?.NumberOfVertices >= 3)
                {
                    return selPoly;
                }

                editor.WriteMessage(Environment.NewLine + multiLanguagesService.GetString("commands.select.invalid") + Environment.NewLine);
            }
        }

        /// <summary>
        /// Select multiple entities by user
        /// </summary>
        /// <param name="transaction">current transaction</param>
        /// <param name="editor">the editor</param>
        /// <param name="message">message for user</param>
        /// <param name="elementTypes">type of entity</param>
        /// <returns>list of entities</returns>
        public static List<Entity> GetMultipleEntities(Transaction transaction, Editor editor, string message, params Type[] elementTypes)
        {
            List<Entity> entities = new List<Entity>();
            PromptEntityOptions peo = new PromptEntityOptions(Environment.NewLine + message);
            peo.AllowNone = true;
            while (true)
            {
                PromptEntityResult res = editor.GetEntity(peo);
                if (res == null)
                {
                    continue;
                }
                // Escape discards everything picked so far and returns null rather than the
                // partial list.
                if (res.Status == PromptStatus.Cancel)
                {
                    return null;
                }
                if (res.Status != PromptStatus.OK)
                {
                    // Escape the request
                    if (res.Status == PromptStatus.None)
                    {
                        break;
                    }
                    continue;
                }

                Entity element = transaction.GetObject(res.ObjectId, OpenMode.ForRead) as Entity;
                // The type filter runs before the null check; the runtime type must equal a listed
                // type exactly.
                if (elementTypes != null && elementTypes.Length > 0 && !elementTypes.Any(elementType => element.GetType() == elementType))
                {
                    continue;
                }
                if (element == null)
                {
                    continue;
                }
                // An entity already in the list is not added twice.
                if (entities.Contains(element))
                {
                    continue;
                }
                entities.Add(element);
            }
            return entities;
        }
        /// <summary>
        /// Try to save without ask user the file
        /// </summary>
        /// <param name="document">model document</param>
        /// <returns>false when the save failed</returns>
        public static bool QuickSave(Document document = null)
        {
            try
            {
                // In document context the save goes through the QSAVE command, which only runs for
                // a drawing already on disk as .dwg.
                if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.IsApplicationContext)
                {
                    LaunchCommand("_QSAVE", document);
                }
                else
                {
                    if (document == null)
                        document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                    if (document != null)
                    {
                        // From application context the document must be locked before the database
                        // is written.
                        using (document.LockDocument())
                        {
                            // Saves over the drawing's own file name in the current DWG format,
                            // keeping its security parameters.
                            document.Database.SaveAs(document.Name, true, DwgVersion.Current, document.Database.SecurityParameters);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// launch an AutoCAD command
        /// </summary>
        /// <param name="command">command name</param>
        /// <param name="document">an optionnal document</param>
        public static void LaunchCommand(string command, Document document = null)
        {
            if (document == null)
                document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // The command is sent only when the drawing exists on disk with a .dwg extension, so
            // new unsaved drawings are skipped silently.
            if (document != null
                && document.Database != null
                && System.IO.File.Exists(DrawingUtils.GetRealPath(document.Database))
                && System.IO.Path.GetExtension(document.Database.Filename).Equals(".dwg", StringComparison.InvariantCultureIgnoreCase))
                document.Editor.Command(command);
        }
        /// <summary>
        /// Get a string from the editor
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="message">message of user</param>
        /// <param name="acceptSpaces">accept spaces</param>
        /// <returns>user string</returns>
        public static string GetString(this Editor editor, string message, bool acceptSpaces = false)
        {
            PromptStringOptions pso = new PromptStringOptions(message);
            if (acceptSpaces)
                pso.AllowSpaces = true;
            // If the prompt is cancelled the StringResult of the failed prompt is returned as is;
            // the status is not checked.
            return editor.GetString(pso).StringResult;
        }
        /// <summary>
        /// Get a int from the editor
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <param name="message">message</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>user int</returns>
        public static int GetInt(Editor editor, string message, int defaultValue)
        {
            PromptIntegerOptions pio = new PromptIntegerOptions(message)
            {
                DefaultValue = defaultValue
            };
            // The status is not checked, so a cancelled prompt still returns the result's Value.
            return editor.GetInteger(pio).Value;
        }
        /// <summary>
        /// Define implied selection from a method
        /// </summary>
        /// <param name="document">current document</param>
        /// <param name="method">method</param>
        /// <returns>true</returns>
        public static bool SetImpliedSelection(this Document document, Func<Database, Transaction, ObjectIdCollection, bool> method)
        {
            Database database = document.Database;
            Editor editor = document.Editor;

            // Create the array of objects to select
            ObjectIdCollection selecteds = new ObjectIdCollection();
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // The callback only fills the id collection; the bool it returns is not used.
                method.Invoke(database, transaction, selecteds);
                // Aborting rolls back anything the callback changed in the database; only the
                // collected ids survive.
                transaction.Abort();
            }

            // SetImpliedSelection takes an array, so the collection is copied first.
            ObjectId[] selecteds2 = new ObjectId[selecteds.Count];
            selecteds.CopyTo(selecteds2, 0);

            // Sets the pickfirst selection that later commands or GetSelectedIds will read.
            editor.SetImpliedSelection(selecteds2);
            return true;
        }
        /// <summary>
        /// Get ids from selection
        /// </summary>
        /// <param name="editor">current editor</param>
        /// <returns>ids</returns>
        public static List<ObjectId> GetSelectedIds(Editor editor)
        {
            List<ObjectId> ids = new List<ObjectId>();
            PromptSelectionResult psr = editor.SelectImplied();
            // With no pickfirst selection the status is not OK and an empty list is returned.
            if (psr.Status == PromptStatus.OK)
            {
                ids.AddRange(psr.Value.GetObjectIds());
            }
            return ids;
        }
        /// <summary>
        /// Get a nested element
        /// </summary>
        /// <param name="database">current database</param>
        /// <param name="editor">current editor</param>
        /// <param name="message">message for user</param>
        /// <param name="elementTypes">type of element</param>
        /// <returns>selection result</returns>
        public static PromptNestedEntityResult GetNestedElement(Database database, Editor editor, string message, params Type[] elementTypes)
        {
            PromptNestedEntityResult nestedResult = null;
            // The transaction only opens objects for the type check and is aborted, so nothing is
            // written.
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                PromptNestedEntityOptions peo = new PromptNestedEntityOptions(message);
                peo.AllowNone = false;
                while (true)
                {
                    PromptNestedEntityResult res = editor.GetNestedEntity(peo);
                    // Escape returns null; Enter just prompts again because AllowNone is false.
                    if (res.Status == PromptStatus.Cancel)
                    {
                        break;
                    }
                    if (res.Status == PromptStatus.None)
                    {
                        continue;
                    }
                    DBObject element = transaction.GetObject(res.ObjectId, OpenMode.ForRead);
                    // Only exact runtime type matches are accepted; a wrong type silently prompts
                    // again.
                    if (elementTypes == null || elementTypes.Length == 0 || elementTypes.Any(elementType => element.GetType() == elementType))
                    {
                        nestedResult = res;
                        break;
                    }

                }
                transaction.Abort();
            }

            return nestedResult;
        }
        /// <summary>
        /// Get a nested element ID
        /// </summary>
        /// <param name="database">current database</param>
        /// <param name="editor">current editor</param>
        /// <param name="message">message for user</param>
        /// <param name="elementTypes">type of element</param>
        /// <returns>selection result</returns>
        public static ObjectId GetNestedElementId(Database database, Editor editor, string message, params Type[] elementTypes)
        {
            ObjectId objectId;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                objectId = GetNestedElementId(transaction, editor, message, elementTypes);
                // Read-only use, so the transaction is aborted rather than committed.
                transaction.Abort();
            }
            return objectId;
        }
        private static ObjectId GetNestedElementId(Transaction transaction, Editor editor, string message, params Type[] elementTypes)
        {
            PromptNestedEntityOptions peo = new PromptNestedEntityOptions(message);
            peo.AllowNone = false;
            PromptNestedEntityResult res;
            while (true)
            {
                res = editor.GetNestedEntity(peo);
                if (res.Status == PromptStatus.Cancel)
                {
                    // Escape yields ObjectId.Null, which callers must test before opening the id.
                    return ObjectId.Null;
                }
                if (res.Status == PromptStatus.None)
                {
                    continue;
                }

                DBObject element = transaction.GetObject(res.ObjectId, OpenMode.ForRead);
                // An exact type match ends the loop; any other pick prompts again without a
                // message.
                if (elementTypes == null || elementTypes.Length == 0 || elementTypes.Any(elementType => element.GetType() == elementType))
                {
                    break;
                }
            }
            return res.ObjectId;
        }
        /// <summary>
        /// Dialog box to get a value of size
        /// </summary>
        /// <returns>value</returns>
        public static PromptDoubleResult GetSizeInputValue(this Document document, string message)
        {
            // Rejects zero, negative values and an empty reply, so an OK result always holds a
            // value greater than zero.
            PromptDoubleOptions pdo = new PromptDoubleOptions("")
            {
                Message = Environment.NewLine + message,
                AllowZero = false,
                AllowNegative = false,
                AllowNone = false
            };
            // Callers must check the result status; Escape returns a result that is not OK.
            return document.Editor.GetDouble(pdo);
        }
        /// <summary>
        /// Define the factor scale of the current model
        /// </summary>
        /// <returns>-1 if not possible or factor scale</returns>
        public static double MeasureBeforeScale(Database database, Editor editor, string message)
        {
            // -1 signals failure both for a missing database and for a cancelled point prompt.
            if (database == null)
                return -1;

            // Promp for the start point
            editor.WriteMessage(Environment.NewLine + message);
            if (!GetPairOfPoint(editor, out Point3d firstPoint, out Point3d secondPoint))
                return -1;

            // The line is built only to compute the distance and is never added to the database;
            // from (0,0,0) to (3,4,0) the length is 5.
            Line line = new Line(firstPoint, secondPoint);
            return line.Length;
        }
    }
}
