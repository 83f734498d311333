/*
 * Offers a static SetDirty hook taking an Fsm; its body is empty, so calls do nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class UpdateHelper
	{
        public static void SetDirty(Fsm fsm)
        {
		}
	}
}
