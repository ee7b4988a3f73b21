/*
 * Spawns AI objects one at a time, either as Photon network instances or as local copies of a
 * prefab. Awake sizes a slot array from count, and Start caches the PhotonView and launches a
 * coroutine. Each run of the coroutine waits spawnDelay seconds, fills the first empty slot, then
 * starts itself again. Unity's null check treats destroyed objects as null, so slots freed by
 * destruction are refilled on later ticks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawner : MonoBehaviour
{
    public int count = 30;
    public float spawnDelay = 4;
    public bool photonSpawn = true;
    public GameObject prefabIfNotPhoton;
    public string nameIfPhoton = "AiDrone";
    private PhotonView m_PhotonView;
    private GameObject[] spawned;

    private void Awake()
    {
        // The slot array is sized once here, so changing count after Awake does not change how
        // many objects can exist.
        spawned = new GameObject[count];
    }
    // Start is called before the first frame update
    void Start()
    {
        m_PhotonView = GetComponent<PhotonView>();
        StartCoroutine(Spawn());
    }

    private IEnumerator Spawn()
    {
        yield return new WaitForSeconds(spawnDelay);
        // Only the owner of this view spawns networked objects; a non-owner with photonSpawn set
        // matches neither branch but keeps the loop running.
        if (photonSpawn && m_PhotonView.isMine)
        {
            for (int i = 0; i < spawned.Length; i++)
            {
                if (spawned[i] == null)
                {
                    // Random jitter of up to one unit on X and Z; for example, values 0.5 and -0.2
                    // give position + (-0.5, 0, -0.2), because Vector3.left is (-1, 0, 0).
                    spawned[i] = PhotonNetwork.Instantiate(nameIfPhoton, transform.position + Vector3.left * Random.Range(-1f, 1f) + Vector3.forward * Random.Range(-1f, 1f), Quaternion.identity, 0);
                    break;
                }
            }
        }
        else if (!photonSpawn)
        {
            for (int i = 0; i < spawned.Length; i++)
            {
                if (spawned[i] == null)
                {
                    spawned[i] = Instantiate(prefabIfNotPhoton);
                    spawned[i].transform.position = transform.position + Vector3.left * Random.Range(-1f, 1f) + Vector3.forward * Random.Range(-1f, 1f);
                    break;
                }
            }
        }

        // A fresh coroutine starts each tick instead of a loop, so every spawn attempt waits
        // spawnDelay again.
        StartCoroutine(Spawn());
    }
}
