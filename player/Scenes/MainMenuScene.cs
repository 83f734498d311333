// The "MainMenu" scene: Mainmenu with its seven buttons.
using UnityEngine;

namespace Player
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            // Each button is parented to this canvas object, while the Mainmenu component sits on
            // its own root object.
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var menu = Ui.Make<Mainmenu>("Mainmenu");
            // Ui.Set writes each button into the Mainmenu field of the same name by reflection. A
            // misspelled or renamed field throws MissingFieldException when the scene is built.
            Ui.Set(menu, "onlineButton", Ui.Button("onlineButton", canvas, "ONLINE"));
            Ui.Set(menu, "offlineButton", Ui.Button("offlineButton", canvas, "OFFLINE"));
            Ui.Set(menu, "rankingButton", Ui.Button("rankingButton", canvas, "RANKING"));
            Ui.Set(menu, "settingButton", Ui.Button("settingButton", canvas, "SETTING"));
            Ui.Set(menu, "helpButton", Ui.Button("helpButton", canvas, "HELP"));
            Ui.Set(menu, "linkButton", Ui.Button("linkButton", canvas, "MORE APPS"));
            Ui.Set(menu, "policyButton", Ui.Button("policyButton", canvas, "PRIVACY POLICY"));
        }
    }
}
