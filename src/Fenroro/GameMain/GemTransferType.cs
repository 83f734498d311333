/*
 * Describes a gem transfer between sides A and B, from None through either direction to Complete.
 */
namespace Fenroro.GameMain
{
    public enum GemTransferType
    {
        None,
        AToB,
        BToA,
        Complete,
    }
}
