/// <summary>
/// Five transform serialization options; OnlyPosition is the zero default.
/// </summary>
public enum OnSerializeTransform
{
   OnlyPosition,
   OnlyRotation,
   OnlyScale,
   PositionAndRotation,
   All,
}
