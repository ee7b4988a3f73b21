/*
 * Serializable data for one particle example: text, weapon flag, prefab and placement.
 */
using UnityEngine;

[System.Serializable]
public class ParticleExamples
{
    public string title;
    [TextArea]
    public string description;
    public bool isWeaponEffect;
    public GameObject particleSystemGO;
    public Vector3 particlePosition;
    public Vector3 particleRotation;
    
}
