// The arena's prefabs and assets: Character (for PhotonNetwork.Instantiate by name), the blue and red
// Gem, the HUD templates the views clone, the destination marker, and the GameMainSetting asset.
using Fenroro.GameMain;
using Fenroro.GameMain.CharacterComponent;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class ArenaPrefabs
    {
        /// <summary>
        /// The prefab registered under name, made by create when it is not yet registered (first
        /// match since the engine's reset); prefabs survive scene loads, so later matches reuse them.
        /// </summary>
        static GameObject Get(string name, System.Func<GameObject> create)
        {
            var prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                prefab = create();
                EngineHost.RegisterResource(name, prefab);
            }
            return prefab;
        }

        /// <summary>
        /// The Resources asset "GameMainSetting" that GameMainSetting.Load reads, with the class's defaults.
        /// </summary>
        public static void RegisterSetting()
        {
            if (Resources.Load<GameMainSetting>("GameMainSetting") == null)
            {
                var setting = ScriptableObject.CreateInstance<GameMainSetting>();
                setting.name = "GameMainSetting";
                EngineHost.RegisterResource("GameMainSetting", setting);
            }
        }

        /// <summary>
        /// Character: PhotonView observing CharacterModel, Character, a trigger capsule on layer
        /// "Character" (contacts with other characters and the bases), GemScrambleEventSender.
        /// The species body is added as a child when the character is initialized.
        /// </summary>
        public static Character CharacterPrefab()
        {
            var prefab = Get("Character", () =>
            {
                var go = Ui.Prefab("Character");
                go.layer = LayerMask.NameToLayer("Character");
                var character = go.AddComponent<Character>();
                var view = go.GetComponent<PhotonView>();
                view.ObservedComponents.Add(go.GetComponent<CharacterModel>());
                var body = go.AddComponent<CapsuleCollider>();
                body.isTrigger = true;
                body.center = new Vector3(0f, 1f, 0f);
                body.radius = 0.5f;
                body.height = 2f;
                go.AddComponent<GemScrambleEventSender>();
                return go;
            });
            return prefab.GetComponent<Character>();
        }

        public static Gem GemPrefab(TeamId team)
        {
            var name = team == TeamId.Blue ? "BlueGem" : "RedGem";
            var prefab = Get(name, () =>
            {
                var go = Ui.Prefab(name);
                go.layer = LayerMask.NameToLayer("Gem");
                var gem = go.AddComponent<Gem>();
                Ui.Set(gem, "teamId", team);
                go.AddComponent<MeshRenderer>().material.color = team == TeamId.Blue ? Color.blue : Color.red;
                return go;
            });
            return prefab.GetComponent<Gem>();
        }

        /// <summary>
        /// A character's name label (CharacterNameLabelManager clones it under itself).
        /// </summary>
        public static CharacterNameLabel NameLabelPrefab()
        {
            var prefab = Get("NameLabel", () =>
            {
                var go = Ui.Prefab("NameLabel");
                Rect(go, 160f, 30f);
                go.AddComponent<Text>();
                go.AddComponent<CharacterNameLabel>();
                return go;
            });
            return prefab.GetComponent<CharacterNameLabel>();
        }

        /// <summary>
        /// An icon of the ally or enemy list: the open button (slid in and out) holding the species
        /// image and the name.
        /// </summary>
        public static CharacterIcon IconPrefab(bool ally)
        {
            var name = ally ? "AllyIcon" : "EnemyIcon";
            var prefab = Get(name, () =>
            {
                var go = Ui.Prefab(name);
                Rect(go, 180f, 60f);
                var icon = go.AddComponent<CharacterIcon>();
                var open = Ui.Make<Button>(name + "Button", go);
                Rect(open.gameObject, 60f, 60f);
                var image = Ui.Image(name + "Image", open.gameObject);
                Rect(image.gameObject, 60f, 60f);
                var text = Ui.Text(name + "Name", open.gameObject);
                Rect(text.gameObject, 120f, 30f);
                Ui.Set(icon, "image", image);
                Ui.Set(icon, "text", text);
                Ui.Set(icon, "openButton", open);
                return go;
            });
            return prefab.GetComponent<CharacterIcon>();
        }

        public static LockonTargetIcon LockonIconPrefab()
        {
            var prefab = Get("LockonTargetIcon", () =>
            {
                var go = Ui.Prefab("LockonTargetIcon");
                Rect(go, 60f, 60f);
                go.AddComponent<Image>().sprite = Ui.Sprite("LockonTargetIcon");
                go.AddComponent<Button>();
                go.AddComponent<LockonTargetIcon>();
                return go;
            });
            return prefab.GetComponent<LockonTargetIcon>();
        }

        /// <summary>
        /// The lock-on marker: a root holding four corner images that close in on the target, and a label.
        /// </summary>
        public static LockonEffect LockonEffectPrefab()
        {
            var prefab = Get("LockonEffect", () =>
            {
                var go = Ui.Prefab("LockonEffect");
                Rect(go, 100f, 100f);
                var effect = go.AddComponent<LockonEffect>();
                var root = Ui.Make("LockonMarker", go);
                Rect(root, 100f, 100f);
                var images = new Image[4];
                for (int i = 0; i < images.Length; i++)
                {
                    images[i] = Ui.Image("LockonCorner" + i, root);
                    Rect(images[i].gameObject, 30f, 30f);
                    images[i].transform.localPosition = new Vector3((i & 1) == 0 ? -80f : 80f, (i & 2) == 0 ? -80f : 80f, 0f);
                }
                Rect(Ui.Text("LockonLabel", root, "LOCK ON").gameObject, 100f, 30f);
                Ui.Set(effect, "root", root);
                Ui.Set(effect, "images", images);
                return go;
            });
            return prefab.GetComponent<LockonEffect>();
        }

        /// <summary>
        /// The destination marker on the ground, with its bouncing pin.
        /// </summary>
        public static PlayerDestinationEffect DestinationMarkerPrefab()
        {
            var prefab = Get("DestinationMarker", () =>
            {
                var go = Ui.Prefab("DestinationMarker");
                var effect = go.AddComponent<PlayerDestinationEffect>();
                var pin = Ui.Make("DestinationPin", go);
                pin.AddComponent<MeshRenderer>();
                Ui.Set(effect, "pingpongObject", pin);
                return go;
            });
            return prefab.GetComponent<PlayerDestinationEffect>();
        }

        /// <summary>
        /// A chat log entry: children "Name" and "Text" (ChatLogView finds them by these names).
        /// </summary>
        public static GameObject ChatEntryPrefab()
        {
            return Get("ChatEntry", () =>
            {
                var go = Ui.Prefab("ChatEntry");
                Rect(go, 600f, 30f);
                Rect(Ui.Text("Name", go).gameObject, 150f, 30f);
                Rect(Ui.Text("Text", go).gameObject, 450f, 30f);
                return go;
            });
        }

        /// <summary>
        /// Gives go a RectTransform of this size (UI objects have one in Unity).
        /// </summary>
        public static RectTransform Rect(GameObject go, float width, float height)
        {
            var rt = go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(width, height);
            return rt;
        }
    }
}
