using UnityEngine;

/// <summary>
/// Timed effects a living form can be under; stun is the only one.
/// </summary>
public enum ELivingFormStatus
{
   stun,
}
