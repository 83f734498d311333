/*
 * Spawns one gem per team at that team's base when the scene initializes. On the master client, it
 * also decides what happens when two gem owners touch. Scramble lets a call through only on the
 * master and only once per short interval, then asks the nested Scrambler for a ScrambleResult. If
 * a carrier brings a qualifying gem to its own base it raises Completed; for any other real move
 * it raises GemTransfered. The Scrambler only classifies the contact as a GemTransferType and
 * never moves gems itself, while ReturnGem hands a gem straight back to its team's base and
 * reports that through GemTransfered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Obtanix;
using Obtanix.Photon;
using UniRx;
using Obtanix.Photon.Serialization;

namespace Fenroro.GameMain
{
    // ゲーム開始時のジェムを決定する責任
    public class GemManager : SingletonBehaviour<GemManager>
    {
        [SerializeField]
        Gem blueGemPrefab;
        [SerializeField]
        Gem redGemPrefab;

        /// <summary>
        /// One gem per team, filled in OnInitialize; GetGem throws KeyNotFoundException for a team
        /// with no entry, including any call made before initialization.
        /// </summary>
        readonly Dictionary<TeamId, Gem> gems = new Dictionary<TeamId, Gem>();

        TeamBase blueTeamBase;
        public TeamBase BlueTeamBase { get { return blueTeamBase; } }

        TeamBase redTeamBase;
        public TeamBase RedTeamBase { get { return redTeamBase; } }

        /// <summary>
        /// Raised only by Scramble, when the Scrambler reports a completion; the context names the
        /// non-base owner that completed.
        /// </summary>
        public readonly GameEvent<GemCompletionContext> Completed = new GameEvent<GemCompletionContext>();

        /// <summary>
        /// Raised by Scramble for transfers that are neither None nor a completion, and by
        /// ReturnGem when a gem goes back to its base.
        /// </summary>
        public readonly GameEvent<GemTransferContext> GemTransfered = new GameEvent<GemTransferContext>();

        public IEnumerable<Gem> Gems { get { return gems.Values; } }

        protected override void OnInitialize()
        {
            // Single throws unless the scene holds exactly one TeamBase per team, so a missing or
            // duplicated base fails here rather than later.
            var teamBases = FindObjectsOfType<TeamBase>();
            blueTeamBase = teamBases.Single(x => x.TeamId == TeamId.Blue);
            redTeamBase = teamBases.Single(x => x.TeamId == TeamId.Red);

            gems.Add(TeamId.Red, CreateGem(redGemPrefab, redTeamBase));
            gems.Add(TeamId.Blue, CreateGem(blueGemPrefab, blueTeamBase));
        }

        Gem CreateGem(Gem prefab, TeamBase teamBase)
        {
            // Each gem starts at its own base's GemPosition1 with no rotation and is then assigned
            // to that base as owner.
            var gemInstance = Instantiate(
                prefab,
                teamBase.GemPosition1,
                Quaternion.identity
            );

            gemInstance.ChangeOwner(teamBase);

            return gemInstance;
        }

        public Gem GetGem(TeamId teamId)
        {
            return gems[teamId];
        }

        public TeamBase GetTeamBase(TeamId teamId)
        {
            // Any team other than Red maps to the blue base.
            return teamId == TeamId.Red ? RedTeamBase : BlueTeamBase;
        }

        /// <summary>
        /// Returns the transfer type decided for the contact, or None when the call is skipped. On
        /// a completion the return value is Complete, because that case also fills
        /// GemTransferContext with that type.
        /// </summary>
        public GemTransferType Scramble(IGemOwner a, IGemOwner b)
        {
            if (!PhotonProxy.IsMasterClient)
            {
                // 衝突判定を行うと2重に実行されるので。Masterのみにして片方だけ行うようにする
                return GemTransferType.None;
            }

            if (scrambleOccured)
            {
                // 1Frame内に2回以上呼ばれないように。
                return GemTransferType.None;
            }

            var result = Scrambler.Scramble(a, b);
            if (result.IsComplete)
            {
                Completed.Invoke(result.CompletionContext);
            }
            else
            {
                var context = result.GemTransferContext;
                if (context != null && context.Type != GemTransferType.None)
                {
                    GemTransfered.Invoke(context);
                }
            }

            // Set even when nothing moved, so any processed contact blocks further calls until
            // Update clears the flag.
            scrambleOccured = true;

            // A null context comes from two owners that both hold no gem, which yields None.
            return result.GemTransferContext == null
                ? GemTransferType.None
                : result.GemTransferContext.Type;
        }

        /// <summary>
        /// Shared with Update: Scramble sets the flag, and Update counts frames until it clears it
        /// again.
        /// </summary>
        bool scrambleOccured = false;
        int scrambleIntervalCounter = 0;

        /// <summary>
        /// Unlike Scramble, this is not limited to the master client and ignores the scramble flag.
        /// </summary>
        public void ReturnGem(Gem gem)
        {
            if (gem.Owner == null)
            {
                // すでにreturn済み
                return;
            }

            var teamBase = GetTeamBase(gem.TeamId);
            if (teamBase == null)
            {
                return;
            }

            Debug.Log("###GemManager -- ReturnGem");

            // The carrier is taken before ChangeOwner, so the event names it as A and the base as B.
            var carrier = gem.Owner;
            gem.ChangeOwner(teamBase);

            GemTransfered.Invoke(new GemTransferContext(
                carrier,
                teamBase,
                GemTransferType.AToB
            ));
        }

        /// <summary>
        /// The counter only advances while the flag is set and clears it on the second Update after
        /// a scramble, so contacts reported between those two Updates get None.
        /// </summary>
        void Update()
        {
            if (scrambleOccured)
            {
                scrambleIntervalCounter++;
                if (scrambleIntervalCounter == 2)
                {
                    scrambleIntervalCounter = 0;
                    scrambleOccured = false;
                }
            }
        }

        /// <summary>
        /// Carries at most one completion and one transfer description; both null means neither
        /// owner held a gem.
        /// </summary>
        class ScrambleResult
        {
            public GemCompletionContext CompletionContext { get; set; }

            public bool IsComplete { get { return CompletionContext != null; } }

            public GemTransferContext GemTransferContext { get; set; }
        }

        static class Scrambler
        {
            /// <summary>
            /// Throws on a null owner and on two bases, and returns an empty result when neither
            /// side holds a gem. When one side is a base, that base always becomes A in the context
            /// whatever the argument order, so AToB means from base to carrier.
            /// </summary>
            public static ScrambleResult Scramble(IGemOwner a, IGemOwner b)
            {
                if (a == null) { throw new ArgumentNullException(); }
                if (b == null) { throw new ArgumentNullException(); }

                if (a.IsTeamBase && b.IsTeamBase)
                {
                    throw new InvalidOperationException("チームベース同士のジェム移動はできません。");
                }

                if (!a.HasGem() && !b.HasGem())
                {
                    return new ScrambleResult();
                }

                var result = new ScrambleResult();

                if (!a.IsTeamBase && !b.IsTeamBase)
                {
                    // ベースが関わらない
                    var type = ScrambleOthers(a, b);
                    result.GemTransferContext = new GemTransferContext(a, b, type);
                }
                else
                {
                    // 自陣ベースまたは敵陣ベースが関わる
                    var gemBase = a.IsTeamBase ? a : b;
                    var other = a.IsTeamBase ? b : a;

                    // Example: a player holding a gem touches the empty base of its own team. If
                    // it holds the full count the type is Complete and a completion context names
                    // the player; otherwise BToA moves the gem from the player into the base.
                    var type = ScrambleBaseAndOther(gemBase, other);
                    result.GemTransferContext = new GemTransferContext(gemBase, other, type);
                    if (type == GemTransferType.Complete)
                    {
                        result.CompletionContext = new GemCompletionContext(other);
                    }
                }

                return result;
            }

            private static GemTransferType ScrambleBaseAndOther(IGemOwner gemBase, IGemOwner other)
            {
                if (!gemBase.IsTeamBase || other.IsTeamBase) { throw new InvalidOperationException(); }

                if (!gemBase.HasGem() && !other.HasGem())
                {
                    throw new InvalidOperationException("どちらかがジェムを所有している必要があります。");
                }

                Debug.Log("ScrambleBaseAndOther");

                // Own base: either deposit into an empty base, or complete when base and carrier
                // each hold exactly one gem and those gems belong to different teams.
                if (gemBase.TeamId == other.TeamId)
                {
                    if (!gemBase.HasGem())
                    {
                        if (other.IsOwnFullCountGem())
                        {
                            Debug.Log("#### Completed!!!!");
                            return GemTransferType.Complete;
                        }
                        else
                        {
                            return GemTransferType.BToA;
                        }
                    }
                    else
                    {
                        if (other.HasGem())
                        {
                            var gems = gemBase.GetGems();
                            var othergems = other.GetGems();
                            // Both sides must hold exactly one gem here; any other count on either
                            // side throws.
                            if (gems.Length != 1) { throw new InvalidOperationException(); }
                            if (othergems.Length != 1) { throw new InvalidOperationException(); }

                            if (gems.Single().TeamId != othergems.Single().TeamId)
                            {
                                Debug.Log("#### Completed!!!!");
                                return GemTransferType.Complete;
                            }
                        }
                    }
                }
                else
                {
                    // Enemy base: the carrier takes the base's gem only if it can hold another;
                    // every other case falls through to None.
                    if (gemBase.HasGem() && other.CanIncreaseOwnGem())
                    {
                        return GemTransferType.AToB;
                    }
                }

                return GemTransferType.None;
            }

            /// <summary>
            /// a takes b's gem (BToA) when only b.IsStealable(a) is true, b holds a gem and a can
            /// hold more; the mirror case gives AToB. When both or neither side is stealable, the
            /// result is None.
            /// </summary>
            private static GemTransferType ScrambleOthers(IGemOwner a, IGemOwner b)
            {
                if (a.IsTeamBase || b.IsTeamBase) { throw new InvalidOperationException(); }

                if (!a.HasGem() && !b.HasGem())
                {
                    throw new InvalidOperationException("どちらかがジェムを所有している必要があります。");
                }

                Debug.Log("ScrambleOthers");

                var stealableA = b.IsStealable(a);
                var stealableB = a.IsStealable(b);
                if (stealableB && stealableA)
                {
                    // 情報が不足し、判定できない
                }
                else if (stealableA)
                {
                    if (b.HasGem() && a.CanIncreaseOwnGem())
                    {
                        return GemTransferType.BToA;
                    }
                }
                else if (stealableB)
                {
                    if (a.HasGem() && b.CanIncreaseOwnGem())
                    {
                        return GemTransferType.AToB;
                    }
                }

                return GemTransferType.None;
            }
        }
    }

    /// <summary>
    /// Shooter is the non-base owner that brought the gem to its base.
    /// </summary>
    public class GemCompletionContext
    {
        public GemCompletionContext(IGemOwner shooter)
        {
            Shooter = shooter;
        }

        public IGemOwner Shooter { get; private set; }
    }

    /// <summary>
    /// Type is read relative to A and B: AToB moves a gem from A to B, and BToA does the reverse.
    /// </summary>
    public class GemTransferContext
    {
        public GemTransferContext(IGemOwner a, IGemOwner b, GemTransferType type)
        {
            A = a;
            B = b;
            Type = type;
        }

        public IGemOwner A { get; private set; }

        public IGemOwner B { get; private set; }

        public GemTransferType Type { get; private set; }
    }
}
