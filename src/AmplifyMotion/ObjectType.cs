/*
 * Five object types, with None as the zero default value.
 */
using UnityEngine;

namespace AmplifyMotion
{
   public enum ObjectType
   {
      None,
      Solid,
      Skinned,
      Cloth,
      Particle,
   }
}
