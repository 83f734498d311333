/*
 * Republishes PUN network callbacks as UniRx streams. Each overridden callback pushes its
 * argument, or Unit.Default when it has none, into a matching public Subject. Other code can then
 * subscribe to these subjects instead of deriving from PunBehaviour.
 */
using Photon;
using UniRx;
using UnityEngine;

namespace Obtanix.Photon
{
/// <summary>
/// PUN Notifications を Rx ストリームに流すクラス。
/// Unity API 経由でシングルトンにしておくと便利。
/// </summary>
public class PUNTrigger : PunBehaviour
{
	/// <summary>
	/// Subject keeps no past values, so a subscriber only sees callbacks raised after it
	/// subscribes.
	/// </summary>
	public readonly Subject<Unit> JoinedLobby = new Subject<Unit>();
	public readonly Subject<Unit> JoinedRoom = new Subject<Unit>();
	public readonly Subject<Unit> LeftRoom = new Subject<Unit>();
	public readonly Subject<DisconnectCause> FailedToConnectToPhoton = new Subject<DisconnectCause>();
	/// <summary>
	/// The room failure subjects pass PUN's code-and-message array through unchanged.
	/// </summary>
	public readonly Subject<object[]> PhotonCreateRoomFailed = new Subject<object[]>();
	public readonly Subject<object[]> PhotonJoinRoomFailed = new Subject<object[]>();
	public readonly Subject<Unit> PhotonRandomJoinFailed = new Subject<Unit>();
	public readonly Subject<Unit> DisconnectedFromPhoton = new Subject<Unit>();
	/// <summary>
	/// Player join and leave events carry the PhotonPlayer involved.
	/// </summary>
	public readonly Subject<PhotonPlayer> PhotonPlayerConnected = new Subject<PhotonPlayer>();
	public readonly Subject<PhotonPlayer> PhotonPlayerDisconnected = new Subject<PhotonPlayer>();
	public readonly Subject<PhotonMessageInfo> PhotonInstantiate = new Subject<PhotonMessageInfo>();


	/// <summary>
	/// Each callback only forwards to its subject; all handling is left to subscribers.
	/// </summary>
	public override void OnJoinedLobby()
	{
		JoinedLobby.OnNext(Unit.Default);
	}

	public override void OnJoinedRoom()
	{
		JoinedRoom.OnNext(Unit.Default);
	}

	public override void OnLeftRoom()
	{
		LeftRoom.OnNext(Unit.Default);
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		FailedToConnectToPhoton.OnNext(cause);
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		PhotonCreateRoomFailed.OnNext(codeAndMsg);
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		PhotonJoinRoomFailed.OnNext(codeAndMsg);
	}

	public void OnPhotonRandomJoinFailed()
	{
		PhotonRandomJoinFailed.OnNext(Unit.Default);
	}

	public override void OnDisconnectedFromPhoton()
	{
		DisconnectedFromPhoton.OnNext(Unit.Default);
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		PhotonPlayerConnected.OnNext(player);
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		PhotonPlayerDisconnected.OnNext(player);
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		PhotonInstantiate.OnNext(info);
	}
}
}
