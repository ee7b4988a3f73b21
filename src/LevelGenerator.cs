/*
 * Builds a square grid of level tiles, either as scattered cells or as a random walk that forms
 * one chained path. It first places empty placeholders and opens their side slots wherever two
 * cells touch. A flood fill over those links, plus an optional check that each slot pattern has a
 * matching prefab, either keeps the layout or rebuilds it, up to 1000 times. A kept layout gets
 * real prefabs chosen by slot pattern and usage, then bridges in fitting empty cells, then
 * spawners, doors and navigation. Online, the owning client generates the level and sends it as
 * flat arrays that the other clients decode in SyncLevel_RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placeholders are created as children of this transform, and the retry loop in LevelGeneration
/// destroys those children wholesale. Real prefabs placed by PlaceRealPrefabs and SyncLevel_RPC are
/// instantiated without a parent.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Callback with no arguments, invoked once the grid holds real tiles, either at the end of
    /// local generation or after a synced layout has been built.
    /// </summary>
    public delegate void OnLevelGeneratedDelegate();

    public bool drawGizmos;

    public GameObject tilePrefabEmpty;
    /// <summary>
    /// Real room prefabs. A prefab fits a cell only when all eight of its slot flags equal the
    /// cell's flags, and its position in this array is its network id.
    /// </summary>
    public LevelTile[] tilePrefabs;
    /// <summary>
    /// One use count per entry of tilePrefabs. It is allocated in Awake and never reset by
    /// LevelGeneration, so balancing carries across every layout this component builds.
    /// </summary>
    int[] tilePrefabsUsageCounters;
    /// <summary>
    /// Bridge prefabs fill empty cells whose neighbours' facing slots they match. Their network ids
    /// continue after those of tilePrefabs.
    /// </summary>
    public LevelTile[] tileBridgesPrefabs;
    /// <summary>
    /// Prefabs appended by AddThisTileToTheEnd. Their ids continue after both tilePrefabs and
    /// tileBridgesPrefabs.
    /// </summary>
    public LevelTile[] tileSpecialPrefabs;
    /// <summary>
    /// When set, this prefab is used for the cell whose tileIndex is 0. That cell is sent with id
    /// 777, which SyncLevel_RPC maps back to this prefab.
    /// </summary>
    public LevelTile playerStartPrefab;
    /// <summary>
    /// Entry i holds i; filled in LevelGeneration.
    /// </summary>
    int[] tilePrefabsIndexes;
    /// <summary>
    /// Entry i holds tilePrefabs.Length + i, so bridge ids never collide with tile prefab ids.
    /// </summary>
    int[] tileBridgesPrefabsIndexes;
    /// <summary>
    /// Side length of the square grid in cells. Cell (x, y) sits at world position (x * tileSize,
    /// 0, y * tileSize).
    /// </summary>
    public int levelSize;
    /// <summary>
    /// Cell the corridor walk starts from. The walk moves before placing anything, so with
    /// levelStartFromX 5 and levelStartFromY 0 the first tile lands at (5, 1).
    /// </summary>
    public int levelStartFromX = 5;
    public int levelStartFromY;
    public int tileSize;
    /// <summary>
    /// Bounds for the number of cells per layout. The upper bound is exclusive because the integer
    /// overload of Random.Range is used, so 5 and 8 give 5, 6 or 7.
    /// </summary>
    public int chunksCountMin;
    public int chunksCountMax;
    /// <summary>
    /// How many steps the corridor walk counts in its opening +y run; the run ends once
    /// forwardsCount exceeds this, so with 2 the first three steps all go up.
    /// </summary>
    public int forwardsCountAllowed = 2;
    /// <summary>
    /// Chooses between scattered placement and the corridor walk in GenerateLevel.
    /// </summary>
    public ELevelGeneratorType levelType;
    /// <summary>
    /// Indexed [x][y], with null for an empty cell. It holds placeholders until PlaceRealPrefabs
    /// swaps in the real tiles.
    /// </summary>
    public LevelTile[][] levelTiles;
    Vector3 posVec;
    /// <summary>
    /// Drawn once per LevelGeneration call and reused by every retry of that call.
    /// </summary>
    int chunksCount;
    /// <summary>
    /// Stays null when the object has no PhotonView, which Awake treats as offline mode.
    /// </summary>
    [HideInInspector]
    public PhotonView m_PhotonView;
    public bool isOffline = false;
    /// <summary>
    /// When set, a passing layout keeps its placeholders. LevelGeneration skips AfterGeneration
    /// entirely and only updates the room rules.
    /// </summary>
    public bool manualPlacementForRealChunks = false;

    /// <summary>
    /// Set by LevelGeneration as soon as a layout passes its checks. It stays false if all 1000
    /// tries fail.
    /// </summary>
    [HideInInspector]
    public bool readyForPlacement = false;
    /// <summary>
    /// Marks that this client holds a finished grid. LevelGenerationInit_RPC answers only while it
    /// is set, and SyncLevel_RPC ignores any layout that arrives after it is set.
    /// </summary>
    bool generationComplete = false;

    [Header("Level power")]
    public bool useLevelPower = true;
    public int levelPowerMin = 1;
    public int levelPower = 1;
    public int levelPowerMax = 1;

    public OnLevelGeneratedDelegate levelGenerated;

    /// <summary>
    /// Every spawner made by GenerateSpawners and GenerateSpecialSpawner is appended here. The door
    /// methods call FightStarted only on the first entry.
    /// </summary>
    public List<AI_Spawner> spawners;
    /// <summary>
    /// One record per non-null level object of each tile, keyed by the tile's tileIndex and the
    /// object's slot. Filled by CreateAnimationAndLevelObjects and sent in full by
    /// SyncAllAnimationEvents.
    /// </summary>
    List<LevelGeneratorAnimationEventAndState> levelGeneratorAnimationEventsAndStates = new List<LevelGeneratorAnimationEventAndState>();

    /// <summary>
    /// When set, GenerateSpawners does nothing unless it is called with manual true. It also stops
    /// GenerateSpawners from activating random tile variations.
    /// </summary>
    public bool generateSpawnersManually;
    /// <summary>
    /// Adds CheckRealTiles to the acceptance test in LevelGeneration.
    /// </summary>
    public bool avoidEmptyRealTiles = false;

    [Header("Navigation")]
    public Transform navMeshBuilderPosition;
    public bool reattachNavMeshBuilderToSelf = false;

    /// <summary>
    /// Chooses offline or online mode by whether a PhotonView is present. It then either generates
    /// at once or waits for the room in InitPhoton.
    /// </summary>
    void Awake()
    {
        m_PhotonView = GetComponent<PhotonView>();
        if(!m_PhotonView)
        {
            isOffline = true;
        }

        // Sized here rather than in LevelGeneration. The counts therefore persist across
        // regenerations and must exist before the first PlaceRealPrefabs.
        tilePrefabsUsageCounters = new int[tilePrefabs.Length];
        if (isOffline)
        {
            LevelGeneration();
        } else
        {
            StartCoroutine(InitPhoton());
		}
        // Registers this generator with the room manager when one exists.
        if (GameRoomManager.instance)
        {
            GameRoomManager.instance.levelGenerator = this;
        }
    }

    /// <summary>
    /// Polls once a second until the client is connected and in a room. The owner of the view then
    /// generates, and any other client asks the master client for the finished layout.
    /// </summary>
    IEnumerator InitPhoton()
    {
        yield return new WaitForSeconds(1.0f);
        if(!PhotonNetwork.connected || !PhotonNetwork.inRoom)
        {
            // Starts a fresh copy of this coroutine and ends the current one, which gives a
            // one-second poll without a loop.
            StartCoroutine(InitPhoton());
            yield break;
        } else
        {
            //try to sync level
            if(!m_PhotonView.isMine)
            {
                // The master replies in LevelGenerationInit_RPC only if it owns this view and has
                // finished. Otherwise this request gets no reply, and the layout can still arrive
                // through the SyncLevel_RPC broadcast at the end of AfterGeneration.
                m_PhotonView.RPC("LevelGenerationInit_RPC", PhotonTargets.MasterClient);
            } else if(m_PhotonView.isMine)
            {
                LevelGeneration();
            }
        }
    }

    /// <summary>
    /// Stores the callback before asking, so SyncLevel_RPC can invoke it once the received layout
    /// is built. Any earlier callback is replaced.
    /// </summary>
    public void AskForMapFromMaster(OnLevelGeneratedDelegate _delegate)
    {
        levelGenerated = _delegate;
        m_PhotonView.RPC("LevelGenerationInit_RPC", PhotonTargets.MasterClient);
    }

    /// <summary>
    /// Generates and validates a layout, retrying up to 1000 times. It then completes the layout
    /// through AfterGeneration or, with manual placement, only updates the room rules.
    /// </summary>
    public void LevelGeneration()
    {
			chunksCount = Random.Range(chunksCountMin, chunksCountMax);
        int index = 0;
        // Assigns network ids: tile prefabs take 0 to n - 1 and bridges continue from n. With 4
        // tile prefabs and 2 bridges, tiles are 0-3 and bridges 4-5, and special prefab 0 becomes
        // 6 in AddThisTileToTheEnd.
        tilePrefabsIndexes = new int[tilePrefabs.Length];
        for (int i = 0; i < tilePrefabs.Length; i++)
        {
            tilePrefabsIndexes[i] = index;
            index++;
        }

        tileBridgesPrefabsIndexes = new int[tileBridgesPrefabs.Length];
        for (int i = 0; i < tileBridgesPrefabs.Length; i++)
        {
            tileBridgesPrefabsIndexes[i] = index;
            index++;
        }

        // The order matters: first a fresh empty grid, then placeholders, then slot links between
        // touching cells, which CheckConnections walks.
        GenerateTilesArray();
        GenerateLevel();
        CorrectConnectors();

        for (int i = 0; i < 1000; i++)
        {
            // The slot-pattern test runs only when the layout is connected and avoidEmptyRealTiles
            // is set. Otherwise it counts as passed.
            bool integrityCheck = CheckConnections();
            bool realTilesCheck = true;
            if(avoidEmptyRealTiles && integrityCheck)
            {
                realTilesCheck = CheckRealTiles();
            }

            if (!integrityCheck || !realTilesCheck)
            {
                // Deletes every child of this object, which includes the rejected placeholders.
                // Unity destroys them at the end of the frame, and the rebuilt grid no longer
                // refers to them.
                foreach (Transform child in transform)
                {
                    Destroy(child.gameObject);
                }

                GenerateTilesArray();
                GenerateLevel();
                CorrectConnectors();
            }
            else
            {
                Debug.Log("All connected! ");
                readyForPlacement = true;
                break;
            }
        }

        // readyForPlacement stays false when all 1000 layouts fail, and then nothing further is
        // built.
        if (readyForPlacement)
        {
            if (!manualPlacementForRealChunks)
            {
                AfterGeneration();
            }
            else
            {
                GameRoomManager.instance.roomRules.UpdateRules();
            }
        }
        else
        {
            Debug.Log("Not connected, tried 1000 times");
        }
    }

    /// <summary>
    /// Blends tile positions in scan order, each step moving halfway toward the next tile, so later
    /// tiles weigh more than in a plain mean: positions 0, 10 and 20 on x give 0, then 5, then
    /// 12.5. Cells that are empty or have a negative tileIndex are skipped; with none left, the
    /// result is the zero vector.
    /// </summary>
    Vector3 GetRealPrefabsCenter()
    {
        Vector3 center = Vector3.zero;
        bool firstTile = true;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if(levelTiles[x][y] == null || levelTiles[x][y].tileIndex < 0)
                {
                    continue;
                }

                if (firstTile)
                {
                    center = levelTiles[x][y].transform.position;
                    firstTile = false;
                } else
                {
                    center = Vector3.Lerp(center, levelTiles[x][y].transform.position, 0.5f);
                }
            }
        }
        return center;
    }

    /// <summary>
    /// Turns the accepted placeholder layout into the playable level. PlaceRealPrefabs must run
    /// first, because spawners, doors, destructible objects, level-object records and the sync
    /// arrays all read the real tiles it leaves in levelTiles.
    /// </summary>
    public void AfterGeneration()
    {
        PlaceRealPrefabs();
        // Set before the callback and the broadcast, so any LevelGenerationInit_RPC that arrives
        // from this point on gets an answer.
        generationComplete = true;
        if (levelGenerated != null)
        {
            levelGenerated();
        }
        // GenerateSpawners may activate tile variations, and it runs before the broadcast below.
        // Any variation it activates is therefore in place before GetBaseLevelVariations reads
        // variationSelected.
        GenerateSpawners();
        FixDoors();
        // With manual placement, LevelGeneration has already updated the rules, so they are not
        // updated a second time here.
        if (GameRoomManager.instance && GameRoomManager.instance.roomRules && !manualPlacementForRealChunks)
        {
            GameRoomManager.instance.roomRules.UpdateRules();
        }

        if (GameRoomManager.instance && GameRoomManager.instance.destructableObjectsManager)
        {

            // Hands every real tile to the destructible-objects manager before it loads them.
            for (int x = 0; x < levelSize; x++)
            {
                for (int y = 0; y < levelSize; y++)
                {
                    if (levelTiles[x][y])
                    {
                        GameRoomManager.instance.destructableObjectsManager.levelTiles.Add(levelTiles[x][y]);
                    }
                }
            }
            GameRoomManager.instance.destructableObjectsManager.LoadDestructableObjects();
        }

        // Runs before the broadcast, so SetupLootBoxes(true) has already run on every tile when
        // GetBaseLevelLootBoxes reads lootToEnable.
        CreateAnimationAndLevelObjects();

        if(reattachNavMeshBuilderToSelf)
        {
            if(navMeshBuilderPosition)
            {
                // Makes the builder follow the given transform and rebuild around it.
                GameRoomManager.instance.localNavMeshBuilder.m_Tracked = navMeshBuilderPosition;
                GameRoomManager.instance.localNavMeshBuilder.transform.position = navMeshBuilderPosition.position;
            } else
            {
                // With no target, tracking is cleared and the builder is moved to the blended tile
                // center.
                GameRoomManager.instance.localNavMeshBuilder.m_Tracked = null;
                GameRoomManager.instance.localNavMeshBuilder.transform.position = GetRealPrefabsCenter();
            }

            GameRoomManager.instance.localNavMeshBuilder.UpdateNavMesh(true);
        }

        if (!isOffline)
        {
            if (m_PhotonView.isMine)
            {
                // Sends the layout to every other client in the flat x-major order that
                // SyncLevel_RPC decodes. Clients that already hold a layout ignore it.
                m_PhotonView.RPC("SyncLevel_RPC", PhotonTargets.Others, GetBaseLevelTopology(), GetBaseLevelIndexes(), GetBaseLevelVariations(), levelSize, GetBaseLevelLootBoxes());
            }
        }

        System.GC.Collect();
    }

    /// <summary>
    /// This appends a special prefab directly above the highest-indexed corridor tile and opens
    /// that tile's top slots, linking the two. It needs the prefab to have a bottom slot and the
    /// last tile to have no top slot yet and a row of the grid above it. It returns null
    /// otherwise, including for an id outside tileSpecialPrefabs.
    /// </summary>
    public LevelTile AddThisTileToTheEnd(int id)
    {
        LevelTile tileToConvert;
        if (tileSpecialPrefabs.Length > id)
        {
            tileToConvert = tileSpecialPrefabs[id];
        }
        else
        {
            return null;
        }
        if (tileToConvert.isSlotEnabled_bottom1)
        {
            LevelTile connectionPlace = null;
            // maxIndex starts at 0 and the comparison is strict, so the start tile (index 0) is
            // never picked. With tiles indexed 0 to 7, the tile with 7 is chosen and the new tile
            // gets 8.
            int maxIndex = 0;
            int xPos=0;
            int yPos=0;
            for (int x = 0; x < levelSize; x++)
            {
                for (int y = 0; y < levelSize; y++)
                {
                    if (levelTiles[x][y] != null)
                    {
                        if(maxIndex < levelTiles[x][y].tileIndex)
                        {
                            maxIndex = levelTiles[x][y].tileIndex;
                            connectionPlace = levelTiles[x][y];
                            xPos = x;
                            yPos = y;
                        }
                    }
                }
            }

            if(connectionPlace != null && !connectionPlace.isSlotEnabled_top1)
            {
                connectionPlace.isSlotEnabled_top1 = true;
                connectionPlace.isSlotEnabled_top2 = true;
                if(yPos + 1 < levelSize)
                {
                    GameObject obj = GameObject.Instantiate(tileToConvert.gameObject, this.transform);
                    // Placed in the cell above, using the same world layout as GenerateLevel, and
                    // parented to this object.
                    obj.transform.position = new Vector3(xPos * tileSize, 0, (yPos + 1) * tileSize);
                    levelTiles[xPos][yPos + 1] = obj.GetComponent<LevelTile>();
                    levelTiles[xPos][yPos + 1].connectionCheck = false;
                    levelTiles[xPos][yPos + 1].tileIndex = ++maxIndex;
                    levelTiles[xPos][yPos + 1].previousLevelTile = connectionPlace;
                    levelTiles[xPos][yPos + 1].isSlotEnabled_bottom1 = true;
                    levelTiles[xPos][yPos + 1].isSlotEnabled_bottom2 = true;
                    levelTiles[xPos][yPos + 1].connectedToTile_bottom1 = levelTiles[xPos][yPos + 1].connectedToTile_bottom2 = connectionPlace;
                    connectionPlace.connectedToTile_top1 = connectionPlace.connectedToTile_top2 = levelTiles[xPos][yPos + 1];
                    connectionPlace.nextLevelTile = levelTiles[xPos][yPos + 1];
                    // Marks the tile as already real, so PlaceRealPrefabs leaves it in place and
                    // CheckRealTiles accepts it without a match.
                    levelTiles[xPos][yPos + 1].noNeedToBuildRealPrefab = true;
                    // Offset past the tile and bridge ids, so SyncLevel_RPC decodes it from
                    // tileSpecialPrefabs.
                    levelTiles[xPos][yPos + 1].idInArrays = id + tilePrefabs.Length + tileBridgesPrefabs.Length;

                    return levelTiles[xPos][yPos + 1];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Walks every occupied cell twice. The first pass closes and then reopens the doors of each
    /// tile; the second repeats OpenDoors on the tile whose tileIndex is 0.
    /// </summary>
    public void FixDoors()
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    levelTiles[x][y].CloseDoors(-1);
                    levelTiles[x][y].OpenDoors(); //because level is generated! Not when doors are closed
                }
            }
        }
        // The start tile opens again last, so the exit marker points at its way out.
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null && levelTiles[x][y].tileIndex == 0)
                {
                    levelTiles[x][y].OpenDoors();
                }
            }
        }
    }

    /// <summary>
    /// Replaces levelTiles with a levelSize by levelSize jagged array of nulls. Existing tile
    /// objects are not touched; LevelGeneration destroys the old placeholders itself before calling
    /// this again.
    /// </summary>
    public void GenerateTilesArray()
    {
        levelTiles = new LevelTile[levelSize][];
        for (int i = 0; i < levelSize; i++)
        {
            levelTiles[i] = new LevelTile[levelSize];
        }
    }

    /// <summary>
    /// Fills the empty grid with placeholder tiles, either at random cells or along a random walk.
    /// Every placeholder starts with connectionCheck false so that CheckConnections can mark it.
    /// </summary>
    public void GenerateLevel()
    {
        int x;
        int y;
        LevelTile oldLevelTile = null;
        if (levelType == ELevelGeneratorType.random)
        {
            for (int i = 0; i < chunksCount; i++)
            {
                // Integer Random.Range excludes the upper bound, so x and y stay in 0 to levelSize
                // - 2; with levelSize 10, row and column 9 are never drawn. A repeated cell is
                // skipped, so fewer than chunksCount tiles can result, and no tileIndex or chain
                // links are set in this mode.
                x = Random.Range(0, levelSize-1);
                y = Random.Range(0, levelSize-1);

                if (levelTiles[x][y] == null)
                {
                    GameObject obj = Instantiate(tilePrefabEmpty, this.transform);
                    obj.transform.position = new Vector3(x * tileSize, 0, y * tileSize);
                    levelTiles[x][y] = obj.GetComponent<LevelTile>();
                    levelTiles[x][y].connectionCheck = false;
                }
            }
        }
        else if (levelType == ELevelGeneratorType.coridor)
        {
            // Walk state: the position, the previous and next direction, the length of the current
            // straight run, the tiles still to place and the index for the next tile. Directions 0
            // and 2 step +y, 1 steps +x and 3 steps -x, so y never decreases.
            int xStart = levelStartFromX;
            int yStart = levelStartFromY;

            int lastDirection = -1;
            int newDirection = 1;
            int forwardsCount = 0;
            int createdChunks = chunksCount;
            int levelIndex = 0;
            // While true, every step goes +y. It switches off once forwardsCount exceeds
            // forwardsCountAllowed.
            bool forwardPhasePhase = true;

            // At most five steps are taken per wanted tile. Blocked steps use up iterations, so
            // the walk can end with fewer than chunksCount tiles.
            for (int i = 0; i < chunksCount * 5; i++)
            {
				if (!forwardPhasePhase)
				{
					// After the opening run, the walk tries to keep its direction, adjusted near
					// the grid edge by TrySameDirection.
					if (lastDirection == -1)
					{
						newDirection = 2;
					}
					else
					{
						newDirection = lastDirection;
					}

					newDirection = TrySameDirection(newDirection, xStart, yStart);
					newDirection = TrySameDirection(newDirection, xStart, yStart); //if will work next time
				} else
				{
					newDirection = 2;
				}

				// The walk keeps going in the opening run, when TrySameDirection changed the
				// direction, or with a 1-in-4 chance while the run is shorter than 3. Otherwise
				// the run resets and the walk turns.
				if (forwardPhasePhase || newDirection != lastDirection || (forwardsCount < 3 && Random.Range(0, 4) == 0))
                {
                    forwardsCount++;
                    if(forwardsCount > forwardsCountAllowed)
                    {
                        forwardPhasePhase = false;
                    }
                } else
                {
                    forwardsCount = 0;
                    // Turns are perpendicular. After a sideways step (1 or 3) the walk picks 0 or
                    // 2, both +y, and after a +y step (2) it picks +x or -x with even odds.
                    if (lastDirection == 0)
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            newDirection = 3;
                        }
                        else
                        {
                            newDirection = 1;
                        }
                    }
                    else if (lastDirection == 1)
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            newDirection = 0;
                        }
                        else
                        {
                            newDirection = 2;
                        }
                    }
                    else if (lastDirection == 2)
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            newDirection = 3;
                        }
                        else
                        {
                            newDirection = 1;
                        }
                    }
                    else if (lastDirection == 3)
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            newDirection = 0;
                        }
                        else
                        {
                            newDirection = 2;
                        }
                    }
                }

                // Direction 0 is stored as 2, so both record the same vertical step.
                if (newDirection == 0)
                {
                    newDirection = 2;
                    yStart++;
                }
                else if (newDirection == 1)
                {
                    xStart++;
                }
                else if (newDirection == 2)
                {
                    yStart++;
                }
                else if (newDirection == 3)
                {
                    xStart--;
                }

                // A step is kept only if it lands inside the grid on an empty cell. Otherwise the
                // else branch steps back, so the position always stays on the last placed tile or
                // on the start cell.
                if (xStart >= 0 && xStart < levelSize && yStart >= 0 && yStart < levelSize && levelTiles[xStart][yStart] == null)
                {
                    createdChunks--;
                    GameObject obj = Instantiate(tilePrefabEmpty, this.transform);
                    obj.transform.position = new Vector3(xStart * tileSize, 0, yStart * tileSize);
                    levelTiles[xStart][yStart] = obj.GetComponent<LevelTile>();
                    levelTiles[xStart][yStart].connectionCheck = false;
                    // tileIndex follows placement order from 0, and previousLevelTile and
                    // nextLevelTile make the tiles a chain in that order. SyncLevel_RPC rebuilds
                    // the same chain from these indices.
                    levelTiles[xStart][yStart].tileIndex = levelIndex;
                    levelTiles[xStart][yStart].previousLevelTile = oldLevelTile;
                    if(oldLevelTile != null)
                    {
                        oldLevelTile.nextLevelTile = levelTiles[xStart][yStart];
                    }
                    oldLevelTile = levelTiles[xStart][yStart];

                    // entranceSide is derived from lastDirection, the direction chosen in the
                    // previous iteration even if that step was blocked, mapped to its opposite: 1
                    // gives 3, 2 gives 0 and 3 gives 1. The first iteration gives -1.
                    if (lastDirection == -1)
                    {
                        levelTiles[xStart][yStart].entranceSide = -1;
                    }
                    else if(lastDirection == 0)
                    {
                        levelTiles[xStart][yStart].entranceSide = 2;
                    }
                    else if (lastDirection == 1)
                    {
                        levelTiles[xStart][yStart].entranceSide = 3;
                    }
                    else if (lastDirection == 2)
                    {
                        levelTiles[xStart][yStart].entranceSide = 0;
                    }
                    else if (lastDirection == 3)
                    {
                        levelTiles[xStart][yStart].entranceSide = 1;
                    }

                    levelIndex++;
                } else
                {
                    if (newDirection == 0)
                    {
                        yStart++;
                    }
                    else if (newDirection == 1)
                    {
                        xStart--;
                    }
                    else if (newDirection == 2)
                    {
                        yStart--;
                    }
                    else if (newDirection == 3)
                    {
                        xStart++;
                    }
                }

                // Stops as soon as chunksCount tiles have been placed.
                if (createdChunks == 0)
                {
                    break;
                }

                // Recorded even when the step was blocked, so the next iteration starts from the
                // blocked direction.
                lastDirection = newDirection;
            }
        }
    }

    /// <summary>
    /// True only for a cell inside the grid that holds no tile.
    /// </summary>
    bool CkeckIfLevelTileFree(int x, int y)
    {
        if(x >= 0 && x < levelSize && y >= 0 && y < levelSize && levelTiles[x][y] == null)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Rewrites a direction near the grid edge: 0 on the bottom row becomes 1, 1 on the right
    /// column becomes 2, 2 on the top row becomes 3, and 3 on the bottom row becomes 1. The tests
    /// run in sequence, so one call can chain rewrites, and each rewrite happens only when the cell
    /// at the given position is empty.
    /// </summary>
    int TrySameDirection(int lastDirection, int xCurrent, int yCurrent)
    {
        if (lastDirection == 0 && yCurrent - 1 < 0)
        {
            if (CkeckIfLevelTileFree(xCurrent, yCurrent))
            {
                lastDirection = 1;
            }
        }
        if (lastDirection == 1 && xCurrent + 1 >= levelSize)
        {
            if (CkeckIfLevelTileFree(xCurrent, yCurrent))
            {
                lastDirection = 2;
            }
        }
        if (lastDirection == 2 && yCurrent + 1 >= levelSize)
        {
            if (CkeckIfLevelTileFree(xCurrent, yCurrent))
            {
                lastDirection = 3;
            }
        }
        if (lastDirection == 3 && yCurrent - 1 < 0)
        {
            if (CkeckIfLevelTileFree(xCurrent, yCurrent))
            {
                lastDirection = 1;
            }
        }
        return lastDirection;
    }

    /// <summary>
    /// Links every pair of grid neighbours both ways, opening both slots on the touching sides
    /// whether or not the tiles are consecutive on the corridor path. The - 1 checks need x or y of
    /// at least 2, but a pair involving column or row 0 is still linked by the + 1 check made from
    /// that column or row.
    /// </summary>
    public void CorrectConnectors()
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    if (x + 1 < levelSize)
                    {
                        if (levelTiles[x + 1][y] != null)
                        {
                            levelTiles[x][y].isSlotEnabled_right1 = true;
                            levelTiles[x][y].isSlotEnabled_right2 = true;
                            levelTiles[x][y].connectedToTile_right1 = levelTiles[x + 1][y];
                            levelTiles[x][y].connectedToTile_right2 = levelTiles[x + 1][y];

                            levelTiles[x + 1][y].isSlotEnabled_left1 = true;
                            levelTiles[x + 1][y].isSlotEnabled_left2 = true;
                            levelTiles[x + 1][y].connectedToTile_left1 = levelTiles[x][y];
                            levelTiles[x + 1][y].connectedToTile_left2 = levelTiles[x][y];
                        }
                    }
                    if (x - 1 > 0)
                    {
                        if (levelTiles[x - 1][y] != null)
                        {
                            levelTiles[x][y].isSlotEnabled_left1 = true;
                            levelTiles[x][y].isSlotEnabled_left2 = true;
                            levelTiles[x][y].connectedToTile_left1 = levelTiles[x - 1][y];
                            levelTiles[x][y].connectedToTile_left2 = levelTiles[x - 1][y];

                            levelTiles[x - 1][y].isSlotEnabled_right1 = true;
                            levelTiles[x - 1][y].isSlotEnabled_right2 = true;
                            levelTiles[x - 1][y].connectedToTile_right1 = levelTiles[x][y];
                            levelTiles[x - 1][y].connectedToTile_right2 = levelTiles[x][y];
                        }
                    }
                    if (y + 1 < levelSize)
                    {
                        if (levelTiles[x][y + 1] != null)
                        {
                            levelTiles[x][y].isSlotEnabled_top1 = true;
                            levelTiles[x][y].isSlotEnabled_top2 = true;
                            levelTiles[x][y].connectedToTile_top1 = levelTiles[x][y + 1];
                            levelTiles[x][y].connectedToTile_top2 = levelTiles[x][y + 1];

                            levelTiles[x][y + 1].isSlotEnabled_bottom1 = true;
                            levelTiles[x][y + 1].isSlotEnabled_bottom2 = true;
                            levelTiles[x][y + 1].connectedToTile_bottom1 = levelTiles[x][y];
                            levelTiles[x][y + 1].connectedToTile_bottom2 = levelTiles[x][y];
                        }
                    }
                    if (y - 1 > 0)
                    {
                        if (levelTiles[x][y - 1] != null)
                        {
                            levelTiles[x][y].isSlotEnabled_bottom1 = true;
                            levelTiles[x][y].isSlotEnabled_bottom2 = true;
                            levelTiles[x][y].connectedToTile_bottom1 = levelTiles[x][y - 1];
                            levelTiles[x][y].connectedToTile_bottom2 = levelTiles[x][y - 1];

                            levelTiles[x][y - 1].isSlotEnabled_top1 = true;
                            levelTiles[x][y - 1].isSlotEnabled_top2 = true;
                            levelTiles[x][y - 1].connectedToTile_top1 = levelTiles[x][y];
                            levelTiles[x][y - 1].connectedToTile_top2 = levelTiles[x][y];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false at the first occupied cell whose eight slot flags match no tile prefab and no
    /// bridge prefab. Tiles marked noNeedToBuildRealPrefab and the tile with tileIndex 0 pass
    /// without needing a match.
    /// </summary>
    bool CheckRealTiles()
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    bool foundSameTile = false;
                    if(levelTiles[x][y].noNeedToBuildRealPrefab || levelTiles[x][y].tileIndex == 0)
                    {
                        foundSameTile = true;
                    } else
                    {
                        for (int i = 0; i < tilePrefabs.Length; i++)
                        {
                            if (!levelTiles[x][y].noNeedToBuildRealPrefab)
                            {
                                if (levelTiles[x][y].isSlotEnabled_left1 == tilePrefabs[i].isSlotEnabled_left1 && levelTiles[x][y].isSlotEnabled_left2 == tilePrefabs[i].isSlotEnabled_left2
                                && levelTiles[x][y].isSlotEnabled_right1 == tilePrefabs[i].isSlotEnabled_right1 && levelTiles[x][y].isSlotEnabled_right2 == tilePrefabs[i].isSlotEnabled_right2
                                && levelTiles[x][y].isSlotEnabled_top1 == tilePrefabs[i].isSlotEnabled_top1 && levelTiles[x][y].isSlotEnabled_top2 == tilePrefabs[i].isSlotEnabled_top2
                                && levelTiles[x][y].isSlotEnabled_bottom1 == tilePrefabs[i].isSlotEnabled_bottom1 && levelTiles[x][y].isSlotEnabled_bottom2 == tilePrefabs[i].isSlotEnabled_bottom2)
                                {
                                    foundSameTile = true;
                                    break;
                                }
                            }
                        }
                        if(!foundSameTile)
                        {
							// Logs the top, left, right and bottom slot-1 flags of a cell that no
							// tile prefab matched.
							Debug.Log("Needed :" + levelTiles[x][y].isSlotEnabled_top1 + " " + levelTiles[x][y].isSlotEnabled_left1 + " " + levelTiles[x][y].isSlotEnabled_right1 + " " + levelTiles[x][y].isSlotEnabled_bottom1);
							for (int i = 0; i < tileBridgesPrefabs.Length; i++)
                            {
                                if (!levelTiles[x][y].noNeedToBuildRealPrefab)
                                {
                                    if (levelTiles[x][y].isSlotEnabled_left1 == tileBridgesPrefabs[i].isSlotEnabled_left1 && levelTiles[x][y].isSlotEnabled_left2 == tileBridgesPrefabs[i].isSlotEnabled_left2
                                    && levelTiles[x][y].isSlotEnabled_right1 == tileBridgesPrefabs[i].isSlotEnabled_right1 && levelTiles[x][y].isSlotEnabled_right2 == tileBridgesPrefabs[i].isSlotEnabled_right2
                                    && levelTiles[x][y].isSlotEnabled_top1 == tileBridgesPrefabs[i].isSlotEnabled_top1 && levelTiles[x][y].isSlotEnabled_top2 == tileBridgesPrefabs[i].isSlotEnabled_top2
                                    && levelTiles[x][y].isSlotEnabled_bottom1 == tileBridgesPrefabs[i].isSlotEnabled_bottom1 && levelTiles[x][y].isSlotEnabled_bottom2 == tileBridgesPrefabs[i].isSlotEnabled_bottom2)
                                    {
                                        foundSameTile = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if(!foundSameTile)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Flood-fills from the first occupied cell in x-major order and reports whether every occupied
    /// tile got marked. SpreadConnection only ever sets connectionCheck, so the result relies on
    /// GenerateLevel creating each tile with it false. A grid with no tiles passes.
    /// </summary>
    public bool CheckConnections()
    {
        bool checkConnection = false;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    SpreadConnection(levelTiles[x][y], null);
                    checkConnection = true;
                    break;
                }
            }
            if (checkConnection)
            {
                break;
            }
        }

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    if (!levelTiles[x][y].connectionCheck)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Depth-first marking through the slot links, recursing only into link 1 of a side whose
    /// linked tiles are both unmarked and differ from the current tile. The inner test reads both
    /// links of a side, so both must be set whenever either is, as CorrectConnectors does.
    /// Recursion depth can reach the number of tiles in the chain.
    /// </summary>
    public void SpreadConnection(LevelTile toTile, LevelTile fromTile)
    {
        toTile.connectionCheck = true;

        if (toTile.connectedToTile_top1 || toTile.connectedToTile_top2)
        {
            if (toTile != toTile.connectedToTile_top1 && toTile != toTile.connectedToTile_top2 && !toTile.connectedToTile_top1.connectionCheck && !toTile.connectedToTile_top2.connectionCheck)
            {
                SpreadConnection(toTile.connectedToTile_top1, toTile);
            }
        }
        if (toTile.connectedToTile_bottom1 || toTile.connectedToTile_bottom2)
        {
            if (toTile != toTile.connectedToTile_bottom1 && toTile != toTile.connectedToTile_bottom2 && !toTile.connectedToTile_bottom1.connectionCheck && !toTile.connectedToTile_bottom2.connectionCheck)
            {
                SpreadConnection(toTile.connectedToTile_bottom1, toTile);
            }
        }
        if (toTile.connectedToTile_left1 || toTile.connectedToTile_left2)
        {
            if (toTile != toTile.connectedToTile_left1 && toTile != toTile.connectedToTile_left2 && !toTile.connectedToTile_left1.connectionCheck && !toTile.connectedToTile_left2.connectionCheck)
            {
                SpreadConnection(toTile.connectedToTile_left1, toTile);
            }
        }
        if (toTile.connectedToTile_right1 || toTile.connectedToTile_right2)
        {
            if (toTile != toTile.connectedToTile_right1 && toTile != toTile.connectedToTile_right2 && !toTile.connectedToTile_right1.connectionCheck && !toTile.connectedToTile_right2.connectionCheck)
            {
                SpreadConnection(toTile.connectedToTile_right1, toTile);
            }
        }
    }

    /// <summary>
    /// Returns where a player should appear. That is the spawner transform of the first tile in
    /// x-major order with tileIndex 0, or that tile's own position, and failing that a random
    /// occupied tile chosen the same way. It returns the zero vector when there is no grid or no
    /// tile.
    /// </summary>
    public Vector3 FindSpotWithAnyTile()
    {
        if (levelTiles == null)
        {
            return Vector3.zero;
        }

        //getting spawn position in case of level generating
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    if (levelTiles[x][y].tileIndex == 0)
                    {
                        if (levelTiles[x][y].GetPlayerSpawnerTransform())
                        {
                            return levelTiles[x][y].GetPlayerSpawnerTransform().position;
                        }
                        return levelTiles[x][y].gameObject.transform.position;
                    }
                }
            }
        }

        //in case of something broke
        if (levelTiles == null || levelTiles.Length == 0)
        {
            return Vector3.zero;
        }

        List<LevelTile> allLevelTiles = new List<LevelTile>();
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y])
                {
                    allLevelTiles.Add(levelTiles[x][y]);
                }
            }
        }

        if(allLevelTiles.Count == 0)
        {
            return Vector3.zero; // in case of somhting broke again
        }

        // Integer Random.Range gives 0 to Count - 1.
        int anyIndex = Random.Range(0, allLevelTiles.Count);
        if (allLevelTiles[anyIndex].GetPlayerSpawnerTransform())
        {
            return allLevelTiles[anyIndex].GetPlayerSpawnerTransform().position;
        }
        return allLevelTiles[anyIndex].gameObject.transform.position;
    }

    /// <summary>
    /// Swaps each placeholder for an instance of a real prefab with the same eight slot flags,
    /// preferring the least-used matches. It then fills empty cells with the first bridge prefab
    /// that fits their neighbours. Cells marked noNeedToBuildRealPrefab, and cells other than the
    /// start cell that have no match, keep their placeholder.
    /// </summary>
    public void PlaceRealPrefabs()
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                // Three parallel lists, so entry i in each describes the same candidate.
                List<LevelTile> possiblelevelTiles = new List<LevelTile>();
                List<int> possiblelevelTilesUsageCounters = new List<int>();
                List<int> possiblelevelTilesIndexes = new List<int>();

                // Null entries in tilePrefabs are skipped, and a cell that is empty or marked
                // noNeedToBuildRealPrefab gets no candidates.
                for (int i = 0; i < tilePrefabs.Length; i++)
                {
                    if (tilePrefabs[i] == null)
                    {
                        continue;
                    }
                    if (levelTiles[x][y])
                    {
                        if (!levelTiles[x][y].noNeedToBuildRealPrefab)
                        {
                            if (levelTiles[x][y].isSlotEnabled_left1 == tilePrefabs[i].isSlotEnabled_left1 && levelTiles[x][y].isSlotEnabled_left2 == tilePrefabs[i].isSlotEnabled_left2
                            && levelTiles[x][y].isSlotEnabled_right1 == tilePrefabs[i].isSlotEnabled_right1 && levelTiles[x][y].isSlotEnabled_right2 == tilePrefabs[i].isSlotEnabled_right2
                            && levelTiles[x][y].isSlotEnabled_top1 == tilePrefabs[i].isSlotEnabled_top1 && levelTiles[x][y].isSlotEnabled_top2 == tilePrefabs[i].isSlotEnabled_top2
                            && levelTiles[x][y].isSlotEnabled_bottom1 == tilePrefabs[i].isSlotEnabled_bottom1 && levelTiles[x][y].isSlotEnabled_bottom2 == tilePrefabs[i].isSlotEnabled_bottom2)
                            {
                                possiblelevelTilesUsageCounters.Add(tilePrefabsUsageCounters[i]);
                                possiblelevelTiles.Add(tilePrefabs[i]);
                                possiblelevelTilesIndexes.Add(tilePrefabsIndexes[i]);
                            }
                        }
                    }
                }

                if (possiblelevelTiles.Count > 0)
                {
                    // Keeps only the candidates with the lowest use count, so prefabs are spread
                    // evenly: counts 2, 1 and 1 leave the last two, one of which is drawn at
                    // random. Removal runs backwards so the indexes of entries not yet visited
                    // stay valid.
                    int minimalUsage = 99;
                    for (int i = 0; i < possiblelevelTiles.Count; i++)
                    {
                        if(possiblelevelTilesUsageCounters[i] < minimalUsage)
                        {
                            minimalUsage = possiblelevelTilesUsageCounters[i];
                        }
                    }

                    for (int i = possiblelevelTiles.Count-1; i >= 0; i--)
                    {
                        if(possiblelevelTilesUsageCounters[i] != minimalUsage)
                        {
                            possiblelevelTiles.RemoveAt(i);
                            possiblelevelTilesIndexes.RemoveAt(i);
                        }
                    }
                }

                // The start cell enters even without candidates, so it can still receive
                // playerStartPrefab.
                if (possiblelevelTiles.Count > 0 || (levelTiles[x][y] != null && levelTiles[x][y].tileIndex == 0))
                {
                    int selectedTile = Random.Range(0, possiblelevelTiles.Count);
                    LevelTile realPrefabVar = null;
                    GameObject obj;
                    bool isPlayerSpawner = false;
                    // The start tile uses playerStartPrefab when one is set, and it changes no use
                    // count.
                    if (levelTiles[x][y].tileIndex == 0 && playerStartPrefab)
                    {
                        realPrefabVar = playerStartPrefab;
                        obj = GameObject.Instantiate(playerStartPrefab.gameObject);
                        isPlayerSpawner = true;
                    }
                    else
                    {
                        realPrefabVar = possiblelevelTiles[selectedTile];
                        obj = GameObject.Instantiate(realPrefabVar.gameObject);
                        isPlayerSpawner = false;
                        for (int i = 0; i < tilePrefabs.Length; i++)
                        {
                            if (tilePrefabs[i] == realPrefabVar)
                            {
                                // Counts the use, so later cells in this layout and in later
                                // layouts favour other prefabs.
                                tilePrefabsUsageCounters[i]++;
                                break;
                            }
                        }
                    }
                    // The real tile takes over the placeholder's position, order index, slot links
                    // and chain links. Its slot flags come from the prefab; for a matched prefab
                    // they already equal the placeholder's.
                    obj.transform.position = levelTiles[x][y].gameObject.transform.position;
                    LevelTile oldItem = levelTiles[x][y];
                    levelTiles[x][y] = obj.GetComponent<LevelTile>();
                    if(!isPlayerSpawner)
                    {
                        levelTiles[x][y].idInArrays = possiblelevelTilesIndexes[selectedTile];
                    } else
                    {
                        // The start prefab is marked with 777 in the sync arrays; SyncLevel_RPC
                        // maps it back to playerStartPrefab.
                        levelTiles[x][y].idInArrays = 777;
                    }
                    levelTiles[x][y].tileIndex = oldItem.tileIndex;
                    levelTiles[x][y].connectedToTile_bottom1 = oldItem.connectedToTile_bottom1;
                    levelTiles[x][y].connectedToTile_bottom2 = oldItem.connectedToTile_bottom2;
                    levelTiles[x][y].connectedToTile_top1 = oldItem.connectedToTile_top1;
                    levelTiles[x][y].connectedToTile_top2 = oldItem.connectedToTile_top2;
                    levelTiles[x][y].connectedToTile_left1 = oldItem.connectedToTile_left1;
                    levelTiles[x][y].connectedToTile_left2 = oldItem.connectedToTile_left2;
                    levelTiles[x][y].connectedToTile_right1 = oldItem.connectedToTile_right1;
                    levelTiles[x][y].connectedToTile_right2 = oldItem.connectedToTile_right2;
                    levelTiles[x][y].nextLevelTile = oldItem.nextLevelTile;
                    levelTiles[x][y].previousLevelTile = oldItem.previousLevelTile;
                }
            }
        }



        //bridges placement
        if (tileBridgesPrefabs.Length > 0)
        {
            // Bridges go only into empty cells. For each side, a bridge fits when there is no
            // neighbour (off the grid or empty) and its slot is closed, or when a neighbour exists
            // and its facing slot flag equals the bridge's. A bridge placed here counts as a
            // neighbour for cells scanned later, namely the cell above and the next column.
            for (int x = 0; x < levelSize; x++)
            {
                for (int y = 0; y < levelSize; y++)
                {
                    for (int i = 0; i < tileBridgesPrefabs.Length; i++)
                    {
                        if (!levelTiles[x][y])
                        {
                            // Left slot 1 is compared with the right slot of the cell at x - 1.
                            // The nested tests repeat this for left 2, right 1 and 2 against x +
                            // 1, top 1 and 2 against y + 1, and bottom 1 and 2 against y - 1.
                            if (((x - 1 < 0 || (x - 1 >= 0 && !levelTiles[x - 1][y])) && !tileBridgesPrefabs[i].isSlotEnabled_left1
                                || x - 1 >= 0 && levelTiles[x - 1][y] && levelTiles[x - 1][y].isSlotEnabled_right1 == tileBridgesPrefabs[i].isSlotEnabled_left1))
                            {
                                if (((x - 1 < 0 || (x - 1 >= 0 && !levelTiles[x - 1][y])) && !tileBridgesPrefabs[i].isSlotEnabled_left2
                                    || x - 1 >= 0 && levelTiles[x - 1][y] && levelTiles[x - 1][y].isSlotEnabled_right2 == tileBridgesPrefabs[i].isSlotEnabled_left2))
                                {
                                    if (((x + 1 >= levelSize || (x + 1 < levelSize && !levelTiles[x + 1][y])) && !tileBridgesPrefabs[i].isSlotEnabled_right1
                                        || x + 1 < levelSize && levelTiles[x + 1][y] && levelTiles[x + 1][y].isSlotEnabled_left1 == tileBridgesPrefabs[i].isSlotEnabled_right1))
                                    {
                                        if (((x + 1 >= levelSize || (x + 1 < levelSize && !levelTiles[x + 1][y])) && !tileBridgesPrefabs[i].isSlotEnabled_right2
                                        || x + 1 < levelSize && levelTiles[x + 1][y] && levelTiles[x + 1][y].isSlotEnabled_left2 == tileBridgesPrefabs[i].isSlotEnabled_right2))
                                        {
                                            if (((y + 1 >= levelSize || (y + 1 < levelSize && !levelTiles[x][y + 1])) && !tileBridgesPrefabs[i].isSlotEnabled_top1
                                                || y + 1 < levelSize && levelTiles[x][y + 1] && levelTiles[x][y + 1].isSlotEnabled_bottom1 == tileBridgesPrefabs[i].isSlotEnabled_top1))
                                            {
                                                if (((y + 1 >= levelSize || (y + 1 < levelSize && !levelTiles[x][y + 1])) && !tileBridgesPrefabs[i].isSlotEnabled_top2
                                                    || y + 1 < levelSize && levelTiles[x][y + 1] && levelTiles[x][y + 1].isSlotEnabled_bottom2 == tileBridgesPrefabs[i].isSlotEnabled_top2))
                                                {
                                                    if (((y - 1 < 0 || (y - 1 >= 0 && !levelTiles[x][y - 1])) && !tileBridgesPrefabs[i].isSlotEnabled_bottom1
                                                        || y - 1 >= 0 && levelTiles[x][y - 1] && levelTiles[x][y - 1].isSlotEnabled_top1 == tileBridgesPrefabs[i].isSlotEnabled_bottom1))
                                                    {
                                                        if (((y - 1 < 0 || (y - 1 >= 0 && !levelTiles[x][y - 1])) && !tileBridgesPrefabs[i].isSlotEnabled_bottom2
                                                            || y - 1 >= 0 && levelTiles[x][y - 1] && levelTiles[x][y - 1].isSlotEnabled_top2 == tileBridgesPrefabs[i].isSlotEnabled_bottom2))
                                                        {
                                                            GameObject obj;
                                                            bool isPlayerSpawner = false;
                                                            if (levelTiles[x][y] != null && levelTiles[x][y].idInArrays == 0 && playerStartPrefab)
                                                            {
                                                                obj = GameObject.Instantiate(playerStartPrefab.gameObject);
                                                                isPlayerSpawner = true;
                                                            }
                                                            else
                                                            {
                                                                obj = GameObject.Instantiate(tileBridgesPrefabs[i].gameObject);
                                                                isPlayerSpawner = false;
                                                            }
                                                            // Bridges take their grid position directly, because
                                                            // the empty cell has no placeholder to copy from.
                                                            obj.transform.position = new Vector3(x * tileSize, 0, y * tileSize);
                                                            LevelTile oldItem = levelTiles[x][y];
                                                            levelTiles[x][y] = obj.GetComponent<LevelTile>();
                                                            if (!isPlayerSpawner)
                                                            {
                                                                // Bridge ids start after the tile prefab ids,
                                                                // matching how SyncLevel_RPC counts through the
                                                                // arrays.
                                                                levelTiles[x][y].idInArrays = levelTiles[x][y].idInArrays = tileBridgesPrefabsIndexes[i];
                                                            }
                                                            else
                                                            {
                                                                levelTiles[x][y].idInArrays = 777;
                                                            }
                                                            if (oldItem)
                                                            {
                                                                levelTiles[x][y].tileIndex = oldItem.tileIndex;
                                                                levelTiles[x][y].connectedToTile_bottom1 = oldItem.connectedToTile_bottom1;
                                                                levelTiles[x][y].connectedToTile_bottom2 = oldItem.connectedToTile_bottom2;
                                                                levelTiles[x][y].connectedToTile_top1 = oldItem.connectedToTile_top1;
                                                                levelTiles[x][y].connectedToTile_top2 = oldItem.connectedToTile_top2;
                                                                levelTiles[x][y].connectedToTile_left1 = oldItem.connectedToTile_left1;
                                                                levelTiles[x][y].connectedToTile_left2 = oldItem.connectedToTile_left2;
                                                                levelTiles[x][y].connectedToTile_right1 = oldItem.connectedToTile_right1;
                                                                levelTiles[x][y].connectedToTile_right2 = oldItem.connectedToTile_right2;
                                                                levelTiles[x][y].nextLevelTile = oldItem.nextLevelTile;
                                                                levelTiles[x][y].previousLevelTile = oldItem.previousLevelTile;
                                                            }
                                                            // The first fitting bridge in array order wins.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flattens idInArrays in x-major order, so cell (x, y) lands at x * levelSize + y: with
    /// levelSize 10, cell (2, 3) is entry 23. Empty cells give -1, which SyncLevel_RPC skips.
    /// </summary>
    public int[] GetBaseLevelTopology()
    {
        int[] toReturn = new int[levelSize * levelSize];

        int index = 0;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if(levelTiles[x][y])
                {
                    toReturn[index] = levelTiles[x][y].idInArrays;
                } else
                {
                    toReturn[index] = -1;
                }
                index++;
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Uses the same layout as GetBaseLevelTopology but carries tileIndex, so the receiver can
    /// rebuild the path chain. Empty cells give -1.
    /// </summary>
    public int[] GetBaseLevelIndexes()
    {
        int[] toReturn = new int[levelSize * levelSize];

        int index = 0;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y])
                {
                    toReturn[index] = levelTiles[x][y].tileIndex;
                }
                else
                {
                    toReturn[index] = -1;
                }
                index++;
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Uses the same layout but carries each tile's lootToEnable, which the receiver stores before
    /// SetupLootBoxes(false). Empty cells give -1.
    /// </summary>
    public int[] GetBaseLevelLootBoxes()
    {
        int[] toReturn = new int[levelSize * levelSize];

        int index = 0;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y])
                {
                    toReturn[index] = levelTiles[x][y].lootToEnable;
                }
                else
                {
                    toReturn[index] = -1;
                }
                index++;
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Uses the same layout but carries variationSelected, which the receiver passes to
    /// ActivateVariation. Empty cells give -1.
    /// </summary>
    public int[] GetBaseLevelVariations()
    {
        int[] toReturn = new int[levelSize * levelSize];

        int index = 0;

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y])
                {
                    toReturn[index] = levelTiles[x][y].variationSelected;
                } else
                {
                    toReturn[index] = -1;
                }
                index++;
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Creates a networked spawner from the named prefab at pos, with this object's rotation, and
    /// appends it to spawners. Spawn points come from the given tile when it has a spawn-point
    /// root, otherwise from every tile's root. They are added to any list the spawner already has
    /// rather than replacing it.
    /// </summary>
    public void GenerateSpecialSpawner(string spawnerName, Vector3 pos, LevelTile specialLevelTile = null)
    {
        GameObject obj = PhotonNetwork.Instantiate(spawnerName,
                            pos,
                            transform.rotation,
                            0);
        AI_Spawner spawner = obj.GetComponent<AI_Spawner>();
        spawner.levelGenerator = this;

        if (specialLevelTile != null && specialLevelTile.aiSpawnPointsTransform)
        {
            if (spawner.aiSpawnPoints == null)
            {
                spawner.aiSpawnPoints = new List<AI_SpawnPoint>();
            }
            // GetComponentsInChildren includes the root transform itself, so a spawn point on the
            // root is collected too.
            Transform[] points = specialLevelTile.aiSpawnPointsTransform.GetComponentsInChildren<Transform>();
            foreach (Transform point in points)
            {
                AI_SpawnPoint sp = point.GetComponent<AI_SpawnPoint>();
                if (sp)
                {
                    spawner.aiSpawnPoints.Add(sp);
                }
            }
        }
        else
        {
            for (int x = 0; x < levelSize; x++)
            {
                for (int y = 0; y < levelSize; y++)
                {
                    if (levelTiles[x][y] && levelTiles[x][y].aiSpawnPointsTransform)
                    {
                        if (spawner.aiSpawnPoints == null)
                        {
                            spawner.aiSpawnPoints = new List<AI_SpawnPoint>();
                        }
                        Transform[] points = levelTiles[x][y].aiSpawnPointsTransform.GetComponentsInChildren<Transform>();
                        foreach (Transform point in points)
                        {
                            AI_SpawnPoint sp = point.GetComponent<AI_SpawnPoint>();
                            if (sp)
                            {
                                spawner.aiSpawnPoints.Add(sp);
                            }
                        }
                    }
                }
            }
        }

        spawners.Add(spawner);
    }

    /// <summary>
    /// Creates one networked spawner per tile that names one and has a spawnerPosition. With
    /// spawnerId -1 the name comes from spawnerName, otherwise from spawnerSetNames[spawnerId] when
    /// that entry exists and is non-empty. Each spawner is linked both ways with its tile and gets
    /// that tile's spawn points as a new list.
    /// </summary>
    public void GenerateSpawners(bool manual = false, int spawnerId = -1)
    {
        if (generateSpawnersManually && !manual)
        {
            Debug.Log("Level generator spawners generations is set to manual.");
            return;
        }
        // Photon instantiation needs a connection. Because this returns first, offline play gets
        // no spawners and no random variations.
        if (!PhotonNetwork.connected)
        {
            Debug.Log("Photon network is not connected so not generating spawners.");
            return;
        }
        Debug.Log("spawnerId " + spawnerId);
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (spawnerId == -1)
                {
                    if (levelTiles[x][y] && levelTiles[x][y].spawnerName.Length > 0 && levelTiles[x][y].spawnerPosition)
                    {
                        // Instantiated at the spawner offset, then moved onto the tile's own
                        // position on the next line, so the tile position is where the spawner
                        // ends up.
                        GameObject obj = PhotonNetwork.Instantiate(levelTiles[x][y].spawnerName,
                            levelTiles[x][y].spawnerPosition.position + levelTiles[x][y].transform.position,
                            levelTiles[x][y].spawnerPosition.rotation,
                            0);
                        obj.transform.position = levelTiles[x][y].transform.position;
                        AI_Spawner spawner = obj.GetComponent<AI_Spawner>();
                        levelTiles[x][y].spawner = spawner;
                        spawner.levelTile = levelTiles[x][y];
                        spawner.levelGenerator = this;
                        if (levelTiles[x][y].aiSpawnPointsTransform)
                        {
                            spawner.aiSpawnPoints = new List<AI_SpawnPoint>();
                            Transform[] points = levelTiles[x][y].aiSpawnPointsTransform.GetComponentsInChildren<Transform>();
                            foreach (Transform point in points)
                            {
                                AI_SpawnPoint sp = point.GetComponent<AI_SpawnPoint>();
                                if (sp)
                                {
                                    spawner.aiSpawnPoints.Add(sp);
                                }
                            }
                        }
                        spawners.Add(spawner);
                    }
                }
                else {
                    // Ids below -1 and ids past the end of spawnerSetNames create nothing.
                    if (levelTiles[x][y] && spawnerId < levelTiles[x][y].spawnerSetNames.Length && spawnerId > -1 && levelTiles[x][y].spawnerSetNames[spawnerId].Length > 0 && levelTiles[x][y].spawnerPosition)
                    {
                        GameObject obj = PhotonNetwork.Instantiate(levelTiles[x][y].spawnerSetNames[spawnerId],
                            levelTiles[x][y].spawnerPosition.position + levelTiles[x][y].transform.position,
                            levelTiles[x][y].spawnerPosition.rotation,
                            0);
                        obj.transform.position = levelTiles[x][y].transform.position;
                        AI_Spawner spawner = obj.GetComponent<AI_Spawner>();
                        levelTiles[x][y].spawner = spawner;
                        spawner.levelTile = levelTiles[x][y];
                        spawner.levelGenerator = this;
                        if (levelTiles[x][y].aiSpawnPointsTransform)
                        {
                            spawner.aiSpawnPoints = new List<AI_SpawnPoint>();
                            Transform[] points = levelTiles[x][y].aiSpawnPointsTransform.GetComponentsInChildren<Transform>();
                            foreach (Transform point in points)
                            {
                                AI_SpawnPoint sp = point.GetComponent<AI_SpawnPoint>();
                                if (sp)
                                {
                                    spawner.aiSpawnPoints.Add(sp);
                                }
                            }
                        }
                        spawners.Add(spawner);
                    }
                }
                // Runs for every tile with a spawnerName, whichever branch ran above and even
                // without a spawnerPosition. It is skipped entirely when generateSpawnersManually
                // is set.
                if (!generateSpawnersManually)
                {
                    if (levelTiles[x][y] && levelTiles[x][y].spawnerName.Length > 0)
                    {
                        levelTiles[x][y].ActivateRandomVariation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the grid cell holding this tile, asks every client to open its doors, then calls
    /// FightStarted(false) on the first spawner. tile must not be null, since Equals is called on
    /// it, and spawners must hold at least one entry.
    /// </summary>
    public void OpenDoorsOnTile(LevelTile tile, bool completed = false)
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (tile.Equals(levelTiles[x][y]))
                {
                    OpenDoorsOnTile(x, y, completed);
                }
            }
        }

        spawners[0].FightStarted(false);
    }

    /// <summary>
    /// Mirrors OpenDoorsOnTile with the close flag and calls FightStarted(true) on the first
    /// spawner. It has the same preconditions: a non-null tile and a non-empty spawners list.
    /// </summary>
    public void CloseDoorsOnTile(LevelTile tile)
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (tile.Equals(levelTiles[x][y]))
                {
                    CloseDoorsOnTile(x, y);
                }
            }
        }

        spawners[0].FightStarted(true);
    }

    /// <summary>
    /// Open and close share CloseDoorsOnTile_RPC, whose first argument selects closing.
    /// PhotonTargets.All runs it on this client as well.
    /// </summary>
    public void OpenDoorsOnTile(int tileX, int tileY, bool completed)
    {
        m_PhotonView.RPC("CloseDoorsOnTile_RPC", PhotonTargets.All, false, tileX, tileY, completed);
    }

    public void CloseDoorsOnTile(int tileX, int tileY)
    {
        m_PhotonView.RPC("CloseDoorsOnTile_RPC", PhotonTargets.All, true, tileX, tileY, false);
    }

    /// <summary>
    /// Returns the highest spawnGroup among all NPC entries of all spawners, or 0 if there are
    /// none: groups 0, 1 and 3 give 3.
    /// </summary>
    public int GetCountOfWaves()
    {
        int counter = 0;
        foreach (AI_Spawner spawner in this.spawners)
        {
            foreach (AI_SpawnerItem sp in spawner.spawnedNPC)
            {
                if (counter < sp.spawnGroup)
                {
                    counter = sp.spawnGroup;
                }
            }
        }
        return counter;
    }

    /// <summary>
    /// Sums GetEnemiesNeededToKIll over every spawner in the list.
    /// </summary>
    public int GetCountOfEnemiesGonnaBeSpawned()
    {
        int enemiesCount = 0;
        foreach (AI_Spawner spawner in this.spawners)
        {
            enemiesCount += spawner.GetEnemiesNeededToKIll();
        }
        return enemiesCount;
    }

    /// <summary>
    /// On the owner only, sets the active state of every recorded level object on tiles with this
    /// tileIndex and stores it in the matching records. Other clients see the change only when
    /// SyncAllAnimationEvents sends the records.
    /// </summary>
    public void SetStateForEverything(short tileId, bool state)
    {
        if(m_PhotonView.isMine)
        {
            foreach (LevelGeneratorAnimationEventAndState data in levelGeneratorAnimationEventsAndStates)
            {
                for (int x = 0; x < levelSize; x++)
                {
                    for (int y = 0; y < levelSize; y++)
                    {
                        if (levelTiles[x][y] && levelTiles[x][y].tileIndex == tileId && data.tileIndex == tileId)
                        {
                            levelTiles[x][y].LevelObjects[data.levelObjectId].SetActive(state);
                            data.state = state;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns an object only when a record exists for this object slot and tileIndex. The object
    /// is taken from the first tile in x-major order with that tileIndex; otherwise the result is
    /// null.
    /// </summary>
    public GameObject GetLevelObjectById(int id, short tileId)
    {
        foreach (LevelGeneratorAnimationEventAndState data in levelGeneratorAnimationEventsAndStates)
        {
            if(data.levelObjectId == id)
            { 
                if(data.tileIndex == tileId)
                {
                    for (int x = 0; x < levelSize; x++)
                    {
                        for (int y = 0; y < levelSize; y++)
                        {
                            if (levelTiles[x][y] && levelTiles[x][y].tileIndex == tileId)
                            {
                                return levelTiles[x][y].LevelObjects[data.levelObjectId];
                            }
                        }
                    }
                }
            }            
        }

        return null;
    }

    /// <summary>
    /// On the owner, stores the trigger name and active state in the matching record and applies
    /// the state locally. The trigger is not fired here; it goes out with the records in
    /// SyncAllAnimationEvents, whose receiver fires it.
    /// </summary>
    public void SetAnimationEventAndState(short id, short tileId, string eventName, bool state)
    {
        if (m_PhotonView.isMine)
        {
            foreach (LevelGeneratorAnimationEventAndState data in levelGeneratorAnimationEventsAndStates)
            {
                if (data.levelObjectId == id)
                {
                    if(data.tileIndex == tileId)
                    {
                        data.eventName = eventName;

                        for (int x = 0; x < levelSize; x++)
                        {
                            for (int y = 0; y < levelSize; y++)
                            {
                                if (levelTiles[x][y] && levelTiles[x][y].tileIndex == tileId)
                                {
                                    levelTiles[x][y].LevelObjects[data.levelObjectId].SetActive(state);
                                    data.state = state;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// activeInHierarchy is false while any parent is inactive, so a record can read false even
    /// though the object's own active flag is on.
    /// </summary>
    public void UpdateAnimationEventAndStates()
    {
        // Each entry reads its state back from the tile with the entry's tileIndex.
        foreach (LevelGeneratorAnimationEventAndState data in levelGeneratorAnimationEventsAndStates)
        {
            for (int x = 0; x < levelSize; x++)
            {
                for (int y = 0; y < levelSize; y++)
                {
                    if (levelTiles[x][y])
                    {
                        if(data.tileIndex == levelTiles[x][y].tileIndex)
                        {
                            data.state = levelTiles[x][y].LevelObjects[data.levelObjectId].activeInHierarchy;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up loot on every tile and appends one record per non-null level object, with its
    /// current active state and no trigger name. The list is appended to and never cleared here.
    /// </summary>
    public void CreateAnimationAndLevelObjects()
    {
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y])
                {
                    levelTiles[x][y].SetupLootBoxes(true);
                    
                    // Each record names its tile by the tile's tileIndex, which is what the
                    // lookups and the RPCs compare against.
                    for (int i = 0; i < levelTiles[x][y].LevelObjects.Length; i++)
                    {
                        if (levelTiles[x][y].LevelObjects[i])
                        {
                            levelGeneratorAnimationEventsAndStates.Add(new LevelGeneratorAnimationEventAndState(
                                (short)levelTiles[x][y].tileIndex,
                                (short)i,
                                string.Empty,
                                levelTiles[x][y].LevelObjects[i].activeInHierarchy));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Packs the records into four parallel arrays, where entry i of each describes the same
    /// record. They are sent to all clients including this one, so stored trigger names fire again
    /// on every call. Nothing is sent when there are no records.
    /// </summary>
    public void SyncAllAnimationEvents()
    {
        if(levelGeneratorAnimationEventsAndStates.Count == 0)
        {
            return;
        }

        short[] ids = new short[levelGeneratorAnimationEventsAndStates.Count];
        short[] tileIds = new short[levelGeneratorAnimationEventsAndStates.Count];
        string[] eventNames = new string[levelGeneratorAnimationEventsAndStates.Count];
        bool[] states = new bool[levelGeneratorAnimationEventsAndStates.Count];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = levelGeneratorAnimationEventsAndStates[i].levelObjectId;
            tileIds[i] = levelGeneratorAnimationEventsAndStates[i].tileIndex;
            eventNames[i] = levelGeneratorAnimationEventsAndStates[i].eventName;
            states[i] = levelGeneratorAnimationEventsAndStates[i].state;
        }
        m_PhotonView.RPC("AnimationEvAndStatesForLevelObjects", PhotonTargets.All, ids, tileIds, eventNames, states);
    }

    /// <summary>
    /// Editor aid shown when selected: a grey outline per grid cell below the level, and a smaller
    /// red one on the walk's start cell. The corridor walk itself never fills that cell, because it
    /// steps +y before placing and never moves down.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (!drawGizmos)
        {
            return;
        }
        Vector3 tileSizeVec3 = new Vector3(tileSize, 1, tileSize);
        
        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                Gizmos.color = Color.gray;
                Gizmos.DrawWireCube(new Vector3(x * tileSize, -10, y * tileSize), tileSizeVec3);
            }
        }
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(new Vector3(levelStartFromX * tileSize, -8, levelStartFromY * tileSize), tileSizeVec3 / 2);
    }

    /// <summary>
    /// Builds this client's grid from the owner's flat arrays, once; after generationComplete is
    /// set, any later layout is ignored. Slot links are not sent, so the path chain is rebuilt from
    /// tileIndex and each open side is linked to the chain neighbour lying on that side.
    /// </summary>
    [PunRPC]
    public void SyncLevel_RPC(int[] baseLevelTopology, int[] tileIndexes, int[] tileVariations, int in_levelSize, int[] lootBoxes)
    {
        Debug.Log("Sync generated level");
        // Rejects a missing array or a negative size before anything is built.
        if (in_levelSize < 0 || baseLevelTopology == null || tileIndexes == null || tileVariations == null || lootBoxes == null)
        {
            Debug.LogError("Received level data is incomplete");
            return;
        }
        // Computed as long so a huge size cannot wrap: 46341 squared is 2,147,488,281, past the
        // int maximum of 2,147,483,647. Every array must hold exactly one entry per cell.
        long cellsCount = (long)in_levelSize * in_levelSize;
        if (baseLevelTopology.Length != cellsCount || tileIndexes.Length != cellsCount || tileVariations.Length != cellsCount || lootBoxes.Length != cellsCount)
        {
            Debug.LogError("Received level data does not match level size");
            return;
        }
        try
        {
            if (!generationComplete)
            {
                // Adopts the sender's size and marks completion before decoding, so a second
                // layout arriving later is dropped.
                levelSize = in_levelSize;
                this.GenerateTilesArray();
                generationComplete = true;
                int index = 0;

                for (int x = 0; x < levelSize; x++)
                {
                    for (int y = 0; y < levelSize; y++)
                    {
                        // Decodes an id by counting through tilePrefabs, then tileBridgesPrefabs,
                        // then tileSpecialPrefabs with one running counter, matching the numbering
                        // from LevelGeneration and AddThisTileToTheEnd. 777 picks
                        // playerStartPrefab, and an id that matches nothing leaves the cell empty.
                        if (baseLevelTopology[index] >= 0)
                        {
                            int i = 0;
                            LevelTile tileToInstantiate = null;
                            if (baseLevelTopology[index] == 777)
                            {
                                tileToInstantiate = playerStartPrefab;
                            } else
                            {
                                foreach (LevelTile levelTilePrefab in tilePrefabs)
                                {
                                    if (i == baseLevelTopology[index])
                                    {
                                        tileToInstantiate = levelTilePrefab;
                                    }
                                    i++;
                                }
                            }

                            if (tileToInstantiate == null)
                            {
                                foreach (LevelTile levelTilePrefab in tileBridgesPrefabs)
                                {
                                    if (i == baseLevelTopology[index])
                                    {
                                        tileToInstantiate = levelTilePrefab;
                                    }
                                    i++;
                                }
                            }

                            if (tileToInstantiate == null)
                            {
                                foreach (LevelTile levelTilePrefab in tileSpecialPrefabs)
                                {
                                    if (i == baseLevelTopology[index])
                                    {
                                        tileToInstantiate = levelTilePrefab;
                                    }
                                    i++;
                                }
                            }

                            if (tileToInstantiate != null)
                            {
                                // Placed at the same world position as on the owner, without a
                                // parent.
                                GameObject obj = GameObject.Instantiate(tileToInstantiate.gameObject);
                                obj.transform.position = new Vector3(x * tileSize, 0, y * tileSize);
                                levelTiles[x][y] = obj.GetComponent<LevelTile>();
                                levelTiles[x][y].tileIndex = tileIndexes[index];
                                levelTiles[x][y].lootToEnable = lootBoxes[index];
                                levelTiles[x][y].SetupLootBoxes(false);
                                levelTiles[x][y].ActivateVariation(tileVariations[index]);
                            }
                        }

                        index++;
                    }
                }

                //sync corridors
                int setIndex = 0;
                // Chains tiles by tileIndex 0, 1, 2 and onward, with each pass scanning for the
                // next index. After a hit, later columns stop at their first occupied cell unless
                // it holds the following index. Passes repeat until one finds nothing, so the
                // chain ends at the first missing index, and of duplicate indices only the first
                // found joins.
                bool stopGenerating = true;
                LevelTile previousTile = null;
                List<LevelTile> toComplete = new List<LevelTile>();
                while (stopGenerating)
                {
                    stopGenerating = false;
                    for (int x = 0; x < levelSize; x++)
                    {
                        for (int y = 0; y < levelSize; y++)
                        {
                            if (levelTiles[x][y] != null)
                            {
                                if (levelTiles[x][y].tileIndex == setIndex)
                                {
                                    if (previousTile != null)
                                    {
                                        previousTile.nextLevelTile = levelTiles[x][y];
                                    }
                                    levelTiles[x][y].previousLevelTile = previousTile;
                                    previousTile = levelTiles[x][y];

                                    toComplete.Add(levelTiles[x][y]);

                                    stopGenerating = true;
                                    setIndex++;
                                    break;
                                }
                                else if (stopGenerating)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Each open side is linked to the previous or next tile when that tile lies on
                // that side by world x or z. Other touching tiles are not linked, unlike
                // CorrectConnectors on the owner. Only slot-1 flags are tested, and both links of
                // a side are set together.
                foreach (LevelTile tl in toComplete)
                {
                    if (tl == null)
                    {
                        continue;
                    }
                    if (tl.isSlotEnabled_bottom1)
                    {
                        if (tl.previousLevelTile != null && tl.previousLevelTile.transform.position.z < tl.transform.position.z)
                        {
                            tl.connectedToTile_bottom1 = tl.previousLevelTile;
                            tl.connectedToTile_bottom2 = tl.previousLevelTile;
                        }
                        else if (tl.nextLevelTile != null)
                        {
                            if (tl.nextLevelTile.transform.position.z < tl.transform.position.z)
                            {
                                tl.connectedToTile_bottom1 = tl.nextLevelTile;
                                tl.connectedToTile_bottom2 = tl.nextLevelTile;
                            }
                        }
                    }
                    if (tl.isSlotEnabled_left1)
                    {
                        if (tl.previousLevelTile != null && tl.previousLevelTile.transform.position.x < tl.transform.position.x)
                        {
                            tl.connectedToTile_left1 = tl.previousLevelTile;
                            tl.connectedToTile_left2 = tl.previousLevelTile;
                        }
                        else if (tl.nextLevelTile != null)
                        {
                            if (tl.nextLevelTile.transform.position.x < tl.transform.position.x)
                            {
                                tl.connectedToTile_left1 = tl.nextLevelTile;
                                tl.connectedToTile_left2 = tl.nextLevelTile;
                            }
                        }
                    }
                    if (tl.isSlotEnabled_right1)
                    {
                        if (tl.previousLevelTile != null && tl.previousLevelTile.transform.position.x > tl.transform.position.x)
                        {
                            tl.connectedToTile_right1 = tl.previousLevelTile;
                            tl.connectedToTile_right2 = tl.previousLevelTile;
                        }
                        else if (tl.nextLevelTile != null)
                        {
                            if (tl.nextLevelTile.transform.position.x > tl.transform.position.x)
                            {
                                tl.connectedToTile_right1 = tl.nextLevelTile;
                                tl.connectedToTile_right2 = tl.nextLevelTile;
                            }
                        }
                    }
                    if (tl.isSlotEnabled_top1)
                    {
                        if (tl.previousLevelTile != null && tl.previousLevelTile.transform.position.z > tl.transform.position.z)
                        {
                            tl.connectedToTile_top1 = tl.previousLevelTile;
                            tl.connectedToTile_top2 = tl.previousLevelTile;
                        }
                        else if (tl.nextLevelTile != null)
                        {
                            if (tl.nextLevelTile.transform.position.z > tl.transform.position.z)
                            {
                                tl.connectedToTile_top1 = tl.nextLevelTile;
                                tl.connectedToTile_top2 = tl.nextLevelTile;
                            }
                        }
                    }


                }

                // Runs the callback stored by AskForMapFromMaster once the tiles exist.
                if (levelGenerated != null)
                {
                    levelGenerated();
                }

                // As in AfterGeneration, the destructible-objects manager receives every tile
                // before it loads.
                if (GameRoomManager.instance && GameRoomManager.instance.destructableObjectsManager)
                {

                    for (int x = 0; x < levelSize; x++)
                    {
                        for (int y = 0; y < levelSize; y++)
                        {
                            if (levelTiles[x][y])
                            {
                                GameRoomManager.instance.destructableObjectsManager.levelTiles.Add(levelTiles[x][y]);
                            }
                        }
                    }
                    GameRoomManager.instance.destructableObjectsManager.LoadDestructableObjects();
                }
            }
        } catch (System.Exception e)
        {
            // Any exception while building is logged. The grid may stay partly built, and
            // generationComplete stays set.
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Request handler on the master client. It replies only when this client owns the view and has
    /// finished generating. The layout goes to every other client, not only the one that asked,
    /// followed by all level-object records.
    /// </summary>
    [PunRPC]
    public void LevelGenerationInit_RPC()
    {
        if (generationComplete)
        {
            if (m_PhotonView.isMine)
            {
                m_PhotonView.RPC("SyncLevel_RPC", PhotonTargets.Others, GetBaseLevelTopology(), GetBaseLevelIndexes(), GetBaseLevelVariations(), levelSize, GetBaseLevelLootBoxes());

                SyncAllAnimationEvents();
            }
        }
    }

    /// <summary>
    /// Runs on every client. Out-of-range coordinates and empty cells are ignored, and a grid that
    /// was never built does nothing. completed also turns off the tile's enemy spawn positions and
    /// waypoints.
    /// </summary>
    [PunRPC]
    public void CloseDoorsOnTile_RPC(bool close, int tileX, int tileY, bool completed)
    {
        if (levelTiles != null && levelTiles.Length > 0)
        {
            if (tileX < 0 || tileX >= levelTiles.Length || levelTiles[tileX] == null || tileY < 0 || tileY >= levelTiles[tileX].Length || levelTiles[tileX][tileY] == null)
            {
                return;
            }
            if (close)
            {
                levelTiles[tileX][tileY].CloseDoors();

            }
            else
            {
                levelTiles[tileX][tileY].OpenDoors();
            }
            if (completed)
            {
                levelTiles[tileX][tileY].DeactivateEnemySpawnPositions();
                levelTiles[tileX][tileY].DeactivateEnemyWayPoints();
            }
        }
    }

    /// <summary>
    /// Applies one record: sets the object's active state on the first tile with this tileIndex
    /// that has a valid object at id, fires the trigger when a name is given, then stops.
    /// </summary>
    [PunRPC]
    public void AnimationEvAndStateForLevelObject(short id, short tileId, string eventName, bool state)
    {
        if(levelTiles == null)
        {
            Debug.Log("levelTiles = null, cannot apply animation");
            return;
        }

        for (int x = 0; x < levelSize; x++)
        {
            for (int y = 0; y < levelSize; y++)
            {
                if (levelTiles[x][y] != null)
                {
                    if(levelTiles[x][y].tileIndex == tileId)
                    {
                        if(id >= 0 && levelTiles[x][y].LevelObjects.Length > id && levelTiles[x][y].LevelObjects[id])
                        {
                            levelTiles[x][y].LevelObjects[id].SetActive(state);
                            if (eventName.Length > 0)
                            {
                                Animator anim = levelTiles[x][y].LevelObjects[id].GetComponent<Animator>();
                                if (anim)
                                {
                                    anim.SetTrigger(eventName);
                                }
                            }
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies each record to every tile with a matching tileIndex, unlike the single version,
    /// which stops at the first. The four arrays are read in parallel by position. An exception,
    /// such as one from a shorter array or a missing grid, is logged and ends the remaining
    /// records.
    /// </summary>
    [PunRPC]
    public void AnimationEvAndStatesForLevelObjects(short[] id, short[] tileId, string[] eventName, bool[] state)
    {
        try
        {
            for (int counter=0; counter < id.Length; counter++)
            {
                for (int x = 0; x < levelSize; x++)
                {
                    for (int y = 0; y < levelSize; y++)
                    {
                        if (levelTiles[x][y] != null)
                        {
                            if (levelTiles[x][y].tileIndex == tileId[counter])
                            {
                                // Ids outside LevelObjects, or ids pointing at an empty slot, are
                                // skipped.
                                if (id[counter] >= 0 && levelTiles[x][y].LevelObjects.Length > id[counter] && levelTiles[x][y].LevelObjects[id[counter]])
                                {
                                    levelTiles[x][y].LevelObjects[id[counter]].SetActive(state[counter]);
                                    if (eventName[counter].Length > 0)
                                    {
                                        Animator anim = levelTiles[x][y].LevelObjects[id[counter]].GetComponent<Animator>();
                                        if (anim)
                                        {
                                            anim.SetTrigger(eventName[counter]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError("Error in RunAnimationEventsForLevelObjects :" + e.ToString());
        }
    }
}
