using System;

namespace Fenroro.GameMain.CharacterComponent
{
    /// <summary>
    /// CharacterModelStateId の各状態の性質。付いていない性質は false。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class CharacterModelStateAttribute : Attribute
    {
        /// <summary>
        /// 攻撃中の相手に宝石を奪われる状態
        /// </summary>
        public bool IsWeak { get; set; }

        /// <summary>
        /// 移動している状態
        /// </summary>
        public bool IsMoving { get; set; }

        /// <summary>
        /// 弱い状態の相手から宝石を奪える状態
        /// </summary>
        public bool IsAttacking { get; set; }
    }
}
