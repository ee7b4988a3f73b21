/*
 * Shows and opens the loot table of the single selected item in a UIItemCollection. Both OnEnable
 * and OpenContainer look up the item's ID in the weapons catalog and, only if it is not found
 * there, in the cards catalog held by PlayFabTesting.instance. OnEnable requests the item's first
 * container result table and passes LoadTable as the callback that fills the text; OpenContainer
 * sends the item's instance ID together with the name of the catalog it was found in.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PlayFab.ServerModels;
using PlayFab.ClientModels;

namespace dalvinia
{
    public class UILootBoxInfo : MonoBehaviour
    {
        public UIItemCollection itemCollection;
        public TextMeshProUGUI text;

        private void OnEnable()
        {
            // Nothing happens unless exactly one item is selected, so opening with zero or several
            // selected leaves the text unchanged.
            if (itemCollection && itemCollection.selectedItems != null && itemCollection.selectedItems.Count == 1)
            {
                text.text = string.Empty;
                if (PlayFabTesting.instance)
                {
                    bool isInWeapons = false;
                    foreach (var item in PlayFabTesting.instance.catalogWeapons.Catalog)
                    {
                        if (item.ItemId == itemCollection.selectedItems[0].data.itemID)
                        {
                            // Only the first result table listed for the container is requested; a
                            // container with no tables leaves the text cleared and requests
                            // nothing.
                            if (item.Container != null && item.Container.ResultTableContents.Count > 0)
                            {
                                PlayFabTesting.instance.GetLootTable(item.Container.ResultTableContents[0], LoadTable, item.CatalogVersion);
                            }
                            isInWeapons = true;
                            break;
                        }
                    }

                    // isInWeapons here only means the item was found, so the cards search runs
                    // just when the weapons search missed.
                    if(!isInWeapons)
                    {
                        foreach (var item in PlayFabTesting.instance.catalogCards.Catalog)
                        {
                            if (item.ItemId == itemCollection.selectedItems[0].data.itemID)
                            {
                                if (item.Container != null && item.Container.ResultTableContents.Count > 0)
                                {
                                    PlayFabTesting.instance.GetLootTable(item.Container.ResultTableContents[0], LoadTable, item.CatalogVersion);
                                }
                                isInWeapons = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        public int LoadTable(Dictionary<string, RandomResultTableListing> in_table)
        {
          
            // Each node across all returned tables becomes one line: the result item in yellow
            // rich text, then its weight followed by a percent sign, so a weight of 25 prints as
            // 25%.
            text.text = string.Empty;
            foreach (var table in in_table)
            {

                foreach (var node in table.Value.Nodes)
                {
                    text.text += "<color=yellow>" + node.ResultItem + " </color> " + node.Weight + "% \n";
                }
            }
            return 0;
        }

        public void OpenContainer()
        {
            if (itemCollection && itemCollection.selectedItems != null && itemCollection.selectedItems.Count == 1)
            {
                if (PlayFabTesting.instance)
                {
                    bool isInWeapons = false;
                    foreach (var item in PlayFabTesting.instance.catalogWeapons.Catalog)
                    {
                        if (item.ItemId == itemCollection.selectedItems[0].data.itemID)
                        {
                            // The catalog name passed matches the catalog that held the item; an
                            // item in neither catalog opens nothing.
                            PlayFabTesting.instance.OpenContainerItem(itemCollection.selectedItems[0].data.itemInstanceID, "weapons");
                            isInWeapons = true;
                            break;
                        }
                    }

                    if (!isInWeapons)
                    {
                        foreach (var item in PlayFabTesting.instance.catalogCards.Catalog)
                        {
                            if (item.ItemId == itemCollection.selectedItems[0].data.itemID)
                            {

                                PlayFabTesting.instance.OpenContainerItem(itemCollection.selectedItems[0].data.itemInstanceID, "cards");
                                isInWeapons = true;
                                break;
                            }
                        }
                    }
                }
            }
        }




    }
}
