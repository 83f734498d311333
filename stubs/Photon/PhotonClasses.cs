// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour (callbacks reach these virtuals by name).
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = PhotonView.Get(this);
                }
                return pvCache;
            }
        }
    }

    /// <summary>
    /// Empty virtuals for the callbacks PhotonNetwork sends by name. OnPhotonRandomJoinFailed is the
    /// object[] form only, so a parameterless method of that name in a subclass (PUNTrigger) stays a
    /// separate method that is called too.
    /// </summary>
    public class PunBehaviour : Photon.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }

        public virtual void OnLeftRoom() { }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }

        public virtual void OnCreatedRoom() { }

        public virtual void OnJoinedLobby() { }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }

        public virtual void OnDisconnectedFromPhoton() { }

        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }

        public virtual void OnJoinedRoom() { }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }

        public virtual void OnConnectedToMaster() { }
    }
}
