/*
 * Advances an attack cycle by one step on each tick where the controller is ready, tracked in
 * controller.attackState. With a cover target the cycle goes none, then cover, then attack, then
 * back to none, with a DelayAttack pause after each step. Without cover it alternates between
 * attack and none, and only moves on when the controller's doAttack flag is false. Bravery is
 * first capped at enemyStats.bravery and then rises on some steps; a negative value is reset to
 * zero instead of being raised.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Attack Target")]
public class AI_Action_AttackTarget : AI_Action
{
    /// <summary>
    /// Pause lengths in seconds passed to DelayAttack. The first three follow the cover cycle's
    /// steps; delayFromNoneState follows the start of a standing attack.
    /// </summary>
    public float delayNoneToCover = 2f;
    public float delayCoverToAttack = 1f;
    public float delayAttackToNone = 1f;
    public float delayFromNoneState = 0.2f;

    /// <summary>
    /// When false, the standing cycle advances without calling DelayAttack at all.
    /// </summary>
    public bool delayAttack = true;
    public override void Act(AI_StateController controller)
    {
        AttackTarget(controller);
    }

    private void AttackTarget(AI_StateController controller)
    {
        controller.AnimatorMove();
        // The agent halts while attacking unless runWhileShoot lets it keep moving. The stop flag
        // is only set while the agent is on the NavMesh.
        if (controller.navMeshAgent.isOnNavMesh)
            if (!controller.runWhileShoot)
                controller.navMeshAgent.isStopped = true;

        if (!controller.chaseTarget)
            return;

        // Each ready tick changes attackState exactly once, so a full cover cycle needs three
        // ready ticks.
        if (controller.attackReady)
        {
            if (controller.coverTarget)
            {
                // Caps bravery at the stat value: for example, a stat of 50 and a current value of
                // 60 gives 50.
                if (controller.enemyStats.bravery < controller.bravery)
                {
                    controller.bravery = controller.enemyStats.bravery;
                }
                if (controller.attackState == EAI_AttackState.none)
                {
                    controller.attackState = EAI_AttackState.cover;
                    controller.DelayAttack(delayNoneToCover);
                    controller.DebugText("cover");
                    controller.AnimatorAttackCover();
                }
                else if (controller.attackState == EAI_AttackState.cover)
                {
                    controller.attackState = EAI_AttackState.attack;
                    var doAttack = controller.DoAttack();
                    controller.DelayAttack(delayCoverToAttack);
                    controller.DebugText("attack");
                    controller.AnimatorAttackCover();
                    // A failed DoAttack adds 10 bravery, but a negative value goes to 0 instead,
                    // so -5 becomes 0 rather than 5.
                    if (!doAttack)
                    {
                        if (controller.bravery < 0)
                        {
                            controller.bravery = 0;
                        }
                        else
                            controller.bravery += 10;
                    }
                }
                else if (controller.attackState == EAI_AttackState.attack)
                {
                    controller.attackState = EAI_AttackState.none;
                    controller.DelayAttack(delayAttackToNone);
                    controller.DebugText("think");
                    controller.AnimatorAttackCover();
                    // Closing the cover cycle adds 2 bravery, again resetting a negative value to
                    // 0 instead of adding.
                    if (controller.bravery < 0)
                    {
                        controller.bravery = 0;
                    }
                    else
                        controller.bravery += 2;
                }
            }
            else
            {
                if (controller.chaseTarget)
                {
                    // With runWhileShoot, the agent keeps closing in while it is farther than
                    // attackDistanceMin. This undoes the stop applied above.
                    if (controller.runWhileShoot && Vector3.Distance(controller.chaseTarget.position, controller.transform.position) > controller.enemyStats.attackDistanceMin)
                    {
                        controller.navMeshAgent.isStopped = false;
                        controller.navMeshAgent.SetDestination(controller.chaseTarget.position);
                    }
                }

                if (controller.enemyStats.bravery < controller.bravery)
                {
                    controller.bravery = controller.enemyStats.bravery;
                }
                if (controller.attackState == EAI_AttackState.none || controller.attackState == EAI_AttackState.cover)
                {
                    if (!controller.doAttack)
                    {
                        controller.attackState = EAI_AttackState.attack;
                        controller.DoAttack();
                        if (delayAttack)
                            controller.DelayAttack(delayFromNoneState);
                        controller.AnimatorAttackStanding();
                    }
                }
                else if (controller.attackState == EAI_AttackState.attack)
                {
                    if (!controller.doAttack)
                    {
                        controller.attackState = EAI_AttackState.none;
                        if (delayAttack)
                            controller.DelayAttack(Random.Range(0.2f, 0.5f));
                        controller.AnimatorAttackStanding();
                        // Finishing a standing attack adds 1 bravery, with the same reset of
                        // negative values to 0.
                        if (controller.bravery < 0)
                        {
                            controller.bravery = 0;
                        }
                        else
                            controller.bravery += 1;
                    }
                }
            }

        }
    }
}
