using UnityEngine;

public class Briefing : MonoBehaviour
{
    public GameObject Message; //通信中BOXボタンオブジェクト
    public GameObject briefingJpn; //日本語
    public GameObject briefingEng; //英語
    
    private GameManager gmanager;
    private NetworkHandler nhandler;
    private bool loading; //2重処理防止フラグ
    private bool clicked; //２重処理防止

    void Awake()
    {
        // Without a GameManager, for example when this scene starts directly, control goes to the
        // Initialize scene and the setup below and Start are skipped.
        if (!GameManager.HasInstance)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Initialize");
            enabled = false;
            return;
        }

        gmanager = GameManager.Instance;
        nhandler = gmanager.GetComponent<NetworkHandler>();

        CommonText.ShowMessage(Message.transform.FindChild("Text").gameObject, TextID.CONNECTING);
    }

    void Start()
    {

        //&日本語　英語BOX切り替え
        if (gmanager.LanguageID == 1)
            briefingEng.SetActive(false);
        else
            briefingJpn.SetActive(false);

		
		// Called from Start, so the briefing screen moves on to connecting right away without
		// waiting for a click.
		button();

    }

    public void button()
    {
        if (clicked)
        {
            return;
        }

        // clicked is set before the loading check, so once button has run, later calls return
        // without doing anything.
        clicked = true;

        //ローディング中はボタンを押せない
        if (loading)
        {
            return;
        }

		// The player name must be set before the Connecting scene starts using the network.
		PhotonNetwork.playerName = CommonSetting.PlayerName;

        //ゲームに移動する
        StartConnect();
    }

    //キャラクター選択に戻る
    public void Back()
    {
        //ローディング中はボタンを押せない
        if (loading)
        {
            return;
        }

		UnityEngine.SceneManagement.SceneManager.LoadScene("SelectCharacter");
        loading = true;
    }

    void StartConnect()
    {
        //ゲームに移動する
		UnityEngine.SceneManagement.SceneManager.LoadScene("Connecting");
        loading = true;
    }
}
