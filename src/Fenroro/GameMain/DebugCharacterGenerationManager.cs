/*
 * Debug helpers that start player or NPC creation through CharacterManager, using the current
 * species and player name from GameManager.
 */
using System;
using UniRx;
using UnityEngine;

namespace Fenroro.GameMain
{
    public static class DebugCharacterGenerationManager
    {
        public static IObservable<Unit> DebugCreate(bool createAll, int createNpcLevel)
        {
            // Wrapped in Observable.Create so that species and name are read, and creation starts,
            // only when subscribed.
            return Observable.Create<Unit>(observer =>
            {
                var speciesId = GameManager.Instance.CurrentSpeciesId;
                var playerName = GameManager.Instance.PlayerInformation.PlayerName;
                return CharacterManager.Instance.CreatePlayer(speciesId, playerName)
                    .Subscribe(observer);
            });
        }

        public static void CreateNpc(string name, SpeciesId id, int aiLevel)
        {
            var npc = CharacterManager.Instance.CreateNpc(name, id, aiLevel);

            npc.Subscribe();
        }
    }
}
