/*
 * When the controller's chase point is an alert point whose console isn't alerted yet, it turns
 * toward the point, starts the alert, releases the point and plays the console animation;
 * otherwise it does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu (menuName = "PluggableAI/Actions/UseAlert")]
public class AI_Action_UseAlert : AI_Action
{
    public override void Act(AI_StateController controller)
    {
        UseAlert(controller);
    }

    private void UseAlert(AI_StateController controller)
    {
        if(controller.chaseTargetPoint
            && controller.chaseTargetPoint.pointType == ENavigationPointType.alert
            && controller.chaseTargetPoint.alertConsole.isAlerted == false)
        {
            Vector3 targetNormal = controller.chaseTargetPoint.transform.position;
			targetNormal.y = 0;
            controller.transform.LookAt(targetNormal);
            controller.chaseTargetPoint.alertConsole.AlertStart();
            // The point is released and cleared here, so this action fires once per chase point.
            controller.chaseTargetPoint.capturedBy = null;
			controller.chaseTargetPoint = null;
            controller.UseConsoleAnimation();
        }
    }
}
