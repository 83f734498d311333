/*
 * Options screen: Awake fills the name field, sound toggles, control mode, sensitivity and reverse
 * toggles from GameManager and OptionSetting, then wires their listeners. Sound toggles change
 * OptionSetting in memory at once, while the other controls only hold their values. OK writes
 * everything through OptionSetting.Set and the player info, and Back rereads the stored sound
 * flags so previewed changes are dropped; either way MainMenu loads next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Setting : MonoBehaviour {

    [SerializeField]
    private InputField nameInputField;
    [SerializeField]
    private Toggle bgm;
    [SerializeField]
    private GameObject bgmOn;
    [SerializeField]
    private GameObject bgmOff;
    [SerializeField]
    private Toggle se;
    [SerializeField]
    private GameObject seOn;
    [SerializeField]
    private GameObject seOff;
    [SerializeField]
    private Button modeOnButton;
    [SerializeField]
    private Button modeOffButton;
    [SerializeField]
    private GameObject modeOn;
    [SerializeField]
    private GameObject modeOff;
    [SerializeField]
    private Scrollbar sensitivity;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Toggle hReverse;
    [SerializeField]
    private Toggle vReverse;
    GameManager gmanager;
    bool mode;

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

        // A player with no name gets a random one such as P42, so the field starts with a name.
        if (gmanager.PlayerInformation.PlayerName == string.Empty)
        {
            gmanager.PlayerInformation = new PlayerInfo("P" + UnityEngine.Random.Range(1, 9999).ToString(),gmanager.PlayerInformation.CountryName,gmanager.PlayerInformation.Points);
        }

        nameInputField.text = gmanager.PlayerInformation.PlayerName;
        // Clearing the field and leaving it puts the current name back.
        nameInputField.onEndEdit.AddListener((x) =>
        {
            if (string.IsNullOrEmpty(x))
            {
                nameInputField.text = gmanager.PlayerInformation.PlayerName;
            }
        });

        bgm.isOn = OptionSetting.BGM;
        bgmOn.SetActive(bgm.isOn);
        bgmOff.SetActive(!bgm.isOn);
        // Changes the flag in memory only, before SetBgm runs; nothing reaches PlayerPrefs until
        // OK.
        bgm.onValueChanged.AddListener((x) =>
        {
            GameManager.Instance.PlayButtonSE(true);
            bgmOn.SetActive(x);
            bgmOff.SetActive(!x);
            OptionSetting.SetBGM_NoSave(x);
            GameManager.Instance.SetBgm(true);
        });

        se.isOn = OptionSetting.SE;
        seOn.SetActive(se.isOn);
        seOff.SetActive(!se.isOn);
        se.onValueChanged.AddListener((x) =>
        {
            // Like BGM, this is saved only by OK.
            OptionSetting.SetSE_NoSave(x);
            GameManager.Instance.PlayButtonSE(true);
            seOn.SetActive(x);
            seOff.SetActive(!x);
        });

        // mode true stands for ControlType 0; OK saves it back as 0 or 1.
        mode = OptionSetting.ControlType == 0;
        modeOn.SetActive(mode);
        modeOff.SetActive(!mode);
        // Each button only switches mode if it is not already set, and refreshes the two
        // indicators.
        modeOnButton.onClick.AddListener(()=>
        {
            GameManager.Instance.PlayButtonSE(true);
            if (!mode)
            {
                mode = true;
                modeOn.SetActive(mode);
                modeOff.SetActive(!mode);
            }
        });
        modeOffButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayButtonSE(true);
            if (mode)
            {
                mode = false;
                modeOn.SetActive(mode);
                modeOff.SetActive(!mode);
            }
        });

        sensitivity.value = OptionSetting.Sensitivity;
        hReverse.isOn = OptionSetting.HorizontalReverse;
        vReverse.isOn = OptionSetting.VerticalReverse;
        // The reverse toggles only play a sound; OK reads their state.
        hReverse.onValueChanged.AddListener((x) =>
        {
            GameManager.Instance.PlayButtonSE(true);
        });
        vReverse.onValueChanged.AddListener((x) =>
        {
            GameManager.Instance.PlayButtonSE(true);
        });

        okButton.onClick.AddListener(OKButtonClicked);
        backButton.onClick.AddListener(BackButtonClicked);
    }

    private void OKButtonClicked()
    {
        GameManager.Instance.PlayButtonSE();
        var name = nameInputField.text;
        if (string.IsNullOrEmpty(name))
        {
            name = gmanager.PlayerInformation.PlayerName;
        }
        gmanager.PlayerInformation = new PlayerInfo(name, gmanager.PlayerInformation.CountryName, gmanager.PlayerInformation.Points);
        CommonSetting.PlayerName = name;

        // Sound flags previewed in memory are now written, along with the mode, sensitivity and
        // reverse settings.
        OptionSetting.Set(bgm.isOn, se.isOn, mode ? 0 : 1, sensitivity.value, vReverse.isOn, hReverse.isOn);

        SceneManager.LoadScene("MainMenu");
    }

    private void BackButtonClicked()
    {
        GameManager.Instance.PlayButtonSE(false);
        // Restores the stored sound flags, dropping toggled previews, before SetBgm runs again.
        OptionSetting.LoadSound();
        GameManager.Instance.SetBgm(true);
        SceneManager.LoadScene("MainMenu");
    }
}
