// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The attributes of a block reference (ids).</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count => owner.attributeIds.Count(id => !id.IsErased);

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            var db = owner.Database ?? throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "The block reference is not in a database.");
            db.TransactionManager.TopTransaction?.Track(owner, true);
            var id = db.AddObject(attribute, owner.ObjectId);
            owner.AddAttribute(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => owner.attributeIds.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
