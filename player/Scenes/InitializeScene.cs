// The "Initialize" scene (boot): Initialize with its texts, logo and buttons, and the objects that live
// across scenes: GameManager with its AudioSources, NowLoading, AdMob and SpeciesContainer.
using Fenroro;
using GoogleMobileAds.Api;
using Obtanix.GoogleMobileAds;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the boot scene in one call to Build, filling the fields of each object from its own
    /// helper.
    /// </summary>
    public static class InitializeScene
    {
        /// <summary>
        /// The persistent objects are made before AddBoot, so they already exist when the
        /// Initialize object is added last.
        /// </summary>
        public static void Build()
        {
            AddGameManager();
            AddNowLoading();
            AddAdMob();
            AddSpeciesContainer();
            AddBoot();
        }

        private static void AddBoot()
        {
            var canvas = Ui.Make<Canvas>("Canvas").gameObject;
            var init = Ui.Make<Initialize>("Initialize");
            Ui.Set(init, "appleId", "000000000");
            Ui.Set(init, "textJ", Ui.Text("TextJ", canvas).gameObject);
            Ui.Set(init, "textE", Ui.Text("TextE", canvas).gameObject);
            // Ui.Button takes init.UpdateButton as the click handler. updateButton stores the
            // button's GameObject, while retryButton stores the Button component and gets no
            // handler here.
            init.updateButton = Ui.Button("UpdateButton", canvas, "UPDATE", init.UpdateButton).gameObject;
            init.retryButton = Ui.Button("RetryButton", canvas, "RETRY");
            var logoBG = Ui.Image("LogoBG", canvas).gameObject;
            Ui.Set(init, "logoBG", logoBG);
            // The logo image is a child of LogoBG, so the two are stored as separate fields.
            Ui.Set(init, "screenLogo", Ui.Image("Logo", logoBG));
        }

        private static void AddGameManager()
        {
            var manager = Ui.Make<GameManager>("GameManager");
            // BGM and SE are separate child AudioSources, so music and effects can play at the
            // same time.
            var bgm = Ui.Make<AudioSource>("BGM", manager.gameObject);
            bgm.clip = Ui.Clip("bgm");
            bgm.loop = true;
            // The music starts when the game calls SetBgm(true), not with the scene.
            bgm.playOnAwake = false;
            var se = Ui.Make<AudioSource>("SE", manager.gameObject);
            se.playOnAwake = false;
            Ui.Set(manager, "bgm", bgm);
            Ui.Set(manager, "se", se);
            Ui.Set(manager, "onButton", Ui.Clip("onButton"));
            Ui.Set(manager, "offButton", Ui.Clip("offButton"));
            // These three clips are stored on the manager itself, not on either AudioSource.
            Ui.Set(manager, "regist", Ui.Clip("regist"));
        }

        private static void AddNowLoading()
        {
            var view = Ui.Make<NowLoading>("NowLoading");
            // NowLoading and the Connecting scene's ConnectingView share LoadingView, differing
            // only in the label.
            LoadingView(view, "NOW LOADING");
        }

        /// <summary>
        /// The children of a loading view (NowLoading, ConnectingView): two scrolling bars, the mask,
        /// three dots and the English label, set into its fields bar1, bar2, mask, dot and textE.
        /// </summary>
        public static void LoadingView(Component view, string label)
        {
            var root = view.gameObject;
            Ui.Set(view, "bar1", Ui.Image("Bar1", root).gameObject);
            Ui.Set(view, "bar2", Ui.Image("Bar2", root).gameObject);
            Ui.Set(view, "mask", Ui.Image("Mask", root).gameObject);
            // The three dots are named Dot0 to Dot2 and stored in that order.
            var dots = new GameObject[3];
            for (int i = 0; i < dots.Length; i++)
            {
                dots[i] = Ui.Image("Dot" + i, root).gameObject;
            }
            Ui.Set(view, "dot", dots);
            Ui.Set(view, "textE", Ui.Text("LoadingText", root, label));
        }

        private static void AddAdMob()
        {
            var admob = Ui.Make<AdMob>("AdMob");
            var banner = Ui.Part(admob, "bannerSetting");
            Ui.Set(banner, "_androidId", "test-banner-android");
            Ui.Set(banner, "_iOSId", "test-banner-ios");
            // Only the banner gets a position; the interstitial and rewarded settings are given
            // ids only.
            Ui.Set(banner, "_position", AdPosition.Bottom);
            var interstitial = Ui.Part(admob, "interstitialSetting");
            Ui.Set(interstitial, "_androidId", "test-interstitial-android");
            Ui.Set(interstitial, "_iOSId", "test-interstitial-ios");
            var video = Ui.Part(admob, "rewardedVideoSetting");
            Ui.Set(video, "_androidId", "test-rewarded-android");
            Ui.Set(video, "_iOSId", "test-rewarded-ios");
            // An empty array leaves the field set to a value with no ids in it.
            Ui.Set(admob, "testDeviceIds", new string[0]);
        }

        private static void AddSpeciesContainer()
        {
            var container = Ui.Make<SpeciesContainer>("SpeciesContainer");
            // field, stamina, recovery, speed, power: bars show stat / 100.
            Species(container, "frogger", "Frogger", 50, 60, 70, 40);
            Species(container, "mouse", "Mouse", 40, 70, 90, 30);
            Species(container, "tortoise", "Tortoise", 90, 50, 30, 70);
            Species(container, "rabit", "Rabit", 45, 55, 95, 35);
            Species(container, "sheep", "Sheep", 70, 60, 50, 50);
            Species(container, "teddyBear", "TeddyBear", 75, 65, 45, 65);
            Species(container, "babyDragon", "BabyDragon", 60, 40, 60, 90);
            Species(container, "lumberjack3", "Lumberjack3", 80, 45, 50, 85);
            Species(container, "lumberjack2", "Lumberjack2", 85, 40, 45, 80);
            Species(container, "man", "Man", 65, 55, 65, 60);
            Species(container, "woman", "Woman", 55, 70, 65, 50);
            Species(container, "boy", "Boy", 50, 60, 80, 45);
            Species(container, "girl", "Girl", 45, 75, 75, 40);
        }

        /// <summary>
        /// Ui.Part returns the settings object held in the container field named field, e.g.
        /// frogger. Its model is a new prefab with a MeshRenderer, and its icon is the sprite named
        /// after the species, e.g. Frogger gives FroggerIcon.
        /// </summary>
        private static void Species(SpeciesContainer container, string field, string name, int stamina, int recovery, int speed, int power)
        {
            var setting = Ui.Part(container, field);
            Ui.Set(setting, "Stamina", stamina);
            Ui.Set(setting, "Recovery", recovery);
            Ui.Set(setting, "Speed", speed);
            Ui.Set(setting, "Power", power);
            var model = Ui.Prefab(name);
            model.AddComponent<MeshRenderer>();
            Ui.Set(setting, "Prefab", model);
            Ui.Set(setting, "icon", Ui.Sprite(name + "Icon"));
        }
    }
}
