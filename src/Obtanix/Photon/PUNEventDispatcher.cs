using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Obtanix.Photon
{
    using Obtanix.Photon.Serialization;

    /// <summary>
    /// Events sent as RPCs on this object's PhotonView. A send reaches every client, the sender too, and
    /// each receiver rebuilds the value from the packed object[].
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PUNEventDispatcher : MonoBehaviour
    {
        private PhotonView _photonView;
        /// <summary>
        /// Keyed by event id. Each id can be registered once, and every client must register the same ids.
        /// </summary>
        private readonly Dictionary<int, IEvent> eventMap = new Dictionary<int, IEvent>();

        private PhotonView photonView { get { return _photonView ?? (_photonView = GetComponent<PhotonView>()); } }

        /// <summary>
        /// An event only the master client sends: a send elsewhere is dropped, and receivers take it only
        /// from the master.
        /// </summary>
        public IEvent<T> AddMasterClientEvent<T>(int eventId)
            where T : ISerializableValue, new()
        {
            return AddEvent<T>(eventId, true);
        }

        /// <summary>
        /// An event any client may send.
        /// </summary>
        public IEvent<T> AddEvent<T>(int eventId)
            where T : ISerializableValue, new()
        {
            return AddEvent<T>(eventId, false);
        }

        private IEvent<T> AddEvent<T>(int eventId, bool isMasterClientEvent)
            where T : ISerializableValue, new()
        {
            var ev = new Event<T>(
                args =>
                {
                    // Online but outside a room nothing is sent, as with requests.
                    if (!PhotonProxy.OfflineMode && !PhotonProxy.IsInRoom) return;

                    // AllViaServer reaches every client in the same order, the sender included.
                    photonView.RPC(OnEventReceived, eventId, args, PhotonTargets.AllViaServer);
                },
                isMasterClientEvent
            );

            eventMap.Add(eventId, ev);

            return ev;
        }

        [PunRPC]
        private void OnEventReceived(int eventId, object[] args, PhotonMessageInfo info)
        {
            IEvent ev;

            if (!eventMap.TryGetValue(eventId, out ev))
            {
                var msg = $@"イベントID {eventId} は登録されていません。";
                throw new InvalidOperationException(msg);
            }

            ev.Receive(args, info);
        }

        /// <summary>
        /// Untyped view used by the RPC handler, which only has the event id and the packet.
        /// </summary>
        private interface IEvent
        {
            void Receive(object[] args, PhotonMessageInfo info);
        }

        private class Event<T> : IEvent<T>, IEvent
            where T : ISerializableValue, new()
        {
            private readonly Subject<RpcArgument<T>> subject = new Subject<RpcArgument<T>>();
            private readonly Action<object[]> eventRpc;
            private readonly bool isMasterClientEvent;

            public Event(Action<object[]> eventRpc, bool isMasterClientEvent)
            {
                if (eventRpc == null) throw new ArgumentNullException("eventRpc");

                this.eventRpc = eventRpc;
                this.isMasterClientEvent = isMasterClientEvent;
            }

            public void Send(T value)
            {
                if (isMasterClientEvent && !PhotonProxy.IsMasterClient)
                {
                    Debug.LogWarning($"{typeof(T).Name} : only the master client sends this event.");
                    return;
                }

                eventRpc(value.Serialize());
            }

            public void Receive(object[] args, PhotonMessageInfo info)
            {
                if (isMasterClientEvent && (info.sender == null || !info.sender.isMasterClient)) return;

                var value = new T();
                value.Deserialize(args);
                subject.OnNext(new RpcArgument<T>(value, info));
            }

            public IDisposable Subscribe(IObserver<RpcArgument<T>> observer)
            {
                return subject.Subscribe(observer);
            }
        }
    }
}
