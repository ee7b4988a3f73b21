/// <summary>
/// What the party knows of one member, kept by name in PhotonGameManager.playersStats: the
/// equipped weapons and armour, their colour strings, the icon, the power level and the health.
/// Strings start empty, so a blank entry for an unknown name can be read safely; a member starts
/// at full health until the first health update arrives.
/// </summary>
[System.Serializable]
public class PlayerStats
{
    public string name = string.Empty;

    public string mhWeaponId = string.Empty;
    public string ohWeaponId = string.Empty;
    public string meWeaponId = string.Empty;
    public string mhWeaponName = string.Empty;
    public string ohWeaponName = string.Empty;
    public string meWeaponName = string.Empty;

    public string hArmorId = string.Empty;
    public string bArmorId = string.Empty;
    public string lArmorId = string.Empty;

    public string playerIconId = string.Empty;

    public string mainHandColors = string.Empty;
    public string offHandColors = string.Empty;
    public string meleeColors = string.Empty;
    public string headColors = string.Empty;
    public string bodyColors = string.Empty;
    public string legsColors = string.Empty;

    public string powerLevel = string.Empty;
    public float healthPercent = 100f;
}
