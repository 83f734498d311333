/*
 * Creates the local player and networked NPCs, and keeps the NPC count near a target derived from
 * a configured maximum. InitializeWithArgument supplies the team and spawn-position providers and
 * must run before any Create method, since those methods call them. It also watches
 * CharacterContainer so that PlayerRegistered fires once the player is registered. AdjustNpcCount
 * snapshots the registered characters into an NpcCountAdjuster, which either spawns NPCs from
 * unused entries of a fixed settings table or destroys surplus ones, choosing teams so red and
 * blue counts move toward each other.
 */
using System.Collections.Generic;
using System.Linq;
using Fenroro.GameMain;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;
using HeyPhoton = Obtanix.Photon;

namespace Fenroro.GameMain
{
    /// <summary>
    /// Bundles the two providers CharacterManager needs: a spawn position for a team, and an
    /// observable that yields the team to use for a new character.
    /// </summary>
    public class CharacterManagerArgs
    {
        public CharacterManagerArgs(
            System.Func<TeamId, Vector3> characterInitialPositionProvider,
            System.Func<IObservable<TeamId>> teamIdProvider)
        {
            CharacterInitialPositionProvider = characterInitialPositionProvider;
            TeamIdProvider = teamIdProvider;
        }

        public System.Func<TeamId, Vector3> CharacterInitialPositionProvider { get; private set; }

        public System.Func<IObservable<TeamId>> TeamIdProvider { get; private set; }
    }

    public class CharacterManager : Obtanix.SingletonBehaviour<CharacterManager>
    {
        [SerializeField]
        Generator generator;

        /// <summary>
        /// A ReplaySubject, so a subscriber that arrives after the player registered still receives
        /// the signal, followed by completion.
        /// </summary>
        private readonly ISubject<Unit> playerRegistered = new ReplaySubject<Unit>();
        public Character Player { get; private set; }
        
        System.Func<TeamId, Vector3> characterInitialPositionProvider;
        System.Func<IObservable<TeamId>> teamIdProvider;

        public IObservable<Unit> PlayerRegistered
        {
            get
            {
                return playerRegistered.AsObservable();
            }
        }

        public void InitializeWithArgument(CharacterManagerArgs arg)
        {
            characterInitialPositionProvider = arg.CharacterInitialPositionProvider;
            teamIdProvider = arg.TeamIdProvider;

            // Filters on the current Player, so it only catches registrations that happen after
            // Player is assigned.
            CharacterContainer.Instance
                .Registered
                .Where(character => character == Player)
                .Subscribe(character =>
                {
                    OnPlayerRegistered();
                })
                .AddTo(this);
        }

        public bool ShouldAdjustNpcCount()
        {
            var characterCount = 0;
            var npcCount = 0;
            var redTeamCount = 0;
            var blueTeamCount = 0;

            foreach (var character in CharacterContainer.Instance.Characters)
            {
                if (character.IsNpc)
                {
                    npcCount++;
                }
                if (character.TeamId == TeamId.Red)
                {
                    redTeamCount++;
                }
                if (character.TeamId == TeamId.Blue)
                {
                    blueTeamCount++;
                }
                characterCount++;
            }

            var playerCount = characterCount - npcCount;
            var maxNpcCount = GameMainSetting.Instance.Common.MaxNpcCount;
            // Capped as AdjustNpcCount caps it, by the number of NpcSettings.
            maxNpcCount = Mathf.Clamp(maxNpcCount, 0, NpcSettings.Count());
            // The target keeps players plus NPCs at maxNpcCount + 1. With a maximum of 3, one
            // player needs 3 NPCs and two players need 2. Four or more players need 0, and no
            // players still gives 3 after clamping.
            var requiredNpcCount = Mathf.Clamp(maxNpcCount + 1 - playerCount, 0, maxNpcCount);

            // Returns true when team sizes differ, even if the NPC count already matches the
            // target.
            return npcCount != requiredNpcCount || redTeamCount != blueTeamCount;
        }
        private class NpcSetting
        {
            public NpcSetting(string name, SpeciesId id, int aiLevel)
            {
                Name = name;
                Id = id;
                AILevel = aiLevel;
            }

            public string Name { get; private set; }
            public SpeciesId Id { get; private set; }
            public int AILevel { get; private set; }
        }

        /// <summary>
        /// Fixed NPC roster whose length caps the NPC maximum. Creation only picks entries whose
        /// name no current NPC has.
        /// </summary>
        private static readonly NpcSetting[] NpcSettings = new[]
        {
            new NpcSetting("Hide", SpeciesIds.Sheep, 5),
            new NpcSetting("Yoshi", SpeciesIds.Rabit, 4),
            new NpcSetting("Go", SpeciesIds.Tortoise, 3),
            new NpcSetting("Yu", SpeciesIds.Mouse, 2),
            new NpcSetting("Mayu", SpeciesIds.Frogger, 1),
        };

        static readonly Dictionary<string, NpcSetting> NpcSettingMap = NpcSettings
            .ToDictionary(x => x.Name, x => x);

        public void AdjustNpcCount()
        {
            var maxNpcCount = GameMainSetting.Instance.Common.MaxNpcCount;
            maxNpcCount = Mathf.Clamp(maxNpcCount, 0, NpcSettings.Count());
            new NpcCountAdjuster(this).AdjustNpcCount(maxNpcCount);
        }

        public IObservable<Unit> CreatePlayer(SpeciesId speciesId, string playerName)
        {
            // Generation waits for the team provider to emit. Each emitted team calls
            // GeneratePlayer, which throws once a player exists.
            return teamIdProvider()
                .SelectMany(teamId => generator
                    .GeneratePlayer(characterInitialPositionProvider(teamId))
                    .Initialize(new CharacterInitializeArg(speciesId, playerName, teamId, 0)));
        }

        /// <summary>
        /// Uses the given team directly instead of asking the team provider, so the NPC object is
        /// generated as soon as this is called.
        /// </summary>
        public IObservable<Unit> CreateNpc(TeamId teamId, string name, SpeciesId id, int aiLevel)
        {
            return generator
                .GenerateNpc(characterInitialPositionProvider(teamId))
                .Initialize(new CharacterInitializeArg(id, name, teamId, aiLevel));
        }

        public IObservable<Unit> CreateNpc(string name, SpeciesId id, int aiLevel)
        {
            return teamIdProvider()
                .SelectMany(teamId => generator
                    .GenerateNpc(characterInitialPositionProvider(teamId))
                    .Initialize(new CharacterInitializeArg(id, name, teamId, aiLevel)));
        }

        public void DestroyAllMineNpcs()
        {
            foreach (var npc in CharacterContainer.Instance.Characters.Where(x => x.IsNpc && x.IsMine))
            {
                PhotonNetwork.Destroy(npc.gameObject);
            }
        }

        void OnPlayerRegistered()
        {
            // Completion after the first value means a second call, from the other registration
            // path, adds nothing for subscribers.
            playerRegistered.OnNext(Unit.Default);
            playerRegistered.OnCompleted();
        }

        /// <summary>
        /// Returns takeCount distinct elements of source in random order by drawing random distinct
        /// indices. Passing the full count, as the destroy path does, yields a shuffled copy.
        /// </summary>
        static T[] GetRandomElements<T>(IEnumerable<T> source, int takeCount)
        {
            var indices = GetRandomIndices(source.Count(), takeCount);
            var result = new T[takeCount];
            for (var i = 0; i < takeCount; i++)
            {
                result[i] = source.ElementAt(indices[i]);
            }
            return result;
        }

        /// <summary>
        /// Draws without replacement: each pick removes its index from the candidate list. For size
        /// 3 and takeCount 2, candidates [0,1,2] might yield 1, leaving [0,2], then 2, giving
        /// [1,2]. Negative arguments, or takeCount above size, throw ArgumentException.
        /// </summary>
        static int[] GetRandomIndices(int size, int takeCount)
        {
            if (takeCount < 0 || size < 0)
            {
                throw new System.ArgumentException();
            }
            if (takeCount > size)
            {
                throw new System.ArgumentException();
            }

            var candidates = Enumerable.Range(0, size).ToList();
            var result = new int[takeCount];
            foreach (var i in Enumerable.Range(0, takeCount))
            {
                var pick = Random.Range(0, candidates.Count);
                result[i] = candidates[pick];
                candidates.RemoveAt(pick);
            }
            return result;
        }

        /// <summary>
        /// Works on a snapshot of the characters taken at construction, so NPCs created or
        /// destroyed while adjusting do not change its counts.
        /// </summary>
        private class NpcCountAdjuster
        {
            readonly CharacterManager parent;
            readonly Character[] chars;

            
            readonly Character[] npcs;
            int npcCount { get { return npcs.Count(); } }

            public NpcCountAdjuster(CharacterManager parent)
            {
                this.parent = parent;
                chars = CharacterContainer.Instance.Characters.ToArray();

                npcs = chars.Where(x => x.IsNpc).ToArray();
            }

            public void AdjustNpcCount(int maxNpcCount)
            {
                var characterCount = chars.Count();
                var playerCount = characterCount - npcs.Length;
                var requiredNpcCount = Mathf.Clamp(maxNpcCount + 1 - playerCount, 0, maxNpcCount);
                Debug.LogFormat("###AdjustNpcCount requiredNpcCount = {0}", requiredNpcCount);
                if (npcs.Length != requiredNpcCount)
                {
                    ChangeNpcCount(requiredNpcCount);
                }
            }

            private void ChangeNpcCount(int count)
            {
                if (npcCount < count) // Create NPCs
                {
                    // Names already used by existing NPCs. Distinct comes before ToDictionary
                    // because duplicate keys would throw.
                    var npcNameSet = npcs.Select(x => x.PlayerName).Distinct().ToDictionary(x => x, x => x);

                    var settingsCanCreate = NpcSettings.Where(x => !npcNameSet.ContainsKey(x.Name)).ToArray();

                    var requiredNpcCount = count - npcCount;
                    // When fewer unused settings remain than NPCs are needed, nothing is created
                    // at all rather than a partial batch.
                    if (requiredNpcCount <= settingsCanCreate.Count())
                    {
                        var settings = GetRandomElements(settingsCanCreate, requiredNpcCount);

                        // The provider starts from current team sizes and counts each pull, so
                        // successive NPCs go to whichever team is smaller at that point.
                        var teamIdProvider = new NextTeamIdProvider(true, chars);
                        foreach (var setting in settings)
                        {
                            parent.CreateNpc(teamIdProvider.Pull(), setting.Name, setting.Id, setting.AILevel)
                                .Subscribe();
                        }
                    }
                }
                else if (npcCount > count) // Destroy NPCs
                {
                    var teamIdProvider = new NextTeamIdProvider(false, chars);
                    var restNpcs = npcs.ToList();
                    // Loops once per surplus NPC. npcCount reads the snapshot array, so the bound
                    // stays fixed while restNpcs shrinks.
                    for (var i = 0; i < npcCount - count; i++)
                    {
                        var teamId = teamIdProvider.Pull();
                        // Targets only NPCs on the team the provider chose; if that team has none
                        // left, this pull removes nothing.
                        var destroyTargets = restNpcs.Where(x => x.TeamId == teamId).ToArray();
                        if (destroyTargets.Count() > 0)
                        {
                            // Shuffling all targets and taking the first picks one target
                            // uniformly at random.
                            var destroyTarget = GetRandomElements(destroyTargets, destroyTargets.Count()).First();
                            restNpcs.Remove(destroyTarget);
                            // The NPC leaves restNpcs even when it is not owned here, so it is not
                            // chosen again, but only an owned one is destroyed.
                            if (destroyTarget.IsMine)
                            {
                                PhotonNetwork.Destroy(destroyTarget.gameObject);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Chooses teams one at a time from running red and blue counts, starting at the
            /// snapshot's sizes. Creating picks the smaller team and adds one; destroying picks the
            /// larger and subtracts one; a tie is decided at random. For example, creating with red
            /// 2 and blue 1 gives Blue (now 2 and 2), then a random team. Destroying with red 3 and
            /// blue 1 gives Red twice.
            /// </summary>
            class NextTeamIdProvider
            {
                readonly bool createOrDestroy;
                int redTeamCharacterCount;
                int blueTeamCharacterCount;

                public NextTeamIdProvider(bool createOrDestroy, Character[] chars)
                {
                    this.createOrDestroy = createOrDestroy;

                    redTeamCharacterCount = chars.Where(x => x.TeamId == TeamId.Red).Count();
                    blueTeamCharacterCount = chars.Where(x => x.TeamId == TeamId.Blue).Count();
                }

                public TeamId Pull()
                {
                    var newTeamId = GetNextTeamIdCore();
                    if (newTeamId == TeamId.Red)
                    {
                        redTeamCharacterCount += GetIncrementValue();
                    }
                    else
                    {
                        blueTeamCharacterCount += GetIncrementValue();
                    }

                    return newTeamId;
                }

                int GetIncrementValue()
                {
                    return createOrDestroy ? 1 : -1;
                }

                TeamId GetNextTeamIdCore()
                {
                    if (redTeamCharacterCount == blueTeamCharacterCount)
                    {
                        return (Random.Range(0, 2) == 0 ? TeamId.Red : TeamId.Blue);
                    }

                    if (createOrDestroy)
                    {
                        return (redTeamCharacterCount > blueTeamCharacterCount) ? TeamId.Blue : TeamId.Red;
                    }
                    else
                    {
                        return (redTeamCharacterCount < blueTeamCharacterCount) ? TeamId.Blue : TeamId.Red;
                    }
                }
            }
        }

        [System.Serializable]
        class Generator
        {
            [SerializeField]
            Character prefab;

            public Character GeneratePlayer(Vector3 position)
            {
                if (CharacterManager.Instance.Player != null)
                {
                    throw new System.InvalidOperationException("プレイヤーは既に存在します。");
                }

                var obj = HeyPhoton.PhotonProxy
                    .Instantiate(prefab.name, position, prefab.transform.rotation);

                var character = obj.GetComponent<Character>();
                // Player is only set after instantiation, so a character that registered during
                // instantiation did not match the Registered filter. The check below covers that
                // case.
                CharacterManager.Instance.Player = character;

                if (CharacterContainer.Instance.IsRegistered(character))
                {
                    CharacterManager.Instance.OnPlayerRegistered();
                }

                return character;
            }

            /// <summary>
            /// Unlike GeneratePlayer, this instantiates NPCs as scene objects through the proxy and
            /// does not record them in Player.
            /// </summary>
            public Character GenerateNpc(Vector3 position)
            {
                var obj = HeyPhoton.PhotonProxy
                    .InstantiateSceneObject(prefab.name, position, prefab.transform.rotation);

                return obj.GetComponent<Character>();
            }
        }
    }
}
