/*
 * Plays a timed jump-in for the controller. It first equips a weapon. On the first tick it hides
 * the model, lifts it 100 units, turns on free-fall and starts the jump. Once animationJumpInTimer
 * seconds have passed, it restores the layer, position and animation. When the landing time has
 * also passed, it marks the jump as done.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/JumpInAnimated")]
public class AI_Action_JumpInAnimated : AI_Action
{
    public float animationJumpInTimer = 1f;
    public float animationLandingTimer = 1f;
    public float jumpFrom = 15f;
    public override void Act(AI_StateController controller)
    {
        JumpInAnimated(controller);
    }


    private void JumpInAnimated(AI_StateController controller)
    {
        // Uses the main-hand weapon when one exists and a melee start isn't requested; otherwise
        // uses melee. The animator's WeaponType is set to 1 or 0 to match.
        if (controller.weapons.mainHandWeapon && !controller.weapons.startWithMeleeWeapon)
        {
            controller.weapons.TakeMainHandWeapon();
            controller.weapons.animator.SetInteger("WeaponType", 1);
        }
        else
        {
            controller.weapons.TakeMeleeWeapon();
            controller.weapons.animator.SetInteger("WeaponType", 0);
        }

        // The controller's animationJumpInTimer holds the jump start time, with 0 meaning the jump
        // hasn't started. For example, with a start at 10 s, a jump of 1 s and a landing of 1 s:
        // the landing branch runs from 11 s on, and after 12 s the timer is set to -1.
        if (controller.animationJumpInTimer == 0)
        {
            controller.gameObject.layer = 0;
            controller.animator.gameObject.transform.localPosition = Vector3.up * 100;
            controller.HideGraphicObject(true);
            controller.animator.SetBool("FreeFly", true);
            controller.animationJumpInTimer = Time.time;
            controller.JumpFromAnimation(jumpFrom, animationJumpInTimer);
        }
        else if (controller.animationJumpInTimer + animationJumpInTimer < Time.time)
        {
            // Layer switches to 0 for the jump and back to 9 on landing.
            controller.gameObject.layer = 9;
            controller.animator.SetBool("FreeFly", false);
            controller.animator.gameObject.transform.localPosition = Vector3.zero;
            controller.StopJumpingAnimation();
            if (controller.animationJumpInTimer + animationJumpInTimer + animationLandingTimer < Time.time)
            {
                controller.animationJumpInTimer = -1;
            }
        }
    }
}
