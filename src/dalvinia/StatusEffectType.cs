namespace dalvinia
{
    /// <summary>
    /// none is 0 (code tests effectType != 0), then the single effects and the pairs in the digit
    /// order of StatusEffectsVisual.GetStatusInt. Ints sent over the network are cast to it.
    /// </summary>
    public enum StatusEffectType
    {
        none,
        fire,
        cold,
        electro,
        fire_cold,
        fire_electro,
        cold_electro,
    }
}
