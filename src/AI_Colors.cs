/*
 * Applies four inspector colours to a character when it starts, and lets other code switch a
 * shader outline on or off. If a skin combiner is set, the colours are written into its colors
 * array and Combine is called. Independently, the renderers in rend get the colours through the
 * material "_Color" property. A single renderer takes them on its first four materials at most,
 * while several renderers each take one colour on their first material. ShowOutline writes
 * outlineWidth or zero to "_Outline" using the same mapping, and returns at once when rend is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_Colors : MonoBehaviour
{

    public dalvinia.SkinCombiner skinCombiner;
    public List<Renderer> rend;

    public Color color1;
    public Color color2;
    public Color color3;
    public Color color4;

    public float outlineWidth = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        if (skinCombiner)
        {
            skinCombiner.colors = new Color[4];

            skinCombiner.colors[0] = color1;
            skinCombiner.colors[1] = color2;
            skinCombiner.colors[2] = color3;
            skinCombiner.colors[3] = color4;

            skinCombiner.Combine();
        }
        if (rend.Count > 0)
        {
            if (rend.Count == 1)
            {
                // With one renderer, colours go to its materials in order: three materials get
                // color1, color2 and color3, and color4 is unused.
                rend[0].materials[0].SetColor("_Color", color1);

                if (rend[0].materials.Length > 1)
                    rend[0].materials[1].SetColor("_Color", color2);

                if (rend[0].materials.Length > 2)
                    rend[0].materials[2].SetColor("_Color", color3);

                if (rend[0].materials.Length > 3)
                    rend[0].materials[3].SetColor("_Color", color4);

            }
            else
            {
                // With several renderers, renderer i gets colour i+1 on its first material only,
                // so a fifth renderer and later ones keep their colour.
                rend[0].materials[0].SetColor("_Color", color1);

                if (rend.Count > 1)
                    rend[1].materials[0].SetColor("_Color", color2);

                if (rend.Count > 2)
                    rend[2].materials[0].SetColor("_Color", color3);

                if (rend.Count > 3)
                    rend[3].materials[0].SetColor("_Color", color4);
            }
        }
    }

    public void ShowOutline(bool show)
    {
        if (rend.Count == 0)
            return;

        // Zero hides the outline.
        float outlineW = 0;

        if (show)
            outlineW = outlineWidth;

        if (rend.Count == 1)
        {
            rend[0].materials[0].SetFloat("_Outline", outlineW);

            if (rend[0].materials.Length > 1)
                rend[0].materials[1].SetFloat("_Outline", outlineW);

            if (rend[0].materials.Length > 2)
                rend[0].materials[2].SetFloat("_Outline", outlineW);

            if (rend[0].materials.Length > 3)
                rend[0].materials[3].SetFloat("_Outline", outlineW);
        }
        else
        {
            rend[0].materials[0].SetFloat("_Outline", outlineW);

            if (rend.Count > 1)
                rend[1].materials[0].SetFloat("_Outline", outlineW);

            if (rend.Count > 2)
                rend[2].materials[0].SetFloat("_Outline", outlineW);

            if (rend.Count > 3)
                rend[3].materials[0].SetFloat("_Outline", outlineW);
        }
    }
}
