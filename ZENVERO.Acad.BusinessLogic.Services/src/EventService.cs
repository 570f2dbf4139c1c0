/*
 * Attaches or detaches an EventHandler on the Modified event of a database object, opened for
 * write in the caller's transaction; ObjectId.Null is ignored.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;

namespace ZENVERO.Acad.BusinessLogic.Services;

public class EventService : IEventService
{
    public EventService()
    {
    }

    public void AddObjectEvents(Transaction transaction, ObjectId objectId, EventHandler eventHandler)
    {
        if (objectId != ObjectId.Null)
        {
            var dbObject = transaction.GetObject(objectId, OpenMode.ForWrite);
            // Removing first means repeated calls with the same handler leave one subscription
            // instead of stacking them.
            dbObject.Modified -= eventHandler;
            dbObject.Modified += eventHandler;
        }
    }

    public void RemoveObjectEvents(Transaction transaction, ObjectId objectId, EventHandler eventHandler)
    {
        if (objectId != ObjectId.Null)
        {
            var dbObject = transaction.GetObject(objectId, OpenMode.ForWrite);
            dbObject.Modified -= eventHandler;
        }
    }
}
