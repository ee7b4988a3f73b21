/*
 * Every frame, sets a renderer's material colors from the loudest AudioPeer band. Each pair whose
 * frequency threshold is below that maximum is applied in array order, so the last matching pair
 * wins. For example, thresholds 1 and 3 with a maximum of 4 end on the second pair.
 */
using UnityEngine;
using System;

public class BlinkerReactive : MonoBehaviour
{
    public BlinkerReactivePair[] colorPairs;
    private Renderer rend;

    public void OnEnable()
    {
        rend = GetComponent<Renderer>();
    }

    void Update()
    {
        float max = 0;
        foreach (float band in AudioPeer._freqBand)
        {
            if (band > max)
            {
                max = band;

            }
        }
        foreach (BlinkerReactivePair pair in colorPairs)
        {
            if (pair.frequency < max)
            {
                rend.material.SetColor("_Color", pair._Color);
                rend.material.SetColor("_HColor", pair._HColor);
                rend.material.SetColor("_EmissionColor", pair._EmissionColor);
                rend.material.SetColor("_FogColor", pair._FogColor);
            }
        }
    }
}

/// <summary>
/// A serializable set of four material colors plus the band threshold that selects it.
/// </summary>
[Serializable]
public class BlinkerReactivePair
{
    [ColorUsageAttribute(true, true)] public Color _Color;
    public Color _HColor;
    public Color _EmissionColor;
    public Color _FogColor;
    public float frequency;
}
