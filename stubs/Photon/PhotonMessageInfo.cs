// Stand-in for PUN classic's PhotonMessageInfo: who sent an RPC / serialization, when, and through which view.
public struct PhotonMessageInfo
{
    private readonly double timeStamp;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        timeStamp = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return timeStamp; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
    }
}
