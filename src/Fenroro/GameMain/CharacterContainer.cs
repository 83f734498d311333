/*
 * Keeps a registry of live characters keyed by CharacterId and announces changes through three Rx
 * streams. RegisterCharacter checks that the character is initialized and that its ID is unused,
 * stores it, then hooks the character's destruction so it is unregistered automatically.
 * Unregistering hands any gems the character holds back to GemManager. Both paths fire a
 * per-character event followed by CountChanged, always after the dictionary is updated, so
 * subscribers see the new contents.
 */
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine;
using UniRx.Triggers;

namespace Fenroro.GameMain
{
    public class CharacterContainer : Obtanix.SingletonBehaviour<CharacterContainer>
    {
        private readonly ISubject<Unit> _countChanged = new Subject<Unit>();
        public IObservable<Unit> CountChanged
        {
            get
            {
                return _countChanged;
            }
        }

        private readonly ISubject<Character> _registered = new Subject<Character>();
        public IObservable<Character> Registered
        {
            get
            {
                return _registered.AsObservable();
            }
        }

        private readonly ISubject<Character> _unregistered = new Subject<Character>();

        public IObservable<Character> Unregistered
        {
            get
            {
                return _unregistered.AsObservable();
            }
        }
        private readonly Dictionary<int, Character> characters = new Dictionary<int, Character>();
        public IEnumerable<Character> Characters
        {
            get
            {
                // This is a live view over the dictionary values, not a copy. Callers that
                // register or unregister while enumerating must snapshot it first, as
                // NpcCountAdjuster does with ToArray.
                return characters.Values;
            }
        }

        public bool IsRegistered(Character character)
        {
            return characters.ContainsKey(character.CharacterId);
        }
        public void RegisterCharacter(Character character)
        {
            if (!character.IsInitialized)
            {
                throw new System.InvalidOperationException("キャラクターは初期化してから登録してください。");
            }

            var characterId = character.CharacterId;
            if (characters.ContainsKey(characterId))
            {
                var message = string.Format("キャラクターID({0})は既に登録されています。", characterId);
                throw new System.InvalidOperationException(message);
            }

            // AddTo ties this subscription to the container's lifetime, so it ends if the
            // container is destroyed first. Otherwise, destroying the character calls
            // UnregisterCharacter.
            character
                .OnDestroyAsObservable()
                .Subscribe(___ =>
                {
                    UnregisterCharacter(character);
                })
                .AddTo(this);

            characters.Add(characterId, character);
            Debug.Log("###CharacterContainer -- RegisterCharacter ->" + character.PlayerName);
            _registered.OnNext(character);
            _countChanged.OnNext(Unit.Default);
        }

        void UnregisterCharacter(Character character)
        {
            characters.Remove(character.CharacterId);

            // Held gems go back to GemManager as part of removal, before the Unregistered and
            // CountChanged events fire.
            if (character.HasGem())
            {
                foreach (var gem in character.GetGems())
                {
                    GemManager.Instance.ReturnGem(gem);
                }
            }
            Debug.Log("###CharacterContainer -- UnregisterCharacter ->" + character.PlayerName);
            _unregistered.OnNext(character);
            _countChanged.OnNext(Unit.Default);
        }
    }
	
}
