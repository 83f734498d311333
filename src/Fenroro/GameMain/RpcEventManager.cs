/*
 * Bridges local gem events to the network through a Photon event dispatcher. On initialization it
 * registers event id 1 for transfers and id 2 for completions as master-client events. GemManager
 * listeners send these events, and the received ones are republished as observables. Events that
 * arrive before the game scene is initialized are dropped, not queued.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.Events;
using Obtanix;
using Obtanix.Photon;
using Obtanix.Photon.Serialization;

namespace Fenroro.GameMain
{
	[RequireComponent(typeof(PhotonView))]
	public class RpcEventManager : SingletonBehaviour<RpcEventManager>
	{
		private PUNEventDispatcher dispatcher;

		public IObservable<GemCompleteEventArgs> GemCompleted { get; private set; }
		public IObservable<GemTransferEventArgs> GemTransfered { get; private set; }

		protected override void OnInitialize()
		{
			// An existing dispatcher on this object is reused; otherwise one is added.
			dispatcher = GetComponent<PUNEventDispatcher>() ?? gameObject.AddComponent<PUNEventDispatcher>();

			GemTransfered = CreateGemTransfered(1)
				.Where(_ => GameMainScene.Instance.IsInitialized);
 

			GemCompleted = CreateGemCompleted(2)
				.Where(_ => GameMainScene.Instance.IsInitialized);
		}

		private IObservable<GemCompleteEventArgs> CreateGemCompleted(int eventId)
		{
			// CreateEvent calls this registerer immediately, so the GemManager listener is
			// attached during OnInitialize.
			return CreateEvent<GemCompleteEventArgs>(eventId, ev =>
			{
				GemManager.Instance.Completed.AddListener(context =>
				{
					ev.Send(new GemCompleteEventArgs
					{
						ShooterOwnerId = context.Shooter.GemOwnerId,
						WinTeamId = context.Shooter.TeamId,
					});
				});
			}).Select(x => x.Value);
		}

		private IObservable<GemTransferEventArgs> CreateGemTransfered(int eventId)
		{	
			// Both closures capture this flag. It is set when a transfer is sent and cleared in Do
			// when a transfer comes through the returned stream. While it is set, further
			// GemManager transfers are ignored and send nothing.
			bool isLocking = false;

			return CreateEvent<GemTransferEventArgs>(eventId, ev =>
			{
				GemManager.Instance.GemTransfered.AddListener(context =>
				{
					if (isLocking) return;
					isLocking = true;
					UnityEngine.Debug.Log("##SEND EVENT## GemTransfered " + context.Type);

					ev.Send(new GemTransferEventArgs
					{
						OwnerIdA = context.A.GemOwnerId,
						OwnerIdB = context.B.GemOwnerId,
						Type = context.Type 
					});
				});
			})
				.Do(_ => isLocking = false)
				.Select(x => x.Value);
		}

		/// <summary>
		/// イベントを作成する。
		/// </summary>
		/// <typeparam name="T">送信するイベント引数の型</typeparam>
		/// <param name="eventId">PUNEventDispatcherに登録するIDを指定する</param>
		/// <param name="eventRegisterer">イベント送信時に実行する処理を指定する</param>
		/// <param name="isMasterClientEvent">マスタークライアントのみが送信できるイベントならtrueを、誰でも送信できるイベントはfalseを指定する</param>
		private IObservable<RpcArgument<T>> CreateEvent<T>(int eventId, System.Action<IEvent<T>> eventRegisterer, bool isMasterClientEvent = true)
			where T : ISerializableValue, new()
		{
			var ev = (isMasterClientEvent) ? dispatcher.AddMasterClientEvent<T>(eventId) : dispatcher.AddEvent<T>(eventId);
			eventRegisterer(ev);

			var subject = new Subject<RpcArgument<T>>();
			ev.Subscribe(subject.OnNext);

			return subject.AsObservable();
		}
	}
}
