/*
 * Renders its camera into a pair of temporary render textures, alternating between them each
 * frame. The previous frame is exposed as _LastFrameTex and the last view-projection matrix as
 * _lastVP. After rendering, the current texture is blitted to the screen. The texture size is the
 * capped frame size times a resolution multiplier. PerformanceSpike lowers the multiplier, then
 * eases it back toward the maximum over two seconds. Start caps the screen resolution and warms up
 * shaders.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SimpleTextureGrabber : MonoBehaviour
{
	private bool _even;
	private RenderTexture _mainRT;
	private RenderTexture _evenRT;
	private RenderTexture _oddRT;
	private Camera _thisCamera;
	public ShaderVariantCollection shadersToWarmUp;

    public RenderTexture uiWorldRenderTexture;

    public int applicationFrameBufferMaxWidth = 1280;
    public int applicationFrameBufferMaxHeight = 720;



    public float renderingResolutionMultiplier = 1.0f;
	public float renderingResolutionMultiplierMax = 1.0f;
	public float renderingResolutionMultiplierMin = 1.0f;
	public float renderingResolutionMultiplierSpike = 0.1f;

	private Coroutine multiplierCoroutine;

	void Awake ()
	{
		renderingResolutionMultiplier = renderingResolutionMultiplierMax;
		if (renderingResolutionMultiplierMax > 1f)
		{
			renderingResolutionMultiplierMax = 1f;
		}
		// Keeps the starting multiplier no lower than the configured minimum.
		if (renderingResolutionMultiplier < renderingResolutionMultiplierMin)
		{
			renderingResolutionMultiplier = renderingResolutionMultiplierMin;
		}
    }

	void Start()
	{
        // Derives the height that keeps the screen's aspect ratio at the capped width, rounded
        // down to an even number. For example, 1280 wide on a 2400x1080 screen gives 576, and on a
        // 1920x1080 screen gives 720.
        applicationFrameBufferMaxHeight = Mathf.FloorToInt((1f * applicationFrameBufferMaxWidth / Screen.width * Screen.height) / 2f) * 2;
        // Mathf.Min ensures the resolution is never set above the current screen size.
        Screen.SetResolution(Mathf.Min(applicationFrameBufferMaxWidth, Screen.width), Mathf.Min(applicationFrameBufferMaxHeight, Screen.height), true);
        if (uiWorldRenderTexture)
        {
            // The texture is replaced only when one was assigned. The new one has the capped size
            // and no depth buffer.
            uiWorldRenderTexture = new RenderTexture(Mathf.Min(applicationFrameBufferMaxWidth, Screen.width), Mathf.Min(applicationFrameBufferMaxHeight, Screen.height), 0);
        }

        _thisCamera = GetComponent<Camera>();

		if (this.shadersToWarmUp != null)
		{
			this.shadersToWarmUp.WarmUp();
		}
			
	}

	void OnPreRender ()
	{
		// This is set before the swap, so this frame's shaders read the texture rendered last
		// frame. On the very first frame it is null.
		Shader.SetGlobalTexture("_LastFrameTex", this._mainRT);
		// Two textures alternate, so the one being read is never the render target. Each texture
		// is released and reacquired two frames after it was made.
		if (this._even)
		{
			if (this._evenRT != null)
				RenderTexture.ReleaseTemporary(this._evenRT);
			// The size is the capped frame size times the multiplier, floored. For example,
			// 1280x720 at 0.8 gives 1024x576, with a 24-bit depth buffer and 4x antialiasing.
			this._evenRT = RenderTexture.GetTemporary(
				Mathf.FloorToInt(applicationFrameBufferMaxWidth  * renderingResolutionMultiplier), 
				Mathf.FloorToInt(applicationFrameBufferMaxHeight * renderingResolutionMultiplier), 
				24, RenderTextureFormat.RGB111110Float, RenderTextureReadWrite.Default, 4);
			this._evenRT.anisoLevel = 1;
			this._evenRT.filterMode = FilterMode.Bilinear;
			this._mainRT = this._evenRT;
				
		}
        else
        {
            if (this._oddRT != null)
                RenderTexture.ReleaseTemporary(this._oddRT);
            this._oddRT = RenderTexture.GetTemporary(
                Mathf.FloorToInt(applicationFrameBufferMaxWidth * renderingResolutionMultiplier),
                Mathf.FloorToInt(applicationFrameBufferMaxHeight * renderingResolutionMultiplier),
                24, RenderTextureFormat.RGB111110Float, RenderTextureReadWrite.Default, 4);
            this._oddRT.anisoLevel = 1;
            this._oddRT.filterMode = FilterMode.Bilinear;
            this._mainRT = this._oddRT;
        }

		if (_thisCamera)
		{
			_thisCamera.targetTexture = this._mainRT;
		}

		this._even = !this._even;
	}

	void OnPostRender()
	{
		// A null destination sends the image to the screen. Clearing targetTexture afterward lets
		// the next OnPreRender set a fresh one.
		Graphics.Blit(this._mainRT, null as RenderTexture);
        if (_thisCamera)
        {
            _thisCamera.targetTexture = null;
        }
        Matrix4x4 view = GetComponent<Camera>().worldToCameraMatrix;
        Matrix4x4 proj = GetComponent<Camera>().projectionMatrix;
        // Stored after rendering, so next frame's shaders can reproject using the previous camera.
        Matrix4x4 vp = proj * view;
        Shader.SetGlobalMatrix("_lastVP", vp);
    }

	public void PerformanceSpike()
	{
		renderingResolutionMultiplier -= renderingResolutionMultiplierSpike;
		if (renderingResolutionMultiplier < renderingResolutionMultiplierMin)
		{
			renderingResolutionMultiplier = renderingResolutionMultiplierMin;
		}
		if (multiplierCoroutine != null)
		{
			// Stops any running ease first, so only one coroutine adjusts the multiplier at a
			// time.
			StopCoroutine(multiplierCoroutine);
		}
		multiplierCoroutine = StartCoroutine(MultiplierCoroutine());
	}

	IEnumerator MultiplierCoroutine()
	{
		float time = 2f;
		float elapsedTime = 0f;
		while (elapsedTime < time)
		{
			// Each step lerps from the current value with a growing t, so the gap to the maximum
			// shrinks faster over time. At one second, t is 0.5. The loop exits once elapsed time
			// reaches 2, so the final value can sit slightly below the maximum.
			renderingResolutionMultiplier = Mathf.Lerp(renderingResolutionMultiplier, renderingResolutionMultiplierMax, (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
}
