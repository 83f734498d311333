// Stand-in for PUN classic's PhotonView: view id, owner, instantiation data, observed components, RPC by method name.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField]
    private int viewIdField;

    /// <summary>
    /// viewID / PhotonNetwork.MAX_VIEW_IDS: the owning player's ID, 0 for a scene object.
    /// </summary>
    public int ownerId;

    /// <summary>
    /// The viewID of the object's first view when it came from PhotonNetwork.Instantiate, else 0.
    /// </summary>
    public int instantiationId;

    public bool isRuntimeInstantiated;

    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;

    /// <summary>
    /// Components whose OnPhotonSerializeView(PhotonStream, PhotonMessageInfo) is called while this view is mine.
    /// </summary>
    public List<Component> ObservedComponents = new List<Component>();

    private object[] instantiationDataField;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            viewIdField = value;
        }
    }

    public bool isSceneView
    {
        get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS == 0; }
    }

    /// <summary>
    /// Owned by the local player, or a scene object while this client is master.
    /// </summary>
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    public object[] instantiationData
    {
        get
        {
            if (instantiationDataField == null)
            {
                instantiationDataField = PhotonNetwork.FindInstantiationData(instantiationId);
            }
            return instantiationDataField;
        }
        set { instantiationDataField = value; }
    }

    /// <summary>
    /// A view placed in a scene without an id gets a fresh scene view id here.
    /// </summary>
    protected void Awake()
    {
        if (viewIdField == 0)
        {
            viewID = PhotonNetwork.AllocateViewID(0);
        }
        PhotonNetwork.RegisterView(this);
    }

    protected void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters);
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    public override string ToString()
    {
        return string.Format("View ({0}) on {1}{2}", viewID, this != null ? gameObject.name : "GO==null", isSceneView ? " (scene)" : string.Empty);
    }
}
