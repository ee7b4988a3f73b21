/*
 * A ScriptableObject state for the controller's AI. UpdateState runs every action on the
 * controller, then evaluates the transitions whose frequency matches the one passed in, but only
 * when the spawner's PhotonView is owned locally. Every method returns at once while
 * controller.aiUpdateLocked is set, and DoTransitionActions runs the separate transitionActions
 * list when called.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/State")]
public class AI_State : ScriptableObject
{
    public AI_Action[] actions;
    public AI_Transition[] transitions;
    public AI_Action[] transitionActions;

    public Color sceneGizmoColor = Color.grey;

    public void UpdateState(AI_StateController controller, AI_DecisionFrequency frequency)
    {


        if (controller.aiUpdateLocked)
            return;
        DoActions(controller);






        if (controller.m_AI_Spawner.m_PhotonView.isMine)
            CheckTransitions(controller, frequency);
    }















    public void DoTransitionActions(AI_StateController controller)
    {
        if (controller.aiUpdateLocked)
            return;

        if (transitionActions == null)
            return;
        for (int i = 0; i < transitionActions.Length; i++)
        {
            transitionActions[i].Act(controller);
        }
    }

    private void DoActions(AI_StateController controller)
    {
        if (controller.aiUpdateLocked)
            return;

        if (actions == null)
            return;
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Act(controller);
        }
    }

    private void CheckTransitions(AI_StateController controller, AI_DecisionFrequency frequency)
    {

        if (controller.aiUpdateLocked)
            return;
        if (transitions == null)
            return;
        for (int i = 0; i < transitions.Length; i++)
        {
            if (transitions[i].frequency != frequency)
                continue;
            // Each matching transition moves the controller to its true or false state. All
            // matching transitions are evaluated in array order, so a later one may call
            // TransitionToState again in the same pass.
            bool decisionSucceeded = transitions[i].decision.Decide(controller);

            if (decisionSucceeded)
            {
                controller.TransitionToState(transitions[i].trueState);
            }
            else
            {
                controller.TransitionToState(transitions[i].falseState);
            }
        }
    }
}
