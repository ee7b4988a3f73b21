namespace Ionic.Zlib
{
   /// <summary>
   ///   An enum that indicates the compression mode: whether to compress in a ZlibStream or DeflateStream.
   /// </summary>
   /// 
   /// <remarks>
   /// <para>
   ///   When writing, we use Compression. When reading, we use Decompression.  It's more intuitive that way.
   /// </para>
   /// </remarks>
   public enum CompressionMode
   {
      /// <summary>
      ///   Used to indicate the stream or compressor should be writeable for compression.
      /// </summary>
      Compress,

      /// <summary>
      ///   Used to indicate the stream or compressor should be readable for decompression.
      /// </summary>
      Decompress,
   }
}
