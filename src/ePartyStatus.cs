using UnityEngine;

/// <summary>
/// The "status" room property: loading while the level is being entered, started once it runs.
/// </summary>
public enum ePartyStatus
{
   loading,
   started,
}
