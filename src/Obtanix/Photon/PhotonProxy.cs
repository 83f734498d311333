using UnityEngine;

namespace Obtanix.Photon
{
    /// <summary>
    /// The few PhotonNetwork members the game asks for, in one place.
    /// </summary>
    public static class PhotonProxy
    {
        public static bool IsMasterClient
        {
            get { return PhotonNetwork.isMasterClient; }
        }

        /// <summary>
        /// PUN's own offline mode, so that RPCs sent while offline come back to this client.
        /// </summary>
        public static bool OfflineMode
        {
            get { return PhotonNetwork.offlineMode; }
            set { PhotonNetwork.offlineMode = value; }
        }

        public static int PlayerId
        {
            get { return PhotonNetwork.player.ID; }
        }

        public static bool IsInRoom
        {
            get { return PhotonNetwork.inRoom; }
        }

        /// <summary>
        /// Does nothing outside a room (offline the game joins none).
        /// </summary>
        public static void SetCurrentRoomVisibleAndOpen(bool visibleAndOpen)
        {
            var room = PhotonNetwork.room;
            if (room == null) return;

            room.visible = visibleAndOpen;
            room.open = visibleAndOpen;
        }

        /// <summary>
        /// An object owned by this player, made from the prefab of that name in Resources.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            return PhotonNetwork.Instantiate(prefabName, position, rotation, 0);
        }

        /// <summary>
        /// An object owned by the room (controlled by the master client), made from the prefab of that name
        /// in Resources.
        /// </summary>
        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation)
        {
            return PhotonNetwork.InstantiateSceneObject(prefabName, position, rotation, 0, null);
        }
    }
}
