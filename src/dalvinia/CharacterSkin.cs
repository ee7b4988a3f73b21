using UnityEngine;

namespace dalvinia
{
    public class CharacterSkin : MonoBehaviour
    {

        public GameObject skinPrefab;

        [HideInInspector]
        public GameObject spawnedSkinObject;

        [HideInInspector]
        public Animator animator;

        /// <summary>
        /// Spawned in Awake so the Animator exists before CharacterMovement.Start reads it from
        /// this object.
        /// </summary>
        public void Awake()
        {
            spawnedSkinObject = GameObject.Instantiate(skinPrefab, transform);
            animator = spawnedSkinObject.GetComponent<Animator>();
            // The skin's animation events reach this character's weapons through its relay, as
            // CharacterSkinSpawner wires it for the AI.
            spawnedSkinObject.GetComponent<AnimationMeleeWeapons>().characterWeapons = GetComponent<CharacterWeapons>();
        }
    }
}
