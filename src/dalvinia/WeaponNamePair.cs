/*
 * Serializable entry tying a weapon prefab and mesh renderer to an ID.
 */
using System;
using UnityEngine;

namespace dalvinia
{
	[Serializable]
	public class WeaponNamePair
	{
		public Weapon weaponPrefab;
		public SkinnedMeshRenderer skinnedMeshRenderer;
		public string weaponID;
	}
}
