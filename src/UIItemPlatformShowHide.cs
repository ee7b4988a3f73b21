using UnityEngine;

public class UIItemPlatformShowHide : MonoBehaviour
{
    public enum UIItemPlatformShowHideType
    {
        mobile = 0,
        pc
    }

    public UIItemPlatformShowHideType platformType;

    // Start is called before the first frame update
    void Start()
    {
        // Only objects marked for the platform running the game stay active.
        if (platformType != (Application.isMobilePlatform ? UIItemPlatformShowHideType.mobile : UIItemPlatformShowHideType.pc))
        {
            gameObject.SetActive( false );
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
