// Stand-in for Unity's ParticleSystem: it keeps whether it plays; no particles are emitted, so no
// particle collides and GetCollisionEvents finds none.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;


        /// <summary>Plays this system and the systems under it, as Unity's Play() does.</summary>
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = false;
        }
    }

    public struct ParticleCollisionEvent
    {
        internal Component collider;
        public Component colliderComponent { get { return collider; } }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>No particle flies, so the list is emptied and none is counted.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return 0;
        }
    }
}
