/*
 * A team's gem that follows its current owner. Each frame the owner positions it, and ChangeOwner
 * moves it between owners while keeping each owner's gem count in step.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Fenroro.GameMain
{
    /// <summary>
    /// 宝石
    /// </summary>
    public class Gem : MonoBehaviour
    {
        /// <summary>
        /// チームID
        /// </summary>
        [SerializeField]
        TeamId teamId;

        /// <summary>
        /// チームID
        /// </summary>
        public TeamId TeamId
        {
            get { return teamId; }
        }

        /// <summary>
        /// 所有者
        /// </summary>
        public IGemOwner Owner { get; private set; }

        void Update()
        {
            if (Owner != null)
            {
                Owner.UpdateGemPosition(this);
            }
        }

        /// <summary>
        /// 所有者を変える
        /// </summary>
        /// <param name="owner"></param>
        public void ChangeOwner(IGemOwner owner)
        {
            // Reassigning the current owner does nothing, so that owner is not asked to decrease
            // and then increase again.
            if(Owner == owner)
            {
                return;
            }

            if (Owner != null)
            {
                Owner.DecreaseOwnGem(this);
            }
            Owner = owner;
            // owner must not be null: the new owner is called without a check, after the old owner
            // has released the gem.
            Owner.IncreaseOwnGem(this);
        }
    }
}
