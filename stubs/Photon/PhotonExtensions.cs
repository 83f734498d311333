// Stand-in for PUN classic's GameObject extension GetPhotonView.
using UnityEngine;

public static class PhotonGameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}
