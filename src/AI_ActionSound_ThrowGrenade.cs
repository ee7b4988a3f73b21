/*
 * Plays the controller's grenade-throw sound each time the action runs.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/ActionSounds/ThrowGrenade")]
public class AI_ActionSound_ThrowGrenade : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        controller.Sound_ThrowGrenade();
    }
}
