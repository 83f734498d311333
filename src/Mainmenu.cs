/*
 * Wires the main menu buttons in Awake. Each handler plays the button sound through GameManager
 * and then switches scene. The online and offline buttons first set GameManager's IsOffline flag,
 * then both open the same character selection scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Mainmenu : MonoBehaviour
{
	[SerializeField]
	private Button onlineButton;

	[SerializeField]
	private Button offlineButton;

	[SerializeField]
	private Button rankingButton;

	[SerializeField]
	private Button settingButton;

	[SerializeField]
	private Button helpButton;

	[SerializeField]
	private Button linkButton;

	[SerializeField]
	private Button policyButton;

	private void Awake()
	{
		// 万一Splashシーンをスキップして起動したときはGameManagerを初期化させる
		if (!GameManager.HasInstance)
		{
			// Returning right after the load leaves every button unwired and skips the banner and
			// loading calls below, because the handlers all reach GameManager.Instance.
			SceneManager.LoadScene("Initialize");
			return;
		}

		this.onlineButton.onClick.AddListener(() =>
		{
			GameManager.Instance.PlayButtonSE(true);
			GameManager.Instance.IsOffline = false;

			SceneManager.LoadScene("SelectCharacter");
		});

		this.offlineButton.onClick.AddListener(() =>
		{
			GameManager.Instance.PlayButtonSE(true);
			GameManager.Instance.IsOffline = true;

			SceneManager.LoadScene("SelectCharacter");
		});

		this.rankingButton.onClick.AddListener(() =>
		{
			GameManager.Instance.PlayButtonSE(true);
			NowLoading.Instance.LoadStart();

			SceneManager.LoadScene("ShowRanking");
		});

		this.settingButton.onClick.AddListener(() =>
		{
			GameManager.Instance.PlayButtonSE(true);
			SceneManager.LoadScene("Setting");
		});

		this.helpButton.onClick.AddListener(() =>
		{
			GameManager.Instance.PlayButtonSE(true);
			// The banner is hidden before entering help; the call at the end of Awake shows it
			// again whenever this menu is loaded.
			AdUtility.SetBannerVisible(false);

			SceneManager.LoadScene("Help");
		});
		
		this.linkButton.onClick.AddListener(this.OnCollectionButtonClicked);
		this.policyButton.onClick.AddListener(() => Application.OpenURL("http://www.studio.example/ppolicy.php"));
		
		AdUtility.SetBannerVisible(true);
		// This ends any loading indicator still running from the scene switch that led here, such
		// as one started before a scene change elsewhere.
		NowLoading.Instance.LoadEnd();
	}
	
	private void OnCollectionButtonClicked()
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=ExampleStudio&hl=ja");
	}
}
