// The engine's part: builds the scene in code as the editor would hold it, steps frames and
// delivers contacts. The tests build their machines here too.
using UnityEngine;

public static class raceScene
{
    /// <summary>
    /// One frame for run is 1/60 s, so each second passed to run is about sixty EngineLoop.Step
    /// calls.
    /// </summary>
    const float _frame = 1f / 60f;

    //  オフラインのレース中、逆シフト有効、サウンドマネージャ付き
    public static void startRace()
    {
        // This must come first: Reset empties the scene, coroutines, pending destroys, time and
        // input, so anything made before it would drop out of the frame loop.
        EngineLoop.Reset();
        PhotonNetwork.offlineMode = true;
        commonVariables._cv_raceStatus = 2f;
        commonVariables._useReverseshift = true;
        config._sSEvol = 8f;
        config._gMotionBlur = 2;
        // These values go to the global playerParameter; each machine's own codes and colours are
        // set in machine through machineBuildingData.
        playerParameter._partsCodeMain2 = "KES-M";
        playerParameter._partsCodeSub2 = "KES-S";
        playerParameter._wepLCodeMain2 = playerParameter._wepRCodeMain2 = "RIFLE";
        playerParameter._wepLCodeSub2 = playerParameter._wepRCodeSub2 = "BLADE";
        playerParameter._colorMain = "RED";
        playerParameter._colorSub = "BLACK";
        GameObject sound = new GameObject("SoundManager");
        // AddComponent runs Awake at once, which sets SoundManager.Instance; _voice is only
        // assigned afterwards, so it must be set before PlayVoice is called.
        sound.AddComponent<SoundManager>()._voice = sound.AddComponent<AudioSource>();
    }

    //  名前は連番1文字＋機体名  メイン形態 HP1000 / EN100、サブ形態 HP800 / EN60
    public static statusManagement machine(string name, bool isMine, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        // Each AddComponent runs Awake before the fields below are set; Start only runs on the
        // first EngineLoop.Step, after all of this wiring is in place.
        statusManagement status = go.AddComponent<statusManagement>();
        status._isMine = isMine;
        status._myRigid = go.AddComponent<Rigidbody>();
        status._myRigid.mass = 1300f;

        machineStatus ms = status._machineStatus = go.AddComponent<machineStatus>();
        ms._processingSpeed = 100f;
        ms._maxHealth = ms._currentHealth = 1000;
        ms._maxHealthSub = 800;
        ms._maxEnergy = ms._currentEnergy = 100f;
        // Only index 5 is read, by machineStatus.getBackupStatus.
        ms._rsParamBackupMain = new float[] { 0f, 0f, 0f, 0f, 0f, 100f };
        ms._rsParamBackupSub = new float[] { 0f, 0f, 0f, 0f, 0f, 60f };

        status._sender = go.AddComponent<photonSender>();
        status._sender._pv = go.AddComponent<PhotonView>();
        // Both views are owned by the local player, so PhotonView.isMine is true for each; the CPU
        // is told apart by _isMine false and isSceneView true.
        status._sender._pv.owner = PhotonNetwork.player;
        status._sender._pv.isSceneView = !isMine;

        status._sound = go.AddComponent<battleSoundsController>();
        status._sound._breakSnd = go.AddComponent<AudioSource>();
        status._sound._damage = go.AddComponent<AudioSource>();
        status._sound._damageLarge = go.AddComponent<AudioSource>();

        status._autoCruise = go.AddComponent<autoCruise>();
        status._buildMachine = go.AddComponent<buildMachine>();
        status._buildWepL = go.AddComponent<buildWeapon>();
        status._buildWepR = go.AddComponent<buildWeapon>();
        status._buildData = go.AddComponent<machineBuildingData>();
        // Substring(1) drops the serial character, so "0Kestrel" gives "Kestrel-M" and
        // "Kestrel-S"; a name needs at least one character.
        status._buildData._partsCodeMain = name.Substring(1) + "-M";
        status._buildData._partsCodeSub = name.Substring(1) + "-S";
        status._buildData._wepLCodeMain = status._buildData._wepRCodeMain = "RIFLE";
        status._buildData._wepLCodeSub = status._buildData._wepRCodeSub = "BLADE";
        status._buildData._colorMain = "BLUE";
        status._buildData._colorSub = "WHITE";
        status._wepL = go.AddComponent<weaponSystem>();
        status._wepR = go.AddComponent<weaponSystem>();
        status._prc = go.AddComponent<particleRateControler>();
        status._rsExploder = go.AddComponent<MeshExploder>();

        // Only the player's machine gets the motion-blur effect and copies its 1000 health and 100
        // energy into playerParameter.
        if (isMine)
        {
            status.myMblr = go.AddComponent<AmplifyMotionEffect>();
            playerParameter._maxHealth = playerParameter._currentHealth = ms._maxHealth;
            playerParameter._maxEnergy = playerParameter._currentEnergy = ms._maxEnergy;
        }
        return status;
    }

    //  撃った機体の名前を5文字の接頭辞の後ろに持つ弾
    public static bulletSystem bullet(statusManagement shooter, int pow)
    {
        bulletSystem blt = new GameObject("shot_" + shooter.name.Substring(1)).AddComponent<bulletSystem>();
        blt._wepPow = pow;
        // Every view here belongs to the local player, so _myBullet, not the owner, tells which
        // side fired.
        blt._owner = shooter._sender._pv.owner;
        blt._myBullet = shooter._isMine;
        blt._mass = 2f;
        blt._startVec = new Vector3(0f, 0f, 40f);
        return blt;
    }

    public static void hit(statusManagement target, bulletSystem blt)
    {
        // No collision detection runs, so a hit is delivered by hand: SendMessage calls
        // OnCollisionEnter with this Collision on each target component that has a one-parameter
        // method of that name.
        target.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = blt.gameObject });
    }

    public static nonHitBombSystem bomb(statusManagement thrower, Vector3 position, Vector3 velocity)
    {
        GameObject go = new GameObject("bomb");
        go.transform.position = position;
        nonHitBombSystem bomb = go.AddComponent<nonHitBombSystem>();
        bomb._pow = 400f;
        bomb._radius = 30f;
        bomb._gravity = true;
        bomb._isMine = thrower._isMine;
        bomb._owner = thrower._sender._pv.owner;
        bomb._ignore = thrower.gameObject;
        bomb._myRigid = go.AddComponent<Rigidbody>();
        bomb._myRigid.mass = 2f;
        bomb._myRigid.velocity = velocity;
        // _preBomb and _mainBomb are separate scene objects; _mainBomb starts inactive, and the
        // blast test expects the two to swap.
        bomb._preBomb = new GameObject("preBomb");
        bomb._mainBomb = new GameObject("mainBomb");
        bomb._mainBomb.SetActive(false);
        bomb._fireLight = go.AddComponent<Light>();
        bomb._actSound = go.AddComponent<AudioSource>();
        bomb._meshEx = go.AddComponent<MeshExploder>();
        bomb._meshRenderer = go.AddComponent<MeshRenderer>();
        return bomb;
    }

    public static void run(float seconds)
    {
        // This steps in 1/60 s frames while the summed time is below seconds, which comes to about
        // seconds × 60 frames; zero or negative seconds run none.
        for (float t = 0f; t < seconds; t += _frame)
        {
            EngineLoop.Step(_frame);
        }
    }

    static void report(string when, statusManagement player, statusManagement cpu)
    {
        Debug.Log("== " + when);
        foreach (statusManagement m in new[] { player, cpu })
        {
            Debug.Log(m.name + ": health " + m._machineStatus._currentHealth + "/" + m._machineStatus._maxHealth + ", energy " + m._machineStatus._currentEnergy + "/" + m._machineStatus._maxEnergy + ", form " + (m._currentFormIsMain ? "main" : "sub"));
        }
        Debug.Log("player gauge " + playerParameter._currentOrGage.ToString("F2") + ", fault shares " + string.Join(" / ", commonVariables._systemErrorAmounts));
    }

    static void Main()
    {
        // Order matters: startRace resets the engine, both machines are built, and one second of
        // frames lets every component run Start before the first hit.
        startRace();
        statusManagement player = machine("0Kestrel", true, new Vector3(0f, 1f, 0f));
        statusManagement cpu = machine("1Heron", false, new Vector3(0f, 1f, 60f));
        commonVariables._otherPlayers = new[] { cpu.gameObject };
        run(1f);
        report("start", player, cpu);

        bulletSystem blt = bullet(player, 150);
        // Each shot carries one fault flag to its target: _errBst on the player's shot, _errOr on
        // the CPU's.
        blt._errBst = true;
        hit(cpu, blt);
        run(1f);
        report("the player's 150-power bullet hits the CPU", player, cpu);

        bulletSystem cpuShot = bullet(cpu, 200);
        cpuShot._errOr = true;
        hit(player, cpuShot);
        run(1f);
        report("the CPU's 200-power bullet with the overdrive fault hits the player", player, cpu);

        // The bomb is thrown from (0, 5, 2) at 20 units per second along z, toward the CPU at z
        // 60.
        nonHitBombSystem thrown = bomb(player, new Vector3(0f, 5f, 2f), new Vector3(0f, 0f, 20f));
        run(4f);
        report("the player's bomb (power 400, radius 30) blew up at " + thrown.transform.position, player, cpu);

        playerParameter._currentEnergy = 50f;
        // A pressed button is down only during the next frame, so the first Step of run(4f) sees
        // it, with energy at half the 100 maximum.
        cInput.PressButton("rs");
        run(4f);
        report("the player pressed rs", player, cpu);
    }
}
