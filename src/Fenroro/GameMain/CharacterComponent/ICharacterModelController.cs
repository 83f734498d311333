/*
 * Contract for moving a character model: read-only Velocity, settable Speed and
 * AutoMoveToDestination, a destination getter and setter, and Move taking a distance vector.
 */
using UnityEngine;

namespace Fenroro.GameMain.CharacterComponent
{
    public interface ICharacterModelController
    {
        Vector3 Velocity { get; }

        float Speed { get; set; }

        bool AutoMoveToDestination { get; set; }

        Vector3 GetDestination();

        void SetDestination(Vector3 destination);

        void Move(Vector3 distance);
    }
}
