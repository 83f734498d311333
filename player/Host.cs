// The player's host: does Unity's part around the engine stand-in (settings, scenes, frames) and runs
// the player's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Host drives one simulated pointer gesture at a time. Press stores the target and a fresh
    /// PointerEventData, Move updates them and may start a drag, and Release clears them and ends
    /// with either an end-drag or a click. Execute is the text entry point over the public Load,
    /// Wait, Find and Screen.
    /// </summary>
    public class Host
    {
        // Pointer travel before a press turns into a drag, as EventSystem's drag threshold.
        private const float DragThreshold = 5f;

        /// <summary>
        /// The object that received the current press and that gets the gesture's drag and release
        /// events; null between gestures.
        /// </summary>
        private GameObject pressed;
        /// <summary>
        /// The event data shared by every event of one gesture; Move and Up check it for null to
        /// report that no pointer is down.
        /// </summary>
        private PointerEventData pointer;
        /// <summary>
        /// Set once the threshold is crossed, so BeginDrag is sent once per gesture and Release
        /// chooses EndDrag instead of a click.
        /// </summary>
        private bool dragging;

        /// <summary>
        /// Resets the engine with these settings and registers every scene builder.
        /// prefsPath: the PlayerPrefs file (null: the engine's default). httpProxy: null uses http_proxy.
        /// </summary>
        public Host(string prefsPath = null, string version = "1.0.0", string httpProxy = null,
            string bundleIdentifier = "com.example.game", SystemLanguage language = SystemLanguage.English)
        {
            // The prefs path is only overridden when one is given, so otherwise the engine keeps
            // its default.
            if (prefsPath != null)
            {
                EngineHost.PlayerPrefsPath = prefsPath;
            }
            EngineHost.Version = version;
            EngineHost.HttpProxy = httpProxy;
            EngineHost.BundleIdentifier = bundleIdentifier;
            EngineHost.Language = language;
            EngineHost.Reset();
            Scenes.RegisterAll();
        }

        /// <summary>
        /// True once the quit command has run.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>
        /// Loads a scene as SceneManager.LoadScene does, and runs the frame at whose end it loads.
        /// </summary>
        public void Load(string scene)
        {
            // LoadScene takes effect at the end of a frame, so this frame is what makes the new
            // scene active before Load returns.
            SceneManager.LoadScene(scene);
            EngineHost.Frame();
        }

        /// <summary>
        /// Runs frames for this many seconds of game time.
        /// </summary>
        public void Wait(float seconds)
        {
            EngineHost.RunSeconds(seconds);
        }

        /// <summary>
        /// The active GameObject of this name, or null.
        /// </summary>
        public GameObject Find(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>
        /// Runs one command line and returns its output ("" when it has none). After each command but
        /// wait, screen and quit one frame runs, so its effects show. A command's NAME may be NAME#k for
        /// the k-th active object of that name (from 1, in the order screen lists them), e.g. the clones
        /// "click LockonTargetIcon(Clone)#2".
        /// </summary>
        public string Execute(string commandLine)
        {
            // A limit of three parts keeps everything after the second word together. So "type
            // NameField hello world" passes "hello world" as the text, and "down Obj 10 20" passes
            // "10 20" as one string that Down splits again.
            var parts = commandLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return "";
            }
            var command = parts[0].ToLowerInvariant();
            // args may be empty here; a missing argument is reported later, when Arg throws an
            // ArgumentException.
            var args = new List<string>(parts).GetRange(1, parts.Length - 1);
            string output;
            try
            {
                // wait, screen and quit return straight away, so no extra frame runs after them;
                // every other command breaks out to the frame below.
                switch (command)
                {
                    case "wait":
                        Wait(Number(args, 0));
                        return "";
                    case "screen":
                        return Screen();
                    case "quit":
                        Quit = true;
                        return "";
                    case "click":
                        output = Click(Arg(args, 0));
                        break;
                    case "type":
                        output = Type(Arg(args, 0), args.Count > 1 ? args[1] : "");
                        break;
                    case "toggle":
                        output = Toggle(Arg(args, 0));
                        break;
                    case "slide":
                        output = Slide(Arg(args, 0), Number(args, 1));
                        break;
                    case "down":
                        output = Down(Arg(args, 0), args.Count > 1 ? args[1] : null);
                        break;
                    case "move":
                        output = Move(Number(args, 0), Number(args, 1));
                        break;
                    case "up":
                        output = Up();
                        break;
                    case "key":
                        output = Key(Arg(args, 0), Arg(args, 1));
                        break;
                    case "pause":
                        // Only the exact argument "on" passes true; anything else, including "ON",
                        // passes false.
                        EngineHost.ApplicationPause(Arg(args, 0) == "on");
                        output = "";
                        break;
                    default:
                        return "unknown command: " + command;
                }
            }
            catch (ArgumentException e)
            {
                return e.Message;
            }
            // This frame runs only after a command succeeds, so its effects appear in the next
            // screen listing.
            EngineHost.Frame();
            return output;
        }

        private string Click(string name)
        {
            // A Button is invoked directly through onClick. Any other object gets a press and
            // release at its screen position, which sends PointerDown, PointerUp and then
            // PointerClick, because no move came between them to set dragging.
            var go = Named(name);
            var button = go.GetComponent<Button>();
            if (button == null)
            {
                var position = ScreenPosition(go);
                Press(go, position);
                return Release();
            }
            // onClick is invoked only when the component is enabled and interactable; otherwise
            // the message becomes the command's output.
            if (!button.enabled || !button.interactable)
            {
                return name + ": button disabled";
            }
            button.onClick.Invoke();
            return "";
        }

        private string Type(string name, string text)
        {
            var field = Named<InputField>(name);
            // The text is set first and then onEndEdit is invoked with the same text. A missing
            // text argument sets the field to "".
            field.text = text;
            field.onEndEdit.Invoke(text);
            return "";
        }

        private string Toggle(string name)
        {
            var toggle = Named<Toggle>(name);
            // Each call flips the current state, so two toggles in a row restore it.
            toggle.isOn = !toggle.isOn;
            return "";
        }

        private string Slide(string name, float value)
        {
            // A Slider on the object is used first. Otherwise the object must have a Scrollbar, or
            // Named<Scrollbar> throws. The value is passed on unchanged.
            var go = Named(name);
            var slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                slider.value = value;
                return "";
            }
            Named<Scrollbar>(name).value = value;
            return "";
        }

        private string Down(string name, string position)
        {
            var go = Named(name);
            // The press point defaults to the object's screen position, and an "x y" argument
            // overrides it. For example, "down Obj 10 20" presses at (10,20), while a single
            // number fails with "missing argument".
            Vector2 at = ScreenPosition(go);
            if (position != null)
            {
                var xy = position.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                at = new Vector2(Number(xy, 0), Number(xy, 1));
            }
            Press(go, at);
            return "";
        }

        private string Move(float x, float y)
        {
            var at = new Vector2(x, y);
            if (pointer == null)
            {
                throw new ArgumentException("move: no pointer is down");
            }
            // delta is the step since the previous position: moves to (3,0) and then (8,0) give
            // deltas (3,0) and (5,0). The drag test below measures from pressPosition instead.
            pointer.delta = at - pointer.position;
            pointer.position = at;
            EngineHost.SetMouse(new Vector3(at.x, at.y, 0f), true);
            // Once dragging, the threshold is not checked again. The move that crosses it also
            // sends the first OnDrag.
            if (!dragging && (at - pointer.pressPosition).magnitude > DragThreshold)
            {
                dragging = true;
                pointer.dragging = true;
                Send<IBeginDragHandler>(pressed, h => h.OnBeginDrag(pointer));
            }
            if (dragging)
            {
                Send<IDragHandler>(pressed, h => h.OnDrag(pointer));
            }
            return "";
        }

        private string Up()
        {
            if (pointer == null)
            {
                throw new ArgumentException("up: no pointer is down");
            }
            // After a drag, the release sends EndDrag; without one, it sends a click.
            return Release();
        }

        private void Press(GameObject go, Vector2 at)
        {
            pressed = go;
            dragging = false;
            // Each press builds new event data, replacing any earlier gesture without sending it a
            // release.
            pointer = new PointerEventData(EventSystem.current);
            pointer.position = at;
            pointer.pressPosition = at;
            pointer.delta = Vector2.zero;
            EngineHost.SetMouse(new Vector3(at.x, at.y, 0f), true);
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(pointer));
        }

        private string Release()
        {
            // The gesture is copied to locals and the fields cleared first, and the events below
            // use the copies. Release is only reached with a pointer down, because Click presses
            // first and Up checks.
            var go = pressed;
            var data = pointer;
            pressed = null;
            pointer = null;
            EngineHost.SetMouse(new Vector3(data.position.x, data.position.y, 0f), false);
            if (go == null)
            {
                return "";
            }
            data.delta = Vector2.zero;
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            // PointerUp always comes first. A dragged gesture then ends with EndDrag and no click;
            // an undragged one ends with PointerClick.
            if (dragging)
            {
                dragging = false;
                data.dragging = false;
                Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
            }
            else
            {
                Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            }
            return "";
        }

        private string Key(string name, string state)
        {
            KeyCode key;
            // Key names are matched to KeyCode names case-insensitively, so "space" and "Space"
            // both work. Any state other than "down" passes false.
            if (!Enum.TryParse(name, true, out key))
            {
                return "unknown key: " + name;
            }
            EngineHost.SetKey(key, state == "down");
            return "";
        }

        /// <summary>
        /// The scene's name, each active Text, InputField, Toggle, Slider, Scrollbar and Button (with its
        /// label) by GameObject name with its value, then each active object with a renderer and its position,
        /// then each active AudioSource: its clip while playing, and the last one-shot clip it played.
        /// </summary>
        public string Screen()
        {
            var s = new StringBuilder();
            s.AppendLine("scene " + EngineHost.ActiveSceneName);
            // Sections come in a fixed order: scene, texts, input fields, toggles, sliders,
            // scrollbars, buttons, renderers, audio sources.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                // A button's label is shown on the button's line.
                if (t.transform.parent == null || t.transform.parent.GetComponent<Button>() == null)
                {
                    s.AppendLine("Text " + t.gameObject.name + ": " + Quote(t.text));
                }
            }
            foreach (var f in UnityEngine.Object.FindObjectsOfType<InputField>())
            {
                s.AppendLine("InputField " + f.gameObject.name + ": " + Quote(f.text));
            }
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Toggle>())
            {
                s.AppendLine("Toggle " + t.gameObject.name + ": " + (t.isOn ? "on" : "off"));
            }
            foreach (var x in UnityEngine.Object.FindObjectsOfType<Slider>())
            {
                s.AppendLine("Slider " + x.gameObject.name + ": " + Format(x.value));
            }
            foreach (var x in UnityEngine.Object.FindObjectsOfType<Scrollbar>())
            {
                s.AppendLine("Scrollbar " + x.gameObject.name + ": " + Format(x.value));
            }
            foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                // The label is the first Text found on the button or its children; this is the
                // same Text the loop above leaves out.
                var label = b.GetComponentInChildren<Text>();
                s.AppendLine("Button " + b.gameObject.name + (label != null ? ": " + Quote(label.text) : "")
                    + (b.enabled && b.interactable ? "" : " (disabled)"));
            }
            foreach (var r in UnityEngine.Object.FindObjectsOfType<Renderer>())
            {
                var p = r.transform.position;
                s.AppendLine("Renderer " + r.gameObject.name + ": (" + Format(p.x) + ", " + Format(p.y) + ", " + Format(p.z) + ")");
            }
            foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                // A stopped source shows no clip. A playing one with no clip shows "".
                var state = a.isPlaying ? "playing " + Quote(a.clip != null ? a.clip.name : "") : "stopped";
                var oneShot = a.LastOneShot != null ? ", last one-shot " + Quote(a.LastOneShot.name) : "";
                s.AppendLine("AudioSource " + a.gameObject.name + ": " + state + oneShot);
            }
            // Removing the trailing '\n' characters leaves no final empty line after the last
            // entry.
            return s.ToString().TrimEnd('\n');
        }

        // Sends an event to the first of go and its parents that has a component handling it, to each
        // such component there, as ExecuteEvents does. Returns false when nothing handles it.
        private static bool Send<T>(GameObject go, Action<T> handle) where T : class
        {
            // The walk stops at the first level that has any handler, so parents never see an
            // event their child handled.
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (var component in t.gameObject.GetComponents<Component>())
                {
                    var handler = component as T;
                    var behaviour = component as Behaviour;
                    // A disabled Behaviour is skipped, so a disabled handler lets the event go on
                    // to the parent. Components that are not Behaviours have no enabled flag and
                    // always count.
                    if (handler != null && (behaviour == null || behaviour.enabled))
                    {
                        handlers.Add(handler);
                    }
                }
                // Handlers are collected before any is called, and each handler on that object
                // receives the event, in GetComponents order.
                if (handlers.Count > 0)
                {
                    foreach (var handler in handlers)
                    {
                        handle(handler);
                    }
                    return true;
                }
            }
            return false;
        }

        // The object's screen position: a UI object's own position, a world object's through the main
        // camera, else the screen's centre.
        private static Vector2 ScreenPosition(GameObject go)
        {
            // For a UI object, the transform's world x and y are used directly as screen pixels,
            // and z is dropped.
            if (go.GetComponent<RectTransform>() != null)
            {
                return new Vector2(go.transform.position.x, go.transform.position.y);
            }
            var camera = Camera.main;
            if (camera != null)
            {
                var p = camera.WorldToScreenPoint(go.transform.position);
                return new Vector2(p.x, p.y);
            }
            // With no main camera this is the screen centre; a 1920 by 1080 screen gives
            // (960,540).
            return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        }

        // The active object of this name, or by NAME#k the k-th (from 1) of that name.
        private static GameObject Named(string name)
        {
            // An exact match wins, so a name that really contains '#' is still found. For
            // "Icon(Clone)#2" with no exact match, mark is 11 and k is 2, so the second object
            // named "Icon(Clone)" is chosen.
            var go = GameObject.Find(name);
            var mark = name.LastIndexOf('#');
            int k;
            // mark > 0 requires a name before '#'. A suffix of 0 or below, or one that is not an
            // int, falls through to the error.
            if (go == null && mark > 0 && int.TryParse(name.Substring(mark + 1), out k) && k > 0)
            {
                var same = Array.FindAll(UnityEngine.Object.FindObjectsOfType<GameObject>(), g => g.name == name.Substring(0, mark));
                // A k larger than the number of matches leaves go null, which ends in the same
                // error as an unknown name.
                go = k <= same.Length ? same[k - 1] : null;
            }
            if (go == null)
            {
                throw new ArgumentException("no active object named " + name);
            }
            return go;
        }

        private static T Named<T>(string name) where T : Component
        {
            // Callers never get null, because a missing component throws with the object and type
            // names.
            var component = Named(name).GetComponent<T>();
            if (component == null)
            {
                throw new ArgumentException(name + " has no " + typeof(T).Name);
            }
            return component;
        }

        private static string Arg(IList<string> args, int index)
        {
            if (index >= args.Count)
            {
                throw new ArgumentException("missing argument");
            }
            return args[index];
        }

        private static float Number(IList<string> args, int index)
        {
            float value;
            // Invariant culture makes "0.5" parse the same way in every locale, and
            // NumberStyles.Float also accepts exponents such as "1e2". args[index] is in range
            // here because Arg has already checked it.
            if (!float.TryParse(Arg(args, index), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new ArgumentException("not a number: " + args[index]);
            }
            return value;
        }

        private static string Quote(string text)
        {
            // Null text shows as "", and newlines are escaped, so each entry stays on one line of
            // the screen listing.
            return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
        }

        private static string Format(float value)
        {
            // Shows at most two decimals with trailing zeros dropped: 0.5 gives "0.5", 1.256 gives
            // "1.26" and 3 gives "3".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
