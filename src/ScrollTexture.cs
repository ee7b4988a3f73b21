/*
 * Scrolls the _MainTex offset on this object's renderer material or, when there is no renderer, on
 * a UI Image's rendering material. A coroutine runs while the component is enabled and starts
 * after an initial delay. On each tick the offset either advances by Scroll or drifts with device
 * tilt, and the tick interval is longer while the renderer is off screen. When
 * moveTillOffsetMagnitude is positive, scrolling pauses for the same delay after each segment of
 * that length.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScrollTexture : MonoBehaviour
{
    public Vector2 Scroll = new Vector2(0.05f, 0.05f);

	public float tickRate = 0.05f;
    public float tickRateOutOfView = 1f;
    public Image img;
    public bool accelerationScroll;
    private Vector2 offset = new Vector2(0f, 0f);
    private Vector2 offset_ = new Vector2(0f, 0f);
	private WaitForSeconds tickWait;
    private WaitForSeconds tickWaitOutOfView;
    [Header("Spoecial stuff")]
    public float waitTime;
    public float rndWaitTime;
    private WaitForSeconds waitWait;
    private Renderer rend;
    private Vector2 accel;
    private MeshRenderer renderer;
    public bool checkRendererVisibility = true;
    public float moveTillOffsetMagnitude;
    private Material material;
    private int _MainTexId;

    void Awake()
    {
        renderer = GetComponent<MeshRenderer>();
        // With no MeshRenderer, the visibility checks are turned off so the loop never reads
        // renderer.isVisible on a missing component.
        if (!renderer)
        {
            checkRendererVisibility = false;
        }
        // The random extra delay is picked once per instance and baked into waitWait, which is
        // later reused for the pauses between segments.
        waitTime += Random.Range(0f, rndWaitTime);
        tickWait = new WaitForSeconds(tickRate);
        tickWaitOutOfView = new WaitForSeconds(tickRateOutOfView);
        waitWait = new WaitForSeconds(waitTime);
        _MainTexId = Shader.PropertyToID("_MainTex");
        rend = GetComponent<Renderer>();
        if (rend)
        {
            // Renderer.material gives this renderer its own material instance, so scrolling does
            // not change other objects that share the material.
            material = rend.material;
            if (material)
            {
                _MainTexId = Shader.PropertyToID("_MainTex");
            }
        }
    }

    void OnEnable()
    {
        StartCoroutine(ScrollCoroutine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator ScrollCoroutine()
    {
        yield return waitWait;
        while (true)
        {
            if (!checkRendererVisibility || renderer.isVisible)
            {
                if (!accelerationScroll)
                {
                    // The step uses the last frame's delta, not tickRate. Offset changes per
                    // second therefore depend on the frame rate as well as on Scroll.
                    offset += Scroll * Time.deltaTime;
                    offset_ += Scroll * Time.deltaTime;
                    // offset_ measures travel since the last pause. offset is then snapped to a
                    // multiple of the limit. For example, with a limit of 1 and offset (0,1.02), t
                    // = 1 and the offset is clamped to length 1.
                    if (moveTillOffsetMagnitude > 0f && offset_.magnitude > moveTillOffsetMagnitude)
                    {
                        int t = Mathf.RoundToInt(offset.magnitude / moveTillOffsetMagnitude);
                        offset = Vector2.ClampMagnitude(offset, moveTillOffsetMagnitude * t);
                    }

                    if (rend)
                    {
                        material.SetTextureOffset(_MainTexId, offset);
                    }
                    else
                    {
                        img.materialForRendering.SetTextureOffset(_MainTexId, offset);
                    }
                }
                else
                {
                    accel.x = -Input.acceleration.x;
                    accel.y = -Input.acceleration.y;
                    // Tilt is normalized and scaled, so each tick moves the offset by at most 0.01
                    // in the direction opposite the device's acceleration.
                    if (accel.magnitude > 0.01f)
                    {
                        accel.Normalize();
                        accel *= 0.01f;
                    }
                    offset += accel;

                    if (rend)
                    {
                        material.SetTextureOffset(_MainTexId, offset);
                    }
                    else
                    {
                        img.materialForRendering.SetTextureOffset(_MainTexId, offset);
                    }
                }
            }
            if (!checkRendererVisibility || renderer.isVisible)
            {
                yield return tickWait;
            }
            else
            {
                yield return tickWaitOutOfView;
            }
            if (!checkRendererVisibility || renderer.isVisible)
            {
                // Once a segment is finished the loop pauses for waitWait. It then clears offset_
                // so that a new segment starts measuring from zero.
                if (moveTillOffsetMagnitude > 0f && moveTillOffsetMagnitude < offset_.magnitude)
                {
                    yield return waitWait;
                    offset_.Set(0f, 0f);
                }
            }
        }
    }
}
