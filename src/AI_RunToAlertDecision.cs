/*
 * Searches a sphere of radius lookRange around the character on the ScriptEvents layer for an
 * alert navigation point that nobody has captured and whose console is not yet alerted. It claims
 * the first such point found and makes it the chase target.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Run To Alert")]
public class AI_RunToAlertDecision : AI_Decision
{
    public float lookRange = 4f;

    public override bool Decide(AI_StateController controller)
    {
        return RunToAlert(controller);
    }

    public bool RunToAlert(AI_StateController controller)
    {
        LayerMask layerScriptMask = LayerMask.GetMask("ScriptEvents");

        Collider[] navigationPointsG = Physics.OverlapSphere(controller.transform.position, lookRange, layerScriptMask);

        foreach (var item in navigationPointsG)
        {
            AI_NavigationPoint navPoint = item.GetComponent<AI_NavigationPoint>();
            // Because capturedBy is checked here, a point claimed by one character is skipped by
            // others running this decision.
            if (navPoint && navPoint.pointType == ENavigationPointType.alert && !navPoint.capturedBy && !navPoint.alertConsole.isAlerted)
            {
                navPoint.capturedBy = controller.gameObject;
                controller.chaseTarget = navPoint.transform;
                controller.chaseTargetPoint = navPoint;
                return true;
            }
        }

        return false;
    }
}
