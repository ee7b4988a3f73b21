// The hub's inventory and card screens: PlayerInventory with its collections, the weapon selection and
// card modification screens, the item inventory with selling and loot boxes, the card library with the
// card sale and fusion dialogues, the colour pickers, the level and loot box results, and the item and
// card cells that they instantiate.
using dalvinia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = GameStart.Build;

namespace GameStart
{
    /// <summary>
    /// Builds the hub's inventory, card and customisation screens in code: it creates objects, adds
    /// the game's components, fills their fields and hooks button listeners, then returns what
    /// other systems need in a Panels record. Build first makes the assets every screen shares: the
    /// card price tables, the armour database, and the item and card cell prefabs. It then creates
    /// the PlayerInventory object, whose two collections are the data source for most of the lists,
    /// and the 3D showcase that the weapon and character screens drive. After that it builds each
    /// screen, handing these shared pieces down to the helper builders. The helpers name every
    /// child after its parent's name plus a suffix, and CardPress turns a plain button click into
    /// the pointer-down call that a card cell's click events expect.
    /// </summary>
    public static class InventoryUi
    {
        /// <summary>What the hub plugs in elsewhere (UIMenuSingleton, PhotonGameManager, PhotonChatClient,
        /// PlayerInventoryRoom).</summary>
        public class Panels
        {
            /// <summary>
            /// These three components sit together on the one PlayerInventory object made in Build.
            /// The two collections are also handed to the weapon list, the inventory list, the card
            /// library and the modification library, so all of those screens read the same data.
            /// </summary>
            public PlayerInventory playerInventory;
            public ItemCollection itemCollection;
            public CardCollection cardCollection;
            /// <summary>The inventory screen's item list (PhotonGameManager.itemCollectionUI).</summary>
            public UIItemCollection inventoryItems;
            /// <summary>
            /// The root of each screen. Each is created with Make.Ui's false flag, as the results
            /// panels are, and other systems show or hide it through these references.
            /// </summary>
            public GameObject uiModification, uiInventory, uiCards, uiCharacterCustomisation, colorSelection, lootBoxContents;
            /// <summary>On colorSelection (PhotonChatClient.colorPalletesDatabase, PlayerInventoryRoom.colorsPallete).</summary>
            public ColorPalletesDatabase colorPalletes;
            /// <summary>PhotonGameManager.roomResultInterface (its gameObject is UIMenuSingleton.uiLevelResults)
            /// and PhotonGameManager.lootboxResultInterface; both start hidden.</summary>
            public RoomResultInterface levelResults, lootBoxResults;
            /// <summary>The armour pieces' meshes by item id (PlayerInventoryRoom.armorDatabase).</summary>
            public WeaponDatabase armorDatabase;
            /// <summary>
            /// One instance, made in Build, is given to the card collection, the player inventory
            /// and the fusion screen. The price tables set on it are therefore the ones all three
            /// read.
            /// </summary>
            public InventoryCardScriptable cardShared;
        }

        /// <summary>
        /// The head, body and legs piece ids, in that order. ArmorDatabase makes one entry per id,
        /// and Build copies entries 0 to 2 by index into the showcase's three mesh sources, so this
        /// array must hold at least three ids.
        /// </summary>
        public static readonly string[] ArmorIds = { "head_01", "body_01", "legs_01" };

        /// <summary>Builds the screens under canvas; the result screens go under resultsCanvas when given (a
        /// canvas kept across scenes, as PhotonGameManager shows them in the map too).</summary>
        public static Panels Build(Transform canvas, Transform resultsCanvas = null)
        {
            var p = new Panels();
            p.cardShared = ScriptableObject.CreateInstance<InventoryCardScriptable>();
            p.cardShared.name = "CardShared";
            // Both price tables have six entries. At each index the second table is ten times the
            // first, for example 10 against 100 at index 0 and 60 against 600 at index 5.
            p.cardShared.levelPricesCB = new[] { 10, 20, 30, 40, 50, 60 };
            p.cardShared.levelPricesCR = new[] { 100, 200, 300, 400, 500, 600 };
            // The armour database has to exist before the showcase is built, because the showcase
            // loop reads its first three entries.
            p.armorDatabase = ArmorDatabase();
            // The two cell prefabs are made once and passed to every item list, card list and
            // results panel, so they all instantiate the same templates.
            UIInventoryItem itemCell = ItemCell();
            UIInventoryCard cardCell = CardCell();

            // The card cells' presses report their pointer to it.
            Make.Add<TouchHelper>("TouchHelper");

            // The player's inventory: loads on Start once PlayFab has logged in.
            GameObject inventoryObject = Make.Object("PlayerInventory");
            // The chained assignment stores the component on the Panels record and also keeps it
            // in inv for the wiring that follows.
            PlayerInventory inv = p.playerInventory = inventoryObject.AddComponent<PlayerInventory>();
            p.itemCollection = inventoryObject.AddComponent<ItemCollection>();
            p.cardCollection = inventoryObject.AddComponent<CardCollection>();
            // The shared card asset is given to the collection, and below to the inventory, before
            // any screen that reads it is built.
            p.cardCollection.cardSharedDefault = p.cardShared;
            inv.itemCollection = p.itemCollection;
            inv.cardCollection = p.cardCollection;
            inv.cardSharedScriptable = p.cardShared;

            // The 3D showcase that the weapon selection fills: stands, the armour mesh, the camera.
            GameObject showcase = Make.Object("Showcase");
            var skin = showcase.AddComponent<CharacterSkinnedMeshItem>();
            skin.rootBone = Make.Object("ShowcaseRoot", showcase.transform).transform;
            skin.workOnEnable = false;
            skin.meshSources = new SkinnedMeshRenderer[3];
            // Mesh source 0 is head_01, 1 is body_01 and 2 is legs_01, taken from the armour
            // database in ArmorIds order.
            for (int i = 0; i < 3; i++) skin.meshSources[i] = p.armorDatabase.weapons[i].skinnedMeshRenderer;
            // One CharacterColors instance on the showcase; the character customisation screen
            // later gets this same instance, so colour picks there act on the showcase's skinned
            // meshes.
            var characterColors = showcase.AddComponent<CharacterColors>();
            characterColors.characterSkinnedMeshItem = skin;
            // The weapon stands are created with the false flag. Both the weapon selection and the
            // weapon customisation hold this object as weaponSelectionObject.
            GameObject stands = Make.Object("WeaponStands", showcase.transform, false);
            Transform camera = Make.Object("ShowcaseCamera", showcase.transform).transform;
            camera.gameObject.AddComponent<Camera>();
            var views = new Transform[4];
            // Four view transforms, ShowcaseView0 to ShowcaseView3, matching
            // characterCameraTransform0 to characterCameraTransform3 on the customisation screen.
            for (int i = 0; i < 4; i++) views[i] = Make.Object("ShowcaseView" + i, showcase.transform).transform;

            // ---- Modification: the weapon selection and the card modification screens ----
            GameObject modification = p.uiModification = Make.Ui("Modification", canvas, false);
            var modificationMenu = modification.AddComponent<UIMenuItem>();
            // The close button calls the screen's own UIMenuItem handler for this screen. The
            // inventory, cards and character screens follow the same pattern with Show_Inventory,
            // Show_Cards and Show_CharacterCustomisation.
            Make.Button("CloseModification", modification.transform, modificationMenu.Show_Modification);

            GameObject selection = Make.Ui("WeaponSelection", modification.transform);
            var ws = selection.AddComponent<UIWeaponSelectionInterface>();
            // The inventory keeps both the selection's GameObject and its component. The card
            // modification's cancel button later reactivates this GameObject.
            inv.WeaponSelectionInterface = selection;
            inv.weaponSelectionInterface = ws;
            ws.playerInventory = inv;
            ws.characterSkinnedMeshItem = skin;
            ws.weaponSelectionObject = stands;
            ws.primaryWeaponShowcaseStandTransform = Make.Object("PrimaryStand", stands.transform).transform;
            ws.secondaryWeaponShowcaseStandTransform = Make.Object("SecondaryStand", stands.transform).transform;
            ws.meleeWeaponShowcaseStandTransform = Make.Object("MeleeStand", stands.transform).transform;
            // These three equipped-weapon cells are built with Item directly, not from the cell
            // prefab. They therefore have no UIItemClickEvents and no PickItem button.
            ws.weaponPrimaryCardUI = Item("PrimaryWeapon", selection.transform);
            ws.weaponSecondaryCardUI = Item("SecondaryWeapon", selection.transform);
            ws.weaponMeleeCardUI = Item("MeleeWeapon", selection.transform);
            ws.powerLevelText = Make.Tmp("PowerLevel", selection.transform, "0");
            Make.Button("SelectPrimaryWeapon", selection.transform, ws.SelectPrimaryWeapon);
            Make.Button("SelectSecondaryWeapon", selection.transform, ws.SelectSecondaryWeapon);
            Make.Button("SelectMeleeWeapon", selection.transform, ws.SelectMeleeWeapon);
            Make.Button("ModifyPrimaryWeapon", selection.transform, inv.OpenModificationInterfaceForPrimary);
            Make.Button("ModifySecondaryWeapon", selection.transform, inv.OpenModificationInterfaceForSecondary);
            Make.Button("ModifyMeleeWeapon", selection.transform, inv.OpenModificationInterfaceForMelee);
            Make.Button("CustomisePrimaryWeapon", selection.transform, inv.OpenCustomisationInterfaceForPrimary);
            Make.Button("CustomiseSecondaryWeapon", selection.transform, inv.OpenCustomisationInterfaceForSecondary);
            Make.Button("CustomiseMeleeWeapon", selection.transform, inv.OpenCustomisationInterfaceForMelee);
            Make.Button("CustomiseHead", selection.transform, inv.OpenCustomisationInterfaceForHead);
            Make.Button("CustomiseBody", selection.transform, inv.OpenCustomisationInterfaceForBody);
            Make.Button("CustomiseLegs", selection.transform, inv.OpenCustomisationInterfaceForLegs);

            // The weapon choice panel starts inactive. Its list uses the player's item collection
            // and the shared item cell prefab, like the inventory list does.
            GameObject choice = ws.weaponSelectionPanel = Make.Ui("WeaponChoice", selection.transform, false);
            ws.itemCollectionUI = ItemList("WeaponList", choice.transform, p.itemCollection, itemCell);
            Make.Button("ChooseWeapon", choice.transform, ws.TryToSelectItem);
            // A second listener on the ChooseWeapon button, added after the one that Make.Button
            // registered, hides the panel once TryToSelectItem has run. Find depends on
            // Make.Button naming the button object exactly ChooseWeapon.
            choice.transform.Find("ChooseWeapon").GetComponent<Button>().onClick.AddListener(() => choice.SetActive(false));
            Make.Button("CloseWeaponChoice", choice.transform, () => choice.SetActive(false));
            // The picked weapon's fight stats.
            var choiceStats = choice.AddComponent<UIWeaponSelectionStats>();
            choiceStats.uIItemCollection = ws.itemCollectionUI;
            choiceStats.playerInventory = inv;
            choiceStats.weaponFightStatsText = Make.Tmp("ChoiceStats", choice.transform);
            choiceStats.weaponFightLabelsText = Make.Tmp("ChoiceStatLabels", choice.transform);
            choiceStats.weaponFightPowerText = Make.Tmp("ChoicePower", choice.transform);
            // The stats texts update through the list's selectionChanged event. The stats
            // component also holds the list and the inventory to read the picked weapon from.
            ws.itemCollectionUI.selectionChanged.AddListener(choiceStats.SelectionChanged);

            GameObject character = Make.Ui("Character", selection.transform);
            // The character view has six cells: the three weapons and the three armour pieces.
            var ci = inv.characterInterface = character.AddComponent<UICharacterInterface>();
            ci.playerInventory = inv;
            ci.weaponPrimaryCardUI = Item("CharacterPrimary", character.transform);
            ci.weaponSecondaryCardUI = Item("CharacterSecondary", character.transform);
            ci.weaponMeleeCardUI = Item("CharacterMelee", character.transform);
            ci.weaponHeadCardUI = Item("CharacterHead", character.transform);
            ci.weaponBodyCardUI = Item("CharacterBody", character.transform);
            ci.weaponLegsCardUI = Item("CharacterLegs", character.transform);

            // Card modification is built under the modification root here, so its objects sit
            // beside the weapon selection and the weapon customisation.
            BuildCardModification(p, modification.transform, cardCell);

            // Recolouring a weapon; the picks go to PlayFab. uiWeaponSelectionInterface stays empty: it
            // would hang the weapons on a showcase character, which the hub does not show.
            GameObject custom = Make.Ui("WeaponCustomisation", modification.transform, false);
            var wc = inv.weaponCustomisationInterface = custom.AddComponent<UIWeaponCustomisationInterface>();
            wc.weaponNameText = Make.Tmp("CustomisedWeaponName", custom.transform);
            // Four viewports, all created with the false flag: one for each weapon kind and one
            // for the character.
            wc.primaryViewport = Make.Ui("PrimaryViewport", custom.transform, false);
            wc.secondaryViewport = Make.Ui("SecondaryViewport", custom.transform, false);
            wc.meleeViewport = Make.Ui("MeleeViewport", custom.transform, false);
            wc.characterViewport = Make.Ui("CharacterViewport", custom.transform, false);
            // Only the character viewport gets drag rotation, which turns the showcase's root
            // bone.
            DragTurns(wc.characterViewport, skin);
            wc.characterCameraTransform = camera;
            wc.characterCameraTransform0 = views[0];
            wc.characterCameraTransform1 = views[1];
            wc.characterCameraTransform2 = views[2];
            wc.characterCameraTransform3 = views[3];
            wc.weaponSelectionObject = stands;
            // Make.Button returns the Button, and its Image is kept so the screen can show the
            // current colour on each of the four buttons.
            wc.colorButton1Image = Make.Button("WeaponColor1", custom.transform, wc.ChangeColor1).GetComponent<Image>();
            wc.colorButton2Image = Make.Button("WeaponColor2", custom.transform, wc.ChangeColor2).GetComponent<Image>();
            wc.colorButton3Image = Make.Button("WeaponColor3", custom.transform, wc.ChangeColor3).GetComponent<Image>();
            wc.colorButton4Image = Make.Button("WeaponColor4", custom.transform, wc.ChangeColor4).GetComponent<Image>();
            Make.Button("SaveWeaponColors", custom.transform, wc.SaveColors);
            Make.Button("CloseWeaponCustomisation", custom.transform, () => custom.SetActive(false));

            // ---- Inventory: items, currencies, selling, upgrades, loot boxes ----
            GameObject inventory = p.uiInventory = Make.Ui("Inventory", canvas, false);
            var inventoryMenu = inventory.AddComponent<UIMenuItem>();
            Make.Button("CloseInventory", inventory.transform, inventoryMenu.Show_Inventory);
            var ii = inv.inventoryInterface = inventory.AddComponent<UIInventoryInterface>();
            UIItemCollection items = p.inventoryItems = ItemList("InventoryItems", inventory.transform, p.itemCollection, itemCell);
            // Multiple selection is turned on only for this list. SellItems below sells whatever
            // is selected in it.
            items.multipleSelectionAllowed = true;
            ii.itemCollectionUI = items;
            // The same list serves as both the item list and the loot box list of the inventory
            // interface, so the loot box filter and loot box info work on it.
            ii.itemCollectionLootboxUI = items;
            ii.itemsCollection = p.itemCollection;
            ii.descriptionText = Make.Tmp("ItemDescription", inventory.transform);
            ii.textCreditsCount = Make.Tmp("Credits", inventory.transform);
            ii.textCuberiumCount = Make.Tmp("Cyberium", inventory.transform);
            // Each currency label array holds only the inventory's own text. The card screen's
            // credit texts are held by the fusion collection instead.
            inv.creditsCountLabels = new[] { ii.textCreditsCount };
            inv.cyberiumCountLabels = new[] { ii.textCuberiumCount };
            // Picking items in the list calls ItemsChanged, which drives the description text and
            // the currency texts set above.
            items.selectionChanged.AddListener(ii.ItemsChanged);
            InputField search = Make.Input("SearchItems", inventory.transform);
            items.inputTextFilter = search;
            // The listener ignores the typed string, because the list reads inputTextFilter itself
            // when told that the value changed.
            search.onValueChanged.AddListener(_ => items.TextFilterValueChanged());
            Make.Button("ShowAllItems", inventory.transform, items.NoFilter);
            Make.Button("ShowWeapons", inventory.transform, items.SetFilterWeapons);
            Make.Button("ShowResources", inventory.transform, items.SetFilterResources);
            Make.Button("ShowLootBoxes", inventory.transform, items.SetFilterLootBox);
            Make.Button("ShowCardItems", inventory.transform, items.SetFilterCards);
            Make.Button("ShowHeadArmor", inventory.transform, items.SetFilterArmorHead);
            Make.Button("ShowBodyArmor", inventory.transform, items.SetFilterArmorBody);
            Make.Button("ShowLegsArmor", inventory.transform, items.SetFilterArmorLegs);
            Make.Button("ShowCraft", inventory.transform, items.SetFilterCraft);
            // The sell component works on the list's current selection, not on the raw collection.
            var sell = inventory.AddComponent<UISellInventoryItemInfo>();
            sell.itemCollection = items;
            Make.Button("SellItems", inventory.transform, sell.SellSelectedItems);
            // The inventory's LootBoxInfo button calls the list, and the list can then show the
            // LootBoxContents panel built below.
            Make.Button("LootBoxInfo", inventory.transform, items.ShowLootBoxContents);
            Make.Button("UpgradeWeapon", inventory.transform, ii.OpenUpgradeInterface);

            // The upgrade panel starts inactive. Its two messages are hidden right after creation,
            // so neither shows until the upgrade flow turns one on.
            GameObject upgrade = Make.Ui("WeaponUpgrade", inventory.transform, false);
            var up = ii.uiUpgradeWeaponInterface = upgrade.AddComponent<UIUpgradeWeaponInterface>();
            up.itemCardFrom = Item("UpgradeFrom", upgrade.transform);
            up.itemCardTo = Item("UpgradeTo", upgrade.transform);
            up.priceText = Make.Tmp("UpgradePrice", upgrade.transform);
            up.buttonUpgradeObject = Make.Button("Upgrade", upgrade.transform, up.UpgradeItem).gameObject;
            up.messageObjectError = Make.Tmp("UpgradeFailed", upgrade.transform, "upgrade failed").gameObject;
            up.messageObjectNoResource = Make.Tmp("UpgradeNoResource", upgrade.transform, "not enough resources").gameObject;
            up.messageObjectError.SetActive(false);
            up.messageObjectNoResource.SetActive(false);
            Make.Button("CloseWeaponUpgrade", upgrade.transform, () => upgrade.SetActive(false));

            // The loot box panel is parented to the canvas, not to the inventory, so it stays
            // visible even while the inventory root is inactive. It reads the same items list as
            // the inventory.
            GameObject lootBox = p.lootBoxContents = Make.Ui("LootBoxContents", canvas, false);
            var lootInfo = lootBox.AddComponent<UILootBoxInfo>();
            lootInfo.itemCollection = items;
            lootInfo.text = Make.Tmp("LootBoxTable", lootBox.transform);
            Make.Button("OpenLootBox", lootBox.transform, lootInfo.OpenContainer);
            Make.Button("CloseLootBoxContents", lootBox.transform, () => lootBox.SetActive(false));

            // ---- Cards: the card library ----
            GameObject cards = p.uiCards = Make.Ui("Cards", canvas, false);
            var cardsMenu = cards.AddComponent<UIMenuItem>();
            Make.Button("CloseCards", cards.transform, cardsMenu.Show_Cards);
            // The card library uses the player's card collection, the same one that the
            // modification screen's library uses.
            UICardCollection cardList = CardList("CardList", cards.transform, p.cardCollection, cardCell);
            InputField cardSearch = Make.Input("SearchCards", cards.transform);
            cardList.inputTextFilter = cardSearch;
            // As with the item search, the typed text is dropped and the list reads
            // inputTextFilter on its own.
            cardSearch.onValueChanged.AddListener(_ => cardList.TextFilterValueChanged());
            Make.Button("ShowAllCards", cards.transform, cardList.NoFilter);
            Make.Button("ShowDeimosCards", cards.transform, cardList.SetFilterDeimos);
            Make.Button("ShowPhobosCards", cards.transform, cardList.SetFilterPhobos);
            Make.Button("ShowMarsCards", cards.transform, cardList.SetFilterMars);
            // Sale and fusion are added to the cards root and work on this list's selection.
            BuildCardFusion(p, cards.transform, cardList);

            // ---- Character colours and the colour picker ----
            GameObject characterCustom = p.uiCharacterCustomisation = Make.Ui("CharacterCustomisation", canvas, false);
            var characterMenu = characterCustom.AddComponent<UIMenuItem>();
            Make.Button("CloseCharacterCustomisation", characterCustom.transform, characterMenu.Show_CharacterCustomisation);
            var cc = characterCustom.AddComponent<UICharacterCustomisationInterface>();
            // Unlike the weapon viewports, this viewport is created without the false flag, so it
            // stays active while the character screen is shown.
            cc.characterViewport = Make.Ui("CharacterColorsViewport", characterCustom.transform);
            DragTurns(cc.characterViewport, skin);
            cc.characterColors = characterColors;
            cc.colorButton1Image = Make.Button("CharacterColor1", characterCustom.transform, cc.ChangeColor1).GetComponent<Image>();
            cc.colorButton2Image = Make.Button("CharacterColor2", characterCustom.transform, cc.ChangeColor2).GetComponent<Image>();
            cc.colorButton3Image = Make.Button("CharacterColor3", characterCustom.transform, cc.ChangeColor3).GetComponent<Image>();
            cc.colorButton4Image = Make.Button("CharacterColor4", characterCustom.transform, cc.ChangeColor4).GetComponent<Image>();
            Make.Button("SaveCharacterColors", characterCustom.transform, cc.SaveColors);

            p.colorSelection = Make.Ui("ColorSelection", canvas, false);
            // The picker's palette database lives on the colour selection panel, and Panels
            // exposes it to the chat client and the inventory room.
            p.colorPalletes = ColorPicker(p.colorSelection);

            // ---- Results: the level's loot and a loot box's contents ----
            p.levelResults = Results("LevelResults", resultsCanvas ?? canvas, itemCell, cardCell);
            p.lootBoxResults = Results("LootBoxResults", resultsCanvas ?? canvas, itemCell, cardCell);
            return p;
        }

        /// <summary>A drag on a character viewport turns the showcase's character about its place (DragRotation).</summary>
        static void DragTurns(GameObject viewport, CharacterSkinnedMeshItem skin)
        {
            // The drag rotates the root bone around the showcase object. Both the weapon
            // customisation and the character customisation viewports share the same showcase
            // through this.
            var drag = viewport.AddComponent<DragRotation>();
            drag.rotateObject = skin.rootBone;
            drag.rotateAround = skin.transform;
        }

        /// <summary>
        /// Builds the card modification screen: six typed card slots with lock labels and stats, a
        /// card preview, a card library tied to the slots, the eject confirmation, apply and cancel
        /// buttons, and the insertion and ejection alerts. Every reference is stored on the player
        /// inventory or on its UICardWeaponCollection.
        /// </summary>
        static void BuildCardModification(Panels p, Transform parent, UIInventoryCard cardCell)
        {
            PlayerInventory inv = p.playerInventory;
            // The screen starts inactive and is stored on the inventory as ModificationInterface.
            // The cancel button below hides it again.
            GameObject mod = inv.ModificationInterface = Make.Ui("CardModification", parent, false);
            inv.modificationWeaponNameText = Make.Tmp("ModifiedWeaponName", mod.transform);

            GameObject slots = Make.Ui("WeaponCards", mod.transform);
            var wcc = inv.uiCardWeaponCollection = slots.AddComponent<UICardWeaponCollection>();
            // Both arrays hold one entry per slot, indexed by slotId 0 to 5, so they must stay the
            // same length as the loop below.
            wcc.cardsUI = new UIInventoryCard[6];
            wcc.lockedCardsUI = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                // A drop target per slot; its button stands for letting go of the dragged card there.
                GameObject slotObject = Make.Ui("DropCardInSlot" + i, slots.transform);
                slotObject.AddComponent<Image>();
                var slot = slotObject.AddComponent<UICardSlot>();
                slot.cardWeaponCollection = wcc;
                slot.slotId = i;
                // Slot 0 takes Mars cards, slots 1 and 2 take Phobos cards, and slots 3 to 5 take
                // Deimos cards. For example, i = 4 fails both tests and gets ECardType.Deimos.
                slot.type = i == 0 ? ECardType.Mars : i < 3 ? ECardType.Phobos : ECardType.Deimos;
                // Clicking the slot stands for dropping the dragged card on it. The call passes
                // null event data, so OnDrop has no pointer information to read.
                slotObject.AddComponent<Button>().onClick.AddListener(() => slot.OnDrop(null));
                UIInventoryCard card = wcc.cardsUI[i] = Card("SlotCard" + i, slotObject.transform);
                card.gameObject.AddComponent<UICardClickEvents>();
                // card and slot are declared inside the loop body, so each lambda captures its own
                // slot's objects rather than the last ones made.
                card.gameObject.AddComponent<Button>().onClick.AddListener(() => wcc.CardSelected(card));
                // Each slot's card cell starts hidden, and its locked label is created next to it.
                card.gameObject.SetActive(false);
                wcc.lockedCardsUI[i] = Make.Tmp("SlotLocked" + i, slotObject.transform, "locked").gameObject;
            }
            wcc.weaponLevelText = Make.Tmp("WeaponLevel", slots.transform);
            wcc.weaponFightStatsText = Make.Tmp("WeaponStats", slots.transform);
            wcc.weaponFightLabelsText = Make.Tmp("WeaponStatLabels", slots.transform);
            wcc.weaponFightPowerText = Make.Tmp("WeaponPower", slots.transform);
            // The apply button is kept as an object on the slot collection, and pressing it asks
            // the inventory to insert the selected cards into the weapon.
            wcc.buttonUIApplyObject = Make.Button("ApplyCards", mod.transform, inv.TryToInsertSelectedCardsInWeapon).gameObject;

            // Ejecting asks first, with the price in cyberium.
            GameObject question = Make.Ui("EjectionQuestion", mod.transform, false);
            var eq = question.AddComponent<EjectionCardQuestionUI>();
            eq.playerInventory = inv;
            eq.cuberiumCostText = Make.Tmp("EjectionCost", question.transform);
            Button confirm = Make.Button("ConfirmEject", question.transform, inv.TryToEjectSelectedCard);
            // The confirm button first runs the ejection attempt, which Make.Button registered,
            // and then hides the question, because this listener was added after that one.
            confirm.onClick.AddListener(() => question.SetActive(false));
            eq.okButtonObject = confirm.gameObject;
            Make.Button("CancelEject", question.transform, () => question.SetActive(false));
            // Pressing the eject button only opens the question. The actual ejection happens on
            // ConfirmEject.
            wcc.buttonUIEjectObject = Make.Button("EjectCard", mod.transform, () => question.SetActive(true)).gameObject;

            GameObject preview = Make.Ui("CardPreview", mod.transform);
            var sel = wcc.selectionCard = preview.AddComponent<UICardSelection>();
            sel.card = Card("PreviewCard", preview.transform);
            // The preview card starts hidden until a card is selected.
            sel.card.gameObject.SetActive(false);

            UICardCollection library = wcc.cardsCollectionUI = CardList("CardLibrary", mod.transform, p.cardCollection, cardCell);
            // The modification library alone gets a CardWeaponCollection over the player's cards,
            // plus links to the slots and the preview. The card library screen does not have
            // these.
            library.weaponCards = library.gameObject.AddComponent<CardWeaponCollection>();
            library.weaponCards.cardCollection = p.cardCollection;
            library.cardWeaponCollection = wcc;
            library.selectionCard = sel;

            Button cancel = Make.Button("CancelCards", mod.transform, inv.CardsInsertionCancelled);
            // Cancel first tells the inventory that insertion was cancelled, then hides this
            // screen and shows the weapon selection again.
            cancel.onClick.AddListener(() => { mod.SetActive(false); inv.WeaponSelectionInterface.SetActive(true); });

            inv.cardsUIInsertionAlertObject = Make.Tmp("CardsInsertionAlert", mod.transform, "inserting cards").gameObject;
            // Both alert texts start hidden right after creation.
            inv.cardsUIInsertionAlertObject.SetActive(false);
            inv.cardsUIEjectionAlertObject = Make.Tmp("CardsEjectionAlert", mod.transform, "ejecting card").gameObject;
            inv.cardsUIEjectionAlertObject.SetActive(false);
        }

        /// <summary>The card library's sale and fusion: a tap picks a card (one with copies asks how many),
        /// SellCards sells the picks; the fusion preview opens for one picked card, and its BeginFusion
        /// is empty.</summary>
        static void BuildCardFusion(Panels p, Transform cards, UICardCollection cardList)
        {
            var fusion = cards.gameObject.AddComponent<UICardFusionCollection>();
            fusion.cardSharedDefault = p.cardShared;
            // Only the card library list allows cards to be selected; the modification and results
            // lists keep their default.
            cardList.cardsCouldBeSelected = true;
            cardList.fusionCollection = fusion;
            fusion.textCreditsCount = Make.Tmp("CardsCredits", cards);
            fusion.textCuberiumCount = Make.Tmp("CardsCyberium", cards);
            fusion.sellingCreditsPriceText = Make.Tmp("SellingCredits", cards);
            fusion.sellingCyberiumPriceText = Make.Tmp("SellingCyberium", cards);
            fusion.descriptionText = Make.Tmp("SelectedCards", cards);
            // A second sell component, separate from the inventory's, works through the fusion
            // collection and not through an item list.
            var sell = cards.gameObject.AddComponent<UISellInventoryItemInfo>();
            sell.cardCollection = fusion;
            Make.Button("SellCards", cards, sell.SellSelectedItems);

            GameObject count = fusion.countSelectionDialogue = Make.Ui("CardCount", cards, false);
            fusion.inputSelectionCount = Make.Input("SelectionCount", count.transform);
            // The count field is checked on end of edit, not on every keystroke, so partial
            // numbers are not applied while typing.
            fusion.inputSelectionCount.onEndEdit.AddListener(_ => fusion.SelectionCountFieldChanged());
            fusion.cardsSelectionMaxCount = Make.Tmp("SelectionMaxCount", count.transform);
            Make.Button("SelectMore", count.transform, fusion.SelectMore);
            Make.Button("SelectLess", count.transform, fusion.SelectLess);
            Make.Button("AcceptCount", count.transform, fusion.AcceptSelectedCount);

            // The fusion dialogue starts inactive and shows one card cell with its credit and
            // cyberium costs.
            GameObject fuse = fusion.fusionDialogue = Make.Ui("CardFusion", cards, false);
            fusion.fusionCardUI = Card("FusionCard", fuse.transform);
            fusion.creditsCostText = Make.Tmp("FusionCredits", fuse.transform);
            fusion.cyberiumCostText = Make.Tmp("FusionCyberium", fuse.transform);
            Make.Button("FusionMore", fuse.transform, fusion.FusionMore);
            Make.Button("FusionLess", fuse.transform, fusion.FusionLess);
            Make.Button("BeginFusion", fuse.transform, fusion.BeginFusion);
            Make.Button("CloseFusion", fuse.transform, () => fuse.SetActive(false));
            Make.Button("OpenFusion", cards, fusion.OpenFusion);
        }

        /// <summary>
        /// Builds a results panel that has its own item and card collections on the panel object,
        /// separate from the player's, so rewards listed here do not mix with the inventory. The
        /// lists are placed under a rewards child.
        /// </summary>
        static RoomResultInterface Results(string name, Transform canvas, UIInventoryItem itemCell, UIInventoryCard cardCell)
        {
            GameObject panel = Make.Ui(name, canvas, false);
            var r = panel.AddComponent<RoomResultInterface>();
            r.resultHeaderText = Make.Tmp(name + "Header", panel.transform);
            r.rewardsCollection = Make.Ui(name + "Rewards", panel.transform);
            r.itemCollection = panel.AddComponent<ItemCollection>();
            r.cardCollection = panel.AddComponent<CardCollection>();
            r.uiitemCollection = ItemList(name + "Items", r.rewardsCollection.transform, r.itemCollection, itemCell);
            r.uicardCollection = CardList(name + "Cards", r.rewardsCollection.transform, r.cardCollection, cardCell);
            Make.Button("Close" + name, panel.transform, () => panel.SetActive(false));
            return r;
        }

        /// <summary>
        /// Makes a list object with a content child named after it, and ties the list to its data
        /// collection and the cell template it instantiates.
        /// </summary>
        static UIItemCollection ItemList(string name, Transform parent, ItemCollection collection, UIInventoryItem cell)
        {
            GameObject go = Make.Ui(name, parent);
            var list = go.AddComponent<UIItemCollection>();
            list.itemsCollection = collection;
            list.itemUIPrefab = cell;
            list.viewportContent = Make.Ui(name + "Content", go.transform).transform;
            return list;
        }

        /// <summary>
        /// The card version of ItemList, with the same naming and wiring.
        /// </summary>
        static UICardCollection CardList(string name, Transform parent, CardCollection collection, UIInventoryCard cell)
        {
            GameObject go = Make.Ui(name, parent);
            var list = go.AddComponent<UICardCollection>();
            list.cardsCollection = collection;
            list.cardUIPrefab = cell;
            list.viewportContent = Make.Ui(name + "Content", go.transform).transform;
            return list;
        }

        /// <summary>An item cell: name, level, quality, count, icon and selection highlight.</summary>
        static UIInventoryItem Item(string name, Transform parent)
        {
            return Item(Make.Ui(name, parent));
        }

        /// <summary>
        /// Builds the item cell's children on an existing object, so both named cells and the
        /// prefab root share one layout. Each child name is the object's name plus a suffix.
        /// </summary>
        static UIInventoryItem Item(GameObject go)
        {
            string name = go.name;
            var item = go.AddComponent<UIInventoryItem>();
            item.backgroundImage = go.AddComponent<Image>();
            item.iconImage = Make.Image(name + "Icon", go.transform);
            item.nameText = Make.Tmp(name + "Name", go.transform);
            item.levelText = Make.Tmp(name + "Level", go.transform);
            item.qualityText = Make.Tmp(name + "Quality", go.transform);
            item.countText = Make.Tmp(name + "Count", go.transform);
            item.selectionImage = Make.Image(name + "Selected", go.transform).gameObject;
            // Quality levels 0 to 3 map to gray, white, blue and yellow.
            item.quality0Color = Color.gray;
            item.quality1Color = Color.white;
            item.quality2Color = Color.blue;
            item.quality3Color = Color.yellow;
            return item;
        }

        /// <summary>A card cell: name, description, copies and selection highlight.</summary>
        static UIInventoryCard Card(string name, Transform parent)
        {
            return Card(Make.Ui(name, parent));
        }

        /// <summary>
        /// Adds the card's parts to an existing object, naming each child with the object's name
        /// and a suffix. The Image is added first as the cell's background.
        /// </summary>
        static UIInventoryCard Card(GameObject go)
        {
            string name = go.name;
            go.AddComponent<Image>();
            var card = go.AddComponent<UIInventoryCard>();
            card.nameText = Make.Tmp(name + "Name", go.transform);
            card.descriptionText = Make.Tmp(name + "Description", go.transform);
            card.dublicatesText = Make.Tmp(name + "Copies", go.transform);
            card.selectionImage = Make.Image(name + "Selected", go.transform).gameObject;
            return card;
        }

        /// <summary>The lists' item cell prefab; its button stands for a tap on the cell.</summary>
        static UIInventoryItem ItemCell()
        {
            // The returned cell is whatever the callback assigned. ItemCell returns null unless
            // Host.Prefab runs the callback before it returns.
            UIInventoryItem cell = null;
            Host.Prefab("UI/ItemCell", root =>
            {
                root.AddComponent<RectTransform>();
                cell = Item(root);
                cell.gameObject.AddComponent<UIItemClickEvents>();
                GameObject pick = Make.Ui("PickItem", cell.transform);
                pick.AddComponent<Image>();
                // A click on the PickItem child calls the cell's PointerDown, so a tap on the cell
                // selects it.
                pick.AddComponent<Button>().onClick.AddListener(cell.PointerDown);
            });
            return cell;
        }

        /// <summary>The lists' card cell prefab; its buttons stand for a tap (PickCard: the pointer going
        /// down on the cell's UICardClickEvents) and a double tap (InsertCard: the library puts the card
        /// in the first free slot for its type).</summary>
        static UIInventoryCard CardCell()
        {
            UIInventoryCard cell = null;
            Host.Prefab("UI/CardCell", root =>
            {
                root.AddComponent<RectTransform>();
                cell = Card(root);
                // The PickCard child gets a CardPress that points at the cell's UICardClickEvents,
                // which is added to the cell root in this same statement.
                var press = Make.Ui("PickCard", cell.transform).AddComponent<CardPress>();
                press.cell = cell.gameObject.AddComponent<UICardClickEvents>();
                press.gameObject.AddComponent<Image>();
                press.gameObject.AddComponent<Button>().onClick.AddListener(press.Press);
                GameObject insert = Make.Ui("InsertCard", cell.transform);
                insert.AddComponent<Image>();
                // The InsertCard button calls DoubleTap directly, so a single click on it counts
                // as a double tap.
                insert.AddComponent<Button>().onClick.AddListener(cell.DoubleTap);
            });
            return cell;
        }

        /// <summary>The armour pieces that the title's accounts own, each a blank skinned mesh of three parts
        /// (a triangle each), one per colour that the piece takes (CharacterSkinnedMeshItem.Colorize).</summary>
        static WeaponDatabase ArmorDatabase()
        {
            // Each entry maps an armour id to the SkinnedMeshRenderer of a prefab built from that
            // id.
            var db = ScriptableObject.CreateInstance<WeaponDatabase>();
            db.name = "ArmorDatabase";
            db.weapons = new WeaponNamePair[ArmorIds.Length];
            for (int i = 0; i < ArmorIds.Length; i++)
            {
                string id = ArmorIds[i];
                GameObject mesh = Host.Prefab("Armor/" + id, root =>
                {
                    var smr = root.AddComponent<SkinnedMeshRenderer>();
                    var m = new Mesh();
                    m.name = id;
                    // Nine vertices, three per part, with each part's triangle starting at the
                    // origin.
                    m.vertices = new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.zero, Vector3.right, Vector3.down, Vector3.zero, Vector3.down, Vector3.left };
                    // Each part is its own submesh. For example, part 1 uses indices 3, 4 and 5,
                    // which are zero, right and down.
                    for (int part = 0; part < 3; part++) m.SetTriangles(new[] { 3 * part, 3 * part + 1, 3 * part + 2 }, part);
                    smr.sharedMesh = m;
                });
                // The renderer comes from the object Host.Prefab returns, so that object must
                // carry the renderer added in the callback.
                db.weapons[i] = new WeaponNamePair { weaponID = id, skinnedMeshRenderer = mesh.GetComponent<SkinnedMeshRenderer>() };
            }
            return db;
        }

        /// <summary>The colour picker: a tab per palette and a swatch per colour, made from two prefabs.</summary>
        static ColorPalletesDatabase ColorPicker(GameObject panel)
        {
            // The database sits on the colour selection panel and holds that panel as
            // ColorSelectionUI. Palette tabs go under Palettes and swatches under Colors.
            var db = panel.AddComponent<ColorPalletesDatabase>();
            db.ColorSelectionUI = panel;
            db.palletesButtonsTransform = Make.Ui("Palettes", panel.transform).transform;
            db.colorsTransform = Make.Ui("Colors", panel.transform).transform;
            db.palletes = new[]
            {
                new ColorPalletesDatabase.ColorPalletesDatabaseItem
                {
                    // Two palettes: "c" with six colours and "g" with three greys at 0.25, 0.5
                    // (Color.gray) and 0.75.
                    name = "c", longName = "Basic",
                    colors = new[] { Color.white, Color.black, Color.red, Color.green, Color.blue, Color.yellow }
                },
                new ColorPalletesDatabase.ColorPalletesDatabaseItem
                {
                    name = "g", longName = "Greys",
                    colors = new[] { new Color(0.25f, 0.25f, 0.25f), Color.gray, new Color(0.75f, 0.75f, 0.75f) }
                }
            };
            // The palette tab prefab has a button and a name text, both stored on its
            // ColorPalleteButton.
            db.palletesButtonsPrefab = Host.Prefab("UI/PaletteButton", root =>
            {
                root.AddComponent<RectTransform>();
                var b = root.AddComponent<ColorPalleteButton>();
                root.AddComponent<Image>();
                b.button = root.AddComponent<Button>();
                b.text = Make.Tmp("PaletteName", root.transform);
            });
            db.colorsPrefab = Host.Prefab("UI/ColorButton", root =>
            {
                root.AddComponent<RectTransform>();
                var c = root.AddComponent<ColorSelectorButtonUI>();
                c.image = root.AddComponent<Image>();
                // The swatch colour is held by the root's Image, while the click is taken by a
                // Button on the PickColor child.
                c.button = Make.Ui("PickColor", root.transform).AddComponent<Button>();
            });
            return db;
        }
    }

    /// <summary>The pointer going down on a card cell, as the EventSystem hands it to the cell's
    /// UICardClickEvents (the mouse, pointer -1).</summary>
    public class CardPress : MonoBehaviour
    {
        /// <summary>
        /// The click events component on the cell root, set by CardCell.
        /// </summary>
        public UICardClickEvents cell;

        /// <summary>
        /// Builds new pointer data for the current EventSystem with pointerId -1 and passes it to
        /// the cell's pointer-down handler.
        /// </summary>
        public void Press() { cell.OnPointerDown(new PointerEventData(EventSystem.current) { pointerId = -1 }); }
    }
}
