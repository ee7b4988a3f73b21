/*
 * Plays the controller's take-cover sound each time the action runs.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/ActionSounds/TakeCover")]
public class AI_ActionSound_TakeCover : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        controller.Sound_TakeCover();
    }
}
