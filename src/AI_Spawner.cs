/*
 * Keeps a pool of inactive enemy NPC objects for each configured entry. On the peer that owns the
 * PhotonView, it activates them at spawn points near players while a kill quota remains, and other
 * peers copy the results through RPCs. Start builds the pools and quotas and starts InitPhoton,
 * which waits for a room. The owner then runs the Spawn loop and StatesUpdateRare, while every
 * other peer asks for a full snapshot and runs OnlyControllersUpdate. Spawn reserves a pooled
 * controller and hands it to SpawnEnemy, which places it and calls SpawnedSetup to activate it and
 * broadcast the spawn. Pool members are identified over the network by entry and pool index, or by
 * a running flat index over all pools in order, so every peer must build the same spawnedNPC
 * layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AI_Spawner : MonoBehaviour
{
    [Header("Main Settings")]
    public bool startSpawnIfEnemyAround;
    /// <summary>
    /// Chooses between the waves, survival and datasteal behaviour in Spawn, InitiateSpawn and
    /// NextWaveCoroutine.
    /// </summary>
    public AI_SpawnerType spawnerType;
    [HideInInspector]
    int countMax = 30;
    /// <summary>
    /// Remaining kill quota over all entries, rebuilt as the sum of countToKill in Start and
    /// PlayersCountChanged and lowered by one per death without going below zero. When it is zero
    /// and nothing is alive or reserved, Spawn either restarts the quotas (survival, datasteal) or
    /// opens the tile doors and stops (waves).
    /// </summary>
    int countToDespawn = -1;
    /// <summary>
    /// One-off wait in seconds before the first spawn pass once spawning is allowed; Spawn sets it
    /// to zero after waiting, so later passes skip it.
    /// </summary>
    public float initialRespawnDelay = 0;
    [HideInInspector]
    public float respawnWaveDelay = 4;
    /// <summary>
    /// Pause in seconds after each single activation attempt inside a spawn pass; prewarm spawning
    /// skips it so a whole wave can appear in one pass.
    /// </summary>
    public float respawnDelay = 4;
    [HideInInspector]
    public float growDelay = 30;
    /// <summary>
    /// A spawn point counts as near the players when it is closer than this to at least one player;
    /// the same distance gates startSpawnIfEnemyAround.
    /// </summary>
    public float maxDistanceToPlayers = 200f;
    /// <summary>
    /// FindPointsAwayFromPlayers rejects a point closer than this to a player, unless the point's
    /// usage type is CanBeNearPlayer.
    /// </summary>
    public float minDistanceToPlayers = 10f;
    /// <summary>
    /// Read by CheckIfEnemyIsFarAwayFromPlayer: an NPC counts as far away only when every player is
    /// at least this far from it.
    /// </summary>
    public float despawnDistanceToPlayers = 250f;
    /// <summary>
    /// Seconds between the kill-all message and the next-level or data-collected message when a
    /// wave ends.
    /// </summary>
    public float waveDelay;
    /// <summary>
    /// Share of countMax that may be alive at once, per player. The percent is max(0, 100 - 3p) +
    /// players * p, capped at 100. At the minimum of 33 it gives 34, 67 and 100 percent for one,
    /// two and three players, so three players reach the full count for any value in the range.
    /// </summary>
    [Range(33f, 100f)]
    public float spawnPercentPerPlayer = 100;
    /// <summary>
    /// Same per-player formula as spawnPercentPerPlayer, but applied by PlayersCountChanged to each
    /// entry's saved kill quota.
    /// </summary>
    [Range(33f, 100f)]
    public float toKillPercentPerPlayer = 100;
    /// <summary>
    /// Room player count used in both percent formulas; outside a room it is 1.
    /// </summary>
    int playersCount = 1;
    /// <summary>
    /// Player power level, or the party level when a party manager exists, compared with each
    /// entry's spawnLevelBrakets.
    /// </summary>
    int powerLevelUsed = 1;
    [HideInInspector]
    public bool manualWaveChanger;

    [HideInInspector]
    GameObject prefab;
    [HideInInspector]
    public Transform spawnPosition;
    [HeaderAttribute("Wave Configuration")]

    public AI_SpawnerItem[] spawnedNPC;

    [HideInInspector]
    public PhotonView m_PhotonView;
    [HideInInspector]
    public List<AI_SpawnPoint> aiSpawnPoints;
    /// <summary>
    /// Set once spawning has been started by the trigger, UnlockSpawn, StartPrewarmSpawn or
    /// InitPhoton on a client; spawners with startSpawnOnTrigger do not spawn before it.
    /// </summary>
    bool triggerHappened;
    [HideInInspector]
    List<PhotonView> cachedPhotonViews;
    /// <summary>
    /// Set by the update loops when at least one live NPC ran its state update during the tick;
    /// decides whether a full sync is sent.
    /// </summary>
    bool needUpdateData;
    /// <summary>
    /// When true, SpawnEnemy takes candidate points in list order through staticPlaceToSpawnNext
    /// instead of choosing one at random.
    /// </summary>
    public bool staticPlacesForSpawn;

    /// <summary>
    /// Index of the next candidate point in static mode; it stops at the last point, so once the
    /// list is used up every later spawn reuses the last point.
    /// </summary>
    int staticPlaceToSpawnNext;
    /// <summary>
    /// Number of controllers placed into pools in Start; it sizes the per-member arrays of
    /// CollectAndSendClientsStateData.
    /// </summary>
    int spawnedCount;

    [Header("Activation|Spawn Settings")]
    public bool startSpawnOnTrigger;
    /// <summary>
    /// Copied into each NPC's alarmed flag by SpawnedSetup; while true, a newly spawned NPC also
    /// gets a random room player as chase target.
    /// </summary>
    public bool isFightStarted;
    /// <summary>
    /// When true, finishing a one-wave unlock on a locked spawner clears isFightStarted, so NPCs
    /// spawned later start unalarmed.
    /// </summary>
    public bool ignoreFightStartsOnEnemyDamage;
    /// <summary>
    /// Makes Spawn close the tile doors only on its first spawning pass.
    /// </summary>
    bool spawnStarted;

    /// <summary>
    /// Current wave number. In waves and datasteal mode only entries whose spawnGroup equals it are
    /// spawned; survival ignores it for spawning.
    /// </summary>
    int currentSpawnGroup;
    bool waveChanged;
    public delegate void D_SpawnerDelegate();
    /// <summary>
    /// Invoked when a wave ends, before the waveDelay pause.
    /// </summary>
    D_SpawnerDelegate d_waveChangingStarted;
    /// <summary>
    /// Invoked after the pause, just before currentSpawnGroup is incremented.
    /// </summary>
    D_SpawnerDelegate d_waveChanged;
    D_SpawnerDelegate d_spawnStarted;
    /// <summary>
    /// While true, the Spawn loop does nothing unless waveSpawnUnlockedForOneWave is set.
    /// </summary>
    public bool spawnLocked;
    /// <summary>
    /// Lets a locked spawner fill one wave. Spawn clears it once every entry of the current group
    /// with quota left has reached its scaled countMax.
    /// </summary>
    private bool waveSpawnUnlockedForOneWave;
    /// <summary>
    /// When true, InitiateSpawn also broadcasts the data-collected UI message to all peers.
    /// </summary>
    public bool soundOnTrigger;
    /// <summary>
    /// While true, Spawn skips respawnDelay between activations; it is cleared once countToDespawn
    /// reaches zero.
    /// </summary>
    bool prewarmSpawnStarted;
    /// <summary>
    /// Makes StartPrewarmSpawn take effect only once in this component's lifetime.
    /// </summary>
    bool prewarmSpawnStartedOnce;
    public LevelTile levelTile;
    public LevelGenerator levelGenerator;
    [HideInInspector]
    public bool healthIsChangedSomewhere;
    // Start is called before the first frame update
    void Start()
    {
        // Must exist before any sync RPC arrives, since the receivers add resolved views to it.
        cachedPhotonViews = new List<PhotonView>();
        // Starts from the configured, unscaled quotas; PlayersCountChanged at the end of Start
        // recomputes the sum with player scaling.
        countToDespawn = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            countToDespawn += spawnedNPC[i].countToKill;
            // The saved copies are the baseline that PlayersCountChanged scales and that the
            // survival and datasteal restart in Spawn restores.
            spawnedNPC[i].countToKillSaved = spawnedNPC[i].countToKill;
            spawnedNPC[i].countMaxSaved = spawnedNPC[i].countMax;
            // One instance per countMax, so countMax is the hard cap on simultaneous NPCs of an
            // entry; an entry with countMax 5 gets five children of this spawner, all inactive.
            for (int j = 0; j < spawnedNPC[i].countMax; j++)
            {
                // A missing prefab is only logged; the Instantiate that follows still runs with
                // it.
                if (!spawnedNPC[i].prefabToSpawn)
                {
                    Debug.Log("this prefab is mssing in list:" + i + " in " + this.gameObject.name);
                }
                // Instances are parented to this spawner and disabled right away; SpawnedSetup or
                // AI_SpawnerSyncSpawn_RPC activates them later.
                GameObject new_spawned = Instantiate(spawnedNPC[i].prefabToSpawn, transform);
                //Need pool for spawned GO
                new_spawned.SetActive(false);

                if (new_spawned)
                {
                    AI_StateController controller = new_spawned.GetComponent<AI_StateController>();
                    if (controller)
                    {
                        // Gives the controller a reference to this spawner; Death, ChangedEffects
                        // and SyncOneStateData take a controller and find it in the pools.
                        controller.m_AI_Spawner = this;
                        // The agent stays disabled while pooled. SpawnedSetup enables it on the
                        // owner, while AI_SpawnerSyncSpawn_RPC keeps it disabled on other peers.
                        controller.navMeshAgent.enabled = false;
                        // Each member of an entry gets a distinct avoidance priority, 30 for the
                        // first, 31 for the second and so on.
                        controller.navMeshAgent.avoidancePriority = j + 30;
                        // Only instances with an AI_StateController join the pool and are counted,
                        // so pool indices skip prefabs that lack one.
                        spawnedNPC[i].poolSpawned.Add(controller);
                        spawnedCount++;
                    }
                    else
                    {
                        Debug.LogError("Prefab for spawner has no AI_StateController! " + this.gameObject.name);
                    }
                    AI_Colors aiColor = new_spawned.GetComponent<AI_Colors>();
                    if (aiColor)
                    {
                        if (aiColor.skinCombiner)
                        {
                            if (aiColor.skinCombiner.doOnStart)
                            {
                            }
                        }
                    }
                }
            }
        }
        // Fetched here for the RPC helpers; InitiateSpawn and OnTriggerEnter fetch it again if
        // they run before Start.
        m_PhotonView = GetComponent<PhotonView>();

        // InitPhoton keeps retrying until the client is in a room, then starts the loops suited to
        // this peer's ownership.
        StartCoroutine(InitPhoton());
        // Subscribes to whichever room manager exists, so quotas are rescaled whenever players
        // join or leave.
        if (dalvinia.PhotonGameManager.instance)
        {
            dalvinia.PhotonGameManager.instance.eventPlayerListChanged.AddListener(PlayersCountChanged);
        }
        else
        {
            GameRoomManager.instance.eventPlayerListChanged.AddListener(PlayersCountChanged);
        }
        // Applies the player scaling to the quotas summed above right away.
        PlayersCountChanged();
    }

    public void PlayersCountChanged()
    {
        // Without the inventory room instance, scaling is skipped and the quotas stay as Start
        // left them.
        if (!dalvinia.PlayerInventoryRoom.instance)
        {
            Debug.LogError("no dalvinia.PlayerInventoryRoom for spawner");
            return;
        }
        // Outside a room the spawner scales for one player.
        if (PhotonNetwork.room == null)
        {
            playersCount = 1;
        }
        else
        {
            playersCount = PhotonNetwork.room.PlayerCount;
        }
        countToDespawn = 0;
        // Clamps the shared power level to the level's maximum and writes it back to the inventory
        // instance, not just to the local copy.
        if (dalvinia.PlayerInventoryRoom.instance.powerLevel > GameRoomManager.instance.levelGenerator.levelPowerMax)
        {
            dalvinia.PlayerInventoryRoom.instance.powerLevel = GameRoomManager.instance.levelGenerator.levelPowerMax;
        }
        powerLevelUsed = dalvinia.PlayerInventoryRoom.instance.powerLevel;
        // A party level, when available, replaces the player's own level for the bracket check.
        if (dalvinia.PhotonGameManager.instance)
        {
            if (dalvinia.PhotonGameManager.instance.partyManager)
            {
                powerLevelUsed = dalvinia.PhotonGameManager.instance.partyManager.GetPartyLevel();
            }
        }
        


        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            // Example with toKillPercentPerPlayer 40 and two players: base is 100 - 120, clamped
            // to 0, percent is 80, and a saved quota of 10 becomes 8. With 33 and one player: base
            // 1, percent 34, and 10 becomes RoundToInt(3.4) = 3.
            float percentBase = 100 - toKillPercentPerPlayer * 3;
            if (percentBase < 0)
            {
                percentBase = 0;
            }
            float percent = percentBase + playersCount * toKillPercentPerPlayer;
            if (percent > 100)
            {
                percent = 100;
            }
            else if (percent <= 0)
            {
                percent = 1;
            }
            // Always scaled from the saved value, so repeated player-list changes do not compound.
            spawnedNPC[i].countToKill = Mathf.RoundToInt(spawnedNPC[i].countToKillSaved / 100f * percent);


            // A nonzero bracket allows the entry only when powerLevelUsed lies in x..y shifted by
            // the generator's levelPower; brackets (0, 2) with levelPower 5 accept levels 5 to 7.
            // Outside the bracket, and only when PhotonGameManager exists, the quota is set to 0,
            // so Spawn skips the entry until a restart restores the saved quota.
            if (spawnedNPC[i].spawnLevelBrakets.magnitude != 0)
            {
                if (powerLevelUsed >= spawnedNPC[i].spawnLevelBrakets.x+GameRoomManager.instance.levelGenerator.levelPower && powerLevelUsed <= spawnedNPC[i].spawnLevelBrakets.y+ GameRoomManager.instance.levelGenerator.levelPower)
                {
                }
                else
                {
                    if (dalvinia.PhotonGameManager.instance)
                    {
                        spawnedNPC[i].countToKill = 0;
                    }

                }
            }
            // The remaining total becomes the sum of the scaled quotas, replacing whatever had
            // already been killed.
            countToDespawn += spawnedNPC[i].countToKill;
        }

        if (GameRoomManager.instance)
        {
            if (GameRoomManager.instance.roomRules)
            {
                // Room rules are refreshed after the quotas change, since they may depend on the
                // new totals.
                GameRoomManager.instance.roomRules.UpdateRules();
            }
        }
    }

    public void LockSpawn()
    {
        spawnLocked = true;
    }
    /// <summary>
    /// Clears the lock. Unless waitForTrigger is set, it also starts the fight through
    /// InitiateSpawn and marks the trigger as happened, so even trigger spawners proceed. With
    /// alarmAll it alerts the NPCs already spawned.
    /// </summary>
    public void UnlockSpawn(bool waitForTrigger = false, bool alarmAll = false, Transform player = null)
    {

        spawnLocked = false;
        if (!waitForTrigger)
        {
            InitiateSpawn();
            triggerHappened = true;
        }
        if (alarmAll)
        {
            // Only active NPCs are alarmed here; pooled ones take isFightStarted when SpawnedSetup
            // activates them.
            for (int i = 0; i < spawnedNPC.Length; i++)
            {
                for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
                {
                    if (spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy)
                    {
                        spawnedNPC[i].poolSpawned[j].alarmed = true;
                        if (player)
                        {
                            spawnedNPC[i].poolSpawned[j].chaseTarget = player;
                        }
                        

                    }
                }
            }
        }
    }
    /// <summary>
    /// For datasteal and survival spawners, tells every peer, this one included, that the fight
    /// started, and optionally shows the data-collected message; a waves spawner sends nothing
    /// here.
    /// </summary>
    public void InitiateSpawn()
    {
        if (!m_PhotonView)
        {
            m_PhotonView = GetComponent<PhotonView>();
        }
        if (this.spawnerType == AI_SpawnerType.datasteal)
        {
            m_PhotonView.RPC("AI_SpawnerFightStarted", PhotonTargets.All, true);
            if (soundOnTrigger)
            {
                m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.datacollected);
            }
        }
        else if (this.spawnerType == AI_SpawnerType.survival)
        {
            m_PhotonView.RPC("AI_SpawnerFightStarted", PhotonTargets.All, true);
            if (soundOnTrigger)
            {
                m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.datacollected);
            }
        }
    }
    /// <summary>
    /// Starts spawning when a Player-tagged collider enters, at most once and only while the
    /// spawner is unlocked and set to trigger. Only the owner of the view reacts, so the start RPCs
    /// are sent once for the room.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (!m_PhotonView)
        {
            m_PhotonView = GetComponent<PhotonView>();
        }
        if (!triggerHappened)
        {
            if (!spawnLocked)
            {
                if (startSpawnOnTrigger)
                {
                    if (m_PhotonView.isMine)
                    {
                        if (other.CompareTag("Player"))
                        {
                            InitiateSpawn();
                            triggerHappened = true;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Polls once a second, starting a fresh copy of itself and ending this one, until the client
    /// is connected and in a room. Then it starts the loops that fit this peer's ownership.
    /// </summary>
    IEnumerator InitPhoton()
    {
        yield return new WaitForSeconds(1f);
        if (!PhotonNetwork.connected || !PhotonNetwork.inRoom)
        {
            StartCoroutine(InitPhoton());
            yield break;
        }

        // On a non-owner peer, the master client is asked for a full snapshot, and the NPC state
        // logic runs locally between syncs. Spawn also starts here but stays idle while this peer
        // is not the owner, since its body checks ownership each tick.
        if (!m_PhotonView.isMine)
        {
            Debug.Log("Spawner cycle not started. We are client.");

            Debug.Log("Asking for help from spawner on server.");
            // AI_SpawnerInit_RPC answers with an initial snapshot that includes active flags, but
            // only if the master client is also the owner of this view.
            m_PhotonView.RPC("AI_SpawnerInit_RPC", PhotonTargets.MasterClient);
            StartCoroutine(OnlyControllersUpdate());
            StartCoroutine(Spawn());
            // Marked as triggered so that, should ownership move to this peer, its Spawn loop does
            // not wait for a trigger.
            triggerHappened = true;
        }
        // The owner runs the spawn loop and the frequent state-and-sync loop.
        if (m_PhotonView.isMine)
        {
            Debug.Log("Spawner cycle started on server.");
            StartCoroutine(Spawn());
            StartCoroutine(StatesUpdateRare());
        }
    }
    /// <summary>
    /// Runs every half second on non-owner peers. It updates the local state logic of each active
    /// NPC with health above zero, then pushes local health to the master client when something
    /// changed. It repeats by starting a new copy of itself instead of looping.
    /// </summary>
    IEnumerator OnlyControllersUpdate()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (var item in spawnedNPC)
        {
            foreach (var poolNPC in item.poolSpawned)
            {
                {
                    if (poolNPC != null)
                    {
                        if (poolNPC.gameObject.activeInHierarchy && poolNPC.enemyStats.health > 0)
                        {
                            poolNPC.NonCoroutinedStateUpdate();
                        }
                    }
                }
            }
        }
        if (healthIsChangedSomewhere)
        {
            CollectAndSendServerHealthData();
        }
        StartCoroutine(OnlyControllersUpdate());
    }
    /// <summary>
    /// Every 0.3 seconds, updates each active live NPC and, if at least one was updated, sends
    /// per-member state data; CollectAndSendClientsStateData returns at once on non-owners. It
    /// repeats by starting a new copy of itself.
    /// </summary>
    IEnumerator StatesUpdate()
    {
        yield return new WaitForSeconds(0.3f);
        needUpdateData = false;
        foreach (var item in spawnedNPC)
        {
            foreach (var poolNPC in item.poolSpawned)
            {
                {
                    if (poolNPC != null)
                    {
                        if (poolNPC.gameObject.activeInHierarchy && poolNPC.enemyStats.health > 0)
                        {
                            poolNPC.NonCoroutinedStateUpdate();
                            needUpdateData = true;

                        }
                    }
                }
            }
        }
        if (needUpdateData)
        {
            CollectAndSendClientsStateData();
        }
        StartCoroutine(StatesUpdate());
    }
    /// <summary>
    /// Owner loop that updates every live NPC's state on each short wait and sends syncs. The
    /// counter rises twice per owner tick, so ticks one to five send short position-only syncs and
    /// tick six resets it and sends a full sync, if anything was updated. Short syncs go out even
    /// when no NPC is alive, carrying empty arrays.
    /// </summary>
    IEnumerator StatesUpdateRare()
    {
        int cnt = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            cnt++;
            if (m_PhotonView.isMine)
            {
                needUpdateData = false;
                cnt++;
                for (int i = 0; i < spawnedNPC.Length; i++)
                {
                        int count = spawnedNPC[i].poolSpawned.Count;
                        for (int j = 0; j < count; j++)
                        {
                            if (spawnedNPC[i].poolSpawned[j] != null)
                            {
                                if (spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy && spawnedNPC[i].poolSpawned[j].enemyStats.health > 0)
                                {
                                    spawnedNPC[i].poolSpawned[j].NonCoroutinedStateUpdate();
                                    needUpdateData = true;
                                }
                            }
                        }
                }
                if (cnt > 10)
                {
                    cnt = 0;
                    if (needUpdateData)
                    {
                        CollectAndSendClientsFullData(false, false);

                    }
                }
                else {
                    CollectAndSendClientsFullData(false, true);
                }
            }
        }
    }
    //Marker Find Farest Point
    public AI_SpawnPoint FindFarestPointFromAvailable(List<AI_SpawnPoint> in_pointsNearPlayers)
    {
        // Starts from the first point, even if inactive, so an empty list throws here, and with no
        // players the first point is returned.
        AI_SpawnPoint result = in_pointsNearPlayers[0];
        float maxDistance = 0;
        foreach (var point in in_pointsNearPlayers)
        {
            if (!point.gameObject.activeInHierarchy)
            {
                continue;
            }
            // The score of a point is its distance to the farthest player, not the nearest. With
            // players at 5 and 50 from point A and at 20 and 30 from point B, A scores 50, B
            // scores 30, and A is chosen.
            float dist = 0;
            for (int j = 0; j < GameRoomManager.instance.playersList.Count; j++)
            {
                if (dist < Vector3.Distance(GameRoomManager.instance.playersList[j].transform.position, point.transform.position))
                {
                    dist = Vector3.Distance(GameRoomManager.instance.playersList[j].transform.position, point.transform.position);
                }
            }
            if (maxDistance < dist)
            {
                maxDistance = dist;
                result = point;
            }
        }
        return result;
    }
    /// <summary>
    /// Keeps each active point that, for at least one player, lies beyond minDistanceToPlayers (or
    /// is marked CanBeNearPlayer) and within maxDistanceToPlayers. With min 10 and max 200, a point
    /// 5 from one player and 50 from another is kept through the second player. The break adds each
    /// point at most once.
    /// </summary>
    public List<AI_SpawnPoint> FindPointsAwayFromPlayers(List<AI_SpawnPoint> in_pointsNearPlayers)
    {
        List<AI_SpawnPoint> result = new List<AI_SpawnPoint>();

        foreach (var point in in_pointsNearPlayers)
        {
             
            if (!point.gameObject.activeInHierarchy)
            {
                continue;
            }
            for (int j = 0; j < GameRoomManager.instance.playersList.Count; j++)
            {
                // Null entries in the room's player list are skipped.
                if (GameRoomManager.instance.playersList[j])
                {
                    if (point.usageType == AI_SpawnPoint_UseType.CanBeNearPlayer ||(Vector3.Distance(GameRoomManager.instance.playersList[j].transform.position, point.transform.position) > minDistanceToPlayers))
                    {
                        if (Vector3.Distance(GameRoomManager.instance.playersList[j].transform.position, point.transform.position) < maxDistanceToPlayers)
                        {
                            result.Add(point);
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Locks further spawning, then kills every active NPC with health above zero. It zeroes the
    /// living form's health and shields and applies damage of ten times the stats health through
    /// TakenDamage, so the controller's own damage handling runs.
    /// </summary>
    public void MassDeath()
    {
        spawnLocked = true;
        foreach (var item in spawnedNPC)
        {
            foreach (var poolNPC in item.poolSpawned)
            {
                {
                    if (poolNPC != null)
                    {
                        if (poolNPC.gameObject.activeInHierarchy && poolNPC.enemyStats.health > 0)
                        {
                            poolNPC.livingForm.health = 0;
                            poolNPC.livingForm.shields = 0;
                            poolNPC.TakenDamage(poolNPC.enemyStats.health * 10, null);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Counts active NPCs with health above zero; the result sizes the arrays of the collect
    /// methods, which then fill one slot per such NPC.
    /// </summary>
    private int CountNPCAlive()
    {
        int activeCount = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            int count = spawnedNPC[i].poolSpawned.Count;
            for (int j = 0; j < count; j++)
            {
                if (spawnedNPC[i].poolSpawned[j] != null)
                {
                    // Uses activeSelf, while the collectors test activeInHierarchy.
                    if (spawnedNPC[i].poolSpawned[j].gameObject.activeSelf && spawnedNPC[i].poolSpawned[j].enemyStats.health > 0)
                    {
                        activeCount++;
                    }
                }
            }
        }
        return activeCount;
    }

    /// <summary>
    /// Entry point for manualWaveChanger spawners, where Spawn does not change waves by itself.
    /// </summary>
    public void NextWave()
    {
        StartCoroutine(NextWaveCoroutine());
    }
    /// <summary>
    /// Ends the current wave on all peers, then shows the type's messages around the waveDelay
    /// pause. Waves spawners show kill-all, then next-level, and restart the fight; datasteal shows
    /// next-point, then data-collected; survival only ends the fight. Every type then runs
    /// d_waveChanged and moves to the next spawn group.
    /// </summary>
    IEnumerator NextWaveCoroutine()
    {
        waveChanged = true;
        m_PhotonView.RPC("AI_SpawnerFightStarted", PhotonTargets.All, false);
        if (spawnerType == AI_SpawnerType.waves)
        {
            GameRoomManager.instance.WaveEnded();
            m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.killall);
            if (d_waveChangingStarted != null)
            {
                d_waveChangingStarted.Invoke();
            }
            yield return new WaitForSeconds(waveDelay);
            m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.nextlevel);
            m_PhotonView.RPC("AI_SpawnerFightStarted", PhotonTargets.All, true);

        }
        else if (spawnerType == AI_SpawnerType.datasteal)
        {
            GameRoomManager.instance.WaveEnded();
            m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.nextpoint);
            if (d_waveChangingStarted != null)
            {
                d_waveChangingStarted.Invoke();
            }
            yield return new WaitForSeconds(waveDelay);
            m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.datacollected);
        }
        if (d_waveChanged != null)
        {
            d_waveChanged.Invoke();
        }
        currentSpawnGroup++;
    }
    /// <summary>
    /// Owner-side spawn loop, ticking every tenth of a second. Each pass checks for the end of all
    /// quotas, handles wave changes, gathers candidate points and activates at most one pooled NPC
    /// per entry. On peers that do not own the view it idles, but it starts working if ownership
    /// arrives.
    /// </summary>
    IEnumerator Spawn()
    {
        // These locals live for the whole loop, so their values carry over between passes.
        bool allDead = false;
        bool allWaveSpawned = false;
        float percentBase = 0;
        float percent = 0;
        bool someoneIsAliveWithSameGroup = false;
        bool oktoSpawn = false;
        bool oktousePoint = false;
        int idInPool = 0;
        float howOftenResearchForPoints = 2;
        float lastPointsResearchTime = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (m_PhotonView.isMine)
            {
                // A locked spawner still runs while a one-wave unlock is pending.
                if (!spawnLocked || waveSpawnUnlockedForOneWave)
                {
                    // Trigger spawners wait until triggerHappened; other spawners pass at once.
                    if (triggerHappened || !startSpawnOnTrigger)
                    {
                        if (initialRespawnDelay > 0)
                        {
                            yield return new WaitForSeconds(initialRespawnDelay);
                            initialRespawnDelay = 0;
                        }
                        // Nothing counts as alive if no pooled NPC is active with health above
                        // zero and none is reserved. Reserved members, those with spawnLocked, are
                        // still between selection and SpawnedSetup.
                        allDead = true;
                        for (int i = 0; i < spawnedNPC.Length; i++)
                        {
                            foreach (var poolNPC in spawnedNPC[i].poolSpawned)
                            {
                                if (poolNPC != null)
                                {
                                    if ((poolNPC.gameObject.activeInHierarchy && poolNPC.enemyStats.health > 0) || poolNPC.spawnLocked)
                                    {
                                        allDead = false;
                                        break;
                                    }
                                }
                            }
                        }

                        // Quota used up and nobody left. Survival and datasteal restart from group
                        // 0 with the saved, unscaled quotas. A waves spawner opens the tile doors,
                        // locks itself and calls StopAllCoroutines, which also ends this loop,
                        // StatesUpdateRare and any SpawnEnemy still waiting.
                        if (countToDespawn == 0 && allDead)
                        {
                            if (spawnerType == AI_SpawnerType.survival || spawnerType == AI_SpawnerType.datasteal)
                            {
                                currentSpawnGroup = 0;
                                foreach (var item in spawnedNPC)
                                {
                                    item.countToKill = item.countToKillSaved;
                                    countToDespawn += item.countToKill;
                                }
                            }
                            else
                            {
                                if (levelGenerator)
                                {
                                    levelGenerator.OpenDoorsOnTile(levelTile, true);
                                }
                                spawnLocked = true;
                                StopAllCoroutines();
                            }
                        }
                        else
                        {
                            CheckIfSomeEnemyIsFarAwayFromPlayer();
                            if (this.spawnerType == AI_SpawnerType.waves || this.spawnerType == AI_SpawnerType.survival || this.spawnerType == AI_SpawnerType.datasteal)
                            {


                                // During a one-wave unlock the wave is complete once each
                                // current-group entry with quota left has count at least
                                // RoundToInt(countMax / 100 * percent). With countMax 6 and 50
                                // percent, the threshold is 3.
                                if (waveSpawnUnlockedForOneWave)
                                {
                                    allWaveSpawned = true;
                                    percentBase = 100 - spawnPercentPerPlayer * 3;
                                    if (percentBase < 0)
                                    {
                                        percentBase = 0;
                                    }
                                    percent = percentBase + playersCount * spawnPercentPerPlayer;
                                    if (percent > 100)
                                    {
                                        percent = 100;
                                    }
                                    else if (percent <= 0)
                                    {
                                        percent = 1;
                                    }
                                    for (int i = 0; i < spawnedNPC.Length; i++)
                                    {
                                        if (spawnedNPC[i].spawnGroup == currentSpawnGroup)
                                        {
                                            if (spawnedNPC[i].countToKill > 0)
                                            {
                                                if (spawnedNPC[i].count < Mathf.RoundToInt(spawnedNPC[i].countMax / 100f * percent))
                                                {
                                                    allWaveSpawned = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (allWaveSpawned )
                                    {
                                        // Clearing the flag makes a locked spawner stop after this
                                        // wave.
                                        waveSpawnUnlockedForOneWave = false;
                                        if (ignoreFightStartsOnEnemyDamage)
                                        {
                                            if (isFightStarted && spawnLocked)
                                            {
                                                isFightStarted = false;
                                            }
                                        }
                                    }
                                }
                                // Automatic wave change: the group is over when no entry of
                                // currentSpawnGroup has quota left. A group number that no entry
                                // uses also counts as over.
                                if (!manualWaveChanger)
                                {
                                    someoneIsAliveWithSameGroup = false;
                                    for (int i = 0; i < spawnedNPC.Length; i++)
                                    {
                                        if (spawnedNPC[i].spawnGroup == currentSpawnGroup)
                                        {
                                            if (spawnedNPC[i].countToKill > 0)
                                            {
                                                someoneIsAliveWithSameGroup = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (!someoneIsAliveWithSameGroup && !manualWaveChanger)
                                {
                                    waveChanged = true;
                                    // Waves and datasteal show kill-all, wait waveDelay inside
                                    // this loop, so no spawning happens meanwhile, then show
                                    // next-level. Survival advances without messages or delay.
                                    if (this.spawnerType == AI_SpawnerType.waves || this.spawnerType == AI_SpawnerType.datasteal)
                                    {
                                        GameRoomManager.instance.WaveEnded();

                                        m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.killall);
                                        if (d_waveChangingStarted != null)
                                        {
                                            d_waveChangingStarted.Invoke();
                                        }
                                        yield return new WaitForSeconds(waveDelay);
                                        m_PhotonView.RPC("AI_SpawnerShowUIMessage", PhotonTargets.All, (int)GameRoomManager.UIMessageType.nextlevel);

                                    }

                                    if (d_waveChanged != null)
                                    {
                                       

                                        d_waveChanged.Invoke();
                                    }
                                    currentSpawnGroup++;
                                }
                            }
                            
                            

                            // Once the quota is used up, prewarm pacing ends, so later spawns wait
                            // respawnDelay again.
                            if (countToDespawn <= 0)
                            {
                                prewarmSpawnStarted = false;
                            }
                            if (countToDespawn > 0)
                            {
                                oktoSpawn = false;
                                // The list is new and empty here, so the test below passes on
                                // every pass and points are searched each time.
                                List<AI_SpawnPoint> pointsNearPlayers = new List<AI_SpawnPoint>();

                                if (pointsNearPlayers == null || pointsNearPlayers.Count == 0 || Time.time - lastPointsResearchTime < howOftenResearchForPoints)
                                {
                                    // Trigger spawners take points within the distance band from
                                    // their own list. If none qualify they fall back to the whole
                                    // list, taking the room's list when their own is empty, and
                                    // they may spawn regardless of player distance.
                                    if (startSpawnOnTrigger)
                                    {
                                        //FindPointAwayFromPlayers
                                        pointsNearPlayers = FindPointsAwayFromPlayers(aiSpawnPoints);
                                        if (pointsNearPlayers.Count == 0)
                                        {
                                            if (aiSpawnPoints.Count == 0)
                                            {
                                                aiSpawnPoints = GameRoomManager.instance.aiSpawnPoints;
                                            }
                                            pointsNearPlayers = aiSpawnPoints;
                                        }

                                        oktoSpawn = true;
                                    }
                                    else
                                    {

                                        if (startSpawnIfEnemyAround)
                                        {
                                            // The check is against the spawner's own position, not
                                            // against the spawn points.
                                            for (int i = 0; i < GameRoomManager.instance.playersList.Count; i++)
                                            {
                                                if (Vector3.Distance(GameRoomManager.instance.playersList[i].transform.position, this.transform.position) < maxDistanceToPlayers)
                                                {
                                                    oktoSpawn = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // oktoSpawn becomes true only on the trigger path or when
                                        // startSpawnIfEnemyAround found a player nearby, so only
                                        // then can the spawn step below run.
                                        if (!startSpawnIfEnemyAround || oktoSpawn)
                                        {
                                            // The first time the list is empty, it is filled from
                                            // the level tile's spawn point children; the array
                                            // only supplies the child count. A child without
                                            // AI_SpawnPoint adds null, which the loop below skips.
                                            if (levelTile && levelTile.aiSpawnPointsTransform && aiSpawnPoints.Count == 0)
                                            {
                                                Transform[] aiSpawnPointsTransform = new Transform[levelTile.aiSpawnPointsTransform.childCount];
                                                for (int i = 0; i < aiSpawnPointsTransform.Length; i++)
                                                {
                                                    aiSpawnPoints.Add(levelTile.aiSpawnPointsTransform.GetChild(i).GetComponent<AI_SpawnPoint>());
                                                }
                                            }
                                            else if (aiSpawnPoints.Count == 0)
                                            {
                                                // The assignment shares the room manager's list
                                                // object rather than copying it.
                                                aiSpawnPoints = GameRoomManager.instance.aiSpawnPoints;
                                            }
                                            oktousePoint = false;
                                            // Near points are the active ones within
                                            // maxDistanceToPlayers of at least one player.
                                            foreach (var spawnPoint in aiSpawnPoints)
                                            {
                                                oktousePoint = false;
                                                if (spawnPoint != null)
                                                {
                                                    if (spawnPoint.gameObject)
                                                    {
                                                        if (spawnPoint.gameObject.activeInHierarchy)
                                                        {
                                                            for (int i = 0; i < GameRoomManager.instance.playersList.Count; i++)
                                                            {
                                                                if (Vector3.Distance(GameRoomManager.instance.playersList[i].transform.position, spawnPoint.transform.position) < maxDistanceToPlayers)
                                                                {
                                                                    oktousePoint = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (oktousePoint)
                                                            {
                                                                pointsNearPlayers.Add(spawnPoint);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            List<AI_SpawnPoint> pointsAwayFromPlayers;
                                            // Prefers points that also keep minDistanceToPlayers;
                                            // if none do, the near points are used even if they
                                            // are close to a player.
                                            pointsAwayFromPlayers = FindPointsAwayFromPlayers(pointsNearPlayers);
                                            if (pointsAwayFromPlayers.Count > 0)
                                            {
                                                pointsNearPlayers = pointsAwayFromPlayers;
                                            }
                                        }
                                        if (pointsNearPlayers.Count > 0)
                                        {
                                            lastPointsResearchTime = Time.time;
                                        }
                                    }
                                }
                                if (oktoSpawn && pointsNearPlayers.Count > 0)
                                {
                                    // The first spawning pass closes the tile's doors once.
                                    if (levelTile)
                                    {
                                        if (levelGenerator)
                                        {
                                            if (!spawnStarted)
                                            {
                                                //Close door on start of spawn
                                                levelGenerator.CloseDoorsOnTile(levelTile);
                                               
                                                spawnStarted = true;
                                            }
                                        }
                                    }
                                    
                                    for (int i = 0; i < spawnedNPC.Length; i++)
                                    {
                                        // Example: countMax 5, spawnPercentPerPlayer 33 and one
                                        // player give 34 percent, so 1.7 rounds to 2 at once; a
                                        // result of zero is raised to 1.
                                        int countMaxLocal = spawnedNPC[i].countMax;
                                        percentBase = 100 - spawnPercentPerPlayer * 3;
                                        if (percentBase < 0)
                                        {
                                            percentBase = 0;
                                        }
                                        percent = percentBase + playersCount * spawnPercentPerPlayer;
                                        if (percent > 100)
                                        {
                                            percent = 100;
                                        }
                                        else if (percent <= 0)
                                        {
                                            percent = 1;
                                        }
                                        countMaxLocal = Mathf.RoundToInt((countMaxLocal / 100f) * percent);
                                        if (countMaxLocal <= 0)
                                        {
                                            countMaxLocal = 1;
                                        }
                                        // Survival ignores spawn groups; the branch below also
                                        // requires the entry's spawnGroup to equal
                                        // currentSpawnGroup.
                                        if (this.spawnerType == AI_SpawnerType.survival)
                                        {
                                            if (spawnedNPC[i].countToKill > 0)
                                            {
                                                // At most one NPC per entry per pass, and only while
                                                // the entry's count is below both the scaled cap and
                                                // the remaining quota. count already includes NPCs
                                                // still being placed by SpawnEnemy.
                                                if (spawnedNPC[i].count < (countMaxLocal) && spawnedNPC[i].count < spawnedNPC[i].countToKill)
                                                {
                                                    AI_StateController new_spawned = null;
                                                    idInPool = 0;
                                                    // Takes the first inactive, unreserved member and
                                                    // reserves it with spawnLocked, so the next pass
                                                    // does not pick it while SpawnEnemy is still
                                                    // waiting.
                                                    for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
                                                    {
                                                        if (!spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy)
                                                        {
                                                            if (!spawnedNPC[i].poolSpawned[j].spawnLocked)
                                                            {
                                                                new_spawned = spawnedNPC[i].poolSpawned[j];
                                                                new_spawned.spawnLocked = true;
                                                                idInPool = j;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // If no member is free, count stays unchanged, but
                                                    // the delay below still applies.
                                                    if (new_spawned != null)
                                                    {
                                                        spawnedNPC[i].count++;
                                                        StartCoroutine(SpawnEnemy(new_spawned, pointsNearPlayers, i, idInPool));
                                                    }
                                                    if (!prewarmSpawnStarted)
                                                    {
                                                        yield return new WaitForSeconds(respawnDelay);
                                                    }
                                                }
                                            }
                                        }
                                        else if (this.spawnerType == AI_SpawnerType.waves || this.spawnerType == AI_SpawnerType.survival || this.spawnerType == AI_SpawnerType.datasteal)
                                        {

                                            if (spawnedNPC[i].countToKill > 0)
                                            {
                                                if (spawnedNPC[i].count < (countMaxLocal) && spawnedNPC[i].count < spawnedNPC[i].countToKill && spawnedNPC[i].spawnGroup == currentSpawnGroup)
                                                {
                                                    AI_StateController new_spawned = null;
                                                    idInPool = 0;
                                                    for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
                                                    {
                                                        if (!spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy)
                                                        {
                                                            if (!spawnedNPC[i].poolSpawned[j].spawnLocked)
                                                            {
                                                                new_spawned = spawnedNPC[i].poolSpawned[j];
                                                                new_spawned.spawnLocked = true;
                                                                idInPool = j;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (new_spawned != null)
                                                    {
                                                        spawnedNPC[i].count++;
                                                        StartCoroutine(SpawnEnemy(new_spawned, pointsNearPlayers, i, idInPool));
                                                    }
                                                    if (!prewarmSpawnStarted)
                                                    {
                                                        yield return new WaitForSeconds(respawnDelay);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // After each spawn pass, peers receive a full sync of every
                                    // live NPC.
                                    CollectAndSendClientsFullData(false, false);
                                }
                                yield return new WaitForSeconds(respawnWaveDelay);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Places a reserved pooled NPC after waiting one frame, then activates it through
    /// SpawnedSetup. k is the entry index and idInPool the pool index. The point comes from the
    /// entry's preferred index, a random candidate, or the next candidate in static order.
    /// </summary>
    public IEnumerator SpawnEnemy(AI_StateController new_spawned, List<AI_SpawnPoint> pointsNearPlayers, int k, int idInPool)
    {
        yield return null;
        if (new_spawned != null)
        {
            new_spawned.spawnLocked = true;
            AI_SpawnPoint choosenSpawnPoint = null;

            // Point by ID
            if (spawnedNPC[k].preferredSpawnPoint > -1 && aiSpawnPoints != null && aiSpawnPoints.Count > spawnedNPC[k].preferredSpawnPoint)
            {
                choosenSpawnPoint = aiSpawnPoints[spawnedNPC[k].preferredSpawnPoint];
                if (!choosenSpawnPoint.gameObject.activeInHierarchy)
                {
                    choosenSpawnPoint = FindFarestPointFromAvailable(aiSpawnPoints);
                }
                // Here the wait happens before the point's animation is triggered, and the NPC is
                // then placed exactly on the point.
                if (!choosenSpawnPoint.IsSpawnANimationObjectPlayed())
                {
                    yield return new WaitForSeconds(choosenSpawnPoint.spawnAnimationLength);
                }
                choosenSpawnPoint.SpawnAnimation();
                // Peers play the same point animation, found by its index in the room manager's
                // list.
                SpawnPointAnimationSync(choosenSpawnPoint);

                if (choosenSpawnPoint.hideGraphicObjectAtSpawn)
                {
                    new_spawned.HideGraphicObject(false);
                }
                if (choosenSpawnPoint.spawnInJumpState)
                {
                    if (new_spawned.jumpInState)
                    {
                        new_spawned.currentState = new_spawned.jumpInState;
                    }
                }

                new_spawned.transform.rotation = choosenSpawnPoint.transform.rotation;

                new_spawned.transform.position = choosenSpawnPoint.transform.position;
            }
            else
            {

                if (!staticPlacesForSpawn)
                {
                    if (pointsNearPlayers != null && pointsNearPlayers.Count > 0)
                    {
                        // Random.Range with integers excludes the upper bound, so any candidate
                        // index from 0 to Count - 1 can be drawn.
                        choosenSpawnPoint = pointsNearPlayers[UnityEngine.Random.Range(0, pointsNearPlayers.Count)];
                    }
                    else
                    {
                        choosenSpawnPoint = FindFarestPointFromAvailable(aiSpawnPoints);
                    }
                    if (!choosenSpawnPoint.gameObject.activeInHierarchy)
                    {
                        choosenSpawnPoint = FindFarestPointFromAvailable(aiSpawnPoints);
                    }
                    choosenSpawnPoint.SpawnAnimation();
                    SpawnPointAnimationSync(choosenSpawnPoint);

                    if (choosenSpawnPoint.hideGraphicObjectAtSpawn)
                    {
                        new_spawned.HideGraphicObject(false);
                    }
                    if (choosenSpawnPoint.spawnInJumpState)
                    {
                        if (new_spawned.jumpInState)
                        {
                            new_spawned.currentState = new_spawned.jumpInState;
                        }
                    }
                    // In this branch the animation starts first, and the NPC is placed after it
                    // has run.
                    if (!choosenSpawnPoint.IsSpawnANimationObjectPlayed())
                    {
                        yield return new WaitForSeconds(choosenSpawnPoint.spawnAnimationLength);
                    }
                    new_spawned.transform.rotation = choosenSpawnPoint.transform.rotation;
                    if (!choosenSpawnPoint.spawnAnimatorObject)
                    {
                        // Offsets the point independently along x and z by up to
                        // randomDistanceRange, so the NPC lands in a square around the point with
                        // unchanged height; a range of 2 moves it up to 2 units on each axis.
                        new_spawned.transform.position = choosenSpawnPoint.transform.position + Vector3.left * UnityEngine.Random.Range(-choosenSpawnPoint.randomDistanceRange, choosenSpawnPoint.randomDistanceRange) + Vector3.forward * UnityEngine.Random.Range(-choosenSpawnPoint.randomDistanceRange, choosenSpawnPoint.randomDistanceRange);
                    }
                    else
                    {
                        // With an animator object, the NPC appears exactly where that object is.
                        new_spawned.transform.position = choosenSpawnPoint.spawnAnimatorObject.transform.position;

                    }
                }
                else
                {
                    // The points may be fewer now than when the index was saved: the last one is taken.
                    staticPlaceToSpawnNext = Mathf.Min(staticPlaceToSpawnNext, pointsNearPlayers.Count - 1);
                    if (pointsNearPlayers.Count > staticPlaceToSpawnNext)
                    {
                        choosenSpawnPoint = pointsNearPlayers[staticPlaceToSpawnNext];
                        if (!choosenSpawnPoint.gameObject.activeInHierarchy)
                        {
                            choosenSpawnPoint = FindFarestPointFromAvailable(aiSpawnPoints);
                        }
                        choosenSpawnPoint.SpawnAnimation();
                        SpawnPointAnimationSync(choosenSpawnPoint);
                        if (choosenSpawnPoint.hideGraphicObjectAtSpawn)
                        {
                            new_spawned.HideGraphicObject(false);
                        }

                        if (!choosenSpawnPoint.IsSpawnANimationObjectPlayed())
                        {
                            yield return new WaitForSeconds(choosenSpawnPoint.spawnAnimationLength);
                        }
                        new_spawned.transform.rotation = choosenSpawnPoint.transform.rotation;

                        if (!choosenSpawnPoint.spawnAnimatorObject)
                        {
                            new_spawned.transform.position = choosenSpawnPoint.transform.position + Vector3.left * UnityEngine.Random.Range(-choosenSpawnPoint.randomDistanceRange, choosenSpawnPoint.randomDistanceRange) + Vector3.forward * UnityEngine.Random.Range(-choosenSpawnPoint.randomDistanceRange, choosenSpawnPoint.randomDistanceRange);
                        }
                        else
                        {
                            new_spawned.transform.position = choosenSpawnPoint.spawnAnimatorObject.transform.position;
                        }
                        // With three candidates, successive spawns use points 0, 1, 2, 2, 2.
                        if (staticPlaceToSpawnNext + 1 < pointsNearPlayers.Count)
                        {
                            staticPlaceToSpawnNext++;
                        }
                    }
                }

            }
            // Without a point, the NPC is not set up and the message is only logged.
            if (!choosenSpawnPoint)
            {
                Debug.Log("There is no Spawn Point To Spawn this");
            }
            else
            {
                bool isSpawned = SpawnedSetup(new_spawned, choosenSpawnPoint, k, idInPool);
            }
        }
    }
    public void CheckIfSomeEnemyIsFarAwayFromPlayer()
    {
    }
    /// <summary>
    /// Returns false as soon as any player is closer than despawnDistanceToPlayers, and true when
    /// all are farther or there are no players.
    /// </summary>
    public bool CheckIfEnemyIsFarAwayFromPlayer(AI_StateController controller)
    {
        for (int i = 0; i < GameRoomManager.instance.playersList.Count; i++)
        {
            if (despawnDistanceToPlayers > Vector3.Distance(GameRoomManager.instance.playersList[i].transform.position, controller.transform.position))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Activates a placed NPC on the owner. It restores full health and shields, enables it,
    /// reinitialises it, turns its agent on and sets its alarm and start state. It then gives it
    /// waypoints and cover points and tells the other peers where it appeared. The result is true
    /// on every path that returns.
    /// </summary>
    public bool SpawnedSetup(AI_StateController new_spawned, AI_SpawnPoint choosenSpawnPoint, int k, int idInPool)
    {
        bool result = false;
        new_spawned.livingForm.health = new_spawned.livingForm.healthMax;
        new_spawned.livingForm.shields = new_spawned.livingForm.shieldsMax;


        new_spawned.gameObject.SetActive(true);
        new_spawned.ReInit();
        new_spawned.navMeshAgent.enabled = true;
        new_spawned.alarmed = isFightStarted;
        // A jump-in point without a jumpInState on the NPC leaves currentState as it was, rather
        // than setting spawnState.
        if (choosenSpawnPoint.spawnInJumpState)
        {
            if (new_spawned.jumpInState)
            {
                new_spawned.currentState = new_spawned.jumpInState;
            }
        }
        else
        {
            new_spawned.currentState = new_spawned.spawnState;
        }

        if (GameRoomManager.instance)
        {
            if (isFightStarted)
            {
                GameRoomManager.RoomPlayer rplayer = null;
                // Up to 100 random draws from the room's players look for one with a game object;
                // if every draw fails, no chase target is set.
                for (int attempt = 0; attempt < 100; attempt++)
                {
                    rplayer = GameRoomManager.instance.players[UnityEngine.Random.Range(0, GameRoomManager.instance.players.Count)];
                    if (rplayer != null)
                    {
                        if (rplayer.gameObject != null)
                        {
                            break;
                        }
                    }
                }
                if (rplayer != null)
                {
                    if (rplayer.gameObject != null)
                    {
                        new_spawned.chaseTarget = rplayer.gameObject.transform;
                    }
                }

            }
        }
        // Waypoints come from a WaypointsList on the spawn point when present, copied into a new
        // list; otherwise from the level tile's waypoint children that carry AI_NavigationPoint.
        WaypointsList wpList = null;
        if (choosenSpawnPoint)
        {
            wpList = choosenSpawnPoint.GetComponent<WaypointsList>();
        }
        if (wpList)
        {
            new_spawned.wayPointList = new List<AI_NavigationPoint>();
            foreach (AI_NavigationPoint wp in wpList.waypoints)
            {
                new_spawned.wayPointList.Add(wp);
            }

        }
        else
        {
            //OnTrigger Spawn Dont have this info, need to find this!
            if (levelTile)
            {
                if (levelTile.wayPointsTransform)
                {
                    new_spawned.wayPointList = new List<AI_NavigationPoint>();
                    Transform[] wpTransform = new Transform[levelTile.wayPointsTransform.childCount];
                    for (int j = 0; j < wpTransform.Length; j++)
                    {
                        wpTransform[j] = levelTile.wayPointsTransform.GetChild(j);
                        AI_NavigationPoint nav = wpTransform[j].GetComponent<AI_NavigationPoint>();
                        if (nav)
                        {
                            new_spawned.wayPointList.Add(nav);
                        }
                    }
                }
            }

        }
        if (levelTile)
        {

            //coverPointList
            if (levelTile.coverPointsTransform)
            {
                new_spawned.coverPointList = new List<AI_NavigationPoint>();
                Transform[] navTransform = new Transform[levelTile.coverPointsTransform.childCount];
                for (int j = 0; j < navTransform.Length; j++)
                {
                    navTransform[j] = levelTile.coverPointsTransform.GetChild(j);
                    AI_NavigationPoint nav = navTransform[j].GetComponent<AI_NavigationPoint>();
                    if (nav)
                    {
                        new_spawned.coverPointList.Add(nav);
                    }
                }

                //coverPointList along  the walks
                if (levelTile.destructableObjectsTransform)
                {
                    new_spawned.coverPointList = new List<AI_NavigationPoint>();
                    navTransform = new Transform[levelTile.destructableObjectsTransform.childCount];
                    for (int j = 0; j < navTransform.Length; j++)
                    {
                        navTransform[j] = levelTile.destructableObjectsTransform.GetChild(j);
                        AI_NavigationPoint nav = navTransform[j].GetComponent<AI_NavigationPoint>();
                        if (nav)
                        {
                            if (nav.gameObject.activeInHierarchy)
                            {
                                new_spawned.coverPointList.Add(nav);
                            }
                        }
                        Transform[] navTransformInside = new Transform[navTransform[j].childCount];
                        for (int n = 0; n < navTransformInside.Length; n++)
                        {
                            navTransformInside[n] = navTransform[j].GetChild(n);
                            nav = navTransformInside[n].GetComponent<AI_NavigationPoint>();
                            if (nav)
                            {
                                if (nav.gameObject.activeInHierarchy)
                                {
                                    new_spawned.coverPointList.Add(nav);
                                }
                            }
                        }
                    }
                }
            }
        }

        result = true;

        // Other peers activate the same pool member at this position with its agent disabled; they
        // identify it by entry and pool index.
        m_PhotonView.RPC("AI_SpawnerSyncSpawn_RPC", PhotonTargets.Others, k, idInPool, new_spawned.transform.position);
        return result;
    }
    /// <summary>
    /// Owner-only snapshot of every active live NPC in parallel arrays, one slot per NPC. arrayIDs
    /// holds each NPC's flat index over all pools in order, which receivers match against their own
    /// walk. shortsync sends positions and rotations only. The default message adds state data and
    /// PhotonNetwork.time for latency, and activeStatesNeeded adds active flags for the initial
    /// snapshot.
    /// </summary>
    void CollectAndSendClientsFullData(bool activeStatesNeeded, bool shortsync = false)
    {
        if (!m_PhotonView.isMine)
        {
            return;
        }
        //First Step: Collect for messaging
        int activeCount = CountNPCAlive();


        Vector3[] positionArray = new Vector3[activeCount];
        Quaternion[] rotationArray = new Quaternion[activeCount];
        bool[] activeStatesArray = new bool[activeCount];
        int[] chaseTargetIdsArray = new int[activeCount];
        int[] coverPointIdsArray = new int[activeCount];
        Vector3[] movePointsArray = new Vector3[activeCount];
        int[] movestatesIDArray = new int[activeCount];
        float[] healthArray = new float[activeCount];
        float[] shieldsArray = new float[activeCount];
        bool[] stealthStateArray = new bool[activeCount];
        Vector3[] desiredVelocityArray = new Vector3[activeCount];
        Vector3[] navigationTargetArray = new Vector3[activeCount];
        short[] speedMultiplierArray = new short[activeCount];
        byte[] statusEffectsArray = new byte[activeCount];
        byte[] arrayIDs = new byte[activeCount];
        int cnt = 0;
        // Counts every pool member, active or not, so the flat index of a member is the same on
        // all peers whatever their activity. The byte cast keeps only the low eight bits, so the
        // scheme tells apart at most 256 pooled NPCs.
        int done = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            int count = spawnedNPC[i].poolSpawned.Count;
            for (int j = 0; j < count; j++)
            {
                done++;
                if (spawnedNPC[i].poolSpawned[j] != null)
                {
                    if (spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy && spawnedNPC[i].poolSpawned[j].enemyStats.health > 0)
                    {
                        positionArray[cnt] = spawnedNPC[i].poolSpawned[j].transform.position;
                        rotationArray[cnt] = spawnedNPC[i].poolSpawned[j].transform.rotation;
                        activeStatesArray[cnt] = spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy;
                        if (spawnedNPC[i].poolSpawned[j].chaseTarget)
                        {
                            PhotonView enemy = spawnedNPC[i].poolSpawned[j].chaseTarget.GetComponent<PhotonView>();
                            if (enemy)
                            {
                                chaseTargetIdsArray[cnt] = enemy.viewID;
                            }
                            else
                            {
                                // -1 marks no target; receivers act only on ids above zero.
                                chaseTargetIdsArray[cnt] = -1;
                            }
                        }
                        else
                        {
                            chaseTargetIdsArray[cnt] = -1;
                        }
                        if (spawnedNPC[i].poolSpawned[j].coverTarget)
                        {
                            PhotonView cover = spawnedNPC[i].poolSpawned[j].coverTarget.GetComponent<PhotonView>();
                            if (cover)
                            {
                                coverPointIdsArray[cnt] = cover.viewID;
                            }
                            else
                            {
                                coverPointIdsArray[cnt] = -1;
                            }
                        }
                        else
                        {
                            coverPointIdsArray[cnt] = -1;
                        }
                        movePointsArray[cnt] = spawnedNPC[i].poolSpawned[j].movePoint;

                        movestatesIDArray[cnt] = AI_StatesDataBase.instance.GetState(spawnedNPC[i].poolSpawned[j].currentState);
                        // Health and shields go out as fractions of their maximums: 30 of 120 is
                        // sent as 0.25, and receivers multiply by their own maximum.
                        healthArray[cnt] = spawnedNPC[i].poolSpawned[j].livingForm.health / spawnedNPC[i].poolSpawned[j].livingForm.healthMax;
                        shieldsArray[cnt] = spawnedNPC[i].poolSpawned[j].livingForm.shields / spawnedNPC[i].poolSpawned[j].livingForm.shieldsMax;
                        stealthStateArray[cnt] = spawnedNPC[i].poolSpawned[j].stealthIsActive;
                        desiredVelocityArray[cnt] = spawnedNPC[i].poolSpawned[j].navMeshAgent.velocity;
                        navigationTargetArray[cnt] = spawnedNPC[i].poolSpawned[j].navMeshAgent.steeringTarget;
                        // Sent as hundredths in a short: 1.25 becomes 125 and receivers divide by
                        // 100; the cast truncates, so 1.257 also becomes 125.
                        speedMultiplierArray[cnt] = (short)(spawnedNPC[i].poolSpawned[j].speedMultiplier * 100);
                        if (spawnedNPC[i].poolSpawned[j].statusEffectsVisual)
                        {
                            statusEffectsArray[cnt] = (byte)spawnedNPC[i].poolSpawned[j].statusEffectsVisual.GetStatusInt();
                        }
                        else
                        {
                            statusEffectsArray[cnt] = 0;
                        }
                        arrayIDs[cnt] = (byte)done;
                        cnt++;
                    }
                }
            }
        }

        //Second Step: Create messaging
        if (shortsync)
        {
            m_PhotonView.RPC("AI_SpawnerSyncFullData_Shorter_RPC", PhotonTargets.Others,
             positionArray, rotationArray, 
             arrayIDs
         );
        }
        else if (!activeStatesNeeded)
        {
            m_PhotonView.RPC("AI_SpawnerSyncFullData_RPC", PhotonTargets.Others,
                positionArray, rotationArray,
             chaseTargetIdsArray, coverPointIdsArray, movePointsArray, movestatesIDArray, healthArray, shieldsArray, stealthStateArray, desiredVelocityArray, navigationTargetArray, speedMultiplierArray, statusEffectsArray,
             arrayIDs, PhotonNetwork.time);
        }
        else
        {
            m_PhotonView.RPC("AI_SpawnerSyncFullDataInitial_RPC", PhotonTargets.Others,
                positionArray, rotationArray,
                 activeStatesArray, chaseTargetIdsArray, coverPointIdsArray, movePointsArray, movestatesIDArray, healthArray, shieldsArray, stealthStateArray, desiredVelocityArray, navigationTargetArray, speedMultiplierArray, statusEffectsArray,
                 arrayIDs);
        }
    }
    /// <summary>
    /// Non-owner counterpart of the full sync. It sends this peer's health and shield fractions and
    /// status effects for its live NPCs to the master client, with the same flat-index ids, and
    /// clears the change flag.
    /// </summary>
    void CollectAndSendServerHealthData()
    {
        if (m_PhotonView.isMine)
        {
            return;
        }
        else
        {
            healthIsChangedSomewhere = false;
        }
        //First Step: Collect for messaging
       
        int activeCount = CountNPCAlive();


        float[] healthArray = new float[activeCount];
        float[] shieldsArray = new float[activeCount];
        byte[] statusEffectsArray = new byte[activeCount];
        byte[] arrayIDs = new byte[activeCount];
        int cnt = 0;
        int done = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            int count = spawnedNPC[i].poolSpawned.Count;
            for (int j = 0; j < count; j++)
            {
                done++;
                if (spawnedNPC[i].poolSpawned[j] != null)
                {
                    if (spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy && spawnedNPC[i].poolSpawned[j].enemyStats.health > 0)
                    {
                        
                        healthArray[cnt] = spawnedNPC[i].poolSpawned[j].livingForm.health / spawnedNPC[i].poolSpawned[j].livingForm.healthMax;
                        shieldsArray[cnt] = spawnedNPC[i].poolSpawned[j].livingForm.shields / spawnedNPC[i].poolSpawned[j].livingForm.shieldsMax;
                        
                        if (spawnedNPC[i].poolSpawned[j].statusEffectsVisual)
                        {
                            statusEffectsArray[cnt] = (byte)spawnedNPC[i].poolSpawned[j].statusEffectsVisual.GetStatusInt();
                        }
                        else
                        {
                            statusEffectsArray[cnt] = 0;
                        }
                        arrayIDs[cnt] = (byte)done;
                        cnt++;
                    }
                }
            }
        }

        //Second Step: Create messaging
        m_PhotonView.RPC("AI_SpawnerSyncHealthOnly_RPC", PhotonTargets.MasterClient,
             healthArray, shieldsArray, statusEffectsArray,
             arrayIDs); 
    }
    /// <summary>
    /// Owner-only state sync with one slot for every pool member, inactive ones included, and no
    /// ids. The receiver walks the pools in the same order with a running counter, so both sides
    /// must have the same pool sizes.
    /// </summary>
    void CollectAndSendClientsStateData()
    {
        if (!m_PhotonView.isMine)
        {
            return;
        }
        int[] chaseTargetIdsArray = new int[spawnedCount];
        int[] coverPointIdsArray = new int[spawnedCount];
        Vector3[] movePointsArray = new Vector3[spawnedCount];
        int[] movestatesIDArray = new int[spawnedCount];
        bool[] stealthStateArray = new bool[spawnedCount];
        Vector3[] navigationTargetArray = new Vector3[spawnedCount];
        int cnt = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                if (spawnedNPC[i].poolSpawned[j].chaseTarget)
                {
                    PhotonView enemy = spawnedNPC[i].poolSpawned[j].chaseTarget.GetComponent<PhotonView>();
                    if (enemy)
                    {
                        chaseTargetIdsArray[cnt] = enemy.viewID;
                    }
                    else
                    {
                        chaseTargetIdsArray[cnt] = -1;
                    }
                }
                else
                {
                    chaseTargetIdsArray[cnt] = -1;
                }
                if (spawnedNPC[i].poolSpawned[j].coverTarget)
                {
                    PhotonView cover = spawnedNPC[i].poolSpawned[j].coverTarget.GetComponent<PhotonView>();
                    if (cover)
                    {
                        coverPointIdsArray[cnt] = cover.viewID;
                    }
                    else
                    {
                        coverPointIdsArray[cnt] = -1;
                    }
                }
                else
                {
                    coverPointIdsArray[cnt] = -1;
                }
                movePointsArray[cnt] = spawnedNPC[i].poolSpawned[j].movePoint;

                movestatesIDArray[cnt] = AI_StatesDataBase.instance.GetState(spawnedNPC[i].poolSpawned[j].currentState);
                stealthStateArray[cnt] = spawnedNPC[i].poolSpawned[j].stealthIsActive;
                navigationTargetArray[cnt] = spawnedNPC[i].poolSpawned[j].navMeshAgent.steeringTarget;
                cnt++;
            }
        }

        //Second Step: Create messaging

        m_PhotonView.RPC("AI_SpawnerSyncStateData_RPC", PhotonTargets.Others, chaseTargetIdsArray, coverPointIdsArray, movePointsArray,movestatesIDArray,stealthStateArray,navigationTargetArray);
    }
    /// <summary>
    /// Sends one member's state to the other peers, identified by entry and pool index. The break
    /// leaves only the inner loop.
    /// </summary>
    public void SyncOneStateData(AI_StateController controller)
    {
        if (!m_PhotonView.isMine)
        {
            return;
        }
        int cnt = 0;


        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                if (controller == spawnedNPC[i].poolSpawned[j])
                {
                    int chaseTargetIds = -1;
                    if (spawnedNPC[i].poolSpawned[j].chaseTarget)
                    {
                        PhotonView enemy = spawnedNPC[i].poolSpawned[j].chaseTarget.GetComponent<PhotonView>();
                        if (enemy)
                        {
                            chaseTargetIds = enemy.viewID;
                        }
                    }


                    int coverPointIds = -1;
                    if (spawnedNPC[i].poolSpawned[j].coverTarget)
                    {
                        PhotonView cover = spawnedNPC[i].poolSpawned[j].coverTarget.GetComponent<PhotonView>();
                        if (cover)
                        {
                            coverPointIds = cover.viewID;
                        }
                    }

                    m_PhotonView.RPC("AI_SpawnerSyncOneStateData_RPC", PhotonTargets.Others,
                           i, j,
                            spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy,
                            chaseTargetIds, coverPointIds,
                            spawnedNPC[i].poolSpawned[j].movePoint,
                            AI_StatesDataBase.instance.GetState(spawnedNPC[i].poolSpawned[j].currentState));

                    break;
                }
                
                cnt++;
            }
        }
    }
    /// <summary>
    /// Handles a pooled NPC's death. The owner records a kill in the room manager. The other peers
    /// are told through AI_SpawnerSyncDeath_RPC, which on the owner also lowers its counters when
    /// the death was detected elsewhere. The local counters drop by one, with countToDespawn kept
    /// at zero or above.
    /// </summary>
    public void Death(AI_StateController controller)
    {
        int cnt = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                if (controller == spawnedNPC[i].poolSpawned[j])
                {
                    if (m_PhotonView.isMine)
                    {
                        if (GameRoomManager.instance)
                        {
                            GameRoomManager.instance.SomeoneKilled();
                        }
                    }
                    m_PhotonView.RPC("AI_SpawnerSyncDeath_RPC", PhotonTargets.Others, i, j);
                    spawnedNPC[i].count--;
                    spawnedNPC[i].countToKill--;
                    if (countToDespawn > 0)
                    {
                        countToDespawn--;
                    }
                    break;
                }
                cnt++;
            }
        }
    }
    /// <summary>
    /// Forwards a status effect applied to one pooled NPC to the other peers;
    /// AI_SpawnerSyncEffects_RPC starts it only on the owner, so the owner's copy of the NPC
    /// carries the effect.
    /// </summary>
    public void ChangedEffects(AI_StateController controller,dalvinia.StatusEffectStats in_stats, dalvinia.LivingForm in_LivingForm)
    {
        int cnt = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                if (controller == spawnedNPC[i].poolSpawned[j])
                {
                    m_PhotonView.RPC("AI_SpawnerSyncEffects_RPC", PhotonTargets.Others, i, j,
                        (int)in_stats.effectType,
                     in_stats.duration,
                     in_stats.tickDuration,
                     in_stats.tickDamage,
                     in_stats.tickDamageBonusToShields,
                     in_stats.tickDamageBonusToHealth,
                     in_stats.initialDamage,
                     in_stats.additionalForce,
                     in_stats.radius
                     );
                    break;
                }
                cnt++;
            }
        }
    }
    /// <summary>
    /// Sum of the remaining kill quotas of all entries, as currently scaled and lowered by deaths.
    /// </summary>
    public int GetEnemiesNeededToKIll()
    {
        int neededKill = 0;
        foreach (AI_SpawnerItem item in spawnedNPC)
        {
            neededKill += item.countToKill;
        }
        return neededKill;
    }
    /// <summary>
    /// Works once per lifetime: it opens the trigger gate and switches Spawn to prewarm pacing,
    /// without respawnDelay, until the quota is used up.
    /// </summary>
    public void StartPrewarmSpawn()
    {
        if (!prewarmSpawnStartedOnce)
        {
            triggerHappened = true;
            prewarmSpawnStarted = true;
            prewarmSpawnStartedOnce = true;
        }

    }
    /// <summary>
    /// Unlike UnlockSpawn, it sets the fight flag but sends no fight-start RPC and does not mark
    /// the trigger as happened.
    /// </summary>
    public void Unlock()
    {
        isFightStarted = true;
        spawnLocked = false;
    }
    /// <summary>
    /// A true alarm sets isFightStarted and alerts active NPCs, optionally aiming them at player; a
    /// false alarm leaves the fight flag unchanged. Either way, one wave may spawn on a locked
    /// spawner.
    /// </summary>
    public void UnlockForOneWave(bool alarm, Transform player = null)
    {
        if (alarm)
        {
            isFightStarted = alarm;
        }
        if (alarm)
        {
            for (int i = 0; i < spawnedNPC.Length; i++)
            {
                for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
                {
                    if (spawnedNPC[i].poolSpawned[j].gameObject.activeInHierarchy)
                    {
                        spawnedNPC[i].poolSpawned[j].alarmed = true;
                        if (player)
                        {
                            spawnedNPC[i].poolSpawned[j].chaseTarget = player;
                        }

                    }
                }
            }
        }
        waveSpawnUnlockedForOneWave = true;
    }

    [PunRPC]
    public void AI_SpawnerInit_RPC()
    {
        // Only the owner answers, and the reply goes to every other peer, not just the one that
        // asked.
        if (!m_PhotonView || !m_PhotonView.isMine)
        {
            return;
        }
        CollectAndSendClientsFullData(true);
    }
    /// <summary>
    /// Applies the initial snapshot. The pools are walked in the sender's order with a flat
    /// counter, and each member is matched to its slot through arrayIDs. Members missing from the
    /// message are left as they are. Health and shields are set outright from the fractions, and
    /// rotation only changes when it differs by more than 15 degrees.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncFullDataInitial_RPC(Vector3[] positions, Quaternion[] rotations,
        bool[] activeStates, int[] chaseTargetIds, int[] coverPointIds, Vector3[] movePoints, int[] states, float[] health, float[] shields,
        bool[] stealthState, Vector3[] desiredVelocity, Vector3[] navigationTarget, short[] speedMultiplier, byte[] statusEffects,
        byte[] arrayIDs)
    {
        // photon view of spawner is object for horde, so this will find horde health, weather it is alive. Then we  generate new objects.

        int cnt = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                cnt++;
                int foundID = -1;
                for (int k = 0; k < arrayIDs.Length; k++)
                {
                    if (cnt == arrayIDs[k])
                    {
                        foundID = k;
                        break;
                    }
                }
                if (foundID == -1)
                {
                    continue;
                }

                spawnedNPC[i].poolSpawned[j].transform.position = positions[foundID];
                
                spawnedNPC[i].poolSpawned[j].livingForm.health = spawnedNPC[i].poolSpawned[j].livingForm.healthMax * health[foundID];
                spawnedNPC[i].poolSpawned[j].livingForm.shields = spawnedNPC[i].poolSpawned[j].livingForm.shieldsMax * shields[foundID];
                if (Quaternion.Angle(spawnedNPC[i].poolSpawned[j].transform.rotation, rotations[foundID]) > 15)
                {
                    spawnedNPC[i].poolSpawned[j].transform.rotation = rotations[foundID];
                }

                spawnedNPC[i].poolSpawned[j].gameObject.SetActive(activeStates[foundID]);
                // Ids of zero or below, including the -1 for none, leave the target unchanged;
                // others are looked up in the cache first, then through PhotonView.Find.
                if (chaseTargetIds[foundID] > 0)
                {
                    PhotonView enemy = FindCachedPhotonView(chaseTargetIds[foundID]);
                    if (enemy == null)
                    {
                        enemy = PhotonView.Find(chaseTargetIds[foundID]);
                        if (enemy)
                        {
                            cachedPhotonViews.Add(enemy);
                        }
                    }
                    if (enemy)
                    {
                        spawnedNPC[i].poolSpawned[j].chaseTarget = enemy.transform;
                    }
                }
                if (coverPointIds[foundID] > 0)
                {
                    PhotonView cover = FindCachedPhotonView(coverPointIds[foundID]);
                    if (cover == null)
                    {
                        cover = PhotonView.Find(coverPointIds[foundID]);
                        if (cover)
                        {
                            cachedPhotonViews.Add(cover);
                        }
                    }
                    if (cover)
                    {
                        spawnedNPC[i].poolSpawned[j].coverTarget = cover.GetComponent<AI_NavigationPoint>();
                    }
                }
                spawnedNPC[i].poolSpawned[j].movePoint = movePoints[foundID];
                if (AI_StatesDataBase.instance)
                {
                    // State data is applied only when the state database exists and the states
                    // array reaches this slot; a change of state stops the agent.
                    if (states.Length > foundID)
                    {
                        AI_State newState = AI_StatesDataBase.instance.GetState(states[foundID]);
                        if (newState != spawnedNPC[i].poolSpawned[j].currentState && newState != null)
                        {
                            spawnedNPC[i].poolSpawned[j].navMeshAgent.isStopped = true;
                        }
                        if (newState != null)
                        {
                            spawnedNPC[i].poolSpawned[j].currentState = newState;
                        }
                        if (spawnedNPC[i].poolSpawned[j].stealthIsActive != stealthState[foundID])
                        {
                            spawnedNPC[i].poolSpawned[j].Stealth(stealthState[foundID]);
                        }
                        spawnedNPC[i].poolSpawned[j].navigationTarget = navigationTarget[foundID];
                        spawnedNPC[i].poolSpawned[j].speedMultiplier = (float)speedMultiplier[foundID] / 100;
                        if (spawnedNPC[i].poolSpawned[j].statusEffectsVisual)
                        {
                            spawnedNPC[i].poolSpawned[j].statusEffectsVisual.SetStatusInt(statusEffects[foundID]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Checks indices that arrive from the network before they are used against spawnedNPC and its
    /// pools.
    /// </summary>
    private bool IsPoolIndexValid(int spawnedID, int poolID)
    {
        return spawnedNPC != null && spawnedID >= 0 && spawnedID < spawnedNPC.Length
            && spawnedNPC[spawnedID].poolSpawned != null
            && poolID >= 0 && poolID < spawnedNPC[spawnedID].poolSpawned.Count
            && spawnedNPC[spawnedID].poolSpawned[poolID] != null;
    }
    /// <summary>
    /// Linear search of the cache; returns null when the view id has not been resolved yet.
    /// </summary>
    PhotonView FindCachedPhotonView(int id)
    {
        foreach (var item in cachedPhotonViews)
        {
            if (item.viewID == id)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Applies the regular full sync. Members missing from the message are deactivated, so the
    /// message acts as the list of live NPCs. Each listed member is activated and moved with the
    /// measured latency, PhotonNetwork.time minus the send time. Nothing is applied while the state
    /// database is missing.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncFullData_RPC(Vector3[] positions, Quaternion[] rotations,
          int[] chaseTargetIds, int[] coverPointIds, Vector3[] movePoints, int[] states, float[] health, float[] shields,
          bool[] stealthState, Vector3[] desiredVelocity, Vector3[] navigationTarget, short[] speedMultiplier, byte[] statusEffects,
          byte[] arrayIDs, double time)
    {
        // photon view of spawner is object for horde, so this will find horde health, weather it is alive. Then we  generate new objects.

        int cnt = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                cnt++;
                if (!AI_StatesDataBase.instance)
                {
                    continue;
                }

                // Possible only first time when max count != wanted count
                int foundID = -1;
                for (int k = 0; k < arrayIDs.Length; k++)
                {
                    if (cnt == arrayIDs[k])
                    {
                        foundID = k;
                        break;
                    }
                }
                // Deactivates a member the owner no longer lists.
                if (foundID == -1)
                {
                    spawnedNPC[i].poolSpawned[j].gameObject.SetActive(false);
                    continue;
                }

                AI_State newState = AI_StatesDataBase.instance.GetState(states[foundID]);
                // An unknown state id skips this member for the whole message, so its position and
                // health are not updated either.
                if (newState == null)
                {
                    Debug.Log("No such stat in database:" + states[foundID]);
                    continue;
                }
                spawnedNPC[i].poolSpawned[j].gameObject.SetActive(true);
                // Counts as moving when the sent velocity exceeds 0.1 or the local copy is more
                // than half a unit off; a moving NPC gets its run speed, otherwise speed 0.
                if (desiredVelocity[foundID].magnitude > 0.1f || Vector3.Distance(spawnedNPC[i].poolSpawned[j].transform.position, positions[foundID]) > 0.5f)
                {
                    spawnedNPC[i].poolSpawned[j].navigationSpeed = spawnedNPC[i].poolSpawned[j].enemyStats.runSpeed;
                }
                else
                {
                    spawnedNPC[i].poolSpawned[j].navigationSpeed = 0f;
                }
                spawnedNPC[i].poolSpawned[j].SyncPositionFromNetwork(positions[foundID], rotations[foundID], desiredVelocity[foundID], PhotonNetwork.time - time);


                float newHealth = spawnedNPC[i].poolSpawned[j].livingForm.healthMax * health[foundID];
                float newShields = spawnedNPC[i].poolSpawned[j].livingForm.shieldsMax * shields[foundID];
                // Damage
                if (newHealth < spawnedNPC[i].poolSpawned[j].livingForm.health)
                {
                    spawnedNPC[i].poolSpawned[j].livingForm.health = newHealth;
                }
                if (newShields < spawnedNPC[i].poolSpawned[j].livingForm.shields)
                {
                    spawnedNPC[i].poolSpawned[j].livingForm.shields = newShields;
                }

                spawnedNPC[i].poolSpawned[j].HeathShieldUpdated();

                PhotonView enemy;
                if (chaseTargetIds[foundID] > 0)
                {
                    enemy = FindCachedPhotonView(chaseTargetIds[foundID]);
                    if (enemy == null)
                    {
                        enemy = PhotonView.Find(chaseTargetIds[foundID]);
                        if (enemy)
                        {
                            cachedPhotonViews.Add(enemy);
                        }
                    }
                    if (enemy)
                    {
                        spawnedNPC[i].poolSpawned[j].chaseTarget = enemy.transform;
                    }
                }
                if (coverPointIds[foundID] > 0)
                {
                    enemy = FindCachedPhotonView(coverPointIds[foundID]);
                    if (enemy == null)
                    {
                        enemy = PhotonView.Find(coverPointIds[foundID]);
                        if (enemy)
                        {
                            cachedPhotonViews.Add(enemy);
                        }
                    }
                    if (enemy)
                    {
                        spawnedNPC[i].poolSpawned[j].coverTarget = enemy.GetComponent<AI_NavigationPoint>();
                    }
                }
                else
                {
                    spawnedNPC[i].poolSpawned[j].coverTarget = null;
                }

                spawnedNPC[i].poolSpawned[j].movePoint = movePoints[foundID];
                spawnedNPC[i].poolSpawned[j].navigationTarget = navigationTarget[foundID];
                if (newState != null)
                {
                    // Transition actions run only when the state actually changes.
                    if (spawnedNPC[i].poolSpawned[j].currentState != newState)
                    {
                        newState.DoTransitionActions(spawnedNPC[i].poolSpawned[j]);
                    }
                    spawnedNPC[i].poolSpawned[j].currentState = newState;
                    spawnedNPC[i].poolSpawned[j].stateChangedByNetwork_debug = true;
                }



                if (spawnedNPC[i].poolSpawned[j].stealthIsActive != stealthState[foundID])
                {
                    spawnedNPC[i].poolSpawned[j].Stealth(stealthState[foundID]);
                }


                spawnedNPC[i].poolSpawned[j].speedMultiplier = (float)speedMultiplier[foundID] / 100;
                if (spawnedNPC[i].poolSpawned[j].statusEffectsVisual)
                {
                    spawnedNPC[i].poolSpawned[j].statusEffectsVisual.SetStatusInt(statusEffects[foundID]);
                }


            }
        }
    }

    /// <summary>
    /// Runs on the master client when a peer reports health. It lowers health and shields the same
    /// way the full sync does and updates effect visuals. Members missing from the sender's list
    /// are deactivated here as well.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncHealthOnly_RPC(
         float[] health, float[] shields, 
          byte[] statusEffects,
          byte[] arrayIDs)
    {
        // photon view of spawner is object for horde, so this will find horde health, weather it is alive. Then we  generate new objects.

        int cnt = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                cnt++;
                if (!AI_StatesDataBase.instance)
                {
                    continue;
                }

                // Possible only first time when max count != wanted count
                int foundID = -1;
                for (int k = 0; k < arrayIDs.Length; k++)
                {
                    if (cnt == arrayIDs[k])
                    {
                        foundID = k;
                        break;
                    }
                }
                if (foundID == -1)
                {
                    spawnedNPC[i].poolSpawned[j].gameObject.SetActive(false);
                    continue;
                }

                float newHealth = spawnedNPC[i].poolSpawned[j].livingForm.healthMax * health[foundID];
                float newShields = spawnedNPC[i].poolSpawned[j].livingForm.shieldsMax * shields[foundID];
                // Damage

                if (newHealth < spawnedNPC[i].poolSpawned[j].livingForm.health)
                {
                    spawnedNPC[i].poolSpawned[j].livingForm.health = newHealth;
                }
                if (newShields < spawnedNPC[i].poolSpawned[j].livingForm.shields)
                {
                    spawnedNPC[i].poolSpawned[j].livingForm.shields = newShields;
                }

                if (spawnedNPC[i].poolSpawned[j].statusEffectsVisual)
                {
                    spawnedNPC[i].poolSpawned[j].statusEffectsVisual.SetStatusInt(statusEffects[foundID]);
                }

                spawnedNPC[i].poolSpawned[j].HeathShieldUpdated();
            }
        }
    }

    /// <summary>
    /// Short sync: listed members are activated and moved to the sent position, and all others are
    /// deactivated. Nothing changes while the state database is missing.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncFullData_Shorter_RPC(Vector3[] positions, Quaternion[] rotations,

        byte[] arrayIDs)
    {
        // photon view of spawner is object for horde, so this will find horde health, weather it is alive. Then we  generate new objects.

        int cnt = -1;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                cnt++;
                if (!AI_StatesDataBase.instance)
                {
                    continue;
                }

                // Possible only first time when max count != wanted count
                int foundID = -1;
                for (int k = 0; k < arrayIDs.Length; k++)
                {
                    if (cnt == arrayIDs[k])
                    {
                        foundID = k;
                        break;
                    }
                }
                if (foundID == -1)
                {
                    spawnedNPC[i].poolSpawned[j].gameObject.SetActive(false);
                    continue;
                }

                spawnedNPC[i].poolSpawned[j].gameObject.SetActive(true);
                spawnedNPC[i].poolSpawned[j].SyncPositionFromNetwork(positions[foundID]);
            }
        }
    }

    /// <summary>
    /// Applies per-member state data by position. The counter runs over all pool members in order,
    /// matching the sender's layout, without ids. Stopping the agent on a state change happens only
    /// when the agent is on a navmesh.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncStateData_RPC(int[] chaseTargetIds, int[] coverPointIds,
                                        Vector3[] movePoints, int[] states,bool[] stealthState,
                                        Vector3[] navigationTarget)
    {
        // photon view of spawner is object for horde, so this will find horde health, weather it is alive. Then we  generate new objects.

        int cnt = 0;
        for (int i = 0; i < spawnedNPC.Length; i++)
        {
            for (int j = 0; j < spawnedNPC[i].poolSpawned.Count; j++)
            {
                PhotonView enemy;
                if (chaseTargetIds[cnt] > 0)
                {
                    enemy = FindCachedPhotonView(chaseTargetIds[cnt]);
                    if (enemy == null)
                    {
                        enemy = PhotonView.Find(chaseTargetIds[cnt]);
                        if (enemy)
                        {
                            cachedPhotonViews.Add(enemy);
                        }
                    }
                    if (enemy)
                    {
                        spawnedNPC[i].poolSpawned[j].chaseTarget = enemy.transform;
                    }
                }
                if (coverPointIds[cnt] > 0)
                {
                    enemy = FindCachedPhotonView(coverPointIds[cnt]);
                    if (enemy == null)
                    {
                        enemy = PhotonView.Find(coverPointIds[cnt]);
                        if (enemy)
                        {
                            cachedPhotonViews.Add(enemy);
                        }
                    }
                    if (enemy)
                    {
                        spawnedNPC[i].poolSpawned[j].coverTarget = enemy.GetComponent<AI_NavigationPoint>();
                    }
                }
                spawnedNPC[i].poolSpawned[j].movePoint = movePoints[cnt];
                AI_State newState = AI_StatesDataBase.instance.GetState(states[cnt]);

                if (newState != spawnedNPC[i].poolSpawned[j].currentState && newState != null && spawnedNPC[i].poolSpawned[j].navMeshAgent.isOnNavMesh)
                {
                    spawnedNPC[i].poolSpawned[j].navMeshAgent.isStopped = true;
                }
                if (newState != null)
                {
                    spawnedNPC[i].poolSpawned[j].currentState = newState;
                }



                if (spawnedNPC[i].poolSpawned[j].stealthIsActive != stealthState[cnt])
                {
                    spawnedNPC[i].poolSpawned[j].Stealth(stealthState[cnt]);
                }

                spawnedNPC[i].poolSpawned[j].navigationTarget = navigationTarget[cnt];

                cnt++;
            }
        }
    }

    /// <summary>
    /// Applies one member's state sent by SyncOneStateData; indices are validated first, and chase
    /// and cover ids are resolved through the view cache.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncOneStateData_RPC(int spawnedID, int poolID, bool activeStates, int chaseTargetIds, int coverPointIds,
    Vector3 movePoints, int states)
    {
        if (!IsPoolIndexValid(spawnedID, poolID))
        {
            return;
        }
        if (chaseTargetIds > 0)
        {
            PhotonView enemy = FindCachedPhotonView(chaseTargetIds);
            if (enemy == null)
            {
                enemy = PhotonView.Find(chaseTargetIds);
                if (enemy)
                {
                    cachedPhotonViews.Add(enemy);
                }
            }
            if (enemy)
            {
                spawnedNPC[spawnedID].poolSpawned[poolID].chaseTarget = enemy.transform;
            }
        }

        if (coverPointIds > 0)
        {
            PhotonView cover = FindCachedPhotonView(coverPointIds);
            if (cover == null)
            {
                cover = PhotonView.Find(coverPointIds);
                if (cover)
                {
                    cachedPhotonViews.Add(cover);
                }
            }
            if (cover)
            {
                spawnedNPC[spawnedID].poolSpawned[poolID].coverTarget = cover.GetComponent<AI_NavigationPoint>();
            }
        }
        spawnedNPC[spawnedID].poolSpawned[poolID].movePoint = movePoints;
        AI_State newState = AI_StatesDataBase.instance.GetState(states);
        if (newState != spawnedNPC[spawnedID].poolSpawned[poolID].currentState && newState != null)
        {
            spawnedNPC[spawnedID].poolSpawned[poolID].navMeshAgent.isStopped = true;
        }
        spawnedNPC[spawnedID].poolSpawned[poolID].currentState = newState;
    }
    /// <summary>
    /// Mirrors a death reported by another peer. The owner also lowers its counters here, so the
    /// quotas advance whichever peer saw the death. Then the local copy runs Death with false.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncDeath_RPC(int spawnedID, int poolID)
    {
        if (!IsPoolIndexValid(spawnedID, poolID))
        {
            return;
        }
        // Only the owner's counters change here; non-owners lower their own in Death.
        if (m_PhotonView.isMine)
        {
            if (countToDespawn > 0)
            {
                countToDespawn--;
            }
            spawnedNPC[spawnedID].count--;
            spawnedNPC[spawnedID].countToKill--;
        }

        spawnedNPC[spawnedID].poolSpawned[poolID].Death(false);
    }
    /// <summary>
    /// Rebuilds the effect stats sent by ChangedEffects and starts the effect on the owner's copy
    /// of the NPC, with no source.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerSyncEffects_RPC(int spawnedID, int poolID,
        int effectType,
        float in_duration,
        float in_tickDuration,
        float in_tickDamage,
        float in_tickDamageBonusToShields,
        float in_tickDamageBonusToHealth,
        float in_initialDamage,
        float in_additionalForce,
        float in_radius)
    {

        if (m_PhotonView.isMine && IsPoolIndexValid(spawnedID, poolID))
        {
            dalvinia.StatusEffectStats in_stats = new dalvinia.StatusEffectStats();
            in_stats.effectType = (dalvinia.StatusEffectType)effectType;
            in_stats.duration = in_duration;
            in_stats.tickDuration = in_tickDuration;
            in_stats.tickDamage = in_tickDamage;
            in_stats.tickDamageBonusToShields = in_tickDamageBonusToShields;
            in_stats.tickDamageBonusToHealth = in_tickDamageBonusToHealth;
            in_stats.initialDamage = in_initialDamage;
            in_stats.additionalForce = in_additionalForce;
            in_stats.radius = in_radius;
            spawnedNPC[spawnedID].poolSpawned[poolID].livingForm.statusEffectsManager.StartEffect(in_stats, null);
        }
    }
    /// <summary>
    /// Peers identify the point by its index in the room manager's list, sent as a short; a point
    /// not in that list sends nothing.
    /// </summary>
    public void SpawnPointAnimationSync(AI_SpawnPoint point)
    {
        int count = GameRoomManager.instance.aiSpawnPoints.Count;
        for (int i = 0; i < count; i++)
        {
            if (GameRoomManager.instance.aiSpawnPoints[i] == point)
            {
                m_PhotonView.RPC("AI_SpawnerPointAnimationStart", PhotonTargets.Others, (short)i);
                break;
            }
        }
    }
    [PunRPC]
    public void AI_SpawnerPointAnimationStart(short spawnPointID)
    {
        // The index is bounds-checked, since it comes from another peer.
        if (GameRoomManager.instance.aiSpawnPoints != null)
        {
            if (spawnPointID >= 0 && GameRoomManager.instance.aiSpawnPoints.Count > spawnPointID)
            {
                GameRoomManager.instance.aiSpawnPoints[spawnPointID].SpawnAnimation();
            }
        }
    }

    [PunRPC]
    public void AI_SpawnerSyncSpawn_RPC(int spawnedID, int poolID,Vector3 pos)
    {
        if (!IsPoolIndexValid(spawnedID, poolID))
        {
            return;
        }
        spawnedNPC[spawnedID].poolSpawned[poolID].transform.position = pos;
        spawnedNPC[spawnedID].poolSpawned[poolID].gameObject.SetActive(true);
        spawnedNPC[spawnedID].poolSpawned[poolID].ReInit();
        spawnedNPC[spawnedID].poolSpawned[poolID].navMeshAgent.enabled = false;
    }

    /// <summary>
    /// Shows the UI object that matches the message type when it is assigned; other types are
    /// ignored.
    /// </summary>
    [PunRPC]
    public void AI_SpawnerShowUIMessage(int messageID)
    {
        GameRoomManager.UIMessageType messageType = (GameRoomManager.UIMessageType)messageID;


        if (messageType == GameRoomManager.UIMessageType.killall)
        {
            if (GameRoomManager.instance.gameRoomControlsManager.uiMessageKillAll)
            {
                GameRoomManager.instance.gameRoomControlsManager.uiMessageKillAll.SetActive(true);
            }
        }
        else if (messageType == GameRoomManager.UIMessageType.datacollected)
        {
            if (GameRoomManager.instance.gameRoomControlsManager.uiMessageDataCollected)
            {
                GameRoomManager.instance.gameRoomControlsManager.uiMessageDataCollected.SetActive(true);
            }
        }
        else if (messageType == GameRoomManager.UIMessageType.nextlevel)
        {
            if (GameRoomManager.instance.gameRoomControlsManager.uiMessageNextLevel)
            {
                GameRoomManager.instance.gameRoomControlsManager.uiMessageNextLevel.SetActive(true);
            }
        }
        else if (messageType == GameRoomManager.UIMessageType.nextpoint)
        {
            if (GameRoomManager.instance.gameRoomControlsManager.uiMessageGetToNextPoint)
            {
                GameRoomManager.instance.gameRoomControlsManager.uiMessageGetToNextPoint.SetActive(true);
            }
        }
        else if (messageType == GameRoomManager.UIMessageType.waveclear)
        {
            if (GameRoomManager.instance.gameRoomControlsManager.uiMessageWaveClear)
            {
                GameRoomManager.instance.gameRoomControlsManager.uiMessageWaveClear.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Sends the fight state to all peers, this one included; nothing is sent while the view is not
    /// set.
    /// </summary>
    public void FightStarted(bool isIt)
    {
        if (m_PhotonView)
        {
            m_PhotonView.RPC("AI_SpawnerFightStarted", PhotonTargets.All, isIt);
        }

    }
    [PunRPC]
    public void AI_SpawnerFightStarted(bool isIt)
    {
        // Every peer forwards the state to its room manager, which receives FightStarted for true
        // and FightEnded for false.
        if (isIt)
        {
            GameRoomManager.instance.FightStarted();
        }
        else
        {
            GameRoomManager.instance.FightEnded();
        }
    }

}
