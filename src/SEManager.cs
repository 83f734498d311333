/*
 * Plays looping movement sounds for the character on this object. Each Update compares
 * ControlCharacter.MoveStatus with the last value seen, and only on a change does it swap the
 * AudioSource clip or stop it.
 */
using UnityEngine;

public class SEmanager :  UnityEngine.MonoBehaviour {
			
	public AudioClip	SEwalk;
	public AudioClip	SErun;
	public AudioClip	SEdash;
	public AudioClip	SEattack;
	public AudioClip	SErolling;
	public AudioClip	SEreviving;

	ControlCharacter	cchar;
	GameManager			gmanager;

	/// <summary>
	/// Starts at -1 so the first Update treats the current status as a change, unless MoveStatus is
	/// itself -1.
	/// </summary>
	int					moveStatusPrev = -1;

	////////////////////////////////////////////////////////////////

	void Start ()
	{
		cchar = GetComponent<ControlCharacter>();
		gmanager = Obtanix.SingletonBehaviour<GameManager>.Instance;
	}

	void Update ()
	{
		if (cchar.MoveStatus != moveStatusPrev)
		{
			switch (cchar.MoveStatus)
			{
			case (int)ControlCharacter.MOVE.WALK:
				startSE(SEwalk, true);
				break;
			case (int)ControlCharacter.MOVE.RUN:
				startSE(SErun, true);
				break;
			case (int)ControlCharacter.MOVE.DASH:
				startSE(SEdash, true);
				break;
			case (int)ControlCharacter.MOVE.ROLLING:
				startSE(SErolling, true);
				break;
			case (int)ControlCharacter.MOVE.REVIVING:
				startSE(SEreviving, true);
				break;
			// Any other state (idle, hold-on) stops the movement sound.
			default:
				GetComponent<AudioSource>().Stop();
				break;
			}
			moveStatusPrev = cchar.MoveStatus;
		}
	}

	AudioClip startSE (AudioClip clip, bool isLoop)
	{
		int cindex = GetComponent<ManageCharacter>().MyCharIndex;

		AudioSource audiosource = GetComponent<AudioSource>();
		// Pitch scales with the character's Speed stat: Speed 50 gives pitch 1.0, and Speed 60
		// gives 1.2.
		audiosource.pitch = Obtanix.SingletonBehaviour<CharacterContainer>.Instance.GetCharacterInfo(cindex).Speed * 0.02f;
		audiosource.clip = clip;
		audiosource.loop = isLoop;
		
		audiosource.Play();
		// With sound effects off, the clip is still assigned and started, then stopped at once.
		// Turning the option back on has no effect until the next status change.
		if (!OptionSetting.SE)
		{
			audiosource.Stop();
		}
		return clip;
	}
}
