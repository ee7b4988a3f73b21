/*
 * Logs a counter every five seconds from Start, and logs when the component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineTest : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(DoStuff());
    }

    void OnDisable()
    {
        Debug.Log("DISABLED");
    }

    IEnumerator DoStuff()
    {
        int a = 0;
        while (true)
        {
            Debug.Log(a);
            a++;
            // The counter is logged before and after each wait, so output runs 0, 1, 1, 2, 2 and
            // so on.
            yield return new WaitForSeconds(5);
            Debug.Log(a);
        }
    }
}
