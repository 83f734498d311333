/*
 * Runs the networked state of one player character in a flag game, built on Photon: name, team,
 * points, stamina-like health, hold-on level, and flag exchanges on contact. Start resolves scene
 * objects and creates the nameplate objects. Update, on the owning client only, turns an idle
 * character toward the camera, drains or refills health and hold-on, and re-arms base touching
 * once the character is away from both bases. OnTriggerEnter, also owner-only, sorts a contact
 * with a base or another character into a numbered case. It then moves flags through GetFlag or
 * ChangeFlags, or pushes characters through the roll helpers. Flag ownership is an ID shared by
 * the two ControlFlag objects: a character's PhotonView viewID, or a base's TeamID negated.
 */
using Obtanix;
using UnityEngine;

public class ManageCharacter : Photon.MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated in Start as a free-standing icon that points back at this character;
	/// charName is instantiated as a child name tag.
	/// </summary>
	public GameObject icon;
	public GameObject charName;
	const float rotationDamping = 5f;
	const float RunCost = 13f;
	const float DashCost = 20f;
	/// <summary>
	/// Also the cap for health recovery in Update and the upper clamp for holdonLevel, so both stay
	/// near the range 0 to 100.
	/// </summary>
	const float HoldonCost = 100f;
	const float HoldonRecoverValue = 30f;
	/// <summary>
	/// Compared with a squared distance, so the touch radius is about 2.65 units (the square root
	/// of 7).
	/// </summary>
	const float TouchBaseSQRdist = 7f;
	
	int teamID;
	string playerName;
	int points;
	int myCharIndex;
	
	GameObject iconObject;

	float currentHealth;
	/// <summary>
	/// Drained while holding on and refilled otherwise, clamped to 0..HoldonCost.
	/// </summary>
	float holdonLevel;
	
	GameManager gameManager;
	GameMain gameMain;
	ControlCharacter character;
	SpeciesVo characterInfo;
	GameObject blueTeamObj;
	GameObject redTeamObj;
	ControlFlag blueFlag;
	ControlFlag redFlag;
	/// <summary>
	/// Cleared after each flag exchange at a base and set again only once the character is outside
	/// both base radii, so staying inside a base trigger cannot repeat the exchange.
	/// </summary>
	bool canTouchBase;
	
	public ControlCharacter Character{
		get{ return character; }
	}

	void Awake(){
		character = GetComponent<ControlCharacter>();
	}
	
	// Use this for initialization
	void Start ()
	{
		gameManager = GameManager.Instance;
		gameMain = GameObject.Find("_Scripts").GetComponent<GameMain>();
		characterInfo = CharacterContainer.Instance.GetCharacterInfo(gameManager.CharacterIndex);
		blueTeamObj = GameObject.Find("_BlueTeamBase");
		redTeamObj = GameObject.Find("_RedTeamBase");

		CharacterController characterController = GetComponent<CharacterController>() ;
		// Remote copies have their CharacterController disabled, while the owning copy disables
		// its own ControlTargetMark instead.
		if (photonView.isMine == false) {
			characterController.enabled = false;
		} else {
			ControlTargetMark controlTM = GetComponent<ControlTargetMark>();
			controlTM.enabled = false;
		}
		
		if (photonView.isMine == true) {
			playerName = gameManager.PlayerInformation.PlayerName;
		} else {
			// For a remote copy, the name is taken from the PhotonPlayer whose ID matches the
			// view's owner; with no match, playerName stays null.
			PhotonView targetView = GetComponent<PhotonView>();
			foreach(PhotonPlayer player in PhotonNetwork.playerList){
				if(player.ID == targetView.ownerId){
					playerName = player.name;
					break;
				}
			}
		}

		// iconObject of my Character's nameplat
		Debug.Log("Created _IconObject");
		// The icon is spawned unparented at (-1,-1,-1) and linked through parentObject, while the
		// name tag below is parented to this transform so it moves with the character.
		iconObject = Instantiate<GameObject>(this.icon, new Vector3(-1, -1, -1), Quaternion.identity);
		ControlCharIcon cci = iconObject.GetComponent<ControlCharIcon>();
		cci.parentObject = gameObject;
		// gameobje of my Character's nametag
		GameObject charNameObj = Instantiate<GameObject>(charName, new Vector3(-1, -1, -1), Quaternion.identity);
		charNameObj.transform.parent = transform;

		canTouchBase = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// All simulation below runs only on the owning client; other clients see results through
		// RPCs and their own views.
		if (photonView.isMine == false) {
			return;
		}
		
		// Flags are fetched from GameMain each frame until both are non-null, because they may not
		// exist yet when Start runs.
		if(blueFlag == null){
			blueFlag = gameMain.BlueFlag;
		}
		if(redFlag == null){
			redFlag = gameMain.RedFlag;
		}

		//*** rotation Logic
		if(character.IsIdle){
			// Idle yaw eases toward the camera's yaw by a fraction of 5 * deltaTime per frame,
			// keeping the current pitch and zeroing roll.
			float angle = Mathf.LerpAngle(transform.eulerAngles.y, Camera.main.transform.eulerAngles.y, rotationDamping * Time.deltaTime);
			transform.rotation = Quaternion.Euler(transform.eulerAngles.x, angle, 0);
		}

		//*** Touch Base	
		if(!isNearBase(blueTeamObj) &&
		   !isNearBase(redTeamObj)){
			canTouchBase = true;
		}
		
		//*** Recovery hitpoint
		if(character.IsRun){
			currentHealth -= getCost(RunCost);
			if(currentHealth < 0){
				currentHealth = 0;
			}
		} else if(character.IsDash){
			currentHealth -= getCost(DashCost);
			if(currentHealth < 0){
				currentHealth = 0;
			}
		} else if(!character.IsWalk && currentHealth < HoldonCost){
			currentHealth += (3 + characterInfo.Recovery * 17 / 100) * Time.deltaTime;
		}
		if(character.IsHoldOn){
			holdonLevel -= HoldonCost * Time.deltaTime;
			if(holdonLevel < 0){
				holdonLevel = 0;
			}
		} else {
			// Outside hold-on, the level refills at 30 per second, so going from empty to full
			// takes about 3.3 seconds.
			holdonLevel = Mathf.Clamp(holdonLevel + HoldonRecoverValue * Time.deltaTime, 0, HoldonCost);
		}
	}
	
	float getCost(float cost){
		// Stamina lowers the drain linearly. With Stamina 60, the factor is 0.5 and running costs
		// 6.5 per second; at Stamina 120 or more, it costs nothing.
		return cost * (1-Mathf.Clamp01(characterInfo.Stamina/120f)) * Time.deltaTime;
	}
	
	bool isNearBase(GameObject baseObj){
		Vector3 dist = baseObj.transform.position - transform.position;
		return (dist.sqrMagnitude <= TouchBaseSQRdist)? true: false;
	}

	public int TeamID{
		get { return teamID; }
		set { teamID = value; }
	}

	public string PlayerName{
		get { return playerName; }
	}
	
	public int Points{
		get { return points; }
	}

	public GameObject IconObject{
		get { return iconObject; }
	}

	public float CurrentHealth{
		get { return currentHealth; }
		set { currentHealth = value; }
	}

	public float HoldonLevel{
		get { return holdonLevel; }
		set { holdonLevel = value; }
	}

	public int MyCharIndex{
		get { return myCharIndex; }
	}

	// [RPC] ************************
	public void CallSetMyPlayerInfo(int selectedTeamID, string cname, int pts, int charIndex, PhotonTargets targets){
		// Sends this view's SetMyPlayerInfo to the given targets.
		photonView.RPC<int, string, int, int>(SetMyPlayerInfo, selectedTeamID, cname, pts, charIndex, targets);
	}

	[PunRPC]
	void SetMyPlayerInfo(int selectedTeamID, string cname, int pts, int charIndex){
		teamID = selectedTeamID;
		points = pts;
		myCharIndex = charIndex;
	}

	public void CallSetPoints(int pts, PhotonTargets targets){
		photonView.RPC<int>(SetPoints, pts, targets);
	}

	[PunRPC]
	void SetPoints(int pts){
		points = pts;
	}

	public void CallSetOtherPlayerInfo(PhotonTargets targets){
		photonView.RPC(SetOtherPlayerInfo, targets);
	}

	[PunRPC]
	void SetOtherPlayerInfo(){
		PhotonView targetView = GetComponent<PhotonView>();
		if(targetView.ownerId == PhotonNetwork.player.ID){
			targetView.RPC<int,string,int,int>(SetMyPlayerInfo, teamID, 
			                                   gameManager.PlayerInformation.CountryName,
			                                   gameManager.PlayerInformation.Points,
			                                   gameManager.CharacterIndex, 
			                                   PhotonTargets.All);
		}
	}
	
	/// <summary>
	/// Moves a flag from fromObject's owner ID to toObject's owner ID; a base converts to -TeamID,
	/// a character to its viewID. Does nothing outside play.
	/// </summary>
	void GetFlag(GameObject toObject, GameObject fromObject){
		if(!gameMain.IsInPlaying){
			return;
		}
		
		ManageBase toMB = toObject.GetComponent<ManageBase>();
		ManageBase fromMB = fromObject.GetComponent<ManageBase>();
		int fromID;
		int toID;

		if(fromMB != null){
			fromID = fromMB.TeamID * -1;
		} else {
			fromID = fromObject.GetPhotonView().viewID;
		}
		if(toMB != null){
			toID = toMB.TeamID * -1;
		} else {
			toID = toObject.GetPhotonView().viewID;
		}

		// A positive toID means a character receives. When toID is 1, the blue flag is tested
		// first, otherwise the red flag. If the tested flag belongs to fromID, it moves; if not,
		// the other flag moves without an owner check.
		if(toID > 0){
			if(toID == 1){
				if(blueFlag.OwnerID == fromID){
					blueFlag.SetOwnerID(toID);
				} else {
					redFlag.SetOwnerID(toID);
				}
			} else {
				if(redFlag.OwnerID == fromID){
					redFlag.SetOwnerID(toID);
				} else {
					blueFlag.SetOwnerID(toID);
				}
			}
		} else {
			// Base receiving: ownerCount starts at 1 if the base already holds a flag, and each
			// flag moved from fromID adds 1. For example, if team 2's base (-2) owns blue and the
			// carrier owns red, the count reaches 2.
			int ownerCount;
			if(blueFlag.OwnerID == toID || redFlag.OwnerID == toID){
				ownerCount = 1;
			} else {
				ownerCount = 0;
			}
			
			if(blueFlag.OwnerID == fromID){
				ownerCount = ownerCount + 1;
				blueFlag.SetOwnerID(toID);
			}
			if(redFlag.OwnerID == fromID){
				ownerCount = ownerCount + 1;
				redFlag.SetOwnerID(toID);
			}

			// A base ending with both flags sends FinishTheGame to all clients, with this
			// character's team and viewID.
			if(ownerCount > 1){
				Debug.Log("*** GOAL!! TeamID="+TeamID);
				photonView.RPC<int, int>(FinishTheGame, TeamID, photonView.viewID, PhotonTargets.All);
			}
		}
	}
	
	void ChangeFlags(GameObject object1, GameObject object2){
		if(!gameMain.IsInPlaying){
			return;
		}
		
		// Swaps the owners of the two flags, whatever objects are passed.
		int iChange = blueFlag.OwnerID;
		blueFlag.SetOwnerID(redFlag.OwnerID);
		redFlag.SetOwnerID(iChange);
	}
	
	[PunRPC]
	void FinishTheGame(int winTeamID, int shooterID){
		// Each client shows the result, passing whether this copy is locally owned.
		if(!gameMain){
			return;
		}
		
		Debug.Log("***** FinishTheGame() TeamID="+winTeamID+"     shooterID="+shooterID);
		Debug.Log("      my Name="+gameObject.name+"     photonView.viewID="+photonView.viewID);

		gameMain.StartResult(winTeamID, photonView.isMine);
	}
	
	Vector3 calcPowerVector(Vector3 myDirection, ManageCharacter mc, ControlCharacter cc){
		// The push is the facing direction times the species Power times (0.5 + 0.3 *
		// ActualSpeed). For example, Power 10 and speed 5 give a magnitude of 20.
		float power = CharacterContainer.Instance.GetCharacterInfo(mc.MyCharIndex).Power;
		float speedK = 0.5f;
		speedK = speedK + cc.ActualSpeed * 0.3f;
		return myDirection * power * speedK;
	}
	
	bool isOtherRoll(GameObject otherObject, ManageCharacter otherMChar, ControlCharacter otherCChar, out Vector3 collidePowerVect){
		Vector3 myPowerVect = calcPowerVector(transform.forward, this, character);
		Vector3 otherPowerVect = calcPowerVector(otherObject.transform.forward, otherMChar, otherCChar);
		collidePowerVect = myPowerVect + otherPowerVect;

		float angle1 = Vector3.Angle(collidePowerVect, myPowerVect);
		float angle2 = Vector3.Angle(collidePowerVect, otherPowerVect);
		
		// Equal angles count as the other character losing.
		if(angle2 >= angle1){
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Returns 1 if the other character starts rolling, 2 if this one does, and 0 if the loser was
	/// holding on and got a hold-on push instead.
	/// </summary>
	int setStartRolling(GameObject otherObject, ManageCharacter otherMChar, ControlCharacter otherCChar) {
		int retInt = 0;
		Vector3 resultVect;
		
		if(isOtherRoll(otherObject, otherMChar, otherCChar, out resultVect)) {
			if(otherCChar.IsHoldOn){
				otherObject.GetComponent<ControlCharacter>().CallStartHoldon(resultVect, PhotonTargets.Others);
			} else {
				retInt = 1;
				otherObject.GetComponent<ControlCharacter>().CallStartRolling(resultVect, PhotonTargets.Others);
			}
		} else {
			if(character.IsHoldOn){
				GetComponent<ControlCharacter>().CallStartHoldon(resultVect, PhotonTargets.Others);
			} else {
				retInt = 2;
				GetComponent<ControlCharacter>().CallStartRolling(resultVect, PhotonTargets.Others);
			}
		}
		return retInt;
	}
	
	void onlyCollideEach(GameObject otherObject, ManageCharacter otherMChar, ControlCharacter otherCChar) {
		// Used between allies: only the other character receives a hold-on push along the summed
		// vector, and nobody rolls.
		Vector3 resultVect;
		isOtherRoll(otherObject, otherMChar, otherCChar, out resultVect);
		otherObject.GetComponent<ControlCharacter>().CallStartHoldon(resultVect, PhotonTargets.Others);
	}
	
	bool checkBaseTeam(GameObject baseObject){
		ManageBase mb = baseObject.GetComponent<ManageBase>();
		if(mb.TeamID == TeamID){
			return true;
		} else {
			return false;
		}
	}
	
	bool isBaseFlagOwner(GameObject baseObject){
		ManageBase mb = baseObject.GetComponent<ManageBase>();
		int baseViewID = mb.TeamID * -1;
		if(blueFlag.OwnerID == baseViewID || redFlag.OwnerID == baseViewID){
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Returns true when both characters are on the same team.
	/// </summary>
	bool checkOtherTeam(GameObject otherObject, ManageCharacter otherMChar){
		if(otherMChar.TeamID == TeamID){
			return true;
		} else {
			return false;
		}
	}
	
	bool isChaFlagOwner(GameObject obj){
		PhotonView view = obj.GetComponent<PhotonView>();
		int viewID = view.viewID;
		if(blueFlag.OwnerID == viewID || redFlag.OwnerID == viewID){
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Encodes a base contact as 4 for an enemy base, plus 2 if this character holds a flag, plus 1
	/// if the base holds one. CheckCollideCharacter uses the same scheme for another character.
	/// </summary>
	int CheckCollideBase(GameObject baseObj){
		int ret_Int=0;
		
		if(checkBaseTeam(baseObj)){
			if(isChaFlagOwner(gameObject)){	// ** Player/Base/Own
				if(isBaseFlagOwner(baseObj)){
					ret_Int = 3;	// Both
				} else {
					ret_Int = 2;	// Player
				}
			} else {
				if(isBaseFlagOwner(baseObj)){	// ** Player/Base/DontOwn
					ret_Int = 1;	// Base
				} else {
					ret_Int = 0;	// Nothing
				}
			}
		} else {
			if(isChaFlagOwner(gameObject)){	// ** Player/Enemy/Own
				if(isBaseFlagOwner(baseObj)){
					ret_Int = 7;	// Both
				} else {
					ret_Int = 6;	// Player
				}
			} else {
				if(isBaseFlagOwner(baseObj)){	// ** Player/Enemy/DontOwn
					ret_Int = 5;	// Base
				} else {
					ret_Int = 4;	// Nothing
				}
			}
		}
		return ret_Int;
	}
	
	int CheckCollideCharacter(GameObject otherObj, ManageCharacter otherMChar){
		int ret_Int=0;
		
		if(checkOtherTeam(otherObj, otherMChar)){
			if(isChaFlagOwner(gameObject)){	// ** ally/player/Own
				if(isChaFlagOwner(otherObj)){
					ret_Int = 3;	// Both
				} else {
					ret_Int = 2;	// Player
				}
			} else {
				if(isChaFlagOwner(otherObj)){	// ** ally/player/DontOwn
					ret_Int = 1;	// Other
				} else {
					ret_Int = 0;	// Nothing
				}
			}
		} else {
			if(isChaFlagOwner(gameObject)){	// ** enemy/player/Own
				if(isChaFlagOwner(otherObj)){
					ret_Int = 7;	// Both
				} else {
					ret_Int = 6;	// Player
				}
			} else {
				if(isChaFlagOwner(otherObj)){	// ** enemy/player/DontOwn
					ret_Int = 5;	// Other
				} else {
					ret_Int = 4;	// Nothing
				}
			}
		}
		return ret_Int;
	}
	
	void OnTriggerEnter (Collider hit)
	{
		if(gameMain == null){
			return;
		}

		if(photonView.isMine == false){
			return;
		}

		// Idle does not count as an action for this character, but it does for the other character
		// below.
		bool myAction = character.IsDash || character.IsRun || character.IsWalk || character.IsHoldOn;	// 自分のアクション＝自分が次のアクションを起こすもの

		GameObject hitObj = hit.gameObject;
		if(hitObj.CompareTag("Base")){
			if(myAction && canTouchBase){
				Debug.Log("@ Base");
				switch(CheckCollideBase(hitObj)){
				// Cases 2 and 3 hand this character's flag to its own base, which may end the game
				// through GetFlag.
				case 2:	// Get Flag	****
					Debug.Log(">>> Set the FLAG to the Base.");
					GetFlag(hitObj, gameObject);	// base==active, character==passive
					canTouchBase = false;			// bounce back delay
					break;
				case 3:	// Both	****
					Debug.Log(">>> Set the FLAG to the Base.");
					GetFlag(hitObj, gameObject);				// base==active, character==passive
					canTouchBase = false;						// bounce back delay
					break;
				// Cases 5 and 7 take a flag from an enemy base that holds one.
				case 5: // give Flag	****
					Debug.Log(">>> Get the Flag from the Base.");
					GetFlag(gameObject, hitObj);
					canTouchBase = false;
					break;
				case 7: // give Flag	****
					Debug.Log(">>> Get the Flag from the Base.");
					GetFlag(gameObject, hitObj);
					canTouchBase = false;
					break;
				default:
					break;
				}

				// Any counted base touch stops the character, even when no flag changes hands.
				character.StopMoving();
			}
		} else {
			// A non-base collider is assumed to be a child of the character root, so the tag and
			// components are read from its parent.
			hitObj = hitObj.transform.parent.gameObject;
			if(hitObj.CompareTag("Character")){
				if(hitObj != gameObject){
					ManageCharacter otherMChar = hitObj.GetComponent<ManageCharacter>();
					ControlCharacter otherCChar = hitObj.GetComponent<ControlCharacter>();
					bool otherAction = otherCChar.IsDash || otherCChar.IsRun || otherCChar.IsWalk || otherCChar.IsIdle || otherCChar.IsHoldOn;	// 相手のアクション＝自分が現在のアクションで相手に当たったもの

					Debug.Log("my moveStatus="+character.MoveStatus+"       other moveStatus="+otherCChar.MoveStatus);
					// 相手のアクションが分からない・・・・若しくは、おなじアクションであったら行動／ダッシュ・走りであったら行動、歩きであったら行動、ホールド中であったら行動

					if(myAction && otherAction){
						Debug.Log("@ otherObject: name="+hitObj.name+"   ID="+hitObj.GetInstanceID());

						// Cases 0 to 3 are allies, who only get pushed and exchange flags: 1 takes
						// the ally's flag, 2 gives mine, and 3 swaps them. Cases 4 to 7 are
						// enemies, who roll.
						switch(CheckCollideCharacter(hitObj, otherMChar)){
						case 0:	// none	****
							Debug.Log("I don't own & Ally doesn't own the flags");
							onlyCollideEach(hitObj, otherMChar, otherCChar);
							break;
						case 1://	ally		**** * ally/player/DontOwn
							Debug.Log("I don't own & Ally owns the flags");
							onlyCollideEach(hitObj, otherMChar, otherCChar);
							GetFlag(gameObject, hitObj);	// my index==active, other index==passive
							break;
						case 2://	player 	**** * ally/player/Own
							Debug.Log("I own & Ally doesn't own the flags");
							onlyCollideEach(hitObj, otherMChar, otherCChar);
							GetFlag(hitObj, gameObject);	// other index==active, my index==passive
							break;
						case 3:	// both 	**** * ally/player/Own
							Debug.Log("I own & Ally owns the flags");
							onlyCollideEach(hitObj, otherMChar, otherCChar);
							ChangeFlags(gameObject, hitObj);	// my index==active, other index==passive
							break;
						case 4://	enemy	**** * enemy/player/DontOwn
							Debug.Log("I don't own & Enemy doesn't own the flags");
							setStartRolling(hitObj, otherMChar, otherCChar);
							break;
						// A flag changes hands only when its holder is the one set rolling, not
						// when the holder was holding on.
						case 5://	player	**** * enemy/player/DontOwn
							Debug.Log("I don't own & Enemy owns the flags");
							if(setStartRolling(hitObj, otherMChar, otherCChar) == 1){
								GetFlag(gameObject, hitObj);
							}
							break;
						case 6:	// enemy	**** * enemy/player/Own
							Debug.Log("I own & Enemy doesn't own the flags");
							if(setStartRolling(hitObj, otherMChar, otherCChar) == 2){
								GetFlag(hitObj, gameObject);
							}
							break;
						case 7://	both	**** * enemy/player/Own
							Debug.Log("I own & Enemy owns the flags");
							switch(setStartRolling(hitObj, otherMChar, otherCChar)){
							case 1:
								GetFlag(gameObject, hitObj);
								break;
							case 2:
								GetFlag(hitObj, gameObject);
								break;
							}
							break;
						}
					}

					// my or enemy stop.
					if(character.canMove){
						character.StopMoving();
					}
				}
			}
		}
	} // void OnTriggerEnter ()

} // MOnoBehaviour ManageCharacter()
