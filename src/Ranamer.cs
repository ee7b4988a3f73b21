/*
 * Runs in the editor, and its three checkboxes act as one-shot commands that Update clears after
 * acting. invertSib reverses the list, sets hierarchy sibling order to match and then renames.
 * rename names every listed object from namePrefix with a three-digit index. invertList reverses
 * only the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class Ranamer : MonoBehaviour
{
    public List<GameObject> objects;
    public string namePrefix;

    public bool rename;
    public bool invertSib;
    public bool invertList;

    private void Start()
    {
    }

    void Update()
    {
        if (invertSib)
        {
            objects.Reverse();
            
            int q = 0;
            foreach (GameObject item in objects)
            {
                item.transform.SetSiblingIndex(q);
                q++;
            }

            // This triggers the rename block below in the same Update, so the names follow the new
            // order.
            rename = true;
            invertSib = false;
        }

        if (rename)
        {            
            int n = 0;
            foreach (GameObject item in objects)
            {
                // With prefix "Box", the list gets Box_000, Box_001, Box_002 and so on.
                item.name = namePrefix + "_" + n.ToString("000");
                n++;
            }

            rename = false;
        }

        if (invertList)
        {
            objects.Reverse();
            invertList = false;
        }
    }
}
