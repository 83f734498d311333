/*
 * Extension shortcuts that call SerializableValue on an ISerializableValue instance.
 */
namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// <see cref="ISerializableValue"/>の拡張メソッドを提供するクラスです。
    /// </summary>
    public static class SerializableValueExtensions
    {
        public static object[] Serialize(this ISerializableValue target)
        {
            return SerializableValue.Serialize(target);
        }

        /// <summary>
        /// The target is filled in place; the returned object is dropped.
        /// </summary>
        public static void Deserialize(this ISerializableValue target, object[] args)
        {
            SerializableValue.Deserialize(target, args);
        }
    }
}
