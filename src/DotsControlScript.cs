/*
 * Drives the renderer's _Displacement and _Speed shader floats in a coroutine that restarts on
 * each enable. It sets spawnDisplacement and initialSpeed and waits prepareTime. Then, every
 * tickTime, it lowers speed by decreaseSpeed and displacement by decreaseDisplacement until
 * displacement is no longer above decreaseTo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DotsControlScript : MonoBehaviour
{
    public float initialSpeed = 4;
    public float initialDisplacement;
    public float decreaseDisplacement = 0.01f;
    public Renderer rend;
    public float spawnDisplacement;
    public float decreaseSpeed = 1.0f;
    public float tickTime = 0.1f;
    public float prepareTime = 0.5f;
    public float decreaseTo;

    // Awake, so that the renderer is found before the first OnEnable starts the animation.
    void Awake()
    {
        if (!rend)
        {
            rend = GetComponent<Renderer>();
        }
    }

    public void OnEnable()
    {
        StartCoroutine(InitAnimation());
    }

    private IEnumerator InitAnimation()
    {
        float displacement = spawnDisplacement;
        float speed = initialSpeed;
        if (rend)
        {
            rend.material.SetFloat("_Displacement", displacement);
        }

        if (rend)
        {
            rend.material.SetFloat("_Speed", speed);
        }
        yield return new WaitForSeconds(prepareTime);
        
        displacement = initialDisplacement;
        
        while (displacement > decreaseTo)
        {
            speed -= decreaseSpeed * 1f;
            displacement -= decreaseDisplacement;

            // The clamp at zero lets a decreaseTo of 0 end the loop; speed has no clamp. With
            // initialDisplacement 0.05 and steps of 0.01, the loop runs about five ticks.
            if (displacement < 0)
            {
                displacement = 0;
            }
            
            if (rend)
            {
                rend.material.SetFloat("_Displacement", displacement);
            }
            
            if (rend)
            {
                rend.material.SetFloat("_Speed", speed);
            }
            
            yield return new WaitForSeconds(tickTime);
        }
    }
}
