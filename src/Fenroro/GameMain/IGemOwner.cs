/*
 * Team object holding two gem slots with matching positions, identified by GemOwnerId, answering
 * IsStealable for another owner and notified through OnOwnGemTransfered.
 */
using UnityEngine;

namespace Fenroro.GameMain
{
    public interface IGemOwner : ITeamObject
    {
        int GemOwnerId { get; }
        Gem Gem1 { get; set; }
        Gem Gem2 { get; set; }

        Vector3 GemPosition1 { get; }
        Vector3 GemPosition2 { get; }

        bool IsStealable(IGemOwner from);

        void OnOwnGemTransfered(IGemOwner to);
    }
}
