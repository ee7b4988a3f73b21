/*
 * Destroys its own GameObject lifeTime seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalDestroyer : MonoBehaviour
{
    public float lifeTime = 5.0f;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(lifeTime);
        
        Destroy(this.gameObject);
    }
}
