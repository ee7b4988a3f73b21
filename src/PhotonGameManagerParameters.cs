/// <summary>
/// Balance settings for power levels. A level more than powerLevelMaxGap above the player scales
/// weapons and enemies by powerLevelMaxGapScale; each power level above 1 adds its
/// demodificator's share of the base to weapon damage, health and shields, and enemy damage. A
/// scale of 1 and shares of 0.1 are the defaults.
/// </summary>
[System.Serializable]
public class PhotonGameManagerParameters
{
    public int powerLevelMaxGap = 5;
    public float powerLevelMaxGapScale = 1f;
    public float powerLevelDemodificatorForWeapons = 0.1f;
    public float powerLevelDemodificatorForHealth = 0.1f;
    public float powerLevelDemodificatorForEnemies = 0.1f;
}
