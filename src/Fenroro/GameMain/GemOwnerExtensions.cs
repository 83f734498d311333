/*
 * Extension methods over IGemOwner that treat its two slots, Gem1 and Gem2, as an inventory of at
 * most two gems. Counting and listing look at both slots and skip empty ones. Adding fills an
 * empty slot and removing clears the slot holding the given gem, so a single gem can sit in either
 * slot. Positioning places a lone gem at the first position regardless of its slot.
 */
using System.Linq;
using UnityEngine;

namespace Fenroro.GameMain
{
    public static class GemOwnerExtensions
    {
        /// <summary>
        /// 所持している宝石を配列で返します。1個も持っていない場合は空の配列を返します。
        /// </summary>
        public static Gem[] GetGems(this IGemOwner target)
        {
            var gem1 = target.Gem1;
            var gem2 = target.Gem2;

            // The result is packed in slot order: index 0 is Gem1 when both are held, or whichever
            // slot is filled when only one is.
            if (gem1 == null && gem2 == null)
            {
                return new Gem[0];
            }
            else if (gem1 == null && gem2 != null)
            {
                return new Gem[] { gem2 };
            }
            else if (gem1 != null && gem2 == null)
            {
                return new Gem[] { gem1 };
            }
            else
            {
                return new Gem[] { gem1, gem2 };
            }
        }

        /// <summary>
        /// 所持宝石の中からランダムに1つ返します。1個も持っていない場合は InvalidOperationException を送出します。
        /// </summary>
        public static Gem GetRandomOwnGem(this IGemOwner target)
        {
            var gems = target.GetGems();
            if (gems.Count() == 0)
            {
                throw new System.InvalidOperationException();
            }
            // Random.Range with int arguments excludes the upper bound, so the index is always
            // within the array.
            return gems[Random.Range(0, gems.Count())];
        }

        /// <summary>
        /// 所持している宝石の数を返します。
        /// </summary>
        public static int GemCount(this IGemOwner target)
        {
            var count = 0;
            if (target.Gem1 != null)
            {
                count++;
            }
            if (target.Gem2 != null)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// 1個以上の宝石を所持している場合は true を返します。
        /// </summary>
        public static bool HasGem(this IGemOwner target)
        {
            return (target.GemCount() > 0);
        }

        /// <summary>
        /// 2個の宝石を所持している場合は true を返します。
        /// </summary>
        public static bool IsOwnFullCountGem(this IGemOwner target)
        {
            return !target.CanIncreaseOwnGem();
        }

        /// <summary>
        /// 所持宝石を増やせる場合は true を返します。
        /// </summary>
        public static bool CanIncreaseOwnGem(this IGemOwner target)
        {
            return (target.GemCount() < 2);
        }

        /// <summary>
        /// 宝石を1個増加させます。
        /// </summary>
        public static void IncreaseOwnGem(this IGemOwner target, Gem gem)
        {
            var count = target.GemCount();
            if (count == 2)
            {
                // もう増やせない。
                throw new System.InvalidOperationException();
            }
            if (count == 0)
            {
                target.Gem1 = gem;
            }
            else
            {
                // With one gem held, the empty slot is filled: Gem2 if Gem1 holds the gem,
                // otherwise Gem1.
                if (target.Gem2 == null)
                {
                    target.Gem2 = gem;
                }
                else
                {
                    target.Gem1 = gem;
                }
            }
        }

        /// <summary>
        /// 宝石を1個減少させます。
        /// </summary>
        public static void DecreaseOwnGem(this IGemOwner target, Gem gem)
        {
            var gems = target.GetGems();
            // Contains never matches null, since GetGems skips empty slots, so removing null
            // throws here.
            if (!gems.Contains(gem))
            {
                throw new System.InvalidOperationException();
            }

            // Since gem is held and non-null, equal slots mean the same gem sits in both. That
            // state is rejected rather than clearing one slot.
            if (target.Gem1 == target.Gem2)
            {
                // 起こらないはず。
                throw new System.InvalidProgramException("ありえない");
            }
            else if (target.Gem1 == gem)
            {
                target.Gem1 = null;
            }
            else if (target.Gem2 == gem)
            {
                target.Gem2 = null;
            }
            else
            {
                // 起こらないはず。
                throw new System.InvalidProgramException("ありえない");
            }
        }

        /// <summary>
        /// 宝石の配置位置をキャラクタの位置を基準に移動します。
        /// </summary>
        public static void UpdateGemPosition(this IGemOwner target, Gem gem)
        {
            var gems = target.GetGems();
            if (!gems.Contains(gem))
            {
                throw new System.InvalidOperationException();
            }

            var count = gems.Count();

            // A single gem always goes to GemPosition1, even when it sits in Gem2. With two gems,
            // Gem1 uses position 1 and Gem2 uses position 2.
            if (count == 1)
            {
                gem.transform.position = target.GemPosition1;
            }
            else if (gem == target.Gem1)
            {
                gem.transform.position = target.GemPosition1;
            }
            else
            {
                gem.transform.position = target.GemPosition2;
            }
        }
    }
}
