using Zenject;
using UnityEngine;
using Fenroro.GameMain.EventMessages;
using Obtanix;
using Obtanix.Photon;
using Obtanix.Photon.ValueObjects;
using UniRx;
using Photon;

namespace Fenroro.GameMain
{
	public class WorldUIView : MonoBehaviour
	{
		[SerializeField]
		LockonTargetIconManager lockonTargetIconManager;

		private void Awake ()
		{
		
			// The listener is empty, so a lock-on raises nothing here.
			lockonTargetIconManager.Lockon.AddListener (target => {
			});

		}
	}
}
