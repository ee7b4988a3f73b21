using System;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
	[Serializable]
	public class WeaponParameters
	{
		public string ItemId = string.Empty;
		public string ItemInstanceId = string.Empty;

		public Weapon weaponPrefab;
		public SkinnedMeshRenderer skinnedMeshRenderer;
		public WeaponStats weaponStats;

		public Dictionary<string, string> CustomData;
		public string colorsString;

		public int quality;

		public int powerLevel = 1;

		[Header("Cards")] 
		public InventoryCard[] weaponCards;

		public Sprite weaponSprite;


		[Serializable]
		class SmallJsonCardInfo
		{
			public string CardId = string.Empty;
		}

		public WeaponParameters()
		{
			weaponStats = new WeaponStats();
			// Always six slots, matching the six comma-separated IDs that LoadCards expects and
			// the slot rules in CheckCardSlotTypesForInserted.
			weaponCards = new InventoryCard[6];
			for (int i = 0; i < weaponCards.Length; i++)
			{
				weaponCards[i] = new InventoryCard();
			}
		}

		private CardCollection cCollection;

		/// <summary>
		/// Loads the cards from the PlayFab string format
		/// and instantiates the appropriate cards.
		/// </summary>
		public void LoadCards(JSON_Saved_Weapon jsonCards, InventoryCardScriptable cardSharedScriptable)
		{
			// No saved cards means six empty slots, so a placement that was never saved goes too.
			if (CustomData == null || CustomData.ContainsKey("Cards") == false)
			{
				foreach (InventoryCard card in weaponCards)
					card.Clear();
				return;
			}

			// The "Cards" value holds one catalog item ID per slot, separated by commas. Any count
			// other than six leaves every slot untouched.
			string[] smallJsonCards =
				CustomData["Cards"].Split(new char[] {','});

			if (smallJsonCards != null)
			{
				if (smallJsonCards.Length == 6)
				{
					for (int i = 0; i < 6; i++)
					{
						// The slot is cleared before matching, so an ID that is not in the catalog
						// leaves the slot empty.
						weaponCards[i].Clear();
						foreach (var jsonCard in PlayFabTesting.instance.catalogCards.Catalog)
						{
							if (jsonCard.ItemId.Equals(smallJsonCards[i]))
							{
								weaponCards[i].cardID = smallJsonCards[i];
								weaponCards[i].itemData = jsonCard.CustomData;
								weaponCards[i].cardName = jsonCard.DisplayName;
								// Catalog item classes map to card types. An unknown class keeps
								// whatever type Clear left.
								if (jsonCard.ItemClass.Equals("item_card_0"))
								{
									weaponCards[i].type = ECardType.Deimos;
								}
								else if (jsonCard.ItemClass.Equals("item_card_1"))
								{
									weaponCards[i].type = ECardType.Phobos;
								}
								else if (jsonCard.ItemClass.Equals("item_card_2"))
								{
									weaponCards[i].type = ECardType.Mars;
								}
							
								weaponCards[i].UpdateData();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks whether a card is already in a weapon slot.
		/// </summary>
		/// <param name="card">The card to check</param>
		/// <returns>If the card is already in a weapon slot</returns>
		public bool CheckIfCardIsInSlot(InventoryCard card, bool mark = false)
		{
			// Compares by cardID only, so the first slot with the same ID is the one marked when
			// mark is true.
			for (int i = 0; i < weaponCards.Length; i++)
			{
				if (weaponCards[i].cardID.Equals(card.cardID))
				{
					if (mark)
					{
						weaponCards[i].isMarked = true;
					}
					
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes cards whose type does not fit the slot they are in.
		/// </summary>
		public void CheckCards()
		{
			CheckCardSlotTypesForInserted();
		}
		
		/// <summary>
		/// If a card type is in a wrong slot, it will be removed.
		/// </summary>
		private void CheckCardSlotTypesForInserted()
		{
			// Slot rules only run when a prefab is set. Slot 0 drops any typed card that is
			// flagged as inserted, slots 1 and 2 keep only Phobos, and slots 3 to 5 keep only
			// Deimos.
			if (weaponPrefab)
			{
				for (int i = 0; i < weaponCards.Length; i++)
				{
					// If the card is in the wrong slot
					if (i == 0)
					{
						if (weaponCards[i].type != ECardType.None &&
						    weaponCards[i].cardInsertedInSlot)
						{
							weaponCards[i].Clear();
							continue;
						}
					}

					if (i == 1 || i == 2)
					{
						if (weaponCards[i].type != ECardType.Phobos)
						{
							weaponCards[i].Clear();
							continue;
						}
					}

					if (i == 3 || i == 4 || i == 5)
					{
						if (weaponCards[i].type != ECardType.Deimos)
						{
							weaponCards[i].Clear();
							continue;
						}
					}
				}
			}
		}

		public void CheckCards(CardCollection int_cardCollection)
		{
		}

		public void RecountLevel()
		{
		}

		public string GetFightStatsText(bool ignorePrefab = false)
		{
			string stats = string.Empty;

			if (weaponPrefab == null && !ignorePrefab)
			{
				return stats;
			}

			// Prepare the stats texts for display.
			UpdateWeaponStats();

			// Power level scaling: with damageImpact 100, powerLevel 3 and a factor of 0.1, this
			// shows 100 + 100*2*0.1 = 120. At powerLevel 1 it shows the plain value.
			stats += (weaponStats.damage.damageImpact +
			          weaponStats.damage.damageImpact * (powerLevel - 1) *
			          PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons).ToString("F0") +
			         " \n";
			// Optional rows here must use the same conditions as GetFightStatsLabelsText so values
			// and labels stay on the same lines.
			stats += weaponStats.damage.damageImpact + " \n";
			if (weaponStats.damage.shieldDamageBuff > 0f)
				stats += (weaponStats.damage.shieldDamageBuff * 100f).ToString("F1") + "%\n";
			if (weaponStats.damage.healthDamageBuff > 0f)
				stats += (weaponStats.damage.healthDamageBuff * 100f).ToString("F1") + "%\n";

			stats += weaponStats.damage.critChance.ToString("F0") + "% \n";
			stats += weaponStats.damage.critMultiplier.ToString("F2") + " \n";
			stats += weaponStats.attackSpread.ToString("F1") + "\n";
			stats += weaponStats.attackSpeed.ToString("F2") + "\n";
			stats += weaponStats.reloadTime.ToString("F2") + "\n";
			stats += weaponStats.minrange.ToString("F1") + "-" + weaponStats.maxrange.ToString("F1") + "\n";
			if (weaponStats.weight > 0)
				stats += weaponStats.weight + "\n";
			stats += weaponStats.currentAmmoMagazineMax.ToString("F0") + "\n";
			stats += weaponStats.currentAmmoMax.ToString("F0") + "\n";
			if (weaponStats.pellets > 1)
				stats += weaponStats.pellets.ToString("F0") + "\n";
			stats += weaponStats.damage.statusEffect.effectType + "\n";
			if (weaponStats.damage.statusEffect.effectType != StatusEffectType.none)
			{
				stats += weaponStats.damage.statusEffect.duration.ToString("F2") + "\n";
				if (weaponStats.damage.statusEffect.initialDamage > 0)
					stats += weaponStats.damage.statusEffect.initialDamage.ToString("F2") + "\n";
				if (weaponStats.damage.statusEffect.tickDamage > 0)
					stats += weaponStats.damage.statusEffect.tickDamage.ToString("F2") + "\n";
			}

			stats += "\n";
			stats += "\n";
			return stats;
		}

		public string GetFightStatsLabelsText(bool ignorePrefab = false)
		{
			string stats = string.Empty;

			if (weaponPrefab == null && !ignorePrefab)
			{
				return stats;
			}

			// Prepare the stats texts for display.
			UpdateWeaponStats();

			// Keep this row order and these conditions in step with GetFightStatsText, line for
			// line.
			stats += "DAMAGE :\n ";
			stats += "RAW DAMAGE :\n ";
			if (weaponStats.damage.shieldDamageBuff > 0f)
				stats += "SHIELD DMG :\n";
			if (weaponStats.damage.healthDamageBuff > 0f)
				stats += "HEALTH DMG :\n";

			stats += "CRIT CHANCE :\n";
			stats += "CRIT MULTIP. :\n";
			stats += "SPREAD :\n";
			stats += "ATTACK TIME :\n";
			stats += "RELOAD :\n";
			stats += "RANGE :\n";
			if (weaponStats.weight > 0)
				stats += "WEIGHT :\n";
			stats += "MAGAZINE :\n";
			stats += "AMMO :\n";
			if (weaponStats.pellets > 1)
				stats += "PELLETS : \n";
			stats += "EFFECT TYPE :\n";
			if (weaponStats.damage.statusEffect.effectType != StatusEffectType.none)
			{
				stats += "DURATION :\n";
				if (weaponStats.damage.statusEffect.initialDamage > 0)
					stats += "DAMAGE INITIAL :\n";
				if (weaponStats.damage.statusEffect.tickDamage > 0)
					stats += "TICK DAMAGE :\n";
			}

			stats += "\n";
			return stats;
		}

		/// <summary>
		/// Loads the base values from the database.
		/// </summary>
		public void LoadWeaponStatsFromBase(string weaponNameInBase)
		{
			// Returns without changes when the database is absent or the name is empty, so earlier
			// stats stay in place.
			if (WeaponsDatabase.instance && weaponNameInBase.Length > 0)
			{
				JSONWeapon weap = WeaponsDatabase.instance.GetWeaponData(weaponNameInBase);

				if (weap != null)
				{
					// Some legacy weapons did not have damage values.
					if (weaponStats.damage == null)
					{
						weaponStats.damage = new Damage();
					}

					// Copy values
					weaponStats.damage.damageImpact = weap.damage;
					weaponStats.damage.critChance = weap.critchance;
					weaponStats.damage.critMultiplier = weap.critmult;

					weaponStats.attackPrepare = weap.attackPrepare;
					weaponStats.attackSpeed = weap.speed;
					weaponStats.attackSpread = weap.accuracy;
					weaponStats.attackRange = weap.range;
					weaponStats.minrange = weap.minrange;
					weaponStats.maxrange = weap.maxrange;
					weaponStats.currentAmmoMagazineMax = weap.magsize;
					// Current ammo is refilled to the maximum on every reload from the database,
					// which UpdateWeaponStats triggers.
					weaponStats.currentAmmoMagazine = weap.magsize;
					weaponStats.reloadTime = weap.reloadtime;
					weaponStats.currentAmmoMax = weap.bulletsmax;
					weaponStats.currentAmmo = weap.bulletsmax;
					weaponStats.pellets = weap.pellets;
				}
			}
		}

		/// <summary>
		/// Sets all variables in weapon stats buffs to zero.
		/// This should be called before checking cards.
		/// </summary>
		public void ClearBuffs()
		{
			weaponStats.damageBuff.Zero();
			// Zero keeps the effect's force, which the cards add to.
			weaponStats.damageBuff.statusEffect.additionalForce = 0f;
			weaponStats.speedBuff = 0f;
			weaponStats.accuracyBuff = 0f;
			weaponStats.magazineBuff = 0f;
			weaponStats.reloadBuff = 0f;
			weaponStats.maxBulletsBuff = 0f;
			weaponStats.pelletsBuff = 0f;
			weaponStats.rangeBuff = 0f;
		}

		/// <summary>
		/// Applies all the buffs calculated from cards.
		/// </summary>
		public void ApplyBuffsToWeaponStats()
		{
			// Buffs are fractions of the base: damageImpact 50 with a 0.2 buff gives 60. Call this
			// once after LoadWeaponStatsFromBase, because a second call compounds the buffs.
			weaponStats.damage.damageImpact += weaponStats.damage.damageImpact * weaponStats.damageBuff.damageImpact;
			weaponStats.damage.critChance += weaponStats.damage.critChance * weaponStats.damageBuff.critChance;
			weaponStats.damage.critMultiplier += weaponStats.damage.critMultiplier * weaponStats.damageBuff.critMultiplier;
			
			// The shield and health buffs are assigned outright, not scaled, so they are the sums
			// from the cards.
			weaponStats.damage.shieldDamageBuff = weaponStats.damageBuff.shieldDamageBuff;
			weaponStats.damage.healthDamageBuff = weaponStats.damageBuff.healthDamageBuff;

			weaponStats.damage.statusEffect.CopyParameters(weaponStats.damageBuff.statusEffect);
			
			// Reduce prepare
			weaponStats.attackPrepare += (weaponStats.attackPrepare * weaponStats.speedBuff);
			// Increase speeds
			weaponStats.attackSpeed += (weaponStats.attackSpeed * weaponStats.speedBuff);
			// Lower spread
			weaponStats.attackSpread =
				weaponStats.attackSpread - (weaponStats.attackSpread * weaponStats.accuracyBuff);
			// Increase magazine 
			weaponStats.currentAmmoMagazineMax +=
				Mathf.RoundToInt(weaponStats.currentAmmoMagazineMax * weaponStats.magazineBuff);
			// Magazine 30 with a 0.1 buff gives 30 + RoundToInt(3) = 33. Small buffs can round to
			// zero extra.
			weaponStats.currentAmmoMagazine +=
				Mathf.RoundToInt(weaponStats.currentAmmoMagazine * weaponStats.magazineBuff);
			// Lower reload
			weaponStats.reloadTime += (weaponStats.reloadTime * weaponStats.reloadBuff);
			// Extend ammo
			weaponStats.currentAmmoMax += Mathf.RoundToInt(weaponStats.currentAmmoMax * weaponStats.maxBulletsBuff);
			weaponStats.currentAmmo += Mathf.RoundToInt(weaponStats.currentAmmo * weaponStats.maxBulletsBuff);
			// Add pellets
			weaponStats.pellets += Mathf.RoundToInt(weaponStats.pellets * weaponStats.pelletsBuff);
			// Add range.
			weaponStats.attackRange += Mathf.RoundToInt(weaponStats.attackRange * weaponStats.rangeBuff);
			weaponStats.minrange += Mathf.RoundToInt(weaponStats.minrange * weaponStats.rangeBuff);
			weaponStats.maxrange += Mathf.RoundToInt(weaponStats.maxrange * weaponStats.rangeBuff);
		}

		/// <summary>
		/// Updates the weapon stats from all possible sources.
		/// Don't call repeatedly, as this is heavy on resources.
		/// </summary>
		public void UpdateWeaponStats()
		{
			// Needs an ItemId and the database to load the base stats from. Without them the stats
			// stay as they are, since buffs applied to already buffed stats would compound.
			if (ItemId.Length == 0 || !WeaponsDatabase.instance)
			{
				return;
			}

			// Copy base stats.
			LoadWeaponStatsFromBase(ItemId);

			// Clear the already existing buffs
			ClearBuffs();

			// Run through all cards and apply changes based on all cards.
			foreach (InventoryCard card in weaponCards)
			{
				// Update card info
				card.UpdateData();

				// Empty slots and cards with no parsed data add nothing.
				if (card.cardID.Length > 0 && card.jsonData != null)
				{
					// Add /multiply upgrades to weapon base value
					weaponStats.damageBuff.damageImpact += card.jsonData.damage;
					weaponStats.damageBuff.critMultiplier += card.jsonData.criticaldamage;
					weaponStats.damageBuff.critChance += card.jsonData.criticalchance;
					weaponStats.damageBuff.shieldDamageBuff += card.jsonData.shielddamage;
					weaponStats.damageBuff.healthDamageBuff += card.jsonData.bodydamage;
					weaponStats.rangeBuff += card.jsonData.attackrange;
					weaponStats.reloadBuff += card.jsonData.reloadspeed;
					weaponStats.magazineBuff += card.jsonData.magsize;
					weaponStats.maxBulletsBuff += card.jsonData.ammo;

					weaponStats.accuracyBuff += card.jsonData.accuracy;
					weaponStats.pelletsBuff += card.jsonData.pellets;
					weaponStats.speedBuff += card.jsonData.attackspeed;

					// Update effects.
					if (card.jsonData.cold == 1 && card.jsonData.fire == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.fire_cold;
					}
					else if (card.jsonData.cold == 1 && card.jsonData.electro == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.cold_electro;
					}
					else if (card.jsonData.fire == 1 && card.jsonData.electro == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.fire_electro;
					}
					else if (card.jsonData.fire == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.fire;
					}
					else if (card.jsonData.cold == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.cold;
					}
					else if (card.jsonData.electro == 1)
					{
						weaponStats.damageBuff.statusEffect.effectType = StatusEffectType.electro;
					}

					weaponStats.damageBuff.statusEffect.duration += card.jsonData.duration;

					if (weaponStats.damageBuff.statusEffect.effectType != StatusEffectType.none &&
					    card.jsonData.duration == 0f)
					{
						// A card with an effect but no duration of its own adds the 2s default.
						weaponStats.damageBuff.statusEffect.duration += 2f;
					}

					weaponStats.damageBuff.statusEffect.initialDamage += card.jsonData.initialdamage;
					weaponStats.damageBuff.statusEffect.tickDamage += card.jsonData.tickdamage;
					weaponStats.damageBuff.statusEffect.tickDuration += card.jsonData.tickduration;
					// effectchance is stored as a fraction and kept as a percentage, so 0.25
					// becomes 25.
					weaponStats.damageBuff.statusEffect.chance += card.jsonData.effectchance * 100f;
					weaponStats.damageBuff.statusEffect.additionalForce += card.jsonData.force;
					weaponStats.damageBuff.statusEffect.radius += card.jsonData.radius;
				}
			}

			if (weaponPrefab != null && weaponStats != null)
				weaponStats.weight = 1 / weaponPrefab.movementSpeedBuff;
			// Finally apply all changes to weapon.
			ApplyBuffsToWeaponStats();
		}
	}
}
