/*
 * Plays the controller's death sound each time the action runs.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/ActionSounds/Death")]
public class AI_ActionSound_Death : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        controller.Sound_Death();
    }
}
