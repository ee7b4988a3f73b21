/*
 * Holds the references a spawned character skin exposes (animator, weapon and holster anchors,
 * melee animation helper, renderers, skin combiner) so CharacterSkinSpawner can copy them into the
 * character's scripts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace dalvinia
{
    public class CharacterSkinPrefab : MonoBehaviour
    {
        public Animator animator;

        public Transform mainHandWeaponTransform;

        public Transform mainHandWeaponHolsterTransform;

        public Transform meleeWeaponTransform;

        public Transform meleeWeaponHolsterTransform;

        public Transform offHandWeaponTransform;

        public Transform offHandWeaponHolsterTransform;

        public AnimationMeleeWeapons animationMeleeWeapons;

        public List<Renderer> stealthObjectRenderers;

        public SkinCombiner skinCombiner;

        public Renderer[] rend;
    }
}
