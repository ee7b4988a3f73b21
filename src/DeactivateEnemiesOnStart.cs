using UnityEngine;

/// <summary>
/// Awake and OnEnable still run once before the object switches itself off in Start.
/// </summary>
public class DeactivateEnemiesOnStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

}
