/*
 * Awake subscribes an empty handler to the lock-on icon manager's Lockon event.
 */
using UnityEngine;
using Obtanix;
using Obtanix.Photon;
using UniRx;

namespace Fenroro.GameMain
{
	public class WorldUIView : MonoBehaviour
	{
		[SerializeField]
		LockonTargetIconManager lockonTargetIconManager;

		private void Awake ()
		{
		
			lockonTargetIconManager.Lockon.AddListener (target => {
			});

		}
	}
}
