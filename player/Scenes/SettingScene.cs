// The "Setting" scene: Setting with the name field, sound toggles and their on/off marks, the control
// type buttons and marks, sensitivity, the reverse toggles, OK and Back.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the scene registered under "Setting" in Scenes.RegisterAll. Each control goes under
    /// the canvas, and Ui.Set writes it into the Setting field of the same name.
    /// </summary>
    public static class SettingScene
    {
        public static void Build()
        {
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var setting = Ui.Make<Setting>("Setting");
            // Field names must match Setting's fields exactly, or Ui.Set throws
            // MissingFieldException when the scene is built.
            Ui.Set(setting, "nameInputField", Ui.InputField("nameInputField", canvas));
            // Toggles start off here, and the sensitivity scrollbar starts at 0.
            Ui.Set(setting, "bgm", Ui.Toggle("bgm", canvas));
            // The on/off marks are stored as the Text's GameObject, not the Text component, so the
            // receiving field must accept a GameObject.
            Ui.Set(setting, "bgmOn", Ui.Text("bgmOn", canvas, "BGM ON").gameObject);
            Ui.Set(setting, "bgmOff", Ui.Text("bgmOff", canvas, "BGM OFF").gameObject);
            Ui.Set(setting, "se", Ui.Toggle("se", canvas));
            Ui.Set(setting, "seOn", Ui.Text("seOn", canvas, "SE ON").gameObject);
            Ui.Set(setting, "seOff", Ui.Text("seOff", canvas, "SE OFF").gameObject);
            // No click listener is wired here; each button gets a child "Text" label with the
            // given caption.
            Ui.Set(setting, "modeOnButton", Ui.Button("modeOnButton", canvas, "STICK"));
            Ui.Set(setting, "modeOffButton", Ui.Button("modeOffButton", canvas, "TAP"));
            Ui.Set(setting, "modeOn", Ui.Text("modeOn", canvas, "STICK MODE").gameObject);
            Ui.Set(setting, "modeOff", Ui.Text("modeOff", canvas, "TAP MODE").gameObject);
            Ui.Set(setting, "sensitivity", Ui.Scrollbar("sensitivity", canvas));
            Ui.Set(setting, "hReverse", Ui.Toggle("hReverse", canvas));
            Ui.Set(setting, "vReverse", Ui.Toggle("vReverse", canvas));
            Ui.Set(setting, "okButton", Ui.Button("okButton", canvas, "OK"));
            Ui.Set(setting, "backButton", Ui.Button("backButton", canvas, "BACK"));
        }
    }
}
