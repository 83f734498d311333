/*
 * Character selection screen: shows the chosen species' model spinning at the origin and scales
 * four stat bars from its values. The selected index lives in GameManager; the arrow buttons step
 * it with wraparound and rebuild the model, and Enter turns it into the current species id before
 * loading Connecting. Awake must find a GameManager, since Start, Update and every button read it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fenroro;
using Obtanix;
using UnityEngine.EventSystems;

public class SelectCharacter : MonoBehaviour
{
	private GameObject charObject;
    private float rotateSpeed = 30;
    public RectTransform stamina_rt;
    public RectTransform recovery_rt;
    public RectTransform speed_rt;
    public RectTransform power_rt;
    private GameManager gmanager;
    private NetworkHandler nhandler;
    [SerializeField]
    private Button helpButton;
    [SerializeField]
    private HelpView helpView;

	void Awake()
	{
		if (!GameManager.HasInstance) {
			SceneManager.LoadScene ("Initialize");
			// Start and Update would read the missing manager before the scene changes.
			enabled = false;
			return;
		} else {
			this.gmanager = GameManager.Instance;
            this.nhandler = this.gmanager.GetComponent<NetworkHandler>();
		}

        // Each click opens a new help view with the ad banner hidden; its Closed handler destroys
        // that view and shows the banner again.
        this.helpButton.onClick.AddListener(() =>
            {
                GameManager.Instance.PlayButtonSE(true);
                AdUtility.SetBannerVisible(false);
                var view = Instantiate<HelpView>(this.helpView);
                view.Closed += () =>
                    {
                        GameObject.Destroy(view.gameObject);
                        AdUtility.SetBannerVisible(true);
                    };
            });

        AdUtility.SetBannerVisible(true);
	}

	void Start()
    {
        setChar(0);
        AdUtility.SetBannerVisible(true);
        GameManager.Instance.SetBgm(true);
	}
	
	void Update()
	{
        // Spins 30 degrees per second about Y, keeping X and Z at 0.
        Vector3 angles = charObject.transform.rotation.eulerAngles;
        charObject.transform.rotation = Quaternion.Euler(new Vector3(0, angles.y + rotateSpeed * Time.deltaTime, 0));
	}

    /// <summary>
    /// Zero redraws the current index without saving it. A negative direction steps forward and a
    /// positive one steps back, wrapping at both ends: with 4 species, index 3 and -1 gives 4,
    /// which wraps to 0.
    /// </summary>
    public void setChar(int direction)
    {
        // The previous model is removed before the new one is created, so models do not pile up.
        if (charObject)
        {
            DestroyObject(charObject);
        }

        int charIndex = GameManager.Instance.CharacterIndex;

        if (direction != 0)
        {
            if (direction < 0)
            {
                charIndex++;
                if (charIndex >= SpeciesContainer.Instance.Count)
                {
                    charIndex = 0;
                }
            }
            else
            {
                charIndex--;
                if (charIndex < 0)
                {
                    charIndex = SpeciesContainer.Instance.Count - 1;
                }
            }

            GameManager.Instance.SetCharacterIndex(charIndex);
        }

        charObject = GameObject.Instantiate(SpeciesContainer.Instance.GetPrefab(new SpeciesId(charIndex)), Vector3.zero, Quaternion.Euler(0, 180, 0));

        SpeciesVo speciesVo = SpeciesContainer.Instance.GetSpeciesVo(new SpeciesId(charIndex));

        // A stat of 75 gives an x scale of 0.75, so 100 fills a bar.
        stamina_rt.localScale = new Vector3(speciesVo.Stamina / 100f, 1);
        recovery_rt.localScale = new Vector3(speciesVo.Recovery / 100f, 1);
        speed_rt.localScale = new Vector3(speciesVo.Speed / 100f, 1);
        power_rt.localScale = new Vector3(speciesVo.Power / 100f, 1);
    }

    public void RigthButton()
    {
        GameManager.Instance.PlayButtonSE(true);
        // The right button passes 1, which lowers the index.
        setChar(1);
    }

    public void LeftButton()
    {
        GameManager.Instance.PlayButtonSE(true);
        setChar(-1);
    }

    public void EnterButton()
    {
        GameManager.Instance.PlayButtonSE();
        GameManager.Instance.CurrentSpeciesId = new SpeciesId(GameManager.Instance.CharacterIndex);
        SceneManager.LoadScene("Connecting");
    }

    public void BackButton()
    {
        // The button sound plays only when the call returns false.
        if (!AdUtility.ShowInterstitialRandom(30f))
        {
            GameManager.Instance.PlayButtonSE(false);
        }

        SceneManager.LoadScene("MainMenu");
    }
}
