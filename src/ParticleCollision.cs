/*
 * For each particle collision, fetches the collision events with the other object into one reused
 * list. It calls Extinguish on every hit collider component that has an ExtinguishableFire.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
    ParticleSystem m_ParticleSystem;
         List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
  
    void Start()
    {
        // m_ParticleSystem is set only here, so Start must run before the first collision.
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    void OnParticleCollision(GameObject other)
    {
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        
        int i = 0;
        while (i < numCollisionEvents)
        {
            Component hit = m_CollisionEvents[i].colliderComponent;
            ExtinguishableFire particleHitController = hit.GetComponent<ExtinguishableFire>();
            if (particleHitController != null)
            {
                particleHitController.Extinguish();
            }
            i++;
        }
    }
}
