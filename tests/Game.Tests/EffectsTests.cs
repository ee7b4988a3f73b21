using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EffectsTests : HostTest
    {
        [Fact]
        public void GrowToScalesFromInitialTowardsTargetOverItsTime()
        {
            var grow = Spawn<GrowTo>(g => { g.growTime = 0.5f; g.initialScale = Vector3.one; g.targetScale = Vector3.one * 3f; });
            Assert.Equal(1f, grow.transform.localScale.x, 3);
            Seconds(0.25f);
            Assert.InRange(grow.transform.localScale.x, 1.8f, 2.2f);
            Seconds(0.5f);
            Assert.InRange(grow.transform.localScale.x, 2.8f, 3f);
        }

        [Fact]
        public void ObjectsDisablerHidesItsObjectsAtStartWhenAsked()
        {
            var a = new GameObject("a");
            var disabler = Spawn<ObjectsDisabler>(d => { d.gameObjects = new[] { a, null }; d.areDisabled = true; });
            Host.Frame();
            Assert.False(a.activeSelf);
        }

        [Fact]
        public void HideShowObjectCycleSwitchesItsObjectsOffThenOnEachPeriod()
        {
            var a = new GameObject("a");
            Spawn<HideShowObjectCycle>(c => { c.objects = new[] { a }; c.time = 0.1f; });
            Seconds(0.1f);
            Assert.False(a.activeSelf);
            Seconds(0.1f);
            Assert.True(a.activeSelf);
        }
    }
}
