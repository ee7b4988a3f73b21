/*
 * Three stream flavors with explicit consecutive values; zero matches no member.
 */
namespace Ionic.Zlib
{
   internal enum ZlibStreamFlavor
   {
      ZLIB = 1950,
      DEFLATE = 1951,
      GZIP = 1952,
   }
}
