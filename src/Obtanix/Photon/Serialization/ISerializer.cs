namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// Serialize and Deserialize must be inverses, because only the object array crosses the
    /// network.
    /// </summary>
    public interface ISerializer<T>
    {
        /// <summary>
        /// 引数のシリアライズ
        /// </summary>
        /// <returns>シリアライズされた引数（Photon の方式で送信できる形式でのみ、string[], byte[] などつかえる)</returns>
        object[] Serialize(T value);


        /// <summary>
        /// 引数のデシリアライズ
        /// </summary>
        T Deserialize(object[] args);

    }
}
