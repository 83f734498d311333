// Stand-in for PUN classic's Room: the room this client created (or the offline room).
public class Room
{
    internal Room(string name, bool isOffline)
    {
        this.name = name;
        this.isOffline = isOffline;
        visible = true;
        open = true;
    }

    public readonly bool isOffline;

    public string name { get; private set; }

    /// <summary>
    /// Only a local flag here, unlike PUN, which also sends a change to the server when online.
    /// </summary>
    public bool visible { get; set; }

    public bool open { get; set; }

    public int maxPlayers { get; set; }

    public int playerCount
    {
        get { return PhotonNetwork.playerList.Length; }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", playerCount, maxPlayers);
    }
}
