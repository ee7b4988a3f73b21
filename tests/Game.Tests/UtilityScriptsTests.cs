/*
 * Tests for the small utility scripts. Most tests build a component with Spawn, setting its fields
 * in the callback, then advance frames or seconds and check what it did to objects, transforms,
 * meshes or settings. Three tests instead start the whole program through Play and drive it with
 * console commands, such as clicks, drags and stick axes. Those tests, and some others, also
 * require that no exception was raised on the way. Destroyed objects are checked with Unity's
 * overloaded == null, which is true for a destroyed object even while the C# reference remains.
 */
using System.Collections.Generic;
using System.Linq;
using dalvinia;
using LunarConsolePlugin;
using LunarConsolePluginInternal;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests
{
    /// <summary>The small utility scripts: switching objects on and off, lifetimes, spawning, motion, mesh merging, tools.</summary>
    public class UtilityScriptsTests : HostTest
    {
        // ---- on and off -----------------------------------------------------------------------

        [Fact]
        public void ObjectsDisablerHidesItsObjectsAtStartWhenAskedAndSwitchesThemBack()
        {
            // The array holds a null entry next to a, so hiding at start and switching back must
            // get past it to reach a.
            var a = new GameObject("a");
            var disabler = Spawn<ObjectsDisabler>(d => { d.gameObjects = new[] { a, null }; d.areDisabled = true; });
            // One frame runs Start. With areDisabled true, a has to be off afterwards, and
            // SwitchDisable turns it back on.
            Host.Frame();
            Assert.False(a.activeSelf);
            disabler.SwitchDisable();
            Assert.True(a.activeSelf);
        }

        [Fact]
        public void HideShowObjectCycleSwitchesItsObjectsOffThenOnEachPeriod()
        {
            var a = new GameObject("a");
            Spawn<HideShowObjectCycle>(c => { c.objects = new[] { a }; c.time = 0.1f; });
            // With a period of 0.1 s, a goes off after the first period and comes back on after
            // the second.
            Seconds(0.1f);
            Assert.False(a.activeSelf);
            Seconds(0.1f);
            Assert.True(a.activeSelf);
        }

        [Fact]
        public void ActivateObjectsSwitchesItsListsOnEnableOnDisableAndOnItsEvent()
        {
            // Each target starts inactive, so seeing it active proves that the matching hook
            // switched it on.
            GameObject onEnable = Inactive("onEnable"), onDisable = Inactive("onDisable"), onEvent = Inactive("onEvent");
            var activator = Spawn<ActivateObjects>(a =>
            {
                a.enableActivateObjects = new[] { onEnable };
                a.disableActivateObjects = new[] { onDisable };
                a.eventActivateObjects = new[] { onEvent };
            });
            // No frame has run yet, so onEnable can only have been switched on by the enable that
            // came with spawning.
            Assert.True(onEnable.activeSelf);
            activator.ActivateObjectsEvent();
            Assert.True(onEvent.activeSelf);
            // Deactivating the activator's own object runs its disable hook, which switches on the
            // disable list.
            activator.gameObject.SetActive(false);
            Assert.True(onDisable.activeSelf);
        }

        /// <summary>
        /// Creates an object that is already switched off, so a later activeSelf of true can only
        /// come from the script under test.
        /// </summary>
        static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        [Fact]
        public void AutoHideSwitchesItsObjectOffAfterItsTimer()
        {
            var hide = Spawn<AutoHide>(h => h.timer = 0.1f);
            // The timer is 0.1 s. At 0.08 s the object is still on, and at 0.08 + 0.04 = 0.12 s it
            // is past the timer and off.
            Seconds(0.08f);
            Assert.True(hide.gameObject.activeSelf);
            Seconds(0.04f);
            Assert.False(hide.gameObject.activeSelf);
        }

        [Fact]
        public void TheWavesMapStartsInTheDarkPartsNightWithTheLampsOnAndItsNightLightFollowsThePlayerOutAndIn()
        {
            // Plays the program from a fresh start, registering in the hub and then entering the
            // waves location.
            Play.ToHub();
            Play.ToMap("LocationWaves");
            GameObject nightLight = Object.FindObjectOfType<ActivateOnNight>().gameObject;
            Assert.True(nightLight.activeSelf);
            // The FakeLight's box is the start room's.
            var globals = (Dictionary<string, object>)typeof(Shader).GetField("globals", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            LevelTile start = Play.AllTiles().Single(t => t.tileIndex == 0);
            Assert.Equal((Vector4)start.transform.position, globals["_LightBoxCenter"]);
            // Each of the local player's weapons, inactive ones included, must have its night lamp
            // on.
            Assert.All(GameRoomManager.instance.localPlayerObject.GetComponentsInChildren<Weapon>(true), w => Assert.True(w.nightLamp.activeSelf));
            // Holds the stick down the screen while waiting, then lets it go, which takes the
            // player out of the light's area. Holding it up brings the player back in.
            Play.Do("axis Vertical -1", "wait 100", "axis Vertical 0");
            Assert.False(nightLight.activeSelf);
            Play.Do("axis Vertical 1", "wait 100", "axis Vertical 0");
            Assert.True(nightLight.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TriggerObjectHiderHidesItsObjectsWhileAPlayerIsInside()
        {
            // The trigger box is 4 units on a side, so it reaches 2 units from the origin, and a
            // player at x = 10 is outside it.
            var roof = new GameObject("roof");
            Spawn<TriggerObjectHider>(h =>
            {
                var area = h.gameObject.AddComponent<BoxCollider>();
                area.isTrigger = true; area.size = Vector3.one * 4f;
                h.objectsToHide = new[] { roof };
            });
            // The player gets a collider and a kinematic Rigidbody because Unity reports trigger
            // contacts only when one side has a Rigidbody.
            var player = new GameObject("player") { tag = "Player" };
            player.AddComponent<CapsuleCollider>();
            player.AddComponent<Rigidbody>().isKinematic = true;
            player.transform.position = new Vector3(10f, 0f, 0f);
            // The first frame registers the player outside the box. Moving it to the origin and
            // running another frame then makes it enter.
            Host.Frame();
            player.transform.position = Vector3.zero;
            Host.Frame();
            Assert.False(roof.activeSelf);
            player.transform.position = new Vector3(10f, 0f, 0f);
            Host.Frame();
            Assert.True(roof.activeSelf);
        }

        [Fact]
        public void DeactivateEnemiesOnStartSwitchesItsObjectOffAtStart()
        {
            // The component is on the object it switches off, so one frame with Start leaves its
            // own object inactive.
            var enemies = Spawn<DeactivateEnemiesOnStart>();
            Host.Frame();
            Assert.False(enemies.gameObject.activeSelf);
        }

        [Fact]
        public void UIItemPlatformShowHideKeepsTheDesktopsPcItemsAndHidesMobileItemsAtStart()
        {
            var pc = Spawn<UIItemPlatformShowHide>(u => u.platformType = UIItemPlatformShowHide.UIItemPlatformShowHideType.pc);
            // This one keeps the default platformType and stands for a mobile item, which must end
            // up hidden, while the pc one stays on.
            var mobile = Spawn<UIItemPlatformShowHide>();
            Host.Frame();
            Assert.True(pc.gameObject.activeSelf);
            Assert.False(mobile.gameObject.activeSelf);
        }

        [Fact]
        public void TheMouseOnAnObjectClicksItAndTheRightButtonDestroysOne()
        {
            // The camera that turns the pointer into its objects' events, looking at two objects in the middle of the screen.
            var camera = Spawn<Camera>(c => c.gameObject.AddComponent<InputToEvent>(), "Camera");
            // A default camera looks along +z, so an object at z = 10 sits under the screen's
            // centre.
            var hidden = Spawn<OnClickDisableObj>(c => c.gameObject.AddComponent<BoxCollider>());
            hidden.transform.position = new Vector3(0f, 0f, 10f);
            // Puts the pointer at the centre of the screen, so that the camera's ray meets the
            // objects placed at z = 10.
            Input.SetAxis("MouseX", Screen.width / 2f);
            Input.SetAxis("MouseY", Screen.height / 2f);
            // A left press followed by two frames has to leave the clicked object disabled.
            ConsoleDevice.Execute("key Mouse0");
            Host.Frames(2);
            Assert.False(hidden.gameObject.activeSelf);

            var removed = Spawn<OnClickRightDestroy>(c => { c.gameObject.AddComponent<BoxCollider>(); c.gameObject.AddComponent<PhotonView>(); });
            removed.transform.position = new Vector3(0f, 0f, 10f);
            // A right press followed by two frames has to destroy the second object.
            ConsoleDevice.Execute("key Mouse1");
            Host.Frames(2);
            Assert.True(removed == null);
            Assert.Empty(Host.Exceptions);
        }

        // ---- lifetimes ------------------------------------------------------------------------

        [Fact]
        public void DecalDestroyerDestroysItsObjectAfterItsLifetime()
        {
            // The lifetime is 0.1 s. The decal still exists at 0.08 s and is gone by 0.14 s.
            GameObject decal = Spawn<DecalDestroyer>(d => d.lifeTime = 0.1f).gameObject;
            Seconds(0.08f);
            Assert.False(decal == null);
            Seconds(0.06f);
            Assert.True(decal == null);
        }

        [Fact]
        public void ItemAutoDestroyBlinksItsModelAfterItsTimerThenDestroysItself()
        {
            // Installs the GameRoomManager instance that ItemAutoDestroy reaches for.
            Scenery.Room();
            var model = new GameObject("model");
            GameObject item = Spawn<ItemAutoDestroy>(i => { i.destructionTimer = 0.1f; i.objectsToHide = new[] { model }; }).gameObject;
            // At 0.12 s the 0.1 s timer has run out, so the model blinking off shows that the
            // countdown has started.
            Seconds(0.12f);
            Assert.False(model.activeSelf); // the first blink
            // After a further 2.5 s the blinking has ended and the item has destroyed itself.
            Seconds(2.5f);
            Assert.True(item == null);
        }

        [Fact]
        public void ItemAutoDestroyWaitsWhileAPlayerIsNearThenSinksAndOnlyDisablesWhenAsked()
        {
            var player = new GameObject("player");
            // The player stays at the origin, inside minDistanceToPlayers of 5, so three seconds
            // go by with the item kept.
            Scenery.Room().playersList.Add(player);
            var item = Spawn<ItemAutoDestroy>(i =>
            {
                i.destructionTimer = 0.1f; i.minDistanceToPlayers = 5f;
                i.onlyDisable = true; i.destructionFadeDown = true; i.fadeTime = 0.1f; i.fadeSpeed = 0.1f;
            });
            Seconds(3f);
            Assert.True(item.gameObject.activeSelf);
            // At x = 10 the player is beyond the 5-unit distance. The item then fades down and is
            // only deactivated, because onlyDisable is set, so its transform can still be read.
            player.transform.position = new Vector3(10f, 0f, 0f);
            Seconds(3f);
            Assert.False(item.gameObject.activeSelf);
            Assert.True(item.transform.position.y < 0f, "sunk before it went");
        }

        // ---- spawning -------------------------------------------------------------------------

        [Fact]
        public void PrefabSpawnerPutsACopyOfThePrefabInItsPlaceAndMovesItsListedObjectsUnderIt()
        {
            // The prefab gets no setup of its own; its copy shows up under the spawner's parent as
            // "Barrel(Clone)".
            GameObject prefab = Host.Prefab("Props/Barrel", p => { });
            var room = new GameObject("room").transform;
            var lamp = new GameObject("lamp");
            Spawn<PrefabSpawner>(s =>
            {
                s.transform.SetParent(room);
                s.transform.position = new Vector3(1f, 0f, 0f);
                s.prefab = prefab; s.prefabShift = Vector3.up; s.objectsToReparent = new[] { lamp };
            });
            Host.Frame();
            Transform copy = room.Find("Barrel(Clone)");
            // The spawner stands at (1, 0, 0) and prefabShift is (0, 1, 0), so the copy lands at
            // (1, 1, 0).
            Assert.Equal(new Vector3(1f, 1f, 0f), copy.position);
            Assert.Same(copy, lamp.transform.parent);
        }

        [Fact]
        public void PrefabSpawnerSpawnsTheCopyHiddenWhenDeactivatedBeforeStart()
        {
            GameObject prefab = Host.Prefab("Props/Barrel", p => { });
            var room = new GameObject("room").transform;
            // Deactivate is called before any frame has run Start, so the copy must be created
            // already inactive.
            Spawn<PrefabSpawner>(s => { s.transform.SetParent(room); s.prefab = prefab; s.Deactivate(); });
            Host.Frame();
            Assert.False(room.Find("Barrel(Clone)").gameObject.activeSelf);
        }

        // ---- motion ---------------------------------------------------------------------------

        [Fact]
        public void SimpleRotationSpinsAndPausesForTheAskedTime()
        {
            // At 90 degrees a second, 0.5 s gives 45 degrees of yaw.
            var spin = Spawn<SimpleRotation>(s => { s.vector = Vector3.up; s.speed = 90f; });
            Seconds(0.5f);
            Assert.Equal(45f, spin.transform.eulerAngles.y, 1);
            // The 0.2 s pause holds the yaw at 45 degrees for the next 0.1 s. By 0.3 s the pause
            // is over and the turning has resumed past 46 degrees.
            spin.DisableRotationFor(0.2f);
            Seconds(0.1f);
            Assert.Equal(45f, spin.transform.eulerAngles.y, 1);
            Seconds(0.2f);
            Assert.True(spin.transform.eulerAngles.y > 46f, "spinning again");
        }

        [Fact]
        public void RotatorItemAndRotationTestTurnAtTheirRates()
        {
            // RotatorItem turns about its local z at speedRotate, so one second at 90 gives 90
            // degrees. RotationTest has no settings and shows 10 degrees of yaw after one second.
            var item = Spawn<RotatorItem>(r => r.speedRotate = 90f);
            var test = Spawn<RotationTest>();
            Seconds(1f);
            Assert.Equal(90f, item.transform.localEulerAngles.z, 1);
            Assert.Equal(10f, test.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void MoveBetweenPointsGoesToTheLastPointAndBack()
        {
            Transform a = new GameObject("a").transform, b = new GameObject("b").transform;
            b.position = Vector3.right;
            var mover = Spawn<MoveBetweenPoints>(m =>
            {
                // These fields are private, so they are set through reflection, the way the
                // inspector would set them.
                Scenery.Set(m, "moveThisObject", true);
                Scenery.Set(m, "moveSpeed", 10f);
                Scenery.Set(m, "points", new List<Transform> { a, b });
            });
            // At 20 ms a frame, five frames are 0.1 s. At 10 units a second that covers the 1 unit
            // to b, and five more frames bring the mover back to a.
            Host.Frames(5);
            Assert.Equal(1f, mover.transform.position.x, 3);
            Host.Frames(5);
            Assert.Equal(0f, mover.transform.position.x, 3);
        }

        [Fact]
        public void ListenerFollowsThePlayerAtItsOffsetAndTakesOnlyTheCameraYaw()
        {
            var player = new GameObject("player").transform;
            player.position = new Vector3(1f, 0f, 3f);
            var camera = new GameObject("camera").transform;
            camera.eulerAngles = new Vector3(30f, 90f, 0f);
            var listener = Spawn<z_CustomListnerSimple>(l => { l.playerTransform = player; l.cameraTransform = camera; });
            Host.Frame();
            // The player is at (1, 0, 3) and the listener is at (1, 2, 3), which is the player's
            // position raised 2 units.
            Assert.Equal(new Vector3(1f, 2f, 3f), listener.transform.position);
            // The camera has 30 degrees of pitch and 90 of yaw. The listener must match only the
            // yaw, to within 0.1 degree.
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), listener.transform.rotation), 0f, 0.1f);
        }

        [Fact]
        public void ADragOnTheHubsCharacterViewportTurnsTheShowcasesCharacter()
        {
            Play.ToHub();
            // The drag's effect is read off the showcase character's root bone, whose yaw must
            // come to 270 degrees.
            Play.Do("click ShowCharacterCustomisation", "drag CharacterColorsViewport 90 0 3");
            Assert.Equal(270f, Object.FindObjectOfType<CharacterSkinnedMeshItem>().rootBone.eulerAngles.y, 3);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ADragOnTheHudsTouchStickWalksThePlayerUpTheScreenAndItsReleaseStopsIt()
        {
            Play.ToHub();
            Play.ToMap();
            Transform player = GameRoomManager.instance.localPlayerObject.transform;
            Vector3 from = player.position;
            // Drags the HUD stick straight up the screen. Since up the screen is north-east, the
            // walk should show equal x and z gains.
            Play.Do("drag IOStick 0 200 50");
            Vector3 walked = player.position - from;
            Assert.True(walked.x > 2f && Mathf.Abs(walked.x - walked.z) < 0.01f, "walked north-east, up the screen");
            // After the release, 20 more waiting steps must leave the player where the drag
            // stopped, within 1e-4.
            Play.Do("wait 20");
            Assert.InRange(Vector3.Distance(from + walked, player.position), 0f, 1e-4f);
            Assert.Empty(Host.Exceptions);
        }

        // ---- meshes ---------------------------------------------------------------------------

        [Fact]
        public void MeshCombinerMergesItsChildrenIntoOneMeshPerMaterialAndHidesThem()
        {
            var stone = new Material((Shader)null) { name = "stone" };
            var moss = new Material((Shader)null) { name = "moss" };
            var parts = new List<GameObject>();
            var combiner = Spawn<MeshCombiner>(m =>
            {
                // Two stone triangles and one moss triangle. The stone parts form one group of 3 +
                // 3 = 6 vertices, and the moss part forms a group of 3.
                parts.Add(Scenery.MeshObject(m.transform, Vector3.zero, Scenery.Triangle(), stone));
                parts.Add(Scenery.MeshObject(m.transform, Vector3.right * 5f, Scenery.Triangle(), stone));
                parts.Add(Scenery.MeshObject(m.transform, Vector3.up, Scenery.Triangle(), moss));
                parts[2].GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            });
            // The group order follows the order in which the materials first appear among the
            // children, stone before moss.
            Assert.Equal(new[] { 6, 3 }, combiner.objectsByMaterial.Select(g => g.combinedObject.GetComponent<MeshFilter>().sharedMesh.vertexCount));
            // The moss part had shadows turned off, and its group's combined renderer must carry
            // that setting over.
            Assert.Equal(ShadowCastingMode.Off, combiner.objectsByMaterial[1].combinedObject.GetComponent<Renderer>().shadowCastingMode);
            Assert.All(parts, p => Assert.False(p.activeSelf));
        }

        [Fact]
        public void MeshCombinerSplitsAMaterialGroupThatWouldPassTheVertexLimit()
        {
            var stone = new Material((Shader)null);
            // Two 40000-vertex meshes with one material would make 80000 vertices in one group,
            // which passes the limit, so they must end up as two separate 40000-vertex meshes.
            Mesh big = Scenery.Triangle(40000);
            var combiner = Spawn<MeshCombiner>(m =>
            {
                Scenery.MeshObject(m.transform, Vector3.zero, big, stone);
                Scenery.MeshObject(m.transform, Vector3.zero, big, stone);
            });
            Assert.Equal(new[] { 40000, 40000 }, combiner.objectsByMaterial.Select(g => g.combinedObject.GetComponent<MeshFilter>().sharedMesh.vertexCount));
        }

        [Fact]
        public void DecalCombinerPacksItsDecalsIntoOneAtlasAndOneMeshAndHidesThem()
        {
            var decals = new GameObject("decals").transform;
            var parts = new List<GameObject>();
            for (int i = 0; i < 2; i++)
                parts.Add(Scenery.MeshObject(decals, Vector3.right * 5f * i, Scenery.Triangle(), new Material((Shader)null) { mainTexture = new Texture2D(64, 64) }));
            var baseMaterial = new Material((Shader)null);
            var combiner = Spawn<DecalCombiner>(c => { c.transformToLookObjects = decals; c.baseMaterial = baseMaterial; });
            Mesh merged = combiner.combinedObject.GetComponent<MeshFilter>().sharedMesh;
            // The triangle reaches x = 1, so the second decal at x = 5 puts the merged maximum at
            // 6.
            Assert.Equal(6f, merged.vertices.Max(v => v.x)); // both decals, in world space
            // The first three UVs belong to the first decal. The rest must fall in the right half
            // of the atlas, from 0.5 to 1.
            Assert.All(merged.uv.Skip(3), uv => Assert.InRange(uv.x, 0.5f, 1f)); // the second decal's UVs in its half of the atlas
            Assert.All(parts, p => Assert.False(p.activeSelf));
        }

        [Fact]
        public void DrawCallPerColorPaintsItsOwnMeshCopyAndLeavesTheSharedMesh()
        {
            Mesh shared = Scenery.Triangle();
            var paint = Spawn<DrawCallPerColorTest>(d => { d.gameObject.AddComponent<MeshFilter>().sharedMesh = shared; d.color = Color.red; });
            // The filter now holds a copy of the mesh with every vertex painted red, while the
            // original shared mesh keeps no colours.
            Assert.Equal(new[] { Color.red, Color.red, Color.red }, paint.GetComponent<MeshFilter>().sharedMesh.colors);
            Assert.Empty(shared.colors);
        }

        // ---- tools and settings ---------------------------------------------------------------

        [Fact]
        public void RanamerReversesTheSiblingOrderAndNumbersTheNamesWithItsPrefix()
        {
            var shelf = new GameObject("shelf").transform;
            var items = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                items.Add(new GameObject("item" + i));
                items[i].transform.SetParent(shelf);
            }
            // invertSib reverses the three siblings. Names are then numbered by the new sibling
            // positions, so item0, which ends up last, becomes Box_002.
            Spawn<Ranamer>(r => { r.objects = new List<GameObject>(items); r.namePrefix = "Box"; r.invertSib = true; });
            Host.Frame();
            Assert.Equal(new[] { "Box_000", "Box_001", "Box_002" }, Enumerable.Range(0, 3).Select(i => shelf.GetChild(i).name));
            Assert.Equal("Box_002", items[0].name);
        }

        [Fact]
        public void TouchHelperCallsTheEndCallbackOnceWhenItsPointerIsReleased()
        {
            Spawn<TouchHelper>();
            Host.Frame();
            var ended = new List<int>();
            // Registers an end callback for pointer -2 only.
            TouchHelper.instance.callback_forWhenTouchEnded(t => ended.Add(t.touchID), -2);
            Input.Press("Mouse1"); // the right button, which TouchHelper keeps as pointer -2
            Host.Frames(2);
            // Exactly one entry is expected, so the release is reported once over the two frames.
            Assert.Equal(new[] { -2 }, ended);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void FPSDisplayCapsTheFrameRateAt30WithVSyncOff()
        {
            // The frame rate is reset to -1 first, so a value of 30 can only come from FPSDisplay.
            Application.targetFrameRate = -1;
            Spawn<FPSDisplay>(name: "Fps");
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
            // Its label: the smoothed frame time eases from 0 toward the 20 ms frames.
            Host.Frames(2);
            // 1000 / 3.8 is about 263, which gives the fps figure shown next to the frame time.
            Assert.Equal("Fps: 3.8 ms (263 fps) 1280", ConsoleDevice.Show("Fps"));
        }

        [Fact]
        public void PhysicsSettingsMakeOnlyAnotherPlayersBodyKinematic()
        {
            // The owner ID is the local player's ID plus 7, which stands for any other player. The
            // second body is owned by the local player and must stay non-kinematic.
            var theirs = Spawn<OnAwakePhysicsSettings>(o => { o.photonView.ownerId = PhotonNetwork.player.ID + 7; o.gameObject.AddComponent<Rigidbody>(); });
            var mine = Spawn<OnAwakePhysicsSettings>(o => { o.photonView.ownerId = PhotonNetwork.player.ID; o.gameObject.AddComponent<Rigidbody>(); });
            Assert.True(theirs.GetComponent<Rigidbody>().isKinematic);
            Assert.False(mine.GetComponent<Rigidbody>().isKinematic);
        }

        [Fact]
        public void LunarLegacyActionsRegisterTheirActionsWithTheConsoleUntilDestroyed()
        {
            // The action is registered after one frame, and destroying the component takes it out
            // again after the next.
            var actions = Spawn<LunarConsoleLegacyActions>(a => a.AddAction(new LunarConsoleLegacyAction("Give gold")));
            Host.Frame();
            Assert.NotNull(CActionRegistry.Find("Give gold"));
            Object.Destroy(actions);
            Host.Frame();
            Assert.Null(CActionRegistry.Find("Give gold"));
        }

        [Fact]
        public void CVarListKeepsItsOrderAndIdIndexInStepOnRemove()
        {
            var list = new CVarList();
            CVar volume = new CVar("volume", "1"), speed = new CVar("speed", "2");
            list.Add(volume);
            list.Add(speed);
            // Removing by Id must leave speed as the only entry, and a lookup by the removed name
            // must find nothing.
            Assert.True(list.Remove(volume.Id));
            Assert.Equal(new[] { speed }, list);
            Assert.Null(list.Find("volume"));
        }
    }
}
