// The "Connecting" scene: ConnectingScene with its (hidden) MessageBox, and the scene's own loading view
// (a NowLoading that plays from its Start until the stage loads).
using Fenroro.GameMain;
using UnityEngine;

namespace Player
{
    public static class ConnectingSceneBuilder
    {
        public static void Build()
        {
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;

            var view = Ui.Make<NowLoading>("ConnectingView", canvas);
            InitializeScene.LoadingView(view, "CONNECTING");

            var scene = Ui.Make<ConnectingScene>("ConnectingScene");
            var box = Ui.Image("MessageBox", canvas).gameObject;
            var messageBox = Ui.Part(scene, "messageBox");
            Ui.Set(messageBox, "text", Ui.Text("MessageText", box));
            Ui.Set(messageBox, "button", Ui.Button("MessageButton", box, "OK"));
            Ui.Set(messageBox, "root", box);
        }
    }
}
