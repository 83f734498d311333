/*
 * Converts ISerializableValue objects to and from flat object arrays by reflection. The properties
 * marked with SerializableValuePropertyAttribute are found once per type, sorted by index and
 * cached in propertyMap. Serialize reads them in that order, and Deserialize writes array elements
 * back in the same order, recursing into nested ISerializableValue values held as inner arrays.
 * GetSerializer wraps both directions in an AnonymousSerializer for the request dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// <see cref="ISerializableValue"/>から値を抽出する機能を提供するクラスです。
    /// </summary>
    public static class SerializableValue
    {
        private static void RegisterPropertyInfos(Type type)
        {
            var propertyInfoMap = new Dictionary<int, PropertyInfo>();

            // Public static properties are included as well as instance ones.
            var pis = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            foreach (var pi in pis)
            {
                var attrs = pi.GetCustomAttributes(typeof(SerializableValuePropertyAttribute), true);
                var svpa = (SerializableValuePropertyAttribute) attrs.SingleOrDefault();
                
                if (svpa == null) continue;
                
                // Indices need to be unique but not contiguous: indices 0, 5, 2 give the order 0,
                // 2, 5 and arrays of length 3.
                if (propertyInfoMap.ContainsKey(svpa.Index))
                {
                    var msg = $@"同じインデックスの{typeof(SerializableValuePropertyAttribute).Name}が複数設定されています。 -- type : {type.Name}";
                    throw new InvalidOperationException(msg);
                }
                
                propertyInfoMap.Add(svpa.Index, pi);
            }

            var propertyInfos = propertyInfoMap
                .OrderBy(x => x.Key)
                .Select(x => x.Value)
                .ToArray();
            
            propertyMap.Add(type, propertyInfos);
        }
        
        private static PropertyInfo[] GetPropertyInfos(Type type)
        {
            if (!propertyMap.ContainsKey(type)) RegisterPropertyInfos(type);
            
            // A copy is returned so callers cannot reorder the cached array.
            return propertyMap[type].ToArray();
        }
        
        public static ISerializer<T> GetSerializer<T>()
            where T : ISerializableValue
        {
            return new AnonymousSerializer<T>(
                (T value) => Serialize(value),
                Deserialize<T>
            );
        }
        
        public static object[] Serialize(object target)
        {
            var type = target.GetType();
            ValidateType(type);
            
            var propertyInfos = GetPropertyInfos(type);
            return propertyInfos
                .Select(pi =>
                {
                    var value = pi.GetValue(target, null);
                    // Nesting follows the value's runtime type: a nested ISerializableValue
                    // becomes an inner array, e.g. [1, [2, 3]], and null stays null.
                    if (value != null && SerializableValueType.IsAssignableFrom(value.GetType())) return Serialize(value);
                    return value;
                })
                .ToArray();
        }
        
        public static T Deserialize<T>(object[] args)
            where T : ISerializableValue
        {
            return (T) Deserialize(typeof(T), args);
        }

        public static object Deserialize(Type targetType, object[] args)
        {
            // A new target is built from GetDefaultConstruction, then filled.
            return Deserialize(targetType, args, GetDefaultConstruction(targetType));
        }

        public static object Deserialize(object target, object[] args)
        {
            // Fills the existing target in place and returns that same object.
            return Deserialize(target.GetType(), args, () => target);
        }

        private static object Deserialize(Type targetType, object[] args, Func<object> construction)
        {
            ValidateType(targetType);

            var propertyInfos = GetPropertyInfos(targetType);
            // One element is needed per marked property; element i goes to the i-th property in
            // index order.
            if (args.Length != propertyInfos.Length)
            {
                var msg = $@"引数の数が正しくありません。 -- {propertyInfos.Length}, {args.Length}";
                throw new InvalidOperationException(msg);
            }

            var result = construction();
            var index = 0;
            foreach (var arg in args)
            {
                var pi = propertyInfos[index++];
                var value = DeserializeProperty(pi, arg);

                pi.SetValue(result, value, null);
            }
            
            return result;
        }
        
        private static object DeserializeProperty(PropertyInfo pi, object value)
        {
            if (value == null) return value;
            
            var propType = pi.PropertyType;
            // On the way back, nesting follows the declared property type, so an inner array is
            // rebuilt only into a property typed as an ISerializableValue.
            if (SerializableValueType.IsAssignableFrom(propType))
            {
                var args = value as object[];
                if (args == null)
                {
                    var msg = $@"引数はオブジェクト型の配列でなければなりません。-- Type : {propType}";
                    throw new InvalidOperationException(msg);
                }
                
                return Deserialize(propType, args);
            }
            
            return value;
        }

        private static void ValidateType(Type type)
        {
            if (!SerializableValueType.IsAssignableFrom(type))
            {
                var msg = $@"{SerializableValueType}を実装してください。";
                throw new InvalidOperationException(msg);
            }
        }
        
        private static Func<object> GetDefaultConstruction(Type type)
        {
            var ctor = type.GetConstructor(Type.EmptyTypes);
            // GetConstructor with Type.EmptyTypes finds only a public parameterless constructor;
            // without one the object is created without running any constructor or field
            // initializer.
            if (ctor == null) return () => FormatterServices.GetUninitializedObject(type);
            return () => ctor.Invoke(null);
        }

        private static readonly Type SerializableValueType = typeof(ISerializableValue);
        /// <summary>
        /// Filled lazily by RegisterPropertyInfos and never cleared.
        /// </summary>
        private static readonly Dictionary<Type, PropertyInfo[]> propertyMap = new Dictionary<Type, PropertyInfo[]>();
    }
}
