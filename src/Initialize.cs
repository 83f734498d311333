/*
 * Boots the app by fading a logo, fetching the server score and the released version together, and
 * then opening the title scene or showing an update prompt. Awake applies option settings and
 * starts the Loading coroutine. Loading fades the logo and then calls Init, which starts the
 * connection. Connect writes its results and two ready flags into fields, and Update polls those
 * flags every frame instead of waiting on the observable. A failed connection shows a retry button
 * that restarts both requests.
 */
using System;
using System.Collections;
using Obtanix;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Initialize : MonoBehaviour
{
    /// <summary>
    /// Seconds the logo stays fully opaque before it starts to fade.
    /// </summary>
    private const float FADE_OUT_TIME = 3f;

    [SerializeField]
    private string appleId;

    public GameObject updateButton;

    public Button retryButton;

    private GameManager gmanager;

    /// <summary>
    /// Set by a callback in Connect. Update does nothing until both this flag and isLoadedVersion
    /// are true.
    /// </summary>
    private bool isLoadedScore;

    private bool isLoadedVersion;

    private string _playerName;

    private string _countryName;

    private int _score_server;

    /// <summary>
    /// Value sent by the server alongside the score, compared in checkScore against
    /// LegacyUtils.ScoreCheckDigit of _score_server.
    /// </summary>
    private int _checkDigit;

    private Version _releasedVersion;

    [SerializeField]
    private GameObject textJ;

    [SerializeField]
    private GameObject textE;

    [SerializeField]
    private Image screenLogo;

    [SerializeField]
    private GameObject logoBG;

    private void Awake()
    {
        OptionSetting.Init();

        if (CommonSetting.ShouldApplyLegacyControlType)
        {
            OptionSetting.SetControlType(1);
        }

        CommonSetting.IsInitialLaunch = false;
        Debug.Log("########### Awake Initialize");
        gmanager = SingletonBehaviour<GameManager>.Instance;
        CommonText.ShowMessage(textJ, TextID.UPDATE);
        CommonText.ShowMessage(textE, TextID.UPDATE);
        updateButton.SetActive(false);
        retryButton.gameObject.SetActive(false);
        // Nothing network-related starts here; Loading calls Init only after the logo fade ends.
        StartCoroutine(Loading());
    }

    private IObservable<Unit> ConnectWithRetry()
    {
        return Observable.Create<Unit>(delegate (IObserver<Unit> outObserver)
        {
            CompositeDisposable disposables = new CompositeDisposable();
            Connect().Subscribe(delegate (Unit a)
            {
                outObserver.OnNext(a);
                outObserver.OnCompleted();
            }, delegate (Exception ex)
            {
                Debug.LogError(ex);
                textJ.GetComponent<Text>().text = "接続に失敗しました";
                textE.GetComponent<Text>().text = "Connection failed.";
                retryButton.gameObject.SetActive(value: true);
                NowLoading.Instance.LoadEnd();
                // Declared before the subscription so the click handler can dispose its own
                // subscription, which makes one click start exactly one retry.
                IDisposable clickDisposable = Disposable.Empty;
                clickDisposable = retryButton.OnClickAsObservable().Subscribe(delegate
                {
                    retryButton.gameObject.SetActive(value: false);
                    clickDisposable.Dispose();
                    NowLoading.Instance.LoadStart();
                    // The retry forwards into the same outer observer, so a subscriber sees a
                    // single success however many attempts it takes. Adding it to disposables
                    // means disposing the outer subscription also cancels the retry.
                    ConnectWithRetry().Subscribe(outObserver).AddTo(disposables);
                }).AddTo(disposables);
            }).AddTo(disposables);
            return disposables;
        });
    }

    private IObservable<Unit> Connect()
    {
        return Observable.Create<Unit>(delegate (IObserver<Unit> outObserver)
        {
            CommonText.ShowMessage(textJ, TextID.WAITING);
            CommonText.ShowMessage(textE, TextID.WAITING);
            CompositeDisposable compositeDisposable = new CompositeDisposable();
            // Each Do stores its result and sets its flag as soon as that request finishes,
            // without waiting for the other request.
            IObservable<Unit> first = Observable.FromCoroutine<Tuple<int, int>>(PhpFunctions.wwwGetScore).Do(delegate (Tuple<int, int> value)
            {
                _score_server = value.Item1;
                _checkDigit = value.Item2;
                isLoadedScore = true;
            }).AsUnitObservable();
            IObservable<Unit> second = Observable.FromCoroutine<Version>(PhpFunctions.wwwCheckVersion).Do(delegate (Version value)
            {
                _releasedVersion = value;
                isLoadedVersion = true;
            }).AsUnitObservable();
            // WhenAll emits once after both coroutines complete and errors if either fails, which
            // sends control to the retry path in ConnectWithRetry.
            Observable.WhenAll(first, second).Subscribe(outObserver).AddTo(compositeDisposable);
            return compositeDisposable;
        });
    }

    private void Init()
    {
        // Completion is not awaited here; Update detects success through the two flags.
        ConnectWithRetry().Subscribe();
        _playerName = CommonSetting.PlayerName ?? string.Empty;
        _countryName = Application.systemLanguage.ToString();
        Debug.Log("_playerName=" + _playerName);
        // LanguageID 1 keeps textJ visible and hides textE; any other value does the opposite.
        if (CommonText.LanguageID == 1)
        {
            textE.SetActive(value: false);
        }
        else
        {
            textJ.SetActive(value: false);
        }
    }

    private void Update()
    {
        if (!isLoadedVersion || !isLoadedScore)
        {
            return;
        }
        NowLoading.Instance.LoadEnd();
        // For example, app version 1.2.0 against a released 1.3 compares as older, so the update
        // prompt is shown instead of the title scene.
        if (new Version(Application.version) >= _releasedVersion)
        {
            // A score and check value that are both zero mean no saved data, and that pair passes
            // through unchanged. Any other pair must pass checkScore, or the score is reset to 0.
            if (_score_server == 0 && _checkDigit == 0)
            {
                Debug.LogWarning("Game data not found");
            }
            else if (!checkScore())
            {
                _score_server = 0;
                Debug.LogError("Game data is invalid");
            }

            gmanager.PlayerInformation = new PlayerInfo(_playerName, _countryName, _score_server);
            SceneManager.LoadScene("Title");
        }
        else
        {
            CommonText.ShowMessage(textJ, TextID.OLDVERSION);
            CommonText.ShowMessage(textE, TextID.OLDVERSION);
            updateButton.SetActive(value: true);
        }
    }

    private bool checkScore()
    {
        int scoreCheckDigit = LegacyUtils.ScoreCheckDigit(_score_server);
        if (_checkDigit != scoreCheckDigit)
        {
            return false;
        }
        return true;
    }

    public void UpdateButton()
    {
        OpenApplicationStore();
    }

    private void OpenApplicationStore()
    {
        string url = string.Empty;
        // On other platforms the URL stays empty.
        if (Application.platform == RuntimePlatform.Android)
        {
            url = "market://details?id=" + Application.bundleIdentifier;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = "itms-apps://itunes.apple.com/app/id" + appleId;
        }
        Debug.Log("open url -> " + url);
        Application.OpenURL(url);
    }

    private IEnumerator Loading()
    {
        float timer = 0f;
        float alpha = 1f;
        yield return new WaitForEndOfFrame();
        // Time accumulates first. Only once timer reaches FADE_OUT_TIME does alpha drop by
        // deltaTime each frame, so the logo holds for about 3 s and then fades out over roughly 1
        // s.
        while (alpha > 0f)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (timer >= FADE_OUT_TIME)
            {
                alpha = Mathf.Clamp01(alpha - Time.deltaTime);
                screenLogo.color = new Color(screenLogo.color.r, screenLogo.color.g, screenLogo.color.b, alpha);
                if (alpha <= 0f)
                {
                    // Destroys only the Image component, not its GameObject.
                    UnityEngine.Object.Destroy(screenLogo);
                }
            }
        }
        // The indicator started here is ended in Update once both results arrive, or in the
        // failure handler.
        NowLoading.Instance.LoadStart();
        logoBG.SetActive(value: false);
        Init();
    }
}
