/*
 * Tests for individual game classes, each exercised the way the game's own callers use it. Objects
 * are assembled with Spawn, Build and Host.Prefab, a frame or some simulated seconds are advanced,
 * and the visible outcome is checked. The topics are the attack marker's target lead, the reload
 * bar, enemy skin tinting, the kill-task HUD text, the route to the exit, the party panel's icons
 * and health bars, card library display and slotting, the character equipment panel, and mesh
 * combining by material. Shared helpers build the HUD, party panel, card cells, translations and
 * item cells the tests depend on, and each test ends by requiring no host exceptions.
 */
using System.Linq;
using dalvinia;
using GameStart;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's own classes that were written from their callers, each exercised the way those
    /// callers use it.
    /// </summary>
    public class GameTypesTests : HostTest
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this constructor clears the singletons
        /// before each test. That stops one test's managers leaking into the next.
        /// </summary>
        public GameTypesTests()
        {
            // The game's singletons are static fields that a fresh host does not clear.
            GameRoomManager.instance = null;
            PhotonGameManager.instance = null;
            PhotonChatClient.instance = null;
            TranslationsManager.instance = null;
            WeaponsDatabase.instance = null;
            PlayerInventoryRoom.instance = null;
            PlayFabTesting.instance = null;
        }

        // ---- combat ------------------------------------------------------------------------------

        [Fact]
        public void AttackMarkerLeadsAMovingTargetAndLetsGoWhenCleared()
        {
            // CharacterFight.Start makes the marker from its prefab; EnemiesSelection hands it the enemy.
            GameObject markerPrefab = Host.Prefab("AttackMarker", go => go.AddComponent<PlayerAttackTarget>());
            // The marker comes from the registered prefab, as in the game, rather than being built
            // directly.
            PlayerAttackTarget marker = Object.Instantiate(markerPrefab).GetComponent<PlayerAttackTarget>();
            LivingForm enemy = Spawn<LivingForm>(name: "enemy");
            enemy.transform.position = new Vector3(10f, 0f, 0f);
            // The enemy moves along +z at 5 units per second under physics, giving the marker a
            // moving target to lead.
            enemy.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 5f);

            // Setting a target also fills in the target's LivingForm.
            marker.SetTarget(enemy.gameObject);
            Assert.Same(enemy, marker.targetLivingForm);
            Seconds(0.5f);

            // Weapon and CharacterFight.Shoot aim where the target will be predictionTime from now.
            Vector3 lead = enemy.transform.position + new Vector3(0f, 0f, 5f) * marker.predictionTime;
            // The prediction is taken from the enemy's position after 0.5 s of motion: current
            // position plus 5 × predictionTime along z, within 0.01.
            Assert.InRange(Vector3.Distance(lead, marker.GetPredictedPosition()), 0f, 0.01f);

            marker.SetTarget(null);
            // Clearing must null all three target references together.
            Assert.True(marker.target == null && marker.targetGameObject == null && marker.targetLivingForm == null);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ReloadBarStretchesWithTheReloadAndHidesWhenItIsDone()
        {
            ReloadingIndicator indicator = Spawn<ReloadingIndicator>(r =>
            {
                r.progressBar = Build.Object("bar", r.transform).transform;
                r.progressBar.localScale = new Vector3(2f, 0.2f, 1f);
            }, "reloading");
            indicator.gameObject.SetActive(false); // CharacterWeapons.Start hides it
            // The magazine is full at 10 of 10 with 30 in reserve, and reloadTime is 1 s.
            Weapon rifle = Spawn<Weapon>(w =>
            {
                w.reloadingIndicator = indicator;
                w.reloadTime = 1f;
                w.currentAmmoMagazineMax = 10;
                w.currentAmmoMagazine = 10;
                w.currentAmmo = 30;
            }, "rifle");
            Host.Frame();

            rifle.currentAmmoMagazine = 0;
            // An empty magazine with reserve left lets StartReloading accept the reload.
            Assert.True(rifle.StartReloading());
            Seconds(0.5f);
            Assert.True(indicator.gameObject.activeSelf);
            // Halfway through the 1 s reload, the bar's x scale is about half its full width of 2.
            // Its y scale of 0.2 is left untouched.
            Assert.InRange(indicator.progressBar.localScale.x, 0.9f, 1.1f);
            Assert.Equal(0.2f, indicator.progressBar.localScale.y, 4);

            Seconds(0.6f);
            // By 1.1 s the reload is done: the indicator hides and the magazine is back to 10.
            Assert.False(indicator.gameObject.activeSelf);
            Assert.Equal(10, rifle.currentAmmoMagazine);
            Assert.Empty(Host.Exceptions);
        }

        // ---- enemies -----------------------------------------------------------------------------

        [Fact]
        public void EnemyColorsTintTheNthSkinMaterialWithTheNthColor()
        {
            // The skin's four parts with a material each; CharacterSkinSpawner hands its combiner to AI_Colors.
            GameObject skin = Build.Object("skin");
            // Each part gets its own material so that the four tints can be told apart.
            Renderer[] parts = Enumerable.Range(0, 4).Select(i =>
            {
                Renderer r = Build.Object("part" + i, skin.transform).AddComponent<MeshRenderer>();
                r.sharedMaterial = new Material((Shader)null);
                return r;
            }).ToArray();
            SkinCombiner combiner = skin.AddComponent<SkinCombiner>();
            Color[] colors = { Color.red, Color.green, Color.blue, Color.yellow };
            Spawn<AI_Colors>(c =>
            {
                c.skinCombiner = combiner;
                c.color1 = colors[0]; c.color2 = colors[1]; c.color3 = colors[2]; c.color4 = colors[3];
            }, "enemy");
            Host.Frame();

            // Part i carries color i+1, so the order of the combiner's renderers decides which
            // colour goes where.
            for (int i = 0; i < 4; i++)
                Assert.Equal(colors[i], parts[i].material.color);
            Assert.Empty(Host.Exceptions);
        }

        // ---- level HUD ---------------------------------------------------------------------------

        /// <summary>The room's HUD and manager as the level scene holds them.</summary>
        static GameRoomManager Room(GameRoomControlsManager controls)
        {
            // The floating-text prefab is registered before the manager is spawned so that it is
            // already present. It is stored inactive.
            Host.Prefab("PopupTextParent", go => { go.SetActive(false); go.AddComponent<FloatingText>(); });
            return Spawn<GameRoomManager>(m => m.gameRoomControlsManager = controls, "room");
        }

        [Fact]
        public void KillTaskProgressShowsOnTheHud()
        {
            LevelTaskStats taskStats = Spawn<LevelTaskStats>(l => l.taskText = Build.Tmp("task", l.transform), "taskStats");
            GameRoomControlsManager controls = Spawn<GameRoomControlsManager>(c =>
            {
                c.canvasObject = Build.Object("canvas", c.transform);
                c.levelTaskStats = taskStats;
            }, "hud");
            GameRoomManager room = Room(controls);
            // The party manager comes over the network and its Start asks it for the map; the task
            // only uses its task state, so it stays out of the loop here.
            GameObject party = new GameObject("party");
            // The party object is inactive, so PartyManager's Awake and Start do not run.
            party.SetActive(false);
            PartyManager partyManager = party.AddComponent<PartyManager>();
            Spawn<RoomRulesKillTask>(t =>
            {
                t.partyManager = partyManager;
                t.killsNeeded = 10;
                t.taskType = PartyTaskType.killall;
                t.waitForCompletionFromStart = true;
                t.completionCheckDelay = 0.5f;
            }, "rules");
            Host.Frame();

            // Three kills are reported straight to the room manager.
            for (int i = 0; i < 3; i++) room.SomeoneKilled();
            // Waiting one completionCheckDelay of 0.5 s lets the task pick up the kills and show
            // 3/10.
            Seconds(0.5f);
            Assert.Contains("3/10", taskStats.taskText.text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ExitDrawsTheRouteFromThePlayerToIt()
        {
            LevelTaskStats taskStats = Spawn<LevelTaskStats>(l => l.taskText = Build.Tmp("task", l.transform), "taskStats");
            MapNavigationPointRenderer route = Spawn<MapNavigationPointRenderer>(r =>
            {
                r.lineRenderer = r.gameObject.AddComponent<LineRenderer>();
                r.agent = Build.Object("routeAgent", r.transform).AddComponent<NavMeshAgent>();
                r.marker = Build.Object("routeMarker", r.transform, false).transform;
                r.initialWidth = 0.1f;
                r.height = 2f;
            }, "route");
            GameRoomControlsManager controls = Spawn<GameRoomControlsManager>(c =>
            {
                c.canvasObject = Build.Object("canvas", c.transform);
                c.levelTaskStats = taskStats;
                c.mapNavigationPointRenderer = route;
                c.exitMapMarker = Build.Object("exitMarker", c.transform, false).AddComponent<MapMarker>();
                c.exitMapMarker.mapMarkerImage = Build.Image("exitIcon", c.exitMapMarker.transform);
            }, "hud");
            GameRoomManager room = Room(controls);
            // The player sits at the origin, so the route's first leg runs from there to the exit
            // at x = 10.
            room.localPlayerTransform = Build.Object("player").transform;

            MapMarkerObject exit = Spawn<MapMarkerObject>(e => e.transform.position = new Vector3(10f, 0f, 0f), "exit");
            // The long wait gives the HUD time to find the exit marker and lay the route out.
            Seconds(6.1f);

            Assert.Same(exit.transform, route.target);
            Assert.Equal(2, route.lineRenderer.positionCount);
            Assert.Equal(0.1f, route.lineRenderer.widthMultiplier, 4);
            // The route starts 2 units along its first leg, raised by height, and heads for the exit.
            Assert.True(route.marker.gameObject.activeSelf);
            // Two units along the leg from (0, 0, 0) toward (10, 0, 0), raised by height 2, gives
            // (2, 2, 0). The marker points along +x.
            Assert.InRange(Vector3.Distance(new Vector3(2f, 2f, 0f), route.marker.position), 0f, 0.001f);
            Assert.InRange(Vector3.Angle(Vector3.right, route.marker.forward), 0f, 0.1f);
            Assert.Empty(Host.Exceptions);
        }

        // ---- party panel -------------------------------------------------------------------------

        static PartyMember Member(string name, Transform parent)
        {
            // Builds one party slot with the name, power, health bar and avatar parts that the
            // panel writes to.
            GameObject go = Build.Ui(name, parent);
            PartyMember member = go.AddComponent<PartyMember>();
            member.rect = go.GetComponent<RectTransform>();
            member.nameText = Build.Tmp("name", go.transform);
            member.powerText = Build.Tmp("power", go.transform);
            member.playerBars = Build.Ui("bars", go.transform);
            member.rectHealthBarRect = Build.Ui("health", member.playerBars.transform).GetComponent<RectTransform>();
            member.playerAvatar = Build.Ui("avatar", go.transform);
            member.playerIconImage = Build.Image("icon", member.playerAvatar.transform);
            return member;
        }

        /// <summary>
        /// The hub's party panel with the local player (hidden in slot 1), "ann" and "bob"; only the
        /// stats passed in have reached PhotonGameManager.
        /// </summary>
        static PartyInterface PartyPanel(PlayerIconsDatabase icons, params PlayerStats[] stats)
        {
            // The chat client is disabled but still holds the icon database, which the panel uses
            // to look up icons.
            Spawn<PhotonChatClient>(c => { c.isDisabled = true; c.iconsDatabase = icons; }, "chat");
            PartyInterface panel = Spawn<PartyInterface>(p =>
            {
                p.partyMember_1 = Member("member1", p.transform);
                p.partyMember_2 = Member("member2", p.transform);
                p.partyMember_3 = Member("member3", p.transform);
                p.partyMember_4 = Member("member4", p.transform);
                p.partyMemberAddObject = Build.Ui("add", p.transform);
                p.partyMemberName_1 = "me";
                p.partyMemberName_2 = "ann";
                p.partyMemberName_3 = "bob";
            }, "party");
            PhotonGameManager manager = Spawn<PhotonGameManager>(m =>
            {
                // The manager is disabled and handed the panel, so the panel can be filled from
                // local stats.
                m.isDisabled = true;
                m.uiConnectingToServer = Build.Object("connecting", m.transform);
                m.partyInterface = panel;
            }, "photon");
            // The stats are added before the frame so the panel's first update finds them.
            manager.playersStats.AddRange(stats); // as UpdatePartyInterfaceStats files them
            Host.Frame();
            return panel;
        }

        [Fact]
        public void PartyPanelShowsEachMembersChosenIconAndNoneForAnIdItDoesNotHave()
        {
            Sprite robot = new Sprite(), skull = new Sprite();
            PlayerIconsDatabase icons = Spawn<PlayerIconsDatabase>(d => d.icons = new[]
            {
                new PlayerIconsDatabase.PlayerIcon { iconId = "0", iconSprite = robot },
                new PlayerIconsDatabase.PlayerIcon { iconId = "2", iconSprite = skull },
            }, "icons");
            // ann's icon id "2" is in the database. bob's "7" is not.
            PartyInterface panel = PartyPanel(icons,
                new PlayerStats { name = "ann", playerIconId = "2" },
                new PlayerStats { name = "bob", playerIconId = "7" });

            Assert.Same(skull, panel.partyMember_2.playerIconImage.sprite);
            // An unknown id leaves the icon empty rather than falling back to another sprite.
            Assert.Null(panel.partyMember_3.playerIconImage.sprite);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PartyHealthBarIsFullUntilAMembersHealthIsReported()
        {
            PlayerIconsDatabase icons = Spawn<PlayerIconsDatabase>(name: "icons");
            // ann's stats have arrived, bob's not yet.
            PartyInterface panel = PartyPanel(icons, new PlayerStats { name = "ann", powerLevel = "7" });
            // In offsetMax.x = -49 + 0.49 × health + 1, a health of 100 gives 1.
            const float full = 1f; // PartyMember.SetHealth(100)

            Assert.Equal(full, panel.partyMember_2.rectHealthBarRect.offsetMax.x, 3);
            Assert.Equal(full, panel.partyMember_3.rectHealthBarRect.offsetMax.x, 3);
            // bob has no stats yet, so his power text stays empty.
            Assert.Equal("", panel.partyMember_3.powerText.text);

            PhotonGameManager.instance.UpdatePartyMemberHealthStats("ann", 40f);
            // For ann at 40 health: -49 + 19.6 + 1 = -28.4. bob stays full.
            Assert.Equal(-49f + 0.49f * 40f + 1f, panel.partyMember_2.rectHealthBarRect.offsetMax.x, 3);
            Assert.Equal(full, panel.partyMember_3.rectHealthBarRect.offsetMax.x, 3);
            Assert.Empty(Host.Exceptions);
        }

        // ---- cards -------------------------------------------------------------------------------

        static GameObject CardCellPrefab(string path = "CardCell")
        {
            // Builds a card cell prefab under the given path. Separate paths let library, slot and
            // preview cells be separate prefabs.
            return Host.Prefab(path, go =>
            {
                go.AddComponent<RectTransform>();
                UIInventoryCard card = go.AddComponent<UIInventoryCard>();
                card.nameText = Build.Tmp("name", go.transform);
                card.descriptionText = Build.Tmp("description", go.transform);
                card.dublicatesText = Build.Tmp("copies", go.transform);
                card.selectionImage = Build.Ui("selected", go.transform);
                go.AddComponent<UICardClickEvents>();
            });
        }

        static InventoryCard Card(string id, string name, ECardType type, int copies, string itemData)
        {
            var card = new InventoryCard { cardID = id, cardName = name, type = type, dublicatesCount = copies, itemData = itemData };
            // UpdateData runs after every field is set, so it works from the final itemData.
            card.UpdateData();
            return card;
        }

        /// <summary>The player's cards as CardCollection holds them once the inventory is loaded, with translations for c1.</summary>
        static CardCollection Cards()
        {
            // The translation file gives c1 its display name. c2 has no entry and keeps "Plain".
            Host.RegisterAsset("translations/cards", new TextAsset(
                "{\"cards\":[{\"id\":\"c1\",\"name\":\"Ice Rounds\",\"description\":\"\",\"image\":\"\"}]}"));
            Spawn<TranslationsManager>(t =>
            {
                t.cards = t.gameObject.AddComponent<TranslationsCards>();
                t.cards.translationFilePath = "translations/cards";
            }, "translations");
            Spawn<TouchHelper>(name: "touch");
            CardCollection cards = Spawn<CardCollection>(name: "cards");
            // c1 has 2 duplicates and damage 0.5. c2 has no duplicates and no damage.
            cards.cards.Add(Card("c1", "c1", ECardType.Deimos, 2, "{\"damage\":0.5,\"creditprice\":50,\"cyberiumprice\":5}"));
            cards.cards.Add(Card("c2", "Plain", ECardType.Phobos, 0, "{\"creditprice\":20,\"cyberiumprice\":1}"));
            Host.Frame();
            return cards;
        }

        static UICardCollection Library(CardCollection cards, System.Action<UICardCollection> setup = null)
        {
            GameObject cell = CardCellPrefab();
            return Spawn<UICardCollection>(u =>
            {
                u.cardsCollection = cards;
                u.cardUIPrefab = cell.GetComponent<UIInventoryCard>();
                u.viewportContent = Build.Ui("content", u.transform).transform;
                // The caller's setup runs last, so it can add fields on top of the defaults.
                setup?.Invoke(u);
            }, "library");
        }

        /// <summary>
        /// Cells are looked up by child order under the viewport content.
        /// </summary>
        static UIInventoryCard Cell(UICardCollection library, int i) { return library.viewportContent.GetChild(i).GetComponent<UIInventoryCard>(); }

        static void Press(UIInventoryCard card)
        {
            // A pointer-down with a fixed pointer id stands in for a tap on the cell.
            card.GetComponent<UICardClickEvents>().OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = 1 });
        }

        [Fact]
        public void CardLibraryShowsTranslatedNamesStatsAndHowManyCopies()
        {
            UICardCollection library = Library(Cards());

            UIInventoryCard ice = Cell(library, 0), plain = Cell(library, 1);
            Assert.Equal("Ice Rounds", ice.nameText.text);
            // A damage of 0.5 is shown to two decimals.
            Assert.Contains("0.50 damage", ice.descriptionText.text);
            Assert.True(ice.dublicatesText.gameObject.activeSelf);
            // Two duplicates plus the card itself give 3.
            Assert.Equal("x3", ice.dublicatesText.text);
            Assert.Equal("Plain", plain.nameText.text);
            // A card with no duplicates hides the copy count.
            Assert.False(plain.dublicatesText.gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void DoubleTapPutsALibraryCardIntoTheWeaponAndTakesASlottedCardOut()
        {
            CardCollection cards = Cards();
            GameObject slotPrefab = CardCellPrefab("SlotCell");
            var weapon = new WeaponParameters { quality = 3 }; // slots 3 to 5 open
            UICardSelection preview = Spawn<UICardSelection>(s =>
            {
                s.gameObject.AddComponent<RectTransform>();
                s.card = Object.Instantiate(CardCellPrefab("PreviewCell"), s.transform).GetComponent<UIInventoryCard>();
            }, "preview");
            UICardCollection library = Library(cards, u => u.selectionCard = preview);
            UICardWeaponCollection screen = Spawn<UICardWeaponCollection>(w =>
            {
                w.weaponParameters = weapon;
                w.cardsCollectionUI = library;
                w.selectionCard = preview;
                w.weaponFightStatsText = Build.Tmp("stats", w.transform);
                w.weaponFightLabelsText = Build.Tmp("labels", w.transform);
                w.weaponFightPowerText = Build.Tmp("power", w.transform);
                w.buttonUIApplyObject = Build.Ui("apply", w.transform);
                w.buttonUIEjectObject = Build.Ui("eject", w.transform);
                w.cardsUI = new UIInventoryCard[6];
                w.lockedCardsUI = new GameObject[6];
                for (int i = 0; i < 6; i++)
                {
                    w.cardsUI[i] = Object.Instantiate(slotPrefab, w.transform).GetComponent<UIInventoryCard>();
                    // Slot cells respond to double taps.
                    w.cardsUI[i].GetComponent<UICardClickEvents>().doubleTapEvent = true;
                    w.lockedCardsUI[i] = Build.Ui("locked" + i, w.transform);
                }
            }, "weaponScreen");
            library.cardWeaponCollection = screen;
            // LoadCards lays out the slots for the weapon's quality before any card is placed.
            screen.LoadCards(); // as the modification screen opens
            Seconds(0.5f); // the cells count taps from time 0

            // In the library a double tap raises cardDoubleTapEvent, which drops the card into a free slot of its type.
            UIInventoryCard ice = Cell(library, 0);
            // Two presses one frame apart make a double tap.
            Press(ice);
            Host.Frame();
            Press(ice);
            Host.Frame();
            // Slot 3, the first open one, takes c1 and marks it as inserted.
            Assert.Equal("c1", weapon.weaponCards[3].cardID);
            Assert.True(weapon.weaponCards[3].cardInsertedInSlot);
            UIInventoryCard slot = screen.cardsUI[3];
            Assert.True(slot.gameObject.activeSelf);
            Assert.Equal("Ice Rounds", slot.nameText.text);

            // In a slot it ejects the card.
            Seconds(0.5f);
            // Waiting again keeps these presses clear of the library double tap.
            Press(slot);
            Host.Frame();
            Press(slot);
            Host.Frame();
            // Ejecting empties the slot's card id and hides its cell.
            Assert.Equal("", weapon.weaponCards[3].cardID);
            Assert.False(slot.gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        // ---- inventory ---------------------------------------------------------------------------

        static UIInventoryItem ItemCell(string name, Transform parent)
        {
            GameObject go = Build.Ui(name, parent);
            UIInventoryItem cell = go.AddComponent<UIInventoryItem>();
            cell.nameText = Build.Tmp("name", go.transform);
            cell.iconImage = Build.Image("icon", go.transform);
            cell.levelText = Build.Tmp("level", go.transform);
            return cell;
        }

        [Fact]
        public void CharacterPanelShowsTheSavedItemOfEachSlotAndHidesTheRest()
        {
            ItemCollection items = Spawn<ItemCollection>(name: "items");
            items.items.Add(new InventoryItem { itemID = "rifle", itemInstanceID = "r1", itemName = "Rifle", itemType = EInventoryItemType.weapon_primary });
            // Both rifles share the itemID "rifle". Only the saved instance id, r2, picks "Old
            // Rifle" over the first match.
            items.items.Add(new InventoryItem { itemID = "rifle", itemInstanceID = "r2", itemName = "Old Rifle", itemType = EInventoryItemType.weapon_primary });
            items.items.Add(new InventoryItem { itemID = "helmet", itemInstanceID = "h1", itemName = "Helmet", itemType = EInventoryItemType.armor_head });
            PlayerInventory inventory = Spawn<PlayerInventory>(p => p.itemCollection = items, "inventory");
            inventory.savedInventory.selectedPrimaryID = "rifle";
            inventory.savedInventory.selectedPrimaryInstanceID = "r2";
            inventory.savedInventory.selectedHeadID = "helmet";
            inventory.savedInventory.selectedHeadInstanceID = "h1";
            inventory.savedInventory.selectedSecondaryID = "pistol"; // sold since it was saved
            inventory.savedInventory.selectedSecondaryInstanceID = "p1";
            UICharacterInterface panel = Spawn<UICharacterInterface>(c =>
            {
                c.playerInventory = inventory;
                c.weaponPrimaryCardUI = ItemCell("primary", c.transform);
                c.weaponSecondaryCardUI = ItemCell("secondary", c.transform);
                c.weaponMeleeCardUI = ItemCell("melee", c.transform);
                c.weaponHeadCardUI = ItemCell("head", c.transform);
                c.weaponBodyCardUI = ItemCell("body", c.transform);
                c.weaponLegsCardUI = ItemCell("legs", c.transform);
            }, "character");
            inventory.characterInterface = panel;
            Host.Frame();

            // UpdateInterface is called directly, as PlayerInventory.UserInventoryLoaded does.
            panel.UpdateInterface(); // PlayerInventory.UserInventoryLoaded
            Assert.True(panel.weaponPrimaryCardUI.gameObject.activeSelf);
            Assert.Equal("Old Rifle", panel.weaponPrimaryCardUI.nameText.text);
            Assert.Equal("r2", panel.weaponPrimaryCardUI.data.itemInstanceID);
            Assert.Equal("Helmet", panel.weaponHeadCardUI.nameText.text);
            // The secondary slot's saved item is not in the collection, so its cell hides. Legs
            // had nothing saved, so that cell hides too.
            Assert.False(panel.weaponSecondaryCardUI.gameObject.activeSelf);
            Assert.False(panel.weaponLegsCardUI.gameObject.activeSelf);
            // SaveInventory keeps the saved choice of a slot whose cell holds no item.
            Assert.Null(panel.weaponSecondaryCardUI.data.itemID);
            Assert.Empty(Host.Exceptions);
        }

        // ---- level art ---------------------------------------------------------------------------

        [Fact]
        public void MeshCombinerMakesOneObjectPerMaterialKeepingTheFirstObjectsShadows()
        {
            var stone = new Material((Shader)null) { name = "stone" };
            var glass = new Material((Shader)null) { name = "glass" };
            var quad = new Mesh { vertices = new Vector3[4] };
            MeshCombiner combiner = Spawn<MeshCombiner>(m =>
            {
                // wall and floor share stone but differ in shadow casting. The window alone uses
                // glass.
                foreach (var (name, material, shadows) in new[] { ("wall", stone, true), ("floor", stone, false), ("window", glass, false) })
                {
                    GameObject part = Build.Object(name, m.transform);
                    part.AddComponent<MeshFilter>().sharedMesh = quad;
                    MeshRenderer r = part.AddComponent<MeshRenderer>();
                    r.sharedMaterial = material;
                    r.shadowCastingMode = shadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }, "tile");

            // Grouping is by material, so three objects give two groups, in order of first
            // appearance.
            Assert.Equal(2, combiner.objectsByMaterial.Count);
            MeshCombinerItem stoneGroup = combiner.objectsByMaterial[0], glassGroup = combiner.objectsByMaterial[1];
            Assert.Equal(new[] { "wall", "floor" }, stoneGroup.gameObjects.Select(g => g.name));
            // The stone group takes the shadow mode of its first object, wall, which is On, even
            // though floor is Off.
            Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, stoneGroup.combinedObject.GetComponent<Renderer>().shadowCastingMode);
            Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, glassGroup.combinedObject.GetComponent<Renderer>().shadowCastingMode);
            // Two four-vertex quads are merged into a single stone mesh of 8 vertices.
            Assert.Equal(8, stoneGroup.combinedObject.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            // The source objects are deactivated once their combined object exists.
            Assert.False(stoneGroup.gameObjects[0].activeSelf);
            Assert.Empty(Host.Exceptions);
        }
    }
}
