/*
 * Shows a character's name as a GUIText placed in viewport coordinates. The local player's own
 * name sits fixed near the bottom centre. Other players' names follow their _Name child while no
 * collider lies between the camera and them. Setup waits until the object has a parent.
 */
using UnityEngine;
using Obtanix;

public class ControlCharName : Photon.MonoBehaviour {
	private GameObject charObject;
	private Transform namePos;
	private GameMain gmain;
	private ManageCharacter mCharacter;
	private GameManager gmanager;
	private bool isInit = false;
	/// <summary>
	/// Every layer except layer 8, so colliders on layer 8 never hide a name.
	/// </summary>
	private int RaycastMask = ~(1 << 8);

	void Start () {
		gmanager = SingletonBehaviour<GameManager>.Instance;
		gmain = GameObject.Find("_Scripts").GetComponent<GameMain>();

		if(!gmain)
			DestroyObject(gameObject);
	}

	void Update () {
		if(!transform.parent)
			return;

		if(!isInit){
			isInit = true;

			charObject = transform.parent.gameObject;
			mCharacter = charObject.GetComponent<ManageCharacter>();
			GetComponent<GUIText>().text = mCharacter.PlayerName;
			GetComponent<GUIText>().fontSize = LegacyUtils.GetFontSize(0.05f);
			namePos = charObject.transform.FindChild("_Name");
		}

		if(mCharacter.TeamID == 1){
			GetComponent<GUIText>().color = Color.blue;
		}else{
			GetComponent<GUIText>().color = Color.red;
		}

		GetComponent<GUIText>().enabled = true;

		if(charObject.GetComponent<PhotonView>().isMine){
			transform.position = new Vector3(0.5f,0.12f, 0);
		}else if(isVisible()){
			Vector3 wScreenPoint = Camera.main.WorldToViewportPoint(namePos.position);

			// A negative z means the point is behind the camera; the label then keeps its last
			// position.
			if(wScreenPoint.z >= 0){
				transform.position = wScreenPoint;
			}
		}else{
			GetComponent<GUIText>().enabled = false;
		}
	}

	bool isVisible()
	{
		Vector3 cPos = Camera.main.transform.position;
		Vector3 charPos = transform.parent.position - cPos;

		// The ray stops 3 units short of the character so its own collider cannot block it;
		// anything within 3 units counts as visible.
		float distance = charPos.magnitude - 3.0f;
		if(distance <= 0)
			return true;

		if(Physics.Raycast(cPos, charPos , distance, RaycastMask)){
			return false;
		}
		return true;
	}
}
