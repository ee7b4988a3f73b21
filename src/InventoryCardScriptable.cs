/*
 * An asset with per-level price tables; CalculateLevelPrice sums levelPricesCB for levels 0
 * through level inclusive, so level 2 over {10, 20, 30} gives 60.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Card")]
public class InventoryCardScriptable : ScriptableObject
{
    public int[] levelPricesCB;
    public int[] levelPricesCR;

    public int CalculateLevelPrice(int level)
    {
        int price = 0;
        for(int i=0;i<=level;i++)
        {
            price += levelPricesCB[i];
        }

        return price;
    }
}
