/*
 * Plain serializable shapes for a PlayFab catalog in JSON: a version string and an array of items.
 * Each item has names, prices under two currency codes and a CustomData string.
 */
using System;
using UnityEngine;

namespace dalvinia
{
	[Serializable]
	public class JSONWeaponsDataPlayFab
	{
		public string CatalogVersion;
		public JSONWeaponPlayFab[] Catalog;

		public JSONWeaponsDataPlayFab() {}
	}

	[Serializable]
	public class JSONWeaponPlayFab
	{
		public string ItemId;
		public string ItemClass;
		public string CatalogVersion;
		public string DisplayName;
		public string Description;
		public string CustomData;
		public JSONWeaponCurrencyPlayFab VirtualCurrencyPrices;
		
		
		public JSONWeaponPlayFab() {}
	}

	[Serializable]
	public class JSONWeaponCurrencyPlayFab
	{
		public string CR;
		public string CB;
		
		
		public JSONWeaponCurrencyPlayFab() {}
	}

	/// <summary>
	/// Weapon stat fields are kept as strings, so each value has to be parsed into a number before
	/// use.
	/// </summary>
	[Serializable]
	public class JSONWeaponCustomDataPlayFab
	{
		public string speed;
		public string accuracy;
		public string attackPrepare;
		public string reloadtime;
		public string damage;
		public string magsize;
		public string bulletsmax;
		public string critmult;
		public string critchance;
		public string pellets;
		public string range;
		public string minrange;
		public string maxrange;

		public JSONWeaponCustomDataPlayFab() {}
	}
	
}
