using System;
using UnityEngine;

namespace Fenroro.GameMain
{
    /// <summary>
    /// float の範囲 (Min から Max)。GameMainSetting の AI 設定が、レベルで割ったり表示用に掛けたりして使う。
    /// </summary>
    [Serializable]
    public class FloatRange : IRange<float>
    {
        [SerializeField]
        float min;

        [SerializeField]
        float max;

        /// <summary>
        /// The serializer creates an empty range (0..0) with this constructor.
        /// </summary>
        public FloatRange()
        {
        }

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float Min
        {
            get { return min; }
            set { min = value; }
        }

        public float Max
        {
            get { return max; }
            set { max = value; }
        }

        /// <summary>
        /// Divides both bounds, e.g. 1..3 / 2 gives 0.5..1.5.
        /// </summary>
        public static FloatRange operator /(FloatRange range, float value)
        {
            return new FloatRange(range.min / value, range.max / value);
        }

        public static FloatRange operator *(FloatRange range, float value)
        {
            return new FloatRange(range.min * value, range.max * value);
        }
    }
}
