/*
 * Keeps the camera behind and above a target after each frame's movement, turning it around the
 * target while the touch panel reports a drag. The yaw eases toward wantedRotationAngle, the
 * camera is pushed distance units back along its own view direction, and its height is then forced
 * to the target's height plus height.
 */
using UnityEngine;
using Obtanix;

public class CameraFollow : MonoBehaviour {
	public Transform target;
	private TouchPanel tpanel;

	public float wantedRotationAngle;
	public float distance = 7.0f;
	public float height = 7.0f;
	public float angleX = 26;
	public float heightDamping= 2.0f;
	public float rotationDamping= 2.0f;
	public float rotateSpeed= 2.0f;
	
	void Awake()
	{
		if(GameManager.HasInstance)
			tpanel = GameManager.Instance.GetComponent<TouchPanel>();
	}

	void LateUpdate () {
		if(!target){
			return;
		}

		// Drag speed accumulates into the wanted yaw: at rotateSpeed 2 and a drag speed of 30 over
		// a 0.02 s frame, the angle grows by 1.2 degrees.
		if(tpanel && tpanel.isTouched()){
			wantedRotationAngle += Time.deltaTime * tpanel.getTouchWidthSpeed() * rotateSpeed;
		}

		float rotationAngle = Mathf.LerpAngle(transform.eulerAngles.y,
															wantedRotationAngle, 
															rotationDamping * Time.deltaTime);
		
		float wantedHeight = target.position.y + height;

		transform.rotation = Quaternion.Euler (angleX, rotationAngle,0);
		transform.position = target.position;
		transform.position -= transform.rotation * Vector3.forward * distance;

		// Replacing y after the back offset means the angleX pitch only aims the camera and never
		// changes its height.
		transform.position = new Vector3(transform.position.x, wantedHeight, transform.position.z);
	}
}
