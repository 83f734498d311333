/*
 * Holds the game's tuning values in one ScriptableObject with common, character and AI sections.
 * It is loaded from Resources under the class name and cached in a static field on first access to
 * Instance. The AI section turns each base range into a per-level range by dividing it by
 * Pow(level + F, P), so a higher level gives a larger divisor when P and level + F are positive.
 * The attributes at the end carry a label string, a display group number, or a format string for a
 * per-level range; the percent variant's Calculate multiplies the range by 100.
 */
using System;
using UnityEngine;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲームメイン用の設定情報
    /// </summary>
    public class GameMainSetting : ScriptableObject
    {
        /// <summary>
        /// 一般設定
        /// </summary>
        [SerializeField, GameMainSettingComment("一般設定")]
        CommonSetting common;

        /// <summary>
        /// キャラクタ設定
        /// </summary>
        [SerializeField, GameMainSettingComment("キャラクタ設定")]
        CharacterSetting character;

        /// <summary>
        /// AI 設定
        /// </summary>
        [SerializeField, GameMainSettingComment("AI設定")]
        AISetting ai;

        /// <summary>
        /// 設定データをロードする
        /// </summary>
        /// <returns>ロードした設定データ</returns>
        /// <exception cref="InvalidOperationException">設定データのロードに失敗</exception>
        public static GameMainSetting Load()
        {
            // The asset must be named GameMainSetting and sit in a Resources folder; otherwise
            // Resources.Load returns null, which becomes an InvalidOperationException instead of a
            // null setting.
            string settingAssetName = typeof(GameMainSetting).Name;
            GameMainSetting settingAsset = Resources.Load<GameMainSetting>(settingAssetName);
            if (settingAsset == null)
            {
                throw new InvalidOperationException(string.Format("{0}は見つかりません。", settingAssetName));
            }
            return settingAsset;
        }

        /// <summary>
        /// 設定のインスタンス
        /// </summary>
        static GameMainSetting instance;

        /// <summary>
        /// 設定のインスタンスを取得
        /// </summary>
        public static GameMainSetting Instance
        {
            get
            {
                // Loads only on first access. After that the cached asset is returned until
                // RefreshInstance loads it again.
                return instance ?? RefreshInstance();
            }
        }

        public static GameMainSetting RefreshInstance()
        {
            // Reloads from Resources, replaces the cached instance and returns the new value.
            return instance = Load();
        }

        /// <summary>
        /// 一般設定
        /// </summary>
        public CommonSetting Common
        {
            get
            {
                return common;
            }
        }

        /// <summary>
        /// キャラクタ設定
        /// </summary>
        public CharacterSetting Character
        {
            get
            {
                return character;
            }
        }

        /// <summary>
        /// AI 設定
        /// </summary>
        public AISetting AI
        {
            get
            {
                return ai;
            }
        }

        /// <summary>
        /// 一般的な設定
        /// </summary>
        [Serializable]
        public class CommonSetting
        {
            /// <summary>
            /// NPCの最大数
            /// </summary>
            [GameMainSettingComment("NPCの最大数"), Range(0, 5)]
            public int MaxNpcCount = 3;
        }

        /// <summary>
        /// キャラクター設定
        /// </summary>
        [Serializable]
        public class CharacterSetting
        {
            /// <summary>
            /// 移動スピード
            /// </summary>
            [GameMainSettingComment("移動スピード")]
            public float MoveSpeed = 100.0f;

            /// <summary>
            /// 体力消耗スピード (走り)
            /// </summary>
            [GameMainSettingComment("体力消耗スピード（走り）")]
            public float HealthConsumeSpeedOnRun = 100.0f;

            /// <summary>
            /// 体力消耗スピード (ダッシュ)
            /// </summary>
            [GameMainSettingComment("体力消耗スピード（ダッシュ）")]
            public float HealthConsumeSpeedOnDash = 200.0f;

            /// <summary>
            /// 体力回復スピード
            /// </summary>
            [GameMainSettingComment("体力回復スピード")]
            public float HealthRecoverySpeed = 100.0f;

            /// <summary>
            /// ホールドの消耗スピード
            /// </summary>
            [GameMainSettingComment("ホールドの消耗スピード")]
            public float HoldOnConsumeSpeed = 100.0f;

            /// <summary>
            /// ホールドの回復スピード
            /// </summary>
            [GameMainSettingComment("ホールドの回復スピード")]
            public float HoldOnRecoverySpeed = 100.0f;
        }

        /// <summary>
        /// AI 設定
        /// </summary>
        [Serializable]
        public class AISetting
        {
            /// <summary>
            /// P and F are the exponent and the offset of the level divisor used by every per-level
            /// range below.
            /// </summary>
            [SerializeField, GameMainSettingComment("Pow(Level + F, P)のP"), EditorDisplayGroup(-1)]
            float p = 1.0f;

            [SerializeField, GameMainSettingComment("Pow(Level + F, P)のF"), EditorDisplayGroup(-1)]
            float f = 1.0f;

            /// <summary>
            /// 危険状態判定処理を行うベース値
            /// </summary>
            [EditorDisplayGroup(0)]
            public FloatRange DangerCheckIntervalBase = new FloatRange(1.0f, 3.0f);

            [EditorDisplayGroup(0), DrawAISettingValue("危険状態判定処理を行う間隔: {0}sec - {1}sec")]
            public FloatRange DangerCheckInterval(int level)
            {
                // Example with the defaults P = 1 and F = 1: level 1 gives a divisor of Pow(2, 1)
                // = 2, so the base range of 1 to 3 seconds is divided by 2; level 3 gives a
                // divisor of 4.
                return DangerCheckIntervalBase / GetLevelValue(level);
            }

            /// <summary>
            /// ホールド時に危険状態判定処理を行うベース値
            /// </summary>
            [EditorDisplayGroup(1)]
            public FloatRange HoldOnDangerCheckIntervalBase = new FloatRange(1.0f, 2.0f);

            [EditorDisplayGroup(1), DrawAISettingValue("ホールド時に危険状態判定処理を行う間隔: {0}sec - {1}sec")]
            public FloatRange HoldOnDangerCheckInterval(int level)
            {
                // Uses the same divisor as DangerCheckInterval, applied to the hold-on base range
                // of 1 to 2 seconds.
                return HoldOnDangerCheckIntervalBase / GetLevelValue(level);
            }

            /// <summary>
            /// ホールドを解除するホールド値の割合のベース値
            /// </summary>
            [EditorDisplayGroup(2)]
            public FloatRange HoldOnCancelHoldOnRateRangeBase = new FloatRange(0.2f, 1.0f);

            [EditorDisplayGroup(2), DrawAISettingValuePercent("ホールドを解除するホールド値の割合 : {0}% - {1}%")]
            public FloatRange HoldOnCancelHoldOnRateRange(int level)
            {
                // A rate range, shown through the percent attribute; with the defaults at level 1,
                // the base range of 0.2 to 1.0 is divided by 2.
                return HoldOnCancelHoldOnRateRangeBase / GetLevelValue(level);
            }

            /// <summary>
            /// 休息が必要な体力の割合のベース値
            /// </summary>
            [EditorDisplayGroup(3)]
            public FloatRange RestRequiredHealhRateRangeBase = new FloatRange(0.3f, 1.2f);

            [EditorDisplayGroup(3), DrawAISettingValuePercent("休息が必要な体力の割合 : {0}% - {1}%")]
            public FloatRange RestRequiredHealhRateRange(int level)
            {
                // Same scheme for the health rate below which rest is needed. The base upper end
                // is 1.2, and at level 0 with the defaults the divisor is 1, so that end stays
                // above full health.
                return RestRequiredHealhRateRangeBase / GetLevelValue(level);
            }

            /// <summary>
            /// AI状態変化の遅延時間のベース値
            /// </summary>
            [EditorDisplayGroup(4)]
            public FloatRange StateChangeIntervalBase = new FloatRange(1.0f, 3.0f);

            [EditorDisplayGroup(4), DrawAISettingValue("AI状態変化の遅延時間の範囲 : {0}sec - {1}sec")]
            public FloatRange StateChangeInterval(int level)
            {
                // The delay range before an AI state change, divided by the same level value.
                return StateChangeIntervalBase / GetLevelValue(level);
            }

            /// <summary>
            /// 危険状態判定処理を行う敵との最大距離
            /// </summary>
            [GameMainSettingComment("危険状態判定処理を行う敵との最大距離 (m)"), EditorDisplayGroup(5)]
            public float DangerDistance = 6.0f;

            /// <summary>
            /// ホールドを行うホールド値の割合
            /// </summary>
            [GameMainSettingComment("ホールドを行うホールド値の割合"), Range(0.0f, 1.0f), EditorDisplayGroup(6)]
            public float HoldOnAllowHoldOnRate = 0.4f;

            /// <summary>
            /// 休息をやめる体力値の割合
            /// </summary>
            [GameMainSettingComment("休息をやめる体力値の割合"), Range(0.0f, 1.0f), EditorDisplayGroup(7)]
            public float RestCancelHealhRate = 0.8f;

            /// <summary>
            /// 敵へとダッシュする距離
            /// </summary>
            [GameMainSettingComment("敵へとダッシュする距離 (m)"), EditorDisplayGroup(8)]
            public FloatRange DashToEnemyDistanceRange = new FloatRange(3.0f, 8.0f);

            /// <summary>
            /// Divisor for all per-level ranges: (level + F) raised to P. With the defaults it is
            /// level + 1, so level 0 divides by 1.
            /// </summary>
            float GetLevelValue(int level)
            {
                return Mathf.Pow(level + f, p);
            }
        }
    }

    /// <summary>
    /// May be applied only to fields, once each; it holds a label string, read back through
    /// Comment.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class GameMainSettingCommentAttribute : Attribute
    {
        public GameMainSettingCommentAttribute(string comment)
        {
            Comment = comment;
        }

        public string Comment { get; private set; }
    }

    /// <summary>
    /// Attaches one integer group to any member. The AI section uses -1 for the formula parameters
    /// and 0 to 8 for its settings; each base range shares its group with the method that derives
    /// its per-level range.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class EditorDisplayGroupAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorDisplayGroupAttribute"/> class.
        /// </summary>
        /// <param name="group">Group.</param>
        public EditorDisplayGroupAttribute(int group)
        {
            this.group = group;
        }

        readonly int group;

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <value>The group.</value>
        public int Group
        {
            get
            {
                return group;
            }
        }
    }

    /// <summary>
    /// Draw ai setting value attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DrawAISettingValueAttribute : Attribute
    {
        /// <summary>
        /// A format string whose {0} and {1} take the two ends of a range.
        /// </summary>
        readonly string format;

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawAISettingValueAttribute"/> class.
        /// </summary>
        /// <param name="format">Format.</param>
        public DrawAISettingValueAttribute(string format)
        {
            this.format = format;
        }

        /// <summary>
        /// Calculate the specified val.
        /// </summary>
        /// <param name="val">Value.</param>
        protected virtual FloatRange Calculate(FloatRange val)
        {
            // The base version returns the range unchanged; subclasses override it to convert the
            // value.
            return val;
        }

        /// <summary>
        /// Draw the specified method.
        /// </summary>
        /// <param name="method">Method.</param>
        public void Draw(Func<FloatRange> method)
        {
        }
    }

    /// <summary>
    /// Used on rate ranges: a rate of 0.2 becomes 20, matching the % in their format strings.
    /// </summary>
    public class DrawAISettingValuePercentAttribute : DrawAISettingValueAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawAISettingValuePercentAttribute"/> class.
        /// </summary>
        /// <param name="format">Format.</param>
        public DrawAISettingValuePercentAttribute(string format)
            : base(format)
        {
        }

        /// <summary>
        /// Calculate the specified val.
        /// </summary>
        /// <param name="val">Value.</param>
        protected override FloatRange Calculate(FloatRange val)
        {
            return val * 100.0f;
        }
    }
}
