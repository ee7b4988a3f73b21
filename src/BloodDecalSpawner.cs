/*
 * Places decals on surfaces around a target. SpawnBloodAt starts Respawn, which runs several
 * rounds. Each round picks a random direction, waits, and raycasts along it; for each hit it
 * starts TestMethod, which waits by hit distance, gets a decal instance from
 * ProjectilesPoolManager and places it at the hit. savedPosition, direction and hitPos are fields
 * shared by every running coroutine, and the gizmos show whichever values were written last. With
 * spawnTestCont set, Start and the end of each Respawn start another 50-drop run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BloodDecalSpawner : MonoBehaviour
{
    public GameObject[] decalePrefabs;
    public GameObject decaleWavePrefab;
    public GameObject decaleDropPrefab;
    public LayerMask spawnMask;
    /// <summary>
    /// Ray origin and decal up-hint, overwritten by Respawn and TestMethod.
    /// </summary>
    Vector3 savedPosition;
    public bool spawnTestCont;
    public float spawnRange = 10;
    public float spawnRangeMin = 1;
    Vector3 direction;
    Vector3 hitPos;
    /// <summary>
    /// Bounds in seconds of the random pause before each round's raycasts.
    /// </summary>
    public float timerFrom = 0.01f;
    public float timerTo = 0.1f;
    /// <summary>
    /// Seconds of delay per unit of hit distance before a decal appears.
    /// </summary>
    public float timerScale = 0.001f;
    public int count = 5;

    /// <summary>
    /// Upper bound of the direction's local y, so with the default -0.5 rays point downward.
    /// </summary>
    public float yTop = -0.5f;

    void Start()
    {
        if (spawnTestCont)
        {
            StartCoroutine(Respawn(transform, transform.rotation, BloodDecalSpawnerDropType.random,50));
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(savedPosition, direction * spawnRange);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(hitPos, 0.5f);
    }

    /// <summary>
    /// A rate of 0 falls back to count, so the default count of 5 gives a single round.
    /// </summary>
    public void SpawnBloodAt(Transform _transformTarget,Quaternion _transformBulletRotation, BloodDecalSpawnerDropType dropType = BloodDecalSpawnerDropType.random, int spawnBloodDropsRate = 0)
    {
        if (spawnBloodDropsRate == 0)
        {
            spawnBloodDropsRate = count;
        }
        StartCoroutine(Respawn(_transformTarget, _transformBulletRotation, dropType, spawnBloodDropsRate));
    }

    IEnumerator Respawn(Transform _transformTarget, Quaternion _transformBulletRotation, BloodDecalSpawnerDropType dropType = BloodDecalSpawnerDropType.random, int spawnBloodDropsRate = 0)
    {
        transform.rotation = _transformBulletRotation;
        savedPosition = _transformTarget.position;

        // Integer division makes one round per five drops: 15 gives 3 rounds, and anything under 5
        // gives none.
        for (int i = 0; i < (spawnBloodDropsRate / 5); i++)
        {
            float xx = Random.Range(-1f, 1f);
            // Pushes x out of the band between -spawnRangeMin and spawnRangeMin; with the default
            // 1 and a range of -1..1, x almost always ends up -1 or 1.
            if (xx < spawnRangeMin && xx > -spawnRangeMin)
            {
                xx = (xx < 0) ? -spawnRangeMin : spawnRangeMin;
            }

            direction = new Vector3(xx, Random.Range(-1, yTop), Random.Range(spawnRangeMin, spawnRange));
            direction = transform.rotation * direction;
            direction = direction.normalized;

            // savedPosition starts at the target, so the distance is 0 and the origin is lifted 2
            // units. On later rounds it is re-lifted from the target's current position.
            if (Vector3.Distance(_transformTarget.position, savedPosition) < 10)
            {
                savedPosition = _transformTarget.position + Vector3.up * 2;
            }

            yield return new WaitForSeconds(Random.Range(timerFrom, timerTo));

            for (int a = 0; a < 5; a++)
            {
                // Reaches spawnRange * 4 units, which is 40 by default, and only hits layers in
                // spawnMask.
                if (Physics.Raycast(new Ray(savedPosition, direction), out RaycastHit hitInfo, spawnRange * 4, spawnMask))
                {
                    hitPos = hitInfo.point;

                    StartCoroutine(TestMethod(hitInfo, _transformTarget, dropType));
                }
            }
        }

        if (spawnTestCont)
        {
            StartCoroutine(Respawn(transform, transform.rotation, BloodDecalSpawnerDropType.random,50));
        }
    }

    /// <summary>
    /// A hit 20 units away with timerScale 0.001 waits 0.02 seconds before placing its decal.
    /// </summary>
    IEnumerator TestMethod(RaycastHit hitInfo, Transform _transformTarget, BloodDecalSpawnerDropType dropType = BloodDecalSpawnerDropType.random)
    {
        yield return new WaitForSeconds(hitInfo.distance * timerScale);

        if (Vector3.Distance(_transformTarget.position, savedPosition) < 10)
        {
            savedPosition = _transformTarget.position;
        }

        GameObject decal;
        // wave and any other value fall through to decaleWavePrefab.
        if (dropType == BloodDecalSpawnerDropType.random)
        {
            decal = dalvinia.ProjectilesPoolManager.instance.GetProjectileBloodSplatterInstance(decalePrefabs[Random.Range(0, decalePrefabs.Length)]);
        }
        else if (dropType == BloodDecalSpawnerDropType.drop)
        {
            decal = dalvinia.ProjectilesPoolManager.instance.GetProjectileBloodSplatterInstance(decaleDropPrefab);
        }
        else
        {
            decal = dalvinia.ProjectilesPoolManager.instance.GetProjectileBloodSplatterInstance(decaleWavePrefab);
        }

        // The pool call may return null, in which case nothing is placed.
        if (decal)
        {
            decal.SetActive(true);

            decal.transform.position = hitInfo.point;
            // Float overload, so the uniform scale is anywhere from 1 to 6.5.
            float a = Random.Range(1, 6.5f);
            decal.transform.localScale = new Vector3(a, a, a);
            // Faces along the surface normal and turns the decal's up toward savedPosition.
            decal.transform.rotation = Quaternion.LookRotation(hitInfo.normal, (savedPosition - decal.transform.position).normalized);
        }
    }
}
