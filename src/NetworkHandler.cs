/*
 * Drives matchmaking: ConnectUsingSettings leads to OnJoinedLobby, which joins a random room,
 * creates one if that fails, then mutes GameManager's audio and loads GameMain. Leaving a room
 * sets isLeavePhoton so the next OnJoinedLobby returns to SelectCharacter instead of rejoining.
 * The other callbacks only update connectionStatus or log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkHandler : MonoBehaviour {

	// -2: create room failed, -1: fail, 0: not connected, 1: connected
	int connectionStatus = 0;
	bool isLeavePhoton = false;
	
	GameManager gmanager = null;
	
	TouchPanel tpanel = null;
	
	/// <summary>
	/// Without a GameManager the Initialize scene is loaded and gmanager and tpanel stay null.
	/// </summary>
	void Awake () {
		// SceneをInitialize以外から始めた場合は、
		// GameManagerがないので次のSceneへ飛ばす
		if(!GameManager.HasInstance) {
			SceneManager.LoadScene("Initialize");
		}
		else {
			gmanager = GameManager.Instance;
			tpanel = gmanager.GetComponent<TouchPanel>();
		}
	}
	
	/// <summary>
	/// When already connected no new lobby event arrives, so OnJoinedLobby is called directly to
	/// start matchmaking; Application.version is passed as the game version, keeping clients on
	/// different versions apart.
	/// </summary>
	public void ConnectUsingSettings() {
		if (connectionStatus == 1)
		{
			OnJoinedLobby();
		}
		else
		{	
			PhotonNetwork.ConnectUsingSettings(Application.version);
		}
	}
	
	/// <summary>
	/// The flag is cleared after the scene load is requested, so a later lobby join matchmakes
	/// again.
	/// </summary>
	public void OnJoinedLobby()
	{
		if(!isLeavePhoton){
			Debug.Log("@@@@@@@@@@@@@@@ OnJoinedLobby - Join");
			PhotonNetwork.JoinRandomRoom();
		}
		else {
			Debug.Log("@@@@@@@@@@@@@@@ OnJoinedLobby - Leave");
			SceneManager.LoadScene("SelectCharacter");
			isLeavePhoton = false;
		}
	}
	
	public void OnJoinedRoom()
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnJoinedRoom");
		
		gmanager.gameObject.GetComponent<AudioSource>().enabled = false;
		PhotonNetwork.LoadLevel("GameMain");	
	}
	
	public void OnPhotonRandomJoinFailed()
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnPhotonRandomJoinFailed");

		PhotonNetwork.CreateRoom(null);
	}
	
	public void OnCreatedRoom()
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnCreatedRoom");
		
		gmanager.gameObject.GetComponent<AudioSource>().enabled = false;
		PhotonNetwork.LoadLevel("GameMain");	
	}
	
	/// <summary>
	/// Restores the audio that was disabled when a room was joined or created.
	/// </summary>
	public void OnLeftRoom()
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnLeftRoom");

		gmanager.gameObject.GetComponent<AudioSource>().enabled = true;
		
		// タッチパネルをオフにする
		tpanel.endTouchPanel();
		
		// photonを正常に退出出来たら、次のシーンへ飛ぶようにする
		isLeavePhoton = true;
	}
	

	public void OnPhotonInstantiate( PhotonMessageInfo info )
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnPhotonInstantiate " + info.sender);
	}

	public void OnConnectedToPhoton()
	{
		connectionStatus = 1;
		Debug.Log("@@@@@@@@@@@@@@@ OnConnectedToPhoton");
	}

	public void OnFailedToConnectToPhoton(object parameters)
	{
		connectionStatus = -1;
		Debug.Log("@@@@@@@@@@@@@@@ OnFailedToConnectToPhoton. StatusCode: " + parameters);
	}

	public void OnFailedToConnectToPhoton()
	{
		connectionStatus = -1;
		Debug.Log("@@@@@@@@@@@@@@@ OnFailedToConnectToPhoton");
	}

	public void OnPhotonCreateRoomFailed()
	{
		connectionStatus = -2;
		Debug.Log("@@@@@@@@@@@@@@@ OnPhotonCreateRoomFailed");
	}
	
	public void OnDisconnectedFromPhoton()
	{
		connectionStatus = 0;
		Debug.Log("@@@@@@@@@@@@@@@ OnDisconnectedFromPhoton");
	}
	
	public void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnPhotonPlayerConnected: " + player);
	}
	
	public void OnPhotonPlayerDisconnected( PhotonPlayer player )
	{
		Debug.Log("@@@@@@@@@@@@@@@ OnPhotonPlayerDisconnected: " + player);
	}
	

	/// <summary>
	/// True only for status 1; the failure codes -1 and -2 and the disconnected 0 all read as
	/// false.
	/// </summary>
	public bool isConnected
	{
		get { return connectionStatus == 1; }
	}
}
