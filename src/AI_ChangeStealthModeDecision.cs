/*
 * Decision asset that turns an agent's stealth on or off, as activateStealth says, and reports
 * whether it did. Three triggers are tried in order: a random roll, taking damage and a nearby
 * player. The first that fires calls controller.Stealth and returns true. The first two triggers
 * also wait until stealthTime seconds have passed since stealthTimer, and turning stealth on
 * stamps stealthTimer with the current time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Stealth Mode")]
public class AI_ChangeStealthModeDecision : AI_Decision
{
    public bool activateStealth;
    public float chanceToActivateStealth;
    public bool useOnPlayerNearby;
    public float distanceToPlayer;
    public bool activateOnDamage;
    public float chanceToActivateStealthOnDamage;
    public bool useOnRandom = true;

    public override bool Decide(AI_StateController controller)
    {
        bool AI_ChangeStealthModeDecision = StealthModeDecision(controller);
        return AI_ChangeStealthModeDecision;
    }

    public bool StealthModeDecision(AI_StateController controller)
    {
        // A stealthTime of zero blocks every trigger.
        if (controller.stealthTime == 0)
            return false;

        // When turning stealth off, a stealthTimer of zero or less means it was never stamped, so
        // there is nothing to end.
        if (!activateStealth && controller.stealthTimer <= 0)
            return false;

        // A chance of zero passes without a roll; any other chance needs useOnRandom, and a chance
        // of 30 passes about 30 percent of rolls.
        if (chanceToActivateStealth == 0 || (useOnRandom && Random.Range(0f, 100f) < chanceToActivateStealth))
        {
            // Example: stealthTimer 10 and stealthTime 5 pass only once Time.time exceeds 15.
            if (!activateStealth && controller.stealthTimer + controller.stealthTime < Time.time)
            {
                controller.Stealth(activateStealth);
                return true;
            }
            else
            if (activateStealth && controller.stealthTimer + controller.stealthTime < Time.time)
            {
                controller.stealthTimer = Time.time;
                controller.Stealth(activateStealth);
                return true;
            }
        }

        if (activateOnDamage && controller.isUnderAttack > 0f)
        {
            if (chanceToActivateStealthOnDamage == 0 || (useOnRandom && Random.Range(0f, 100f) < chanceToActivateStealthOnDamage))
            {
                if (!activateStealth && controller.stealthTimer + controller.stealthTime < Time.time)
                {
                    controller.Stealth(activateStealth);
                    return true;
                }
                else
                if (activateStealth && controller.stealthTimer + controller.stealthTime < Time.time)
                {
                    controller.stealthTimer = Time.time;
                    controller.Stealth(activateStealth);
                    return true;
                }
            }
        }

        // One player inside distanceToPlayer is enough, with no roll and no timer wait.
        if (useOnPlayerNearby && GameRoomManager.instance)
        {
            foreach (var player in GameRoomManager.instance.playersList)
            {
                if (Vector3.Distance(player.transform.position, controller.transform.position) < distanceToPlayer)
                {
                    if (!activateStealth)
                    {
                        controller.Stealth(activateStealth);
                        return true;
                    }
                    else
                    if (activateStealth)
                    {
                        controller.stealthTimer = Time.time;
                        controller.Stealth(activateStealth);
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
