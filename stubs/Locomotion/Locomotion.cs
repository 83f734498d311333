// Stand-in for the Mecanim locomotion sample's Locomotion class: passes speed and direction to the Animator.
using UnityEngine;

public class Locomotion
{
    private readonly Animator animator;

    public Locomotion(Animator animator)
    {
        this.animator = animator;
    }

    public void Do(float speed, float direction)
    {
        animator.SetFloat("Speed", speed);
        animator.SetFloat("Direction", direction);
    }
}
