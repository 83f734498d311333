// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, Event): nothing is drawn, no control is ever pressed.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            name = string.Empty;
            normal = new GUIStyleState();
        }

        public string name { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; }

        // as in Unity: the style of that name in the current skin
        public static implicit operator GUIStyle(string str)
        {
            GUIStyle style = GUI.skin.FindStyle(str);
            if (style == null)
            {
                style = new GUIStyle();
                style.name = str;
            }
            return style;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUISkin()
        {
            box = new GUIStyle();
            button = new GUIStyle();
            label = new GUIStyle();
            textField = new GUIStyle();
            customStyles = new GUIStyle[0];
        }

        public GUIStyle box { get; set; }

        public GUIStyle button { get; set; }

        public GUIStyle label { get; set; }

        public GUIStyle textField { get; set; }

        public GUIStyle[] customStyles { get; set; }

        public GUIStyle FindStyle(string styleName)
        {
            // Only customStyles are searched here. Unity's skin also finds its built-in styles,
            // such as box or button, by name.
            foreach (GUIStyle style in customStyles)
            {
                if (style != null && style.name == styleName)
                {
                    return style;
                }
            }
            return null;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public sealed class Event
    {
        private static readonly Event currentEvent = new Event();

        // never null here, and no key is ever pressed
        public static Event current
        {
            get { return currentEvent; }
        }

        public KeyCode keyCode { get; set; }
    }

    public class GUI
    {
        private static GUISkin defaultSkin;
        private static GUISkin currentSkin;

        // setting null goes back to the default skin, as in Unity
        public static GUISkin skin
        {
            get
            {
                if (currentSkin != null)
                {
                    return currentSkin;
                }
                if (defaultSkin == null)
                {
                    // The default here is a blank skin whose styles have no names or settings,
                    // unlike Unity's built-in skin.
                    defaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                }
                return defaultSkin;
            }
            set { currentSkin = value; }
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return false;
        }

        public static void FocusControl(string name)
        {
        }

        public static void SetNextControlName(string name)
        {
        }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption();
        }
    }
}
