// Stand-in for PUN classic's PhotonPlayer: here only the local player exists.
public class PhotonPlayer
{
    public readonly bool isLocal;

    private string nickName = string.Empty;

    internal PhotonPlayer(bool isLocal)
    {
        this.isLocal = isLocal;
    }

    /// <summary>
    /// 1 while offline or in a room (this client is the room's first and only actor), -1 otherwise.
    /// </summary>
    public int ID
    {
        get { return PhotonNetwork.LocalPlayerId; }
    }

    public string name
    {
        get { return nickName; }
        set { nickName = value ?? string.Empty; }
    }

    public bool isMasterClient
    {
        get { return isLocal && PhotonNetwork.isMasterClient; }
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", ID, name, isMasterClient ? "(master)" : "");
    }
}
