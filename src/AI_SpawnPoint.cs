/*
 * Defines a serializable snapshot of an AI unit, a spawn entry holding a pool of spawned
 * controllers, and a scene component marking where AI appears. On Start the spawn point adds
 * itself once to GameRoomManager's aiSpawnPoints list and creates an inactive child from its
 * animation prefab. SpawnAnimation shows that child at a random offset and starts a coroutine that
 * hides it again. IsSpawnANimationObjectPlayed reports when the recorded animation length has
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



#region FULL DATA
[System.Serializable]
public class AI_Spawner_RPC_FullData
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isActive;
    public int chaseTargetId;
    public int coverPointId;
    public Vector3 movePoint;
    public EAI_States state;
}
#endregion









[System.Serializable]
public class AI_SpawnerItem
{
    public string description = string.Empty;
    public int spawnGroup;

    public GameObject prefabToSpawn;



    public int count;
    public int countMax = 1;
    public int countToKill = 1;
    public int preferredSpawnPoint = -1;
    public Vector2 spawnLevelBrakets = new Vector2(0f, 0f);
    [Header("debug:")]
    [HideInInspector]
    public List<AI_StateController> poolSpawned = new List<AI_StateController>();

    public int countToKillSaved = 1;

    public int countMaxSaved = 1;

   


    /// <summary>
    /// Returns the first pooled controller that is inactive in the hierarchy and has livingForm
    /// health above zero; an empty pool, or one where every entry is active or dead, yields null.
    /// </summary>
    public AI_StateController GetFromPool()
    {
        foreach (var item in this.poolSpawned)
        {
            if (!item.gameObject.activeInHierarchy)
            {
                if (item.livingForm.health > 0)
                {
                    return item;
                }
            }
        }

        return null;
    }
}


public class AI_SpawnPoint : MonoBehaviour
{
    public int spawnGroupID;


    #region ANIMATION STATES
    public float spawnAnimationLength;
    public float hideAnimatorObjectAfter;

    public GameObject spawnAnimatorObjectPrefab;

    public GameObject spawnAnimatorObject;

    dalvinia.SpawnAnimation spawnanimationFromPrefab;
    float animationSpawnedAt;
    #endregion
    public bool hideGraphicObjectAtSpawn;

    public bool spawnInJumpState;
    public AI_SpawnPoint_UseType usageType;












    public float randomDistanceRange = 1f;
    public float dissolveTime1 = 0.5f;




    /// <summary>
    /// Multiplies the TRS matrix into the current gizmo matrix so a unit cube at the origin comes
    /// out placed, rotated and sized by scale, then restores the cached matrix so later gizmos are
    /// not transformed.
    /// </summary>
    public static void DrawWireCubeGizmo(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(position, rotation, scale);
        Matrix4x4 cachedMatrix = Gizmos.matrix;
        Gizmos.matrix *= rotationMatrix;
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = cachedMatrix;
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(this.transform.position, this.randomDistanceRange);
        if (this.spawnInJumpState)
        {
            Gizmos.DrawLine(this.transform.position, this.transform.position + Vector3.up * 15);
            Gizmos.DrawLine(this.transform.position, this.transform.position + this.transform.forward * 1);
        }

        // Looks up the prefab's SpawnAnimation here when it is not cached yet, so the bounds can
        // be drawn before Start has run.
        if (this.spawnAnimatorObjectPrefab && !this.spawnanimationFromPrefab)
            this.spawnanimationFromPrefab = this.spawnAnimatorObjectPrefab.GetComponent<dalvinia.SpawnAnimation>();

        if (this.spawnanimationFromPrefab && this.spawnAnimatorObjectPrefab)
        {
            DrawWireCubeGizmo(this.transform.position + this.spawnanimationFromPrefab.boundsShift, this.transform.rotation, this.spawnanimationFromPrefab.bounds);
        }
    }

    private void Start()
    {
        if (this.spawnAnimatorObjectPrefab)
        {
            this.spawnanimationFromPrefab = this.spawnAnimatorObjectPrefab.GetComponent<dalvinia.SpawnAnimation>();
        }


        if (GameRoomManager.instance)
        {
            //REGISTER TO LVL MANAGER
            var here = false;
            // Scans the list so a spawn point that is already registered is not added twice.
            foreach (var item in GameRoomManager.instance.aiSpawnPoints)
            {
                if (item == this)
                    here = true;
            }
            if (!here)
                GameRoomManager.instance.aiSpawnPoints.Add(this);









            //get spawn times
            if (this.spawnAnimatorObjectPrefab)
            {
                // The length is only copied when a GameRoomManager exists; otherwise the inspector
                // value stays.
                this.spawnAnimationLength = this.spawnAnimatorObjectPrefab.GetComponent<dalvinia.SpawnAnimation>().length;
            }
        }



        if (this.spawnAnimatorObjectPrefab)
        {
            // Parented to this spawn point so the localPosition offset set in SpawnAnimation is
            // relative to it, and kept inactive until that call.
            this.spawnAnimatorObject = Instantiate(this.spawnAnimatorObjectPrefab, this.transform);
            this.spawnAnimatorObject.SetActive(false);
        }


        if (!this.animator && this.spawnAnimatorObject)
            this.animator = this.spawnAnimatorObject.GetComponent<Animator>();
    }
    /// <summary>
    /// With hideAnimatorObjectAfter 2 and dissolveTime1 0.5, the Dissolve trigger fires after 2
    /// seconds and the object is hidden at 2.5; without an animator it is hidden at 2.
    /// </summary>
    IEnumerator AutoHideAnimationObject()
    {
        yield return new WaitForSeconds(this.hideAnimatorObjectAfter);

        if (this.animator)
        {
            this.animator.SetTrigger("Dissolve");
            yield return new WaitForSeconds(this.dissolveTime1);
        }
        this.spawnAnimatorObject.SetActive(false);
    }
    public bool IsSpawnANimationObjectPlayed()
    {
        if (!this.spawnAnimatorObject)
            return true;

        // With the animation started at 10 seconds and a length of 2, this becomes true only after
        // 12 seconds since level load.
        if (this.animationSpawnedAt + this.spawnAnimationLength < Time.timeSinceLevelLoad)
        {
            return true;
        }
        return false;
    }

    public Animator animator;
    public void SpawnAnimation()
    {
        if (this.spawnAnimatorObject)
        {
            if (!this.spawnAnimatorObject.activeInHierarchy)
            {
                // Each of local X and Z gets a random offset within plus or minus
                // randomDistanceRange, so a range of 1 puts the object inside a 2 by 2 square
                // around the point.
                this.spawnAnimatorObject.transform.localPosition = Vector3.left *
                    UnityEngine.Random.Range(-this.randomDistanceRange, this.randomDistanceRange) +
                     Vector3.forward *
                    UnityEngine.Random.Range(-this.randomDistanceRange, this.randomDistanceRange);

                this.spawnAnimatorObject.SetActive(false);
                this.spawnAnimatorObject.SetActive(true);
                this.animationSpawnedAt = Time.timeSinceLevelLoad;
                //AUTO HIDE AFTER
                StartCoroutine(this.AutoHideAnimationObject());
            }
            else
            {
                // While the object is still shown, the pending hide is cancelled and restarted so
                // the full delay runs again; this stops every coroutine on this component.
                StopAllCoroutines();
                StartCoroutine(this.AutoHideAnimationObject());
            }
        }
    }


}
