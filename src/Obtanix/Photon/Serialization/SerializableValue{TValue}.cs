/*
 * Wraps a single value as an ISerializableValue with one marked property, so a wrapped 5
 * serializes to [5].
 */
namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// <typeparamref name="TValue"/>の値を<see cref="ISerializableValue"/>に変換するクラスです。
    /// </summary>
    /// <typeparam name="TValue"><see cref="ISerializableValue"/>に変換する値の型。</typeparam>
    public class SerializableValue<TValue> : ISerializableValue
    {
        /// <summary>
        /// With no parameterless constructor, deserialization creates the object uninitialized and
        /// then sets Value.
        /// </summary>
        public SerializableValue(TValue value)
        {
            Value = value;
        }

        [SerializableValueProperty(0)]
        public TValue Value { get; private set; }
    }
}
