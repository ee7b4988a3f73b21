/*
 * Plays the hub, level and audio features from the start's scenes and checks what they show, save
 * and send. Most tests reach the hub with ToHub (and the level with ToMap), drive the interface
 * with command strings given to Do ("click", "type", "wait"), and read screens back as "Label:
 * value" text through Show. Saved choices are checked in PlayFab's user data, and server requests
 * are checked in the log lines that Printed captures. The PlayFabTesting inventory is shared by
 * every step of a test, so its instance order fixes which cell a "PickItem#n" press hits. Nearly
 * every test ends by asserting that Host.Exceptions is empty, so a swallowed error anywhere in the
 * run fails it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dalvinia;
using GameStart;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>The hub's inventory, card and colour screens, the level's loot, the menus and the audio,
    /// played from the start's scenes through the console device.</summary>
    public class InventoryTests : HostTest
    {
        // ---- helpers ----------------------------------------------------------------------------

        /// <summary>What the program prints (Debug.Log, the PlayFab stand-in's CloudScript calls) while act runs.</summary>
        static string Printed(Action act)
        {
            // Console.Out is swapped for a StringWriter only while act runs. The finally block
            // restores the old writer even when act throws, so a failing assertion inside act does
            // not leave later output captured.
            TextWriter old = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try { act(); }
            finally { Console.SetOut(old); }
            return captured.ToString();
        }

        /// <summary>The active object of that name's component.</summary>
        static T Named<T>(string name) where T : Component
        {
            // The activeInHierarchy filter picks the shown copy when hidden objects share the
            // name. First throws when nothing matches, so a missing or hidden panel fails the test
            // here rather than later.
            return Object.FindObjectsOfType<T>().First(c => c.name == name && c.gameObject.activeInHierarchy);
        }

        /// <summary>The cells that the active list of that name shows.</summary>
        static T[] Cells<T>(string list) where T : Component
        {
            // The list's content holder must be named after the list plus "Content", for example
            // "InventoryItems" gives "InventoryItemsContent". Children are read in sibling order,
            // so the arrays the tests compare follow the on-screen order.
            Transform content = Named<Transform>(list).Find(list + "Content");
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<T>()).ToArray();
        }

        /// <summary>
        /// Each cell gives one entry. Two instances shown as two cells appear twice, as the two
        /// "Rifle" entries below do.
        /// </summary>
        static string[] ItemNames(string list) { return Cells<UIInventoryItem>(list).Select(c => c.nameText.text).ToArray(); }

        static string[] CardNames(string list) { return Cells<UIInventoryCard>(list).Select(c => c.nameText.text).ToArray(); }

        /// <summary>
        /// Returns the nth instance (counted from 0) of that item id, in PlayFabTesting's inventory
        /// order. ElementAt throws when fewer instances are owned.
        /// </summary>
        static ItemInstance Owned(string itemId, int nth = 0)
        {
            return PlayFabTesting.instance.playerInventory.Inventory.Where(i => i.ItemId == itemId).ElementAt(nth);
        }

        /// <summary>The account's user data as PlayFab keeps it.</summary>
        static string UserData(string key)
        {
            // The callbacks fill value when the request answers, and the two-second wait gives it
            // time to do so. A missing key reads as "" and a failed request as "error", so an
            // assertion on the result fails with a readable value. If neither callback has run,
            // null is returned.
            string value = null;
            PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => value = r.Data.TryGetValue(key, out UserDataRecord v) ? v.Value : "", e => value = "error");
            Do("wait 2");
            return value;
        }

        // ---- inventory --------------------------------------------------------------------------

        [Fact]
        public void AfterLoginTheInventoryShowsTheBalancesAndTheOwnedItems()
        {
            // The tests below expect a starting account: 1000 Credits, 50 Cyberium, and the
            // fifteen cells listed next.
            ToHub();
            Do("click ShowInventory");

            // Show's text has the form "Label: value", so the part after ": " is the balance
            // itself.
            Assert.Equal("1000", Show("Credits").Split(": ")[1]);
            Assert.Equal("50", Show("Cyberium").Split(": ")[1]);
            // Weapons, armour, boxes and cards get one cell per instance, which is why the rifles
            // and the Sharp rounds appear twice. Scrap gets a single cell carrying its count, as
            // the next assertion shows with x10.
            Assert.Equal(new[] { "Rifle", "Rifle", "Pistol", "Sword", "Laser", "Weapon box", "Helmet", "Vest", "Greaves", "Sharp rounds", "Sharp rounds", "Quick hands", "Hot rounds", "Scrap", "Boggler" }, ItemNames("InventoryItems"));
            Assert.Contains("ItemCellName: Scrap\nItemCellCount: x10", Show("InventoryItems"));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// When no choice is saved, each of the six slots must hold the first owned instance of its
        /// kind, as Owned(id) with nth 0 returns it.
        /// </summary>
        [Fact]
        public void WithNothingSavedTheFirstOwnedItemOfEachSlotIsEquipped()
        {
            ToHub();

            PlayerInventoryRoom room = PlayerInventoryRoom.instance;
            Assert.Equal(Owned("rifle_01").ItemInstanceId, room.weaponParametersPrimary.ItemInstanceId);
            Assert.Equal(Owned("pistol_01").ItemInstanceId, room.weaponParametersSecondary.ItemInstanceId);
            Assert.Equal(Owned("sword_01").ItemInstanceId, room.weaponParametersMelee.ItemInstanceId);
            Assert.Equal(Owned("head_01").ItemInstanceId, room.weaponParametersHead.ItemInstanceId);
            Assert.Equal(Owned("body_01").ItemInstanceId, room.weaponParametersBody.ItemInstanceId);
            Assert.Equal(Owned("legs_01").ItemInstanceId, room.weaponParametersLegs.ItemInstanceId);
            // The weapon selection screen must show the same defaults by name.
            Do("click ShowModification");
            string shown = Show("WeaponSelection");
            Assert.Contains("PrimaryWeaponName: Rifle", shown);
            Assert.Contains("CharacterLegsName: Greaves", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APickedWeaponIsSavedToPlayFabAndEquippedAgainWhenTheHubLoadsAfresh()
        {
            ToHub();
            // The second rifle instance is used because the first one is already equipped, so a
            // save of it is a visible change.
            string second = Owned("rifle_01", 1).ItemInstanceId;
            Do("click ShowModification", "click SelectPrimaryWeapon");
            // The primary choice list holds only the primary-slot weapons: the two rifles and the
            // laser.
            Assert.Equal(new[] { "Rifle", "Rifle", "Laser" }, ItemNames("WeaponList"));

            // PickItem numbers count from 1, so #2 is the second rifle. The saved value is
            // "itemId,instanceId,1".
            Do("click PickItem#2", "click ChooseWeapon", "wait 5");
            Assert.Equal("rifle_01," + second + ",1", UserData("weapon_primary"));
            Assert.Equal(second, PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId);

            // A new session: nothing cached, the hub built again, the choice read back from PlayFab.
            PlayFabTesting.instance.userData = null;
            // Reloading the hub scene builds the room again. The 60-second wait covers the scene
            // load and the data requests before the slot is read.
            UnityEngine.SceneManagement.SceneManager.LoadScene(HubScene.Name);
            Do("wait 60");
            Assert.Equal(second, PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId);
            // The weapon card on the selection screen must hold the same instance as the room's
            // primary slot.
            Assert.Equal(second, PlayerInventoryRoom.instance.playerInventory.weaponSelectionInterface.weaponPrimaryCardUI.data.itemInstanceID);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AChoiceListShowsThePickedWeaponsStatsAndOpensWithNothingPicked()
        {
            ToHub();
            // PickItem#1 in the melee list is the sword.
            Do("click ShowModification", "click SelectMeleeWeapon", "click PickItem#1");
            Assert.StartsWith("ChoiceStats: 40 \n40 \n", Show("ChoiceStats")); // the sword's damage
            // This confirms the melee choice, so weapon_melee is saved before the primary list
            // opens.
            Do("click ChooseWeapon", "wait 5");

            // Confirmed with no pick, the primary choice takes its list's first weapon, not the sword.
            Do("click SelectPrimaryWeapon", "click ChooseWeapon", "wait 5");
            // Both keys are checked: the melee save kept the sword, and the primary save fell back
            // to the first rifle.
            Assert.Equal("rifle_01," + Owned("rifle_01").ItemInstanceId + ",1", UserData("weapon_primary"));
            Assert.Equal("sword_01," + Owned("sword_01").ItemInstanceId + ",1", UserData("weapon_melee"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheItemListFiltersByKindAndSearchesNamesAndTranslatedDescriptions()
        {
            ToHub();
            Do("click ShowInventory");

            // Each kind filter replaces the list with only the matching owned items, in inventory
            // order.
            Do("click ShowWeapons");
            Assert.Equal(new[] { "Rifle", "Rifle", "Pistol", "Sword", "Laser" }, ItemNames("InventoryItems"));
            Do("click ShowResources");
            Assert.Equal(new[] { "Scrap", "Boggler" }, ItemNames("InventoryItems"));
            Do("click ShowLootBoxes");
            Assert.Equal(new[] { "Weapon box" }, ItemNames("InventoryItems"));
            // The search "SALVAGED" finds Scrap only through its description, "Salvaged parts,
            // used for upgrades.", so case is ignored and descriptions are searched.
            Do("click ShowAllItems", "type SearchItems SALVAGED");
            Assert.Equal(new[] { "Scrap" }, ItemNames("InventoryItems"));
            // The lower-case "vest" matches the item named "Vest", again without regard to case.
            Do("type SearchItems vest");
            Assert.Equal(new[] { "Vest" }, ItemNames("InventoryItems"));
            // An empty search is typed first so the card filter is not also narrowed by "vest".
            Do("type SearchItems ", "click ShowCardItems");
            Assert.Equal(new[] { "Sharp rounds", "Sharp rounds", "Quick hands", "Hot rounds" }, ItemNames("InventoryItems"));
            Do("click ShowHeadArmor");
            Assert.Equal(new[] { "Helmet" }, ItemNames("InventoryItems"));
            // No owned item belongs to the craft kind, so the list comes back empty.
            Do("click ShowCraft");
            Assert.Empty(ItemNames("InventoryItems"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASelectedItemIsDescribedByItsKind()
        {
            ToHub();
            Do("click ShowInventory");

            // One picked cell gets a full description whose lines depend on its kind: a weapon
            // shows its price (CR), a resource shows its count.
            Do("click PickItem#1");
            Assert.Equal("type: weapon \nname: Rifle\nCR: 300\nAn automatic rifle: quick shots, a large magazine.\n", Named<TMPro.TextMeshProUGUI>("ItemDescription").text);
            // A second pick, #3 (the pistol), turns the description into a count of the picked
            // cells.
            Do("click PickItem#3");
            Assert.Equal("Selected items: 2", Named<TMPro.TextMeshProUGUI>("ItemDescription").text);

            // Pressing a picked cell again unpicks it, which leaves only #14, the scrap, picked.
            Do("click PickItem#1", "click PickItem#3", "click PickItem#14"); // the rifle and the pistol off, the scrap on
            Assert.Equal("type: resource \nname: Scrap\ncount: 10\nSalvaged parts, used for upgrades.\n", Named<TMPro.TextMeshProUGUI>("ItemDescription").text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SellingAsksTheServerToSellTheInstancesOfThePickedCells()
        {
            ToHub();
            Do("click ShowInventory");

            // #2 is the second rifle instance, matching Owned("rifle_01", 1) in the expected
            // request.
            Do("click PickItem#2"); // the second rifle, not the equipped first one
            // A single pick is sent as SellItem with one instance id.
            Assert.Contains("[PlayFab] CloudScript SellItem {\"itemInstanceId\":\"" + Owned("rifle_01", 1).ItemInstanceId + "\"}", Printed(() => Do("click SellItems", "wait 2")));
            // The first press unpicks the rifle. #6 is the weapon box, #10 the first Sharp rounds
            // card and #14 the scrap.
            Do("click PickItem#2", "click PickItem#6", "click PickItem#10", "click PickItem#14"); // the rifle off; the weapon box, a card and the scrap on
            string sold = string.Join(",", Owned("weapon_box_01").ItemInstanceId, Owned("card_damage_01").ItemInstanceId, Owned("scrap_01").ItemInstanceId);
            // Several picks are sent as SellItems, with the instance ids joined by commas in the
            // list's order.
            Assert.Contains("[PlayFab] CloudScript SellItems {\"itemInstancesId\":\"" + sold + "\"}", Printed(() => Do("click SellItems", "wait 2")));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void UpgradingAWeaponCostsTenBogglerPerTargetQualityAndAsksTheServer()
        {
            ToHub();
            Do("click ShowInventory");
            string rifle = Owned("rifle_01").ItemInstanceId;

            // The first rifle starts at quality 1, so the target is quality 2. At ten Boggler per
            // target quality the price is 2 × 10 = 20.
            Do("click PickItem#1", "click UpgradeWeapon");
            string shown = Show("WeaponUpgrade");
            Assert.Contains("UpgradeToQuality: 2", shown);
            Assert.Contains("price to upgrade is : 20(20) Boggler", shown);
            string printed = Printed(() => Do("click Upgrade", "wait 2"));
            Assert.Contains("[PlayFab] CloudScript UpgradeUserWeaponQuality {\"itemInstanceId\":\"" + rifle + "\"}", printed);
            // The answer (the call's log line) counts as done: the weapon shows its next quality.
            Assert.Equal(2, PlayerInventoryRoom.instance.playerInventory.weaponParameters.Single(p => p.ItemInstanceId == rifle).quality);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ALootBoxShowsItsDropOddsAndOpensOnTheServer()
        {
            ToHub();
            Do("click ShowInventory", "click ShowLootBoxes");
            string box = Owned("weapon_box_01").ItemInstanceId;

            // The odds for the three weapons shown are 40 + 35 + 25 = 100%.
            Do("click PickItem#1", "click LootBoxInfo", "wait 2");
            string odds = Show("LootBoxTable");
            Assert.Contains("rifle_01 </color> 40%", odds);
            Assert.Contains("pistol_01 </color> 35%", odds);
            Assert.Contains("sword_01 </color> 25%", odds);
            string printed = Printed(() => Do("click OpenLootBox", "wait 2"));
            // The request carries the picked box's instance id and the "weapons" catalog.
            Assert.Contains("[PlayFab] CloudScript UnlockContainer {\"itemId\":\"" + box + "\",\"catalog\":\"weapons\"}", printed);
            Assert.Empty(Host.Exceptions);
        }

        // ---- cards ------------------------------------------------------------------------------

        [Fact]
        public void TheCardLibraryListsTheOwnedCardsByTypeAndSearch()
        {
            ToHub();
            Do("click ShowCards");

            // The card library groups copies: Sharp rounds appears once, with its two copies shown
            // as x2 on the next line, unlike the inventory's two cells.
            Assert.Equal(new[] { "Sharp rounds", "Quick hands", "Hot rounds" }, CardNames("CardList"));
            Assert.Contains("CardCellName: Sharp rounds\nCardCellDescription:  + 0.10 damage\n\nCardCellCopies: x2", Show("CardList"));
            // Deimos, Phobos and Mars filters split the owned cards by type. No owned card is a
            // Mars card.
            Do("click ShowDeimosCards");
            Assert.Equal(new[] { "Sharp rounds", "Hot rounds" }, CardNames("CardList"));
            Do("click ShowPhobosCards");
            Assert.Equal(new[] { "Quick hands" }, CardNames("CardList"));
            Do("click ShowMarsCards");
            Assert.Empty(CardNames("CardList"));
            // The search "RELOAD" leaves only Quick hands, so it matches without regard to case.
            Do("click ShowAllCards", "type SearchCards RELOAD");
            Assert.Equal(new[] { "Quick hands" }, CardNames("CardList"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ACardGoesOnlyIntoAnOpenSlotOfItsType()
        {
            ToHub();
            Do("click ShowModification", "click ModifyPrimaryWeapon");
            WeaponParameters rifle = PlayerInventoryRoom.instance.weaponParametersPrimary;
            // A quality 1 weapon opens only its last slot, a Deimos one.
            string slots = Show("WeaponCards");
            // Slots 0 to 4 must each be labelled locked, and slot 5 must carry no lock label at
            // all.
            Assert.Equal(5, Enumerable.Range(0, 5).Count(i => slots.Contains("SlotLocked" + i + ": locked")));
            Assert.DoesNotContain("SlotLocked5", slots);

            // Phobos goes in slots 1 and 2, both locked: a double tap finds no place, a drop on the Deimos slot is refused.
            Do("click InsertCard#2", "click PickCard#2", "click DropCardInSlot5");
            // Both refusals must leave every slot's cardID empty.
            Assert.All(rifle.weaponCards, c => Assert.Equal("", c.cardID));

            // A double tap on Sharp rounds (Deimos) finds slot 5, the only open Deimos slot.
            Do("click InsertCard#1");
            Assert.Equal("card_damage_01", rifle.weaponCards[5].cardID);
            Assert.Contains("SlotCard5Name: Sharp rounds", Show("WeaponCards"));
            // After the insert the library lists only the other two cards.
            Assert.Equal(new[] { "Quick hands", "Hot rounds" }, CardNames("CardLibrary"));

            // The Phobos card dropped on it leaves the Deimos card in its place; a Deimos card dropped on a locked Deimos slot stays out.
            Do("click PickCard#1", "click DropCardInSlot5", "click PickCard#2", "click DropCardInSlot4");
            Assert.Equal("card_damage_01", rifle.weaponCards[5].cardID);
            Assert.Equal("", rifle.weaponCards[4].cardID);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AppliedCardsAreSentToTheServerAndCancelledOnesGoBack()
        {
            ToHub();
            string rifle = PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId;
            string card = Owned("card_damage_01").ItemInstanceId;
            Do("click ShowModification", "click ModifyPrimaryWeapon");

            Do("click InsertCard#1");
            // The applied slots are sent as six comma-joined card instance ids, one per slot 0 to
            // 5: five empty ones, then the card in slot 5.
            string printed = Printed(() => Do("click ApplyCards", "wait 2"));
            Assert.Contains("[PlayFab] CloudScript InsertCardsInWeapon {\"itemInstanceId\":\",,,,," + card + "\",\"weaponItemInstanceId\":\"" + rifle + "\"}", printed);
            // Applying also closes the card modification panel.
            Assert.False(Named<Transform>("Modification").Find("CardModification").gameObject.activeSelf);

            // The server keeps its own copy (its CloudScript is not rebuilt): the weapon holds no card
            // when reloaded, and a cancelled placement goes back to that.
            Do("wait 40", "click ModifyPrimaryWeapon");
            // The damage is recorded before the insert, so the cancel can be checked against it
            // within 3 decimal places.
            float damage = PlayerInventoryRoom.instance.weaponParametersPrimary.weaponStats.damage.damageImpact;
            Do("click InsertCard#1", "click CancelCards");
            Assert.Equal(damage, PlayerInventoryRoom.instance.weaponParametersPrimary.weaponStats.damage.damageImpact, 3);
            Do("click ModifyPrimaryWeapon");
            // After the cancel, the reopened weapon must again hold no card in slot 5, and the
            // library must list all three cards.
            Assert.Equal("", PlayerInventoryRoom.instance.weaponParametersPrimary.weaponCards[5].cardID);
            Assert.DoesNotContain("SlotCard5Name", Show("WeaponCards"));
            Assert.Equal(new[] { "Sharp rounds", "Quick hands", "Hot rounds" }, CardNames("CardLibrary"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void EjectingASavedCardShowsItsPriceAndAsksTheServerOnce()
        {
            ToHub();
            string sword = PlayerInventoryRoom.instance.weaponParametersMelee.ItemInstanceId;
            Do("click ShowModification", "click ModifyMeleeWeapon");
            // The sword starts with Weak spot (card_crit_01) saved in slot 5.
            Assert.Contains("SlotCard5Name: Weak spot", Show("WeaponCards"));

            Do("click SlotCard5", "click EjectCard");
            // The part after ": " is the ejection price, shown as "10(50)".
            Assert.Equal("10(50)", Show("EjectionCost").Split(": ")[1]);
            string printed = Printed(() => Do("click ConfirmEject", "wait 2"));
            Assert.Contains("[PlayFab] CloudScript EjectCardFromWeapon {\"cardId\":\"card_crit_01\",\"weaponInstanceId\":\"" + sword + "\"}", printed);

            // The server keeps the card (its CloudScript is not rebuilt); a later sale's reload leaves it be.
            Do("wait 40", "click CancelCards", "click ModifyMeleeWeapon", "click CancelCards", "click ShowInventory", "click PickItem#3", "click SellItems", "wait 40");
            Assert.Equal("card_crit_01", PlayerInventoryRoom.instance.weaponParametersMelee.weaponCards[5].cardID);
            Assert.Empty(Host.Exceptions);
        }

        // ---- colours ----------------------------------------------------------------------------

        [Fact]
        public void AWeaponsOrArmoursPickedColoursAreSentToTheServerWithItsSavedOnes()
        {
            ToHub();
            string rifle = PlayerInventoryRoom.instance.weaponParametersPrimary.ItemInstanceId;
            Do("click ShowModification", "click CustomisePrimaryWeapon");
            // The customise screen shows the weapon's item id, not its display name.
            Assert.Equal("CustomisedWeaponName: rifle_01", Show("CustomisedWeaponName"));

            // PickColor numbers count from 1, so #3 is palette index 2 ("c:2", red). The colour
            // panel must close after a pick.
            Do("click WeaponColor2", "click PickColor#3");
            Assert.Equal(Color.red, Named<Image>("WeaponColor2").color);
            Assert.False(Named<Transform>("HubMenu").Find("ColorSelection").gameObject.activeSelf);
            string printed = Printed(() => Do("click SaveWeaponColors", "wait 40"));
            // Each of the three colours is written followed by a comma, and unset ones are empty:
            // "" + "," + "c:2," + "," gives ",c:2,,".
            Assert.Contains("[PlayFab] CloudScript UpdateWeaponColors {\"ColorsString\":\",c:2,,\",\"weaponItemInstanceId\":\"" + rifle + "\"}", printed);

            // The helmet (saved "c:2,c:3,c:4"): its first colour picked, the rifle's pick left behind.
            Do("click CustomiseHead", "click WeaponColor1", "click PickColor#2");
            printed = Printed(() => Do("click SaveWeaponColors", "wait 2"));
            Assert.Contains("[PlayFab] CloudScript UpdateWeaponColors {\"ColorsString\":\"c:1,c:3,c:4,\",\"weaponItemInstanceId\":\"" + Owned("head_01").ItemInstanceId + "\"}", printed);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void CharacterColoursAreSavedInTheUserDataAndShownAgainFromIt()
        {
            ToHub();
            // The Greys palette writes a "g" prefix, so its second entry is saved as "g:1"
            // (Color.gray).
            Do("click ShowCharacterCustomisation", "click CharacterColor1", "click Greys", "click PickColor#2");
            Assert.Equal(Color.gray, Named<Image>("CharacterColor1").color);
            Do("click SaveCharacterColors", "wait 2");
            // Three character colours, each followed by a comma, give "g:1,,," when only the first
            // is set.
            Assert.Equal("g:1,,,", UserData("CharacterColors"));

            UnityEngine.SceneManagement.SceneManager.LoadScene(HubScene.Name);
            Do("wait 60", "click ShowCharacterCustomisation");
            Assert.Equal(Color.gray, Named<Image>("CharacterColor1").color);
            // A colour with no saved value shows as white after the reload.
            Assert.Equal(Color.white, Named<Image>("CharacterColor2").color);
            // PickColor#1 in the default palette is "c:0". Saving keeps the reloaded "g:1" in
            // front of it.
            Do("click CharacterColor2", "click PickColor#1", "click SaveCharacterColors", "wait 2");
            Assert.Equal("g:1,c:0,,", UserData("CharacterColors"));
            Assert.Empty(Host.Exceptions);
        }

        // ---- the level's loot -------------------------------------------------------------------

        [Fact]
        public void AWonRoomGrantsAnItemFromTheDropListAndTheResultsListIt()
        {
            ToHub();
            ToMap();

            // The room rules report the task done (PartyManager.RoomComplete).
            // The level's drop list holds scrap, a card and a weapon box; one of them is drawn.
            string printed = Printed(() => { PhotonGameManager.instance.partyManager.RoomComplete(); Do("wait 2"); });
            Assert.Equal("LevelResultsHeader: U WIN", Show("LevelResultsHeader"));
            // Each possible grant request is mapped to the result cell it must produce.
            // Assert.Single then requires that exactly one of the three was sent, and the results
            // list must show that item.
            var shown = new Dictionary<string, string>
            {
                ["AddResource {\"resourceId\":\"scrap_01\",\"count\":5}"] = "ItemCellName: Scrap\nItemCellCount: x5",
                ["AddCard {\"cardId\":\"card_damage_01\"}"] = "ItemCellName: Sharp rounds",
                ["AddWeaponBox {\"weaponId\":\"weapon_box_01\",\"count\":1,\"levelMax\":10,\"catalog\":\"weapons\"}"] = "ItemCellName: Weapon box"
            };
            string granted = Assert.Single(shown.Keys, call => printed.Contains("[PlayFab] CloudScript " + call));
            Assert.Contains(shown[granted], Show("LevelResultsItems"));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>A loot prefab as a level would hold it: a trigger the player's collector touches.</summary>
        static GameObject LootPrefab(string name, ELootDropItemType type, string itemId, int count = 1)
        {
            // The object gets a trigger sphere with a kinematic Rigidbody, because Unity reports
            // trigger contacts only when one of the pair has a Rigidbody; the kinematic flag keeps
            // physics from moving it.
            return Host.Prefab("Test/" + name, go =>
            {
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Rigidbody>().isKinematic = true;
                var loot = go.AddComponent<LootDropItem>();
                loot.itemType = type;
                loot.itemId = itemId;
                loot.count = count;
            });
        }

        /// <summary>The local player in the level, with the loot collector that its prefab would carry.</summary>
        static CharacterStats PlayerWithCollector()
        {
            CharacterStats player = GameRoomManager.instance.localPlayerObject.GetComponent<CharacterStats>();
            // The collector is a child of the player with a trigger reach of radius 4. Its player
            // field is set by hand.
            var collector = new GameObject("LootCollector").AddComponent<LootCollector>();
            collector.transform.SetParent(player.transform, false);
            var reach = collector.gameObject.AddComponent<SphereCollider>();
            reach.isTrigger = true;
            reach.radius = 4f;
            collector.player = player;
            return player;
        }

        [Fact]
        public void AnEnemysLootDropsByChanceAndThePlayerPicksItUp()
        {
            ToHub();
            ToMap();
            CharacterStats player = PlayerWithCollector();
            var drop = new GameObject("DeadEnemy").AddComponent<EnemyLootDrop>();
            // The drop point is placed 3 units from the player, inside the collector's 4-unit
            // reach, so the loot can be collected without moving the player.
            drop.transform.position = player.transform.position + new Vector3(3f, 0f, 0f);
            drop.dropPoint = drop.transform;
            // A chance of 100 makes the card drop on every call and a chance of 0 keeps the scrap
            // from ever dropping, so the outcome is fixed.
            drop.dropTable = new[]
            {
                new EnemyLootDropItem { prefab = LootPrefab("Card", ELootDropItemType.card, "card_fire_01"), chance = 100f },
                new EnemyLootDropItem { prefab = LootPrefab("Scrap", ELootDropItemType.resource, "scrap_01", 3), chance = 0f }
            };
            drop.healthDrop.prefab = LootPrefab("Health", ELootDropItemType.health, "", 25);
            player.livingForm.health = 5f; // below minHealth, 10% of the maximum: a health pack drops for sure

            string printed = Printed(() => { drop.DropLoot(); Do("wait 5"); });
            Assert.Single(Object.FindObjectsOfType<LootDropItem>(), l => l.itemType == ELootDropItemType.card);
            Assert.DoesNotContain(Object.FindObjectsOfType<LootDropItem>(), l => l.itemType == ELootDropItemType.resource);
            // The output of both waits is joined, so the AddCard line is found whichever wait
            // printed it.
            printed += Printed(() => Do("wait 50"));
            Assert.Contains("[PlayFab] CloudScript AddCard {\"cardId\":\"card_fire_01\"}", printed);
            Assert.Equal("card_fire_01", GameRoomManager.instance.GetCollectedItemsList().Single().itemId);
            // The health pack adds its count to the health: 5 + 25 = 30.
            Assert.Equal(30f, player.livingForm.health);
            // Every dropped item must be gone once it has been collected.
            Assert.Empty(Object.FindObjectsOfType<LootDropItem>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AFloatingTextShowsOverItsPlaceOnTheHud()
        {
            ToHub();
            ToMap();
            Transform player = GameRoomManager.instance.localPlayerObject.transform;

            FloatingTextController.CreateFloatingText("+3 scrap", player, Vector3.zero, EDamageType.slash);
            FloatingText shown = Object.FindObjectsOfType<FloatingText>().Single();
            Assert.Equal("+3 scrap", shown.damageText.text);
            // The text must be placed on the HUD canvas.
            Assert.Same(GameRoomManager.instance.gameRoomControlsManager.canvasObject.transform, shown.transform.parent);
            Vector3 screen = GameRoomManager.instance.playerCamera.WorldToScreenPoint(player.position);
            // With a zero offset its screen position must equal the camera's projection of the
            // player, compared on x and y only.
            Assert.Equal(new Vector2(screen.x, screen.y), (Vector2)shown.transform.position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheFightMusicPlaysWhileARoomsDoorsAreShut()
        {
            ToHub();
            ToMap();
            FMOD.Studio.EventInstance battle = factoryAudio.Instance.battleMusicEvent;
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, State(battle));

            LevelGenerator level = GameRoomManager.instance.levelGenerator;
            // The test takes the first tile whose idInArrays is not 777 and whose tileIndex is not
            // negative.
            LevelTile room = AllTiles().First(t => t.idInArrays != 777 && t.tileIndex >= 0);
            level.CloseDoorsOnTile(room);
            Do("wait 1");
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, State(battle));
            level.OpenDoorsOnTile(room, true);
            Do("wait 1");
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, State(battle));
            Assert.Empty(Host.Exceptions);
        }

        static FMOD.Studio.PLAYBACK_STATE State(FMOD.Studio.EventInstance e)
        {
            // The playback state comes back through an out parameter, and this wrapper returns it
            // so assertions can compare it directly.
            e.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return state;
        }

        [Fact]
        public void BrokenObjectsSpawnLootByWeightAndNeverAZeroWeightOne()
        {
            // Scenery.Room sets up a room without the hub, so no login or scene load is needed
            // here.
            GameRoomManager room = Scenery.Room();
            room.lootManager = room.gameObject.AddComponent<LootManager>();
            room.lootManager.lootFromSimpleContainers = new[]
            {
                new LootManagerItem { prefab = Host.Prefab("Test/Never", go => { }), weightChance = 0 },
                new LootManagerItem { prefab = Host.Prefab("Test/Rare", go => { }), weightChance = 1 },
                new LootManagerItem { prefab = Host.Prefab("Test/Common", go => { }), weightChance = 3 }
            };

            // DestructableObject.TakenDamage asks the room for loot where the object broke.
            for (int i = 0; i < 400; i++) room.LootSpawn(new Vector3(1f, 0f, 2f), 1);
            Transform[] spawned = Object.FindObjectsOfType<Transform>();
            // Names are matched by prefix, so any suffix on the spawned copies does not matter.
            int Count(string name) => spawned.Count(t => t.name.StartsWith(name));
            Assert.Equal(0, Count("Never"));
            Assert.InRange(Count("Rare"), 60, 140);
            // Rare and Common together account for all 400 calls, so each call with a count of 1
            // spawns exactly one object.
            Assert.Equal(400, Count("Rare") + Count("Common"));
            Assert.All(spawned.Where(t => t.name.StartsWith("Common")), t => Assert.Equal(new Vector3(1f, 0f, 2f), t.position));
        }

        [Fact]
        public void ASkinShowsOnlyTheChosenPartsOfTheNamedArmour()
        {
            // Each skin gets three new, active part objects.
            PlayerSkinDatabaseItem Skin(string name) => new PlayerSkinDatabaseItem
            {
                skinName = name, headObject = new GameObject(name + "Head"), bodyObject = new GameObject(name + "Body"), legsObject = new GameObject(name + "Legs")
            };
            PlayerSkinDatabaseItem armor1 = Skin("armor1"), armor2 = Skin("armor2");
            PlayerSkinDatabase skins = Spawn<PlayerSkinDatabase>(d => d.skins = new[] { armor1, armor2 }, "Skins");
            // After one frame the first skin must be fully shown and the second fully hidden.
            Host.Frame();
            Assert.True(armor1.headObject.activeSelf && armor1.bodyObject.activeSelf && armor1.legsObject.activeSelf);
            Assert.False(armor2.headObject.activeSelf || armor2.bodyObject.activeSelf || armor2.legsObject.activeSelf);

            // Passing body false shows armor2's head and legs, keeps its body hidden, and hides
            // every part of armor1.
            skins.EnableSkinPartsByName("armor2", body: false);
            Assert.True(armor2.headObject.activeSelf && armor2.legsObject.activeSelf);
            Assert.False(armor2.bodyObject.activeSelf || armor1.headObject.activeSelf || armor1.bodyObject.activeSelf || armor1.legsObject.activeSelf);
        }

        [Fact]
        public void TheHubShowcaseWearsTheEquippedArmourInItsColoursAsOneMesh()
        {
            ToHub();

            SkinnedMeshRenderer worn = Object.FindObjectsOfType<CharacterSkinnedMeshItem>().Single(s => s.name == "Showcase").GetComponent<SkinnedMeshRenderer>();
            Color[] colors = worn.sharedMesh.colors;
            // The three parts each have three vertices, so colors[0], colors[3] and colors[6] are
            // the first vertex of each helmet part, and the 18 vertices after index 8 belong to
            // the vest and greaves.
            Assert.Equal(27, colors.Length); // helmet, vest and greaves: three parts of a triangle each
            // The helmet's saved colours ("c:2,c:3,c:4" of the Basic palette) tint its parts; the others are unpainted.
            Assert.Equal(new[] { Color.red, Color.green, Color.blue }, new[] { colors[0], colors[3], colors[6] });
            Assert.All(colors.Skip(9), c => Assert.Equal(Color.white, c));
            Assert.Empty(Host.Exceptions);
        }

        // ---- menus ------------------------------------------------------------------------------

        [Fact]
        public void EachMenuButtonTogglesItsPanel()
        {
            ToHub();
            UIMenuSingleton menu = UIMenuSingleton.instance;

            Do("click ShowInventory");
            Assert.True(menu.uiInventory.activeSelf);
            Do("click CloseInventory");
            Assert.False(menu.uiInventory.activeSelf);
            // Opening one panel does not close another. A second press on ShowModification closes
            // only that panel.
            Do("click ShowCards", "click ShowModification");
            Assert.True(menu.uiCards.activeSelf && menu.uiModification.activeSelf);
            Do("click ShowModification");
            Assert.False(menu.uiModification.activeSelf);
            Assert.True(menu.uiCards.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AChatFromANewSenderOpensATabThatCanBeSelectedAndClosed()
        {
            ToHub();
            UI_TabGroup tabs = PhotonChatClient.instance.chatTabsGroup;
            Assert.Equal(new[] { "main" }, tabs.tabButtons.Select(t => t.tabName));

            // The 60-second wait lets the private message go out and come back before the tabs are
            // read.
            Do("click ShowPrivateMessage", "type privateMessageNameInput alice", "type privateMessageInput hello", "click SendPrivateMessage", "wait 60");
            UI_TabButton tab = tabs.tabButtons.Last();
            // The new tab is named "alice:alice" but labelled with the sender alone, and it does
            // not take the selection from main.
            Assert.Equal("alice:alice", tab.tabName);
            Assert.Equal("alice", tab.nameText.text);
            Assert.Equal("main", tabs.GetSelectedTabName());

            Do("click alice");
            Assert.Equal("alice:alice", tabs.GetSelectedTabName());
            Assert.False(tabs.tabButtons[0].isSelected);
            // Closing the selected tab removes its button and its object, and the selection falls
            // back to main.
            Do("click TabClose");
            Assert.Equal(new[] { "main" }, tabs.tabButtons.Select(t => t.tabName));
            Assert.Equal("main", tabs.GetSelectedTabName());
            Assert.Equal(1, tabs.tabsTransform.childCount);
            Assert.Empty(Host.Exceptions);
        }

        // ---- audio ------------------------------------------------------------------------------

        [Fact]
        public void AMusicBoxPlaysItsSoundsInTurnAndPausesItsAnimationWhenItWrapsAround()
        {
            // Spawn keeps the object inactive while the animator and sounds are set, so the box
            // sees them when it starts.
            MusicBox box = Spawn<MusicBox>(m =>
            {
                m.animator = m.gameObject.AddComponent<Animator>();
                m.musicBoxSounds = new[] { new MusicBoxSound { soundSrc = "event:/music/box_a" }, new MusicBoxSound { soundSrc = "event:/music/box_b" } };
                m.playOnStart = true;
            }, "MusicBox");
            Host.Frame();
            FMOD.Studio.EventInstance a = box.musicBoxSounds[0].soundEvent, b = box.musicBoxSounds[1].soundEvent;
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, State(a));
            // While the first sound plays, the animator speed is 0.
            Assert.Equal(0f, box.animator.speed);

            // Each PlayNext stops the current sound and starts the next. Going from the last sound
            // back to the first sets the speed to 0 again.
            box.PlayNext();
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, State(a));
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, State(b));
            Assert.Equal(1f, box.animator.speed);
            box.PlayNext();
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, State(a));
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, State(b));
            Assert.Equal(0f, box.animator.speed);
        }

        [Fact]
        public void TheBandsSpawnerLaysItsBandsOnASquareGrid()
        {
            GameObject band = Host.Prefab("Test/Band", go => { });
            // A field size of 2 gives 2 × 2 = 4 bands, spaced by the cell size of 2.
            AudioBandsSpawner spawner = Spawn<AudioBandsSpawner>(s => { s.prefabBand = band; s.bandFieldSize = 2; s.cellSize = 2f; }, "Bands");
            Host.Frame();
            Vector3[] at = Enumerable.Range(0, spawner.transform.childCount).Select(i => spawner.transform.GetChild(i).position).ToArray();
            // The spawner sits at the origin. Children come out with x in the outer order and z in
            // the inner: (0,0), (0,2), (2,0), (2,2).
            Assert.Equal(new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 2f), new Vector3(2f, 0f, 0f), new Vector3(2f, 0f, 2f) }, at);
        }

        [Fact]
        public void OnTheCardsScreenPicksChooseHowManyCopiesToSellAndOnePickOpensTheFusion()
        {
            ToHub();
            // Picking a card that has two copies opens the count dialog, whose maximum is the
            // number of copies.
            Do("click ShowCards", "click PickCard#1"); // two copies of Sharp rounds: how many?
            Assert.Contains("SelectionMaxCount: 2", Show("CardCount"));
            // Two presses on SelectMore reach the maximum of 2, and two presses on SelectLess stop
            // at 1.
            Do("click SelectMore", "click SelectMore");
            Assert.Equal("SelectionCount: 2", Show("SelectionCount").Split('\n')[0]);
            Do("click SelectLess", "click SelectLess");
            Assert.Equal("SelectionCount: 1", Show("SelectionCount").Split('\n')[0]);
            Do("click SelectMore", "click AcceptCount", "click PickCard#2");
            // The count is raised to 2 before being accepted. The second pick, Quick hands, adds
            // its own price.
            Assert.Equal("SellingCredits: 320", Show("SellingCredits")); // 2 x 100 + 120
            Assert.Equal("SellingCyberium: 32", Show("SellingCyberium"));

            // A second press drops a pick; the sale sends the copies chosen.
            Do("click PickCard#2");
            // Unpicking Quick hands leaves the two Sharp rounds copies: 2 × 100 = 200.
            Assert.Equal("SellingCredits: 200", Show("SellingCredits"));
            // The expected request lists every Sharp rounds instance, in inventory order.
            string sharp = string.Join(",", PlayFabTesting.instance.playerInventory.Inventory.Where(i => i.ItemId == "card_damage_01").Select(i => i.ItemInstanceId));
            Assert.Contains("[PlayFab] CloudScript SellItems {\"itemInstancesId\":\"" + sharp + "\"}", Printed(() => Do("click SellCards", "wait 2")));

            // A count of 0 typed into the field sells no copy, as its price says; a count below 0 is raised to 0.
            Do("click PickCard#1", "click PickCard#1", "type SelectionCount -2", "click AcceptCount");
            Assert.Equal("SellingCredits: 0", Show("SellingCredits"));
            Do("click PickCard#1", "click PickCard#1", "type SelectionCount 0", "click AcceptCount");
            Assert.Equal("SellingCredits: 0", Show("SellingCredits"));
            // With the count at 0 the sale sends an empty instance list.
            Assert.Contains("[PlayFab] CloudScript SellItems {\"itemInstancesId\":\"\"}", Printed(() => Do("click SellCards", "wait 2")));

            // The fusion previews the one picked card; BeginFusion is empty.
            Do("click OpenFusion");
            // The fusion screen names the picked card and shows a price of 0.
            Assert.Equal("FusionCardName: Sharp rounds", Show("FusionCardName"));
            Assert.Equal("FusionCredits: 0", Show("FusionCredits"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheWeaponsDatabaseHoldsThePlayersAndTheEnemiesWeapons()
        {
            ToHub();

            JSONWeapon rifle = WeaponsDatabase.instance.GetWeaponData("rifle_01");
            Assert.Equal("Rifle", rifle.textname);
            // The rifle's entry must carry its display name "Rifle" and a damage of 12.
            Assert.Equal(12f, rifle.damage);
            Assert.Equal(6f, WeaponsDatabase.instance.GetWeaponData("enemy_rifle").damage); // params/w_e, after params/w
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheDeathScreenHoldsTheCamerasDeathGlitchWhileItShows()
        {
            GameRoomManager room = Scenery.Room();
            room.playerCamera = new GameObject("PlayerCamera").AddComponent<Camera>();
            // The glitch component sits on the room's player camera with its own animator, which
            // the death screen is expected to reach.
            UI_CamGlitch glitch = room.playerCamera.gameObject.AddComponent<UI_CamGlitch>();
            glitch.animator = glitch.gameObject.AddComponent<Animator>();

            // Spawn activates the screen after adding it, so enabling it must set DeathGlitch, and
            // deactivating it must clear the flag.
            UIDeathScreen death = Spawn<UIDeathScreen>(name: "DeathScreen");
            Assert.True(glitch.animator.GetBool("DeathGlitch"));
            death.gameObject.SetActive(false);
            Assert.False(glitch.animator.GetBool("DeathGlitch"));
        }
    }
}
