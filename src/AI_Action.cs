/*
 * Pluggable AI step: subclasses implement Act to drive one controller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class AI_Action : ScriptableObject
{
    public abstract void Act(AI_StateController controller);
}
