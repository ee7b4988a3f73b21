/*
 * Four AmplifyMotion quality levels, with Mobile as the zero default.
 */
namespace AmplifyMotion
{
   public enum Quality
   {
      Mobile,
      Standard,
      Standard_SM3,
      SoftEdge_SM3,
   }
}
