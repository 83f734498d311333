/*
 * Moves a networked player character. On the owner, releasing a touch sets a destination, and the
 * collision timer and flags pick a MOVE state. The character then turns and moves through a
 * CharacterController. Move state, collision strength and speed are packed into a short that the
 * network component sends. Remote copies unpack that short each frame and only drive particle
 * effects and animation. Rolling and hold-on are started through RPCs so every client runs them.
 */
using UnityEngine;
using Obtanix;

[RequireComponent(typeof(PhotonView))]
public class ControlCharacter : Photon.MonoBehaviour {
	/// <summary>
	/// The values 0 to 6 are what moveStatus holds, what travels in the packed short's 3-bit field
	/// and what the animator's Move parameter receives.
	/// </summary>
	public enum MOVE {
		IDLE,
		WALK,
		RUN,
		DASH,
		ROLLING,
		REVIVING,
		HOLDON,
	}

	
	public GameObject destObject;
	public GameObject lockonObject;
	public GameObject sparkleObject;
	
	/// <summary>
	/// A touch counts as a tap, and so picks a destination, only if its drag distance stays within
	/// this many units.
	/// </summary>
	private const float TouchClearance = 40f;
												
	/// <summary>
	/// BrakeArea and StopArea are compared with squared distances, so they mean about 1.95 and 0.5
	/// units.
	/// </summary>
	private const float BrakeArea = 3.8f;
	private const float StopArea = 0.25f;
	private const float WalkSpeedSeed = 0.36f;
	private const float RunSpeedSeed = 1.0f;
	private const float DashSpeedSeed = 2.0f;
	private const float CollideSpeed = 5.0f;
	private const float ConfusionTime = 3f;
	private const float RevivingTime = 1f;

	private float walkSpeed;
	private float runSpeed;
	private float dashSpeed;
	
	
	private Vector3 collideDirection;
	private float _currentSpeed;
	private ControlDestination destController;
	private LockOnManager lockon;

	private int moveStatus;
	
	public bool Rushing {get; set;}
	public bool Holding{get; set;}

	private float CollidePower;
	private short networkData;

	private Animator animator;
                
	private CharacterController controller;
	private TouchPanel tpanel;
                
	
	private bool isDestination;

	private GameObject chaseObject = null;

	private GameManager gameManager;
	private GameMain gameMain;
	private ManageCharacter characterManager;

	private ParticleEmitter smoke;
	private ParticleEmitter holdonEffect;
	private ParticleEmitter sparkle;

	private bool readyToStart = false;


	public bool IsDash{get { return (moveStatus == (int)MOVE.DASH); } }
	public bool IsRun{get { return (moveStatus == (int)MOVE.RUN); } }
	public bool IsWalk{get { return (moveStatus == (int)MOVE.WALK); } }
	public bool IsIdle{get { return (moveStatus == (int)MOVE.IDLE); } }
	public bool IsRolling{get { return (moveStatus == (int)MOVE.ROLLING); } }
	public bool IsHoldOn{get { return (moveStatus == (int)MOVE.HOLDON); } }

	/// <summary>
	/// Rolling and reviving lock out touch input and state selection until Collide returns the
	/// character to IDLE.
	/// </summary>
	public bool canMove{ get { return (moveStatus != (int)MOVE.ROLLING) 
										&& (moveStatus != (int)MOVE.REVIVING); } }
	//プロパティ定義
	public short NetworkData {
		set { networkData = value; }
		get { return networkData; }
	}

	public int MoveStatus {
		set { moveStatus = value; }
		get { return moveStatus; }
	}

	public float ActualSpeed {
		get { return _currentSpeed; }
	}
	
	/// <summary>
	/// networkData layout: bits 0–2 move state, bits 3–4 collision class, bits 5–8 rounded speed;
	/// RUN (2), class 2 and speed 3 pack to 2 + 16 + 96 = 114.
	/// </summary>
	private int GetNetworkData(int id)
	{
		int val = 0;
		switch(id)
		{
		case 0: val = networkData & 0x07;
			break;
		case 1: val = (networkData >>  3) & 3;
			break;
		case 2: val = (networkData >>  5) & 0xf;
			break;
		}
		return val;
	}
	
	private void SetNetworkData(int id, int data)
	{
		switch(id)
		{
		case 0: 
			// Each mask clears only its field (and bit 15) before ORing; data is not masked, so
			// callers keep it within 0–7, 0–3 and 0–15 respectively.
			networkData &= 0x7FF8;
			networkData |= (short)(data);
			break;
		case 1: networkData &= 0x7FE7;
			networkData |= (short)(data << 3);
			break;
		case 2: networkData &= 0x7C1F;
			networkData |= (short)(data << 5);
			break;
		}
	}
	
	//イベント定義
	void Start()
	{ 
		gameManager = SingletonBehaviour<GameManager>.Instance;
		gameMain = GameObject.Find("_Scripts").GetComponent<GameMain>();
		characterManager = GetComponent<ManageCharacter>();

		smoke =  transform.FindChild("_Smoke").gameObject.GetComponent<ParticleEmitter>();
		holdonEffect =  transform.FindChild("_HoldOnEffect").gameObject.GetComponent<ParticleEmitter>();
		sparkle = sparkleObject.GetComponent<ParticleEmitter>();

		if (photonView.isMine) {
			destController = Instantiate(destObject, Vector3.zero, Quaternion.identity).GetComponent<ControlDestination>();
			lockon = Instantiate(lockonObject, Vector3.zero, Quaternion.identity).GetComponent<LockOnManager>();
		}
		
		animator = GetComponent<Animator>();                
		controller = GetComponent<CharacterController>();
		tpanel = gameManager.GetComponent<TouchPanel>();
	
		animator.applyRootMotion = false;
		
		setCharParams();
	}
	
	void Update()
	{
		if (!photonView.isMine) {
			moveStatus = GetNetworkData(0);

			// Each received collision class becomes a representative CollidePower on the far side
			// of the animator thresholds: 14 for a collision, 4 for confusion, 1 for neither.
			switch (GetNetworkData(1))
			{
				case 0: CollidePower = 0f;
						break;
				case 1: CollidePower = 14f;
						break;
				case 2: CollidePower = 4f;
						break;
				case 3: CollidePower = 1f;
						break;
			}
			_currentSpeed = GetNetworkData(2);
		
			// Outside play, remote copies skip the particle effects as well.
			if(!gameMain.IsInPlaying)
				return;
		} else {
			SetNetworkData(0, moveStatus);
			
			if (CollidePower > 4f)
				SetNetworkData(1, 1);
			else if (CollidePower > 1f)
				SetNetworkData(1, 2);
			else if (CollidePower > 0)
				SetNetworkData(1, 3);
			else
				SetNetworkData(1, 0);
			
			SetNetworkData(2, Mathf.RoundToInt(_currentSpeed));
			
			if(!gameMain.IsInPlaying) //ゲーム プレイ中以外、強制的に0
			{
				// Clearing both flags means a touch held across the start of play must be released
				// once before it can pick a destination.
				readyToStart = false;
				isDestination = false;
				return;
			}
			
			// A destination is taken when the touch ends, not when it begins, and only if a
			// touch-free frame came first and the drag stayed within TouchClearance.
			if (canMove) {
				if(tpanel.isTouched())
				{
					if(readyToStart){
						isDestination = true;
					}
				}
				else
				{
					readyToStart = true;
					
					if(isDestination){
						isDestination = false;
						
						if(tpanel.getTouchDistance() <= TouchClearance){
							Vector3 to = Vector3.zero;
							chaseObject = tpanel.getTouchPosition3D(out to);
							
							if( to.sqrMagnitude > 0){  // Suppression of [ noise ]
								destController.SetDestination(to);
							}
						}
					}
				}
			}

			// Order matters: Collide counts down and may set IDLE or REVIVING, setMoveStatus then
			// picks a state only if movement is allowed, and Moving applies it.
			Collide();
			setMoveStatus();
			Moving();
		}
		Smoking();
		Sparkling();
	}
	
	// development (beg)
	void FixedUpdate()
	{
		// Animator parameters are only pushed during play; FixedUpdate can run several times or
		// not at all per frame.
		if(!gameMain.IsInPlaying)
			return;
	
		animator.SetInteger("Move", moveStatus);
		animator.SetBool("Collide", CollidePower > 4f);
		animator.SetBool("Confusion", CollidePower > 1);
		animator.SetBool("HoldOn", IsHoldOn);
	}
	// development (end)
	
	void Collide()
	{
		// CollidePower works as a countdown in seconds: above 4 the character keeps rolling, from
		// 4 down to 0 it revives, and at 0 it returns to IDLE.
		if(CollidePower > 0.0f)
		{
			CollidePower -= Time.deltaTime;
			
			if(CollidePower <= 0.0f)
			{
				CollidePower = 0.0f;
				moveStatus = (int)MOVE.IDLE;
			}else if(CollidePower <= 4f){
				moveStatus = (int)MOVE.REVIVING;
			}
		}
	}
	
	private void setCharParams()
	{
		// The character's Speed stat is scaled by 0.05: a stat of 20 gives walk 0.36, run 1 and
		// dash 2.
		int character = GetComponent<ManageCharacter>().MyCharIndex; 
		
		int speed = SingletonBehaviour<CharacterContainer>.Instance.GetCharacterInfo(character).Speed;
		
		walkSpeed = WalkSpeedSeed * speed * 0.05f;
		runSpeed = RunSpeedSeed * speed * 0.05f;
		dashSpeed = DashSpeedSeed * speed * 0.05f;
	}

	void Smoking()
	{
		switch(moveStatus)
		{
		case (int)MOVE.RUN:
			smoke.minSize = 1.0f;
			smoke.maxSize = 1.0f;
			smoke.maxEmission = 10.0f;
			holdonEffect.maxEmission = 0.0f;
			break;
		case (int)MOVE.DASH:
			smoke.minSize = 2.0f;
			smoke.maxSize = 2.0f;
			smoke.maxEmission = 20.0f;
			holdonEffect.maxEmission = 0.0f;
			break;
		case (int)MOVE.ROLLING:
			smoke.minSize = 3.0f;
			smoke.maxSize = 3.0f;
			smoke.maxEmission = 30.0f;
			holdonEffect.maxEmission = 0.0f;
			break;
		case (int)MOVE.HOLDON:
			smoke.maxEmission = 0.0f;
			holdonEffect.maxEmission = 20.0f;
			break;
		default:
			smoke.maxEmission = 0.0f;
			holdonEffect.maxEmission = 0.0f;
			break;
		}
	}

	void Sparkling()
	{
		if (moveStatus == (int)MOVE.REVIVING){
			sparkle.maxEmission = 10.0f;
		}else{
			sparkle.maxEmission = 0;
		}
	}

	private void setMoveStatus ()
	{
		if(!canMove)
			return;

		// The state resets to IDLE each frame and is only raised while a destination is active.
		moveStatus = (int)MOVE.IDLE;
		
		if(destController.isDestination)
		{
			if(chaseObject){
				destController.UpdateDestination(chaseObject.transform.position);
				lockon.SetLockOn(chaseObject);
			}else{
				lockon.ResetLockOn();
			}
			
			//HighSpeed Mode
			if(Rushing){
				moveStatus = (int)MOVE.DASH;
			}else{
				moveStatus = (int)MOVE.RUN;
			}
				
		
			// Health below 10 forces walking even when rushing.
			if(characterManager.CurrentHealth < 10){
				moveStatus = (int)MOVE.WALK;
			}
				
			Vector3 distance = destController.Destination - transform.position;
			float distanceSqr = distance.sqrMagnitude;
			
			// With no chase target, the character slows to a walk within about 1.95 units unless
			// dashing, or when the target is 30 degrees or more off its heading, and stops within
			// 0.5 units; with a chase target only the angle applies.
			if(!chaseObject){
				if((!IsDash && distanceSqr <= BrakeArea) 
					|| Vector3.Angle(distance, transform.forward) >= 30)
				{
					moveStatus = (int)MOVE.WALK;
						
					if(distanceSqr <= StopArea){
						StopMoving();
					}
				}
			}else{
				if(Vector3.Angle(distance, transform.forward) >= 30)
				{
					moveStatus = (int)MOVE.WALK;
						
					if(distanceSqr <= StopArea){
						StopMoving();
					}
				}
			}
		}
		
		// Holding is checked last, so it overrides every other state.
		if(Holding){
			moveStatus = (int)MOVE.HOLDON;
		}
	}
	
	private void Moving()
	{
		// moveSpeed is the rate at which actual speed blends toward wantedSpeed, and rotateSpeed
		// is the turn blend rate.
		float moveSpeed = 10.0f;
		float rotateSpeed = 0.0f;
		float wantedSpeed = 0;
		
		Vector3 charDir = transform.forward;
		
		Vector3 distance = destController.Destination - transform.position;
		
		if(moveStatus == (int)MOVE.ROLLING)
		{
			moveSpeed = 20f;
			rotateSpeed = 10.0f;
			wantedSpeed = 5.0f;
			
			charDir = collideDirection;
			
			// While rolling, the body faces against the push direction but moves along it.
			distance = -charDir;
			
		}else if(moveStatus == (int)MOVE.WALK)
		{
			moveSpeed = 2.0f;
			rotateSpeed = 8;
			wantedSpeed = walkSpeed;
		}else if(moveStatus == (int)MOVE.RUN)
		{
			moveSpeed = 3.0f;
			rotateSpeed = 5.0f;
			wantedSpeed = runSpeed;
		}else if(moveStatus == (int)MOVE.DASH)
		{
			moveSpeed = 5.0f;
			rotateSpeed = 6.0f;
			wantedSpeed = dashSpeed;
		}else if(moveStatus == (int)MOVE.HOLDON){
			moveSpeed = 2.0f;
			charDir =  collideDirection;
		}
		
		// Y is dropped so the character only turns about the vertical axis.
		Quaternion wantedRotation = Quaternion.LookRotation(new Vector3(distance.x,0,distance.z));
		transform.rotation = Quaternion.Lerp(transform.rotation, wantedRotation, rotateSpeed * Time.deltaTime);
		
		_currentSpeed = Mathf.Lerp(_currentSpeed, wantedSpeed, moveSpeed * Time.deltaTime);

		controller.SimpleMove(charDir * _currentSpeed);
	}
	
	public void StopMoving()
	{
		// Only the owner created destController and lockon, so remote copies only reset their
		// state.
		if(photonView.isMine)
		{
			destController.ResetDestination();
			lockon.ResetLockOn();
		}
		
		moveStatus = (int)MOVE.IDLE;
	}

	public void CallStartRolling(Vector3 collidePowerVector, PhotonTargets targets)
	{
		photonView.RPC<Vector3>(StartRolling, collidePowerVector, targets);
	}
	
	[PunRPC]
	private void StartRolling(Vector3 collidePowerVector)
	{
		// A push vector of length 100 gives 7: about 3 seconds rolling, then 4 seconds reviving.
		CollidePower = collidePowerVector.magnitude * 0.03f + 4f;
		
		collideDirection = collidePowerVector.normalized;

		Debug.Log("*********** StartRolling **************************");
		Debug.Log( ">> myname=" + gameObject.name);
		Debug.Log( ">> CollidePower=" + CollidePower);
		Debug.Log( ">> collideDirection=" + collideDirection);
		Debug.Log("------------------");
		
		// StopMoving sets IDLE, so ROLLING must be assigned after it.
		StopMoving();
		moveStatus = (int)MOVE.ROLLING;
	}


	public void CallStartHoldon(Vector3 collidePowerVector, PhotonTargets targets)
	{
		photonView.RPC<Vector3>(StartHoldon, collidePowerVector, targets);
	}
	
	[PunRPC]
	private void StartHoldon(Vector3 collidePowerVector)
	{
		// A push of length 50 starts the slide at speed 5, which Moving then decays.
		_currentSpeed = collidePowerVector.magnitude * 0.1f;
		collideDirection = collidePowerVector.normalized;

       	controller.SimpleMove(collideDirection * _currentSpeed);

		Debug.Log("************* StartHoldon ***********************");
		Debug.Log(">> myname=" + gameObject.name);
		Debug.Log(">> InitialSpeed="+_currentSpeed);
		Debug.Log(">> collideDirection=" + collideDirection);
		Debug.Log("------------------");
	}
}
