/*
 * Pluggable AI check: subclasses evaluate a controller in Decide and return a bool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class AI_Decision : ScriptableObject
{
    public abstract bool Decide(AI_StateController controller);
}
