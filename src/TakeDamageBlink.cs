/*
 * Flashes a target object's renderer when Blink is called and restores the saved look after
 * blinkTime seconds. It either tints every material with blinkColor or swaps in blinkMaterials.
 * LoadMaterials must capture the renderer and its original materials and colors first; Start does
 * this when objectToBlink is set. With justBlinkOnEnable set, the component blinks once at Start
 * and again on each later enable. OnDisable puts the saved look back if a blink is cut short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TakeDamageBlink : MonoBehaviour
{
    public GameObject objectToBlink;
    public Color blinkColor;
    public bool blinkByColor = true;
    public float blinkTime;
    /// <summary>
    /// Built once in Start from blinkTime and reused by every blink, so changing blinkTime
    /// afterwards does not change the blink length.
    /// </summary>
    public WaitForSeconds wait;
    public Material[] blinkMaterials;
    private Material[] m_materials;
    private Color[] m_colors;
    private Renderer rend;
    public bool justBlinkOnEnable;
    /// <summary>
    /// Unity calls OnEnable before Start, so this flag keeps the first enable from blinking a
    /// second time alongside Start's own blink.
    /// </summary>
    bool startedAlready;
    // Start is called before the first frame update
    void Start()
    {
        wait = new WaitForSeconds(blinkTime);
        if (objectToBlink)
        {
            LoadMaterials();
        }
        if (justBlinkOnEnable)
        {
            Blink();
        }
        startedAlready = true;
    }

    private void OnEnable()
    {
        if (justBlinkOnEnable && startedAlready)
        {
            Blink();
        }
    }

    public void LoadMaterials()
    {
        if (!objectToBlink) { return; }
        rend = objectToBlink.GetComponent<Renderer>();
        if (rend)
        {
            // Without a Renderer the arrays are left untouched, and while m_materials is null both
            // Blink and OnDisable do nothing.
            m_materials = new Material[rend.materials.Length];
            m_colors = new Color[rend.materials.Length];

            for (int i = 0; i < rend.materials.Length; i++)
            {
                m_materials[i] = rend.materials[i];
                if (blinkByColor)
                {
                    m_colors[i] = rend.materials[i].color;
                }
            }
        }
    }

    public void Blink()
    {
        // StartCoroutine cannot run on an inactive GameObject, so a blink requested while inactive
        // is simply dropped.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(BlinkEnumerator());
        }
    }

    private void OnDisable()
    {
        // When the GameObject is deactivated Unity stops its coroutines mid-blink, so the saved
        // colors or materials are put back here.
        if (m_materials == null) { return; }
        if (blinkByColor)
        {
            for (int i = 0; i < m_materials.Length; i++)
            {
                m_materials[i].color = m_colors[i];
            }
        }
        else
        {
            for (int i = 0; i < m_materials.Length; i++)
            {
                rend.materials = m_materials;
            }
        }
    }

    IEnumerator BlinkEnumerator()
    {
        if (m_materials != null)
        {
            if (blinkByColor)
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    if (m_materials[i])
                    {
                        m_materials[i].color = blinkColor;
                    }
                }
                yield return wait;
                for (int i = 0; i < m_materials.Length; i++)
                {
                    if (m_materials[i])
                    {
                        m_materials[i].color = m_colors[i];
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    rend.materials = blinkMaterials;
                }
                yield return wait;
                for (int i = 0; i < m_materials.Length; i++)
                {
                    rend.materials = m_materials;
                }
            }
        }
    }

}
