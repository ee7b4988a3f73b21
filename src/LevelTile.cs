/*
 * Holds one procedurally placed room: eight door slots, two per side, each with an enable flag, an
 * offset and a neighbouring tile, plus spawn, loot, variation and minimap references. On Awake it
 * builds a door from levelDoorPrefab at every enabled slot, closes them all, shows the minimap
 * container and hides every level variation. After that, the previousLevelTile and nextLevelTile
 * links drive the doors. CloseDoors seals every side that does not lead back to the previous tile
 * and hides the exit map marker. OpenDoors reopens the doors toward the previous and next tiles,
 * points the exit marker at the door to the next tile and shows the marker again. The remaining
 * methods pick a player spawn point, one loot box and one variation, and look up level objects.
 */
using Unity.Collections;
using UnityEngine;

//level tile - the most fundamental thing in procgen
public class LevelTile : MonoBehaviour
{
    /// <summary>
    /// Two slots per side. A true flag makes Awake build a door at the matching slotPosition and
    /// makes OnDrawGizmos draw a cube there; isAllSlotsDisabled returns true only when all eight
    /// flags are false.
    /// </summary>
    public bool isSlotEnabled_top1;
    public bool isSlotEnabled_top2;
    public bool isSlotEnabled_left1;
    public bool isSlotEnabled_left2;
    public bool isSlotEnabled_right1;
    public bool isSlotEnabled_right2;
    public bool isSlotEnabled_bottom1;
    public bool isSlotEnabled_bottom2;
    /// <summary>
    /// Neighbour reached through each slot. CloseDoors and the gizmo lines read only the first slot
    /// of each side, while OpenDoors compares both slots with previousLevelTile and nextLevelTile.
    /// </summary>
    public LevelTile connectedToTile_top1;
    public LevelTile connectedToTile_top2;
    public LevelTile connectedToTile_left1;
    public LevelTile connectedToTile_left2;
    public LevelTile connectedToTile_right1;
    public LevelTile connectedToTile_right2;
    public LevelTile connectedToTile_bottom1;
    public LevelTile connectedToTile_bottom2;
    public bool connectionCheck;

    public Color gizmosColorSlot;
    public Color gizmosColorVolume;
    public Vector3 volumeSize;
    public Vector3 slotSize;
    public Vector3 volumeShift;
    public float tileSize;

    [Header(" ")]
    //position of connector "attached" to tile
    public Vector3 slotPosition_top1;
    public Vector3 slotPosition_top2;
    [Header(" ")]
    public Vector3 slotPosition_left1;
    public Vector3 slotPosition_left2;
    [Header(" ")]
    public Vector3 slotPosition_right1;
    public Vector3 slotPosition_right2;
    [Header(" ")]
    public Vector3 slotPosition_bottom1;
    public Vector3 slotPosition_bottom2;

    public int idInArrays;//id of element in tile connection check arrays

    [Header("Enemy spawner ")]
    //ai spawner
    public Transform spawnerPosition;
    public string spawnerName;
    public string[] spawnerSetNames;
    public AI_Spawner spawner;

    [Header("Doors ")]
    //OPTIONAL: use it if level piece generated with no doors on slots, but there is flag to have door
    public GameObject levelDoorPrefab;
    /// <summary>
    /// Each of these is created in Awake only when levelDoorPrefab is set and the matching slot
    /// flag is true, so any of them may stay null; the door methods below check each one before
    /// use.
    /// </summary>
    private LevelDoor levelDoor_top1;
    private LevelDoor levelDoor_top2;
    private LevelDoor levelDoor_left1;
    private LevelDoor levelDoor_left2;
    private LevelDoor levelDoor_right1;
    private LevelDoor levelDoor_right2;
    private LevelDoor levelDoor_bot1;
    private LevelDoor levelDoor_bot2;

    //index of tile in auto-generation level list 
    public int tileIndex;
    //side from which player entered tile:
    //  0 - top, clockwise
    public int entranceSide;
    //next tile
    [HideInInspector]
    public LevelTile nextLevelTile;
    //previous tile
    [HideInInspector]
    public LevelTile previousLevelTile;
    //ai spawn points transform
    public Transform aiSpawnPointsTransform;
    public Transform wayPointsTransform;
    public Transform coverPointsTransform;
    //player spawn transform
    public Transform[] playerSpawnTransforms;
    public Transform playerSpawnTransform;
    public Transform destructableObjectsTransform;

    [Header("Minimap")]
    public Sprite miniMapSprite;
    public GameObject minimapContainer;

    //specific objects on level
    public GameObject[] LevelObjects;

    //variations of level
    public GameObject[] LevelVariations;
    //variation selected
    [ReadOnly]
    public int variationSelected;

    [Header("Level loot box")]
    public GameObject[] lootOnLevel;
    public bool noNeedToBuildRealPrefab;

    [Header("Gizmos")]
    public bool drawGizmos = true;
    /// <summary>
    /// When true, OpenDoors opens only doors whose neighbour is the previous or next tile; when
    /// false, it opens every door that exists.
    /// </summary>
    public bool openDoorForOnlyConnectedTile = true;

    /// <summary>
    /// When false, SetupLootBoxes does nothing and every loot box is left as it is.
    /// </summary>
    public bool onlyOneLootboxToEnable = true;
    /// <summary>
    /// Index into lootOnLevel chosen by SetupLootBoxes; -1 means no box has been chosen yet.
    /// </summary>
    [HideInInspector]
    public int lootToEnable = -1;

    void Awake()
    {
        
        // Starts with no loot box chosen, so the first SetupLootBoxes call with changeLootId true
        // draws one.
        lootToEnable = -1;

        // Without a prefab no doors are built, so all eight door fields stay null and every later
        // door call on this tile has no effect.
        if (levelDoorPrefab)
        {
            if (isSlotEnabled_top1)
            {
                // Each door is parented to the tile and placed at the tile position plus the slot
                // offset; top and bottom doors keep the prefab's rotation.
                levelDoor_top1 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_top1.gameObject.transform.position = transform.position + slotPosition_top1;
            }

            if (isSlotEnabled_top2)
            {
                levelDoor_top2 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_top2.gameObject.transform.position = transform.position + slotPosition_top2;
            }

            if (isSlotEnabled_left1)
            {
                levelDoor_left1 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_left1.gameObject.transform.position = transform.position + slotPosition_left1;
                // Left and right doors are turned 90 degrees about the Y axis relative to top and
                // bottom doors.
                levelDoor_left1.gameObject.transform.Rotate(new Vector3(0,90,0));
            }

            if (isSlotEnabled_left2)
            {
                levelDoor_left2 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_left2.gameObject.transform.position = transform.position + slotPosition_left2;
                levelDoor_left2.gameObject.transform.Rotate(new Vector3(0, 90, 0));
            }

            if (isSlotEnabled_right1)
            {
                levelDoor_right1 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_right1.gameObject.transform.position = transform.position + slotPosition_right1;
                levelDoor_right1.gameObject.transform.Rotate(new Vector3(0, 90, 0));
            }

            if (isSlotEnabled_right2)
            {
                levelDoor_right2 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_right2.gameObject.transform.position = transform.position + slotPosition_right2;
                levelDoor_right2.gameObject.transform.Rotate(new Vector3(0, 90, 0));
            }

            if (isSlotEnabled_bottom1)
            {
                levelDoor_bot1 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_bot1.gameObject.transform.position = transform.position + slotPosition_bottom1;
            }

            if (isSlotEnabled_bottom2)
            {
                levelDoor_bot2 = Instantiate(levelDoorPrefab, transform).GetComponent<LevelDoor>();
                levelDoor_bot2.gameObject.transform.position = transform.position + slotPosition_bottom2;
            }
        }

        // Only the first slot of each side is tested; the second door is closed only if it
        // exists.
        if (levelDoor_top1)
        {
            // Every door built above starts closed until OpenDoors runs.
            levelDoor_top1.DoorClose();
            if (levelDoor_top2) levelDoor_top2.DoorClose();
        }

        if (levelDoor_left1)
        {
            levelDoor_left1.DoorClose();
            if (levelDoor_left2) levelDoor_left2.DoorClose();
        }

        if (levelDoor_right1)
        {
            levelDoor_right1.DoorClose();
            if (levelDoor_right2) levelDoor_right2.DoorClose();
        }

        if (levelDoor_bot1)
        {
            levelDoor_bot1.DoorClose();
            if (levelDoor_bot2) levelDoor_bot2.DoorClose();
        }

        // The minimap container is switched on and every variation is switched off, so the tile
        // shows its base layout until ActivateVariation or ActivateRandomVariation enables one. A
        // variation activated before this Awake runs would be hidden again here.
        if (minimapContainer)
        {
            minimapContainer.SetActive(true);
        }

        foreach (var item in LevelVariations)
        {
            if (item)
                item.SetActive(false);
        }
    }

    //return spawner position selected for player spawn
    public Transform GetPlayerSpawnerTransform()
    {
        // Lookup order is the explicit playerSpawnTransform, then the first non-null entry of
        // playerSpawnTransforms that is active in the hierarchy, then the tile's own transform.
        // Example: the entries [null, inactive A, active B] yield B.
        if (playerSpawnTransform)
        {
            return playerSpawnTransform;
        }
        else
        {
            foreach (var t in playerSpawnTransforms)
            {
                if (t && t.gameObject.activeInHierarchy)
                {
                    return t;
                }
            }
        }
        return transform;
    }

    /// <summary>
    /// Setup loot boxes in LevelTile.  True-change lootbox to enable, false - just update loot boxes with its Ids
    /// </summary>
    /// <param name="changeLootId"></param>
    public void SetupLootBoxes(bool changeLootId = true)
    {
        // The two nested ifs act as one condition: nothing happens unless onlyOneLootboxToEnable
        // is true and either changeLootId is true or a box is already chosen. With changeLootId
        // false and no box chosen yet, the call does nothing.
        if(onlyOneLootboxToEnable)
        if (changeLootId || lootToEnable > -1)
        {
            // A box is drawn only while none is chosen, so repeated calls keep the same box even
            // with changeLootId true. Integer Random.Range excludes the upper bound: 4 boxes give
            // 0 to 3, and an empty array gives 0 with nothing to loop over.
            if (lootToEnable == -1)
            {
                //select lootbox
                lootToEnable = UnityEngine.Random.Range(0, lootOnLevel.Length);
            }

                //deactivate unused loot boxes
                for (int i = 0; i < lootOnLevel.Length; i++)
            {
                // The chosen box is left as it is, and every other non-null box that has a
                // PrefabSpawner gets deactivated. Example: 4 boxes with box 2 chosen deactivates
                // the spawners on boxes 0, 1 and 3. A box without a PrefabSpawner is left alone.
                if (i == lootToEnable && lootOnLevel[lootToEnable])
                {
                    continue;
                }
                else
                {
                    if (lootOnLevel[i])
                    {
                        var spw = lootOnLevel[i].GetComponent<PrefabSpawner>();
                        if (spw)
                        {
                            spw.Deactivate();
                        }
                    }
                }
            }
        }
    }

    public void CloseDoors()
    {
        CloseDoors(entranceSide);
    }

    public void DeactivateEnemySpawnPositions()
    {
        if (aiSpawnPointsTransform)
        {
            // GetComponentsInChildren includes the root transform and skips children that are
            // already inactive, so aiSpawnPointsTransform itself is deactivated along with its
            // active descendants.
            var trfs = aiSpawnPointsTransform.GetComponentsInChildren<Transform>();
            foreach (Transform t in trfs)
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    public void DeactivateEnemyWayPoints()
    {
        if (wayPointsTransform)
        {
            // Same pattern for the waypoint hierarchy, root included.
            var trfs = wayPointsTransform.GetComponentsInChildren<Transform>();
            foreach (Transform t in trfs)
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    //close doors depending on enters player to this room
    public void CloseDoors(int arrivedFrom)
    {
        // A side is closed when there is no previous tile, or when its first-slot neighbour is not
        // the previous tile, so the side leading back to where the player came from keeps its
        // current state. Example: previousLevelTile equal to connectedToTile_left1 leaves the left
        // doors untouched and closes top, right and bottom. The second door of a side is closed
        // only together with the first and is never tested on its own.
        if ((!previousLevelTile && levelDoor_top1) ||
            (previousLevelTile != connectedToTile_top1 && levelDoor_top1))
        {
            levelDoor_top1.DoorClose();
            if (levelDoor_top2) levelDoor_top2.DoorClose();
        }

        if ((!previousLevelTile && levelDoor_left1) ||
            (previousLevelTile && previousLevelTile != connectedToTile_left1 && levelDoor_left1))
        {
            levelDoor_left1.DoorClose();
            if (levelDoor_left2) levelDoor_left2.DoorClose();
        }

        if ((!previousLevelTile && levelDoor_right1) ||
            (previousLevelTile && previousLevelTile != connectedToTile_right1 && levelDoor_right1))
        {
            levelDoor_right1.DoorClose();
            if (levelDoor_right2) levelDoor_right2.DoorClose();
        }

        if ((!previousLevelTile && levelDoor_bot1) ||
            (previousLevelTile && previousLevelTile != connectedToTile_bottom1 && levelDoor_bot1))
        {
            levelDoor_bot1.DoorClose();
            if (levelDoor_bot2) levelDoor_bot2.DoorClose();
        }

        // Needs GameRoomManager.instance and its exit marker to exist; the marker stays hidden
        // until OpenDoors shows it again.
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.gameObject.SetActive(false);
    }

    public void OpenDoors()
    {
        Debug.Log("open dooooors");

        if (openDoorForOnlyConnectedTile)
        {
            if (levelDoor_top1)
            {
                // A door opens when its neighbour equals nextLevelTile or previousLevelTile. The
                // non-null checks stop a slot with no neighbour from matching a missing link
                // through null == null.
                if ((connectedToTile_top1 == nextLevelTile && nextLevelTile != null) 
                    || (connectedToTile_top1 == previousLevelTile && previousLevelTile != null))
                    {
                        levelDoor_top1.DoorOpen();
                    // Only first-slot doors leading to the next tile move the exit marker; if
                    // several match, the last one in the order top, left, right, bottom wins.
                    if (connectedToTile_top1 == nextLevelTile)
                    {
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = levelDoor_top1.gameObject;
                    }
                }
            }

            if (levelDoor_top2)
            {
                // Second-slot doors open by the same rule but never become the marker target.
                if ((connectedToTile_top2 == nextLevelTile && nextLevelTile != null)
                    || (connectedToTile_top2 == previousLevelTile && previousLevelTile != null))
                        levelDoor_top2.DoorOpen();
            }

            if (levelDoor_left1)
            {
                if ((connectedToTile_left1 == nextLevelTile && nextLevelTile != null) 
                    || (connectedToTile_left1 == previousLevelTile && previousLevelTile != null))
                {
                    
                    levelDoor_left1.DoorOpen();
                    if (connectedToTile_left1 == nextLevelTile)
                    {
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = levelDoor_left1.gameObject;
                    }
                }
            }

            if (levelDoor_left2)
            {
                if ((connectedToTile_left2 == nextLevelTile && nextLevelTile != null)
                    || (connectedToTile_left2 == previousLevelTile && previousLevelTile != null))
                        levelDoor_left2.DoorOpen();
            }

            if (levelDoor_right1)
            {
                if ((connectedToTile_right1 == nextLevelTile && nextLevelTile != null) 
                    || (connectedToTile_right1 == previousLevelTile && previousLevelTile != null))
                {
                    levelDoor_right1.DoorOpen();
                    if (connectedToTile_right1 == nextLevelTile)
                    {
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = levelDoor_right1.gameObject;
                    }
                }
            }

            if (levelDoor_right2)
            {
                if ((connectedToTile_right2 == nextLevelTile && nextLevelTile != null)
                    || (connectedToTile_right2 == previousLevelTile && previousLevelTile != null))
                    levelDoor_right2.DoorOpen();
            }

            if (levelDoor_bot1)
            {
                if ((connectedToTile_bottom1 == nextLevelTile && nextLevelTile != null) 
                    || (connectedToTile_bottom1 == previousLevelTile && previousLevelTile != null))
                {
                    levelDoor_bot1.DoorOpen();
                    if (connectedToTile_bottom1 == nextLevelTile)
                    {
                        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.mapMarkerObject = levelDoor_bot1.gameObject;
                    }
                }
            }

            if (levelDoor_bot2)
            {
                if ((connectedToTile_bottom2 == nextLevelTile && nextLevelTile != null)
                    || (connectedToTile_bottom2 == previousLevelTile && previousLevelTile != null))
                        levelDoor_bot2.DoorOpen();
            }

        } else
        {
            // Without the connected-only rule, every existing door opens and the marker target is
            // left unchanged.
            if (levelDoor_top1)
            {
                levelDoor_top1.DoorOpen();
            }

            if (levelDoor_top2)
            {
                levelDoor_top2.DoorOpen();
            }

            if (levelDoor_left1)
            {
                levelDoor_left1.DoorOpen();
            }

            if (levelDoor_left2)
            {
                levelDoor_left2.DoorOpen();
            }

            if (levelDoor_right1)
            {
                levelDoor_right1.DoorOpen();
            }

            if (levelDoor_right2)
            {
                levelDoor_right2.DoorOpen();
            }

            if (levelDoor_bot1)
            {
                levelDoor_bot1.DoorOpen();
            }

            if (levelDoor_bot2)
            {
                levelDoor_bot2.DoorOpen();
            }
        }

        // The marker is shown in both branches and points at whatever mapMarkerObject was last
        // assigned.
        GameRoomManager.instance.gameRoomControlsManager.exitMapMarker.gameObject.SetActive(true);
    }

    public bool isAllSlotsDisabled()
    {
        if (!isSlotEnabled_right1 && !isSlotEnabled_right2 && !isSlotEnabled_left1 && !isSlotEnabled_left2  && !isSlotEnabled_top1 && !isSlotEnabled_top2 && !isSlotEnabled_bottom1 && !isSlotEnabled_bottom2)
            return true;
        else
            return false;
    }

    //draw signaling cubes positions and gizmos
    private void OnDrawGizmos()
    {
        if (!drawGizmos)
        {
            return;
        }
        //cubes
        Gizmos.color = gizmosColorSlot;
        // Slot cubes use gizmosColorSlot and sit at the same world positions where Awake places
        // doors.
        if (isSlotEnabled_top1)
            Gizmos.DrawCube(transform.position + slotPosition_top1, slotSize);
        if (isSlotEnabled_top2)
            Gizmos.DrawCube(transform.position + slotPosition_top2, slotSize);
        if (isSlotEnabled_left1)
            Gizmos.DrawCube(transform.position + slotPosition_left1, slotSize);
        if (isSlotEnabled_left2)
            Gizmos.DrawCube(transform.position + slotPosition_left2, slotSize);
        if (isSlotEnabled_right1)
            Gizmos.DrawCube(transform.position + slotPosition_right1, slotSize);
        if (isSlotEnabled_right2)
            Gizmos.DrawCube(transform.position + slotPosition_right2, slotSize);
        if (isSlotEnabled_bottom1)
            Gizmos.DrawCube(transform.position + slotPosition_bottom1, slotSize);
        if (isSlotEnabled_bottom2)
            Gizmos.DrawCube(transform.position + slotPosition_bottom2, slotSize);

        //lines
        if (connectedToTile_top1)
            Gizmos.DrawLine(transform.position, connectedToTile_top1.transform.position);
        if (connectedToTile_left1)
            Gizmos.DrawLine(transform.position, connectedToTile_left1.transform.position);
        if (connectedToTile_right1)
            Gizmos.DrawLine(transform.position, connectedToTile_right1.transform.position);
        if (connectedToTile_bottom1)
            Gizmos.DrawLine(transform.position, connectedToTile_bottom1.transform.position);

        // The volume cube is drawn last, in gizmosColorVolume, offset from the tile by
        // volumeShift.
        Gizmos.color = gizmosColorVolume;
        Gizmos.DrawCube(transform.position + volumeShift, volumeSize);
    }

    //return true if activation successful
    public bool ActivateVariation(int _varId)
    {
        // Fails without side effects for an out-of-range index or an empty entry. On success it
        // records and enables only that variation, and any variation already active stays enabled.
        if (_varId >= 0 && LevelVariations.Length > _varId && LevelVariations[_varId])
        {
            variationSelected = _varId;
            LevelVariations[_varId].SetActive(true);
            return true;
        }

        return false;
    }

    //select some variation and activate it
    //-1 - fail, idx - variation on level activated 
    public int ActivateRandomVariation()
    {
        if (LevelVariations.Length > 0)
        {
            // Draws 0 to Length-1; for example, 3 variations give 0, 1 or 2. When the drawn entry
            // is null the method returns -1, but variationSelected keeps the drawn index.
            variationSelected = Random.Range(0, LevelVariations.Length);
            if (!LevelVariations[variationSelected])
            {
                return -1;
            }
            LevelVariations[variationSelected].SetActive(true);
            return variationSelected;
        }
        return -1;
    }

    public dalvinia.LivingForm GetLivingFormOfLevelObject(int id)
    {
        // Returns null when id is at or beyond the array length, or when the object has no
        // LivingForm component.
        if (LevelObjects.Length > id)
        {
            return LevelObjects[id].GetComponent<dalvinia.LivingForm>();
        }
        return null;
    }

}
