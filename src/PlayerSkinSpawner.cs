/*
 * SpawnSkin instantiates the assigned prefab as a child of this object's transform.
 */
using UnityEngine;

public class PlayerSkinSpawner : MonoBehaviour
{
    public GameObject skinToSpawn;
    public Animator animator;

    public void SpawnSkin()
    {
        GameObject skin = Instantiate(skinToSpawn, transform);
    }

}
