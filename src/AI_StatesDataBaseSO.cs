/*
 * Asset listing the states, in order, that AI_StatesDataBase copies on Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "PluggableAI/AI States Database")]
public class AI_StatesDataBaseSO : ScriptableObject
{
	public List<AI_State> states;
}
