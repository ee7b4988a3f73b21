/*
 * Serializable holder for a party task's type, kill counts, time limit, waves and progress.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyTaskStates {
	public PartyTaskType taskType; 
	public int creaturesToKillDone;
	public int creaturesToKillNeed;
	public float secondsToComplete;
	public float wavesLeft;
	public float progress;
}
