/*
 * Exercises the machine status logic through raceTest's scene. Each test sets shared static state
 * and machine fields, steps the engine clock, and asserts the resulting gauges, timers, health,
 * velocities, voices and logged RPCs. Expected numbers follow from the tests' own inputs, for
 * example fault timers of 750 divided by processing speed, and damage doubled under the damage
 * fault. Online cases switch PhotonNetwork.offlineMode off and check the RPC lines written to the
 * captured console log.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class statusManagementTests : raceTest
{
    [Fact]
    public void overdriveGaugeChargesDrainsUnderItsFaultAndWhileOn()
    {
        // Two seconds charge both gauges to 3.3, so the gauge fills at 1.65 per second for the
        // player and the CPU alike.
        EngineLoop.Step(2f);
        Assert.Equal(3.3f, playerParameter._currentOrGage, 4);
        Assert.Equal(3.3f, cpu._machineStatus._currentOrGage, 4);

        // A running overdrive-fault timer drains the gauge instead of charging it: the 3.3 is gone
        // within five seconds, and the gauge stops at zero rather than going negative.
        player._errOrTimer = 10f;
        EngineLoop.Step(5f);
        Assert.Equal(0f, playerParameter._currentOrGage);

        // While overdrive is on, a full gauge loses 11.1 in one second, about 100 / 9, which
        // empties it in the nine seconds the test name gives.
        commonVariables._enabledOverride = true;
        playerParameter._currentOrGage = 100f;
        EngineLoop.Step(1f);
        Assert.Equal(88.9f, playerParameter._currentOrGage, 4);
    }

    [Fact]
    public void overdriveEndsAfterNineSecondsOrFortyFiveInTheJkrState()
    {
        machineStatus remote = cpu._machineStatus;
        commonVariables._enabledOverride = true;
        // jkrState 2 stretches the limit: the override is still on at 40 seconds and off by 46.
        // Ending it resets the state, both flags and the gauge.
        commonVariables._jkrState = 2;
        player._machineStatus._jkrEnabled = player._machineStatus._animOr = true;
        remote._enabledOverride = remote._jkrEnabled = true;

        EngineLoop.Step(40f);
        Assert.True(commonVariables._enabledOverride);
        EngineLoop.Step(6f);
        Assert.False(commonVariables._enabledOverride);
        Assert.Equal(0, commonVariables._jkrState);
        Assert.False(player._machineStatus._jkrEnabled);
        Assert.False(player._machineStatus._animOr);
        Assert.Equal(0f, playerParameter._currentOrGage);

        // The remote machine keeps its override while its own jkr flag is set. Once the flag is
        // cleared, the override ends within 9.5 seconds; online, a 46 second run ends it even with
        // the flag set.
        Assert.True(remote._enabledOverride);
        remote._jkrEnabled = false;
        EngineLoop.Step(9.5f);
        Assert.False(remote._enabledOverride);

        PhotonNetwork.offlineMode = false;
        remote._enabledOverride = remote._jkrEnabled = true;
        EngineLoop.Step(46f);
        Assert.False(remote._enabledOverride);
    }

    [Fact]
    public void overdriveVoicesPlayOnFullGaugePreOverrideAndEnd()
    {
        // Voice type 3 appears in the full-gauge and end voice names, while the pre-override voice
        // is checked under another number.
        config._voiceType = 3;
        playerParameter._currentOrGage = 100f;
        EngineLoop.Step(0.1f);
        Assert.Equal("voice_3_11", voice());

        commonVariables._preOverride = commonVariables._enabledOverride = true;
        commonVariables._jkrState = 1;
        EngineLoop.Step(0.1f);
        Assert.Equal("voice_99_12", voice());
        Assert.Equal(0.4f, forcefeedbackManage._powOneshot);

        commonVariables._enabledOverride = false;
        EngineLoop.Step(0.1f);
        Assert.Equal("voice_3_13", voice());
    }

    [Fact]
    public void jkrStateAnimatesAfterOneSecondAndLocksOnlyInStateOne()
    {
        machineStatus ms = player._machineStatus;
        ms._jkrEnabled = true;
        commonVariables._jkrState = 1;
        // At 0.6 seconds state 1 has already locked boost and both weapons but has not yet started
        // the animation; by 1.2 seconds the animation is on.
        EngineLoop.Step(0.6f);
        Assert.False(ms._animJkr);
        Assert.True(ms._lockBst && ms._lockLwep && ms._lockRwep);

        EngineLoop.Step(0.6f);
        Assert.True(ms._animJkr);

        // Leaving state 1 clears the locks once. A lock set by hand afterwards survives another
        // step, so state 2 does not keep clearing them.
        commonVariables._jkrState = 2;
        EngineLoop.Step(0.1f);
        Assert.False(ms._lockBst || ms._lockLwep || ms._lockRwep);
        ms._lockBst = true;
        EngineLoop.Step(0.1f);
        Assert.True(ms._lockBst);
    }

    [Fact]
    public void debugKeysStartTheFaultsWhoseSharesCountDownAndTheDamageFaultDoubles()
    {
        config._usingDebug = true;
        // Processing speed 150 gives each fault 750 / 150 = 5 seconds, so after one second every
        // share reads 4 / 5 = 0.8.
        player._machineStatus._processingSpeed = 150f;
        Input.PressKey(KeyCode.F6);
        Input.PressKey(KeyCode.F7);
        Input.PressKey(KeyCode.F8);
        EngineLoop.Step(1f);
        Assert.Equal(new[] { 0.8f, 0.8f, 0.8f }, commonVariables._systemErrorAmounts);

        // The damage fault is active, so 150 damage is doubled to 300, leaving 700 of 1000.
        player.nonHitDam(150, false, null);
        Assert.Equal(700, player._machineStatus._currentHealth);

        // The remaining four seconds run out inside this five second step, and the shares and the
        // damage timer stop at zero.
        EngineLoop.Step(5f);
        Assert.Equal(new[] { 0f, 0f, 0f }, commonVariables._systemErrorAmounts);
        Assert.Equal(0f, player._errDamTimer);
    }

    [Fact]
    public void destroyedMachinesSlowTimeAnnounceAndAreRebornAfterSixSeconds()
    {
        config._usingDebug = true;
        // F4 in debug mode destroys the machines at once. The first frame slows time to 0.2, plays
        // the break voice and sounds, records the break count and achievement, and names the
        // destroyed CPU without its leading digit.
        Input.PressKey(KeyCode.F4);
        EngineLoop.Step(0.1f);
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal("voice_0_9", voice());
        Assert.Equal(3f, forcefeedbackManage._powOneshot);
        Assert.Equal(49 + 49 + 1, playerParameter._acvBreakCount);
        Assert.Contains("unlocked ACHIEVEMENT_13", log.ToString());
        Assert.Equal("Heron", racingUI._mesTargetName);
        Assert.True(player._sound._breakSnd.isPlaying && cpu._sound._breakSnd.isPlaying);

        // Two more 0.1 steps restore normal time. Rebirth is checked only after the separate 5.9
        // and 0.1 steps cross the six second mark.
        EngineLoop.Step(0.1f);
        EngineLoop.Step(0.1f);
        Assert.Equal(1f, Time.timeScale);
        EngineLoop.Step(5.9f);
        EngineLoop.Step(0.1f);
        // Reborn machines return to full health with _noDamageTimer at 5, a forced return to the
        // course, and all three fault timers at 0.1.
        Assert.Equal(1000, player._machineStatus._currentHealth);
        Assert.Equal(1000, cpu._machineStatus._currentHealth);
        Assert.Equal(5f, player._noDamageTimer);
        Assert.True(player._autoCruise._forceReturnFlag && vanishHex._forceHexEffect);
        Assert.Equal(new[] { 0.1f, 0.1f, 0.1f }, new[] { player._errBstTimer, player._errDamTimer, player._errOrTimer });
        Assert.Equal("voice_0_10", voice());
    }

    [Fact]
    public void reverseShiftKeepsRatiosRebuildsAndLocksForOneAndAHalfSeconds()
    {
        machineStatus ms = player._machineStatus;
        // Half health and half energy carry over as ratios: 500 / 1000 becomes 400 of the shifted
        // form's 800, and energy 50 becomes 30 of 60. The main form's 1000 is kept in
        // _maxHealthSub.
        ms._currentHealth = 500;
        playerParameter._currentEnergy = 50f;
        cInput.PressButton("rs");
        EngineLoop.Step(0.1f);
        Assert.False(player._currentFormIsMain);
        Assert.Equal(new[] { 400, 800, 1000 }, new[] { ms._currentHealth, ms._maxHealth, ms._maxHealthSub });
        Assert.Equal(new[] { 30f, 60f }, new[] { ms._currentEnergy, ms._maxEnergy });
        Assert.Equal(new[] { "KES-S", "BLADE", "BLADE", "BLACK" }, new[] { player._buildMachine._partsCode, player._buildWepL._partsCode, player._buildWepR._partsCode, player._buildData._colorCode });
        Assert.True(player._buildMachine._isComplete && player._buildWepR._isComplete);
        Assert.True(ms._lockBst && ms._lockLwep && ms._lockRwep);
        Assert.False(player.myMblr.enabled);
        Assert.True(player._sound._breakSnd.isPlaying);

        // The lock lasts 1.5 seconds: it still holds 1.5 seconds after the press and is gone at
        // 1.7, when the camera flash fires.
        EngineLoop.Step(1.4f);
        Assert.True(ms._lockBst);
        EngineLoop.Step(0.2f);
        Assert.False(ms._lockBst || ms._lockLwep || ms._lockRwep);
        Assert.True(camFlash._flashSw);

        // A press 1.7 seconds after the shift does not shift back. After another 2.1 seconds the
        // motion blur is on again, and a press then returns to the main form.
        cInput.PressButton("rs");
        EngineLoop.Step(1f);
        Assert.False(player._currentFormIsMain);
        EngineLoop.Step(1.1f);
        Assert.True(player.myMblr.enabled);
        cInput.PressButton("rs");
        EngineLoop.Step(0.1f);
        Assert.True(player._currentFormIsMain);
    }

    [Fact]
    public void bulletHitAppliesItsFaultsAndDamageSetsTheUiFlagsAndRemovesTheBullet()
    {
        bulletSystem shot = raceScene.bullet(player, 150);
        // With the damage fault flag, the 150 bullet deals 300 and starts the CPU's damage-fault
        // timer at 7.5, of which 0.1 has run. The destroyed bullet then compares equal to null
        // under Unity's object equality.
        shot._errDam = true;
        raceScene.hit(cpu, shot);
        EngineLoop.Step(0.1f);
        Assert.Equal(700, cpu._machineStatus._currentHealth);
        Assert.Equal(7.4f, cpu._errDamTimer, 4);
        Assert.True(commonVariables._uiHit);
        Assert.True(shot == null);

        bulletSystem back = raceScene.bullet(cpu, 150);
        raceScene.hit(player, back);
        EngineLoop.Step(0.1f);
        Assert.Equal(850, player._machineStatus._currentHealth);
        Assert.True(commonVariables._uiDam);
        Assert.True(back == null);

        // A collision with an object on layer 14 named after the CPU's machine forces a return to
        // the course without costing health.
        GameObject ring = new GameObject("ring_Heron") { layer = 14 };
        player.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = ring });
        Assert.True(player._autoCruise._forceReturnFlag);
        Assert.Equal(850, player._machineStatus._currentHealth);
    }

    /// <summary>
    /// Routes one hit to applyDamageVirus with its last argument false, or to applyDamage, so each
    /// theory case checks both entry points against the same expectations.
    /// </summary>
    static void damage(statusManagement target, bool virus, int pow, Vector3 vec, float weight)
    {
        if (virus)
        {
            target.applyDamageVirus(pow, vec, weight, false);
        }
        else
        {
            target.applyDamage(pow, vec, weight);
        }
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(true, true)]
    [InlineData(false, false)]
    [InlineData(false, true)]
    public void damageTakesHealthAbsorbsEnergyKnocksBackOnceASecondAndSlowsOnShortHits(bool mine, bool virus)
    {
        // Each case hits either the player, whose energy lives in playerParameter, or the CPU,
        // whose energy is on its machine status.
        statusManagement target = mine ? player : cpu;
        target._machineStatus._absorbEnergy = 10f;
        playerParameter._currentEnergy = target._machineStatus._currentEnergy = 50f;
        target._myRigid.angularVelocity = new Vector3(1f, 5f, 1f);
        // 400 damage leaves 600 health and adds 40 energy to 50, matching 400 / _absorbEnergy 10.
        // The knockback from a z vector of 40 and weight 2 is expected at 1200 / 1300 on z.
        damage(target, virus, 400, new Vector3(0f, 0f, 40f), 2f);
        Assert.Equal(600, target._machineStatus._currentHealth);
        Assert.Equal(90f, mine ? playerParameter._currentEnergy : target._machineStatus._currentEnergy, 4);
        Assert.Equal(1200f / 1300f, target._myRigid.velocity.z, 4);
        Assert.True(target._sound._damageLarge.isPlaying);
        Assert.Contains("RPC sendSe(4, True) sent to Others", log.ToString());
        if (mine)
        {
            // Only the player gets the camera effects, a 1.5 shake, 200 (half the 400) recorded in
            // _prc, and the damage voice.
            Assert.True(camFlash._flashSw && camFlash._shakeSw && camFlash._noiseSw);
            Assert.Equal(1.5f, camFlash._shakeMagnitude);
            Assert.Equal(200f, player._prc._damage);
            Assert.Equal("voice_0_6", voice());
        }

        // A 900 hit within the same second clamps health at zero and leaves the knockback velocity
        // unchanged. It also cuts the angular velocity from (1, 5, 1) to (0, 1, 0).
        damage(target, virus, 900, new Vector3(0f, 0f, 40f), 2f);
        EngineLoop.Step(0.1f);
        Assert.Equal(0, target._machineStatus._currentHealth);
        Assert.Equal(1200f / 1300f, target._myRigid.velocity.z, 4);
        Assert.Equal("(0.0, 1.0, 0.0)", target._myRigid.angularVelocity.ToString());

        target._myRigid.velocity = new Vector3(0f, 0f, 10f);
        // A push of magnitude 1 with weight 30 slows the machine: z speed 10 drops to 6 on the
        // player and to 6.5 on the CPU.
        damage(target, virus, 100, new Vector3(0f, 0f, 1f), 30f);
        Assert.Equal(mine ? 6f : 6.5f, target._myRigid.velocity.z, 4);
    }

    [Fact]
    public void nonHitDamageSetsTheUiFlagsAlertsTheAttackerOnlineAndSlowsTheMachine()
    {
        // 200 non-hit damage leaves 800 and cuts speed 10 to 9. The CPU's call, with the local
        // player as attacker, raises the hit flag.
        player._myRigid.velocity = new Vector3(0f, 0f, 10f);
        player.nonHitDam(200, false, null);
        Assert.True(commonVariables._uiDam);
        Assert.False(commonVariables._uiHit);
        Assert.Equal(800, player._machineStatus._currentHealth);
        Assert.Equal(9f, player._myRigid.velocity.z, 4);
        cpu.nonHitDam(200, true, PhotonNetwork.player);
        Assert.True(commonVariables._uiHit);

        // Online, a named attacker is alerted through a sendHit RPC addressed to that player.
        PhotonNetwork.offlineMode = false;
        commonVariables._uiDam = false;
        player.nonHitDam(200, false, new PhotonPlayer { NickName = "rival" });
        Assert.True(commonVariables._uiDam);
        Assert.Contains("RPC sendHit() sent to rival", log.ToString());
    }

    [Fact]
    public void relayedDamageAndAlertsRunTheirReceiversOnTheOwner()
    {
        PhotonNetwork.offlineMode = false;
        // The two virus relays pass true and deal 300 each: 150 + 150 + 300 + 300 = 900, which
        // leaves 100.
        cpu.sendDamage(150, Vector3.zero, 0f);
        cpu.sendDamageCPU(150, Vector3.zero, 0f);
        cpu.sendDamageVirus(150, Vector3.zero, 0f, true);
        cpu.sendDamageCPUVirus(150, Vector3.zero, 0f, true);
        Assert.Equal(100, cpu._machineStatus._currentHealth);
        cpu.sendDamAlert();
        cpu.sendHitAlert(PhotonNetwork.player);
        Assert.True(commonVariables._uiDam && commonVariables._uiHit);
    }

    [Fact]
    public void hitsUnderOneHundredCountAsZeroEvenUnderTheDamageFault()
    {
        // 99 stays below the threshold even though doubling would make it 198, while 100 under the
        // fault costs 200.
        cpu.applyDamage(99, Vector3.zero, 0f);
        cpu.applyDamageVirus(99, Vector3.zero, 0f, true);
        Assert.Equal(1000, cpu._machineStatus._currentHealth);
        cpu.applyDamageVirus(100, Vector3.zero, 0f, true);
        Assert.Equal(800, cpu._machineStatus._currentHealth);
    }

    [Fact]
    public void aFaultTimerStartsOnlyFromZeroForSevenHundredFiftyOverProcessingSpeed()
    {
        // Only a zero timer is restarted: the trigger leaves the running 3 second timer to count
        // down to 2, and the trigger itself is cleared.
        player._errBstTimer = 3f;
        ModPlayerParameter._shiftVirusTrigger = true;
        EngineLoop.Step(1f);
        Assert.Equal(2f, player._errBstTimer);
        Assert.False(ModPlayerParameter._shiftVirusTrigger);

        // Speed 250 gives a fresh fault 750 / 250 = 3 seconds, while the overdrive fault already
        // at 1 keeps its value.
        cpu._machineStatus._processingSpeed = 250f;
        cpu._errOrTimer = 1f;
        bulletSystem shot = raceScene.bullet(player, 150);
        shot._errBst = shot._errOr = true;
        raceScene.hit(cpu, shot);
        Assert.Equal(3f, cpu._errBstTimer);
        Assert.Equal(1f, cpu._errOrTimer);
    }

    [Fact]
    public void aBulletOfTheSameMachineTypeIsIgnored()
    {
        // A bullet from a second Heron machine, numbered 2, neither damages the Heron CPU nor is
        // destroyed.
        bulletSystem shot = raceScene.bullet(raceScene.machine("2Heron", false, Vector3.zero), 150);
        raceScene.hit(cpu, shot);
        EngineLoop.Step(0.1f);
        Assert.Equal(1000, cpu._machineStatus._currentHealth);
        Assert.True(shot != null);
    }

    [Fact]
    public void inRaceModeThreeADestroyedCpuCutsTenSecondsAndIsRemoved()
    {
        // In race mode 3 the destroyed CPU takes ten seconds off the 60 second timer and is gone
        // after five seconds of running the scene.
        commonVariables._raceMode = 3;
        commonVariables._tatkTime = 60f;
        cpu._machineStatus._currentHealth = 0;
        EngineLoop.Step(0.1f);
        Assert.Equal(50f, commonVariables._tatkTime);
        raceScene.run(5f);
        Assert.True(cpu == null);
    }

    [Fact]
    public void onlineHitsByTheLocalPlayerOnAnotherOwnersMachineAreRelayedToIt()
    {
        PhotonNetwork.offlineMode = false;
        // Both targets are owned by the remote player, and the avatar is not a scene view. Each
        // hit, including the one whose bullet has no owner, is sent to that owner as
        // sendDamageVirus with the bullet's power, a (0, 0, 40) vector and weight 2, instead of
        // being applied here.
        statusManagement avatar = raceScene.machine("2Osprey", false, Vector3.zero);
        avatar._sender._pv.owner = cpu._sender._pv.owner = new PhotonPlayer { NickName = "rival" };
        avatar._sender._pv.isSceneView = false;
        raceScene.hit(avatar, raceScene.bullet(player, 150));
        bulletSystem ownerless = raceScene.bullet(player, 160);
        ownerless._owner = null;
        raceScene.hit(avatar, ownerless);
        raceScene.hit(cpu, raceScene.bullet(player, 170));

        // Two of the three hits also send a sendDam alert, and neither target loses health
        // locally.
        Assert.Equal(2, Regex.Matches(log.ToString(), "RPC sendDam\\(\\) sent to rival").Count);
        foreach (int pow in new[] { 150, 160, 170 })
        {
            Assert.Contains("RPC sendDamageVirus(" + pow + ", (0.0, 0.0, 40.0), 2, False) sent to rival", log.ToString());
        }
        Assert.True(commonVariables._uiHit);
        Assert.Equal(1000, avatar._machineStatus._currentHealth);
        Assert.Equal(1000, cpu._machineStatus._currentHealth);
    }

    [Fact]
    public void onlineGrenadesAndTheMastersCpuHitsApplyHereAlertTheOwnerAndRemoveTheBullet()
    {
        PhotonNetwork.offlineMode = false;
        // As master client, the rival's bullets on the CPU apply here, including the ownerless
        // one: 200 + 300 leaves 700. A grenade from the player then takes it to 550.
        PhotonNetwork.isMasterClient = true;
        statusManagement rival = raceScene.machine("2Osprey", false, Vector3.zero);
        rival._sender._pv.owner = new PhotonPlayer { NickName = "rival" };
        raceScene.hit(cpu, raceScene.bullet(rival, 200));
        bulletSystem ownerless = raceScene.bullet(rival, 300);
        ownerless._owner = null;
        raceScene.hit(cpu, ownerless);
        Assert.Equal(700, cpu._machineStatus._currentHealth);

        bulletSystem grenade = raceScene.bullet(player, 150);
        grenade._wepType = 1;
        raceScene.hit(cpu, grenade);
        Assert.Equal(550, cpu._machineStatus._currentHealth);
        Assert.True(commonVariables._uiHit);

        // A rival grenade and a rival shot on the player cost 150 in total, alert the rival
        // through sendHit, and both bullets are destroyed.
        bulletSystem rivalGrenade = raceScene.bullet(rival, 150);
        rivalGrenade._wepType = 1;
        bulletSystem rivalShot = raceScene.bullet(rival, 150);
        raceScene.hit(player, rivalGrenade);
        raceScene.hit(player, rivalShot);
        EngineLoop.Step(0.1f);
        Assert.Equal(850, player._machineStatus._currentHealth);
        Assert.Contains("RPC sendHit() sent to rival", log.ToString());
        Assert.True(commonVariables._uiDam);
        Assert.True(rivalGrenade == null && rivalShot == null);
    }

    [Fact]
    public void aReceivedReverseShiftEndsOnTheSendersForm()
    {
        PhotonNetwork.offlineMode = false;
        cInput.PressButton("rs");
        EngineLoop.Step(0.1f);
        // A local shift made online is broadcast to others as syncReverseShift(True).
        Assert.Contains("RPC syncReverseShift(True) sent to Others", log.ToString());

        cpu._currentFormIsMain = false;
        // Receiving the RPC leaves the CPU in the sender's form, here the shifted one, rebuilt
        // with Heron-S parts and an 800 maximum health.
        cpu._sender._pv.RPC("syncReverseShift", PhotonNetwork.player, true);
        Assert.Equal(player._currentFormIsMain, cpu._currentFormIsMain);
        Assert.Equal("Heron-S", cpu._buildMachine._partsCode);
        Assert.Equal(800, cpu._machineStatus._maxHealth);
    }
}
