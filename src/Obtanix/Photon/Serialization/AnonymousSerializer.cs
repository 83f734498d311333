/*
 * Adapts a pair of delegates to ISerializer, which lets SerializableValue.GetSerializer supply
 * both directions as lambdas.
 */
using System;

namespace Obtanix.Photon.Serialization
{
    /// <summary>
    /// 指定したデリゲートを<see cref="ISerializer{T}"/>へ橋渡しするクラスです。
    /// </summary>
    /// <typeparam name="T"><see cref="ISerializer{T}"/>で扱われる値の型</typeparam>
    public class AnonymousSerializer<T> : ISerializer<T>
    {
        public AnonymousSerializer(
            Func<T,
            object[]> serialize,
            Func<object[], T> deserialize
            )
        {
            // No null check is made; a null delegate fails only when Serialize or Deserialize
            // calls it.
            this.serialize = serialize;
            this.deserialize = deserialize;
        }

        public object[] Serialize(T value)
        {
            return serialize(value);
        }

        public T Deserialize(object[] args)
        {
            return deserialize(args);
        }
        
        
        private readonly Func<T, object[]> serialize;
        private readonly Func<object[], T> deserialize;
    }
}
