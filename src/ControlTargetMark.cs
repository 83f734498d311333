/*
 * Spawns a GUITexture mark as a child and keeps it over this object on screen while the game is
 * playing. It hides the mark when a raycast finds something between the camera and the object. The
 * mark is blue for team 1 and red otherwise, with the team read from ManageBase or else
 * ManageCharacter. IsInTargetMarkArea hit-tests a screen point against the mark.
 */
using UnityEngine;

public class ControlTargetMark : Photon.MonoBehaviour {
	public GameObject _targetMarkObject;

	GUITexture GUIt;

	GameMain gmain;
	GameManager gmanager;
	ManageBase mbase;
	ManageCharacter mchar;

	/// <summary>
	/// ~0x100 clears bit 8, so layer 8 is ignored by the raycast.
	/// </summary>
	int RaycastMask = ~0x100;

    // Use this for initialization
	void Start () {
		gmanager = GameManager.Instance;
		gmain = GameObject.Find ("_Scripts").GetComponent<GameMain> ();

		GameObject obj = Instantiate (_targetMarkObject, Vector3.zero, Quaternion.identity);
		obj.transform.parent = gameObject.transform;
		GUIt = obj.GetComponent<GUITexture> ();

		GUIt.pixelInset = LegacyUtils.PositionRatio2Pixel_Keep (0.0f, 0.0f, 0.05f, 0.05f);
		// Shifting the inset by half its width and height centres the mark on its position.
		GUIt.pixelInset = new Rect (
			-GUIt.pixelInset.width / 2.0f, 
			-GUIt.pixelInset.height / 2.0f, 
			GUIt.pixelInset.width, 
			GUIt.pixelInset.height 
		);

		mbase = gameObject.GetComponent<ManageBase>();
		mchar = gameObject.GetComponent<ManageCharacter>();
    }

    // Update is called once per frame
    void Update () {
		// Parking the mark at negative z hides it. IsInTargetMarkArea treats negative z as "not
		// shown".
		GUIt.transform.position = new Vector3 (-1, -1, -1);

		if (!gmain.IsInPlaying) {
			return;
		}


		if (isVisible()) {

			Vector3 sc_pos = Camera.main.WorldToViewportPoint (transform.position);

			if (sc_pos.z > 0) {
				GUIt.transform.position = sc_pos;
			}
		}

		int teamid;
		// When there is no ManageBase, a ManageCharacter is expected on this object.
		if (mbase){
			teamid = mbase.TeamID;
		}
		else {
			teamid = mchar.TeamID; 
		}

		if (teamid == 1) {
			GUIt.color = Color.blue;
		}
		else {
			GUIt.color = Color.red;
		}

    }

	bool isVisible(){

		Vector3 start = Camera.main.transform.position;
		Vector3 direction = transform.position - start;
		// The ray stops 3 units short of the object, so hits near the object are not counted.
		// Anything within 3 units of the camera counts as visible.
		float distance = direction.magnitude - 3.0f;
		if( distance <= 0 ){
			return true;
		}

		if (Physics.Raycast (start, direction, distance, RaycastMask)) {
			return false;
		}

		return true;
	}

	public float IsInTargetMarkArea(Vector2 pos){
		if (GUIt.transform.position.z < 0) {
			return -1;
		}
		Vector3 sc_pos = Camera.main.ViewportToScreenPoint (
			GUIt.transform.position
		);

		float width = GUIt.pixelInset.width;
		float height = GUIt.pixelInset.height;
		Rect rct = new Rect (
			sc_pos.x - width / 2,
			sc_pos.y - height / 2,
			width,
			height
		);

		if (pos.x >= rct.x && pos.x < rct.x + rct.width &&
			pos.y >= rct.y && pos.y < rct.y + rct.height ) {

			// A hit returns the mark's viewport z, which is its depth from the camera, and a miss
			// returns -1. This lets callers compare hits by distance.
			return GUIt.transform.position.z;
		}

		return -1;
	}

}
