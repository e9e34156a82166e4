/*
 * Checks nonHitBombSystem against the scene raceScene builds, using player, cpu and log from
 * raceTest. Each test makes bombs with raceScene.bomb, sets their fields, advances time with
 * EngineLoop.Step or raceScene.run, and asserts on the bomb's light, sound, body and child objects
 * or on what it hits. Each Step is one frame of that many seconds, so timed behaviour shows only
 * at frame boundaries.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class nonHitBombSystemTests : raceTest
{
    [Fact]
    public void launchLightsUpScalesAGrenadeAndTurnsOverBelowTheMiddlePlane()
    {
        nonHitBombSystem bomb = raceScene.bomb(player, new Vector3(0f, -5f, -100f), Vector3.zero);
        bomb._isGranade = true;
        bomb._radius = 3f;
        // Since 0.6² + 0.8² = 1, this is a unit rotation; the assertions expect its y part to be
        // negated on launch.
        bomb.transform.rotation = new Quaternion(0f, 0.6f, 0f, 0.8f);
        EngineLoop.Step(0.1f);
        Assert.Equal(30f, bomb._fireLight.intensity);
        Assert.Equal(30f, bomb._fireLight.range);
        Assert.Equal(3f, bomb._mainBomb.transform.localScale.x);
        Assert.Equal(-0.6f, bomb.transform.rotation.y);
        Assert.Equal(0.8f, bomb._actSound.volume, 4);
        Assert.False(bomb._myRigid.isKinematic);
    }

    [Fact]
    public void flightIsPulledAfterOneSecondAndHomesOnTheNearestAfterOnePointSeven()
    {
        nonHitBombSystem bomb = raceScene.bomb(player, new Vector3(0f, 5f, 0f), Vector3.zero);
        // The 1.2 s first frame runs Start and one Update and leaves the bomb still; after 1.6 s
        // in all, the test expects it to be falling at 4 per second.
        EngineLoop.Step(1.2f);
        Assert.Equal(0f, bomb._myRigid.velocity.sqrMagnitude);
        EngineLoop.Step(0.4f);
        Assert.Equal(-4f, bomb._myRigid.velocity.y, 4);
        EngineLoop.Step(0.2f);

        Vector3 toCpu = (cpu.transform.position - bomb.transform.position).normalized;
        // The expected change over the next 0.1 s frame is 3.5 toward cpu plus 1.5 downward.
        Vector3 expected = bomb._myRigid.velocity + toCpu * 3.5f + new Vector3(0f, -1.5f, 0f);
        EngineLoop.Step(0.1f);
        // Strings are compared because the stub's Vector3.ToString rounds to one decimal, which
        // gives a tolerance.
        Assert.Equal(expected.ToString(), bomb._myRigid.velocity.ToString());
        Assert.Equal(0.3f, bomb._myRigid.drag);
    }

    [Fact]
    public void detonationOnCrossingTheMiddlePlaneOrALayerTenTriggerRunsOnceAndRemovesTheBomb()
    {
        nonHitBombSystem crossing = raceScene.bomb(player, new Vector3(0f, 0.5f, 100f), new Vector3(0f, -1f, 0f));
        nonHitBombSystem triggered = raceScene.bomb(player, new Vector3(0f, 5f, -100f), Vector3.zero);
        GameObject wall = new GameObject("wall") { layer = 10 };
        // No collision detection runs, so the layer-10 trigger contact is delivered by hand.
        triggered.gameObject.SendMessage("OnTriggerEnter", wall.AddComponent<Collider>());
        EngineLoop.Step(1f);
        Assert.True(crossing._myRigid.isKinematic && triggered._myRigid.isKinematic);
        Assert.True(crossing._actSound.isPlaying);
        Assert.False(crossing._meshRenderer.enabled);

        EngineLoop.Step(1f);
        // MeshExploder logs "MeshExploder: bomb explodes" with the object's name, so two matches
        // mean each bomb exploded once.
        Assert.Equal(2, Regex.Matches(log.ToString(), "bomb explodes").Count);
        EngineLoop.Step(4.5f);
        Assert.True(crossing != null);
        EngineLoop.Step(1f);
        // Destroyed objects compare equal to null, so this pair of checks places removal between
        // 6.5 s and 7.5 s of game time.
        Assert.True(crossing == null && triggered == null);
    }

    [Fact]
    public void blastDamagesOpponentsAndBreakablesByDistanceWithTheBombsFaults()
    {
        cpu._myRigid.angularVelocity = new Vector3(0f, 5f, 0f);
        GameObject crate = new GameObject("crate") { tag = "breakable" };
        crate.transform.position = cpu.transform.position + new Vector3(0f, 0f, -9f);
        breakableObject breakable = crate.AddComponent<breakableObject>();
        breakable._currentHealth = 500;
        commonVariables._otherPlayers = new[] { player.gameObject, cpu.gameObject };
        nonHitBombSystem bomb = raceScene.bomb(player, cpu.transform.position + new Vector3(0f, 0f, -15f), Vector3.zero);
        bomb._errBst = true;
        bomb._explode = true;

        EngineLoop.Step(0.1f);
        Assert.Equal(800, cpu._machineStatus._currentHealth);
        Assert.Equal(1000, player._machineStatus._currentHealth);
        // Expected knock-back is 0.95 × 800 = 760 divided by cpu's mass of 1300, about 0.585 along
        // z.
        Assert.Equal(0.95f * 800f / 1300f, cpu._myRigid.velocity.z, 4);
        Assert.Equal(7.5f, cpu._errBstTimer);
        Assert.True(bomb._mainBomb.activeSelf);
        Assert.False(bomb._preBomb.activeSelf);

        EngineLoop.Step(0.1f);
        Assert.Equal(1f, cpu._myRigid.angularVelocity.y, 4);
        Assert.Equal(180, breakable._currentHealth);
        EngineLoop.Step(0.3f);
        Assert.Equal(2f, bomb._fireLight.intensity);
        raceScene.run(1.5f);
        Assert.True(bomb._fireLight.intensity <= 0f);
    }

    [Fact]
    public void proximityBlastWaitsTenSecondsAndNeedsTheSameSideOfTheMiddlePlane()
    {
        nonHitBombSystem same = raceScene.bomb(player, new Vector3(0f, 2f, 30f), Vector3.zero);
        nonHitBombSystem other = raceScene.bomb(player, new Vector3(0f, -2f, 30f), Vector3.zero);
        same._gravity = other._gravity = false;
        same._rangeExplode = other._rangeExplode = true;
        EngineLoop.Step(0.1f);
        // Together with the first frame this makes about 10 s of game time, which is not yet
        // enough; 0.2 s more passes the threshold.
        EngineLoop.Step(9.9f);
        Assert.False(same._explode);
        EngineLoop.Step(0.2f);
        Assert.True(same._explode);
        raceScene.run(0.5f);
        Assert.False(other._explode);
    }
}
