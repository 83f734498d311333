/*
 * Shows a spinning destination marker. SetDestination places it 5 units below the target point and
 * plays its sound. Update then eases it up to the target height, spins it and bobs its "_Bar"
 * child. After ResetDestination, Update keeps it parked at z -1000 every frame.
 */
using UnityEngine;

public class ControlDestination : MonoBehaviour {

	GameObject bar;
	bool _isDestination = false;
	float _destHeight = 0.0f;
	float _focusCounter = 0.0f;

    // Use this for initialization
    void Start () {
		bar = transform.FindChild ("_Bar").gameObject;
    }
    
    // Update is called once per frame
    void Update () {
		// The counter grows 0.5 per second and is the Lerp factor, so it reaches 1 after two
		// seconds and the marker then sits exactly at _destHeight. Each frame lerps from the
		// current height, which makes the rise ease out.
		_focusCounter += 0.5f * Time.deltaTime;

		if( isDestination ){
			float newHeight = Mathf.Lerp( transform.position.y, _destHeight, _focusCounter );
			transform.position = new Vector3( transform.position.x, newHeight, transform.position.z);

			transform.Rotate( Vector3.up, 180 * Time.deltaTime );
			// PingPong on 10 × time moves the bar between 0 and 2 on local y. One full up-and-down
			// takes 0.4 seconds.
			bar.transform.localPosition = new Vector3( 0, Mathf.PingPong(10.0f * Time.time, 2.0f), 0 );
			bar.transform.localRotation = Quaternion.Euler( new Vector3(0,-180.0f * 10f * Time.time,0) );
		}
		else {
			transform.position = new Vector3( 0, 0, -1000.0f );
		}
    }

	public void SetDestination( Vector3 dest ){
		_isDestination = true;
		_focusCounter = 0.0f;

		_destHeight = dest.y;
		transform.position = new Vector3( dest.x, _destHeight-5.0f, dest.z);
		GetComponent<AudioSource>().Play();
	}

	public void UpdateDestination( Vector3 dest ){
		// While a destination is active, Update still pulls the height back toward _destHeight and
		// overrides a new y.
		transform.position = dest;
	}

	public void ResetDestination(){
		_isDestination = false;
	}

	public bool isDestination { get { return _isDestination; } }		

	public Vector3 Destination { get { return transform.position; } }

}
