/*
 * Request that sends an argument of type T and returns an observable of the TR response.
 */
using System;
using UniRx;

namespace Obtanix.Photon
{
    public interface IRequest<T, TR>
    {
        IObservable<TR> Send(T arg);
    }
}
