/*
 * Shows the head, body and legs objects of one named skin and hides those of every other entry;
 * Start shows the skin named armor1.
 */
using System;
using UnityEngine;

public class PlayerSkinDatabase : MonoBehaviour
{
    public PlayerSkinDatabaseItem[] skins;

    public void Start()
    {
        EnableSkinPartsByName("armor1");
    }

    public void EnableSkinPartsByName(string skinName, bool head = true, bool body = true, bool legs = true)
    {
        foreach (PlayerSkinDatabaseItem item in skins)
        {
            // All three parts are hidden first, so a name matching no entry leaves every part of
            // every skin hidden.
            item.headObject.SetActive(false);
            item.bodyObject.SetActive(false);
            item.legsObject.SetActive(false);

            if (item.skinName.Equals(skinName))
            {
                if (head == true) item.headObject.SetActive(true);
                if (body == true) item.bodyObject.SetActive(true);
                if (legs == true) item.legsObject.SetActive(true);
            }
        }
    }

}

[Serializable]
public class PlayerSkinDatabaseItem
{
    public string skinName;
    
    public GameObject headObject;
    public GameObject bodyObject;
    public GameObject legsObject;
}
