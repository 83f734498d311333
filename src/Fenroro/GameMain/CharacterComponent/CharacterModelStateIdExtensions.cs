/*
 * Answers, for a CharacterModelStateId value, whether that state is weak, moving or attacking. The
 * three queries read a table that reflection builds once from the enum's public static fields, so
 * every query is one dictionary lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Fenroro.GameMain.CharacterComponent
{
    /// <summary>
    /// CharacterModelStateId の各メンバーに付いた CharacterModelStateAttribute を読む。
    /// </summary>
    public static class CharacterModelStateIdExtensions
    {
        /// <summary>
        /// Read once; a member without the attribute gets one with every flag false.
        /// </summary>
        static readonly Dictionary<CharacterModelStateId, CharacterModelStateAttribute> Attributes =
            typeof(CharacterModelStateId)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .ToDictionary(
                    x => (CharacterModelStateId)x.GetValue(null),
                    x => (CharacterModelStateAttribute)Attribute.GetCustomAttribute(x, typeof(CharacterModelStateAttribute))
                         ?? new CharacterModelStateAttribute());

        public static bool IsMoving(this CharacterModelStateId id)
        {
            // The table holds only declared members, so a value cast from an integer that matches
            // no member throws KeyNotFoundException here and in the other two queries.
            return Attributes[id].IsMoving;
        }

        public static bool IsWeak(this CharacterModelStateId id)
        {
            return Attributes[id].IsWeak;
        }

        public static bool IsAttacking(this CharacterModelStateId id)
        {
            return Attributes[id].IsAttacking;
        }
    }
}
