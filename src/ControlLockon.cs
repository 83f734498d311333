/*
 * Moves a lock-on image that is a child of a LockOnManager. While the manager is locked on a
 * target in front of the camera, Update slides the image in viewport space toward the target's
 * viewport point. It uses the manager's focusCounter as the Lerp factor. Otherwise the image rests
 * at startX, startY with z -1.
 */
using UnityEngine;

public class ControlLockon : MonoBehaviour {
	public float startX = 0.0f;
	public float startY = 0.0f;
	public float pixelInsertX = 0.0f;
	public float pixelInsertY = 0.0f;

	GameManager gmanager;
	LockOnManager lmanager;

    // Use this for initialization
	void Start () {
		gmanager = GameManager.Instance;
		lmanager = transform.parent.gameObject.GetComponent<LockOnManager> ();

		// The size comes from a 3% ratio. The inset is then offset by multiples of its own size;
		// for example, pixelInsertX -1 shifts it one width to the left.
		GetComponent<GUITexture>().pixelInset = LegacyUtils.PositionRatio2Pixel_Keep (0.0f, 0.0f, 0.03f, 0.03f);
		GetComponent<GUITexture>().pixelInset = new Rect (
			GetComponent<GUITexture>().pixelInset.width * pixelInsertX, 
			GetComponent<GUITexture>().pixelInset.height * pixelInsertY, 
			GetComponent<GUITexture>().pixelInset.width, 
			GetComponent<GUITexture>().pixelInset.height 
		);
	}
	
	// Update is called once per frame
	void Update () {
		bool isVisible = false;
		if (lmanager.isLockOn && lmanager.targetObject) {
			Vector3 sc_pos = Camera.main.WorldToViewportPoint( lmanager.targetObject.transform.position );
			// A positive viewport z means the target is in front of the camera.
			if( sc_pos.z > 0 ){
				isVisible = true;
				float posX = Mathf.Lerp( transform.position.x, sc_pos.x, lmanager.focusCounter);
				float posY = Mathf.Lerp( transform.position.y, sc_pos.y, lmanager.focusCounter);
				transform.position = new Vector3( posX, posY, 1f );
			}
		}

		if (!isVisible) {
			transform.position = new Vector3(startX, startY, -1.0f);
		}
	}

}
