/*
 * Event channel that sends a value of type T and can be observed as RpcArgument<T> wrappers.
 */
using System;
using UniRx;

namespace Obtanix.Photon
{
    public interface IEvent<T> : IObservable<RpcArgument<T>>
    {
        void Send(T value);
    }
}
