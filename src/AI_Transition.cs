/*
 * Serializable pairing of a decision with the states used on its true and false results.
 */
using UnityEngine;

[System.Serializable]
public class AI_Transition
{
    [SerializeField] public AI_Decision decision;
    [SerializeField] public AI_State trueState;
    [SerializeField] public AI_State falseState;
    public AI_DecisionFrequency frequency;
}
