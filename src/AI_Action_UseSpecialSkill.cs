/*
 * Keeps the move animation running and, if a special skill exists, stops the current weapon and
 * launches the skill at the chase target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu (menuName = "PluggableAI/Actions/Use Special Skill")]
public class AI_Action_UseSpecialSkill : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        UseSpecialSkill(controller);
    }

    private void UseSpecialSkill(AI_StateController controller)
    {
        controller.AnimatorMove();
        if(controller.specialSkill)
        {
            controller.weapons.CurrentWeaponStopShooting();
            // The skillStarted guard keeps a running skill from being retriggered every tick.
            if (!controller.specialSkill.skillStarted)
            {
                controller.specialSkill.tagetTransform = controller.chaseTarget;
                controller.specialSkill.UseEffect();
            }
        }
    }
}
