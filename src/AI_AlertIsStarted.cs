/*
 * Decision asset that reports whether an agent's alert has begun. By default it succeeds when the
 * agent's chase point is an alert point whose console is alerted. Before returning it faces the
 * point, releases it and plays the console animation. It also succeeds when there is no chase
 * point at all. With checkIfAlertActuallyExists set, it succeeds only while the chase point is an
 * alert point.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Alert Is Started (or exists check)")]
public class AI_AlertIsStarted : AI_Decision
{
    public bool checkIfAlertActuallyExists;

    public override bool Decide(AI_StateController controller)
    {
        bool alertIsStarted = AlertIsStarted(controller);
        return alertIsStarted;
    }

    public bool AlertIsStarted(AI_StateController controller)
    {
        if (!checkIfAlertActuallyExists)
        {
            if (controller.chaseTargetPoint && controller.chaseTargetPoint.pointType == ENavigationPointType.alert
                && controller.chaseTargetPoint.alertConsole.isAlerted)
            {
                var lookPos = controller.chaseTargetPoint.transform.position;
                lookPos.y = 0f;
                controller.transform.LookAt(lookPos);

                controller.chaseTargetPoint.capturedBy = null;
                controller.chaseTargetPoint = null;
                controller.UseConsoleAnimation();
                return true;
            }
            else if (!controller.chaseTargetPoint)
                return true;
        }
        else
        {
            if (controller.chaseTargetPoint && controller.chaseTargetPoint.pointType == ENavigationPointType.alert)
                return true;
        }
        return false;
    }
}
