/*
 * Name entry screen: Start fills the placeholder with the current player name, creating a random
 * one if none exists, and the enter button stores the typed name, or the placeholder when nothing
 * was typed, then loads MainMenu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerName : MonoBehaviour
{
    public GameObject titleText;
    public GameObject confirmText;
    public GameObject playerName;
    private GameManager gmanager;

    private Text placeholderText;

    void Awake()
    {
        if (!GameManager.HasInstance)
        {
            SceneManager.LoadScene("Initialize");
            // Start would read the missing manager before the scene changes.
            enabled = false;
        }
        else {
            gmanager = GameManager.Instance;

        }
    }

    void Start()
    {
        CommonText.ShowMessage(titleText, TextID.EDITPNAME);
        CommonText.ShowMessage(confirmText, TextID.CONFIRM);
        // Random.Range with ints excludes the upper bound, so names run from P1 to P9998; country
        // and points carry over.
        if (gmanager.PlayerInformation.PlayerName == string.Empty)
        {
            gmanager.PlayerInformation = new PlayerInfo("P" + UnityEngine.Random.Range(1, 9999).ToString(),gmanager.PlayerInformation.CountryName,gmanager.PlayerInformation.Points);
        }

        placeholderText = playerName.transform.FindChild("Placeholder").GetComponent<Text>();
        placeholderText.text = gmanager.PlayerInformation.PlayerName;
    }

    public void EnterButtonClick()
    {
        // The Text child holds only what was typed, so it is empty when the player left the
        // placeholder alone.
        var name = playerName.transform.FindChild("Text").GetComponent<Text>().text;
        if (string.IsNullOrEmpty(name))
        {
            name = placeholderText.text;
        }
        gmanager.PlayerInformation = new PlayerInfo(name, gmanager.PlayerInformation.CountryName, gmanager.PlayerInformation.Points);
        CommonSetting.PlayerName = name;
        SceneManager.LoadScene("MainMenu");
    }
}
