using UnityEngine;

/// <summary>
/// The player icons that can be chosen, each under the id saved for the player ("0" is the
/// default). An unknown id gets a blank icon with no sprite.
/// </summary>
public class PlayerIconsDatabase : MonoBehaviour
{
    [System.Serializable]
    public class PlayerIcon
    {
        public string iconId = string.Empty;
        public Sprite iconSprite;
    }

    public PlayerIcon[] icons;

    public PlayerIcon GetIcon(string in_id)
    {
        foreach (PlayerIcon icon in icons)
        {
            if (icon != null && icon.iconId == in_id)
            {
                return icon;
            }
        }
        return new PlayerIcon();
    }
}
