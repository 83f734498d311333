/*
 * Shows a hint box during play that says who holds each team's flag, with a button to turn it on
 * or off. Update sorts the holders of the ally flag and the enemy flag into owner codes, picks
 * message IDs for that pair, and stores the text in NaviMessages and numLines. OnGUI reads those
 * two fields to draw the box. Its button flips _isNaviMode, which gates both the refresh and the
 * drawing.
 */
using UnityEngine;
using Obtanix;
public class NaviController : Photon.MonoBehaviour {
	public GUISkin _Gui;

	private bool _isNaviMode = true;
	private Rect NaviMessageRect;
	/// <summary>
	/// Only the first numLines entries are drawn, and the selection below fills just indices 0 and
	/// 1.
	/// </summary>
	private string[] NaviMessages = new string[3];
	private int numLines;

	private ControlFlag BlueFlag;
	private ControlFlag RedFlag;
	private ManageCharacter mchar;
	private GameManager gmanager;
	private GameMain gmain;

	void Start () {
		gmanager = Obtanix.SingletonBehaviour<GameManager>.Instance;
		gmain = GameObject.Find("_Scripts").GetComponent<GameMain>();
		// Computed once at start from screen-relative ratios, so later resolution changes do not
		// move the box.
		NaviMessageRect = LegacyUtils.PositionRatio2Pixel(0.33f, 0.13f, 0.55f, 0.2f);
	}

	void Update () {
		// References are filled lazily once play starts. Unity's boolean test also treats
		// destroyed objects as missing, so a replaced character or flag is fetched again. mchar
		// must be set before the owner lookups, which read its TeamID.
		if(!gmain.IsInPlaying) return;
		if(!mchar) mchar = gmain.CharacterManager;
		if(!BlueFlag) BlueFlag = gmain.BlueFlag;
		if(!RedFlag) RedFlag = gmain.RedFlag;


		if(_isNaviMode)
		{
			// Reset each frame, so OnGUI shows only the lines chosen in this pass; a pair that no
			// branch below matches shows no stale text.
			numLines = 0;
			System.Array.Clear(NaviMessages, 0, NaviMessages.Length);
			int enemyFlagOwner = getEnemyFlagOwnerID();
			// Owner codes: 0 none found, 1 the local character, 2 another ally player, 3 an enemy
			// player, 4 an ally CPU, 5 an enemy CPU. An ally code of 0 matches no case, so
			// numLines stays 0 and no text is listed. For example, the local player on the ally
			// flag (1) and an enemy CPU on the enemy flag (5) give messages 1 then 5.
			switch(getAllyFlagOwnerID())
			{
				case 1:
					numLines = 2;
					if(enemyFlagOwner == 1){
						NaviMessages[0] = NaviMessage(0);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 2){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 3){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 4){
						NaviMessages[0] = NaviMessage(0);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 5){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}
					break;
					
				case 2:
					numLines = 2;
					if(enemyFlagOwner == 1){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 2){
						numLines = 1;
						NaviMessages[0] = NaviMessage(2);
					}else if(enemyFlagOwner == 3){
						NaviMessages[0] = NaviMessage(3);
						NaviMessages[1] = NaviMessage(2);
					}else if(enemyFlagOwner == 4){
						NaviMessages[0] = NaviMessage(2);
						NaviMessages[1] = NaviMessage(6);
					}else if(enemyFlagOwner == 5){
						NaviMessages[0] = NaviMessage(4);
						NaviMessages[1] = NaviMessage(2);
					}
					break;
					
				case 3:
					numLines = 2;
					
					if(enemyFlagOwner == 1){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 2){
						numLines = 1;
						NaviMessages[0] = NaviMessage(3);
					}
					else if(enemyFlagOwner == 3){
						numLines = 1;
						NaviMessages[0] = NaviMessage(3);
					}else if(enemyFlagOwner == 4){
						NaviMessages[0] = NaviMessage(3);
						NaviMessages[1] = NaviMessage(6);
					}else if(enemyFlagOwner == 5){
						numLines = 1;
						NaviMessages[0] = NaviMessage(3);
					}
					break;
					
				case 4:
					numLines = 2;
					if(enemyFlagOwner == 1){
						NaviMessages[0] = NaviMessage(0);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 2){
						NaviMessages[0] = NaviMessage(2);
						NaviMessages[1] = NaviMessage(6);
					}
					else if(enemyFlagOwner == 3){
						NaviMessages[0] = NaviMessage(3);
						NaviMessages[1] = NaviMessage(6);
					}else if(enemyFlagOwner == 5){
						NaviMessages[0] = NaviMessage(4);
						NaviMessages[1] = NaviMessage(6);
					}
					break;
					
				case 5:
					numLines = 2;
					if(enemyFlagOwner == 1){
						NaviMessages[0] = NaviMessage(1);
						NaviMessages[1] = NaviMessage(5);
					}else if(enemyFlagOwner == 2){
						numLines = 1;
						NaviMessages[0] = NaviMessage(4);
					}else if(enemyFlagOwner == 3){
						NaviMessages[0] = NaviMessage(7);
						NaviMessages[1] = NaviMessage(4);
					}else if(enemyFlagOwner == 4){
						NaviMessages[0] = NaviMessage(4);
						NaviMessages[1] = NaviMessage(6);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Team 1 maps to the BLUE text. For a team-1 player, [ally] becomes blue and [enemy] red; any
	/// other team ID gets the reverse.
	/// </summary>
	string NaviMessage(int mid)
	{
		string Blue = CommonText.GetText(TextID.BLUE);
		string Red = CommonText.GetText(TextID.RED);
		string allyColor = (mchar.TeamID == 1)?Blue:Red;
		string enemyColor = (mchar.TeamID == 1)?Red:Blue;

		string msg;
		msg = CommonText.GetNaviText(mid);
		msg = msg.Replace("[ally]",allyColor);
		msg = msg.Replace("[enemy]",enemyColor);
		return msg;
	}

	/// <summary>
	/// The checks run in order, so the local character wins over the CPU tests. A CPU is recognised
	/// by an OwnerID equal to a flag's negated TeamID. Any other ID is resolved as a Photon view,
	/// and that character's team picks 2 or 3. Returns 0 if a flag is missing or no view matches.
	/// </summary>
	int getAllyFlagOwnerID()
	{
		int ownerFlag = 0;

		if(BlueFlag && RedFlag)
		{
			ControlFlag allyFlag = (mchar.TeamID == 1)?BlueFlag:RedFlag;
			ControlFlag enemyFlag = (mchar.TeamID == 1)?RedFlag:BlueFlag;

			if(allyFlag.OwnerID == gmain.CharacterManager.photonView.viewID) //自分
			{
				ownerFlag = 1;
			}
			else if(allyFlag.OwnerID == allyFlag.TeamID * -1) //味方CPU
			{
				ownerFlag = 4;
			}
			else if(allyFlag.OwnerID == enemyFlag.TeamID * -1) //敵CPU
			{
				ownerFlag = 5;
			}
			else
			{
				PhotonView photon = PhotonView.Find(allyFlag.OwnerID);
				if(photon)
				{
					ManageCharacter mc = photon.gameObject.GetComponent<ManageCharacter>();
					if(mc.TeamID == mchar.TeamID)
					{
						ownerFlag = 2; //味方プレイヤー
					}
					else
					{
						ownerFlag = 3; //敵プレイヤー
					}
				}
			}
		}
		return ownerFlag;
	}

	/// <summary>
	/// Uses the same classification on the enemy team's flag.
	/// </summary>
	int getEnemyFlagOwnerID()
	{
		int ownerFlag = 0;
		
		if(BlueFlag && RedFlag)
		{
			ControlFlag allyFlag = (mchar.TeamID == 1)?BlueFlag:RedFlag;
			ControlFlag enemyFlag = (mchar.TeamID == 1)?RedFlag:BlueFlag;

			if(enemyFlag.OwnerID == gmain.CharacterManager.photonView.viewID) //自分
			{
				ownerFlag = 1;
			}
			else if(enemyFlag.OwnerID == allyFlag.TeamID * -1) //味方CPU
			{
				ownerFlag = 4;
			}
			else if(enemyFlag.OwnerID == enemyFlag.TeamID * -1) //敵CPU
			{
				ownerFlag = 5;
			}
			else
			{
				PhotonView photon = PhotonView.Find(enemyFlag.OwnerID);
				if(photon)
				{
					ManageCharacter mc = photon.gameObject.GetComponent<ManageCharacter>();
					if(mc.TeamID == mchar.TeamID)
					{
						ownerFlag = 2; //味方プレイヤー
					}
					else
					{
						ownerFlag = 3; //敵プレイヤー
					}
				}
			}
		}
		return ownerFlag;
	}

	void OnGUI() {
		if(!gmain.IsInPlaying) return;
		// The skin is resized and reassigned every frame before any control is drawn.
		LegacyUtils.SetGUIFontSize( ref _Gui, 0.03f, 0.04f, 0.025f, 0.04f );
        GUI.skin = _Gui;

		GUI.skin.customStyles[17].fontSize = LegacyUtils.GetFontSize(0.03f);
			
		Rect NaviRect = LegacyUtils.GetNaviButtonRect();
		// The style name switches between the OFF and ON looks. A click flips _isNaviMode, which
		// also pauses or resumes the refresh in Update.
		if(!_isNaviMode)
		{
			if(GUI.Button(NaviRect, string.Empty,"NaviButtonOFF"))
			{
				_isNaviMode = true;
			}
		}else
		{
			if(GUI.Button(NaviRect, string.Empty,"NaviButtonON"))
			{
				_isNaviMode = false;
			}

			GUILayout.BeginArea(NaviMessageRect);
			string mesg = string.Empty;
			// Joins the entries with newlines, so "A" and "B" become "A\nB".
			for(int i=0; i<numLines;i++) mesg += ((i>0)?"\n":string.Empty) + NaviMessages[i];
			GUILayout.BeginHorizontal();
			GUILayout.Label(mesg,"NaviMessage", GUILayout.ExpandWidth(true));
			// These flexible spaces keep the label at the top left of the message area.
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		}
	}
}
