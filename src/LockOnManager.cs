/*
 * Holds the current lock-on target and a focus counter that grows 0.5 per second. ControlLockon
 * images use that counter as their Lerp factor. SetLockOn restarts the counter and snaps every
 * ControlLockon image to its start.
 */
using UnityEngine;

public class LockOnManager : MonoBehaviour {
	private bool _isLockOn = false;
	private GameObject _targetObject;
	private float _focusCounter = 0.0f;

	// Update is called once per frame
	void Update () {
		_focusCounter += 0.5f * Time.deltaTime;
	}

	public void SetLockOn( GameObject target ){
		// Calling again with the same target while already locked does nothing. The counter keeps
		// running and the sound does not replay.
		if (!_isLockOn || target != _targetObject) {
			_isLockOn = true;
			_targetObject = target;
			_focusCounter = 0.0f;

			// Wake up Control Lockon images
			ControlLockon[] lcons = FindObjectsOfType<ControlLockon>();
			foreach( ControlLockon img in lcons ){
				// z 1 sends them to their start point in the shown state, where ControlLockon then
				// moves them toward the target.
				img.transform.position = new Vector3( img.startX, img.startY, 1 );
			}

			GetComponent<AudioSource>().Play();
		}
	}

	public void ResetLockOn(){
		_isLockOn = false;
	}

	public bool isLockOn{ get{ return _isLockOn; } }
	public float focusCounter{ get{ return _focusCounter; } }
	public GameObject targetObject{ get{ return _targetObject; } }
}
