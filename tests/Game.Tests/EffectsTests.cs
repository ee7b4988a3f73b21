/*
 * Unit tests for the standalone visual-effect components: scalers, faders, sine wobble, texture
 * offset and scroll animators, text scrollers and typers, a billboard, a displacement ticker, a
 * rain follower, a breakable crate, blood splatters, a UI mirror and a resolution-scaling grabber.
 * Each test builds one component with Spawn, sets its public fields in the setup lambda, advances
 * simulated time with Seconds or Host.Frame, and then checks transforms, material properties or
 * text. The expected values are worked out from the fields set in setup, and tolerance bands
 * absorb the frame-step granularity of the simulated clock.
 */
using System.Collections.Generic;
using Coffee.UIExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The visual effects: fades, growth, texture animation, lights, rain, breaking crates, splatters, UI text.</summary>
    public class EffectsTests : HostTest
    {
        [Fact]
        public void GrowToScalesFromInitialTowardsTargetOverItsTime()
        {
            // With growTime 0.5 and scale going from 1 to 3, the scale should be 1 + 2 × (0.25 /
            // 0.5) = 2 at 0.25 s. By 0.75 s it is past growTime and should sit at or just under 3.
            var grow = Spawn<GrowTo>(g => { g.growTime = 0.5f; g.initialScale = Vector3.one; g.targetScale = Vector3.one * 3f; });
            Assert.Equal(1f, grow.transform.localScale.x, 3);
            Seconds(0.25f);
            Assert.InRange(grow.transform.localScale.x, 1.8f, 2.2f);
            Seconds(0.5f);
            Assert.InRange(grow.transform.localScale.x, 2.8f, 3f);
        }

        [Fact]
        public void AutoGrowToGrowsFromItsOwnScaleByScaleToAfterItsDelay()
        {
            // The growth starts from the current scale of 2 and adds scaleTo = 1 over 0.2 s, after
            // a 0.1 s wait. So the scale is still 2 at 0.1 s. At 0.4 s, which is 0.3 s after the
            // delay and longer than scaleTime, it should be near 2 + 1 = 3.
            var grow = Spawn<AutoGrowTo>(g => { g.transform.localScale = Vector3.one * 2f; g.timerStart = 0.1f; g.scaleTo = 1f; g.scaleTime = 0.2f; });
            Seconds(0.1f);
            Assert.Equal(2f, grow.transform.localScale.x, 2);
            Seconds(0.3f);
            Assert.InRange(grow.transform.localScale.x, 2.8f, 3f);
        }

        [Fact]
        public void SphereGrowEasesItsScaleOutFadesItsCutoffAndSwitchesOffWhenDone()
        {
            var sphere = Spawn<SphereGrow>(s =>
            {
                s.quadCircleRenderer = s.gameObject.AddComponent<MeshRenderer>();
                // The sphere runs from 0 to 10 over 0.5 s. With autoDisable set, the test expects
                // the GameObject to be switched off once that time has passed. At 0.55 s the third
                // check confirms this.
                s.startSize = 0f; s.endSize = 10f; s.animationLengthInSeconds = 0.5f; s.autoDisable = true;
            });
            Seconds(0.25f);
            Assert.InRange(sphere.transform.localScale.x, 7f, 8f); // ease-out: three quarters of the way at half time
            Seconds(0.2f);
            // At 0.45 s, nine tenths of the way through, the material's _Cutoff is expected to
            // have faded close to 0.
            Assert.InRange(sphere.quadCircleRenderer.material.GetFloat("_Cutoff"), 0f, 0.2f);
            Seconds(0.1f);
            Assert.False(sphere.gameObject.activeSelf);
        }

        [Fact]
        public void AlphaRandomFadesAnImageDownToItsLowRangeThenUpToItsHighRange()
        {
            var fade = Spawn<z_AlphaRandom>(z =>
            {
                z.gameObject.AddComponent<Image>();
                // Both components of minRange are 0 and both of maxRange are 1, so the target
                // alphas are fixed. After 0.12 s (one lerpDuration plus margin) alpha should be
                // near 0. One more lerpDuration brings it near 1.
                z.minRange = Vector2.zero; z.maxRange = Vector2.one; z.lerpDuration = 0.1f;
            });
            Image image = fade.GetComponent<Image>();
            Seconds(0.12f);
            Assert.InRange(image.color.a, 0f, 0.05f);
            Seconds(0.1f);
            Assert.InRange(image.color.a, 0.95f, 1f);
        }

        [Fact]
        public void AutoFadeColorFadesOutAfterItsDelayThenHidesAndIsOpaqueAgainWhenReused()
        {
            // The fade begins at timerStart 0.1 s and lasts timerFade 0.2 s. At 0.2 s it is
            // halfway, so _Color alpha is near 0.5. At 0.4 s it finished at 0.3 s, and the object
            // is expected to have hidden itself.
            var fade = Spawn<AutoFadeColor>(f => { f.rend = f.gameObject.AddComponent<MeshRenderer>(); f.timerStart = 0.1f; f.timerFade = 0.2f; });
            Seconds(0.2f);
            Assert.InRange(fade.rend.material.GetColor("_Color").a, 0.3f, 0.7f);
            Seconds(0.2f);
            Assert.False(fade.gameObject.activeSelf);
            // Reactivating a pooled fade must reset the material alpha to fully opaque before any
            // time passes.
            fade.gameObject.SetActive(true);
            Assert.Equal(1f, fade.rend.material.GetColor("_Color").a);
        }

        [Fact]
        public void SinAnimationSwingsPositionAndRotationAroundWhereItStarted()
        {
            var swing = Spawn<z_SinAnimation>(s =>
            {
                // The swing is measured from this starting localPosition of y = 1, so the expected
                // heights are 1 + 0.5 × sin(π t): 1.5 at t = 0.5 and 0.5 at t = 1.5.
                s.transform.localPosition = Vector3.up;
                s.amplitudePosY = 0.5f; s.speedPosY = Mathf.PI;
                s.amplitudeRotZ = 10f; s.speedRotZ = Mathf.PI;
            });
            Seconds(0.5f); // sin(π/2) = 1
            Assert.Equal(1.5f, swing.transform.localPosition.y, 2);
            Assert.Equal(10f, swing.transform.localEulerAngles.z, 1);
            Seconds(1f); // sin(3π/2) = -1
            Assert.Equal(0.5f, swing.transform.localPosition.y, 2);
        }

        [Fact]
        public void TextureAnimationStepsTheSharedOffsetEachDelayAndClearsItWhenDisabled()
        {
            var shared = new Material((Shader)null);
            // The renderer is given a material that the test keeps a reference to. The offset
            // checks therefore read the shared material, not a per-renderer copy.
            var anim = Spawn<z_TextureAnimation>(a => { a.gameObject.AddComponent<MeshRenderer>().sharedMaterial = shared; a.matOffset = 0.25f; a.delay = 0.1f; });
            Seconds(0.25f);
            // Steps land at 0.1 s and 0.2 s, so by 0.25 s the offset is 2 × 0.25 = 0.5.
            Assert.Equal(0.5f, shared.mainTextureOffset.x, 3);
            // Disabling the component alone is expected to put the shared offset back to zero,
            // with no frame in between.
            anim.enabled = false;
            Assert.Equal(Vector2.zero, shared.mainTextureOffset);
        }

        [Fact]
        public void ScrollTextureScrollsOnlyInViewAndLooksAgainSlowlyWhileOffScreen()
        {
            new GameObject("camera").AddComponent<Camera>(); // at the origin, looking along +z
            // At z = -5 the object sits behind a camera at the origin looking along +z, so it
            // starts off screen. It is moved in front at z = 5 after 0.5 s.
            var scroll = Spawn<ScrollTexture>(s => { s.gameObject.AddComponent<MeshRenderer>(); s.transform.position = new Vector3(0f, 0f, -5f); });
            Material material = scroll.GetComponent<Renderer>().material;
            Seconds(0.5f);
            scroll.transform.position = new Vector3(0f, 0f, 5f);
            Seconds(0.4f);
            Assert.Equal(0f, material.mainTextureOffset.x); // not until its next off-screen tick, a second after the last
            Seconds(0.4f);
            Assert.InRange(material.mainTextureOffset.x, 0.004f, 0.01f); // Scroll × deltaTime each tickRate since then
        }

        [Fact]
        public void TextScrollMovesItsFirstLineToTheEndEachPeriodAndWrapsAround()
        {
            // With frequency 0.1, one period rotates "a" to the end. Each rebuilt line ends with a
            // newline, hence the trailing one in the expected strings.
            var scroll = Spawn<TextScroll>(s => { s.text = s.gameObject.AddComponent<TextMeshProUGUI>(); s.text.text = "a\nb\nc"; s.frequency = 0.1f; });
            Seconds(0.1f);
            // Carriage returns are stripped so the comparison holds whichever line ending the
            // component writes.
            Assert.Equal("b\nc\na\n", scroll.text.text.Replace("\r", ""));
            Seconds(0.2f);
            // Three periods by 0.3 s rotate all three lines back to their starting order.
            Assert.Equal("a\nb\nc\n", scroll.text.text.Replace("\r", ""));
        }

        [Fact]
        public void TextTypeTypesItsTextOneCharacterPerDelayOnEnable()
        {
            var type = Spawn<UI_TextType>(t => { t.gameObject.AddComponent<Text>(); t.textToType = "abc"; t.delay = 0.1f; });
            Text text = type.GetComponent<Text>();
            // The first character appears on enable, before any time passes. With delay 0.1 the
            // text reads "ab" at 0.1 s and "abc" at 0.2 s.
            Assert.Equal("a", text.text);
            Seconds(0.2f);
            Assert.Equal("abc", text.text);
        }

        [Fact]
        public void BillboardFacesTheWayTheMainCameraLooks()
        {
            // The tag makes this the camera that Camera.main returns.
            var camera = new GameObject("camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.rotation = Quaternion.Euler(20f, 135f, 10f);
            var board = Spawn<Billboard>();
            Host.Frame();
            // A single frame is enough for the board to take on the camera's full rotation,
            // including its roll, within half a degree.
            Assert.InRange(Quaternion.Angle(camera.transform.rotation, board.transform.rotation), 0f, 0.5f);
        }

        [Fact]
        public void DotsControlHoldsTheSpawnDisplacementThenTicksItDownToItsFloor()
        {
            var dots = Spawn<DotsControlScript>(d =>
            {
                d.gameObject.AddComponent<MeshRenderer>();
                // The spawn value of 1 is expected to hold at first. After prepareTime 0.1 s the
                // value starts at 0.3 and drops 0.1 each tickTime of 0.02 s: 0.3, 0.2, 0.1, then
                // 0, all well inside 0.3 s.
                d.spawnDisplacement = 1f; d.initialDisplacement = 0.3f; d.decreaseDisplacement = 0.1f; d.decreaseTo = 0f;
                d.prepareTime = 0.1f; d.tickTime = 0.02f;
            });
            Material material = dots.GetComponent<Renderer>().material;
            Assert.Equal(1f, material.GetFloat("_Displacement"));
            Seconds(0.3f);
            // An exact 0 is asserted, which relies on the floor decreaseTo being applied rather
            // than reached by float subtraction.
            Assert.Equal(0f, material.GetFloat("_Displacement"));
        }

        [Fact]
        public void MovingRainTrailsTheLocalPlayerAtItsShiftAndCarriesTheRain()
        {
            var player = new GameObject("player").transform;
            player.position = new Vector3(10f, 0f, 0f);
            Scenery.Room(player);
            var rain = new GameObject("rain").transform;
            // The effect starts at the origin and aims for the player plus shift, (10, 5, 0). With
            // lerpSpeed 0.5, one frame covers half that gap.
            var effect = Spawn<MovingRainEffect>(m => { m.rainTarget = rain; m.shift = new Vector3(0f, 5f, 0f); m.lerpSpeed = 0.5f; });
            Host.Frame();
            Assert.Equal(new Vector3(5f, 2.5f, 0f), effect.transform.position); // half the gap a frame
            Assert.Equal(effect.transform.position, rain.position);
        }

        [Fact]
        public void MovingRainLeavesTheRainWhereItWasWhileInsideAnObjectHider()
        {
            var player = new GameObject("player").transform;
            Scenery.Room(player);
            var roof = new GameObject("roof") { tag = "ObjectHider" };
            roof.transform.position = new Vector3(20f, 0f, 0f);
            var area = roof.AddComponent<BoxCollider>();
            // A 10-unit trigger box centred at x = 20 spans x 15 to 25, so positions 20 and 22 are
            // inside it and 40 is outside.
            area.isTrigger = true; area.size = Vector3.one * 10f;
            var rain = new GameObject("rain").transform;
            Spawn<MovingRainEffect>(m =>
            {
                m.rainTarget = rain; m.lerpSpeed = 1f;
                // A collider plus a kinematic Rigidbody give the effect the physics body it needs
                // to receive trigger enter and exit events from the roof.
                m.gameObject.AddComponent<SphereCollider>();
                m.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            });
            player.position = new Vector3(20f, 0f, 0f);
            // Two frames let the physics step register the trigger entry before the player moves
            // within the roof.
            Host.Frames(2);
            player.position = new Vector3(22f, 0f, 0f);
            Host.Frame();
            // The rain stays at x = 20, where it was on entry, even though lerpSpeed 1 would
            // otherwise carry it straight to 22.
            Assert.Equal(20f, rain.position.x);
            player.position = new Vector3(40f, 0f, 0f);
            // Once the player is at x = 40, the trigger exit is registered and the rain follows
            // the player again.
            Host.Frames(2);
            Assert.Equal(40f, rain.position.x);
        }

        /// <summary>
        /// Builds a crate whose broken version holds a single part, one unit to the right of the
        /// crate's centre. The part has a BoxCollider and Rigidbody so it can be pushed and later
        /// put to sleep. The part is created before Spawn so the setup can parent it under
        /// "broken".
        /// </summary>
        static CrateFX Crate()
        {
            var part = new GameObject("part");
            part.AddComponent<BoxCollider>();
            var body = part.AddComponent<Rigidbody>();
            return Spawn<CrateFX>(c =>
            {
                c.whole = new GameObject("whole");
                c.destroy = new GameObject("broken");
                c.whole.transform.SetParent(c.transform);
                c.destroy.transform.SetParent(c.transform);
                part.transform.SetParent(c.destroy.transform);
                part.transform.localPosition = Vector3.right;
                c.centre = c.transform;
                c.rigidbodys = new List<Rigidbody> { body };
                c.forceExplode = 50f; c.partsSleepTime = 0.1f;
            });
        }

        [Fact]
        public void CrateFXBreaksIntoPartsPushedFromTheCentreAndReassemblesWhenRestored()
        {
            CrateFX crate = Crate();
            Transform part = crate.rigidbodys[0].transform;
            // One frame lets the crate take its intact starting state before isDestroy is set.
            Host.Frame();
            crate.isDestroy = true;
            Host.Frames(2);
            Assert.False(crate.whole.activeSelf);
            // The part starts right of centre, so an outward push should move it past x = 1.
            Assert.True(part.localPosition.x > 1f, "pushed away from the centre");
            crate.isDestroy = false;
            Host.Frame();
            // Restoring is expected to put the part back at its exact starting local position, not
            // leave it wherever physics carried it.
            Assert.Equal(Vector3.right, part.localPosition);
        }

        [Fact]
        public void CrateFXLetsItsPartsSettleThenHidesTheBrokenCrate()
        {
            CrateFX crate = Crate();
            Rigidbody part = crate.rigidbodys[0];
            Host.Frame();
            crate.isDestroy = true;
            Host.Frame();
            Seconds(0.15f);
            // 0.15 s is past partsSleepTime 0.1, so the part's collider is expected to be off
            // while the broken crate is still shown.
            Assert.False(part.GetComponent<BoxCollider>().enabled);
            Assert.True(crate.destroy.activeSelf);
            // Well after settling, the broken crate itself is expected to be hidden.
            Seconds(10f);
            Assert.False(crate.destroy.activeSelf);
        }

        [Fact]
        public void BloodSplatterLandsOnTheGroundLayerAsAFrozenSplatter()
        {
            // The ground is placed on layer 10, which the splatter is expected to detect. The box
            // is 1 unit tall at the origin, so its top face is at y = 0.5.
            var ground = new GameObject("ground") { layer = 10 };
            ground.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
            var splatter = new GameObject("splatter");
            var particles = new GameObject("particles");
            var drop = Spawn<BloodSplatter>(b =>
            {
                b.transform.position = new Vector3(0f, 2f, 0f);
                b.gameObject.AddComponent<SphereCollider>();
                // Falling from y = 2 at 10 units per second, the drop reaches the ground well
                // within the 0.2 s allowed.
                b.gameObject.AddComponent<Rigidbody>().velocity = Vector3.down * 10f;
                b.splatterQuadObject = splatter; b.bloodParticlesObject = particles;
            });
            Seconds(0.2f);
            Assert.True(splatter.activeSelf && !particles.activeSelf);
            Assert.Equal(0.5f, splatter.transform.position.y, 3); // on the ground's top
            Assert.Equal(RigidbodyConstraints.FreezeAll, drop.GetComponent<Rigidbody>().constraints);
        }

        [Fact]
        public void UIFlipMirrorsTheGraphicsVerticesAcrossItsPivot()
        {
            var go = new GameObject("icon");
            go.AddComponent<Image>();
            var flip = go.AddComponent<UIFlip>();
            flip.horizontal = true;
            var mesh = new VertexHelper();
            mesh.AddVert(new UIVertex { position = new Vector3(10f, 5f, 0f) });
            // The mesh is modified directly, without a render pass. Horizontal flipping negates x
            // and leaves y alone, so (10, 5) becomes (-10, 5).
            flip.ModifyMesh(mesh);
            var vertex = new UIVertex();
            mesh.PopulateUIVertex(ref vertex, 0);
            Assert.Equal(new Vector3(-10f, 5f, 0f), vertex.position);
        }

        [Fact]
        public void TextureGrabberDropsResolutionOnASpikeAndRecoversWithinTwoSeconds()
        {
            var grabber = Spawn<SimpleTextureGrabber>(g => { g.renderingResolutionMultiplierMin = 0.5f; g.renderingResolutionMultiplierSpike = 0.3f; });
            Host.Frame();
            grabber.PerformanceSpike();
            // Starting from 1, a spike lowers the multiplier by
            // renderingResolutionMultiplierSpike: 1 − 0.3 = 0.7. This stays above
            // renderingResolutionMultiplierMin of 0.5.
            Assert.Equal(0.7f, grabber.renderingResolutionMultiplier, 3);
            // The camera renders into a target of the lowered size (0.7 of 1280, a frame's recovery on), and to the screen again after.
            Host.Frame();
            // The render target is a private field, so it is read through reflection.
            var target = (RenderTexture)typeof(SimpleTextureGrabber).GetField("_mainRT", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(grabber);
            Assert.InRange(target.width, 896, 905);
            Assert.Null(grabber.GetComponent<Camera>().targetTexture);
            Seconds(2.1f);
            // After 2.1 s without another spike, the multiplier is expected back at 1.
            Assert.Equal(1f, grabber.renderingResolutionMultiplier, 2);
        }
    }
}
