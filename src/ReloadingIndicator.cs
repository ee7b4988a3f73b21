using UnityEngine;

/// <summary>
/// Shows reload progress, from 0 when the reload starts to 1 when it is done, by stretching
/// progressBar along x from nothing to its full width.
/// </summary>
public class ReloadingIndicator : MonoBehaviour
{
    public Transform progressBar;
    private Vector3 fullScale = Vector3.one;

    void Awake()
    {
        if (progressBar)
        {
            fullScale = progressBar.localScale;
        }
    }

    public void SetReloadingState(float state)
    {
        if (progressBar)
        {
            Vector3 scale = fullScale;
            scale.x = fullScale.x * Mathf.Clamp01(state);
            progressBar.localScale = scale;
        }
    }
}
