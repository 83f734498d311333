using System;
using UniRx;
using UnityEngine;

namespace Obtanix.Photon
{
    /// <summary>
    /// Connecting and matchmaking as streams: each call ends in PUN's callbacks, which one PUNTrigger
    /// (kept across scenes) turns into streams.
    /// </summary>
    public static class PUN
    {
        private static PUNTrigger trigger;

        /// <summary>
        /// Created on first use with a PUNTriggerLogger, so each callback shows in the log.
        /// </summary>
        private static PUNTrigger Trigger
        {
            get
            {
                if (trigger == null)
                {
                    var go = new GameObject("PUNTrigger");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    trigger = go.AddComponent<PUNTrigger>();
                    new PUNTriggerLogger(trigger);
                }
                return trigger;
            }
        }

        /// <summary>
        /// Connects with the application version as game version; emits once in the lobby, fails when
        /// the connection fails.
        /// </summary>
        public static IObservable<Unit> Connect()
        {
            return Observable.Create<Unit>(observer =>
            {
                var state = PhotonNetwork.connectionStateDetailed;
                if (state == ClientState.JoinedLobby || (state == ClientState.ConnectedToMaster && !PhotonNetwork.autoJoinLobby))
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }

                var subscriptions = new CompositeDisposable();
                subscriptions.Add(Trigger.JoinedLobby.Subscribe(_ =>
                {
                    subscriptions.Dispose();
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }));
                subscriptions.Add(Trigger.FailedToConnectToPhoton.Subscribe(cause =>
                {
                    subscriptions.Dispose();
                    observer.OnError(new InvalidOperationException("Photon に接続できませんでした。 -- " + cause));
                }));

                if (!PhotonNetwork.ConnectUsingSettings(Application.version))
                {
                    subscriptions.Dispose();
                    observer.OnError(new InvalidOperationException("Photon への接続を開始できませんでした。"));
                }
                return subscriptions;
            });
        }

        /// <summary>
        /// Joins a random room, or creates one when none is open; emits once in the room.
        /// </summary>
        public static IObservable<Unit> JoinRandomRoom()
        {
            return Observable.Create<Unit>(observer =>
            {
                var subscriptions = new CompositeDisposable();
                Action<string> fail = msg =>
                {
                    subscriptions.Dispose();
                    observer.OnError(new InvalidOperationException(msg));
                };

                subscriptions.Add(Trigger.JoinedRoom.Subscribe(_ =>
                {
                    subscriptions.Dispose();
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }));
                subscriptions.Add(Trigger.PhotonRandomJoinFailed.Subscribe(_ =>
                {
                    Debug.Log("### PUN : No room to join, CreateRoom");
                    if (!PhotonNetwork.CreateRoom(null)) fail("ルームを作成できませんでした。");
                }));
                subscriptions.Add(Trigger.PhotonCreateRoomFailed.Subscribe(codeAndMsg => fail("ルームを作成できませんでした。 -- " + string.Join(", ", codeAndMsg))));
                subscriptions.Add(Trigger.PhotonJoinRoomFailed.Subscribe(codeAndMsg => fail("ルームに参加できませんでした。 -- " + string.Join(", ", codeAndMsg))));
                subscriptions.Add(Trigger.DisconnectedFromPhoton.Subscribe(_ => fail("ルームに参加する前に切断されました。")));

                if (!PhotonNetwork.JoinRandomRoom()) fail("ランダムなルームに参加できませんでした。");
                return subscriptions;
            });
        }

        /// <summary>
        /// Leaves the room and the server; OnDisconnectedFromPhoton follows.
        /// </summary>
        public static void Disconnect()
        {
            PhotonNetwork.Disconnect();
        }
    }
}
