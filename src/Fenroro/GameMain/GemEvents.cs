/*
 * Payloads for two networked gem events. A completion carries the winning team and the shooter's
 * owner id. A transfer carries both owner ids and the transfer type. Each property is numbered by
 * its SerializableValueProperty index.
 */
using Obtanix.Photon.Serialization;

namespace Fenroro.GameMain
{
	/// <summary>
	/// 宝玉が完成したイベントの引数
	/// </summary>
	public class GemCompleteEventArgs : ISerializableValue
	{
		[SerializableValueProperty(0)]
		public TeamId WinTeamId { get; set; }

		[SerializableValueProperty(1)]
		public int ShooterOwnerId { get; set; }
	}

	/// <summary>
	/// 宝玉を移し替えたイベントの引数
	/// </summary>
	public class GemTransferEventArgs : ISerializableValue
	{
		[SerializableValueProperty(0)]
		public int OwnerIdA { get; set; }

		[SerializableValueProperty(1)]
		public int OwnerIdB { get; set; }

		[SerializableValueProperty(2)]
		public GemTransferType Type { get; set; }
	}
}
