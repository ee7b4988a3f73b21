/*
 * Gives the enemy loot drop a serializable table pairing PlayFab loot types with drop chances.
 */
using System;
using dalvinia;
using UnityEngine;

public class EnemyLootDropPlayFab: EnemyLootDrop
{
    public EnemyLootDropPlayFabItem[] dropTablePlayFab;

    public override void DropAdditional()
    {
        
    }
}

[Serializable]
public class EnemyLootDropPlayFabItem
{
    public EPlayFabLootType lootType;
    public float chance;

}
