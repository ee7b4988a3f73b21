/*
 * Rolls weighted random loot and records what a run collected. SpawnSimpleLoot places one prefab
 * from lootFromSimpleContainers at a position. SpawnItemFromDropList picks one entry from the drop
 * table asset and adds it to the PlayFab inventory through PlayFabTesting when that singleton
 * exists. It also appends the pick to CollectedLoot, which GetCollectedItemsList returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace dalvinia
{
[Serializable]
public class CollectedLootItem
{
    public EInventoryItemType itemType;
    public string itemId = string.Empty;
    public int count = 0;
    public int level;
    public int quality;
}

/// <summary>
/// An entry in a weighted table, where a higher weightChance makes it proportionally likelier. Only
/// the drop-list path reads the id, catalog and count.
/// </summary>
[Serializable]
public class LootManagerItem
{
    public GameObject prefab;
    public int weightChance;
    public int quality;

    public ELootDropItemType itemType;
    [Header("Parameters for level completion items")]
    public string itemId = string.Empty;
    public string Catalog = string.Empty;
    public int count;
    public int level;
}

[CreateAssetMenu(menuName = "Loot/DropTable")]
public class LootManagerDropTable : ScriptableObject
{
    public LootManagerItem[] levelCompletionDropList;
}

public class LootManager : MonoBehaviour
{
    public LootManagerItem[] lootFromSimpleContainers;

    public List<CollectedLootItem> CollectedLoot;
    public LootManagerDropTable dropTable;

    // Spawns loot from simple object types
    public void SpawnSimpleLoot(Vector3 in_pos, int in_quality)
    {
        //Select select loot item from all loot items
        int weightChance = 0;
        foreach (LootManagerItem item in lootFromSimpleContainers)
        {
            weightChance += item.weightChance;
        }

        // Random.Range with ints excludes the maximum, so the roll runs from 0 to total minus 1.
        // Example: weights 50, 30 and 20 give a total of 100, and a roll of 65 passes 50 and stops
        // at 80, picking the second item. If every weight is 0, nothing is picked.
        int randomNumber = UnityEngine.Random.Range(0, weightChance);
        int checkNumber = 0;

        foreach (LootManagerItem item in lootFromSimpleContainers)
        {
            checkNumber += item.weightChance;
            // The roll falls in this item's share when it is below the running sum, so an item of
            // weight 0 is never picked.
            if (checkNumber > randomNumber)
            {
                // An entry without a prefab still wins its share of rolls but spawns nothing.
                if (item.prefab)
                {
                    GameObject o = Object.Instantiate(item.prefab);
                    o.transform.position = in_pos;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Appends a new entry on each call; repeated ids are not merged.
    /// </summary>
    public void CollectedLootItem(string in_id, int in_count, EInventoryItemType itemType,  int in_level = 1, int in_quality = 1){

        CollectedLootItem item = new CollectedLootItem();
        item.count = in_count;
        item.itemId = in_id;
        item.level = in_level;
        item.quality = in_quality;
        item.itemType = itemType;

        CollectedLoot.Add(item);

    }

    // Spawns loot and resources once boss killed, gets one item only
    public void SpawnItemFromDropList()
    {
        //Select select loot item from all loot items
        int weightChance = 0;
        foreach (LootManagerItem item in dropTable.levelCompletionDropList)
        {
            weightChance += item.weightChance;
        }

        // Uses the same running-sum pick as SpawnSimpleLoot, so exactly one entry wins unless all
        // weights are 0.
        int randomNumber = UnityEngine.Random.Range(0, weightChance);
        int checkNumber = 0;

        foreach (LootManagerItem item in dropTable.levelCompletionDropList)
        {
            checkNumber += item.weightChance;
            if (checkNumber > randomNumber)
            {

                // Each branch records the pick locally even without the PlayFab singleton. Drop
                // types other than these three record nothing.
                if (item.itemType == ELootDropItemType.resource)
                {
                    if (PlayFabTesting.instance)
                    {
                        PlayFabTesting.instance.AddResourceToInventory(item.count, item.itemId, true);
                    }
                    CollectedLootItem(item.itemId, item.count, EInventoryItemType.resource);
                }
                else if (item.itemType == ELootDropItemType.card)
                {
                    if(PlayFabTesting.instance)
                    {
                        // The card grant ignores count, though the recorded entry keeps it.
                        PlayFabTesting.instance.AddCardToInventory(item.itemId, true);
                    }

                    CollectedLootItem(item.itemId, item.count, EInventoryItemType.card);
                }
                else if (item.itemType == ELootDropItemType.box)
                {
                        // The box level comes from the current level's maximum power, and the
                        // recorded entry carries that level.
                        int itemLevel = GameRoomManager.instance.levelGenerator.levelPowerMax;
                            if (PlayFabTesting.instance)
                            {
                                PlayFabTesting.instance.AddWeaponBoxToInventory(item.count, item.itemId, itemLevel, item.Catalog, true);
                            }
                            CollectedLootItem(item.itemId, item.count, EInventoryItemType.lootbox, itemLevel);
                    }

                break;
            }
        }
    }

    /// <summary>
    /// Returns the list itself, so callers see later additions and can change the list.
    /// </summary>
    public List<CollectedLootItem> GetCollectedItemsList(){
        return CollectedLoot;
    }
    
}
}
