/*
 * Turns pointer presses and drags on a UI area into cross-platform virtual axes and buttons, so it
 * works as an on-screen joystick. Awake resizes the base and the knob to a physical size and
 * derives the drag radius. UpdateVirtualAxes registers the axes the first time it runs. Pointer
 * down places the stick and presses the tap button, and each drag writes the clamped offset to the
 * horizontal and vertical axes. End of drag zeroes the axes, unless a quick swipe starts a timed
 * hold that keeps them until ReleaseStick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(NonDrawingGraphic))]
public class IOStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

    [Header("Sticks size in mm")]
    public float stickBaseRealSize = 35f;

    /// <summary>
    /// Seconds the axes stay frozen after a swipe before ReleaseStick zeroes them; it only applies
    /// when holdAfterSwipe is set.
    /// </summary>
    public float holdTime = 0.2f;
    public Transform stickTransform;
    public Transform stickBaseTransform;
    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";
    public string pressTimeAxisName = "PressTime";
    public string tapButtonName = "PressStick";
    public string swipeButtonName = "SwipeStick";
    public bool holdAfterSwipe;
    public bool sendPressTime;
    //this parameter just for adjusting sensitivity of stick so it is not active when axis is near 0
    //e.g. for tracking joystick analog stick is drifting a bit for a while before stopping.
    //set it higher you will prevent drifting and lower it you will prevent false axis resets
    //important, setting it too high can result in stuck axis..stick.
    public float minSens = 0.1f; 
    private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; // Reference to the joystick in the cross platform input
    private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; // Reference to the joystick in the cross platform input
    private CrossPlatformInputManager.VirtualAxis pressTimeVirtualAxis; // Reference to the joystick in the cross platform input
    /// <summary>
    /// Time.time of the last pointer down; the press-time axis reports Time.time minus this while
    /// pressed, otherwise 0.
    /// </summary>
    private float pressTime;
    bool pressed;
    private Vector3 stickPos;
    /// <summary>
    /// While true, drags move only the knob visual and leave the axis values as they were when the
    /// hold began.
    /// </summary>
    private bool hold;
    bool dragged;
    /// <summary>
    /// Drag radius in screen pixels; offsets are clamped to it and divided by it, so the axis
    /// magnitude stays between 0 and 1.
    /// </summary>
    float maxMagnitude;
    
    #region Settings
    public bool hideBase;
    public bool hideStick;
    public bool lockBaseTransform;
    public bool returnStick;

    #endregion

    private Vector3 stickStartPos;

    void Awake() {
        // unregister previously registered virtual axes
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(pressTimeAxisName);

        // Works out a size for the scaled base to compare with stickBaseRealSize, and the ratio
        // rescales the base and the knob together; for example, a computed 70 with
        // stickBaseRealSize 35 gives mult 0.5 and halves both rects.
        float baseRealSizePix = stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stickBaseTransform.lossyScale.x * 25.4f * 160f / 50000f;
        float mult = stickBaseRealSize / baseRealSizePix;
        stickBaseTransform.GetComponent<RectTransform>().sizeDelta = stickBaseTransform.GetComponent<RectTransform>().sizeDelta * mult;
        stickTransform.GetComponent<RectTransform>().sizeDelta = stickTransform.GetComponent<RectTransform>().sizeDelta * mult;

        // calculate joystick base circle radius in pixels
        maxMagnitude = stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stickBaseTransform.lossyScale.x / 4f;
        stickStartPos = stickTransform.localPosition;
    }

    void OnEnable() {
        // Zeroing on enable also creates and registers the axes if they do not exist yet.
        UpdateVirtualAxes(Vector2.zero);
    }

    void Update() {
        if (sendPressTime) {
            // Drag events fire only on movement, so this keeps the press-duration axis rising each
            // frame while the pointer is held still.
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0f);
        }
    }

    void CreateVirtualAxes() {
        // Creates joystick virtual axis
        horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);
        verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(verticalVirtualAxis);
        if (sendPressTime) {
            pressTimeVirtualAxis = new CrossPlatformInputManager.VirtualAxis(pressTimeAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(pressTimeVirtualAxis);
        }
        hold = false;
        // The axes exist by now, so this call does not loop back into CreateVirtualAxes.
        UpdateVirtualAxes(Vector2.zero);
    }

    void UpdateVirtualAxes(Vector2 value) {
        if (horizontalVirtualAxis == null || verticalVirtualAxis == null || (sendPressTime && pressTimeVirtualAxis == null)) {
            CreateVirtualAxes();
        }
        ApplySens(ref value);
        horizontalVirtualAxis.Update(value.x);
        verticalVirtualAxis.Update(value.y);
        if (sendPressTime) {
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0f);
        }
    }

    void ApplySens(ref Vector2 value) {
        // The dead zone applies to the whole vector, and a magnitude of exactly minSens is kept;
        // for example, (0.06, 0.08) has magnitude 0.1 and passes the default.
        if (value.magnitude < minSens) {
            value = Vector2.zero;
        }
    }

    #region Public

    public void ClearAxis() {
        pressed = false;
        if (hideStick) {
            stickTransform.gameObject.SetActive(false);
        }

        if (hideBase) {
            stickBaseTransform.gameObject.SetActive(false);
        }
        hold = false;
        CrossPlatformInputManager.SetButtonUp(tapButtonName);
    }

    public void OnPointerDown(PointerEventData data) {
        pressed = true;
        CrossPlatformInputManager.SetButtonDown(tapButtonName);
        stickBaseTransform.gameObject.SetActive(true);
        stickTransform.gameObject.SetActive(true);
        stickTransform.position = data.position;

        if (!lockBaseTransform) {
            stickBaseTransform.position = data.position;
        }
        
        pressTime = Time.time;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragged = true;
    }

    public void OnDrag(PointerEventData data) {
        // The offset is measured from where the press started, not from the base centre.
        Vector2 offset = data.position - data.pressPosition;
        if (offset.magnitude > maxMagnitude) {
            offset = Vector2.ClampMagnitude(offset, maxMagnitude);
        }

        // The axis value equals the offset divided by the radius: with radius 50, an offset of
        // (30, 40) gives (0.6, 0.8), and any longer drag is clamped to magnitude 1.
        float measure = offset.magnitude / maxMagnitude;
        stickTransform.position = data.pressPosition + offset;

        if (hold) {
            return;
        }

        if (offset.magnitude > 0f) {
            UpdateVirtualAxes(offset.normalized * measure);
        }
        else {
            UpdateVirtualAxes(Vector2.zero);
        }
    }

    public void OnEndDrag(PointerEventData data) {
        dragged = false;
        if (hold) {
            return;
        }
        
        // A swipe is a drag that ends within 0.3 s of the press and is longer than 2% of screen
        // width, such as 30 px on a screen 1000 px wide.
        if ((Time.time - pressTime) <= 0.3f && holdAfterSwipe) {
            if (((data.position - data.pressPosition) / Screen.width).magnitude > 0.02f) {
                CrossPlatformInputManager.SetButtonUp(swipeButtonName);
                HoldStick();
                return;
            }
        }

        UpdateVirtualAxes(Vector2.zero);
    }

    #endregion

    #region Private

    /// <summary>
    /// Releasing the pointer does not touch the axes; OnEndDrag or ReleaseStick zeroes them.
    /// </summary>
    public void OnPointerUp(PointerEventData data) {
        pressed = false;

        if (returnStick) {
            stickTransform.localPosition = stickStartPos;
        }
        
        if (hideStick) {
            stickTransform.gameObject.SetActive(false);
        }

        if (hideBase) {
            stickBaseTransform.gameObject.SetActive(false);
        }
        CrossPlatformInputManager.SetButtonUp(tapButtonName);
    }

    void HoldStick() {
        if (!holdAfterSwipe) {
            return;
        }
        hold = true;
        // Invoke calls ReleaseStick by name after holdTime seconds, so renaming that method would
        // stop the release.
        Invoke("ReleaseStick", holdTime);
    }

    void ReleaseStick() {
        hold = false;
        UpdateVirtualAxes(Vector2.zero);
    }
    #endregion

}
