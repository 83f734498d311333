// The "SelectCharacter" scene: SelectCharacter with its four stat bars, the inspector-wired arrow, enter
// and back buttons, the help button and the HelpView prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class SelectCharacterScene
    {
        public static void Build()
        {
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var select = Ui.Make<SelectCharacter>("SelectCharacter");
            select.stamina_rt = Bar("StaminaBar", canvas);
            select.recovery_rt = Bar("RecoveryBar", canvas);
            select.speed_rt = Bar("SpeedBar", canvas);
            select.power_rt = Bar("PowerBar", canvas);
            Ui.Button("RightButton", canvas, ">", select.RigthButton);
            Ui.Button("LeftButton", canvas, "<", select.LeftButton);
            Ui.Button("EnterButton", canvas, "ENTER", select.EnterButton);
            Ui.Button("BackButton", canvas, "BACK", select.BackButton);
            Ui.Set(select, "helpButton", Ui.Button("helpButton", canvas, "HELP"));
            Ui.Set(select, "helpView", HelpScene.Prefab());
        }

        // A stat bar: an image whose x scale SelectCharacter sets to stat / 100.
        private static RectTransform Bar(string name, GameObject parent)
        {
            return Ui.Image(name, parent).gameObject.AddComponent<RectTransform>();
        }
    }
}
