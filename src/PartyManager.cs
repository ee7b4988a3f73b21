/*
 * Runs a networked party over one PhotonView. The view's owner picks the map and starts the
 * broadcast, while every other client registers with PhotonGameManager, asks the master client for
 * the map and asks all clients to resend their gear and stats. Map changes travel as CurrentMapIs
 * RPCs, which load the scene through SceneLoader. After loading, the local player's damage event
 * sends health percentages out through UpdatePlayerStats_RPC. Kicks, countdowns and room
 * completion also go out as RPCs, and the received calls pass their data to PhotonGameManager.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using dalvinia;
using System;

public class PartyManager : MonoBehaviour {

	public string menuMap;
	public string selectedMap;
	PhotonView m_PhotonView;
	AsyncOperation asyncLoadLevel;

	public delegate void D_String(string in_name);

	/// <summary>
	/// Passed to the level task stats panel by TaskStatsUpdate; this class never assigns it.
	/// </summary>
	public PartyTaskStates currentTaskState;

	/// <summary>
	/// Starts at -1, so the first reported health is always sent unless it is itself -1.
	/// </summary>
	private float _lastHealthChangeValue = -1;

	void Awake() {
		m_PhotonView = GetComponent<PhotonView>();
		// Kept across scene loads so the SceneLoader coroutine, which runs on this object, keeps
		// going after PhotonNetwork.LoadLevel swaps scenes.
		DontDestroyOnLoad(this.gameObject);
	}

	void Start() {
		// Other clients get the map from the master client and ask every client, this one
		// included, to resend its stats.
		if (m_PhotonView.isMine) {
			StartCountDown();
		}
		else {
			PhotonGameManager.instance.partyManager = this;
			m_PhotonView.RPC( "WhatMapToLoad", PhotonTargets.MasterClient );
			m_PhotonView.RPC( "WhatsYourNamesAndStats_RPC", PhotonTargets.All );
		}
	}

	public void ChangeMapTo(string in_name) {
		// Only the local countdown carries the callback that switches the map. Remote clients just
		// display 5 to 0, with no location name.
		StartCoroutine( CountdownEnumerator(5, in_name, ChangeMapToAfterCountdown) );
		m_PhotonView.RPC( "ShowCountdown", PhotonTargets.Others, 5);
	}

	public void ChangeMapToAfterCountdown(string in_name) {
		selectedMap = in_name;
		// Sent to All, so this client also runs CurrentMapIs and loads the scene.
		m_PhotonView.RPC( "CurrentMapIs", PhotonTargets.All, in_name );
	}

	/// <summary>
	/// Shows startFrom down to 0 for one second each, so a start of 5 shows 5,4,3,2,1,0 and calls
	/// _runAfter after six seconds. A negative start skips the loop and restores the buttons at
	/// once.
	/// </summary>
	System.Collections.IEnumerator CountdownEnumerator(int startFrom, string in_name, D_String _runAfter = null) {
		PhotonGameManager.instance.partyInterface.partyInviteButtonObject.SetActive(false);
		PhotonGameManager.instance.partyInterface.partyCountdownButtonObject.SetActive(true);

		while (startFrom >= 0) {
			PhotonGameManager.instance.partyInterface.partyCountdownButtonText.text = startFrom.ToString();
			PhotonGameManager.instance.partyInterface.partyCountdownLocationNameText.text = in_name;
			yield return new WaitForSeconds(1f);
			startFrom--;
		}

		PhotonGameManager.instance.partyInterface.partyInviteButtonObject.SetActive(true);
		PhotonGameManager.instance.partyInterface.partyCountdownButtonObject.SetActive(false);

		if (_runAfter != null) _runAfter(in_name);
	}

	public void TryToKick(string in_name) {
		// Only the view owner can kick. Each other client compares the name with its own in
		// PlayerKickedFromParty.
		if (m_PhotonView.isMine ) 	m_PhotonView.RPC( "PlayerKickedFromParty", PhotonTargets.Others, in_name );
	}



	public void StartCountDown() {
		m_PhotonView.RPC( "CurrentMapIs", PhotonTargets.Others, selectedMap );
		CharacterStatsChanged();
	}

	public void CharacterStatsChanged() {
		// Nothing is sent until all three weapon slots are filled. Empty head, body or legs slots
		// go out as "-" with ",,,," colours.
		if (PlayerInventoryRoom.instance.weaponParametersPrimary == null ||
			PlayerInventoryRoom.instance.weaponParametersSecondary == null ||
			PlayerInventoryRoom.instance.weaponParametersMelee == null) {
			return;
		}
        
		string mhWeaponId = "-";
		string ohWeaponId = "-";
		string meWeaponId = "-";
		string headArmorId = "-";
		string bodyArmorId = "-";
		string legsArmorId = "-";

		string colorsMH = ",,,,";
		string colorsOH = ",,,,";
		string colorsME = ",,,,";

		string colorsHead = ",,,,";
		string colorsBody = ",,,,";
		string colorsLegs = ",,,,";

		if (PlayerInventoryRoom.instance.weaponParametersPrimary != null) {
			mhWeaponId = PlayerInventoryRoom.instance.weaponParametersPrimary.ItemId;
		}
		if (PlayerInventoryRoom.instance.weaponParametersSecondary != null) {
			ohWeaponId = PlayerInventoryRoom.instance.weaponParametersSecondary.ItemId;
		}
		if (PlayerInventoryRoom.instance.weaponParametersMelee != null) {
			meWeaponId = PlayerInventoryRoom.instance.weaponParametersMelee.ItemId;	
		}
		if (PlayerInventoryRoom.instance.weaponParametersHead != null) {
			headArmorId = PlayerInventoryRoom.instance.weaponParametersHead.ItemId;	
		}
		if (PlayerInventoryRoom.instance.weaponParametersBody != null) {
			bodyArmorId = PlayerInventoryRoom.instance.weaponParametersBody.ItemId;	
		}
		if (PlayerInventoryRoom.instance.weaponParametersLegs != null) {
			legsArmorId = PlayerInventoryRoom.instance.weaponParametersLegs.ItemId;	
		}

		colorsMH = PlayerInventoryRoom.instance.weaponParametersPrimary.colorsString;
		colorsOH = PlayerInventoryRoom.instance.weaponParametersSecondary.colorsString;
		colorsME = PlayerInventoryRoom.instance.weaponParametersMelee.colorsString;

		if (PlayerInventoryRoom.instance.weaponParametersHead != null) colorsHead = PlayerInventoryRoom.instance.weaponParametersHead.colorsString;
		if (PlayerInventoryRoom.instance.weaponParametersBody != null) colorsBody = PlayerInventoryRoom.instance.weaponParametersBody.colorsString;
		if (PlayerInventoryRoom.instance.weaponParametersLegs != null) colorsLegs = PlayerInventoryRoom.instance.weaponParametersLegs.colorsString;

		// Must match UpdatePartyInterfaceStats_RPC in argument count, order and types. Power level
		// is sent as a string.
		if (PhotonGameManager.instance && PlayFabTesting.instance) {
			m_PhotonView.RPC( "UpdatePartyInterfaceStats_RPC",
				PhotonTargets.All,
				PlayFabTesting.instance.playerName,
				mhWeaponId,
				ohWeaponId,
				meWeaponId,
				headArmorId,
				bodyArmorId,
				legsArmorId,
				PhotonGameManager.instance.selectedPlayerIcon,
				colorsMH,
				colorsOH,
				colorsME,
				colorsHead,
				colorsBody,
				colorsLegs,
				PlayerInventoryRoom.instance.powerLevel.ToString() );
		}
	}

	public void RoomComplete (bool fail = false) {
		if (m_PhotonView.isMine) {
			m_PhotonView.RPC("RoomCompleted",PhotonTargets.All, fail);
		}
	}

	public void TaskStatsShowPath () {
		if (GameRoomManager.instance.gameRoomControlsManager.levelTaskStats) GameRoomManager.instance.gameRoomControlsManager.levelTaskStats.ShowPathToTarget();
	}

	public void TaskStatsUpdate() {
		if (GameRoomManager.instance.gameRoomControlsManager.levelTaskStats) GameRoomManager.instance.gameRoomControlsManager.levelTaskStats.SetTaskState(currentTaskState);
	}

	public void LocalPlayerHealthChanged(float health, LivingForm lf) {
		// The argument only filters repeats. The sent percentage comes from the local LivingForm:
		// health 50 of healthMax 200 gives 100/200*50 = 25.
		if (health == _lastHealthChangeValue) return;

		_lastHealthChangeValue = health;
		m_PhotonView.RPC("UpdatePlayerStats_RPC", PhotonTargets.All, PlayFabTesting.instance.playerName, 100f / GameRoomManager.instance.localPlayerLivingForm.healthMax * GameRoomManager.instance.localPlayerLivingForm.health);
	}

	/// <summary>
	/// Averages the power levels that parse as integers. returnVal starts at 1, so an empty or
	/// unparsable list returns 1, and the 1 is removed before dividing. Levels "10","13","20" give
	/// 44, then (44-1)/3 = 14.33, rounded to 14.
	/// </summary>
	public int GetPartyLevel() {
		int returnVal = 1;
		int ii = 0;

		foreach (PlayerStats pStats in PhotonGameManager.instance.playersStats) {
			int t = 0;
			if (int.TryParse(pStats.powerLevel, out t)) {
				returnVal += t;
				ii++;
			}
		}

		if (ii == 0) return returnVal;

		returnVal = Mathf.RoundToInt((returnVal - 1) / (float)ii);

		return returnVal;
	}

	[PunRPC]
	public void RoomCompleted (bool fail) {
		if (fail == false) {
			// Loot spawns only on success. Both branches show the results and leave the room two
			// seconds later.
			GameRoomManager.instance.lootManager.SpawnItemFromDropList();
			PhotonGameManager.instance.ShowLevelResults(true);
			StartCoroutine(SmallDelay());
		}
		else {
			PhotonGameManager.instance.ShowLevelResults(false);
			StartCoroutine(SmallDelay());
		}
	}

	IEnumerator SmallDelay() {
		yield return new WaitForSeconds(2f);
		PhotonGameManager.instance.LeavePartyRoom();
	}

	[PunRPC]
	public void PlayerKickedFromParty(string playerName) {
		// Only the client whose name matches leaves, handing CreatePartyRoom to LeavePartyRoom.
		if ( PlayFabTesting.instance.playerName.Equals(playerName) ) {
			PhotonGameManager.instance.LeavePartyRoom( PhotonGameManager.instance.CreatePartyRoom );
		}
	}

	[PunRPC]
	public void ShowCountdown(int time) {
		StartCoroutine( CountdownEnumerator(time, string.Empty) );
	}

	[PunRPC]
	public void CurrentMapIs(string mapName) {
		selectedMap = mapName;

		// Clients already on this scene skip the reload, so repeated CurrentMapIs calls do no
		// harm.
		if(SceneManager.GetActiveScene().name.Equals( mapName ) == false ) {
			StartCoroutine (SceneLoader(mapName));
		}
	}

	public IEnumerator SceneLoader(string mapName) {
		PhotonGameManager.instance.ShowMapLoadingScreen();
		yield return new WaitForSeconds(1.0f);

		Debug.Log("loading level: " + mapName);
		PhotonNetwork.LoadLevel(mapName);
   
		// Waits frame by frame for Photon's message queue to run again before marking the level
		// loaded and the room status as started.
		while(PhotonNetwork.isMessageQueueRunning == false)
		{
			yield return null;
		}

		PhotonGameManager.instance.LevelIsLoaded();

        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "status", ePartyStatus.started } });

		// The damage listener is attached only after this wait, so earlier health changes aren't
		// sent.
		yield return new WaitForSeconds(3f);
		GameRoomManager.instance.localPlayerLivingForm.takeDamage_Event.AddListener(LocalPlayerHealthChanged);

		PhotonGameManager.instance.HideMapLoadingScreen();
	}



	[PunRPC]
	public void WhatMapToLoad() {
		// Replies to all other clients, not just the one that asked.
		m_PhotonView.RPC( "CurrentMapIs", PhotonTargets.Others, selectedMap );
	}

	[PunRPC]
	public void WhatsYourNamesAndStats_RPC() {
		CharacterStatsChanged();
	}

	[PunRPC]	//this RPC is where we update information
	public void UpdatePartyInterfaceStats_RPC( string in_MemberName,
		string in_mhWeaponName, string in_ohWeaponName, string in_meWeaponName,
		string in_hArmorName, string in_bArmorName, string in_lArmorName,
		string playerIconId,
		string mainHandColors, string offHandColors, string meleeColors,
		string headColors, string bodyColors, string legsColors,
		string powerLevel
		) {

		PhotonGameManager.instance.UpdatePartyInterfaceStats(
			in_MemberName,
			in_mhWeaponName,
			in_ohWeaponName,
			in_meWeaponName,
			in_hArmorName,
			in_bArmorName,
			in_lArmorName,
			playerIconId,
			mainHandColors, offHandColors, meleeColors,
			headColors, bodyColors, legsColors,
			powerLevel);
	}

	[PunRPC]	//this RPC is where we update information
	public void UpdatePlayerStats_RPC(string in_MemberName, float in_healthPercent) {
		PhotonGameManager.instance.UpdatePartyMemberHealthStats(in_MemberName, in_healthPercent);
	}
}
