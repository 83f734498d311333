/// <summary>
/// Object whose state is written to or read from a PhotonStream during view serialization.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
