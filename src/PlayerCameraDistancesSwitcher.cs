/*
 * Cycles the player camera through preset variants: each call to ApplyNectVariant moves to the
 * next entry. It copies that entry's offsets and speed into the MultipleTargetCamera and its watch
 * distances into the CharacterMovement, both fetched lazily from GameRoomManager.
 */
using dalvinia;
using UnityEngine;

public class PlayerCameraDistancesSwitcher : MonoBehaviour
{
    public SPlayerCameraDistancesSwitcherVariant[] variants;

    int selected;

    MultipleTargetCamera multipleTargetCamera;
    CharacterMovement characterMovement;

    void Start()
    {
        for (int i = 0; i < variants.Length; i++)
        {
            // Non-positive watch distances in a variant fall back to 2 for idle and 6 for running
            // before any variant is applied.
            if (variants[i].watchIdleDistance <= 0f) variants[i].watchIdleDistance = 2f;
            if (variants[i].watchRunDistance <= 0f) variants[i].watchRunDistance = 6f;
        }
    }

    public void ApplyNectVariant()
    {
        if (!GameRoomManager.instance) return;
        if (!multipleTargetCamera) multipleTargetCamera = GameRoomManager.instance.cameraSpotter.gameObject.GetComponent<MultipleTargetCamera>();
        if (!characterMovement) characterMovement = GameRoomManager.instance.characterFight.gameObject.GetComponent<CharacterMovement>();
        if (!multipleTargetCamera || !characterMovement) return;
        
        // The index advances before use and wraps to 0, so with three variants successive calls
        // apply 1, 2, 0, 1.
        selected++;
        if (selected >= variants.Length) selected = 0;

        multipleTargetCamera.offset1 = variants[selected].offset1;
        multipleTargetCamera.offset2 = variants[selected].offset2;
        multipleTargetCamera.offset3 = variants[selected].offset3;
        multipleTargetCamera.speed = variants[selected].speed;

        characterMovement.watchIdleDistance = variants[selected].watchIdleDistance;
        characterMovement.watchRunDistance = variants[selected].watchRunDistance;
    }
}
