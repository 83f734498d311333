// The "Help" scene (SceneHelp over a HelpView scene object) and the HelpView prefab that Title and
// SelectCharacter instantiate.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class HelpScene
    {
        private static GameObject prefab;

        public static void Build()
        {
            var help = Ui.Make<SceneHelp>("SceneHelp");
            Ui.Set(help, "helpView", HelpView(Ui.Make("HelpView")));
        }

        /// <summary>
        /// The HelpView prefab asset, made once until the engine is reset.
        /// </summary>
        public static HelpView Prefab()
        {
            if (prefab == null)
            {
                prefab = Ui.Prefab("HelpView");
                HelpView(prefab);
            }
            return prefab.GetComponent<HelpView>();
        }

        /// <summary>
        /// A HelpView on root: a horizontal scroll area ("HelpScroll") whose content ("HelpPages") holds
        /// three pages 800 apart, only the first shown, and the close button ("HelpCloseButton").
        /// </summary>
        private static HelpView HelpView(GameObject root)
        {
            var scroll = Ui.Make<ScrollRect>("HelpScroll", root);
            scroll.gameObject.AddComponent<RectTransform>();
            scroll.vertical = false;
            var content = Ui.Make("HelpPages", scroll.gameObject).AddComponent<RectTransform>();
            scroll.content = content;
            var pages = new GameObject[3];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = Ui.Text("HelpPage" + (i + 1), content.gameObject, "Help page " + (i + 1) + " of 3").gameObject;
                pages[i].transform.localPosition = new Vector3(800f * i, 0f, 0f);
                pages[i].SetActive(i == 0);
            }
            var view = root.AddComponent<HelpView>();
            Ui.Set(view, "closeButton", Ui.Button("HelpCloseButton", root, "CLOSE"));
            Ui.Set(view, "view", content);
            Ui.Set(view, "sr", scroll);
            Ui.Set(view, "page", pages);
            return view;
        }
    }
}
