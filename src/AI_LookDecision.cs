/*
 * Decision asset that finds a living player for the agent to chase and reports whether it has one.
 * A current chase target with health above zero keeps the decision true at once. Otherwise, unless
 * the agent is scared, it searches by a sphere cast from the eyes checked for line of sight, or,
 * with lookThroughWalls, by choosing the nearest suitable player from controller.GetPlayers(). On
 * a find it sets chaseTarget, frees any cover target and calls SyncCoverAndChaseTargets.
 */
using UnityEngine;
using System.Collections.Generic;
using dalvinia;

[CreateAssetMenu(menuName = "PluggableAI/Desitions/Look")]
public class AI_LookDecision : AI_Decision
{
    public bool lookThroughWalls;
    private float lookRange;
    public float lookRangeOnAlertedState = 50;

    /// <summary>
    /// A fixed buffer of 20 hits; any extra hits are dropped, and entries from earlier casts may
    /// remain past the count that a cast returns.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[20];

    public override bool Decide(AI_StateController controller)
    {
        bool finished = Look(controller);
        return finished;
    }

    public bool Look(AI_StateController controller)
    {
        // An agent that can be scared and has no bravery left sees nothing, so the decision fails.
        if (controller.bravery > 0 || !controller.couldBeScared)
        {
            // A target without CharacterStats or with no health falls through to a fresh search.
            if (controller.chaseTarget)
            {
                var c = controller.chaseTarget.GetComponent<CharacterStats>();
                if (c && c.livingForm.health > 0)
                    return true;
            }

            Debug.DrawRay(controller.eyes.position, controller.eyes.forward.normalized * controller.enemyStats.lookRange, Color.green);

            if (!lookThroughWalls)
            {
                LayerMask mask = LayerMask.GetMask("Navigation");

                // Once the spawner's fight has started, the stats' lookRange applies; before that,
                // lookRangeOnAlertedState does.
                if (controller.m_AI_Spawner.isFightStarted)
                    lookRange = controller.enemyStats.lookRange;
                else
                    lookRange = lookRangeOnAlertedState;

                // No layer mask is passed, so the cast uses Unity's default raycast layers.
                int hitCount = Physics.SphereCastNonAlloc(controller.eyes.position, controller.enemyStats.lookSphereCastRadius, controller.eyes.forward.normalized, hits, lookRange);
                if (hitCount > 0)
                {
                    // Only the slots filled by this cast are walked.
                    for (int i = 0; i < hitCount; i++)
                    {
                        var hit = hits[i];
                        if (hit.collider != null && hit.collider.CompareTag("Player"))
                        {
                            var c = hit.collider.GetComponent<CharacterStats>();
                            // A living player then needs a clear line from the eyes to its
                            // position; any Navigation-layer collider in between blocks sight.
                            if (c && c.livingForm.health > 0)
                                if (!Physics.Linecast(controller.eyes.position, hit.collider.transform.position, mask))
                                {
                                    // Only a new target stops the agent and syncs the stop; seeing
                                    // the same target again just repeats the cover release below.
                                    if (controller.chaseTarget != hit.transform)
                                    {
                                        controller.navMeshAgent.isStopped = true;
                                        controller.SyncStoppedAgent(true);
                                        controller.chaseTarget = hit.transform;
                                    }

                                    controller.DebugText("SEE TARGET");
                                    
                                    
                                    if (controller.coverTarget)
                                        controller.coverTarget.capturedBy = null;
                                    controller.coverTarget = null;

                                    controller.SyncCoverAndChaseTargets();

                                    return true;
                                } else
                                {
                                    Debug.Log("TARGET FOUND");
                                }
                        }
                    }
                }
            } else if(lookThroughWalls || controller.alarmed)
            {
                List<GameObject> visiblePlayers = controller.GetPlayers();

                // Starts far above any expected range, so the first suitable player within 10000
                // units becomes the best so far.
                float distance = 10000;
                GameObject preNearestPlayer = null;

                foreach (GameObject testingPlayer in visiblePlayers)
                {
                    if (!testingPlayer)
                        continue;
                    var dist = Vector3.Distance(testingPlayer.transform.position, controller.transform.position);

                    if (dist < distance)
                    {
                        CharacterStats c = testingPlayer.GetComponent<CharacterStats>();
                        // A character marked itIsNotRealPlayer must be under half the best
                        // distance so far: against a real player at 20, one at 8 wins and one at
                        // 12 does not. With ignoreNonPlayerTargets set, such characters are
                        // skipped entirely.
                        if (c && c.livingForm.health > 0)
                            if (!c.itIsNotRealPlayer || dist * 2f < distance)
                                    if (!controller.ignoreNonPlayerTargets || !c.itIsNotRealPlayer)
                            {
                                    distance = dist;
                                    preNearestPlayer = testingPlayer;
                            }
                    }
                }

                if (preNearestPlayer != null)
                {
                    // The nearest player counts if it is within the stats' lookRange, or within
                    // lookRangeOnAlertedState while alarmed.
                    if (distance < controller.enemyStats.lookRange || (controller.alarmed && distance < lookRangeOnAlertedState))
                    {
                        float agentDist = Vector3.Distance(controller.transform.position, controller.movePoint);
                        // The target is taken only if the agent's move point is farther away than
                        // the player or the agent is within 1 unit of it. With the move point 15
                        // away and the player 10 away it passes; with the move point 5 away it
                        // waits.
                        if(agentDist > distance || agentDist < 1f)
                        {
                            if (controller.chaseTarget != preNearestPlayer.transform)
                            {
                                if(controller.navMeshAgent.isOnNavMesh)
                                    controller.navMeshAgent.isStopped = true;
                                controller.SyncStoppedAgent(true);
                                controller.chaseTarget = preNearestPlayer.transform;
                            }

                            controller.DebugText("SEE TARGET");

                            if (controller.coverTarget)
                                controller.coverTarget.capturedBy = null;
                            controller.coverTarget = null;

                            controller.SyncCoverAndChaseTargets();
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}
