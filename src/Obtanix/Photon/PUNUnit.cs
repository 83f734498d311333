/*
 * Empty ISerializableValue with no marked properties, so it serializes to an empty array.
 */
namespace Obtanix.Photon
{
    using Obtanix.Photon.Serialization;

    public class PUNUnit : ISerializableValue
    {
        /// <summary>
        /// SerializableValue only finds public parameterless constructors, so deserializing yields
        /// a new uninitialized instance rather than Default.
        /// </summary>
        private PUNUnit()
        {
        }

        public static readonly PUNUnit Default = new PUNUnit();
    }
}
