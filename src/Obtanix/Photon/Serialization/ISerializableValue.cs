namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// Marks a type whose [SerializableValueProperty] properties <see cref="SerializableValue"/> packs into
    /// an object[] and back. It has no members.
    /// </summary>
    public interface ISerializableValue
    {
    }
}
