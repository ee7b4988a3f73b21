/*
 * Serializable pairing of an AI state with its EAI_States id.
 */
using UnityEngine;

[System.Serializable]
public class AI_StatesDataBaseItem
{
	public AI_State state; // state
	public EAI_States id;  // id
}
