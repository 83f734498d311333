/*
 * Networked object reporting whether it is locally owned and initialized, with an observable
 * signaling initialization.
 */
using System;
using UniRx;

namespace Obtanix.Photon
{
    public interface IPUNObject
    {
        bool IsMine { get; }
        bool IsInitialized { get; }
        IObservable<Unit> Initialized { get; }
    }
}
