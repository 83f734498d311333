using UnityEngine;

namespace Fenroro.GameMain
{
	/// <summary>
	/// 陣地の役割を持つコンポーネント
	/// </summary>
	public class TeamBase : MonoBehaviour, IGemOwner, ITeamObject, IUnityComponent
	{
		[SerializeField]
		private TeamId teamId;

		[SerializeField]
		private Transform gemPosition;

		public TeamId TeamId { get { return teamId; } }

		public bool IsTeamBase { get { return true; } }

		/// <summary>
		/// Both gem slots are read from the anchor on each access, so they follow it if it moves.
		/// The second slot sits 2 units above the first.
		/// </summary>
		public Vector3 GemPosition1 { get { return gemPosition.position; } }
		public Vector3 GemPosition2 { get { return gemPosition.position + Vector3.up * 2f; } }

		/// <summary>
		/// 表示されている宝玉。
		/// </summary>
		public Gem Gem1 { get; set; }
		/// <summary>
		/// まだ表示されて居ない宝玉。
		/// </summary>
		public Gem Gem2 { get; set; }

		/// <summary>
		/// 所有者を示すOwnerId
		/// </summary>
		public int GemOwnerId
		{
			// Red maps to the red base id, and every other team value maps to the blue base id.
			get { return teamId == TeamId.Red ? GemOwnerIds.RedTeamBase : GemOwnerIds.BlueTeamBase; }
		}

		/// <summary>
		/// 宝玉を盗めるかどうか
		/// </summary>
		/// <param name="from">盗みを試みている存在を指定する</param>
		public bool IsStealable(IGemOwner from)
		{
			// 陣地は常に宝玉を盗むことができる
			return true;
		}

		/// <summary>
		/// 宝玉が自分の所有下から移動したときに呼ばれるメソッド
		/// </summary>
		/// <param name="to">移動後の所有者</param>
		void IGemOwner.OnOwnGemTransfered(IGemOwner to)
		{
			// 陣地は宝玉を所有しないため処理は無し
		}

		/// <summary>
		/// These explicit implementations return the MonoBehaviour's own transform and gameObject,
		/// so code holding this base as an IUnityComponent reaches the Unity objects.
		/// </summary>
		Transform IUnityComponent.transform
		{
			get { return base.transform; }
		}

		GameObject IUnityComponent.gameObject
		{
			get { return base.gameObject; }
		}
	}
}
