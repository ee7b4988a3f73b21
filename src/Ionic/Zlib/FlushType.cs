namespace Ionic.Zlib
{
    /// <summary>
    /// The flush type for a compression operation.
    /// </summary>
    ///
    /// <remarks>
    /// <para>
    /// The flush type is applicable only when compressing data.
    /// </para>
    /// </remarks>
    public enum FlushType
    {
        /// <summary>
        /// No flush at all.
        /// </summary>
        None,
        /// <summary>Closes the current block, but doesn't flush it to
        /// the output.
        /// </summary>
        Partial,

        /// <summary>
        /// Flushes all pending output to the stream.
        /// </summary>
        Sync,

        /// <summary>
        /// Flushes all pending output and resets the compression state.
        /// </summary>
        Full,

        /// <summary>
        /// Signals the end of the compression/decompression.
        /// </summary>
        Finish,
    }
}
