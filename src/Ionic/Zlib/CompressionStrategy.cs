namespace Ionic.Zlib
{
   /// <summary>
   /// Explicit values 0 to 2 match the zlib strategy numbers Z_DEFAULT_STRATEGY, Z_FILTERED and
   /// Z_HUFFMAN_ONLY; keep them fixed.
   /// </summary>
   public enum CompressionStrategy
   {
      /// <summary>
      /// The default strategy is probably the best for normal data.
      /// </summary>
      Default = 0,

      /// <summary>
      /// The <c>Filtered</c> strategy is intended to be used most effectively with data produced by a
      /// filter or predictor.  By this definition, filtered data consists mostly of small
      /// values with a somewhat random distribution.
      /// </summary>
      Filtered = 1,

      /// <summary>
      /// Using <c>HuffmanOnly</c> will force the compressor to do Huffman encoding only, with no
      /// string matching.
      /// </summary>
      HuffmanOnly = 2,
   }
}
