/*
 * Acts as the scene-wide room hub, reached through the static instance set in Awake, which also
 * sets up the floating text pool on the controls canvas. It keeps joined players in two parallel
 * lists and drives the three map markers and emote markers from them. It forwards HUD updates,
 * touch input, loot and room rules to the components it references. Game events such as kills,
 * wave end and fight start are relayed through public delegates, which are called only when
 * something has subscribed. The touch methods need AddPlayer to have cached the first player's
 * CharacterFight.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using dalvinia;
using UnityEngine.Events;

public class GameRoomManager : MonoBehaviour
{
	public enum UIMessageType {killall, nextlevel, waveclear, nextpoint, datacollected};
	public delegate void VoidDelegate();
	
	[System.Serializable]
	public class RoomPlayer
	{
		public GameObject gameObject;
		public string name;
		
		public RoomPlayer(){}
		public RoomPlayer(GameObject pl, string name)
		{
			this.gameObject = pl;
			this.name = name;
		}
	}



	public static GameRoomManager instance;
	public LocalNavMeshBuilder localNavMeshBuilder;
	
	public GameRoomControlsManager gameRoomControlsManager;
	public Camera playerCamera;
	public Camera playerMapCamera;
	public EnemySpotterCamera cameraSpotter;
	public ShakeTransform cameraShake;

	public SimpleTextureGrabber cameraTextureGrabber;
	
	public z_CustomListnerSimple customAudioListener;
	

	public LevelGenerator levelGenerator;
	public string levelGeneratorInstancePrefabName;

	public DestructableObjectsManager destructableObjectsManager;
	
	public ShakeTransformEventData cameraShakeProfile;

	public int lastDeathAnimationUsed;

	/// <summary>
	/// players and playersList are filled together in AddPlayer, so the same index refers to the
	/// same player in both lists.
	/// </summary>
	public List<RoomPlayer> players;
	public List<GameObject> playersList;
	
	[Header("AI NAVIGATION")]
	public List<AI_NavigationPoint> aiNavCoverPoints;
	public List<AI_NavigationPoint> aiNavPatrolPoints;
	public List<AI_SpawnPoint> aiSpawnPoints;
	public AI_InteractiveObjectsManager interactiveObjectsManager;
	public GameObject localPlayerObject;
	public Transform localPlayerTransform;
	public LivingForm localPlayerLivingForm;
	public CharacterWeapons localPlayerCharacterWeapons;
	public GameObject[] roomRulesPrefab;
	[HideInInspector]
	public RoomRules roomRules;
	public void LocalPlayerChanged()
	{
		// Listeners are notified first, and then the map markers are refreshed.
		if(delegateLocalPlayerChanged != null)
		{
			delegateLocalPlayerChanged();
		}
		UpdatePlayersMarkers();
	}

	public VoidDelegate delegateSomeoneIsKilled;
	public VoidDelegate delegateWaveEnded;
	public VoidDelegate delegatePointDataCollected;
	public VoidDelegate delegateDefencePointDead;
	public VoidDelegate delegatePlayersCountChanged;
	public VoidDelegate delegateFightStarted;
	public VoidDelegate delegateFightEnded;
	
	public UnityEvent eventPlayerListChanged;

	[HideInInspector]
	public CharacterFight characterFight;
	
	public LootManager lootManager;
	
	public GameObject uiLoadingScreen;
	
	void OnEnable()
	{
		// PlayersCountChanged calls this delegate without a null check, so this subscription keeps
		// it non-null once the component is enabled.
		delegatePlayersCountChanged += UpdatePlayersMarkers;
		emotesDatabase = GetComponent<EmotesDatabase>();
	}

	public void ShowEmote(int selectedOne, dalvinia.CharacterFight from)
	{
		if(!gameRoomControlsManager.player1Emote)
		{
			return;
		}
		// The sender is matched against the first three playersList slots, so a player at index 3
		// or later gets no emote.
		if(playersList.Count>0 && from.gameObject == playersList[0])
		{
			// Turning the marker off and on again around the updates makes its enable logic run
			// again, even if it was still showing a previous emote.
			gameRoomControlsManager.player1Emote.gameObject.SetActive(false);
			gameRoomControlsManager.player1Emote.mapMarkerObject = playersList[0].GetComponent<CharacterFight>().emoteTransform.gameObject;
			gameRoomControlsManager.player1Emote.mapMarkerImage.sprite = emotesDatabase.getEmoteSprite(selectedOne);
			gameRoomControlsManager.player1Emote.gameObject.SetActive(true);
		}
		else
		if(playersList.Count>1 && from.gameObject == playersList[1])
		{
			gameRoomControlsManager.player2Emote.gameObject.SetActive(false);
			gameRoomControlsManager.player2Emote.mapMarkerObject = playersList[1].GetComponent<CharacterFight>().emoteTransform.gameObject;
			gameRoomControlsManager.player2Emote.mapMarkerImage.sprite = emotesDatabase.getEmoteSprite(selectedOne);
			gameRoomControlsManager.player2Emote.gameObject.SetActive(true);
		}
		else
		if(playersList.Count>2 && from.gameObject == playersList[2])
		{
			gameRoomControlsManager.player3Emote.gameObject.SetActive(false);
			gameRoomControlsManager.player3Emote.mapMarkerObject = playersList[2].GetComponent<CharacterFight>().emoteTransform.gameObject;
			gameRoomControlsManager.player3Emote.mapMarkerImage.sprite = emotesDatabase.getEmoteSprite(selectedOne);
			gameRoomControlsManager.player3Emote.gameObject.SetActive(true);
		}
	}

	public bool isNightRoom;

	public VoidDelegate delegateLightChanged;
	public void ChangeLight(bool isNight)
	{
		// The flag is stored before notifying, so listeners read the new value.
		isNightRoom = isNight;
		if(delegateLightChanged!=null)
		{
			delegateLightChanged();
		}
	}

	public void SetAmmo(int ammoMag, int ammoMax)
	{
		if(gameRoomControlsManager.weaponAmmoMagazine)
		{
			gameRoomControlsManager.weaponAmmoMagazine.text = ammoMag.ToString();
		}
		if(gameRoomControlsManager.weaponAmmoMax)
		{
			gameRoomControlsManager.weaponAmmoMax.text = ammoMax.ToString();
		}
	}
	
	public void PlayersCountChanged()
	{
		// Subscribers run first, then the markers are refreshed again here. Because of the
		// OnEnable subscription, UpdatePlayersMarkers runs twice per call.
		delegatePlayersCountChanged();
		UpdatePlayersMarkers();
	}
	
	public void UpdatePlayersMarkers()
	{
		// All three map markers must be assigned. Otherwise nothing is cleared or reassigned.
		if(!gameRoomControlsManager.player2MapMarker || !gameRoomControlsManager.player3MapMarker || !gameRoomControlsManager.player1MapMarker)
		{
			return;
		}
		int playerIndex = 0;
		// Clearing every slot first leaves slots beyond the current player count empty.
		gameRoomControlsManager.player1MapMarker.mapMarkerObject = null;
		gameRoomControlsManager.player2MapMarker.mapMarkerObject = null;
		gameRoomControlsManager.player3MapMarker.mapMarkerObject = null;
		if(gameRoomControlsManager.player1Emote)
			gameRoomControlsManager.player1Emote.mapMarkerObject = null;
		if(gameRoomControlsManager.player2Emote)
			gameRoomControlsManager.player2Emote.mapMarkerObject = null;
		if(gameRoomControlsManager.player3Emote)
			gameRoomControlsManager.player3Emote.mapMarkerObject = null;
		// Slots fill in playersList order, skipping objects without CharacterFight. For [A without
		// CharacterFight, B, C], marker 1 gets B, marker 2 gets C and marker 3 stays empty.
		foreach (GameObject player in playersList)
		{
			CharacterFight characterFight = player.GetComponent<CharacterFight>();
			if(characterFight)
			{
				if(playerIndex==0)
				{
					gameRoomControlsManager.player1MapMarker.mapMarkerObject = player;
					if(gameRoomControlsManager.player1Emote)
						gameRoomControlsManager.player1Emote.mapMarkerObject = player;
				}
				else if(playerIndex==1)
				{
					gameRoomControlsManager.player2MapMarker.mapMarkerObject = player;
					if(gameRoomControlsManager.player2Emote)
						gameRoomControlsManager.player2Emote.mapMarkerObject = player;
				}
				else if(playerIndex==2)
				{
					gameRoomControlsManager.player3MapMarker.mapMarkerObject = player;
					if(gameRoomControlsManager.player3Emote)
						gameRoomControlsManager.player3Emote.mapMarkerObject = player;
				}
				playerIndex++;
			}
		}
	}
	
	public Vector3 FindSpotWithAnyPlayer()
	{
		// Returns the second player's position when there are at least two players, and the world
		// origin otherwise.
		if(players.Count > 1)
		{
			return players[1].gameObject.transform.position;
		}
		return Vector3.zero;
	}
	
	public void Killed()
	{
		// The counter lives on the controls manager. Its text is refreshed only when a label is
		// assigned.
		gameRoomControlsManager.killsCount++;
		if(gameRoomControlsManager.kills)
		{
			gameRoomControlsManager.kills.text = gameRoomControlsManager.killsCount.ToString();
		}
	}
	
	public void AddPlayer(GameObject player, string name)
	{
		// Duplicates are detected by object reference. Adding the same object twice keeps one
		// entry but still fires PlayersCountChanged.
		bool alreadyHere = false;
		foreach (RoomPlayer pla in players)
		{
			if(pla.gameObject == player)
			{
				alreadyHere = true;
				break;
			}
		}
		if(!alreadyHere)
		{
			players.Add(new RoomPlayer(player, name));
			playersList.Add(player);
		}
		
		// While the list holds exactly one entry, that player's CharacterFight is cached for the
		// Touch methods.
		if(players.Count == 1)
		{
			characterFight = players[0].gameObject.GetComponent<CharacterFight>();
		}
		
		PlayersCountChanged();
	}
	
	void Awake()
	{
		// The first manager to wake becomes the singleton and builds the floating text pool on the
		// controls canvas. A later one removes only this component, not its GameObject.
		if(!instance)
		{
			instance = this;
			FloatingTextController.Initialize(gameRoomControlsManager.canvasObject);

		}
		else
		{
			Destroy(this);
		}
	}

	public void ReloadRoom()
	{
		// Each player is moved to the origin, reset to 100 health, then healed and revived.
		foreach (RoomPlayer pl in players)
		{
			pl.gameObject.transform.position = Vector3.zero;
			CharacterStats characterStats = pl.gameObject.GetComponent<CharacterStats>();
			if(characterStats)
			{
				characterStats.livingForm.health = 100f;
				// A zero-damage call runs the damage path while health stays at 100.
				characterStats.livingForm.DamageTaken(0f,null);
				characterStats.ReviveHealAdd(150f);
			}
			CharacterFight characterFight = pl.gameObject.GetComponent<CharacterFight>();
			if(characterFight)
			{
				characterFight.Revive();
			}
		}
	}

	public void SelectRifle()
	{
		// These selectors act on players[0], so players must hold at least one entry.
		if(players[0].gameObject)
		{
			players[0].gameObject.GetComponent<CharacterFight>().TakeMainHandWeapon();
		}
	}
	
	public void SelectPistol()
	{
		if(players[0].gameObject)
		{
			players[0].gameObject.GetComponent<CharacterFight>().TakeOffHandWeapon();
		}
	}
	
	public void SelectSword()
	{
		if(players[0].gameObject)
		{
			players[0].gameObject.GetComponent<CharacterFight>().TakeSwordWeapon();
		}
	}
	
	public RoomRules SpawnRoomRules(PartyManager in_partyManager)
	{
		// The integer Random.Range excludes its upper bound, so with three prefabs the index is 0,
		// 1 or 2. An empty array makes the indexing below fail.
		int numberRand = UnityEngine.Random.Range(0,roomRulesPrefab.Length);
		Debug.Log("Selected random rule to spawn is:" + numberRand + " " + roomRulesPrefab[numberRand].name);
		// The rules are spawned as a child of the manager and wired to the party manager, and to
		// the level generator when present, before being returned.
		GameObject obj = Instantiate(roomRulesPrefab[numberRand], transform);
		roomRules = obj.GetComponent<RoomRules>();
		roomRules.partyManager = in_partyManager;
		if(levelGenerator)
		{
			roomRules.levelGenerator = levelGenerator;
		}
		return roomRules;
	}
	
	public void SomeoneKilled()
	{
		// Logging and notification happen only when at least one listener has subscribed. The
		// event methods below follow the same pattern.
		if(delegateSomeoneIsKilled!=null)
		{
			Debug.Log("killed");
			delegateSomeoneIsKilled();
		}
	}
	
	public void PointDataCollected()
	{
		if(delegatePointDataCollected != null)
		{
			Debug.Log("ROOMMANAGER: PointDataCollected");
			delegatePointDataCollected();
		}
	}
	
	public void WaveEnded()
	{
		if(delegateWaveEnded != null)
		{
			Debug.Log("ROOMMANAGER: wave ended");
			delegateWaveEnded();
		}
	}
	
	public void DefanceObjectiveDead()
	{
		if(delegateDefencePointDead != null)
		{
			Debug.Log("ROOMMANAGER: defence is dead");
			delegateDefencePointDead();
		}
	}
	
	public void FightStarted()
	{
		if(delegateFightStarted!=null)
		{
			Debug.Log("ROOMMANAGER: fightStarted");
			delegateFightStarted();
		}
	}
	
	public void FightEnded()
	{
		
		if(delegateFightEnded!=null)
		{
			Debug.Log("ROOMMANAGER: fightEnded");
			delegateFightEnded();
		}
	}
	
	public void PerformanceSpike()
	{
		if(cameraTextureGrabber)
		{
			cameraTextureGrabber.PerformanceSpike();
		}
	}

	

	public void TouchAttackStart() {
		// Relies on the characterFight cached by AddPlayer.
		characterFight.TouchAttackStart ();
	}

	public void TouchAttackEnd() {
		characterFight.TouchAttackEnd ();
	}

	public void TouchReload() {
		characterFight.TouchReload ();
	}
	public void TouchSlide() {
		characterFight.TouchSlide ();
	}
	public void TouchRevive() {
		characterFight.TouchRevive ();
	}
	public void TouchFastSword() {
		characterFight.TouchFastSword ();
	}
	public void TouchSwapWeapon() {
		characterFight.TouchSwapWeapon ();
	}

	public void FknRestart()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	
	public void LootSpawn( Vector3 in_pos, int in_quality )
	{
		if( lootManager )
		{
			lootManager.SpawnSimpleLoot(in_pos, in_quality);
		}
	}
	
	public void CollectedLootItem(string in_id, int in_count)
	{
		if(lootManager)
		{
			// Collected items are always reported as resources.
			lootManager.CollectedLootItem(in_id, in_count, EInventoryItemType.resource, 1, 1);
		}
	}
	
	public List<CollectedLootItem> GetCollectedItemsList()
	{
		if(lootManager)
		{
			return lootManager.GetCollectedItemsList();
		}
		// Returns null, not an empty list, when no loot manager is assigned.
		return null;
	}
	
	public void UpdatePlayerByStats(PlayerStats playerStats )
	{
		foreach (RoomPlayer pla in players)
		{
			if(pla.gameObject){
				CharacterStats ch = pla.gameObject.GetComponent<CharacterStats>();
				// Colors reload only for the player whose name matches playerStats.name, and that
				// object is expected to have a CharacterColors. Weapons reload for every player
				// that has CharacterWeapons.
				if(ch  && ch.playerName.Equals(playerStats.name))
				{
					CharacterColors ccp = pla.gameObject.GetComponent<CharacterColors>();
					ccp.LoadColorsFromInventory();
				}

				CharacterWeapons cw = pla.gameObject.GetComponent<CharacterWeapons>();
				if(cw)
				{
					cw.LoadWeapons();
				}
			}
		}
	}
	
	public EmotesDatabase emotesDatabase;
	
	public VoidDelegate delegateLocalPlayerChanged;
	public PartyManager partyManager;
}
