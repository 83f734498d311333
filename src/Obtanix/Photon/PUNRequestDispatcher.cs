/*
 * Runs request/response calls over Photon RPCs through one PhotonView. AddRequest registers a
 * handler under an id and returns an object whose Send packs a per-request token with the
 * serialized argument and broadcasts it. Only the master client runs the handler, and it
 * broadcasts the response back tagged with the sender's client id, so only the sender resolves it.
 * Every client must register the same ids with matching types, because both directions look the
 * request up by id in requestMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Obtanix.Photon
{
    using Obtanix.Photon.Serialization;
    
	[RequireComponent(typeof(PhotonView))]
    public class PUNRequestDispatcher : MonoBehaviour
    {
        private PhotonView _photonView;
        /// <summary>
        /// Request id to its Request, filled by AddRequest and read by both RPC handlers through
        /// GetRequest.
        /// </summary>
        private readonly Dictionary<int, IRequest> requestMap = new Dictionary<int, IRequest>();
        
        private PhotonView photonView { get { return _photonView ?? (_photonView = GetComponent<PhotonView>()); } }
        private int ClientId { get { return PhotonProxy.PlayerId; } }
        private bool IsMasterClient { get { return PhotonProxy.IsMasterClient; } }
        

        /// <summary>
        /// Convenience overload that builds both serializers by reflection through
        /// SerializableValue.GetSerializer, so T and TR need properties marked with
        /// SerializableValuePropertyAttribute.
        /// </summary>
        public IRequest<T, TR> AddRequest<T, TR>(
            int requestId,
            Func<T, IObservable<TR>> requestHandler,
            string name = null
        )
            where T : ISerializableValue
            where TR : ISerializableValue
        {
            return AddRequest(
                requestId,
                requestHandler,
                SerializableValue.GetSerializer<T>(),
                SerializableValue.GetSerializer<TR>(),
                name
            );
        }

        public IRequest<T, TR> AddRequest<T, TR>(
            int requestId,
            Func<T, IObservable<TR>> requestHandler,
            ISerializer<T> converter,
            ISerializer<TR> responseConverter,
            string name = null
        )
        {
            var request = new Request<T, TR>(
                args =>
                {
                    // In offline mode the RPC goes out without a room; online it needs a joined
                    // room.
                    if (!PhotonProxy.OfflineMode && !PhotonProxy.IsInRoom) return;
                    
                    // AllViaServer delivers to every client including this one, so the master
                    // client handles its own requests the same way as other clients' requests.
                    photonView.RPC(OnRequestReceived, requestId, ClientId, args, PhotonTargets.AllViaServer);
                },
                requestHandler,
                converter,
                responseConverter,
                name
            );
            
            // Dictionary.Add throws on an id already registered, so each id can be added once per
            // dispatcher.
            requestMap.Add(requestId, request);

            return request;
        }
        
        [PunRPC]
        private void OnRequestReceived(int requestId, int senderClientId, object[] args)
        {
            // Every client receives the request, but only the master answers, so the handler runs
            // once per request.
            if (!IsMasterClient) return;
            
            var request = GetRequest(requestId);
            // The packed args keep the sender's token at index 0, and CreateResponsePacket copies
            // it into the response so the sender can match it.
            request.CreateResponsePacket(args)
                .Subscribe(responsePacket =>
                {
                    if (!PhotonProxy.OfflineMode && !PhotonProxy.IsInRoom) return;
                    
                    photonView.RPC(OnResponseReceived, requestId, senderClientId, responsePacket, PhotonTargets.AllViaServer);
                });
        }
        
        [PunRPC]
        private void OnResponseReceived(int requestId, int targetClientId, object[] args)
        {
            // The response reaches all clients, but token ids are only unique within one client,
            // so this filter keeps another client's pending call with the same token from being
            // resolved.
            if (targetClientId != ClientId) return;
            
            var request = GetRequest(requestId);
            request.Notify(args);
        }
        
        private IRequest GetRequest(int requestId)
        {
            IRequest request;
            
            if (!requestMap.TryGetValue(requestId, out request))
            {
                var msg = $@"リクエストID {requestId} は登録されていません。";
                throw new InvalidOperationException(msg);
            }
            
            return request;
        }
        
        
        private interface IRequest
        {
            IObservable<object[]> CreateResponsePacket(object[] argPacket);
            void Notify(object[] responsePacket);
        }
        
        private class Request<T, TR> : IRequest<T, TR>, IRequest
        {
            private int nextTokenId;
            private readonly string name;
            /// <summary>
            /// Pending calls by token id; an entry exists from Send until Notify removes it.
            /// </summary>
            private readonly Dictionary<int, Subject<TR>> subjects = new Dictionary<int, Subject<TR>>();
            private readonly Action<object[]> requestRpc;
            private readonly Func<T, IObservable<TR>> requestHandler;
            private readonly ISerializer<T> argumentConverter;
            private readonly ISerializer<TR> responseConverter;
            
            public Request(Action<object[]> requestRpc, Func<T, IObservable<TR>> requestHandler,
                ISerializer<T> argumentConverter, ISerializer<TR> responseConverter, string name)
            {
                if (requestRpc == null) throw new ArgumentNullException("requestRpc");
                if (requestHandler == null) throw new ArgumentNullException("requestHandler");
                if (argumentConverter == null) throw new ArgumentNullException("argumentConverter");
                if (responseConverter == null) throw new ArgumentNullException("responseConverter");
                
                this.requestRpc = requestRpc;
                this.requestHandler = requestHandler;
                this.argumentConverter = argumentConverter;
                this.responseConverter = responseConverter;
                this.name = name ?? string.Empty;
            }
            

            /// <summary>
            /// Sets nextTokenId to the smallest non-negative id not in subjects by walking the
            /// sorted keys up to the first gap. Example: keys 0, 1, 3 move prev to 0 and then 1; at
            /// 3 the difference 2 breaks, so next is 2. With no keys it becomes -1 + 1 = 0.
            /// </summary>
            private void UpdateNextTokenId()
            {
                var prevTokenId = -1;
                foreach (var n in subjects.Keys.OrderBy(_ => _))
                {
                    var diff = n - prevTokenId;
                    // Sorted dictionary keys are distinct and rising, so this only fires when a
                    // key is below 0.
                    if (diff < 1) throw new InvalidProgramException();
                    
                    if (n - prevTokenId > 1) break;
                    prevTokenId = n;
                }
                
                nextTokenId = prevTokenId + 1;
            }
            
            /// <summary>
            /// Cold: nothing is packed or sent until subscription, and each subscription sends its
            /// own request under its own token.
            /// </summary>
            public IObservable<TR> Send(T arg)
            {
                return Observable.Create<TR>(observer =>
                {
                    var subject = new Subject<TR>();
                    var serializedArg = argumentConverter.Serialize(arg);
                    
                    var requestPacket = Pack(nextTokenId, serializedArg);
                    
                    // The token is reserved before UpdateNextTokenId runs, so the next Send picks
                    // a different one.
                    subjects.Add(nextTokenId, subject);
                    
                    UpdateNextTokenId();
                    
                    // The observer is attached before the RPC goes out, so a response delivered
                    // during requestRpc is not missed.
                    var dispose = subject.AsObservable().Subscribe(observer);
                    requestRpc(requestPacket);
                    return dispose;
                });
            }
            
            public void Notify(object[] responsePacket)
            {
                Debug.Log($"notify request  {name}");
                int tokenId;
                object[] serializedValue;
                Unpack(responsePacket, out tokenId, out serializedValue);
                
                Subject<TR> subject;
                if (!subjects.TryGetValue(tokenId, out subject))
                {
                    var msg = $@"リクエストトークンID {tokenId} は登録されていません。";
                    throw new InvalidOperationException(msg);
                }
                
                // Removing first frees the token; a later Send's UpdateNextTokenId can then hand
                // it out again.
                subjects.Remove(tokenId);
                
                var responseValue = responseConverter.Deserialize(serializedValue);
                // Each call gets exactly one value and then completion.
                subject.OnNext(responseValue);
                subject.OnCompleted();
            }
            
            public IObservable<object[]> CreateResponsePacket(object[] argPacket)
            {
                return Observable.Create<object[]>(observer =>
                {
                    int tokenId;
                    object[] serializedArg;
                    Unpack(argPacket, out tokenId, out serializedArg);
                    
                    var arg = argumentConverter.Deserialize(serializedArg);

                    // Only the first value of the handler's stream is answered (the default if it
                    // completes empty), under the token taken from the request.
                    return requestHandler(arg)
                        .FirstOrDefault()
                        .Select(response =>
                        {
                            var serializedResponse = responseConverter.Serialize(response);
                            return Pack(tokenId, serializedResponse);
                        })
                        .Subscribe(observer);
                });
            }
            
            /// <summary>
            /// Packet layout is the token followed by the serialized values, e.g. token 2 with
            /// ["a", 5] gives [2, "a", 5].
            /// </summary>
            private object[] Pack(int tokenId, object[] value)
            {
                if (value == null) throw new ArgumentNullException("value");
                
                var packet = new object[value.Length + 1];
                packet[0] = tokenId;
                for (var i = 0; i < value.Length; ++i) packet[i + 1] = value[i];
                
                return packet;
            }
            
            private void Unpack(object[] packet, out int tokenId, out object[] value)
            {
                if (packet == null) throw new ArgumentNullException("packet");
                if (packet.Length == 0) throw new ArgumentException("packet");
                
                // Index 0 must hold a boxed int, or the cast throws.
                tokenId = (int) packet[0];
                
                value = new object[packet.Length - 1];
                for (var i = 0; i < value.Length; ++i) value[i] = packet[i + 1];
            }
            
            public override string ToString()
            {
                return name;
            }
        }
	}
}
