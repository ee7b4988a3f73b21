/*
 * Animates an expanding ring or sphere and can optionally spin it. Each frame it scales the object
 * from startSize to endSize on an ease-out curve over animationLengthInSeconds. It also fades the
 * renderer's _Cutoff from startCutOff to endCutOff after a delay. OnEnable restarts the animation
 * clock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SphereGrow : MonoBehaviour
{
    public float growTime;
    public float growSpeed;
    public float growStep;
    public Vector3 initialScale;
    public Renderer quadCircleRenderer;
    public bool rotateObject;
    public float rotateSpeed;
    public bool autoDisable;


    float _growTime;

    public float waitAfter = 0.2f;
    public float startSize = 0.001f;
    public float endSize = 10;

    public float startCutOff = 0.99f;

    public float endCutOff = 0f;

    public float animationLengthInSeconds = 0.5f;
    private float _animationStartTime;

    public float alphaDelayLinear = 0.5f;

    public void Update()
    {
        UpdateEffectAnimation();
        if (rotateObject)
        {
            // Rotates by rotateSpeed degrees every frame, so the spin rate follows the frame rate.
            transform.Rotate(Vector3.up, rotateSpeed);
        }
    }

    public void OnEnable()
    {
        _growTime = growTime;
        transform.localScale = initialScale;
        StartCoroutine(Grow());

        StartEffectAnimation();
    }

    void StartEffectAnimation()
    {
        _animationStartTime = Time.time;
    }

    void UpdateEffectAnimation()
    {
        // Normalised progress. Once it passes 1, nothing is updated, and with autoDisable set the
        // object switches itself off.
        float animationTime = (Time.time - _animationStartTime) / animationLengthInSeconds;

        if (animationTime > 1)
        {
            if (autoDisable)
            {
                gameObject.SetActive(false);
            }

            return;
        }

        float easeInQuad = animationTime * animationTime;
        float easeOutQuad = 1 - (1 - animationTime) * (1 - animationTime);


        transform.localScale = Mathf.Lerp(startSize, endSize, easeOutQuad) * Vector3.one;


        // The cutoff holds at startCutOff until progress passes alphaDelayLinear, then moves
        // linearly. With a delay of 0.5, progress 0.75 maps to 0.5, giving a cutoff of 0.495
        // between 0.99 and 0.
        float linearDelayed = Mathf.Max(0, (animationTime - alphaDelayLinear) / (1 - alphaDelayLinear));
        float cutOff = Mathf.Lerp(startCutOff, endCutOff, linearDelayed);

        if (quadCircleRenderer)
        {
            quadCircleRenderer.materials[0].SetFloat("_Cutoff", cutOff);
        }
    }

    IEnumerator Grow()
    {
        yield return new WaitForSeconds(growStep);
    }
}
