/*
 * Sets this object's Y scale from one AudioPeer band, as the band value times _scaleMultiplier
 * plus _startcScale, keeping X and Z. The scale changes only when UpdateScale is called.
 */
using UnityEngine;

public class ParamCube : MonoBehaviour
{
    public int _band;
    public float _startcScale;
    public float _scaleMultiplier;

    public void UpdateScale()
    {
        transform.localScale = new Vector3(transform.localScale.x, AudioPeer._freqBand[_band] * _scaleMultiplier + _startcScale, transform.localScale.z);
    }
}
