/// <summary>
/// Three rigidbody serialization options; OnlyVelocity is the zero default.
/// </summary>
public enum OnSerializeRigidBody
{
   OnlyVelocity,
   OnlyAngularVelocity,
   All,
}
