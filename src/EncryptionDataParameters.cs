/// <summary>
/// Parameter keys used when passing encryption data.
/// </summary>
public static class EncryptionDataParameters
{
    /// <summary>
    /// The byte keys must stay distinct so the three entries can be told apart.
    /// </summary>
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}
