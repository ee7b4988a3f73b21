namespace dalvinia
{
    /// <summary>
    /// The kind of a hit, which picks the style of its floating damage number.
    /// </summary>
    public enum EDamageType
    {
        pin,
        slash,
        cryotic,
        fire,
        poison,
    }
}
