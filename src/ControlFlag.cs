/*
 * Positions a team flag at whatever currently holds it. ownerID -1 and -2 mean the blue and red
 * base; any other value is looked up as a PhotonView ID. Changes go through SetOwnerID. The master
 * client applies them directly, and other clients send them to the master by RPC. FlagNetwork
 * keeps OwnerID in step across clients.
 */
using UnityEngine;
using Obtanix;

public class ControlFlag : Photon.MonoBehaviour {
	public int TeamID;

    public float rotateSpeed = 30f;

    GameObject BlueBaseObject;
    GameObject RedBaseObject;

	int ownerID = 0;

    // Use this for initialization
    void Start () {

        BlueBaseObject = GameObject.Find("_BlueTeamBase");
        RedBaseObject = GameObject.Find("_RedTeamBase");

		// The red flag (TeamID 2) starts turned 90 degrees about y.
		if( TeamID == 2 ){
			transform.rotation = Quaternion.Euler( new Vector3(0,90.0f,0) );
		}
    }
    
    // Update is called once per frame
    void Update () {

        GameObject parentObject = null;

		switch( ownerID ){
		case -1:
			parentObject = BlueBaseObject;
			transform.localScale = new Vector3( 1, 1, 1 );
			break;
		case -2:
			parentObject = RedBaseObject;
			transform.localScale = new Vector3( 1, 1, 1 );
			break;
		default:
            // A flag attached to a found view is drawn at half scale.
            PhotonView ownerView = PhotonView.Find(ownerID);
            if ( ownerView ) {
				parentObject = ownerView.gameObject;
				transform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );
			}
			else {
				// If no view matches the ID, the flag is shown at its own base and a reset is
				// requested. On a non-master client that request goes out every frame until
				// ownerID changes.
				parentObject = Set2Base();
				transform.localScale = new Vector3( 1, 1, 1 );
			}
			break;
		}

		rotation( parentObject );
    }

    private void rotation(GameObject obj)
    {
        // Every parent, whether base or carrier, needs a "_GemPosition" child, because the flag is
        // snapped to it each frame.
        transform.position = obj.transform.FindChild("_GemPosition").position;

        transform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);
    }

	private GameObject Set2Base(){
		// This maps the team to its base code: TeamID 1 gives -1 (blue base) and 2 gives -2 (red
		// base).
		SetOwnerID( TeamID*-1 );

		if (TeamID == 1) {
			return BlueBaseObject;
		} else {
			return RedBaseObject;
		}
	}

	[PunRPC]
	void SendOwnerID( int id ){
		ownerID = id;
		GetComponent<AudioSource>().Play();
	}

	public void ResetFlag() {
		Debug.Log( "reset the Flag: " + TeamID );

		SetOwnerID( TeamID * -1 );	
	}

	public void SetOwnerID(int id){
		if( PhotonNetwork.isMasterClient ){
			SendOwnerID( id );
 		}
		else {
			photonView.RPC<int>(SendOwnerID, id, PhotonTargets.MasterClient);
		}
	}

	public int OwnerID { get { return ownerID; } set { ownerID = value; } }
}
