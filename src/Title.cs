/*
 * Title screen: if the player has no name, Awake creates a random one, shows the settings panel
 * with the name field and opens a help view, with the start button disabled; otherwise it blinks
 * the message and enables start. OK stores the entered name, or the generated one if left empty,
 * and both paths load MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Title : MonoBehaviour {

    [SerializeField]
    private Button startButton;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private InputField nameInputField;
    [SerializeField]
    private GameObject messageBG;
    [SerializeField]
    private GameObject settingBG;
    [SerializeField]
    private HelpView helpViewPrefab;
    private GameManager gmanager;

    private void Awake()
    {
        if (!GameManager.HasInstance)
        {
            SceneManager.LoadScene("Initialize");
            return;
        }
        else {
            gmanager = GameManager.Instance;
        }

        // A null or empty name marks first use.
        bool isSetting = false;
        if (string.IsNullOrEmpty(gmanager.PlayerInformation.PlayerName))
        {
            gmanager.PlayerInformation = new PlayerInfo("P" + UnityEngine.Random.Range(1, 9999).ToString(),gmanager.PlayerInformation.CountryName,gmanager.PlayerInformation.Points);
            isSetting = true;
            nameInputField.text = gmanager.PlayerInformation.PlayerName;
        }
        else {
            StartCoroutine(ButtonAnimation());
        }

        // On first use the message stays hidden and start is disabled, so the name must be
        // confirmed with OK.
        startButton.enabled = !isSetting;
        messageBG.SetActive(!isSetting);
        settingBG.SetActive(isSetting);

        if (isSetting)
        {
            // The help view destroys its own game object through its Closed handler.
            var c = Instantiate<HelpView>(helpViewPrefab);
            c.Closed += () =>
            {
                Destroy(c.gameObject);
            };
        }

        // An emptied field falls back to the current name.
        nameInputField.onEndEdit.AddListener((x) =>
        {
            if (string.IsNullOrEmpty(x))
            {
                nameInputField.text = gmanager.PlayerInformation.PlayerName;
            }
        });

        startButton.onClick.AddListener(() =>
        {
            NowLoading.Instance.SetTextE("NOW LOADING");
            GameManager.Instance.PlayButtonSE(true);
            SceneManager.LoadScene("MainMenu");
        });

        okButton.onClick.AddListener(RegistButtonClick);

        NowLoading.Instance.LoadEnd();

        AdUtility.SetBannerVisible(false);
    }

    public void RegistButtonClick()
    {
        NowLoading.Instance.SetTextE("NOW LOADING");
        GameManager.Instance.PlayButtonSE();
        var name = nameInputField.text;
        if (string.IsNullOrEmpty(name))
        {
            name = gmanager.PlayerInformation.PlayerName;
        }
        gmanager.PlayerInformation = new PlayerInfo(name, gmanager.PlayerInformation.CountryName, gmanager.PlayerInformation.Points);
        CommonSetting.PlayerName = name;

        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Loops for as long as the coroutine runs: the message shows for the first second, hides until
    /// 1.5 seconds, then the timer restarts, giving a 1.5-second blink.
    /// </summary>
    private IEnumerator ButtonAnimation()
    {
        var timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;
            if (timer < 1f)
            {
                messageBG.SetActive(true);
            }
            else
            {
                messageBG.SetActive(false);
                if (timer > 1.5f)
                {
                    timer = 0f;
                }
            }

            // One step per frame; the loop only ends when the coroutine is stopped.
            yield return new WaitForEndOfFrame();
        }
    }
}
