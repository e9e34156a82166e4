/*
 * Tracks one racing machine's status each frame and handles its hits, destruction, respawn and
 * form swap. Update runs only while the game is unpaused and the race status is 2 or 3. In that
 * window it fills and drains the _currentOrGage gauge, ends _enabledOverride after a 9 s timer,
 * plays voice cues and runs the jkr lock state. It also counts down the invulnerability, shock and
 * three error timers, runs the destruction-to-respawn sequence, and starts reverseShift on input.
 * The local player's values live in the static playerParameter and commonVariables and are
 * mirrored from _machineStatus; every other machine works on _machineStatus alone.
 * OnCollisionEnter reads a bulletSystem from the hit object and routes its damage by Photon
 * ownership, either into applyDamageVirus here or as an RPC to the machine's owner.
 */
using Rand = UnityEngine.Random;
using UnityEngine;
using System.Collections;

public class statusManagement : MonoBehaviour
{

    //  そのキャラクターが自分が操作しているかどうか
    //  CPUはなるべく処理を省くように
    public bool _isMine;

    //  キャラの様々なパラメータがここに集まる
    public machineStatus _machineStatus;

    //  剛体
    public Rigidbody _myRigid;

    //  タイム系パラメータ
    float _orTimer;
    /// <summary>
    /// Counts up only while _machineStatus._jkrEnabled is set; past 1 s it turns on _animJkr, and
    /// it drops back to 0 as soon as jkr is disabled.
    /// </summary>
    float _jkrTimer;

    //  一回だけ呼ばれる
    bool _jkrAllLockReleaseOnce;

    //  着弾ログ
    GameObject _bltObj;
    /// <summary>
    /// Copied from the most recent bullet in OnCollisionEnter. _bltType 1 takes its own online
    /// damage route, and the local player's cleanup branches on types 1 and 2.
    /// </summary>
    int _bltType, _bltAtk;
    /// <summary>
    /// The bullet's _mass, passed on as the weight that scales both the slow-down and the impulse
    /// in the damage methods.
    /// </summary>
    float _bltWeight;
    /// <summary>
    /// The bullet's _startVec, used as the hit vector: below a squared length of 1000 the hit only
    /// slows the body, above it the hit adds an impulse.
    /// </summary>
    Vector3 _bltVec;
    bool _bltMine;
    /// <summary>
    /// Can be null; the online routing has separate branches for null, for this client's player and
    /// for anyone else.
    /// </summary>
    PhotonPlayer _bltOwner;

    //  HPが減った時の参照値 パーティクル表示用
    public int _damageValue;

    //  一時的無敵タイマー（スプラッシュダメージ矯正用）
    public float _noDamageTimer;

    //  ダメージ表現 煙など
    public particleRateControler _prc;

    //  機体が反る時に素敵だと信じて加えるフォース
    public Vector3 _shockVec;
    public float _shockWeight;
    /// <summary>
    /// Set to 1 s after each impulse from a hit, and while it is still positive, later hits skip
    /// the impulse. Update counts it down only during the race.
    /// </summary>
    float _shockInvalidTimer;

    //  復活タイマー
    float _rebirthTimer;

    //  システムのダメージ程度
    public float _errBstTimer, _errDamTimer, _errOrTimer;

    //  逆シフト中のフラグ
    public bool _isShifting;

    //  ここから下は登場キャラクターの変形に使うので、わりと影響がでかい
    //  必要なベーススクリプトのコンポーネント群
    public buildMachine _buildMachine;
    /// <summary>
    /// reverseShift writes new part codes into these, sets _rebuildSw, then polls _isComplete
    /// before it turns motion blur back on.
    /// </summary>
    public buildWeapon _buildWepL, _buildWepR;
    //  形態パーツコードを入力する
    public machineBuildingData _buildData;
    //  爆破タイミング
    public MeshExploder _rsExploder;
    //  残像
    public AmplifyMotionEffect myMblr;
    //  武器の受け渡し情報
    public weaponSystem _wepL, _wepR;

    //  オンラインプレイ用の送信・受信スクリプト
    public photonSender _sender;

    //  ボイスとか効果音とか動作音とか
    public battleSoundsController _sound;

    //  マスターの物として、やられボイスを流すタイミング用フラグ
    int _orVoiceState;

    #region autoCruise_and_hiding_control
    /// <summary>
    /// Its _forceReturnFlag is set on respawn and when touching a layer 14 object.
    /// </summary>
    public autoCruise _autoCruise;

    public bool _TorsoHidden, _LegsHidden, _GenericHidden;
    #endregion

    //  現在の形態（起動時は1がスタート、逆シフトで反転）
    public bool _currentFormIsMain = true;

    /// <summary>
    /// Last bulletSystem taken from a collision. It stays set after the hit, and applyDamage checks
    /// its _errDam flag on every later call.
    /// </summary>
    bulletSystem _blt;

    // Use this for initialization
    void Start()
    {

        // Only these four are reset here; _jkrTimer, the shock timer and the error timers start at
        // the field default of 0.
        _orTimer = 0.0f;
        _damageValue = 0;
        _rebirthTimer = 0f;
        _noDamageTimer = 0f;

    }

    // Update is called once per frame
    void Update()
    {
        // Every timer below counts with Time.deltaTime only inside this block, so pausing freezes
        // all of them.
        if (!commonVariables._isPause)
        {

            //  大まかにレース中の処理
            if (commonVariables._cv_raceStatus == 2f || commonVariables._cv_raceStatus == 3f)
            {

                //  自分（オンラインでは自分が出したキャラも含む）なら自分で直接制御
                if (_isMine)
                {

                    // The local gauge lives in playerParameter and the override flags live in
                    // commonVariables. Below 100 it refills at 1.65 per second, about 61 s from 0
                    // to 100. While _errOrTimer runs it drains at 0.8 per second instead and is
                    // clamped at 0. The fill is not clamped at 100: it stops once the gauge
                    // reaches 100, so it can overshoot by one frame's increment.
                    if (commonVariables._enabledOverride == false && playerParameter._currentOrGage < 100f)
                    {
                        if (_errOrTimer > 0f)
                        {
                            playerParameter._currentOrGage -= Time.deltaTime * 0.8f;
                            if (playerParameter._currentOrGage < 0f)
                            {
                                playerParameter._currentOrGage = 0.0f;
                            }
                        }
                        else
                        {
                            playerParameter._currentOrGage += Time.deltaTime * 1.65f;
                        }
                    }
                    else if (commonVariables._enabledOverride == true && commonVariables._jkrState == 0)
                    {
                        // Active overdrive outside the jkr state drains at 11.1 per second, about 9 s for
                        // a full gauge, which matches the 9 s cutoff below.
                        playerParameter._currentOrGage -= Time.deltaTime * 11.1f;
                    }

                }
                else
                {

                    // Same gauge rules for every other machine, but on _machineStatus. Here the
                    // 11.1 per second drain is keyed on _jkrEnabled instead of the global
                    // _jkrState.
                    if (_machineStatus._enabledOverride == false && _machineStatus._currentOrGage < 100f)
                    {
                        if (_errOrTimer > 0f)
                        {
                            _machineStatus._currentOrGage -= Time.deltaTime * 0.8f;
                            if (_machineStatus._currentOrGage < 0f)
                            {
                                _machineStatus._currentOrGage = 0.0f;
                            }
                        }
                        else
                        {
                            _machineStatus._currentOrGage += Time.deltaTime * 1.65f;
                        }
                    }
                    else if (_machineStatus._enabledOverride == true && _machineStatus._jkrEnabled == false)
                    {
                        // Same 11.1 per second drain as the local branch, about 9 s from a full
                        // gauge.
                        _machineStatus._currentOrGage -= Time.deltaTime * 11.1f;
                    }

                }

                //  お話モード処理
                if (_isMine)
                {

                    // _orTimer measures how long override has been active. While _jkrState is
                    // above 0 it advances at a fifth of the rate, so the 9 s cutoff takes 45 s of
                    // scaled time. At the cutoff, override, jkr, the gauge and _animOr are all
                    // cleared together.
                    if (commonVariables._enabledOverride)
                    {
                        if (commonVariables._jkrState > 0)
                        {
                            _orTimer += (Time.deltaTime * 0.2f);
                        }
                        else
                        {
                            _orTimer += Time.deltaTime;
                        }

                        if (_orTimer > 9f)
                        {
                            _orTimer = 0f;
                            commonVariables._enabledOverride = false;
                            commonVariables._jkrState = 0;
                            _machineStatus._jkrEnabled = false;

                            playerParameter._currentOrGage = 0f;
                            _machineStatus._animOr = false;
                        }
                    }

                    //  怪しいけど、こるーぜみたいなノリで
                    if (_orVoiceState == 0)
                    {
                        // Voice cue state machine for the local player. State 0 goes to 1 when the
                        // gauge first reaches 100 (voice 11). State 1 goes to 2 on _preOverride
                        // (voice 12, from voice type 99 under jkr, plus a 0.4 rumble). State 2
                        // goes back to 0 when override ends (voice 13). Each transition plays its
                        // voice once.
                        if (playerParameter._currentOrGage >= 100f)
                        {
                            SoundManager.Instance.PlayVoice(config._voiceType, 11);
                            _orVoiceState++;
                        }
                    }
                    else if (_orVoiceState == 1)
                    {
                        if (commonVariables._preOverride)
                        {
                            if (commonVariables._jkrState > 0)
                            {
                                SoundManager.Instance.PlayVoice(99, 12);
                            }
                            else
                            {
                                SoundManager.Instance.PlayVoice(config._voiceType, 12);
                            }
                            forcefeedbackManage._powOneshot += 0.4f;
                            _orVoiceState++;
                        }
                    }
                    else if (_orVoiceState == 2)
                    {
                        if (!commonVariables._enabledOverride)
                        {
                            SoundManager.Instance.PlayVoice(config._voiceType, 13);
                            _orVoiceState = 0;
                        }
                    }

                }
                else
                {
                    if (!PhotonNetwork.offlineMode)
                    {
                        // Online copies of other machines run their own 9 s cutoff with the same
                        // fifth-rate slowdown under jkr. Unlike the local branch, they clear only
                        // the override flag and the gauge.
                        if (_machineStatus._enabledOverride)
                        {
                            if (_machineStatus._jkrEnabled)
                            {
                                _orTimer += (Time.deltaTime * 0.2f);
                            }
                            else
                            {
                                _orTimer += Time.deltaTime;
                            }

                            if (_orTimer > 9f)
                            {
                                _orTimer = 0f;
                                _machineStatus._enabledOverride = false;
                                _machineStatus._currentOrGage = 0f;
                            }
                        }
                    }
                    else
                    {
                        // Offline CPUs count only while jkr is off, so a CPU override with jkr
                        // enabled is not ended by this timer.
                        if (_machineStatus._enabledOverride && _machineStatus._jkrEnabled == false)
                        {
                            _orTimer += (Time.deltaTime);

                            if (_orTimer > 9f)
                            {
                                _orTimer = 0f;
                                _machineStatus._enabledOverride = false;
                                _machineStatus._currentOrGage = 0f;
                            }
                        }
                    }
                }

                //  JKRケア
                if (_machineStatus._jkrEnabled)
                {
                    // The jkr animation flag turns on only after jkr has been active continuously
                    // for more than 1 s.
                    _jkrTimer += Time.deltaTime;
                    if (_jkrTimer > 1f)
                    {
                        _machineStatus._animJkr = true;
                    }
                    if (_isMine)
                    {
                        // _jkrState 1 reasserts all three locks every frame. Any other state
                        // releases them just once per jkr period, so locks set afterwards by other
                        // code are not undone each frame.
                        if (commonVariables._jkrState == 1)
                        {
                            _machineStatus._lockBst = true;
                            _machineStatus._lockLwep = true;
                            _machineStatus._lockRwep = true;
                        }
                        else
                        {
                            if (_jkrAllLockReleaseOnce == false)
                            {
                                _machineStatus._lockBst = false;
                                _machineStatus._lockLwep = false;
                                _machineStatus._lockRwep = false;
                                _jkrAllLockReleaseOnce = true;
                            }
                        }
                    }
                }
                else
                {
                    // Leaving jkr resets its timer and animation, and re-arms the one-time lock
                    // release for the next jkr period.
                    _jkrTimer = 0f;
                    _machineStatus._animJkr = false;
                    _jkrAllLockReleaseOnce = false;
                }

                //  一時的な無敵タイマー（スプラッシュダメージ矯正用）
                if (_noDamageTimer > 0f)
                {
                    // The timer can end slightly below 0; every check against it uses <= 0 or > 0,
                    // so that does not matter.
                    _noDamageTimer = _noDamageTimer - Time.deltaTime;
                }

                //  反りルーチン無効タイマー
                if (_shockInvalidTimer > 0f)
                {
                    _shockInvalidTimer = _shockInvalidTimer - Time.deltaTime;
                }

                //  オーバーライド数値管理
                if (_isMine)
                {

                    //  MOD判定
                    if (ModPlayerParameter._shiftVirusTrigger || Input.GetKeyDown(KeyCode.F6) && config._usingDebug)
                    {
                        // && binds tighter than ||, so the mod trigger fires alone while F6 needs
                        // debug mode. The trigger is consumed even when the timer is already
                        // running. The length is 750 / _processingSpeed seconds, for example 7.5 s
                        // at speed 100 or 3 s at 250.
                        if (_errBstTimer == 0f)
                        {
                            _errBstTimer = 750f / _machineStatus._processingSpeed;
                            SoundManager.Instance.PlayVoice(config._voiceType, 14);
                        }
                        ModPlayerParameter._shiftVirusTrigger = false;
                    }

                    //  Debugキーで疑似的に発動
                    if (Input.GetKeyDown(KeyCode.F7) && config._usingDebug)
                    {
                        if (_errDamTimer == 0f)
                        {
                            // Debug key for the damage-error timer. It starts only when the timer
                            // is exactly 0, which the clamp below guarantees once a previous run
                            // ends.
                            _errDamTimer = 750f / _machineStatus._processingSpeed;
                            SoundManager.Instance.PlayVoice(config._voiceType, 14);
                        }
                    }

                    if (Input.GetKeyDown(KeyCode.F8) && config._usingDebug)
                    {
                        if (_errOrTimer == 0f)
                        {
                            // Debug key for the _currentOrGage error timer, which makes the gauge
                            // drain at 0.8 per second instead of refilling.
                            _errOrTimer = 750f / _machineStatus._processingSpeed;
                            SoundManager.Instance.PlayVoice(config._voiceType, 14);
                        }
                    }


                }

                if (_errBstTimer > 0f)
                {

                    // Counts down and clamps to exactly 0, so the == 0 tests that start a timer
                    // can match again.
                    _errBstTimer -= Time.deltaTime;

                    if (_errBstTimer < 0f)
                    {
                        _errBstTimer = 0f;
                    }

                    if (_isMine)
                    {
                        // For the local player, publishes the remaining fraction from 1 down to 0.
                        // For example, 3.75 s left at speed 100 gives 3.75 / 7.5 = 0.5. On the
                        // frame the timer hits 0 this writes 0, and then the block stops running.
                        commonVariables._systemErrorAmounts[0] = (_errBstTimer / (750f / _machineStatus._processingSpeed));
                    }

                }

                if (_errDamTimer > 0f)
                {

                    _errDamTimer -= Time.deltaTime;

                    if (_errDamTimer < 0f)
                    {
                        _errDamTimer = 0f;
                    }

                    if (_isMine)
                    {
                        // Same fraction for the damage-error timer, in slot 1.
                        commonVariables._systemErrorAmounts[1] = (_errDamTimer / (750f / _machineStatus._processingSpeed));
                    }

                }

                if (_errOrTimer > 0f)
                {

                    _errOrTimer -= Time.deltaTime;

                    if (_errOrTimer < 0f)
                    {
                        _errOrTimer = 0f;
                    }

                    if (_isMine)
                    {
                        // Same fraction for the _currentOrGage error timer, in slot 2.
                        commonVariables._systemErrorAmounts[2] = (_errOrTimer / (750f / _machineStatus._processingSpeed));
                    }

                }


                //  debug 強制爆破スキップ
                if (config._usingDebug)
                {
                    if (Input.GetKeyDown(KeyCode.F4))
                    {
                        // Zeroes health to start the destruction sequence. Together with the +1 on
                        // the first destruction frame, each use adds 50 to the break count.
                        _machineStatus._currentHealth = 0;
                        playerParameter._acvBreakCount += 49;
                    }
                }


                //  爆破スキップ
                if ((_machineStatus._currentHealth <= 0) && !_machineStatus._enabledOverride)
                {

                    //  タイムアタック時にフォームがエネミーの時は消してやる
                    if (_rebirthTimer > 6f)
                    {

                        // In race mode 3, a non-local machine is removed instead of respawned.
                        // SetActive(false) hides it at once because Destroy only takes effect at
                        // the end of the frame, and return skips the rest of Update.
                        if (commonVariables._raceMode == 3 && _isMine == false)
                        {
                            Destroy(gameObject);
                            gameObject.SetActive(false);
                            return;
                        }

                        //  初期化処理
                        _machineStatus._currentHealth = _machineStatus._maxHealth;
                        //  一時的な無敵時間を付与してやる
                        _noDamageTimer = 5f;

                        //  復活時はトレース環境をリセット
                        _autoCruise._forceReturnFlag = true;

                        //  復活時のERRは適用範囲
                        _errBstTimer = 0.1f;
                        // Each error timer is set to 0.1 instead of 0, which cuts short any longer
                        // run. The countdown blocks then still run and write the local fractions
                        // back down to 0 within a tenth of a second.
                        _errDamTimer = 0.1f;
                        _errOrTimer = 0.1f;

                        //  視界効果
                        if (_isMine)
                        {
                            // Local player only: triggers the hex screen effect on respawn.
                            vanishHex._forceHexEffect = true;
                        }

                        //  ボイス

                        if (_isMine)
                        {
                            // Voice 10 marks the local player's respawn.
                            SoundManager.Instance.PlayVoice(config._voiceType, 10);
                        }

                    }
                    else if (_rebirthTimer > 0.2f)
                    {

                        if (_isMine)
                        {
                            // Restores normal speed once 0.2 s of scaled time has passed. At
                            // timeScale 0.2 that is about 1 s of real time. It runs on every frame
                            // until 6 s.
                            Time.timeScale = 1.0f;
                        }

                    }
                    else if (_rebirthTimer == 0f)
                    {

                        if (_isMine)
                        {
                            // First frame of destruction for the local player: slow motion, voice
                            // 9, a strong rumble and one more break.
                            Time.timeScale = 0.2f;
                            SoundManager.Instance.PlayVoice(config._voiceType, 9);
                            //  爆破時は強めに設定
                            forcefeedbackManage._powOneshot += 3.0f;
                            //  爆破回数を追加
                            playerParameter._acvBreakCount += 1;

                            // Together with the shared increment at the end, this moves the timer
                            // off 0 twice on this frame, so this stage never repeats.
                            _rebirthTimer += Time.deltaTime;

                            // Break count of 250 or more unlocks ACHIEVEMENT_14; any smaller
                            // positive count unlocks ACHIEVEMENT_13.
                            if (playerParameter._acvBreakCount >= 250)
                            {
                                Debug.Log("ACHIEVEMENT_14_" + _rebirthTimer.ToString());
                                SteamAchievements.UnlockAchievement("ACHIEVEMENT_14");
                            }
                            else if (playerParameter._acvBreakCount > 0)
                            {
                                Debug.Log("ACHIEVEMENT_13_" + _rebirthTimer.ToString());
                                SteamAchievements.UnlockAchievement("ACHIEVEMENT_13");
                            }
                        }
                        else
                        {
                            // A non-local machine was destroyed: UI message 1 names it. The name
                            // loses two leading characters online and one offline.
                            racingUI._mesNumber = 1;
                            if (!PhotonNetwork.offlineMode)
                            {
                                racingUI._mesTargetName = name.Substring(2);
                            }
                            else
                            {
                                //  名前から連番分の文字数を削ったものを表示してやる
                                racingUI._mesTargetName = name.Substring(1);
                            }

                            if (commonVariables._raceMode == 3)
                            {
                                // Time attack takes 10 s off _tatkTime. Jumping the timer to 1 s
                                // skips ahead, so removal at 6 s comes about 1 s sooner.
                                commonVariables._tatkTime -= 10f;

                                //  短縮のためループスキップ
                                _rebirthTimer = 1f;
                            }

                        }

                        //  efx 音を鳴らす
                        _sound._breakSnd.Play();

                    }

                    // Stages by seconds since health hit 0: exactly 0 is the first frame, above
                    // 0.2 restores time scale, and above 6 respawns or removes the machine. The
                    // respawn restores health, so on the next frame the branch below resets the
                    // timer to 0.
                    _rebirthTimer += Time.deltaTime;


                }
                else
                {
                    // Runs while health is positive or override is active, so an active override
                    // with health at 0 holds off destruction.
                    _rebirthTimer = 0.0f;
                }

                //  逆シフトした時のステータス補完処理 プレイヤーだけでいい
                if (_isMine)
                {
                    if (!_isShifting && !commonVariables._isPause)
                    {

                        // The player's health is mirrored from _machineStatus each frame, except
                        // during a shift.
                        playerParameter._currentHealth = _machineStatus._currentHealth;
                        playerParameter._maxHealth = _machineStatus._maxHealth;

                        // Shift input is accepted only with no override or pre-override, _isBldAtk
                        // at 0, reverse shift allowed, health above 0, and neither auto drive nor
                        // snipe mode.
                        if (cInput.GetButtonDown("rs") && commonVariables._enabledOverride == false && commonVariables._preOverride == false && _machineStatus._isBldAtk == 0 && commonVariables._useReverseshift && playerParameter._currentHealth > 0 && !_machineStatus._currentyAutoDrive && !_machineStatus._isSnipeMode)
                        {

                            // reverseShift takes its energy ratio from
                            // _machineStatus._currentEnergy, so the player's current value is
                            // copied in first.
                            _machineStatus._currentEnergy = playerParameter._currentEnergy;

                            // Set here and cleared by reverseShift 3.5 s of real time later; until
                            // then this block is skipped, which blocks a second shift and the
                            // health mirroring.
                            _isShifting = true;
                            _machineStatus._isShifting = _isShifting;

                            // Set to 1.0 in commonVariables at the moment the shift starts.
                            commonVariables._rsProgress = 1.0f;

                            //  オンラインの場合はシフトしたことを報告するように
                            if (!PhotonNetwork.offlineMode)
                            {
                                // Sends the form flag from before the toggle. syncShift on the
                                // other clients sets that value and reverseShift then flips it, so
                                // every client ends on the same form.
                                _sender._pv.RPC("syncReverseShift", PhotonTargets.Others, _currentFormIsMain);
                            }

                            //  シークレット状態でシフトしたら強めにブレる
                            forcefeedbackManage._powOneshot += 0.7f;

                            // The coroutine runs synchronously up to its first yield, so the form,
                            // health and energy have already swapped when this returns.
                            StartCoroutine(reverseShift());

                        }

                    }
                }

            }

        }
    }



    /// <summary>
    /// Logs every contact. A layer 14 object only forces an auto-cruise return. Otherwise the hit
    /// is processed only when the other object's name from index 5 differs from this name from
    /// index 1, and only if that object carries a bulletSystem.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        //  リングにあたったら勢いを失くしてやる
        Debug.Log(col.gameObject.layer + "_" + col.gameObject.name + "#" + name);
        if (col.gameObject.layer == 14)
        {
            _autoCruise._forceReturnFlag = true;
            return;
        }

        //  同型機同士は無視
        if (col.gameObject.name.Substring(5) != name.Substring(1))
        {
            //  弾丸の判別（確定を克明化＋発射機能の向上）
            if (col.gameObject.GetComponent<bulletSystem>() != null)
            {
                //  着弾ログ格納
                _blt = col.gameObject.GetComponent<bulletSystem>();

                //　擬似カプセル化
                _bltType = _blt._wepType;
                // The bullet's fields are copied into the fields above, so they stay readable
                // after the bullet object is destroyed at the end.
                _bltOwner = _blt._owner;
                _bltMine = _blt._myBullet;
                _bltWeight = _blt._mass;
                _bltVec = _blt._startVec;
                _bltObj = col.gameObject;

                //  着弾時の変化
                if (_sender._pv.owner == PhotonNetwork.player || PhotonNetwork.offlineMode)
                {
                    //  無敵中は反映しない
                    if (_noDamageTimer <= 0f)
                    {
                        // Error timers start only on the client that owns this machine, or
                        // offline, and not during invulnerability. Each uses the same 750 /
                        // _processingSpeed length and starts only when currently 0, so a running
                        // timer is not refreshed.
                        var _errFrame = 750f / _machineStatus._processingSpeed;
                        bool _errFlag = false;

                        if (_blt._errBst == true && _errBstTimer == 0f)
                        {
                            _errBstTimer = _errFrame;
                            _errFlag = true;
                        }
                        if (_blt._errDam == true && _errDamTimer == 0f)
                        {
                            _errDamTimer = _errFrame;
                            _errFlag = true;
                        }
                        if (_blt._errOr == true && _errOrTimer == 0f)
                        {
                            _errOrTimer = _errFrame;
                            _errFlag = true;
                        }

                        // Logs which error timers were just started and their remaining seconds.
                        Debug.Log("Virus System Output: Flag: " + _errFlag + " ΒΤ- " + _errBstTimer + " DT- " + _errDamTimer + " OT- " + _errOrTimer);


                        //  効果音をきりかええええええええ
                        if (_errFlag == true && _isMine)
                        {
                            // The error voice plays for the local player only, once per hit that
                            // started at least one timer.
                            SoundManager.Instance.PlayVoice(config._voiceType, 14);
                        }

                    }
                }

                if (_blt._isGrenade)
                {
                    // Grenades always carry 10. applyDamageVirus raises anything below 100 to 0,
                    // so on that route it comes out as 0, even when doubled.
                    _bltAtk = 10;
                }
                else
                {
                    _bltAtk = _blt._wepPow;
                }

                //  攻撃した側の処理
                Debug.Log("COLLISION! | Bullet \"" + _bltObj.name + "\" carries " + _bltAtk + " damage. Virus: B-" + _blt._errBst + " D-" + _blt._errDam + " O-" + _blt._errOr);


                if (PhotonNetwork.offlineMode)
                {
                    // Offline there is no ownership, so the hit is applied on the spot.
                    applyDamageVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                }
                else
                {
                    if (_bltType == 1)
                    {
                        //　グレネード弾は攻撃側から直に当てに行く（遅延発動防止＋ダメージ矯正防止）
                        if (_bltOwner != null)
                        {
                            sendHitAlert(_bltOwner);
                        }
                        // Type 1 bullets are applied by every client that sees the collision, and
                        // the owner is told of the hit when known.
                        applyDamageVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                    }
                    else
                    {
                        // Views that are not scene views: damage is sent by RPC to the machine's
                        // owner, and only when this client does not own the machine and either
                        // fired the bullet or the owner is null.
                        if (!_sender._pv.isSceneView)
                        {
                            //  自分じゃないアバターだから、もしデータが送られてきていたら、そのデータに応じてエフェクト処理をしてやる
                            if (!_sender._pv.isMine && _bltOwner == PhotonNetwork.player)
                            {
                                //  ローカルプレイヤーの弾はここに来ちゃう あと所有権がプレイヤーのCPUの弾とか
                                sendDamAlert();
                                // Target and shooter get separate RPCs: sendDam goes first, then
                                // the damage values with the bullet's _errDam flag.
                                sendDamageVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                            }
                            else
                            {
                                if (!_sender._pv.isMine && _bltOwner == null)
                                {
                                    //  たまに上が反応しない時がある→nullで対処
                                    sendDamAlert();
                                    sendDamageVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                                }
                            }
                        }
                        else
                        {
                            //  CPU側での処理 基准を上と同じに変えてやる
                            if (_bltOwner != null)
                            {
                                // Scene-view machine: the owner's nickname, or its absence, is
                                // only logged here.
                                Debug.Log(_bltOwner.NickName);
                            }
                            else
                            {
                                Debug.Log("No owner bullet");
                            }
                            //  弾の所有物がローカルプレイヤー＝ローカルCPU本人にお知らせ
                            if (!_sender._pv.isMine && _bltOwner == PhotonNetwork.player)
                            {
                                Debug.Log("#hit chk: local player to network cpu");
                                // Fired by this client at a machine it does not own: the owner
                                // applies the damage.
                                sendDamageCPUVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                            }
                            else
                            {
                                //  ローカルCPU同士だった場合はローカルCPU自身に
                                if (PhotonNetwork.isMasterClient)
                                {
                                    //  ローカルの弾
                                    if (_bltOwner == PhotonNetwork.player || _bltOwner == null)
                                    {
                                        //  上のアレと下のアレはオーナー変数の値の違いだけで大まかに同じ処理（遅延防止用）
                                        Debug.Log("#hit chk: master to local cpu or local cpu to local cpu");
                                        // Otherwise only the master client applies damage, and
                                        // only for its own or ownerless bullets, so each hit is
                                        // counted once.
                                        applyDamageVirus(_bltAtk, _bltVec, _bltWeight, _blt._errDam);
                                    }
                                }
                            }
                        }
                    }
                }

                //  味方の攻撃をカウントしてやる、こっちはバレル攻撃の時だけにしてみよ
                if (_isMine)
                {
                    //  オフライン時には必要なし
                    if (PhotonNetwork.offlineMode)
                    {
                        // Offline, a local player's hit always sets the damage UI flag and removes
                        // the bullet.
                        commonVariables._uiDam = true;
                        Destroy(col.gameObject);
                        return;
                    }
                    
                    if (_bltType == 1)
                    {
                        // Online, type 1 sets the damage flag. Every type other than 2 just
                        // removes the bullet here; type 2 goes on to the shared removal at the
                        // end.
                        commonVariables._uiDam = true;
                        Destroy(col.gameObject);
                        return;
                    } else if (_bltType != 2)
                    {
                        Destroy(col.gameObject);
                        return;
                    }
                }
                else
                {
                    if (PhotonNetwork.offlineMode)
                    {
                        if (_bltMine)
                        {
                            // Offline hit on another machine by the player's own bullet: sets the
                            // hit UI flag.
                            commonVariables._uiHit = true;
                            Destroy(col.gameObject);
                            return;
                        }
                    }
                    else
                    {
                        //  TRPで追加
                        if (_bltType != 1 && _bltMine && _bltOwner == PhotonNetwork.player)
                        {
                            // Online, the hit flag is raised only for this player's own bullets
                            // other than type 1, and the bullet is still removed below.
                            commonVariables._uiHit = true;
                        }
                    }

                }

                // Covers every path that did not return early.
                if (_bltObj != null)
                {
                    Destroy(_bltObj);
                }

            }
        }


    }

    /// <summary>
    /// Damage that does not come from a bullet collision, taking the power and the attacker.
    /// </summary>
    public void nonHitDam(int _pow, bool _isMyAtk, PhotonPlayer _owner)
    {
        if (PhotonNetwork.offlineMode)
        {
            if (_isMine)
            {
                // Offline, both flags come from arguments: _uiDam when this is the local player,
                // _uiHit when the attack was the caller's.
                commonVariables._uiDam = true;
            }
            if (_isMyAtk)
            {
                commonVariables._uiHit = true;
            }
        }
        else
        {
            if (_isMine)
            {
                commonVariables._uiDam = true;
            }
            // Online, the hit alert is sent to the given owner instead of setting the hit flag
            // here.
            sendHitAlert(_owner);
        }
        // Zero vector and weight take the slow-down path in applyDamage: velocity times 0.9 for
        // the local player and 0.95 for others.
        applyDamage(_pow, Vector3.zero, 0f);
    }

    /// <summary>
    /// Follows a hit impulse to stop the machine tumbling.
    /// </summary>
    IEnumerator anglerVelocityReduce()
    {
        // Waits one frame, so the caller's impulse has already been applied.
        yield return null;
        // Drops pitch and roll spin entirely and keeps 20% of the yaw spin.
        _myRigid.angularVelocity = new Vector3 (0.0f , _myRigid.angularVelocity.y * 0.2f, 0.0f);

    }

    /// <summary>
    /// Swaps the machine to its other form: health and energy carry over by ratio, the build
    /// components rebuild, and the machine is locked for 1.5 s. Callers flip _isShifting
    /// themselves; this clears _machineStatus._isShifting at 1.5 s and _isShifting at 3.5 s.
    /// </summary>
    IEnumerator reverseShift()
    {
        _sound._breakSnd.Play();

        // Flipped before any other step, so every choice below reads the new form.
        _currentFormIsMain = !_currentFormIsMain;

        //  ここでパーツを差し替えればええんちゃうか
        //  HPは逆シフトの時は変わらないで同期取った方がいいかもね
        float _syncRatio = (float)_machineStatus._currentHealth / _machineStatus._maxHealth;
        Debug.Log("Ratio: " + _syncRatio);
        //  差し替え
        int _syncHp = _machineStatus._maxHealth;
        _machineStatus._maxHealth = _machineStatus._maxHealthSub;
        _machineStatus._maxHealthSub = _syncHp;

        _machineStatus._currentHealth = Mathf.RoundToInt(_machineStatus._maxHealth * _syncRatio);

        // The energy ratio is applied to element 5 of the new form's backup array. It is computed
        // before getBackupStatus overwrites the stats for that form.
        float _syncRatioE = _machineStatus._currentEnergy / _machineStatus._maxEnergy;
        Debug.Log("E-Ratio: " + _syncRatioE);
        //  最大値が同じな場合はエネルギー量は消費したのと同じ比率で移し替える
        if (_currentFormIsMain) {
            _machineStatus._currentEnergy = _syncRatioE * _machineStatus._rsParamBackupMain[5];
        } else {
            _machineStatus._currentEnergy = _syncRatioE * _machineStatus._rsParamBackupSub[5];
        }

        //  バックアップも上下する
        _machineStatus.getBackupStatus(_currentFormIsMain);

        // The local player's mirrored values must follow the swapped ones, or the next Update
        // would copy stale health back.
        if (_isMine)
        {
            playerParameter._maxHealth = _machineStatus._maxHealth;
            playerParameter._currentHealth = _machineStatus._currentHealth;
            playerParameter._maxEnergy = _machineStatus._maxEnergy;
            playerParameter._currentEnergy = _machineStatus._currentEnergy;
        }

        if (_isMine)
        {
            //  ここでプレイヤーの時だけ取り替え
            if (_currentFormIsMain)
            {
                // The player's codes come from the Main2 and Sub2 sets in playerParameter.
                _buildMachine._partsCode = playerParameter._partsCodeMain2;
                _buildWepL._partsCode = playerParameter._wepLCodeMain2;
                _buildWepR._partsCode = playerParameter._wepRCodeMain2;
                _buildData._colorCode = playerParameter._colorMain;
            }
            else
            {
                _buildMachine._partsCode = playerParameter._partsCodeSub2;
                _buildWepL._partsCode = playerParameter._wepLCodeSub2;
                _buildWepR._partsCode = playerParameter._wepRCodeSub2;
                _buildData._colorCode = playerParameter._colorSub;
            }
        }
        else
        {
            //  CPU用（バックアップデータから差し替え用データを再取得するように
            if (_currentFormIsMain)
            {
                // CPUs and remote machines read the codes held on _buildData.
                _buildMachine._partsCode = _buildData._partsCodeMain;
                _buildWepL._partsCode = _buildData._wepLCodeMain;
                _buildWepR._partsCode = _buildData._wepRCodeMain;
                _buildData._colorCode = _buildData._colorMain;
            }
            else
            {
                _buildMachine._partsCode = _buildData._partsCodeSub;
                _buildWepL._partsCode = _buildData._wepLCodeSub;
                _buildWepR._partsCode = _buildData._wepRCodeSub;
                _buildData._colorCode = _buildData._colorSub;
            }
        }

        //  再構築をやってやる
        _buildMachine._rebuildSw = true;
        // The build components pick these flags up and rebuild, and report back through
        // _isComplete.
        _buildWepL._rebuildSw = true;
        _buildWepR._rebuildSw = true;

        //  常時再塗装モードを有効化
        commonVariables._alwaysRepaintMode = true;

        if (_isMine)
        {
            // Motion blur stays off until the rebuild finishes.
            myMblr.enabled = false;
        }

        //  強制的なロック
        _machineStatus._lockBst = true;
        // Locks everything for the 1.5 s rebuild window.
        _machineStatus._lockLwep = true;
        _machineStatus._lockRwep = true;

        //  機体を爆破させてやる
        _rsExploder.Explode(transform);

        // Replaced with a fresh array of five null strings.
        commonVariables._astNames = new string[5];

        //  再構築が終わるまでは装備の利用を制限
        if (_isMine)
        {
            playerParameter._currentEnergy = _machineStatus._currentEnergy;
        }
        // Zero energy and full firing heat keep both weapons from firing during the rebuild.
        _wepL._currentEnergy = 0.0f;
        _wepL._currentHeat = _wepL._wepFireHeat;
        _wepR._currentEnergy = 0.0f;
        _wepR._currentHeat = _wepR._wepFireHeat;

        // Real-time wait, so the 0.2 time scale from a destruction does not stretch it. The weapon
        // values are set again afterwards in case they recovered during the wait.
        yield return new WaitForSecondsRealtime(1.5f);
        _wepL._currentEnergy = 0.0f;
        _wepL._currentHeat = _wepL._wepFireHeat;
        _wepR._currentEnergy = 0.0f;
        _wepR._currentHeat = _wepR._wepFireHeat;

        // Clears fire requests made during the lock.
        _wepL._requetFire = false;
        _wepR._requetFire = false;

        //  再塗装モードをオフに
        commonVariables._alwaysRepaintMode = false;

        //  強制的なロック解除
        _machineStatus._lockBst = false;
        // Unlocks 1.5 s of real time after the shift began.
        _machineStatus._lockLwep = false;
        _machineStatus._lockRwep = false;

        //  カメラのフラッシュ
        camFlash._flashSw = true;

        // The machine flag clears here; the component's own _isShifting waits another 2 s.
        _machineStatus._isShifting = false;

        yield return new WaitForSecondsRealtime(2f);

        // Only from here can Update accept another shift and resume mirroring health.
        _isShifting = false;

        // Blur returns only when _gMotionBlur is 2; otherwise the local player's blur stays
        // disabled after a shift.
        if (config._gMotionBlur == 2 && _isMine) {
            // yield return false just waits one frame, like null.
            while (!_buildMachine._isComplete || !_buildWepL._isComplete || !_buildWepR._isComplete) {
                yield return false;
            }
            myMblr.enabled = true;
        }
    }




    #region サブ関数_通信
    /// <summary>
    /// Receives a remote reverse shift. The sender passes its form before toggling, so
    /// reverseShift's flip lands on the same form as the sender.
    /// </summary>
    public void syncShift(bool isMain)
    {
        _currentFormIsMain = isMain;
        StartCoroutine(reverseShift());
    }

    public void sendDamAlert()
    {
        // Sends the sendDam RPC to the owner of this machine's _pv.
        _sender._pv.RPC("sendDam", _sender._pv.owner);
    }
    public void sendHitAlert(PhotonPlayer _player)
    {
        // Sends the sendHit RPC to the player who fired.
        _sender._pv.RPC("sendHit", _player);
    }

    public void sendDamage(int d, Vector3 v, float w)
    {
        // sendDamage and sendDamageCPU send the same RPC to the same target.
        _sender._pv.RPC("sendDamage", _sender._pv.owner, d, v, w);
    }

    public void sendDamageCPU(int d, Vector3 v, float w)
    {
        _sender._pv.RPC("sendDamage", _sender._pv.owner, d, v, w);
    }

    /// <summary>
    /// Applies a hit to this machine in race status 2 or 3 outside invulnerability. Power below 100
    /// becomes 0, and it is doubled while _errDamTimer runs or when the last collided bullet's
    /// _errDam is set. Health is then reduced and clamped at 0, energy is absorbed, and the body is
    /// slowed or pushed. The local player also gets camera, particle, sound and voice effects.
    /// </summary>
    public void applyDamage(int pow, Vector3 vec, float weight)
    {
        if (commonVariables._isPause == false)
        {

            //  レース外では当たり判定を制限
            if (commonVariables._cv_raceStatus == 2f || commonVariables._cv_raceStatus == 3f)
            {

                //  一時的な無敵タイマーを確認
                if (_noDamageTimer <= 0f)
                {

                    if (pow < 100)
                    {
                        // For example, 80 becomes 0, while 150 stays 150 and becomes 300 under the
                        // error doubling.
                        pow = 0;
                    }

                    //  ERR状態なら２倍のダメージを加算する
                    if (_errDamTimer > 0 || (_blt != null && _blt._errDam == true))
                    {
                        pow *= 2;
                        Debug.Log("ERR damage doubled (" + pow + ")");
                    }

                    //  基本 _isMine なのはローカルプレイヤー
                    Debug.Log("isMine: " + _isMine);

                    if (_isMine)
                    {

                        // Logs health before and after the hit, ahead of the clamp below.
                        Debug.Log("Cleared at HP: " + _machineStatus._currentHealth + " (Pow: " + pow + ")\nNew HP: " + (_machineStatus._currentHealth - pow));

                        //  振動効果
                        forcefeedbackManage._powOneshot += pow * 0.0001f;

                        // Health is an int and is clamped at 0, which is the value Update treats
                        // as destroyed.
                        _machineStatus._currentHealth -= pow;
                        if (_machineStatus._currentHealth < 0)
                        {
                            _machineStatus._currentHealth = 0;
                        }
                        playerParameter._currentHealth = _machineStatus._currentHealth;

                        //  効果が発生した場合はここでやってやる
                        if (_machineStatus._absorbEnergy > 0.0f)
                        {
                            //  確率で加算できないしここでやると良さげ
                            Debug.Log(_machineStatus._absorbEnergy + "_" + pow);
                            if (!ModEngine._runningMod)
                            {
                                // Energy gain is _absorbEnergy percent of the power: 5 with power
                                // 300 adds 15. A running mod replaces 0.01 with its own
                                // multiplier. The result is capped at _maxEnergy.
                                playerParameter._currentEnergy += (_machineStatus._absorbEnergy * 0.01f * pow);
                            }
                            else
                            {
                                playerParameter._currentEnergy += (_machineStatus._absorbEnergy * ModEngine._hitAbsorptionMultiplier * pow);
                            }

                            if (playerParameter._currentEnergy > _machineStatus._maxEnergy)
                            {
                                playerParameter._currentEnergy = _machineStatus._maxEnergy;
                            }

                        }

                        //  基本こっちはフォース処理
                        if (vec.sqrMagnitude < 1000f)
                        {
                            //  トラップ類だと重さでガツンと降下するよしょしょ
                            print("#Hit trap");

                            // Short hit vectors, with squared length under 1000, only slow the
                            // machine. Weight 20 gives 0.3, so velocity is multiplied by 0.7. The
                            // 0.9 cap keeps at least 10% of the speed.
                            float _subWeightV = ((weight * 0.01f) + 0.1f);
                            //  そのままマイナスで発動するとやべーやつやるからバグ防止
                            if (_subWeightV > 0.9f)
                            {
                                _subWeightV = 0.9f;
                            }

                            _myRigid.velocity *= (1f - _subWeightV);

                        }
                        else
                        {
                            //  時間制御
                            if (_shockInvalidTimer <= 0f)
                            {

                                //  ソフトウェア的な重量計算
                                float _shockWeight = 1f / (_myRigid.mass / 1300f) / 2f + 0.5f;

                                // The mass factor is 1 at mass 1300, 0.75 at 2600 and 1.5 at 650,
                                // so lighter machines are pushed harder.
                                Vector3 _shockVec = vec * weight * _shockWeight * 15f;
                                _myRigid.AddForce(_shockVec, ForceMode.Impulse);

                                //  タイマーを入力してやる
                                _shockInvalidTimer = 1f;

                                //  移動系の影響を抑制してやる 無敵タイマー程度
                                StartCoroutine("anglerVelocityReduce");

                            }
                        }

                        vec = Vector3.zero;


                        // Size of the hit relative to the player's max health, for the camera and
                        // voice: 300 of 1000 is 0.3, a large shake with noise; 0.1 to 0.3 gives a
                        // small shake; below 0.1 there is only a flash.
                        float _dr = (float)pow / playerParameter._maxHealth;
                        camFlash._flashSw = true;

                        if (_dr >= 0.3f)
                        {
                            camFlash._shakeSw = true;
                            camFlash._shakePos = new Vector3(0.3f, 0.3f, 0.3f);
                            camFlash._shakeMagnitude = 1.5f;
                            camFlash._noiseSw = true;
                        }
                        else if (_dr >= 0.1f)
                        {
                            camFlash._shakeSw = true;
                            camFlash._shakePos = new Vector3(0.1f, 0.1f, 0.1f);
                            camFlash._shakeMagnitude = 1f;
                        }

                        // The damage value for the particle controller is half the power.
                        _prc._damage = pow * 0.5f;

                        if (_dr >= 0.3f)
                        {
                            _sound._damageLarge.Play();
                            // Other clients get sound 4 with a flag for large or small damage.
                            _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, true);

                            SoundManager.Instance.PlayVoice(config._voiceType, 6);
                        }
                        else
                        {
                            _sound._damage.Play();
                            _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, false);

                            // Random.Range on ints excludes the maximum, so this picks voice 4 or
                            // 5.
                            SoundManager.Instance.PlayVoice(config._voiceType, Rand.Range(4, 6));
                        }



                        pow = 0;
                    }
                    else
                    {

                        // Other machines use the same floor and doubling but no camera, rumble,
                        // voice or particles.
                        Debug.Log("Cleared at HP: " + _machineStatus._currentHealth + " (Pow: " + pow + ")\nNew HP: " + (_machineStatus._currentHealth - pow));

                        //  他キャラは世界の秩序の役割（機速の消滅等
                        _machineStatus._currentHealth -= pow;
                        if (_machineStatus._currentHealth < 0)
                        {
                            _machineStatus._currentHealth = 0;
                        }

                        //  効果が発生した場合はここでやってやる
                        if (_machineStatus._absorbEnergy > 0.0f)
                        {

                            //  確率で加算できないしここでやると良さげ
                            _machineStatus._currentEnergy += (_machineStatus._absorbEnergy * 0.01f * pow);
                            // Absorption always uses 0.01 here; the mod multiplier applies only to
                            // the local player.
                            if (_machineStatus._currentEnergy > _machineStatus._maxEnergy)
                            {
                                _machineStatus._currentEnergy = _machineStatus._maxEnergy;
                            }

                        }

                        // The large-damage threshold is taken against this machine's own maximum
                        // rather than the player's.
                        if (((float)pow / _machineStatus._maxHealth) >= 0.3f)
                        {
                            _sound._damageLarge.Play();

                            //  音を他の端末に伝える
                            if (_sender._pv.isMine)
                            {
                                // Only the client that owns this machine relays the sound, so
                                // others do not hear it twice.
                                _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, true);
                            }
                        }
                        else
                        {
                            _sound._damage.Play();

                            if (_sender._pv.isMine)
                            {
                                _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, false);
                            }
                        }

                        //  食らい判定を追加してやりましょう
                        if (vec.sqrMagnitude < 1000f)
                        {
                            //  トラップ類だと重さでガツンと降下するよしょしょ
                            print("#Hit trap");

                            // Base slow-down is 0.05 here instead of 0.1: weight 20 gives 0.25, so
                            // velocity is multiplied by 0.75.
                            float _subWeightV = ((weight * 0.01f) + 0.05f);
                            //  そのままマイナスで発動するとやべーやつやるからバグ防止
                            if (_subWeightV > 0.9f)
                            {
                                _subWeightV = 0.9f;
                            }

                            _myRigid.velocity *= (1f - _subWeightV);

                        }
                        else
                        {
                            //  時間制御
                            if (_shockInvalidTimer <= 0f)
                            {

                                //  ソフトウェア的な重量計算
                                float _shockWeight = 1f / (_myRigid.mass / 1300f) / 2f + 0.5f;

                                // Same impulse and 1 s cooldown as for the local player.
                                Vector3 _shockVec = vec * weight * _shockWeight * 15f;
                                _myRigid.AddForce(_shockVec, ForceMode.Impulse);

                                //  タイマーを入力してやる
                                _shockInvalidTimer = 1f;

                                //  移動系の影響を抑制してやる 無敵タイマー程度
                                StartCoroutine("anglerVelocityReduce");
                            }
                        }

                        vec = Vector3.zero;
                        pow = 0;
                    }
                }
            }
        }
    }


    #region VirusSys_経路
    /// <summary>
    /// Same steps as applyDamage, but the second doubling condition is the dmg argument rather than
    /// the last collided bullet. That lets RPC callers and grenade hits carry the bullet's _errDam
    /// flag.
    /// </summary>
    public void applyDamageVirus(int pow, Vector3 vec, float weight, bool dmg)
    {
        // Logs every call, even when pause, race status or invulnerability then blocks it.
        Debug.Log("Applying Damage (pow - " + pow + " vec - " + vec + " weight - " + weight + " dmgflag - " + dmg + ")");

        if (commonVariables._isPause == false)
        {

            //  レース外では当たり判定を制限
            if (commonVariables._cv_raceStatus == 2f || commonVariables._cv_raceStatus == 3f)
            {

                //  一時的な無敵タイマーを確認
                if (_noDamageTimer <= 0)
                {

                    // The floor is still 100, so any power below it deals nothing.
                    if (pow < 100)
                    {
                        pow = 0;
                    }

                    //  ERR状態なら２倍のダメージを加算する
                    //  DirectSteam(グレネード) Errorに対応
                    if (_errDamTimer > 0 | dmg == true)
                    {
                        // The non-short-circuit | evaluates both sides; on two bools the result is
                        // the same.
                        pow *= 2;
                    }

                    //  基本 _isMine なのはローカルプレイヤー
                    Debug.Log("isMine: " + _isMine);

                    if (_isMine)
                    {

                        Debug.Log("Cleared at HP: " + _machineStatus._currentHealth + " (Pow: " + pow + ")\nNew HP: " + (_machineStatus._currentHealth - pow));

                        //  振動効果
                        forcefeedbackManage._powOneshot += pow * 0.0001f;

                        _machineStatus._currentHealth -= pow;
                        if (_machineStatus._currentHealth < 0)
                        {
                            _machineStatus._currentHealth = 0;
                        }
                        playerParameter._currentHealth = _machineStatus._currentHealth;

                        //  効果が発生した場合はここでやってやる
                        if (_machineStatus._absorbEnergy > 0.0f)
                        {
                            //  確率で加算できないしここでやると良さげ
                            Debug.Log(_machineStatus._absorbEnergy + "_" + pow);
                            if (!ModEngine._runningMod)
                            {
                                // As in applyDamage: _absorbEnergy percent of the power, or the
                                // mod multiplier when a mod is running, capped at _maxEnergy.
                                playerParameter._currentEnergy += (_machineStatus._absorbEnergy * 0.01f * pow);
                            }
                            else
                            {
                                playerParameter._currentEnergy += (_machineStatus._absorbEnergy * ModEngine._hitAbsorptionMultiplier * pow);
                            }

                            if (playerParameter._currentEnergy > _machineStatus._maxEnergy)
                            {
                                playerParameter._currentEnergy = _machineStatus._maxEnergy;
                            }

                        }

                        //  基本こっちはフォース処理
                        if (vec.sqrMagnitude < 1000f)
                        {
                            //  トラップ類だと重さでガツンと降下するよしょしょ
                            print("#Hit trap");

                            // Slow-down for short vectors: 0.1 plus 1% of weight, capped at 0.9.
                            float _subWeightV = ((weight * 0.01f) + 0.1f);
                            //  そのままマイナスで発動するとやべーやつやるからバグ防止
                            if (_subWeightV > 0.9f)
                            {
                                _subWeightV = 0.9f;
                            }

                            _myRigid.velocity *= (1f - _subWeightV);

                        }
                        else
                        {
                            //  時間制御
                            if (_shockInvalidTimer <= 0f)
                            {

                                //  ソフトウェア的な重量計算
                                float _shockWeight = 1f / (_myRigid.mass / 1300f) / 2f + 0.5f;

                                // Impulse along the hit vector, scaled by weight, the mass factor
                                // and 15.
                                Vector3 _shockVec = vec * weight * _shockWeight * 15f;
                                _myRigid.AddForce(_shockVec, ForceMode.Impulse);

                                //  タイマーを入力してやる
                                _shockInvalidTimer = 1f;

                                //  移動系の影響を抑制してやる 無敵タイマー程度
                                StartCoroutine("anglerVelocityReduce");

                            }
                        }

                        vec = Vector3.zero;


                        // Relative to playerParameter._maxHealth, which reverseShift keeps in step
                        // with the current form.
                        float _dr = (float)pow / playerParameter._maxHealth;
                        camFlash._flashSw = true;

                        if (_dr >= 0.3f)
                        {
                            camFlash._shakeSw = true;
                            camFlash._shakePos = new Vector3(0.3f, 0.3f, 0.3f);
                            camFlash._shakeMagnitude = 1.5f;
                            camFlash._noiseSw = true;
                        }
                        else if (_dr >= 0.1f)
                        {
                            camFlash._shakeSw = true;
                            camFlash._shakePos = new Vector3(0.1f, 0.1f, 0.1f);
                            camFlash._shakeMagnitude = 1f;
                        }

                        // The particle controller receives half the power.
                        _prc._damage = pow * 0.5f;

                        if (_dr >= 0.3f)
                        {
                            _sound._damageLarge.Play();
                            _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, true);

                            SoundManager.Instance.PlayVoice(config._voiceType, 6);
                        }
                        else
                        {
                            _sound._damage.Play();
                            _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, false);

                            // Small hits pick voice 4 or 5 at random.
                            SoundManager.Instance.PlayVoice(config._voiceType, Rand.Range(4, 6));
                        }



                        pow = 0;
                    }
                    else
                    {

                        // Non-local machines: the same health, energy and force steps without
                        // player effects.
                        Debug.Log("Cleared at HP: " + _machineStatus._currentHealth + " (Pow: " + pow + ")\nNew HP: " + (_machineStatus._currentHealth - pow));

                        //  他キャラは世界の秩序の役割（機速の消滅等
                        _machineStatus._currentHealth -= pow;
                        if (_machineStatus._currentHealth < 0)
                        {
                            _machineStatus._currentHealth = 0;
                        }

                        //  効果が発生した場合はここでやってやる
                        if (_machineStatus._absorbEnergy > 0.0f)
                        {

                            //  確率で加算できないしここでやると良さげ
                            _machineStatus._currentEnergy += (_machineStatus._absorbEnergy * 0.01f * pow);
                            if (_machineStatus._currentEnergy > _machineStatus._maxEnergy)
                            {
                                _machineStatus._currentEnergy = _machineStatus._maxEnergy;
                            }

                        }

                        // Here the threshold is measured against _machineStatus._maxHealth.
                        if (((float)pow / _machineStatus._maxHealth) >= 0.3f)
                        {
                            _sound._damageLarge.Play();

                            //  音を他の端末に伝える
                            if (_sender._pv.isMine)
                            {
                                // The sound is relayed only by the owning client.
                                _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, true);
                            }
                        }
                        else
                        {
                            _sound._damage.Play();

                            if (_sender._pv.isMine)
                            {
                                _sender._pv.RPC("sendSe", PhotonTargets.Others, 4, false);
                            }
                        }

                        //  食らい判定を追加してやりましょう
                        if (vec.sqrMagnitude < 1000f)
                        {
                            //  トラップ類だと重さでガツンと降下するよしょしょ
                            print("#Hit trap");

                            // Lighter slow-down for other machines: 0.05 plus 1% of weight, capped
                            // at 0.9.
                            float _subWeightV = ((weight * 0.01f) + 0.05f);
                            //  そのままマイナスで発動するとやべーやつやるからバグ防止
                            if (_subWeightV > 0.9f)
                            {
                                _subWeightV = 0.9f;
                            }

                            _myRigid.velocity *= (1f - _subWeightV);

                        }
                        else
                        {
                            //  時間制御
                            if (_shockInvalidTimer <= 0f)
                            {

                                //  ソフトウェア的な重量計算
                                float _shockWeight = 1f / (_myRigid.mass / 1300f) / 2f + 0.5f;

                                // The impulse is skipped while the 1 s shock cooldown runs.
                                Vector3 _shockVec = vec * weight * _shockWeight * 15f;
                                _myRigid.AddForce(_shockVec, ForceMode.Impulse);

                                //  タイマーを入力してやる
                                _shockInvalidTimer = 1f;

                                //  移動系の影響を抑制してやる 無敵タイマー程度
                                StartCoroutine("anglerVelocityReduce");
                            }
                        }

                        vec = Vector3.zero;
                        pow = 0;
                    }
                }
            }
        }
    }

    public void sendDamageVirus(int d, Vector3 v, float w, bool vr)
    {
        // Sends the sendDamageVirus RPC with the error flag to the owner of this machine.
        _sender._pv.RPC("sendDamageVirus", _sender._pv.owner, d, v, w, vr);
    }

    public void sendDamageCPUVirus(int d, Vector3 v, float w, bool vr)
    {
        // Identical to sendDamageVirus; OnCollisionEnter uses this one for scene-view machines.
        _sender._pv.RPC("sendDamageVirus", _sender._pv.owner, d, v, w, vr);
    }
    #endregion
    #endregion

}
