using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    /// <summary>
    /// Tints a skin's materials with colors: the materials of renderers (or, when none are set,
    /// of every renderer under this object) are taken in order and the n-th gets colors[n]. So one
    /// renderer with four slots takes four colors, four one-slot renderers take one each. When
    /// colors is empty it starts as the materials' own colors, so callers can change single
    /// entries before Combine.
    /// </summary>
    public class SkinCombiner : MonoBehaviour
    {
        public Color[] colors;
        public bool doOnStart;
        public Renderer[] renderers;

        void Awake()
        {
            if (colors == null || colors.Length == 0)
            {
                Material[] materials = GetMaterials();
                colors = new Color[materials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    colors[i] = materials[i] ? materials[i].GetColor("_Color") : Color.white;
                }
            }
        }

        void Start()
        {
            if (doOnStart)
            {
                Combine();
            }
        }

        public void Combine()
        {
            Material[] materials = GetMaterials();
            for (int i = 0; i < materials.Length && i < colors.Length; i++)
            {
                if (materials[i])
                {
                    materials[i].SetColor("_Color", colors[i]);
                }
            }
        }

        Material[] GetMaterials()
        {
            if (renderers == null || renderers.Length == 0)
            {
                renderers = GetComponentsInChildren<Renderer>(true);
            }

            List<Material> materials = new List<Material>();
            foreach (Renderer r in renderers)
            {
                if (r)
                {
                    materials.AddRange(r.materials);
                }
            }
            return materials.ToArray();
        }
    }
}
