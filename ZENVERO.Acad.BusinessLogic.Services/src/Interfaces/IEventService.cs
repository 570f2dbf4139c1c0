/*
 * Adds or removes an EventHandler on one database object, through the caller's open transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IEventService
{
    void AddObjectEvents(Transaction transaction, ObjectId objectId, EventHandler eventHandler);
    void RemoveObjectEvents(Transaction transaction, ObjectId objectId, EventHandler eventHandler);
}
