/*
 * Binds the in-game HUD widgets to plain properties and events for other code: two sliders shown
 * inverted, a navigation image toggle, hold-on, rush and stop press-and-hold buttons, and a chat
 * input with its log. Awake wires each button's pointer down and up to the IsHoldon, IsRush and
 * IsStop properties. Those properties raise their change events only when the value actually
 * flips. Awake also picks which control layout to show from OptionSetting.ControlType. The
 * navigation toggle's ValueChanged drives NavigationFrame visibility, and Start turns it on after
 * Awake has subscribed. Chat text leaves the view only through ChatSend, either when editing ends
 * or when the field is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using EventHandler = UIEventListener;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲーム画面Viewスクリプト。パフォーマンス上UpdateやLateUpdateメソッドは実装していません。
    /// </summary>
    public class GameView : MonoBehaviour
    {
        /// <summary>
        /// Health is stored inverted on the slider: with maxValue 100, a slider value of 30 reads
        /// as 70, and setting 70 puts the slider at 30.
        /// </summary>
        public float HealthValue
        {
            get { return this.healthSlider.maxValue - this.healthSlider.value; }
            set { this.healthSlider.value = this.healthSlider.maxValue - value; }
        }

        /// <summary>
        /// Same inversion as HealthValue, applied to the hold-on slider.
        /// </summary>
        public float HoldonValue
        {
            get { return this.holdonSlider.maxValue - this.holdonSlider.value; }
            set { this.holdonSlider.value = this.holdonSlider.maxValue - value; }
        }

        public bool NavigationVisible
        {
            get { return this.naviToggle.Value; }
            set { this.naviToggle.Value = value; }
        }

        /// <summary>
        /// Setting this goes through SetChatInputVisible with sendOnClose left true, so hiding the
        /// field sends any pending text.
        /// </summary>
        public bool ChatVisible
        {
            get { return this.chatInput.gameObject.activeSelf; }
            set { SetChatInputVisible(value); }
        }

        /// <summary>
        /// Rush, hold-on and stop each fire their change event only on a real flip. If both buttons
        /// for one action are held, pressing the second raises nothing, and releasing either one
        /// raises false.
        /// </summary>
        public bool IsRush
        {
            get { return this.isRush; }
            set
            {
                if (this.isRush == value) return;
                this.isRush = value;
                this.IsRushChanged.Invoke(value);
            }
        }

        public bool IsHoldon
        {
            get { return this.isHoldon; }
            set
            {
                if (this.isHoldon == value) return;
                this.isHoldon = value;
                this.IsHoldonChanged.Invoke(value);
            }
        }

        public bool IsStop
        {
            get { return this.isStop; }
            set
            {
                if (this.isStop == value) return;
                this.isStop = value;
                this.IsStopChanged.Invoke(value);
            }
        }

        public bool IsChatInputFocused
        {
            get
            {
                return this.chatInput.isFocused;
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        public readonly GameEvent Back = new GameEvent();
        /// <summary>
        /// チャットを送ります
        /// </summary>
        public readonly GameEvent<string> ChatSend = new GameEvent<string>();

        /// <summary>
        /// Raised by the matching property setters with the new value, and not raised when a
        /// property is set to the value it already has.
        /// </summary>
        public readonly GameEvent<bool> IsRushChanged = new GameEvent<bool>();
        public readonly GameEvent<bool> IsHoldonChanged = new GameEvent<bool>();
        public readonly GameEvent<bool> IsStopChanged = new GameEvent<bool>();

        [SerializeField]
        private Slider healthSlider;
        [SerializeField]
        private Slider holdonSlider;

        [SerializeField]
        private ImageToggle naviToggle;

        [SerializeField]
        private EventHandler holdonButton;
        [SerializeField]
        private EventHandler rushButton;

        [SerializeField]
        private EventHandler holdonButton2;
        [SerializeField]
        private EventHandler rushButton2;

        [SerializeField]
        private EventHandler stopButton;

        [SerializeField]
        private NavigationFrame navigation;

        [SerializeField]
        private InputField chatInput;

        [SerializeField]
        private GameObject virtualController;

        [SerializeField]
        private ChatLogView chatView;

        /// <summary>
        /// Backing fields for the press-and-hold state; only the property setters write them, so
        /// the change events stay in step with the stored values.
        /// </summary>
        private bool isRush;
        private bool isHoldon;
        private bool isStop;

        /// <summary>
        /// Pairs a UI Toggle with an Image and two sprites. Initialize must run before the toggle
        /// is clicked, so that clicks are relayed through ChangeValue to ValueChanged.
        /// </summary>
        [System.Serializable]
        private class ImageToggle : IInitializable
        {
            public event System.Action<bool> ValueChanged = a => { };

            public bool Value
            {
                get { return this.toggle.isOn; }
                set
                {
                    // Returns early when unchanged, so assigning the current value raises no
                    // ValueChanged.
                    if (this.Value == value) return;
                    ChangeValue(value);
                }
            }

            [SerializeField]
            private Toggle toggle;
            [SerializeField]
            private Image image;
            [SerializeField]
            private Sprite on;
            [SerializeField]
            private Sprite off;

            public void Initialize()
            {
                // Clicks route through ChangeValue. Writing the same value back to isOn there does
                // not retrigger the Toggle's onValueChanged, so this does not loop.
                this.toggle.onValueChanged.AddListener(value =>
                {
                    ChangeValue(value);
                });
                UpdateImage(this.toggle.isOn);
            }

            /// <summary>
            /// Unlike the Value setter, this raises ValueChanged even when the toggle is already in
            /// that state; Start relies on this.
            /// </summary>
            public void ChangeValue(bool value)
            {
                this.toggle.isOn = value;
                UpdateImage(value);
                this.ValueChanged.Invoke(value);
            }

            private void UpdateImage(bool value)
            {
            }
        }

        private interface IInitializable
        {
            void Initialize();
        }

        private void Awake()
        {
            foreach (var toggle in new IInitializable[] { this.naviToggle })
            {
                toggle.Initialize();
            }

            // Each button sets its flag on press and clears it on release. The second hold-on and
            // rush buttons belong to the other layout and drive the same properties.
            this.holdonButton.onPointerDown.AddListener(_ =>
            {
                IsHoldon = true;
            });

            this.holdonButton.onPointerUp.AddListener(_ =>
            {
                IsHoldon = false;
            });

            this.rushButton.onPointerDown.AddListener(_ =>
            {
                IsRush = true;
            });

            this.rushButton.onPointerUp.AddListener(_ =>
            {
                IsRush = false;
            });

            this.holdonButton2.onPointerDown.AddListener(_ =>
            {
                IsHoldon = true;
            });

            this.holdonButton2.onPointerUp.AddListener(_ =>
            {
                IsHoldon = false;
            });

            this.rushButton2.onPointerDown.AddListener(_ =>
            {
                IsRush = true;
            });

            this.rushButton2.onPointerUp.AddListener(_ =>
            {
                IsRush = false;
            });

            this.stopButton.onPointerDown.AddListener(_ =>
            {
                IsStop = true;
            });

            this.stopButton.onPointerUp.AddListener(_ =>
            {
                IsStop = false;
            });

            this.naviToggle.ValueChanged += value =>
            {
                SetNavigationVisible(value);
            };

            // Control type 0 shows the first button set's parent together with the virtual
            // controller. Any other value shows the second set and hides the controller.
            if (OptionSetting.ControlType == 0)
            {
                this.holdonButton.transform.parent.gameObject.SetActive(true);
                this.holdonButton2.transform.parent.gameObject.SetActive(false);
                this.virtualController.SetActive(true);
            }
            else
            {
                this.holdonButton.transform.parent.gameObject.SetActive(false);
                this.holdonButton2.transform.parent.gameObject.SetActive(true);
                this.virtualController.SetActive(false);
            }

            // When editing ends, non-empty text is sent. The field is cleared in both cases, so an
            // empty submit just resets it.
            this.chatInput.onEndEdit.AddListener(text =>
            {
                if (!string.IsNullOrEmpty(text))
                {
                    this.ChatSend.Invoke(text);
                }
                this.chatInput.text = string.Empty;
            });
        }

        void Start()
        {
            // Runs after Awake has subscribed to ValueChanged, so this both turns the toggle on
            // and shows the navigation frame.
            this.naviToggle.ChangeValue(true);
        }

        public void ToggleNavigationVisible()
        {
            this.navigation.Visible = !this.navigation.Visible;
        }

        public void SetNavigationVisible(bool value)
        {
            this.navigation.Visible = value;
        }

        /// <summary>
        /// Flips based on whether the input field's GameObject is active. When this closes the
        /// field, sendOnClose decides whether pending text is sent.
        /// </summary>
        public void ToggleChatInputVisible(bool sendOnClose = true)
        {
            SetChatInputVisible(!this.chatInput.gameObject.activeSelf, sendOnClose);
        }

        /// <summary>
        /// Shows or hides the input field and chat log together. Hiding sends any unsent text in
        /// the field when sendOnClose is true, and drops it otherwise.
        /// </summary>
        public void SetChatInputVisible(bool value, bool sendOnClose = true)
        {
            if (value)
            {
                this.chatInput.gameObject.SetActive(true);
                this.chatView.SetVisible(true);
            }
            else
            {
                this.chatInput.gameObject.SetActive(false);
                // The text is read and the field cleared before ChatSend fires, so handlers see an
                // empty field.
                var text = this.chatInput.text;
                this.chatInput.text = string.Empty;
                if (sendOnClose && !string.IsNullOrEmpty(text))
                {
                    this.ChatSend.Invoke(text);
                }
                this.chatView.SetVisible(false);
            }
        }
    }
}
