/*
 * Spawns the configured skin prefab as a child of this character during Awake. It then copies the
 * skin's animator, weapon anchors, renderers and skin combiner into the AI, weapon and color
 * scripts on this GameObject. Script references left empty in the inspector are looked up on this
 * GameObject first, so wiring only reaches components that exist here. Nothing is wired when no
 * skin was spawned or the spawned object has no CharacterSkinPrefab. Because this runs in Awake,
 * the copied references are in place before those scripts' Start methods run.
 */
using UnityEngine;

namespace dalvinia
{
    public class CharacterSkinSpawner : MonoBehaviour
    {
        public GameObject skinPrefab;

        [HideInInspector]
        public GameObject skinObject;

        [HideInInspector]
        public CharacterSkinPrefab characterSkin;

        [Header("Scripts to setup spawned skin")]
        public AI_StateController aiStateController;

        public AI_Weapons aiWeapons;

        public CharacterWeapons characterWeapons;

        public AI_Colors aiColors;

        private void Awake()
        {
            // Unlike the other three references, aiColors is always read from this GameObject,
            // which replaces any value assigned in the inspector.
            aiColors = GetComponent<AI_Colors>();

            if (skinPrefab)
            {
                skinObject = Instantiate(skinPrefab, transform);
                characterSkin = skinObject.GetComponent<CharacterSkinPrefab>();
            }

            if (!aiStateController)
            {
                aiStateController = GetComponent<AI_StateController>();
            }

            if (!aiWeapons)
            {
                aiWeapons = GetComponent<AI_Weapons>();
            }

            if (!characterWeapons)
            {
                characterWeapons = GetComponent<CharacterWeapons>();
            }

            //init scripts
            if (!characterSkin)
            {
                return;
            }

            if (aiStateController)
            {
                // characterSkin is null when skinPrefab is unset or lacks CharacterSkinPrefab;
                // all skin wiring is skipped above in that case.
                aiStateController.animator = characterSkin.animator;
                // Renderers are appended to the controller's list, and the list is not cleared
                // first.
                foreach (Renderer item in characterSkin.stealthObjectRenderers)
                {
                    aiStateController.stealthObjectRenderers.Add(item);
                }

                if (characterSkin.stealthObjectRenderers.Count > 0)
                {
                    // A TakeDamageBlink component must be on this GameObject whenever the skin
                    // lists stealth renderers; the first renderer's object becomes the blink
                    // target.
                    TakeDamageBlink _takeDamageBlink = GetComponent<TakeDamageBlink>();
                    _takeDamageBlink.objectToBlink = characterSkin.stealthObjectRenderers[0].gameObject;
                    _takeDamageBlink.LoadMaterials();
                }
            }

            if (aiWeapons)
            {
                aiWeapons.animator = characterSkin.animator;
                aiWeapons.mainHandWeaponTransform = characterSkin.mainHandWeaponTransform;
                aiWeapons.mainHandWeaponHolsterTransform = characterSkin.mainHandWeaponHolsterTransform;
                aiWeapons.meleeWeaponTransform = characterSkin.meleeWeaponTransform;
                aiWeapons.meleeWeaponHolsterTransform = characterSkin.meleeWeaponHolsterTransform;
            }

            if (characterSkin.animationMeleeWeapons)
            {
                if (aiWeapons)
                {
                    characterSkin.animationMeleeWeapons.aiWeapons = aiWeapons;
                }

                if (characterWeapons)
                {
                    characterSkin.animationMeleeWeapons.characterWeapons = characterWeapons;
                }
            }

            if (aiColors)
            {
                if (characterSkin.skinCombiner)
                {
                    aiColors.skinCombiner = characterSkin.skinCombiner;
                }
                else
                {
                    // Without a skin combiner, the color script receives the same list object the
                    // skin holds.
                    aiColors.rend = characterSkin.stealthObjectRenderers;
                }
            }
        }



    }
}
