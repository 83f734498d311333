/*
 * Turns commands into a state machine for the owning client. The flow is Idle → PreMove →
 * Walk/Run/Dash → PostMove → Idle, with HoldOn, and Rolling → Confusing → Idle after a knockdown.
 * Commands only set flags. On the owner, Update then runs UpdateState, the move controller and the
 * status in that order. Remote copies ease toward the pose read in OnPhotonSerializeView and take
 * their state from it. Nothing runs until Initialize creates the status.
 */
using UnityEngine;

namespace Fenroro.GameMain.CharacterComponent
{
    /// <summary>
    /// キャラクターの体。命令 (MoveTo, SetDestination, SetDash, SetHoldOn, Stop) から状態 (CharacterModelStateId) を進め、
    /// 地面の上を動かし、体力とホールド値を増減する。
    /// 持ち主のクライアントだけが動かし、位置と状態は OnPhotonSerializeView で他のクライアントのコピーへ送る
    /// (Character プレハブの PhotonView はこのコンポーネントを観測する)。
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class CharacterModel : MonoBehaviour, IPunObservable
    {
        /// <summary>
        /// 動き出す前に向きを変える時間 (秒)
        /// </summary>
        const float PreMoveTime = 0.1f;

        /// <summary>
        /// 止まりきるまでの時間 (秒)
        /// </summary>
        const float PostMoveTime = 0.2f;

        /// <summary>
        /// 宝石を奪われて転がる時間 (秒)。続いて Confusing で起き上がる。
        /// </summary>
        const float RollingTime = 1.0f;

        /// <summary>
        /// Seconds spent in Confusing after Rolling before returning to Idle. No command is acted
        /// on until then.
        /// </summary>
        const float ConfusingTime = 1.5f;

        /// <summary>
        /// Rolling slides away from the thief at this speed (m/s), slowing to 0 at its end.
        /// </summary>
        const float RollingSpeed = 4f;

        /// <summary>
        /// 目的地に着いたとみなす水平距離 (m)
        /// </summary>
        const float StopDistance = 0.3f;

        /// <summary>
        /// 向きを変える速さ (度/秒)
        /// </summary>
        const float TurnSpeed = 540f;

        /// <summary>
        /// 進む向きとの差がこれ以上の間は、曲がるために歩く (度)
        /// </summary>
        const float TurnWalkAngle = 60f;

        /// <summary>
        /// Multipliers on runSpeed. For example, a runSpeed of 5 gives a walk of 2 m/s and a dash
        /// of 10 m/s.
        /// </summary>
        const float WalkSpeedRate = 0.4f;
        const float DashSpeedRate = 2f;

        /// <summary>
        /// A remote copy closes this share of the gap to the received pose per second.
        /// </summary>
        const float RemoteFollowSpeed = 10f;

        PhotonView view;
        CharacterMoveController controller;
        CharacterStatus status;
        CharacterModelStateId state;
        /// <summary>
        /// Reset to 0 by every ChangeState, but advanced only on the owner in UpdateState.
        /// </summary>
        float stateTime;
        float runSpeed;

        Vector3 destination;
        bool hasDestination;
        /// <summary>
        /// Set by MoveTo and cleared once UpdateState passes the arrival check, so a fresh MoveTo
        /// is never treated as already arrived.
        /// </summary>
        bool moveRequested;
        bool dashRequested;
        bool holdOnRequested;
        Vector3 rollDirection;

        /// <summary>
        /// False until the first stream read, so a remote copy holds its spawn pose until then.
        /// </summary>
        bool hasRemotePose;
        Vector3 remotePosition;
        Quaternion remoteRotation;

        /// <summary>
        /// 状態が変わった (変わる前, 変わった後)。他のクライアントのコピーでは受け取った状態で起きる。
        /// </summary>
        public GameEvent<CharacterModelStateId, CharacterModelStateId> StateChanged { get; private set; }

        public CharacterModelStateId State
        {
            get { return state; }
        }

        /// <summary>
        /// 体力とホールド値。持ち主のクライアントでだけ増減する。Initialize までは null。
        /// </summary>
        public ICharacterStatus Status
        {
            get { return status; }
        }

        void Awake()
        {
            view = GetComponent<PhotonView>();
            controller = new CharacterMoveController(transform);
            // Created in Awake, so subscribers can attach before Initialize.
            StateChanged = new GameEvent<CharacterModelStateId, CharacterModelStateId>();
        }

        /// <summary>
        /// 種族の能力と見た目で初期化する。Character が全クライアントで呼ぶ。
        /// </summary>
        internal void Initialize(SpeciesVo species, GameObject bodyPrefab, string bodyName)
        {
            var setting = GameMainSetting.Instance.Character;
            // With MoveSpeed 100: Speed 0 runs at 2 m/s, Speed 50 at 5 m/s, Speed 100 at 8 m/s.
            runSpeed = setting.MoveSpeed * 0.01f * (2f + species.Speed * 0.06f);
            status = new CharacterStatus(species, setting);

            if (bodyPrefab != null)
            {
                var body = Instantiate(bodyPrefab, transform.position, transform.rotation);
                body.name = bodyName;
                // The body spawns at this object's pose and keeps it when parented
                // (worldPositionStays true).
                body.transform.SetParent(transform, true);
            }

            if (view.isMine)
            {
                // 出現位置 (陣地の少し上) から地面に降ろす
                controller.Move(Vector3.zero);
            }
        }

        /// <summary>
        /// 目的地へ向かって動き出す。動いている間は目的地だけを変える。
        /// </summary>
        public void MoveTo(Vector3 position)
        {
            destination = position;
            hasDestination = true;
            // Without moveRequested, a MoveTo within StopDistance would count as arrived on the
            // next frame.
            moveRequested = true;
        }

        /// <summary>
        /// 目的地を変える (追いかける相手の位置など)。止まっているときは動き出さない。
        /// </summary>
        public void SetDestination(Vector3 position)
        {
            // hasDestination is left unchanged, so after Stop or arrival this has no effect until
            // the next MoveTo.
            destination = position;
        }

        /// <summary>
        /// 移動をダッシュにする。体力があるときだけダッシュする。
        /// </summary>
        public void SetDash(bool value)
        {
            // Read only when GetMoveType next picks a moving state; zero health forces a walk
            // anyway.
            dashRequested = value;
        }

        /// <summary>
        /// その場で踏ん張る (ホールド)。ホールド値が尽きると解除され、もう一度 true にするまでホールドしない。
        /// </summary>
        public void SetHoldOn(bool value)
        {
            // If hold power is 0 when UpdateState sees this flag, the flag is cleared.
            holdOnRequested = value;
        }

        public void Stop()
        {
            hasDestination = false;
            // The destination value stays set. A moving state turns into PostMove on the next
            // frame.
            moveRequested = false;
        }

        /// <summary>
        /// 宝石を奪われて、direction の向きへ転がる。持ち主のクライアントで呼ぶ。
        /// </summary>
        internal void KnockDown(Vector3 direction)
        {
            direction.y = 0f;
            // If the thief stands at the same spot, the character rolls backwards.
            rollDirection = direction.sqrMagnitude > 0f ? direction.normalized : -transform.forward;
            hasDestination = false;
            moveRequested = false;
            // Clearing the hold flag keeps a hold from resuming after Confusing ends.
            holdOnRequested = false;
            ChangeState(CharacterModelStateId.Rolling);
        }

        void Update()
        {
            // Before Initialize, neither the owner logic nor the remote following runs.
            if (status == null)
            {
                return;
            }

            if (!view.isMine)
            {
                FollowRemotePose();
                return;
            }

            var deltaTime = Time.deltaTime;
            // The order matters. UpdateState sets this frame's speed, destination and auto-move,
            // then the controller moves, then the status changes by the state just chosen.
            UpdateState(deltaTime);
            controller.Update(deltaTime);
            status.Update(state, deltaTime);
        }

        void UpdateState(float deltaTime)
        {
            stateTime += deltaTime;
            // Cleared every frame and set again only by the final movement branch, so every other
            // state stops the controller's own travel.
            controller.AutoMoveToDestination = false;

            if (state == CharacterModelStateId.Rolling)
            {
                if (stateTime >= RollingTime)
                {
                    ChangeState(CharacterModelStateId.Confusing);
                }
                else
                {
                    // Speed falls linearly from 4 m/s. At stateTime 0.25 it is 3 m/s, and the
                    // whole roll covers about 2 m.
                    controller.Move(rollDirection * (RollingSpeed * (1f - stateTime / RollingTime) * deltaTime));
                }
                return;
            }

            if (state == CharacterModelStateId.Confusing)
            {
                if (stateTime >= ConfusingTime)
                {
                    ChangeState(CharacterModelStateId.Idle);
                }
                return;
            }

            // Checked before the destination, so a hold overrides movement but keeps the
            // destination for afterwards. Rolling and Confusing return earlier, so a hold cannot
            // interrupt them.
            if (holdOnRequested)
            {
                if (status.HoldOnPower > 0f)
                {
                    ChangeState(CharacterModelStateId.HoldOn);
                    return;
                }
                // Power is exhausted, so another SetHoldOn(true) is needed before holding again.
                holdOnRequested = false;
            }

            if (!hasDestination)
            {
                // A hold that ends with no destination goes straight to Idle.
                if (state == CharacterModelStateId.HoldOn)
                {
                    ChangeState(CharacterModelStateId.Idle);
                }
                else if (state == CharacterModelStateId.PostMove)
                {
                    if (stateTime >= PostMoveTime)
                    {
                        ChangeState(CharacterModelStateId.Idle);
                    }
                }
                else if (state.IsMoving())
                {
                    ChangeState(CharacterModelStateId.PostMove);
                }
                return;
            }

            var offset = destination - transform.position;
            offset.y = 0f;
            // A MoveTo since the last frame never counts as arriving: the stick sets a point just
            // ahead every frame and must keep the character going.
            if (!moveRequested && offset.magnitude <= StopDistance)
            {
                // For example, a destination 0.25 m away on a frame with no new MoveTo ends the
                // move here.
                hasDestination = false;
                ChangeState(CharacterModelStateId.PostMove);
                return;
            }
            moveRequested = false;

            Turn(offset, deltaTime);

            if (state == CharacterModelStateId.Idle || state == CharacterModelStateId.HoldOn)
            {
                // Starting from Idle or HoldOn only turns on this frame. Movement begins after
                // PreMoveTime.
                ChangeState(CharacterModelStateId.PreMove);
                return;
            }
            if (state == CharacterModelStateId.PreMove && stateTime < PreMoveTime)
            {
                return;
            }

            // For example, a 90° turn walks at 0.4 × runSpeed until the angle is under 60°, then
            // runs or dashes.
            var moveType = GetMoveType(Vector3.Angle(transform.forward, offset));
            ChangeState(ToStateId(moveType));
            controller.Speed = GetSpeed(moveType);
            controller.SetDestination(destination);
            controller.AutoMoveToDestination = true;
        }

        CharacterMoveType GetMoveType(float turnAngle)
        {
            // 体力が尽きたら歩くことしかできない (走り・ダッシュで体力を使うため)
            if (status.Health <= 0f || turnAngle >= TurnWalkAngle)
            {
                return CharacterMoveType.Walk;
            }
            return dashRequested ? CharacterMoveType.Dash : CharacterMoveType.Run;
        }

        float GetSpeed(CharacterMoveType moveType)
        {
            switch (moveType)
            {
                case CharacterMoveType.Walk:
                    return runSpeed * WalkSpeedRate;
                case CharacterMoveType.Run:
                    return runSpeed;
                case CharacterMoveType.Dash:
                    return runSpeed * DashSpeedRate;
                default:
                    return 0f;
            }
        }

        static CharacterModelStateId ToStateId(CharacterMoveType moveType)
        {
            switch (moveType)
            {
                case CharacterMoveType.Walk:
                    return CharacterModelStateId.Walk;
                case CharacterMoveType.Run:
                    return CharacterModelStateId.Run;
                case CharacterMoveType.Dash:
                    return CharacterModelStateId.Dash;
                default:
                    return CharacterModelStateId.Idle;
            }
        }

        void Turn(Vector3 direction, float deltaTime)
        {
            // LookRotation needs a nonzero direction, so tiny offsets keep the current facing.
            if (direction.sqrMagnitude < 0.0001f)
            {
                return;
            }
            var wanted = Quaternion.LookRotation(direction);
            // 540°/s is at most 9° per frame at 60 fps.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, wanted, TurnSpeed * deltaTime);
        }

        void ChangeState(CharacterModelStateId newState)
        {
            // Re-entering the same state raises no event and does not reset stateTime, so a long
            // Run keeps counting.
            if (state == newState)
            {
                return;
            }
            var old = state;
            state = newState;
            stateTime = 0f;
            StateChanged.Invoke(old, newState);
        }

        void FollowRemotePose()
        {
            if (!hasRemotePose)
            {
                return;
            }
            // At 60 fps, t ≈ 0.167, so about a sixth of the gap closes each frame. A frame of 0.1
            // s or longer snaps straight to the received pose.
            var t = Mathf.Clamp01(RemoteFollowSpeed * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position, remotePosition, t);
            transform.rotation = Quaternion.Lerp(transform.rotation, remoteRotation, t);
        }

        /// <summary>
        /// 位置、向き、状態の順に送受信する。盗めるかどうかはマスターが受け取った状態で判定する。
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                // The write order must match the read order below: position, rotation, state.
                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
                stream.SendNext((int)state);
            }
            else
            {
                remotePosition = (Vector3)stream.ReceiveNext();
                remoteRotation = (Quaternion)stream.ReceiveNext();
                hasRemotePose = true;
                // On copies this raises StateChanged and resets stateTime, which is never advanced
                // there because Update returns early.
                ChangeState((CharacterModelStateId)(int)stream.ReceiveNext());
            }
        }
    }
}
