// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The stand-in's own storage of object state (there is no DWG here): writes and reads the instance fields
    /// of an object, recursively. Used for the drawing file, for the snapshots that let a transaction roll back,
    /// for change detection and for clones. Fields marked [NonSerialized] and delegates are skipped; an ObjectId
    /// is stored as its handle and read back through a resolver.
    /// </summary>
    internal static class StateFiler
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> FieldCache = new();
        private static readonly Assembly Own = typeof(StateFiler).Assembly;

#pragma warning disable SYSLIB0050 // [NonSerialized] marks the fields that are not state
        internal static FieldInfo[] Fields(Type type) => FieldCache.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                list.AddRange(c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return list.ToArray();
        });
#pragma warning restore SYSLIB0050

        internal static byte[] Save(object obj)
        {
            using var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) WriteFields(w, obj);
            return ms.ToArray();
        }

        internal static void Load(object obj, byte[] state, Func<long, ObjectId> resolve)
        {
            using var r = new BinaryReader(new MemoryStream(state));
            ReadFields(r, obj, resolve);
        }

        internal static void WriteFields(BinaryWriter w, object obj)
        {
            var fields = Fields(obj.GetType());
            w.Write(fields.Length);
            foreach (var f in fields)
            {
                w.Write(f.DeclaringType.Name + ":" + f.Name);
                WriteValue(w, f.GetValue(obj));
            }
        }

        internal static void ReadFields(BinaryReader r, object obj, Func<long, ObjectId> resolve)
        {
            var byName = Fields(obj.GetType()).ToDictionary(f => f.DeclaringType.Name + ":" + f.Name);
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                var name = r.ReadString();
                var value = ReadValue(r, resolve);
                if (byName.TryGetValue(name, out var f)) f.SetValue(obj, value);
            }
        }

        private static string TypeName(Type t) => t.Assembly == Own ? t.FullName : t.AssemblyQualifiedName;
        private static Type FindType(string name) => Own.GetType(name) ?? Type.GetType(name, true);

        private static void WriteValue(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); return;
                case bool b: w.Write((byte)1); w.Write(b); return;
                case byte b: w.Write((byte)2); w.Write(b); return;
                case short s: w.Write((byte)3); w.Write(s); return;
                case int i: w.Write((byte)4); w.Write(i); return;
                case long l: w.Write((byte)5); w.Write(l); return;
                case double d: w.Write((byte)6); w.Write(d); return;
                case string s: w.Write((byte)7); w.Write(s); return;
                case byte[] a: w.Write((byte)8); w.Write(a.Length); w.Write(a); return;
                case Enum e: w.Write((byte)9); w.Write(TypeName(e.GetType())); w.Write(Convert.ToInt64(e)); return;
                case ObjectId id: w.Write((byte)10); w.Write(id.IsNull ? 0L : id.Handle.Value); return;
                case float f: w.Write((byte)14); w.Write(f); return;
                case Array a:
                    w.Write((byte)12); w.Write(TypeName(a.GetType().GetElementType())); w.Write(a.Length);
                    foreach (var x in a) WriteValue(w, x);
                    return;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    w.Write((byte)11); w.Write(TypeName(v.GetType().GetGenericArguments()[0])); w.Write(l.Count);
                    foreach (var x in l) WriteValue(w, x);
                    return;
                default:
                    w.Write((byte)13); w.Write(TypeName(v.GetType()));
                    WriteFields(w, v);
                    return;
            }
        }

        private static object ReadValue(BinaryReader r, Func<long, ObjectId> resolve)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadBoolean();
                case 2: return r.ReadByte();
                case 3: return r.ReadInt16();
                case 4: return r.ReadInt32();
                case 5: return r.ReadInt64();
                case 6: return r.ReadDouble();
                case 7: return r.ReadString();
                case 8: return r.ReadBytes(r.ReadInt32());
                case 9: return Enum.ToObject(FindType(r.ReadString()), r.ReadInt64());
                case 10: { var h = r.ReadInt64(); return h == 0 ? ObjectId.Null : resolve(h); }
                case 14: return r.ReadSingle();
                case 12:
                    {
                        var t = FindType(r.ReadString());
                        var a = Array.CreateInstance(t, r.ReadInt32());
                        for (int i = 0; i < a.Length; i++) a.SetValue(ReadValue(r, resolve), i);
                        return a;
                    }
                case 11:
                    {
                        var t = FindType(r.ReadString());
                        var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(t));
                        int n = r.ReadInt32();
                        for (int i = 0; i < n; i++) l.Add(ReadValue(r, resolve));
                        return l;
                    }
                case 13:
                    {
                        var o = RuntimeHelpers.GetUninitializedObject(FindType(r.ReadString()));
                        ReadFields(r, o, resolve);
                        return o;
                    }
                default: throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FilerError, "Bad stand-in drawing data");
            }
        }
    }
}
