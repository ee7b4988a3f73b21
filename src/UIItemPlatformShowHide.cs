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
        // Only objects marked mobile stay active; pc objects are switched off on start on every
        // platform.
        if (platformType != UIItemPlatformShowHideType.mobile )
        {
            gameObject.SetActive( false );
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
