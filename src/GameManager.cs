/*
 * Persistent singleton that on awake maps the device language to a CommonText table id, keeps the
 * screen awake and reloads the character index from CommonSetting. It also gates music and button
 * sounds behind OptionSetting flags.
 */
using UnityEngine;
using Obtanix;

/// <summary>
/// アプリケーションの拠点となるクラス
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{

	[SerializeField]
	private AppConfig config ;
	public AppConfig Config { get { return config; } }
	
	[SerializeField]
	private AudioSource bgm;

	[SerializeField]
	private AudioSource se;

	[SerializeField]
	private AudioClip onButton;

	[SerializeField]
	private AudioClip offButton;

	[SerializeField]
	private AudioClip regist;

	private int languageId;

	private int charIndex;
	public int CharacterIndex { get { return charIndex; } }

	private PlayerInfo playerInformation;
	public PlayerInfo PlayerInformation
	{
		get { return playerInformation; }
		set { playerInformation = value; }
	}

	private Rect chatInputRect;
	public Rect ChatInputRect
	{
		get { return chatInputRect; }
		set { chatInputRect = value; }
	}
	
	public int LanguageID { get { return languageId; } }
    
    public SpeciesId CurrentSpeciesId { get; set; }

	public void SetCharacterIndex(int index)
	{
		charIndex = index;
		CommonSetting.SelectedCharacterIndex = charIndex;
	}

	// 単体作成した時
	protected override void OnAwake()
	{
		Debug.Log("########### Awake GameManager");

		// シーンロード時に削除されないように
		DontDestroyOnLoad(this.gameObject);

		// 言語設定
		SystemLanguage language = Localization.Laungage;
		// Japanese maps to 1, matching the Japanese tables in CommonText; every other language
		// maps to 0 and gets English.
		switch (language)
		{
		case SystemLanguage.Japanese:
			languageId = 1;
			break;
			
		default:
			languageId = 0;
			break;
		}
		CommonText.LanguageID = languageId;
		
		// この端末でスリープ動作を行わないようにする
		Screen.sleepTimeout = -1;
		// 選択キャラクター読み込み
		charIndex = CommonSetting.SelectedCharacterIndex;

	}

	/// <summary>
	/// With BGM disabled in options the music stops whatever value asks for; otherwise it acts only
	/// when the requested state differs from isPlaying, so a repeated true does not restart the
	/// track.
	/// </summary>
	public void SetBgm(bool value)
	{
		if (OptionSetting.BGM == false)
		{
			bgm.Stop();
			return;
		}

		if(value == bgm.isPlaying) return;

		if(value) {
			bgm.Play();
		}
		else
		{
			bgm.Stop();
		}
	}
	
	/// <summary>
	/// Both overloads swap the clip on the one shared se source before playing, so a new button
	/// sound cuts off the previous one.
	/// </summary>
	public void PlayButtonSE(bool isOn)
	{
		if(OptionSetting.SE == false){
			return;
		}

		if(isOn)
		{
			se.clip = onButton;
			se.Play();
		}
		else
		{
			se.clip = offButton;
			se.Play();
		}
		
	}
	public void PlayButtonSE()
	{
		if(OptionSetting.SE == false){
			return;
		}
		
		se.clip = regist;
		se.Play();
		
	}

	public bool IsOffline
	{
		get { return CommonSetting.IsCurrentOfflineMode; }

		set { CommonSetting.IsCurrentOfflineMode = value; }
	}

}
