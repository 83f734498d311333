/*
 * Each frame, while an Animator and a main camera exist, feeds camera-relative stick input into a
 * Locomotion built on this object's Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LocomotionPlayer : MonoBehaviour
{
    protected Animator animator;

    private float speed;
    private float direction;

    private Locomotion locomotion;

    void Start()
    {
        animator = this.GetComponent<Animator>();
        this.locomotion = new Locomotion(this.animator);
    }

    void Update()
    {
        if (animator && Camera.main)
        {
            JoystickToEvents.Do(transform, Camera.main.transform, ref speed, ref direction);
            // Rescales to a 0..6 speed and a -180..180 degree turn.
            this.locomotion.Do(speed * 6, direction * 180);
        }
    }
}
