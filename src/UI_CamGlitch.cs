/*
 * Forwards glitch requests to an Animator: the Glitch and DamageGlitch triggers and the
 * DeathGlitch bool, doing nothing when no Animator is assigned.
 */
using UnityEngine;

public class UI_CamGlitch : MonoBehaviour
{
    public Animator animator;

    public void Glitch()
    {
        if (animator)
        {
            animator.SetTrigger("Glitch");
        }
    }

    public void GlitchDamage()
    {
        if (animator)
        {
            animator.SetTrigger("DamageGlitch");
        }
    }

    public void GlitchDeath(bool set)
    {
        if (animator)
        {
            animator.SetBool("DeathGlitch", set);
        }
    }
}
