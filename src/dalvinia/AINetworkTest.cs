/*
 * Networked melee AI run by a state machine that ticks every aiTickRate seconds. The Photon owner
 * chooses the transitions: from idle it finds the nearest living CharacterStats on the Attackable
 * layer, walks to it, attacks within 2 units, then goes back to idle. Each state change is
 * broadcast with the target position, so other clients replay the same state on their own copy.
 * Damage is sent to the master client, which plays the hit; a pooled unit is hidden on all
 * clients, while a non-pooled one loses health on its owner and is destroyed over the network at
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine;
using UnityEngine.Events;

namespace dalvinia
{
    public class AINetworkTest : MonoBehaviour
    {
        [Header("PROPERTIES")]
        public NavMeshAgent agent;
        public Animator animator;

        public GameObject deathBodyPrefab;



        [Header("DEBUG")]
        public Vector3 currentTargetPosition;
        public GameObject currentTargetGameObject;
        [Header("ACTION")]
        public EAIActions currentAction, previousAction;
        [Header(" ")]
        private WaitForSeconds shortWait;



        private PhotonView m_PhotonView;
        /// <summary>
        /// Counts owner idle ticks between position broadcasts.
        /// </summary>
        private int posSyncCounter = 0;

        /// <summary>
        /// Set when the application quits, so OnDestroy does not spawn a corpse during shutdown.
        /// </summary>
        private bool isQuitting = false;

        public UnityEvent takeDamage_Event;
        public enum EAIActions { idle, walk, attack, death, search, stagger, eat, speak}
        public float health = 10.0f;
        public float aiTickRate = 1;
        public float searchDistance = 10;

        public bool pooled = true;
        // Start is called before the first frame update
        private void Start()
        {
            agent = GetComponent<NavMeshAgent>();
            m_PhotonView = GetComponent<PhotonView>();


            // One WaitForSeconds object is reused for every tick.
            shortWait = new WaitForSeconds(aiTickRate);
            StartCoroutine(CoroutinedUpdate());

            // A client receiving a copy it does not own asks the master client to broadcast that
            // unit's position.
            if (m_PhotonView.isMine == false)
            {
                m_PhotonView.RPC("AISpawnOnClient_RPC", PhotonTargets.MasterClient);
            }
            
        }

        private void StateMachine()
        {
            if (m_PhotonView.isMine)
            {
                // The broadcast goes out before the switch, so it carries the state chosen on the
                // previous tick with the current target position; the owner ignores its own copy.
                if (previousAction != currentAction)
                {
                    m_PhotonView.RPC("AIChangedState_RPC",PhotonTargets.All, currentAction, currentTargetPosition);
                    previousAction = currentAction;
                }


            }

            // Each action returns the next state; most transitions are gated by ownership, so
            // non-owners usually keep the state they were sent.
            switch (currentAction)
            {
                default:
                    currentAction = ActionIdle();
                    break;

                case EAIActions.idle:
                    currentAction = ActionIdle();
                    break;

                case EAIActions.walk:
                    currentAction = ActionWalk();
                    break;

                case EAIActions.attack:
                    currentAction = ActionAttack();
                    break;

                case EAIActions.death:
                    currentAction = ActionDeath();
                    break;

                case EAIActions.search:
                    currentAction = ActionSearch();
                    break;

                case EAIActions.stagger:
                    currentAction = ActionStagger();
                    break;

                case EAIActions.eat:
                    currentAction = ActionEat();
                    break;

                case EAIActions.speak:
                    currentAction = ActionSpeak();
                    break;


            }
        }


        private IEnumerator CoroutinedUpdate()
        {
            // The first tick runs after one full wait, not immediately.
            yield return shortWait;
            StateMachine();

            // Ticks chain through new coroutines; deactivating the object stops them, and OnEnable
            // starts the chain again.
            StartCoroutine(CoroutinedUpdate());
        }

        private EAIActions ActionIdle()
        {
            animator.SetBool("IsMoving", false);

            if (m_PhotonView.isMine)
            {
                posSyncCounter++;
                // Broadcasts on every 11th idle tick; with aiTickRate 1, that is about every 11
                // seconds while idle.
                if (posSyncCounter > 10)
                {
                    posSyncCounter = 0;
                    m_PhotonView.RPC("AISyncPosition_RPC", PhotonTargets.All, transform.position);
                }
            }

            if (m_PhotonView.isMine)
            {
                if (FindTarget())
                {
                    if (agent.isOnNavMesh)
                    {
                        agent.isStopped = false;
                        agent.SetDestination(currentTargetPosition);
                    }
                    return EAIActions.walk;
                }
            }
            return EAIActions.idle;
        }

        private bool FindTarget()
        {
            LayerMask enemyLayer = LayerMask.GetMask("Attackable");
            Collider[] collider = Physics.OverlapSphere(transform.position, searchDistance, enemyLayer);

            float distance = 0f;
            // A starting best of 1000 means the first qualifying collider always wins, and only
            // closer ones replace it.
            float bestDistance = 1000f;
            bool found = false;
            foreach (Collider col in collider)
            {
                if (col.gameObject != gameObject)
                {
                    distance = Vector3.Distance(col.gameObject.transform.position, transform.position);

                    // Keeps the nearest collider that has CharacterStats with health above 0;
                    // equal distances keep the earlier one, and this object itself is skipped.
                    if (distance < searchDistance && bestDistance > distance)
                    {
                        var cStats = col.gameObject.GetComponent<CharacterStats>();
                        if (cStats)
                        {
                            if (cStats.livingForm.health > 0)
                            {
                                bestDistance = distance;
                                // The position is a snapshot; walking heads to it and refreshes it
                                // only when idle runs FindTarget again.
                                currentTargetPosition = col.gameObject.transform.position;
                                currentTargetGameObject = col.gameObject;
                                found = true;
                            }
                        }

                    }
                }

            }

            return found;

        }

        private EAIActions ActionWalk()
        {
            // A partial or invalid path stops the agent; the owner returns to idle to search
            // again.
            if (agent.pathStatus == NavMeshPathStatus.PathPartial || agent.pathStatus == NavMeshPathStatus.PathInvalid)
            {
                agent.isStopped = true;
                if (m_PhotonView.isMine)
                    return EAIActions.idle;
            }


            // Animation follows the agent's real speed, so a stalled agent shows as not moving
            // even while in walk.
            if(agent.velocity.magnitude > 0.5f)
            {
                animator.SetFloat("MoveSpeed", agent.velocity.magnitude);
                animator.SetBool("IsMoving", true);
            }
            else
            {
                animator.SetBool("IsMoving", false);
            }


            // Within 2 units of the stored position the agent stops, and the owner moves to
            // attack.
            if (Vector3.Distance(currentTargetPosition, transform.position) < 2)
            {
                if (agent.isOnNavMesh)
                    agent.isStopped = true;
                if (m_PhotonView.isMine)
                    return EAIActions.attack;
            }
            else
            {
                if (agent.isOnNavMesh)
                {
                    agent.isStopped = false;
                    agent.SetDestination(currentTargetPosition);
                }
            }


            // Any stop, invalid path or position off the NavMesh sends the owner back to idle,
            // while non-owners stay in walk.
            if (agent.isStopped || agent.pathStatus == NavMeshPathStatus.PathInvalid || !agent.isOnNavMesh)
            {
                if (m_PhotonView.isMine)
                    return EAIActions.idle;
            }

            return EAIActions.walk;
        }

        private EAIActions ActionAttack()
        {
            if (m_PhotonView.isMine)
            {
                // Checks the target's live position, not the snapshot; the owner returns idle
                // either way, so each attack state gives at most one punch before a new search.
                if (currentTargetGameObject != null && Vector3.Distance(currentTargetGameObject.transform.position, transform.position) < 2)
                {
                    animator.SetTrigger("Punch");

                    // Fixed damage of 15, with this object as the source, sent by SendMessage to
                    // the target's TakeDamage handlers.
                    currentTargetGameObject.SendMessage("TakeDamage", new CDamage(15, gameObject));

                    Vector3 heading = currentTargetGameObject.transform.position - transform.position;
                    heading.y = 0;
                    // Turns toward the target on the horizontal plane only; zeroing y keeps the
                    // unit upright.
                    transform.rotation = Quaternion.LookRotation(heading.normalized);

                    return EAIActions.idle;
                }
                else
                {
                    return EAIActions.idle;
                }
            }

            // Non-owners hold attack until the owner's next state broadcast.
            return EAIActions.attack;
        }
        /// <summary>
        /// These states only return themselves, so they last until the owner sets another state or
        /// an RPC does.
        /// </summary>
        private EAIActions ActionStagger()
        {
            return EAIActions.stagger;
        }

        private EAIActions ActionDeath()
        {
            return EAIActions.death;
        }

        private EAIActions ActionSearch()
        {

            return EAIActions.search;
        }

        private EAIActions ActionEat()
        {
            return EAIActions.eat;
        }
        private EAIActions ActionSpeak()
        {
            return EAIActions.speak;
        }


        public void TakeDamage(CDamage dmg)
        {
            // Only the damage amount goes to the master client; the source in dmg is not sent.
            m_PhotonView.RPC("TakenDamageRPC", PhotonTargets.MasterClient, dmg.damage);
        }
        public void Activate()
        {
            gameObject.SetActive(true);
            // Shows the unit locally and tells other clients to show it as well, the reverse of
            // the hide path.
            m_PhotonView.RPC("Show_RPC", PhotonTargets.Others);
        }

        private void OnEnable()
        {
            // shortWait is null before Start has run, and Start launches the first loop itself, so
            // the first enable does not start a second chain.
            if (shortWait != null)
                StartCoroutine(CoroutinedUpdate());
        }

        void OnApplicationQuit()
        {
            isQuitting = true;
        }
        public void OnDestroy()
        {
            // Skips the corpse when the application is quitting or the scene is unloading, since
            // objects are destroyed then too.
            if (isQuitting || !gameObject.scene.isLoaded)
                return;
            // A local Instantiate, so each client makes its own corpse at the unit's position and
            // rotation.
            GameObject p = Instantiate(deathBodyPrefab);
            p.transform.position = transform.position;
            p.transform.rotation = transform.rotation;
        }
        [PunRPC]
        public void TakenDamageRPC(float damage)
        {
            // Runs on the master client as the target of TakeDamage; the animation and event fire
            // there whether or not it owns the unit.
            animator.SetTrigger("TakeDamage");
            takeDamage_Event.Invoke();
            if (m_PhotonView.isMine)
            {
                currentAction = EAIActions.idle;
                if (pooled == false)
                {
                    // Health drops only for non-pooled units; a pooled unit is hidden on its first
                    // hit whatever the damage.
                    health -= damage;
                    if (health <= 0)
                        PhotonNetwork.Destroy(m_PhotonView);
                }
            }

            if (pooled)
            {
                // Deactivates the unit here and tells other clients to do the same.
                gameObject.SetActive(false);
                m_PhotonView.RPC("Hide_RPC", PhotonTargets.Others);
            }
        }
        [PunRPC]
        public void Hide_RPC()
        {
            gameObject.SetActive(false);
        }
        [PunRPC]
        public void Show_RPC()
        {
            gameObject.SetActive(true);
        }
        [PunRPC]
        public void AIChangedState_RPC(EAIActions state, Vector3 currentTargetPos)
        {
            if (m_PhotonView == null)
                return;
            // The owner ignores its own broadcast; other clients adopt the state and run it at
            // once instead of waiting for their next tick.
            if (!m_PhotonView.isMine)
            {
                currentTargetPosition = currentTargetPos;
                currentAction = state;
                StateMachine();
            }
        }
        [PunRPC]
        public void AISyncPosition_RPC(Vector3 pos)
        {
            if (m_PhotonView == null)
                return;
            if (!m_PhotonView.isMine)
            {
                // Snaps straight to the sent position with no smoothing.
                transform.position = pos;
            }
        }
        [PunRPC]
        public void AISpawnOnClient_RPC()
        {
            if (m_PhotonView == null)
                return;
            // Replies with this copy's position to every other client, not only the one that
            // asked.
            m_PhotonView.RPC("AISyncPosition_RPC", PhotonTargets.Others, transform.position);
        }

    }
}
