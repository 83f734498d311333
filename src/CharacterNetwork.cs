/*
 * Syncs a networked character across clients. The owner writes its packed state short, position
 * and rotation. Every other client reads these values and blends from the pose it had when the
 * update arrived toward the received pose. The component disables itself on the owner, so Update
 * only runs on remote copies.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CharacterNetwork : Photon.MonoBehaviour
{
	private Vector3 latestCorrectPos;
	private Vector3 onUpdatePos;
	private Quaternion latestCorrectRot;
	private Quaternion onUpdateRot;
	private float fraction = 0;
	private ControlCharacter cchar;

	public void Awake()
	{
		cchar = GetComponent<ControlCharacter>();

		if (photonView.isMine) {
			enabled = false;
		}

		latestCorrectPos = transform.position;
		latestCorrectRot = transform.rotation;
		onUpdatePos = transform.position; 
		onUpdateRot = transform.rotation; 
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(cchar.NetworkData);
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			cchar.NetworkData = (short)stream.ReceiveNext();
			latestCorrectPos = (Vector3)stream.ReceiveNext();
			latestCorrectRot = (Quaternion)stream.ReceiveNext();

			// The current pose becomes the new blend start and fraction resets, so a fresh update
			// continues from where the object is instead of snapping.
			onUpdatePos = transform.position;
			onUpdateRot = transform.rotation;
			fraction = 0;
		}
	}

	public void Update()
	{
		// Fraction grows by 9 per second, so the received pose is reached in about 0.11 s; both
		// Lerps clamp past 1 and hold that pose until the next update.
		fraction = fraction + Time.deltaTime * 9;
		transform.position = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
		transform.rotation = Quaternion.Lerp(onUpdateRot, latestCorrectRot, fraction);
	}
}
