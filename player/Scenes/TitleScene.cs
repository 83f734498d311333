// The "Title" scene: Title with its start button, blinking prompt, name panel and the HelpView prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class TitleScene
    {
        public static void Build()
        {
            // Every element built below ends up under this canvas object, either directly or
            // through settingBG.
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var title = Ui.Make<Title>("Title");
            Ui.Set(title, "startButton", Ui.Button("startButton", canvas, "START"));
            Ui.Set(title, "messageBG", Ui.Text("messageBG", canvas, "TAP TO START").gameObject);
            // settingBG is kept in a local because it becomes the parent of the prompt text, name
            // field and OK button created next.
            var settingBG = Ui.Image("settingBG", canvas).gameObject;
            Ui.Set(title, "settingBG", settingBG);
            // This text is the one created element never passed to Ui.Set.
            Ui.Text("settingText", settingBG, "Enter your name");
            Ui.Set(title, "nameInputField", Ui.InputField("nameInputField", settingBG));
            Ui.Set(title, "okButton", Ui.Button("okButton", settingBG, "OK"));
            Ui.Set(title, "helpViewPrefab", HelpScene.Prefab());
        }
    }
}
