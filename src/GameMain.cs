/*
 * Drives this client's match through three states kept in gameStatus. Start spawns this player's
 * character, plus the chat object and both flags on the master. Teaming assigns a team, sends home
 * any flag this player holds, and then starts play. During play, Update lays out every player's
 * icon, feeds health and holdon to the GameView, and passes the view's rush and hold buttons to
 * the character. Update also samples team sizes once per second for the NumPlayer averages.
 */
using UnityEngine;

using Fenroro.GameMain;

public class GameMain : Photon.MonoBehaviour {
    
    public ControlFlag blueFlagPrefab;
    public ControlFlag redFlagPrefab;
    
    public GameObject ChatCont;
    public GameObject NaviCont;
    
    [SerializeField] ResultView resultView;
    [SerializeField] GameView gameView;
    
    [SerializeField] Transform initialFocusTransform;
    
    /// <summary>
    /// 0 is teaming, 1 is playing and 2 is result, as read by the Is* properties.
    /// </summary>
    int gameStatus = 0;
    int selectedTeamID = 0;
    
    NetworkHandler networkHandler;
    GameManager gameManager;
    TouchPanel touchPanel;
    ManageCharacter characterManager;
    ControlFlag blueFlag;
    ControlFlag redFlag;
    
    float gameTime = 0.0f;
    float gameTimePrev = 0.0f;
    int numPlayerBlue = 0;
    int numPlayerRed = 0;

    Vector2 blueIconPos = new Vector2(0.05f, 0.99f);
    Vector2 redIconPos = new Vector2(0.56f, 0.99f);
    float iconPosSpacing = 0.02f;

    /// <summary>
    /// Each flag is found by TeamID on first use and cached. The search repeats on each access
    /// until the flag exists on this client.
    /// </summary>
    public ControlFlag BlueFlag { get { return blueFlag ?? (blueFlag=FindFlag(1)); } }
    public ControlFlag RedFlag { get { return redFlag ?? (redFlag=FindFlag(2)); } }
    public ManageCharacter CharacterManager { get { return characterManager; } }
    

    #region Properties

    public bool IsInTeaming { get { return gameStatus == 0; } }

    public bool IsInPlaying { get { return gameStatus == 1; } }

    public bool IsInResult { get { return gameStatus == 2; } }

    /// <summary>
    /// Gives the average team size per whole second: counts added once per second, divided by
    /// floored seconds. For example, at 20.5 s with 3 blue players each tick, 60 / 20 = 3. The
    /// value is 0 for the first 10 seconds.
    /// </summary>
    public float NumPlayerBlue { get { return gameTime < 10.0f ? 0.0f : numPlayerBlue / Mathf.Floor(gameTime);} }

    public float NumPlayerRed { get { return gameTime < 10.0f ? 0.0f : numPlayerRed / Mathf.Floor(gameTime); } }

	public int SelectedTeamID { get { return selectedTeamID; } }

    #endregion


    void Awake ()
    {
        if (!GameManager.HasInstance) {
            // Without the persistent GameManager this scene cannot run, so it goes back to
            // initialization; Start and Update are skipped until then.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Initialize");
            enabled = false;
        }
        else {
            gameManager = GameManager.Instance;
            networkHandler = gameManager.GetComponent<NetworkHandler>();
            touchPanel = gameManager.GetComponent<TouchPanel>();
        }
    }
    
    void Start () {
		// Scene objects made by the master belong to the room. Each flag is reset to its base as
		// soon as it is created.
		if (PhotonNetwork.isMasterClient) {
			Debug.Log( "*** Instantiate as the MasterClient" );

			PhotonNetwork.InstantiateSceneObject( ChatCont.name, Vector3.zero, Quaternion.identity, 0,null );
			
			CreateFlag (blueFlagPrefab.name);
			CreateFlag (redFlagPrefab.name);						
		}

		string ply = CharacterContainer.Instance.GetPrefab( gameManager.CharacterIndex ).name;
		// The character spawns at y -1000, out of sight, until StartPlaying moves it to a base.
		GameObject charObj = PhotonNetwork.Instantiate( ply, new Vector3(0,-1000,0), Quaternion.identity, 0 );
        characterManager = charObj.GetComponent<ManageCharacter>();

        Instantiate( NaviCont, Vector3.zero, Quaternion.identity );

        StartTeaming();
    }

	void CreateFlag(string prefabName){
		GameObject obj = PhotonNetwork.InstantiateSceneObject( prefabName, Vector3.zero, Quaternion.identity, 0, null );
		ControlFlag flag = obj.GetComponent<ControlFlag>();
		flag.ResetFlag();
	}

    void Update ()
    {
        if (IsInTeaming) {

			// This succeeds as soon as any ManageCharacter exists, and that includes this client's
			// own character created in Start.
			if (TryAssignToTeam ()) {
								
				PhotonView pview = characterManager.photonView;

				// A player rejoining the teams while still holding a flag sends that flag home. A flag
				// not yet created on this client cannot be held.
				if( BlueFlag && pview.viewID == BlueFlag.OwnerID ){
					BlueFlag.ResetFlag();
				}
				else if( RedFlag && pview.viewID == RedFlag.OwnerID ){
					RedFlag.ResetFlag();
				}

				StartPlaying();
			}
        }
        else if (IsInPlaying) {
            plusGameTime();
            plusNumPlayer();

            int blueIndex = 0;
            int redIndex = 0;
            // Each team's icons form a row from its anchor. The step is the spacing plus the icon
            // width as a screen fraction. For example, a 40 px icon on an 800 px screen gives
            // 0.07, so the third blue icon sits at x 0.19.
            ManageCharacter[] otherchars = FindObjectsOfType<ManageCharacter>();
            foreach (ManageCharacter mchar in otherchars) {
                if (mchar.IconObject) {

                    float space = iconPosSpacing + mchar.IconObject.GetComponent<GUITexture>().pixelInset.width / Screen.width;
                    
                    if (mchar.TeamID == 1) {
                        mchar.IconObject.transform.position = new Vector3(blueIconPos.x + space * blueIndex, blueIconPos.y, 1.0f);
                        blueIndex++;
                    }
                    else {
                        mchar.IconObject.transform.position = new Vector3(redIconPos.x + space * redIndex, redIconPos.y, 1.0f);
                        redIndex++;
                    }
                }
            }
            
          
            // Health and holdon run 0 to 100 and are scaled to 0 to 1 for the view.
            gameView.HealthValue = characterManager.CurrentHealth / 100;
            gameView.HoldonValue = characterManager.HoldonLevel / 100;
                    
            ControlCharacter ccharacter = characterManager.Character;
            ccharacter.Rushing = gameView.IsRush;
            ccharacter.Holding = gameView.IsHoldon;
        }
        else if (IsInResult)
        {
        }
    }

    ControlFlag FindFlag(int teamID)
    {
        ControlFlag[] flags = FindObjectsOfType<ControlFlag>();
        foreach( ControlFlag flag in flags ){
            if( flag.TeamID == teamID ){
                return flag;
            }
        }
    
        return null;
    }

	void StartTeaming(){
        Debug.Log( "***** DecideTeaming()" );

		Camera.main.transform.position = initialFocusTransform.position;
		Camera.main.gameObject.GetComponent<CameraFollow>().target = initialFocusTransform;

		ControlCharacter cchar = characterManager.Character;
		cchar.transform.position = new Vector3(0,-1000,0);
		cchar.transform.rotation = Quaternion.identity;

        GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().Play();

		// Team 0 means no team, so TryAssignToTeam's counts skip this player.
		characterManager.TeamID = 0;
		characterManager.CurrentHealth = 100.0f;
		characterManager.HoldonLevel = 100.0f;
		
		resetGameTime();
		resetNumPlayer();

		gameStatus = 0;
	}


	bool TryAssignToTeam(){			
		ManageCharacter[] chars = FindObjectsOfType<ManageCharacter>();
		
		if( chars.Length > 0 ){
			characterManager.CallSetOtherPlayerInfo( PhotonTargets.All );

            int redCount = 0;
            int blueCount = 0;
            foreach ( ManageCharacter mchar in chars){
                if (mchar.TeamID == 1) {
                    blueCount++;
                }
                else if (mchar.TeamID == 2) {
                    redCount++;
                }
            }
            
			Debug.Log("total chars="+chars.Length);
			Debug.Log("redCount="+redCount);
			Debug.Log("blueCount="+blueCount);
            
            // The player joins the smaller team, and ties go to blue. For example, 2 blue and 2
            // red picks blue.
            if (blueCount <= redCount) {
                SelectTeam(1);
            }
            else {
                SelectTeam(2);
            }
			return true;
		}
        
		return false;
	}

	void SelectTeam(int id){
		selectedTeamID = id;
		characterManager.CallSetMyPlayerInfo (SelectedTeamID, gameManager.PlayerInformation.CountryName, gameManager.PlayerInformation.Points, gameManager.CharacterIndex, PhotonTargets.All);
	}

	void StartPlaying(){
        Debug.Log( "***** StartPlaying()" );
        
        // The spawn point is a random spot within 5 units of the base, raised 3 units.
        Vector2 rnd = Random.insideUnitCircle * 5;
        GameObject baseObj = GameObject.Find("_BlueTeamBase");

		if(SelectedTeamID == 2){
            baseObj = GameObject.Find("_RedTeamBase");
        }

        ControlCharacter cchar = characterManager.Character;
        cchar.transform.position = baseObj.transform.position + new Vector3(rnd.x, 3, rnd.y);
        // The character faces along the line from this object to the base. The camera then takes
        // that yaw.
        cchar.transform.rotation = Quaternion.LookRotation(baseObj.transform.position - transform.position);

        CameraFollow cfollow = Camera.main.gameObject.GetComponent<CameraFollow>();
        cfollow.target = cchar.transform;
        cfollow.wantedRotationAngle = cchar.transform.rotation.eulerAngles.y;

		gameStatus = 1;
	}

    public void StartResult(int winTeamID, bool isShooter){
    }

    #region Time methods

    void resetGameTime()
    {
        gameTime = 0.0f;
        gameTimePrev = 0.0f;
    }

    void plusGameTime()
    {
        gameTimePrev = gameTime;
        gameTime += Time.deltaTime;
    }

    #endregion

    #region NumPlayer methods

    void resetNumPlayer()
    {
        numPlayerBlue = 0;
        numPlayerRed = 0;
    }

    void plusNumPlayer()
    {
        // This runs once each time gameTime crosses a whole second. Every character not on team 1
        // is counted as red, including team 0.
        if (Mathf.FloorToInt(gameTime) > Mathf.FloorToInt(gameTimePrev))
        {
            ManageCharacter[] chars = FindObjectsOfType<ManageCharacter>();
            
            foreach( ManageCharacter mchar in chars){
                if( mchar.TeamID == 1 ){
                    numPlayerBlue++;
                }
                else {
                    numPlayerRed++;
                }
            }       
        }
    }

    #endregion

	void OnApplicationPause(bool pauseStatus) {
		Debug.Log ("****** OnApplicationPause: pauseStatus=" + pauseStatus);
		if (pauseStatus) {
			// Pausing the app drops the Photon connection.
			PhotonNetwork.Disconnect();
		}
	}

}
