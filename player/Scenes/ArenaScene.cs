// The arena, registered as "GameMain0" to "GameMain4": ground on layer "Terrain", the red and blue
// TeamBases, the player camera, the match's managers, and the HUD views under a Canvas.
// UI objects sit at screen pixel positions (the canvas is at the origin, unscaled).
using System;
using BriteVia;
using Fenroro.GameMain;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds every object of one arena stage in a single call to Build. The helpers only create
    /// objects and fill their fields, so their order matters only where one helper's result is
    /// passed to another.
    /// </summary>
    public static class ArenaScene
    {
        /// <summary>
        /// The stage names ConnectingScene picks from.
        /// </summary>
        public static readonly string[] Names = { "GameMain0", "GameMain1", "GameMain2", "GameMain3", "GameMain4" };

        /// <summary>
        /// The canvas comes before every HUD helper that parents to it, and the chat log before
        /// GameView, which receives it. The result view and back button come before AddManagers,
        /// which hands both to GameMainScene. RegisterSetting runs first, so the GameMainSetting
        /// asset exists before any manager object is made.
        /// </summary>
        public static void Build()
        {
            // The asset is created only when Resources lacks it, so building the arena again for a
            // later match keeps the first instance.
            ArenaPrefabs.RegisterSetting();
            AddGround();
            // The bases face each other across X: characters spawn facing +Z, so from either
            // base the camera sees the whole arena.
            AddTeamBase(TeamId.Red, new Vector3(-20f, 0f, 0f));
            // With the ground spanning x from -30 to 30, each base stands 10 units in from its
            // edge.
            AddTeamBase(TeamId.Blue, new Vector3(20f, 0f, 0f));
            AddPlayerCamera();

            // Every helper below that takes this canvas places its objects in the 1280 by 720
            // pixel space that AddCanvas gives it.
            var canvas = AddCanvas();
            var worldView = AddWorldView(canvas);
            var chatLog = AddChatLog(canvas);
            // GameView and PlayerOperationHandler receive the same ChatLogView, so typed chat and
            // the shown log refer to one object.
            var gameView = AddGameView(canvas, chatLog);
            AddNameLabels(canvas);
            AddIconList(canvas);
            var lockonIcons = AddLockonIcons(canvas);
            AddLockonEffect(canvas);
            var resultView = AddResultView(canvas);
            var backButton = Ui.Button("BackButton", canvas, "BACK");
            // Centred at (60, 680) with the default centre pivot, the button spans x 10 to 110 and
            // y 655 to 705, near the top-left corner.
            Place(backButton, 60f, 680f, 100f, 50f);

            // Only after this call does GameMainScene hold the result view and back button built
            // above.
            AddManagers(resultView, backButton);
            AddSound();
            AddDestinationEffect();

            var handler = Ui.Make<PlayerOperationHandler>("PlayerOperationHandler");
            Ui.Set(handler, "view", gameView);
            Ui.Set(handler, "worldView", worldView);
            Ui.Set(handler, "chatLogView", chatLog);
            // LayerMask.GetMask returns an int. The cast makes the stored value a LayerMask whose
            // only layer is Terrain, so bases on Base and characters on Character are left out of
            // destination raycasts.
            Ui.Set(handler, "destinationRaycastMask", (LayerMask)LayerMask.GetMask("Terrain"));

            var worldUi = Ui.Make<WorldUIView>("WorldUIView");
            // WorldUIView and the canvas share one LockonTargetIconManager, the one AddLockonIcons
            // returned.
            Ui.Set(worldUi, "lockonTargetIconManager", lockonIcons);
        }

        static void AddGround()
        {
            var ground = Ui.Make("Ground");
            ground.layer = LayerMask.NameToLayer("Terrain");
            // Top face at y = 0.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            var box = ground.AddComponent<BoxCollider>();
            // The box is 60 by 1 by 60, so with its centre at y = -0.5 it covers x and z from -30
            // to 30.
            box.size = new Vector3(60f, 1f, 60f);
            ground.AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// Builds a base on layer Base. A child point 1.5 above the base origin becomes
        /// gemPosition. A 4 by 3 by 4 trigger box centred at that height spans y 0 to 3 and lies
        /// within 2 units of the base on x and z.
        /// </summary>
        static void AddTeamBase(TeamId team, Vector3 position)
        {
            var name = team == TeamId.Red ? "RedBase" : "BlueBase";
            var go = Ui.Make(name);
            go.layer = LayerMask.NameToLayer("Base");
            go.transform.position = position;
            var teamBase = go.AddComponent<TeamBase>();
            var gemPoint = Ui.Make(name + "GemPoint", go);
            gemPoint.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            Ui.Set(teamBase, "teamId", team);
            Ui.Set(teamBase, "gemPosition", gemPoint.transform);
            var area = go.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0f, 1.5f, 0f);
            area.size = new Vector3(4f, 3f, 4f);
            // The Character prefab carries this same sender on its trigger capsule.
            go.AddComponent<GemScrambleEventSender>();
            go.AddComponent<MeshRenderer>().material.color = team == TeamId.Red ? Color.red : Color.blue;
        }

        /// <summary>
        /// The rig (PlayerCamera, PlayerCameraRotator) with the main camera as its child.
        /// </summary>
        static void AddPlayerCamera()
        {
            var rig = Ui.Make("PlayerCamera");
            // The rig starts 3 units up and 10 units toward -Z from the arena centre.
            rig.transform.position = new Vector3(0f, 3f, -10f);
            var camera = Ui.Make<Camera>("MainCamera", rig);
            // The MainCamera tag is what Unity's Camera.main looks up.
            camera.tag = "MainCamera";
            var playerCamera = rig.AddComponent<PlayerCamera>();
            // Like the destination mask, the camera's raycasts are limited to the Terrain layer.
            Ui.Set(playerCamera, "raycastLayerMask", (LayerMask)LayerMask.GetMask("Terrain"));
            rig.AddComponent<PlayerCameraRotator>();
        }

        static GameObject AddCanvas()
        {
            // The canvas renders through its own UI camera, separate from the main camera under
            // the player rig.
            var uiCamera = Ui.Make<Camera>("UICamera");
            var canvas = Ui.Make<Canvas>("Canvas");
            // This 1280 by 720 rect is the pixel space every Place call below uses.
            ArenaPrefabs.Rect(canvas.gameObject, 1280f, 720f);
            canvas.worldCamera = uiCamera;
            canvas.gameObject.layer = LayerMask.NameToLayer("UI");
            return canvas.gameObject;
        }

        /// <summary>
        /// The full-screen surface that takes taps and drags on the world.
        /// </summary>
        static WorldView AddWorldView(GameObject canvas)
        {
            var view = Ui.Make<WorldView>("WorldView", canvas);
            // Centred at (640, 360) with the canvas's size, it covers the whole screen.
            Place(view, 640f, 360f, 1280f, 720f);
            return view;
        }

        static ChatLogView AddChatLog(GameObject canvas)
        {
            var go = Ui.Make("ChatLog", canvas);
            // The log spans x 340 to 940 and y 370 to 670.
            Place(go, 640f, 520f, 600f, 300f);
            go.AddComponent<CanvasGroup>();
            var chat = go.AddComponent<ChatLogView>();
            // The entry prefab supplies the Name and Text children that ChatLogView looks up.
            Ui.Set(chat, "prefab", ArenaPrefabs.ChatEntryPrefab());
            return chat;
        }

        static GameView AddGameView(GameObject canvas, ChatLogView chatLog)
        {
            var go = Ui.Make("GameView", canvas);
            // Place sets world position, not a position relative to the parent. GameView's
            // children therefore keep their screen coordinates, even though GameView itself sits
            // at (0, 0).
            Place(go, 0f, 0f, 1280f, 720f);
            var view = go.AddComponent<GameView>();

            var health = Ui.Slider("HealthSlider", go);
            // The health bar sits 30 pixels above the hold bar, both 300 wide and centred at x
            // 200.
            Place(health, 200f, 690f, 300f, 20f);
            var hold = Ui.Slider("HoldSlider", go);
            Place(hold, 200f, 660f, 300f, 20f);
            Ui.Set(view, "healthSlider", health);
            Ui.Set(view, "holdonSlider", hold);

            var toggle = Ui.Toggle("NaviToggle", go, true);
            Place(toggle, 40f, 600f, 50f, 50f);
            var toggleImage = toggle.gameObject.AddComponent<Image>();
            // Ui.Part returns the naviToggle object held in GameView, whose toggle, image and two
            // sprites are filled here.
            var naviToggle = Ui.Part(view, "naviToggle");
            Ui.Set(naviToggle, "toggle", toggle);
            Ui.Set(naviToggle, "image", toggleImage);
            Ui.Set(naviToggle, "on", Ui.Sprite("NaviOn"));
            Ui.Set(naviToggle, "off", Ui.Sprite("NaviOff"));

            // Stick mode's buttons, then tap mode's; GameView shows one set by ControlType.
            var set1 = Ui.Make("StickModeButtons", go);
            // Both sets use the same button positions, so switching control mode keeps RUSH and
            // HOLD in place.
            Place(set1, 0f, 0f, 1280f, 720f);
            Ui.Set(view, "rushButton", HoldButton("RushButton", "RUSH", set1, 1100f, 150f));
            Ui.Set(view, "holdonButton", HoldButton("HoldButton", "HOLD", set1, 1200f, 250f));
            var set2 = Ui.Make("TapModeButtons", go);
            Place(set2, 0f, 0f, 1280f, 720f);
            Ui.Set(view, "rushButton2", HoldButton("RushButton2", "RUSH", set2, 1100f, 150f));
            Ui.Set(view, "holdonButton2", HoldButton("HoldButton2", "HOLD", set2, 1200f, 250f));
            // The stop button is parented to GameView itself rather than to either set, so showing
            // or hiding a set does not affect it.
            Ui.Set(view, "stopButton", HoldButton("StopButton", "STOP", go, 1200f, 60f));

            var navigation = Ui.Make<NavigationFrame>("NavigationFrame", go);
            Place(navigation, 640f, 650f, 700f, 80f);
            var naviText = Ui.Text("NavigationText", navigation.gameObject);
            // The label is placed at the frame's own centre and size, so it covers the frame
            // exactly.
            Place(naviText, 640f, 650f, 700f, 80f);
            Ui.Set(navigation, "text", naviText);
            Ui.Set(view, "navigation", navigation);

            var chatInput = Ui.InputField("ChatInput", go);
            // The chat input is centred at the bottom edge, spanning y 20 to 60.
            Place(chatInput, 640f, 40f, 600f, 40f);
            Ui.Set(view, "chatInput", chatInput);
            Ui.Set(view, "chatView", chatLog);

            Ui.Set(view, "virtualController", AddVirtualStick(go));
            return view;
        }

        /// <summary>
        /// A button held down by the pointer (UIEventListener: down and up), with its label.
        /// </summary>
        static UIEventListener HoldButton(string name, string label, GameObject parent, float x, float y)
        {
            var button = Ui.Make<UIEventListener>(name, parent);
            // Each button is 100 by 100 around (x, y). RUSH at (1100, 150) covers x 1050 to 1150
            // and y 100 to 200, and HOLD at (1200, 250) sits just above and to its right.
            Place(button, x, y, 100f, 100f);
            button.gameObject.AddComponent<Image>();
            Ui.Text(name + "Label", button.gameObject, label);
            return button;
        }

        /// <summary>
        /// The left virtual stick (BriteVia): its touch area is the screen rect of renderTexture's
        /// anchors, (64, 72) to (448, 432), centre (256, 252); the object itself sits at that centre.
        /// </summary>
        static GameObject AddVirtualStick(GameObject parent)
        {
            var go = Ui.Make("VirtualStick", parent);
            Place(go, 256f, 252f, 384f, 360f);
            var stick = go.AddComponent<VirtualStick>();
            var stick3D = Ui.Make("Stick3D", go);
            var basePanel = Ui.Make("StickBase", go);
            basePanel.AddComponent<MeshRenderer>();
            var area = Ui.Make("StickArea", go);
            // The 384 by 360 size matches the span of the anchors on a 1280 by 720 screen: 448 -
            // 64 = 384 and 432 - 72 = 360.
            var areaRect = ArenaPrefabs.Rect(area, 384f, 360f);
            areaRect.anchorMin = new Vector2(0.05f, 0.1f);
            areaRect.anchorMax = new Vector2(0.35f, 0.6f);
            var knob = Ui.Image("StickKnob", go);
            var knobRect = ArenaPrefabs.Rect(knob.gameObject, 60f, 60f);
            Ui.Set(stick, "isLeft", true);
            Ui.Set(stick, "stick3D", stick3D);
            Ui.Set(stick, "basePanel", basePanel);
            // The renderTexture field takes the area's RectTransform, and stick2D takes the 60 by
            // 60 knob's RectTransform.
            Ui.Set(stick, "renderTexture", areaRect);
            Ui.Set(stick, "stick2D", knobRect);
            return go;
        }

        static void AddNameLabels(GameObject canvas)
        {
            var manager = Ui.Make<CharacterNameLabelManager>("NameLabels", canvas);
            Place(manager, 0f, 0f, 1280f, 720f);
            // The NameLabel prefab is created on first use and reused after that.
            Ui.Set(manager, "prefab", ArenaPrefabs.NameLabelPrefab());
        }

        static void AddIconList(GameObject canvas)
        {
            var list = Ui.Make<CharacterIconListView>("CharacterIconList", canvas);
            Place(list, 0f, 0f, 1280f, 720f);
            var allyParent = Ui.Image("AllyIcons", list.gameObject);
            // The ally list spans x 0 to 180 and y 270 to 570 on the left edge. The enemy list at
            // x 1190 mirrors it, spanning x 1100 to 1280.
            Place(allyParent, 90f, 420f, 180f, 300f);
            var enemyParent = Ui.Image("EnemyIcons", list.gameObject);
            Place(enemyParent, 1190f, 420f, 180f, 300f);
            // prefab is the AllyIcon template and prefab2 the EnemyIcon template. Each list's
            // image also serves as its viewport.
            Ui.Set(list, "prefab", ArenaPrefabs.IconPrefab(true));
            Ui.Set(list, "prefab2", ArenaPrefabs.IconPrefab(false));
            Ui.Set(list, "allyIconParent", allyParent.transform);
            Ui.Set(list, "enemyIconParent", enemyParent.transform);
            Ui.Set(list, "viewport", allyParent);
            Ui.Set(list, "viewport2", enemyParent);
        }

        static LockonTargetIconManager AddLockonIcons(GameObject canvas)
        {
            var manager = Ui.Make<LockonTargetIconManager>("LockonIcons", canvas);
            Place(manager, 0f, 0f, 1280f, 720f);
            Ui.Set(manager, "iconPrefab", ArenaPrefabs.LockonIconPrefab());
            var finder = Ui.Part(manager, "targetFinder");
            // Ui.Part returns the manager's targetFinder object, which gets only the Terrain layer
            // as its obstacle mask.
            Ui.Set(finder, "obstacleRaycastMask", (LayerMask)LayerMask.GetMask("Terrain"));
            return manager;
        }

        static void AddLockonEffect(GameObject canvas)
        {
            var controller = Ui.Make<LockonEffectController>("LockonEffectController", canvas);
            Place(controller, 0f, 0f, 1280f, 720f);
            Ui.Set(controller, "prefab", ArenaPrefabs.LockonEffectPrefab());
        }

        static void AddDestinationEffect()
        {
            // Unlike the HUD controllers, this controller is a scene root rather than a canvas
            // child.
            var controller = Ui.Make<PlayerDestinationEffectController>("DestinationEffectController");
            Ui.Set(controller, "destEffectPrefab", ArenaPrefabs.DestinationMarkerPrefab());
        }

        /// <summary>
        /// The result view, hidden until the match ends: the win and lose views with their points,
        /// badge and effects, and the countdown.
        /// </summary>
        static ResultView AddResultView(GameObject canvas)
        {
            var go = Ui.Make("ResultView", canvas);
            Place(go, 640f, 360f, 1280f, 720f);
            var view = go.AddComponent<ResultView>();

            var win = Ui.Image("WinView", go);
            Place(win, 640f, 360f, 800f, 500f);
            Place(Ui.Text("WinLabel", win.gameObject, "YOU WIN!"), 640f, 500f, 400f, 60f);
            var winPoint = Ui.Text("WinPoints", win.gameObject, "0");
            Place(winPoint, 640f, 400f, 200f, 60f);
            var badge = Ui.Image("WinBadge", win.gameObject);
            Place(badge, 640f, 300f, 150f, 150f);
            var winEffects = new GameObject[2];
            for (int i = 0; i < winEffects.Length; i++)
            {
                winEffects[i] = Ui.Image("WinEffect" + i, win.gameObject).gameObject;
                // The two win effects sit 200 pixels either side of the centre, at x 440 and 840,
                // below the win label.
                Place(winEffects[i], i == 0 ? 440f : 840f, 300f, 100f, 100f);
                // Each effect starts inactive, independently of the view's own active flag.
                winEffects[i].SetActive(false);
            }

            var lose = Ui.Image("LoseView", go);
            Place(lose, 640f, 360f, 800f, 500f);
            Place(Ui.Text("LoseLabel", lose.gameObject, "YOU LOSE..."), 640f, 500f, 400f, 60f);
            var losePoint = Ui.Text("LosePoints", lose.gameObject, "0");
            Place(losePoint, 640f, 400f, 200f, 60f);
            var loseEffect = Ui.Image("LoseEffect", lose.gameObject).gameObject;
            Place(loseEffect, 300f, 60f, 100f, 100f);
            var loseEffect2 = Ui.Image("LoseEffect2", lose.gameObject).gameObject;
            Place(loseEffect2, -300f, 60f, 100f, 100f);

            var timer = Ui.Text("ResultTimer", go);
            Place(timer, 640f, 150f, 200f, 60f);
            var timerShadow = Ui.Text("ResultTimerShadow", go);
            // The shadow is the same label offset 2 pixels right and 2 down from the timer.
            Place(timerShadow, 642f, 148f, 200f, 60f);

            Ui.Set(view, "winBG", win.gameObject);
            Ui.Set(view, "loseBG", lose.gameObject);
            var timerLabel = Ui.Part(view, "timerLabel");
            Ui.Set(timerLabel, "Text1", timer);
            // Text1 is the timer and Text2 its shadow.
            Ui.Set(timerLabel, "Text2", timerShadow);
            Ui.Set(view, "point", winPoint);
            Ui.Set(view, "point2", losePoint);
            Ui.Set(view, "winAnime", badge.gameObject);
            Ui.Set(view, "winEffect", winEffects);
            Ui.Set(view, "loseEffect", loseEffect);
            Ui.Set(view, "loseEffect2", loseEffect2);
            // The view is deactivated only after every child and field is in place. Children keep
            // their own active flags, so the win effects stay off even when the view is shown.
            go.SetActive(false);
            return view;
        }

        static void AddManagers(ResultView resultView, Button backButton)
        {
            var scene = Ui.Make<GameMainScene>("GameMainScene");
            Ui.Set(scene, "backButton", backButton);
            Ui.Set(scene, "resultView", resultView);

            var gems = Ui.Make<GemManager>("GemManager");
            Ui.Set(gems, "blueGemPrefab", ArenaPrefabs.GemPrefab(TeamId.Blue));
            Ui.Set(gems, "redGemPrefab", ArenaPrefabs.GemPrefab(TeamId.Red));

            var characters = Ui.Make<CharacterManager>("CharacterManager");
            // Ui.Part returns the manager's generator object, whose prefab is the Character prefab
            // registered on first use.
            Ui.Set(Ui.Part(characters, "generator"), "prefab", ArenaPrefabs.CharacterPrefab());

            Ui.Make<Fenroro.GameMain.CharacterContainer>("CharacterContainer");
            Ui.Make<GameStatusObserver>("GameStatusObserver");

            var state = Ui.Make<GlobalStateManager>("GlobalStateManager");
            // The team map travels through OnPhotonSerializeView.
            state.GetComponent<PhotonView>().ObservedComponents.Add(state);
            Ui.Make<RpcEventManager>("RpcEventManager");
        }

        /// <summary>
        /// GameSoundManager with one blank clip per SE and BGM id, on its AudioSource.
        /// </summary>
        static void AddSound()
        {
            var sound = Ui.Make<GameSoundManager>("GameSoundManager");
            var source = sound.GetComponent<AudioSource>();
            // Sound plays only when the manager asks for it, not when the scene starts.
            source.playOnAwake = false;
            Ui.Set(sound, "seSettings", Settings(typeof(GameSoundManager), "SESetting", Enum.GetValues(typeof(GameSEId))));
            Ui.Set(sound, "bgmSettings", Settings(typeof(GameSoundManager), "BgmSetting", Enum.GetValues(typeof(GameBgmId))));
        }

        // An array of the nested [Serializable] setting class, one { id, clip } per id.
        static Array Settings(Type owner, string nestedName, Array ids)
        {
            // BindingFlags.NonPublic matches only non-public nested types; a public one would give
            // null here.
            var type = owner.GetNestedType(nestedName, System.Reflection.BindingFlags.NonPublic);
            // The array is created with the nested type as its element type, not as object[], so
            // it matches that type.
            var settings = Array.CreateInstance(type, ids.Length);
            for (int i = 0; i < ids.Length; i++)
            {
                // Passing true lets Activator use a non-public parameterless constructor.
                var setting = Activator.CreateInstance(type, true);
                var id = ids.GetValue(i);
                Ui.Set(setting, "id", id);
                // The clip name is the nested type's name, a dot and the enum member's name, e.g.
                // SESetting.<member name>.
                Ui.Set(setting, "clip", Ui.Clip(nestedName + "." + id));
                settings.SetValue(setting, i);
            }
            return settings;
        }

        /// <summary>
        /// Gives a UI object a RectTransform at this screen position and size.
        /// </summary>
        static void Place(Component component, float x, float y, float width, float height)
        {
            Place(component.gameObject, x, y, width, height);
        }

        static void Place(GameObject go, float x, float y, float width, float height)
        {
            ArenaPrefabs.Rect(go, width, height);
            // The world position here is screen pixels, because the canvas sits unscaled at the
            // origin.
            go.transform.position = new Vector3(x, y, 0f);
        }
    }
}
