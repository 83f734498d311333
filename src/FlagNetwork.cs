/*
 * Sends ControlFlag's owner ID through the Photon stream. The writing side sends OwnerID, and
 * receiving sides overwrite theirs with the value read.
 */
using UnityEngine;

[RequireComponent( typeof(PhotonView) )]
public class FlagNetwork : Photon.MonoBehaviour {

	ControlFlag cflag;

	// Use this for initialization
	public void Awake () {
		cflag = GetComponent<ControlFlag>();
		if (photonView.isMine) {
			enabled = false;
		}	
	}
	
	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info){
		if (stream.isWriting) {
			stream.SendNext( cflag.OwnerID );
		}
		else {
			cflag.OwnerID = (int)stream.ReceiveNext();
		}
	}
}
