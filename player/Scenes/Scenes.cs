// The player's scene registry: one builder per scene name, as Unity's build settings list scenes.
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        /// <summary>
        /// Registers every scene builder with the engine. Add each new scene here.
        /// </summary>
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Initialize", InitializeScene.Build);
            EngineHost.RegisterScene("Title", TitleScene.Build);
            EngineHost.RegisterScene("MainMenu", MainMenuScene.Build);
            EngineHost.RegisterScene("SelectCharacter", SelectCharacterScene.Build);
            EngineHost.RegisterScene("Setting", SettingScene.Build);
            EngineHost.RegisterScene("ShowRanking", ShowRankingScene.Build);
            EngineHost.RegisterScene("Help", HelpScene.Build);
            EngineHost.RegisterScene("Connecting", ConnectingSceneBuilder.Build);
            foreach (var name in ArenaScene.Names)
            {
                EngineHost.RegisterScene(name, ArenaScene.Build);
            }
        }
    }
}
