/*
 * Runs the game scene. On initialization it hooks the network gem events and sets up how
 * characters spawn. In Start it creates the local characters, fetches the shared game context to
 * assign both gems' owners, and starts a once-per-second NPC count check on the master client. Gem
 * transfers move a random gem between owners looked up by GemOwnerId, then raise GemTransfered for
 * listeners. A gem completion hides the room, shows the result, then reopens the room and loads
 * the Connecting scene; IsCompleted halts NPC adjustment and the editor shortcut, and the backed
 * flag lets leaving happen once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix;
using Obtanix.Photon;
using Obtanix.Photon.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲームメイン用のシーンコンポーネント
    /// </summary>
    public class GameMainScene : SingletonBehaviour<GameMainScene>
    {
        /// <summary>
        /// 起動時にすべてのメンバが生成されるか
        /// </summary>
        [SerializeField]
        bool createAll;

        /// <summary>
        /// プレイヤー以外に生成するキャラクターの最大レベル
        /// </summary>
        [SerializeField, Range(1, 5)]
        int createNpcLevel = 1;

        /// <summary>
        /// 終了しないモード (デバッグ用)
        /// </summary>
        [SerializeField]
        bool endless;

        /// <summary>
        /// プレイヤーのレベル
        /// </summary>
        [SerializeField, Range(0, 5)]
        int playerSpeciesId = 1;

        /// <summary>
        /// デバッグモード
        /// </summary>
        [SerializeField]
        bool isDebug;

        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField]
        Button backButton;

        /// <summary>
        /// 結果の表示
        /// </summary>
        [SerializeField]
        ResultView resultView;

        /// <summary>
        /// 宝石交換の通知
        /// </summary>
        public readonly GameEvent GemTransfered = new GameEvent();

        /// <summary>
        /// 初期化完了
        /// </summary>
        readonly ISubject<Unit> _initialized = new ReplaySubject<Unit>();

        /// <summary>
        /// 初期化されたか
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// 終了したか
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// 初期化されたことを通知
        /// </summary>
        public IObservable<Unit> Initialized { get { return _initialized.AsObservable(); } }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialize()
        {
            // Without a GameManager the scene was opened directly, so it reroutes to a bootstrap
            // scene and skips all setup below, Start and Update too.
            if (!GameManager.HasInstance)
            {
                // With isDebug set the fallback scene is Connecting, otherwise Initialize.
                if (isDebug)
                {
                    SceneManager.LoadScene("Connecting");
                }
                else
                {
                    SceneManager.LoadScene("Initialize");
                }
                enabled = false;
                return;
            }

            if (isDebug)
            {
                // In debug mode the inspector's playerSpeciesId replaces the species held by
                // GameManager, wrapped as a SpeciesId.
                GameManager.Instance.CurrentSpeciesId = new SpeciesId(playerSpeciesId);
            }

            Debug.Log("###GameMainScene OnInitialize");

            // Gem completion and gem transfer reach this scene through these two RpcEventManager
            // streams; the only other caller is the editor F-key shortcut, which calls
            // OnGemCompleted directly.
            RpcEventManager.Instance.GemCompleted.Subscribe(OnGemCompleted);
            RpcEventManager.Instance.GemTransfered.Subscribe(OnGemTransfered);

            // CharacterManager gets two callbacks: where to place a character of a given team, and
            // how to get a team id. The team id is requested from the shared global state by
            // sending this client's Photon player ID, and the int is read from the reply.
            CharacterManager.Instance.InitializeWithArgument(
                new CharacterManagerArgs(
                    characterInitialPositionProvider: teamId =>
                    {
                        TeamBase teamBase = GemManager.Instance.GetTeamBase(teamId);
                        // Spawns within a 2-unit circle around the team base on the ground (XZ) plane, lifted 1.2 up.
                        var scatter = UnityEngine.Random.insideUnitCircle * 2.0f;
                        return teamBase.transform.position + new Vector3(scatter.x, 0f, scatter.y) +
                               Vector3.up * 1.2f;
                    },
                    teamIdProvider: () =>
                        GlobalStateManager.Instance.NextTeamIdRequest.Send(new SerializableValue<int>(PhotonNetwork.player.ID))
                            .Select(x => x.Value)
                )
            );

            // 戻るボタンをクリックした際の処理
            backButton.onClick.AddListener(() =>
            {
                // An interstitial ad is requested before leaving; Back then disconnects because
                // its parameter defaults to true.
                AdUtility.ShowInterstitial();
                Back();
            });
        }

        void Start()
        {
            Debug.Log("###GameMainScene Start");

            // The banner ad is hidden for the game scene.
            AdUtility.SetBannerVisible(false);

            // 必要なキャラクターを生成 : 全てのキャラクター生成が終わったらゲームコンテキストを取得して初期化
            CreateCharacters().Subscribe(_ =>
            {
                // The game context is requested only after every required character exists, so
                // InitializeWithContext can find gem owners among the created characters; NPC
                // adjustment also waits until this point.
                GlobalStateManager.Instance.CurrentGameContextRequest.Send(PUNUnit.Default)
                    .Subscribe(InitializeWithContext);

                BeginAutoNpcAdjustment();
            });

            // Resumes dispatch of incoming Photon messages, which feed the RPC event streams
            // subscribed in OnInitialize.
            PhotonNetwork.isMessageQueueRunning = true;
        }

        /// <summary>
        /// プレイヤー以外のキャラ (NPC) の数を調整するシークエンスを開始する
        /// MasterClient しか実行されない
        /// </summary>
        void BeginAutoNpcAdjustment()
        {
            // Ticks every second, and AddTo(this) disposes the timer with this component. Ticks on
            // non-master clients and after completion are dropped, so one client adjusts NPCs and
            // stops when the game ends. If the master changes, the new master takes over on its
            // next tick.
            Observable.Interval(TimeSpan.FromSeconds(1.0))
                .Where(__ => PhotonProxy.IsMasterClient && !IsCompleted) // MasterClient かつゲーム終了前
                .Where(_ => CharacterManager.Instance.ShouldAdjustNpcCount())
                .Subscribe(__ => CharacterManager.Instance.AdjustNpcCount())
                .AddTo(this);
        }

        void Update()
        {
            // デバッグ用: Fキーで宝石の献上
            if (Application.isEditor && !IsCompleted && Input.GetKeyDown(KeyCode.F))
            {
                // Editor-only shortcut: simulates a completion scored by the local player for its
                // own team, calling the handler locally without any network event.
                OnGemCompleted(new GemCompleteEventArgs()
                {
                    ShooterOwnerId = CharacterManager.Instance.Player.GemOwnerId,
                    WinTeamId = CharacterManager.Instance.Player.TeamId,
                });
            }
        }

        /// <summary>
        /// 必要なキャラクターを生成
        /// </summary>
        /// <returns>すべてのキャラクター生成が終わると通知</returns>
        IObservable<Unit> CreateCharacters()
        {
            if (isDebug)
            {
                // Debug mode hands creation to DebugCharacterGenerationManager with createAll and
                // createNpcLevel (1 to 5); otherwise only the local player is created, with the
                // species and name held by GameManager.
                return DebugCharacterGenerationManager.DebugCreate(createAll, createNpcLevel);
            }
            else
            {
                // 自分のプレイヤーを生成
                var speciesId = GameManager.Instance.CurrentSpeciesId;
                var name = GameManager.Instance.PlayerInformation.PlayerName;
                return CharacterManager.Instance.CreatePlayer(speciesId, name);
            }
        }

        /// <summary>
        /// ゲームコンテキストから初期化する (宝石の所有者・・・）
        /// </summary>
        /// <param name="context">初期化情報</param>
        void InitializeWithContext(GameContext context)
        {
            // GameContext から適用
            var redGem = GemManager.Instance.GetGem(TeamId.Red);
            var blueGem = GemManager.Instance.GetGem(TeamId.Blue);

            var owners = GetGemOwners();

            // The context names owners by GemOwnerId; an id missing from the dictionary throws
            // KeyNotFoundException, so those owners must already exist as characters or bases.
            var redGemOwner = owners[context.RedGemOwnerId];
            var blueGemOwner = owners[context.BlueGemOwnerId];

            redGem.ChangeOwner(redGemOwner);
            blueGem.ChangeOwner(blueGemOwner);

            // 初期化完了
            GameSoundManager.Instance.PlayBGM(GameBgmId.Play, true);
            // IsInitialized is set before the notification so subscribers already see it true. The
            // ReplaySubject replays the single value and the completion to late subscribers, such
            // as GameStatusObserver in its Start.
            IsInitialized = true;
            _initialized.OnNext(Unit.Default);
            _initialized.OnCompleted();
        }

        /// <summary>
        /// ゲームの終了通知
        /// </summary>
        /// <param name="args">引数</param>
        void OnGemCompleted(GemCompleteEventArgs args)
        {
            // With both isDebug and endless set, completion is ignored and play goes on.
            if (isDebug && endless)
            {
                return;
            }

            // 終了したため、ルームを非表示に
            PhotonProxy.SetCurrentRoomVisibleAndOpen(false);


            Debug.Log("##EVENT## GemCompleted");

            // 所有者リストを取得
            var idToOwner = GetGemOwners();
            var player = CharacterManager.Instance.Player;
            // The shooter is looked up in a freshly built dictionary; isShooter compares it with
            // the local player so the result view knows whether this client scored.
            var shooter = idToOwner[args.ShooterOwnerId];
            var isShooter = shooter.Equals(player);
            

            // Only the master client destroys all networked objects, so this happens once for the
            // room.
            if (PhotonProxy.IsMasterClient)
            {
                PhotonNetwork.DestroyAll();
            }

            // Setting IsCompleted stops the NPC adjustment ticks and the editor F-key shortcut.
            IsCompleted = true;
            resultView.gameObject.SetActive(true);

            // 結果表示に続けて、ルームを再公開して接続シーンへ戻る
            Observable.FromCoroutine(() => resultView.Run(shooter.TeamId, isShooter))
                .Subscribe(_ =>
                           {
                               // After the result sequence ends, this player's buffered RPCs are
                               // removed and the room is made visible and open again. Automatic
                               // scene sync is turned off before the Connecting scene loads.
                               PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
                               PhotonProxy.SetCurrentRoomVisibleAndOpen(true);
                               PhotonNetwork.automaticallySyncScene = false;
                               SceneManager.LoadScene("Connecting");
                           });
        }

        /// <summary>
        /// 宝石の交換通知
        /// </summary>
        /// <param name="args">引数</param>
        void OnGemTransfered(GemTransferEventArgs args)
        {
            Debug.Log("##EVENT## GemTransfered " + args.Type);

            var idToOwner = GetGemOwners();
            // A carrier that has left is no longer listed; ReturnGem has already sent its gems
            // home, so nothing moves here then.
            IGemOwner ownerA, ownerB;
            idToOwner.TryGetValue(args.OwnerIdA, out ownerA);
            idToOwner.TryGetValue(args.OwnerIdB, out ownerB);

            IGemOwner giver = null;
            // If either owner was not found, the switch gets None and falls to default, so no gem
            // moves and giver stays null.
            switch (ownerA != null && ownerB != null ? args.Type : GemTransferType.None)
            {
                // A to B: one random gem held by A changes owner to B, then A is told which owner
                // took it; BToA mirrors this.
                case GemTransferType.AToB:
                    ownerA.GetRandomOwnGem().ChangeOwner(ownerB);
                    ownerA.OnOwnGemTransfered(ownerB);
                    giver = ownerA;
                    break;
                case GemTransferType.BToA:
                    ownerB.GetRandomOwnGem().ChangeOwner(ownerA);
                    ownerB.OnOwnGemTransfered(ownerA);
                    giver = ownerB;
                    break;
                default:
                    break;
            }

            // 相手チームの基地へ宝石が渡った時のSE
            if (giver != null && giver.IsTeamBase &&
                giver.TeamId != CharacterManager.Instance.Player.TeamId)
            {
                // Plays only when the giver is a base of a team other than the local player's,
                // that is, when a gem leaves the enemy base.
                GameSoundManager.Instance.PlaySE(GameSEId.GemGet);
            }

            // Raised after every transfer event, including one where nothing moved, so listeners
            // such as GameStatusObserver recompute.
            GemTransfered.Invoke();
        }

        /// <summary>
        /// 宝石の所有者リストを取得
        /// </summary>
        /// <returns>ゲームオブジェクト番号から所有者を取得できる辞書</returns>
        Dictionary<int, IGemOwner> GetGemOwners()
        {
            // Builds a new dictionary on each call from all current characters plus both team
            // bases, keyed by GemOwnerId, so a character that has left is absent. Two owners with
            // the same GemOwnerId make ToDictionary throw ArgumentException.
            var characters = CharacterContainer.Instance.Characters.Cast<IGemOwner>();
            var bases = new TeamBase[]
            {
                GemManager.Instance.BlueTeamBase,
                GemManager.Instance.RedTeamBase
            }.Cast<IGemOwner>();

            return characters.Concat(bases).ToDictionary(x => x.GemOwnerId);
        }

        /// <summary>
        /// 戻るボタンをクリックした際の処理
        /// </summary>
        public void Back(bool disconnect = true)
        {
            // The backed flag makes Back act once, whether it is reached from the button or from
            // resuming the app.
            if (backed)
            {
                return;
            }
            backed = true;

            // The resume path passes false because pausing has already disconnected.
            if (disconnect)
            {
                PUN.Disconnect();
            }

            // Debug mode returns to Connecting; normal play returns to character selection.
            if (isDebug)
            {
                SceneManager.LoadScene("Connecting");
            }
            else
            {
                SceneManager.LoadScene("SelectCharacter");
            }

            GameManager.Instance.SetBgm(true);
        }

        bool backed = false;


        void OnApplicationPause(bool isPause)
        {
            // Pauses in the editor are ignored. On a device, pausing disconnects from Photon.
            // Resuming leaves the scene through Back without a second disconnect, provided a
            // GameManager exists.
            if (!Application.isEditor)
            {
                // ポーズ状態へ遷移（ホーム 画面に戻った）
                // バックグラウンド状態へ遷移（別アプリ遷移、Android の場合でも）
                if (isPause)
                {
                    PUN.Disconnect();
                }
                // ポーズ解除（バック ボタン押下によりアプリ 復帰）
                // バックグラウンドから復帰
                else
                {
                    if (GameManager.HasInstance)
                    {
                        Back(false);
                    }
                }
            }
        }
    }
}
