/*
 * Serializable wrapper holding one FMOD Studio event instance.
 */
using System;
using FMOD.Studio;

namespace dalvinia
{
	[Serializable]
	public class WeaponSoundPoolItem
	{
		public EventInstance eventInstance;
	}
}
