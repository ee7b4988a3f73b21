/*
 * Forwards each particle collision to the linked Projectile, passing along the Collider of the
 * object hit.
 */
using UnityEngine;
namespace dalvinia
{
    public class ParticleDamageCollider : MonoBehaviour
    {
        public Projectile projectileToOperate;

        void OnParticleCollision(GameObject other)
        {
            projectileToOperate.CollisionWith(other.GetComponent<Collider>());
        }
    }
}
