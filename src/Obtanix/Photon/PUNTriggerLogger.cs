/*
 * Writes one Unity debug log line for each event that a PUNTrigger publishes, subscribing once to
 * all eleven of its subjects when constructed.
 */
using System;
using UniRx;
using UnityEngine;

namespace Obtanix.Photon
{
/// <summary>
/// PUNTriggerのデバッグログを出力するクラスです。
/// </summary>
public class PUNTriggerLogger
{
	/// <summary>
	/// The subscriptions are made here and their disposables are not kept, so logging lasts as long
	/// as the trigger's subjects emit.
	/// </summary>
	public PUNTriggerLogger(PUNTrigger trigger)
	{
		trigger.JoinedLobby.Subscribe(_ => Debug.Log("### PUN Event : JoinedLobby"));
		trigger.JoinedRoom.Subscribe(_ => Debug.Log("### PUN Event : JoinedRoom"));
		trigger.LeftRoom.Subscribe(_ => Debug.Log("### PUN Event : LeftRoom"));
		trigger.FailedToConnectToPhoton.Subscribe(cause => Debug.Log("### PUN Event : FailedToConnectToPhoton : cause -> " + cause));
		// string.Join prints each element of the code-and-message array separated by ", ".
		trigger.PhotonCreateRoomFailed.Subscribe(codeAndMsg => Debug.Log("### PUN Event : PhotonCreateRoomFailed : codeAndMsg -> " + string.Join(", ", codeAndMsg)));
		trigger.PhotonJoinRoomFailed.Subscribe(codeAndMsg => Debug.Log("### PUN Event : PhotonJoinRoomFailed : codeAndMsg -> " + string.Join(", ", codeAndMsg)));
		trigger.PhotonRandomJoinFailed.Subscribe(_ => Debug.Log("### PUN Event : PhotonRandomJoinFailed "));
		trigger.DisconnectedFromPhoton.Subscribe(_ => Debug.Log("### PUN Event : DisconnectedFromPhoton"));
		trigger.PhotonPlayerConnected.Subscribe(player => Debug.Log("### PUN Event : PhotonPlayerConnected : player -> " + player));
		trigger.PhotonPlayerDisconnected.Subscribe(player => Debug.Log("### PUN Event : PhotonPlayerDisconnected : player -> " + player));
		trigger.PhotonInstantiate.Subscribe(info => Debug.Log("### PUN Event : PhotonInstantiate : info -> " + info));
	}
}
}
