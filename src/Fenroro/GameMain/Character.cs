using System;
using Fenroro.GameMain.CharacterAIUtilities;
using Fenroro.GameMain.CharacterComponent;
using Obtanix;
using Obtanix.Photon;
using UniRx;
using UnityEngine;

namespace Fenroro.GameMain
{
    /// <summary>
    /// プレイヤーと NPC のキャラクター (Character プレハブのコンポーネント)。
    /// Initialize の情報はバッファ付き RPC で全クライアントのコピーへ届き、届いたクライアントごとに
    /// CharacterContainer へ自分を登録する。NPC の AI は持ち主のクライアントだけで動く。
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    [RequireComponent(typeof(CharacterModel))]
    public class Character : MonoBehaviour, IGemOwner, IPUNObject
    {
        /// <summary>
        /// 名前ラベルを出す足元からの高さ
        /// </summary>
        [SerializeField]
        float nameLabelHeight = 2.2f;

        /// <summary>
        /// 運んでいる 1 個目の宝石の足元からの高さ
        /// </summary>
        [SerializeField]
        float gemHeight = 3.0f;

        /// <summary>
        /// 2 個目の宝石は 1 個目のこれだけ上
        /// </summary>
        [SerializeField]
        float gemSpacing = 1.0f;

        PhotonView view;
        CharacterModel model;
        CharacterAI ai;
        ISubject<Unit> initialized;
        bool initializeSent;
        int aiLevel;

        /// <summary>
        /// 宝石の所有者 ID。PhotonView の viewID なので、どのクライアントでも同じ。
        /// </summary>
        public int GemOwnerId
        {
            get { return view.viewID; }
        }

        /// <summary>
        /// CharacterContainer のキー。GemOwnerId と同じ値。
        /// </summary>
        public int CharacterId
        {
            get { return view.viewID; }
        }

        public TeamId TeamId { get; private set; }

        public bool IsTeamBase
        {
            get { return false; }
        }

        public Gem Gem1 { get; set; }

        public Gem Gem2 { get; set; }

        public Vector3 GemPosition1
        {
            get { return transform.position + Vector3.up * gemHeight; }
        }

        public Vector3 GemPosition2
        {
            get { return GemPosition1 + Vector3.up * gemSpacing; }
        }

        /// <summary>
        /// 頭上の名前ラベルの位置
        /// </summary>
        public Vector3 NameLabelPosition
        {
            get { return transform.position + Vector3.up * nameLabelHeight; }
        }

        public string PlayerName { get; private set; }

        public SpeciesId SpeciesId { get; private set; }

        /// <summary>
        /// AI レベルが 1 以上なら NPC
        /// </summary>
        public bool IsNpc
        {
            get { return aiLevel > 0; }
        }

        /// <summary>
        /// このクライアントが動かすキャラクターか (NPC はマスタークライアントのもの)
        /// </summary>
        public bool IsMine
        {
            get { return view.isMine; }
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// 初期化されて CharacterContainer に登録されたら 1 回通知して完了する。後から購読しても届く。
        /// </summary>
        public IObservable<Unit> Initialized
        {
            get { return initialized.AsObservable(); }
        }

        public CharacterModel Model
        {
            get { return model; }
        }

        /// <summary>
        /// 状態が変わった (変わる前, 変わった後)
        /// </summary>
        public GameEvent<CharacterModelStateId, CharacterModelStateId> StateChanged
        {
            get { return model.StateChanged; }
        }

        public ICharacterStatus Status
        {
            get { return model.Status; }
        }

        void Awake()
        {
            view = GetComponent<PhotonView>();
            model = GetComponent<CharacterModel>();
            initialized = new ReplaySubject<Unit>();
        }

        /// <summary>
        /// 種族・名前・チーム・AI レベルを全クライアントのコピーへ送って初期化する。持ち主のクライアントで 1 回だけ呼ぶ。
        /// </summary>
        /// <returns>このクライアントで初期化と登録が終わると通知して完了する</returns>
        public IObservable<Unit> Initialize(CharacterInitializeArg arg)
        {
            if (initializeSent)
            {
                throw new InvalidOperationException("キャラクターは既に初期化されています。");
            }
            initializeSent = true;

            // Buffered, so players who join the room later also build this character.
            view.RPC<int, string, int, int>(
                OnInitializeReceived,
                arg.SpeciesId.Value,
                arg.Name,
                (int)arg.TeamId,
                arg.AILevel,
                PhotonTargets.AllBuffered);

            return Initialized;
        }

        [PunRPC]
        void OnInitializeReceived(int speciesId, string playerName, int teamId, int aiLevel)
        {
            SpeciesId = new SpeciesId(speciesId);
            PlayerName = playerName;
            TeamId = (TeamId)teamId;
            this.aiLevel = aiLevel;

            var species = SpeciesContainer.Instance;
            model.Initialize(species.GetSpeciesVo(SpeciesId), species.GetPrefab(SpeciesId), playerName);

            // Registration requires IsInitialized; the Initialized subscribers then already find
            // this character in the container.
            IsInitialized = true;
            CharacterContainer.Instance.RegisterCharacter(this);

            initialized.OnNext(Unit.Default);
            initialized.OnCompleted();
        }

        void Update()
        {
            // The AI is made where the NPC is owned, also after the master client changes.
            if (!IsInitialized || !IsNpc || !IsMine)
            {
                return;
            }

            if (ai == null)
            {
                ai = new CharacterAI(this, aiLevel);
            }
            ai.Update(Time.deltaTime);
        }

        /// <summary>
        /// from が攻撃中 (ダッシュ) の敵キャラクターで、自分が弱い状態 (立ち止まり、歩き、走り) のときだけ奪われる。
        /// ホールド中、転倒中、ダッシュ中は奪われない。
        /// </summary>
        public bool IsStealable(IGemOwner from)
        {
            var attacker = from as Character;
            if (attacker == null || attacker.TeamId == TeamId)
            {
                return false;
            }
            return model.State.IsWeak() && attacker.Model.State.IsAttacking();
        }

        /// <summary>
        /// 宝石が自分から離れた。敵に奪われたときは、奪った相手から離れる向きへ転がる。自陣への受け渡しでは何もしない。
        /// </summary>
        public void OnOwnGemTransfered(IGemOwner to)
        {
            if (to.IsTeamBase || !IsMine)
            {
                return;
            }
            model.KnockDown(transform.position - to.transform.position);
        }
    }
}
