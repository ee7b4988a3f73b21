using UnityEngine;

/// <summary>
/// What a living form is made of, which picks its hit effect; skin is 0 and the default.
/// </summary>
public enum ELivingFormMaterial
{
   skin,
   alien,
   metal,
}
