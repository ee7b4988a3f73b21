/*
 * Drives a four-slot party panel and its context menu. Start caches each PartyMember's GameObject
 * and RectTransform, which UpdateParty and PartyMemberClick need, then calls UpdateParty. Slots
 * are filled from the public name fields and the stats PhotonGameManager holds for those names.
 * Clicking a slot toggles a menu with that player's weapon names and remembers the name, so a kick
 * can be passed to the party manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace dalvinia {
	public class PartyInterface : MonoBehaviour {

		/// <summary>
		/// Slots pair by number with the name, icon, object and RectTransform fields below.
		/// </summary>
		public PartyMember partyMember_1;
		public PartyMember partyMember_2;
		public PartyMember partyMember_3;
		public PartyMember partyMember_4;

		public string partyMemberName_1;
		public string partyMemberName_2;
		public string partyMemberName_3;
		public string partyMemberName_4;
		public string partyMemberPower_1;
		public string partyMemberPower_2;
		public string partyMemberPower_3;

		public Sprite partyMemberIcon_1 = null;
		public Sprite partyMemberIcon_2 = null;
		public Sprite partyMemberIcon_3 = null;
		public Sprite partyMemberIcon_4 = null;

		GameObject partyMemberObject_1;
		GameObject partyMemberObject_2;
		GameObject partyMemberObject_3;
		GameObject partyMemberObject_4;

		RectTransform partyMemberRectTransform_1;
		RectTransform partyMemberRectTransform_2;
		RectTransform partyMemberRectTransform_3;
		RectTransform partyMemberRectTransform_4;

		public GameObject partyMemberAddObject;

		public GameObject partyContextMenuObject;
		public RectTransform partyContextMenuRectTransform;

		public TextMeshProUGUI partyContextMenu_MHWeaponName;
		public TextMeshProUGUI partyContextMenu_OHWeaponName;
		public TextMeshProUGUI partyContextMenu_MEWeaponName;

		public GameObject partyContextMenu_LeaveGroupButton;
		public GameObject partyContextMenu_KickPlayerButton;

		public string selectedPlayerName;

		public GameObject partyInviteButtonObject;
		public GameObject partyCountdownButtonObject;
		public TextMeshProUGUI partyCountdownButtonText;
		public TextMeshProUGUI partyCountdownLocationNameText;

		/// <summary>
		/// When true, slot 1 stays hidden, and an empty slot 1 doesn't count as a free place.
		/// </summary>
		public bool hideFirstOne = true;

		void Start() {
			partyMemberObject_1 = partyMember_1.gameObject;
			partyMemberObject_2 = partyMember_2.gameObject;
			partyMemberObject_3 = partyMember_3.gameObject;
			partyMemberObject_4 = partyMember_4.gameObject;

			partyMemberRectTransform_1 = partyMemberObject_1.GetComponent<RectTransform>();
			partyMemberRectTransform_2 = partyMemberObject_2.GetComponent<RectTransform>();
			partyMemberRectTransform_3 = partyMemberObject_3.GetComponent<RectTransform>();
			partyMemberRectTransform_4 = partyMemberObject_4.GetComponent<RectTransform>();

			UpdateParty();
		}

		/// <summary>
		/// Resizes slots 1 to 3; slot 4 keeps its size.
		/// </summary>
		public void ShowFull() {
			partyMember_1.ToFullSize();
			partyMember_2.ToFullSize();
			partyMember_3.ToFullSize();
		}

		public void ShowSmall() {
			partyMember_1.ToSmallSize();
			partyMember_2.ToSmallSize();
			partyMember_3.ToSmallSize();
		}

		public void LeaveParty() {
			PhotonGameManager.instance.LeavePartyRoom();
		}

		public void KickSelectedPartyMember() {
			// The party manager sends the kick only if its PhotonView is owned locally.
			PhotonGameManager.instance.partyManager.TryToKick(selectedPlayerName);
		}

		public void PartyMemberClick(int in_id) {
			// A click while the menu is open just closes it, whichever slot was clicked.
			if (partyContextMenuObject.activeInHierarchy) {
				partyContextMenuObject.SetActive(false);
			}
			else {
				partyContextMenuObject.SetActive(true);

				if (in_id == 1) {
					selectedPlayerName = partyMemberName_1;
					// The menu is placed 85 units below the clicked slot.
					partyContextMenuRectTransform.position = partyMemberRectTransform_1.position + new Vector3(0, -85, 0);
				}
				else if (in_id == 2) {
					selectedPlayerName = partyMemberName_2;
					partyContextMenuRectTransform.position = partyMemberRectTransform_2.position + new Vector3(0, -85, 0);
				}
				else if (in_id == 3) {
					selectedPlayerName = partyMemberName_3;
					partyContextMenuRectTransform.position = partyMemberRectTransform_3.position + new Vector3(0, -85, 0);
				}
				else if (in_id == 4) {
					selectedPlayerName = partyMemberName_4;
					partyContextMenuRectTransform.position = partyMemberRectTransform_4.position + new Vector3(0, -85, 0);
				}

				// An id outside 1 to 4 keeps the previous name and position, so the menu shows the
				// last selected player's weapons.
				PlayerStats stats = PhotonGameManager.instance.GetPlayerStats(selectedPlayerName);

				partyContextMenu_MHWeaponName.text = stats.mhWeaponName;
				partyContextMenu_OHWeaponName.text = stats.ohWeaponName;
				partyContextMenu_MEWeaponName.text = stats.meWeaponName;
			}
		}

		public void UpdatePartyHealth () {
			PlayerStats stats_1 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_1);
			PlayerStats stats_2 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_2);
			PlayerStats stats_3 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_3);
                
			// Health is refreshed only for named slots 1 to 3.
			if (partyMemberName_1.Length > 0) partyMember_1.SetHealth(stats_1.healthPercent);
			if (partyMemberName_2.Length > 0) partyMember_2.SetHealth(stats_2.healthPercent);
			if (partyMemberName_3.Length > 0) partyMember_3.SetHealth(stats_3.healthPercent);
		}
    
		public void UpdateParty() {
			// Cleared when a counted slot is empty, which turns on the add-member button.
			bool everyoneThere = true;

			PlayerStats stats_1 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_1);
			PlayerStats stats_2 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_2);
			PlayerStats stats_3 = PhotonGameManager.instance.GetPlayerStats(partyMemberName_3);

			// With hideFirstOne true, a named slot 1 is still hidden and leaves everyoneThere
			// alone. With it false, an empty slot 1 clears everyoneThere.
			if ((partyMemberName_1.Length > 0) && (hideFirstOne == false)) {
				partyMemberObject_1.SetActive(true);
				partyMember_1.SetName(partyMemberName_1);
				partyMember_1.SetPower(stats_1.powerLevel);
				partyMember_1.SetHealth(stats_1.healthPercent);
				partyMember_1.SetImageSprite( PhotonChatClient.instance.iconsDatabase.GetIcon(stats_1.playerIconId).iconSprite );
				// Only slot 1 also pushes its stats to GameRoomManager.
				GameRoomManager.instance.UpdatePlayerByStats(stats_1);
			}
			else {   //deactivate player one object
				// Before Start caches the objects this is null and is skipped, and then the slot
				// doesn't clear everyoneThere.
				if (partyMemberObject_1) {
					if (hideFirstOne == false) {
						everyoneThere = false;
					}
					partyMemberObject_1.SetActive(false);
				}
			}

			if (partyMemberName_2.Length > 0) {
				partyMemberObject_2.SetActive(true);
				partyMember_2.SetName(partyMemberName_2);
				partyMember_2.SetPower(stats_2.powerLevel);
				partyMember_2.SetHealth(stats_2.healthPercent);
				partyMember_2.SetImageSprite( PhotonChatClient.instance.iconsDatabase.GetIcon(stats_2.playerIconId).iconSprite );
			}
			else {   //deactivate player two object
				if (partyMemberObject_2) {
					everyoneThere = false;
					partyMemberObject_2.SetActive(false);
				}
			}

			if (partyMemberName_3.Length > 0) {
				partyMemberObject_3.SetActive(true);
				partyMember_3.SetName(partyMemberName_3);
				partyMember_3.SetPower(stats_3.powerLevel);
				partyMember_3.SetHealth(stats_3.healthPercent);
				partyMember_3.SetImageSprite( PhotonChatClient.instance.iconsDatabase.GetIcon(stats_3.playerIconId).iconSprite );
			}
			else {   //deactivate player three object
				if (partyMemberObject_3) {
					everyoneThere = false;
					partyMemberObject_3.SetActive(false);
				}
			}

			// Slot 4 sets no stats and takes its sprite from partyMemberIcon_4. An empty slot 4
			// never counts as a free place.
			if (partyMemberName_4.Length > 0) {
				partyMemberObject_4.SetActive(true);
				partyMember_4.SetName(partyMemberName_4);
				partyMember_4.SetImageSprite(partyMemberIcon_4);
			}
			else {   //deactivate player four object
				if (partyMemberObject_4) {
					partyMemberObject_4.SetActive(false);
				}
			}

			if (everyoneThere == false) {
				partyMemberAddObject.SetActive(true);
			}
			else {
				partyMemberAddObject.SetActive(false);
			}
		}
	}
}
