/*
 * Drives an on-screen GUITexture hold button: a press sets isHoldonButton, shows the ON texture
 * and plays the attached sound, and a release or a call to disableButton clears all three. Update
 * shows the button only while GameMain reports play in progress.
 */
using UnityEngine;
using Obtanix;

public class ButtonHoldon : MonoBehaviour {

	public Texture2D	buttonOFF;
	public Texture2D	buttonON;

	bool				_isHoldonButton = false;
	GameManager			gmanager;
	GameMain			gmain;

	/////////////////////////////////////////////////////////////
	
	void Start () {
		gmanager = SingletonBehaviour<GameManager>.Instance;
		gmain = GameObject.Find("_Scripts").GetComponent<GameMain>();

		Rect zone = LegacyUtils.GetHoldonButtonRect();
		GetComponent<GUITexture>().pixelInset = new Rect(0f, -zone.height, zone.width, zone.height);
		// Converts the top-left pixel rect to viewport units, flipping y because GUITexture
		// positions count from the bottom. The negative inset height set above then hangs the
		// texture downward from that point.
		zone = new Rect(zone.x / Screen.width, 1f - zone.y / Screen.height, zone.width / Screen.width, zone.height / Screen.height);
		transform.position = new Vector3(zone.x, zone.y, 1f);

		disableButton();
	}

	void Update()
	{
		if (!gmain.IsInPlaying)
		{
			GetComponent<GUITexture>().enabled = false;
		}
		else
		{
			GetComponent<GUITexture>().enabled = true;
		}
	}
	
	void OnMouseUp()
	{
		disableButton();
	}
	
	void OnMouseDown() 
	{
		_isHoldonButton = true;
		GetComponent<GUITexture>().texture = buttonON;
		GetComponent<AudioSource>().Play();
	}

	public bool isHoldonButton
	{
		get { return _isHoldonButton; }
	}

	public void disableButton ()
	{
		_isHoldonButton = false;
		GetComponent<GUITexture>().texture = buttonOFF;
		GetComponent<AudioSource>().Stop();
	}
}
