/*
 * Drives one character's on-screen icon, a GUITexture with a GUIText label. When the game phase
 * changes, it sizes the icon box for play or collapses it for results. While playing, it shows the
 * character's name in its team colour. The icon destroys itself once parentObject is gone.
 */
using UnityEngine;
using Obtanix;

public class ControlCharIcon : MonoBehaviour {
	public  GameObject parentObject;

	private Rect IconBoxRect = new Rect(0.035f,0.035f, 0.13f,0.13f);
	private int gameMode;        //1:team, 2:playing, 3:other
	private int gameModePrev = -1;
	private int IconFontSize;

	GameManager gmanager;
	GameMain gmain;
	ManageCharacter mchar;

	void Start () 
	{
		gmain = GameObject.Find("_Scripts").GetComponent<GameMain>();
		gmanager = SingletonBehaviour<GameManager>.Instance;
		IconFontSize = LegacyUtils.GetFontSize(0.03f) ;
	}

	void Update () 
	{
		// Phase codes are 1 team, 2 playing, 3 other; layout only reruns on a change, and
		// gameModePrev starts at -1 so the first frame always applies a layout.
		gameMode = (gmain.IsInTeaming) ? 1 : (gmain.IsInPlaying) ? 2 : 3;

		if (gameMode != gameModePrev)
		{
			gameModePrev = gameMode;

			if(gmain.IsInPlaying){
				// The Keep variant scales both sizes by Screen.width, giving a square box shifted
				// down by its own height: on a 1000-pixel-wide screen the inset is (0, -65, 65,
				// 65).
				Rect r = LegacyUtils.PositionRatio2Pixel_Keep(0, -(IconBoxRect.height*Screen.width)/(2*Screen.height), IconBoxRect.width/2, IconBoxRect.height/2);

				GetComponent<GUITexture>().pixelInset = r;
			}else if(gmain.IsInResult)
			{
				GetComponent<GUITexture>().pixelInset = LegacyUtils.PositionRatio2Pixel_Keep(0, 0, 0, 0);
				GetComponent<GUIText>().text = string.Empty;
			}
		}

		// A destroyed character's icon is removed in LateUpdate; until then nothing is read from it.
		if(gmain.IsInPlaying && parentObject){
			mchar = parentObject.GetComponent<ManageCharacter>();

			if(mchar.TeamID == 1){
				GetComponent<GUIText>().color = Color.blue;
			}else{
				GetComponent<GUIText>().color = Color.red;
			}

			GetComponent<GUIText>().text = mchar.PlayerName;
			GetComponent<GUIText>().fontSize = IconFontSize;
			// Centres the label on the box horizontally and places it one box height lower.
			GetComponent<GUIText>().pixelOffset = new Vector2(GetComponent<GUITexture>().pixelInset.width/2, -GetComponent<GUITexture>().pixelInset.height);

		}
	}

	void LateUpdate () 
	{
		if(!parentObject)
			DestroyObject(gameObject);
	}
}
