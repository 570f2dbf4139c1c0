using System.Runtime.Serialization;
using ZENVERO.Models.Models;

namespace ZENVERO.Models
{
    /// <summary>
    /// Binds the types of a legacy zoning's BinaryFormatter bytes: the models, FileInfo, plain
    /// values, and the collections and comparers that hold them. Any other type is refused, so
    /// bytes from an outside drawing construct nothing else.
    /// </summary>
    public sealed class ZoningBinder : SerializationBinder
    {
        private static readonly string[] Collections =
        {
            "System.Collections.Generic.List`1",
            "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.ObjectEqualityComparer`1",
            "System.Collections.Generic.EnumEqualityComparer`1",
            "System.Collections.ObjectModel.ObservableCollection`1",
            "System.Collections.ObjectModel.ObservableCollection`1+SimpleMonitor",
            "System.Nullable`1",
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsAllowed(type))
                throw new SerializationException("Type not allowed in a zoning: " + type.FullName);
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return Collections.Contains(type.GetGenericTypeDefinition().FullName) && type.GetGenericArguments().All(IsAllowed);
            return type.Assembly == typeof(Zoning).Assembly || type == typeof(FileInfo) || type.IsPrimitive
                || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid);
        }
    }
}
