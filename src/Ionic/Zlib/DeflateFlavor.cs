/*
 * Three internal deflate flavors, with Store as the zero default.
 */
namespace Ionic.Zlib
{
   internal enum DeflateFlavor
   {
      Store,
      Fast,
      Slow,
   }
}
