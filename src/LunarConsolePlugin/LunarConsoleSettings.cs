/*
 * Serializable settings holding console flags and report email addresses; public fields let Unity
 * serialize them, and emails starts null.
 */
using System;
using UnityEngine;

namespace LunarConsolePlugin
{
	[Serializable]
	public class LunarConsoleSettings 
	{
		public bool transparentLogOverlay = false;
		[SerializeField]
		public string[] emails = null;
        public bool exceptionWarning = true;
        public bool sortActions = true;
        public bool sortVariables = true;
	}
}
