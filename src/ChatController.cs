/*
 * Runs an in-game chat in a Photon room with immediate-mode GUI. A button opens a text field, and
 * sending broadcasts the line by RPC to all clients, the sender included. Each client stores
 * incoming lines in a 20-slot ring buffer. Nothing is drawn unless the game is in play and the
 * client has joined a room.
 */
using UnityEngine;
using Obtanix;

[RequireComponent(typeof(PhotonView))]
public class ChatController : Photon.MonoBehaviour {
	public GUISkin _Gui;

	private int messagesMaxline = 20;
	private string[] messages = new string[20];
	private Rect ChatLogRect;
	private int messagesPtr = 0;
	private string inputLine = string.Empty;
	private bool isFocusInput = false;
	private GameManager gmanager;
	private GameMain gmain;

	private void Awake()
	{
		gmanager = SingletonBehaviour<GameManager>.Instance;

		GameObject obj = GameObject.Find("_Scripts");
		if(obj){
			gmain = obj.GetComponent<GameMain>();

		}else{
			// OnGUI reads gmain every frame, so without the _Scripts object the component is
			// switched off.
			this.enabled = false;
		}
	}

	//----------------------------------------
	void Start () {
		ChatLogRect = LegacyUtils.PositionRatio2Pixel(0.01f,0.3f, 0.3f,0.7f);
		gmanager.ChatInputRect = LegacyUtils.PositionRatio2Pixel(    0.3f, 0.2f,
																	 0.4f,  0.1f);
	}

	//----------------------------------------
	public void SendChat(ref string msg)
	{
		if(string.IsNullOrEmpty(msg))
			return;

		// Because msg is passed by ref, clearing it empties the caller's own field, here
		// inputLine, once the RPC is queued.
		photonView.RPC<string>(SendChatMessage, msg, PhotonTargets.All);
		msg = string.Empty;
	}

	//----------------------------------------
	void OnGUI()
	{
		if(!gmain.IsInPlaying)
			return;

		if(PhotonNetwork.connectionStateDetailed != ClientState.Joined)
			return;

		LegacyUtils.SetGUIFontSize(ref _Gui, 0.03f, 0.04f , 0.025f , 0.04f );

		GUI.skin = _Gui;
		GUI.skin.customStyles[11].fontSize= LegacyUtils.GetFontSize(0.03f);

		Rect ButtonRect = LegacyUtils.GetChatButtonRect();
		
		if(!isFocusInput){
			GUIStyle style= "Chat";

			if(GUI.Button(ButtonRect, string.Empty, style)){
				isFocusInput = true;
				
				// Opening the field with text still in inputLine sends that text at once and ends
				// this frame's drawing early; the field appears on the next frame.
				if(!string.IsNullOrEmpty(inputLine)){
					SendChat(ref inputLine);
					return;
				}
			}
		}else{
			// Focus is requested by name, so it lands on the text field given that name just
			// below.
			GUI.FocusControl ("ChatInput");

			GUILayout.BeginArea(gmanager.ChatInputRect);
			GUI.SetNextControlName ("ChatInput");

			inputLine = GUILayout.TextField(inputLine, GUILayout.Width(gmanager.ChatInputRect.width) );
			GUILayout.EndArea();

			if(GUI.Button(ButtonRect, string.Empty, "Send")
				|| Event.current.keyCode == KeyCode.Return)
			{
				SendChat(ref inputLine);
				isFocusInput = false;
			}
		}

		// The log is drawn newest first: the slot at messagesPtr in magenta, then older slots down
		// to 0, then from 19 down to just above messagesPtr; with messagesPtr 2 the order is 2, 1,
		// 0, 19 … 3.
		GUILayout.BeginArea(ChatLogRect);

		GUI.skin.customStyles[11].normal.textColor = Color.magenta;
		GUILayout.Label(messages[messagesPtr], "ChatLog");
		GUI.skin.customStyles[11].normal.textColor = Color.white;

		for(int i= messagesPtr-1; i>=0; --i)
		{
			GUILayout.Label(messages[i], "ChatLog");
		}

		for(int i= messagesMaxline-1; i>messagesPtr; --i)
		{
			GUILayout.Label(messages[i], "ChatLog");
		}
	
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	//----------------------------------------
	[PunRPC]
	public void SendChatMessage(string newLine, PhotonMessageInfo mi)
	{
		string senderName = "anonymous";

		if(!string.IsNullOrEmpty(mi.sender.name))
			senderName = mi.sender.name;

		// The pointer advances before writing, so the first message lands in slot 1; after slot 19
		// it wraps to 0 and overwrites the oldest line.
		messagesPtr = (messagesPtr < (messagesMaxline-1)) ? messagesPtr+1 : 0;
		messages[messagesPtr] = senderName +"> "+ newLine;
	}

	//----------------------------------------
	public bool isChatOn
	{
		get{ return isFocusInput;}
	}
}
