/*
 * Marks a property for SerializableValue, which orders a type's marked properties by Index;
 * negative indices throw ArgumentException when the attribute is constructed.
 */
using System;

namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// <see cref="ISerializableValue"/>実装クラスから値を取り出すための<see cref="Attribute"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class SerializableValuePropertyAttribute : Attribute
    {
        public SerializableValuePropertyAttribute(int index)
        {
            if (index < 0)
            {
                throw new ArgumentException();
            }
            
            // Index only sets relative order and must be unique within one type.
            Index = index;
        }

        /// <summary>
        /// 値の並び順インデックスを取得します。値は負の数であってはなりません。
        /// </summary>
        public int Index { get; private set; }
    }
}
