namespace Obtanix.Photon
{
    /// <summary>
    /// A value received through an RPC, with PUN's information about its sender.
    /// </summary>
    public class RpcArgument<T>
    {
        public RpcArgument(T value, PhotonMessageInfo info)
        {
            Value = value;
            Info = info;
        }

        public T Value { get; private set; }

        public PhotonMessageInfo Info { get; private set; }
    }
}
