/*
 * Switches to the weapon type in typeToSwitch when the current weapon is of another type and the
 * chase target lies strictly between distanceMin and distanceMax. It then releases any cover point
 * and returns true.
 */
using UnityEngine;
using dalvinia;

[CreateAssetMenuAttribute(menuName = "PluggableAI/Desitions/Switch To Weapon")]
public class AI_SwitchToWeaponDecision : AI_Decision
{
    public EBaseWeaponStatsWeaponType typeToSwitch = EBaseWeaponStatsWeaponType.melee;
    public float distanceMin = 4f;
    /// <summary>
    /// With both limits at the default of 4 the open range is empty, so the decision never fires
    /// until they differ.
    /// </summary>
    public float distanceMax = 4f;

    public override bool Decide(AI_StateController controller)
    {
        return SwitchToMelee(controller);
    }

    public bool SwitchToMelee(AI_StateController controller)
    {
        if (controller.weapons.GetCurrentWeapon().weaponType != typeToSwitch && controller.chaseTarget)
        {
            float targetDistance = Vector3.Distance(controller.transform.position, controller.chaseTarget.position);
            if (targetDistance > distanceMin && targetDistance < distanceMax)
            {
                // Only the melee and rifle types trigger a weapon change; any other type still
                // returns true and releases cover.
                if (typeToSwitch == EBaseWeaponStatsWeaponType.melee)
                {
                    controller.weapons.TakeMeleeWeapon();
                }
                else if (typeToSwitch == EBaseWeaponStatsWeaponType.rifle)
                {
                    controller.weapons.TakeMainHandWeapon();
                }
                if (controller.coverTarget)
                {
                    controller.coverTarget.capturedBy = null;
                    controller.coverTarget = null;
                }

                return true;
            }
        }

        return false;
    }
}
