/*
 * Asset listing the weapon prefabs paired with their identifiers.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;

[CreateAssetMenu(menuName = "Weapons/Database")]
public class WeaponDatabase : ScriptableObject
{
    public dalvinia.WeaponNamePair[] weapons;

}
