// Stand-in for the sample script ExtinguishableFire: a fire that dies down once it is put out.
using UnityEngine;

/// <summary>
/// Burns at intensity 1 until Extinguish is called; the intensity then falls to 0 over
/// extinguishTime seconds and the fire is out. Further calls do nothing.
/// </summary>
public class ExtinguishableFire : MonoBehaviour
{
    public float extinguishTime = 2f;

    public float intensity { get; private set; } = 1f;
    public bool isExtinguished { get; private set; }

    public void Extinguish()
    {
        isExtinguished = true;
    }

    void Update()
    {
        if (!isExtinguished || intensity <= 0f) return;
        intensity = extinguishTime > 0f ? Mathf.Max(0f, intensity - Time.deltaTime / extinguishTime) : 0f;
    }
}
