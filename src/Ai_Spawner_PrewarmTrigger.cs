/*
 * Starts prewarm spawning on the parent's AI_Spawner when a collider tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class Ai_Spawner_PrewarmTrigger : MonoBehaviour
{

    AI_Spawner aiSpawner;

    private void Start()
    {
        aiSpawner = transform.parent.GetComponent<AI_Spawner>();
    }

    private void OnTriggerEnter(Collider other)
    {

        if(aiSpawner && other.CompareTag("Player"))
            aiSpawner.StartPrewarmSpawn();
    }

}
