/*
 * Runs a two-die physics roll as a state machine. StartRoll stores a result callback and enters
 * ReadyToRoll, which waits for a mouse release, or goes straight to WaitToRoll. WaitToRoll plays
 * the shake sound and, after half a second, enters Rolling, which launches both dice. Each physics
 * step in Rolling reads the upward face of any die that has come to rest and freezes it. It nudges
 * dice that land tilted or keep moving too long, and relaunches both once the shared bump count
 * passes its limit. When both dice have settled, the machine returns to Inactive, and Rolling_Exit
 * records screen-matched world positions and fires the callback once.
 */
using UnityEngine;

public class DiceManager : StateMachineBehaviour
{
    /// <summary>
    /// Seconds a die may keep moving after launch before its first bump; BUMP_TIMEOUT is the
    /// shorter wait before each later bump while it stays in motion.
    /// </summary>
    private const float ROLL_TIMEOUT = 3.0f;
    private const float BUMP_TIMEOUT = 1.0f;

    /// <summary>
    /// BumpDie checks with '&gt;', so with the count starting at 0 six bumps happen and the seventh
    /// call relaunches both dice; the count is shared by the two dice.
    /// </summary>
    private const int BUMP_LIMIT = 5;
    
    /// <summary>
    /// A face counts as up when its axis is within about 36.9 degrees of world up (cosine 0.8).
    /// </summary>
    private const float SIDE_DOTP_THRESH = 0.8f;

    public delegate void RollResultDelegate(int d1, int d2);
    public enum Symbols
    {
        None,
        Sword,
        Wheel,
        Chest,
        Anchor
    }

    public enum States
    {
        Inactive,
        ReadyToRoll,
        WaitToRoll,
        Rolling
    }

    /// <summary>
    /// These arrays are indexed by the face value 1 to 6 from CheckDiceDirection; index 0 pairs
    /// with its "no face" result of 0. Example: face 4 maps to 1 in the map table, 4 in the battle
    /// table and Chest in the symbol table.
    /// </summary>
    public static int[] MAP_DICE_VALUE_MAP = { 0, 1, 2, 3, 1, 2, 3 };
    public static int[] BATTLE_DICE_VALUE_MAP = { 0, 4, 2, 3, 4, 5, 3 };
    public static Symbols[] BATTLE_DICE_SYMBOL_MAP = {
        Symbols.None,
        Symbols.Wheel,
        Symbols.Wheel,
        Symbols.Sword,
        Symbols.Chest,
        Symbols.Sword,
        Symbols.Anchor
    };

    public GameObject dicePrefab;
    public Transform diceSpawn;
    public AudioClip shakeDiceSound;

    /// <summary>
    /// Set in Rolling_Exit to the main-camera world point under each die's on-screen position.
    /// </summary>
    public Vector3 d1WorldPos { get; private set; }

    public Vector3 d2WorldPos { get; private set; }

    // private fields ------------
    
    // roll
    private RollResultDelegate _rollCallback;
    /// <summary>
    /// Taken from the inherited camera member in Awake and used to project the dice into viewport
    /// space.
    /// </summary>
    private Camera _diceCam;

    private Rigidbody _dice1;
    private Rigidbody _dice2;

    private DiceBounceSounds _d1Sounds;
    private DiceBounceSounds _d2Sounds;

    /// <summary>
    /// Spawn positions captured once in Awake; every launch and relaunch restarts the dice from
    /// these points.
    /// </summary>
    private Vector3 _d1Pos;
    private Vector3 _d2Pos;

    private float _d1Timeout = ROLL_TIMEOUT;
    private float _d2Timeout = ROLL_TIMEOUT;

    /// <summary>
    /// True once a die is at rest with a readable face and frozen; its result in _d1Res/_d2Res is
    /// valid only then.
    /// </summary>
    private bool _d1Sleep;
    private bool _d2Sleep;

    private int _d1Res;
    private int _d2Res;

    private int _r;

    /// <summary>
    /// Makes Rolling_FixedUpdate skip its first call after each ResetRollState.
    /// </summary>
    private bool _frameSkipped;

    private int _bumpCount;
    private float _rollingDelayTimer;

    void Awake()
    {
        _diceCam = camera;

        // Dice spawn two units left and right of diceSpawn; the prefab must carry a Rigidbody and
        // a DiceBounceSounds, and both dice stay inactive until RollDie.
        GameObject dg = Instantiate(dicePrefab, diceSpawn.position + (Vector3.left * 2.0f), Quaternion.identity);
        _dice1 = dg.GetComponent<Rigidbody>();
        _dice1.gameObject.name = dg.name + "_1";
        _d1Pos = _dice1.position;
        _d1Sounds = dg.GetComponent<DiceBounceSounds>();
        _dice1.gameObject.SetActive(false);

        dg = Instantiate(dicePrefab, diceSpawn.position + (Vector3.right * 2.0f), Quaternion.identity);
        _dice2 = dg.GetComponent<Rigidbody>();
        _dice2.gameObject.name = dg.name + "_2";
        _d2Pos = _dice2.position;
        _d2Sounds = dg.GetComponent<DiceBounceSounds>();
        _dice2.gameObject.SetActive(false);

        Initialize<States>();
        ChangeState(States.Inactive);
    }

    /// <summary>
    /// With immediate set, the mouse-release wait is skipped; calling again before a roll finishes
    /// replaces the stored callback.
    /// </summary>
    public void StartRoll(RollResultDelegate callback, bool immediate = false)
    {
        _rollCallback = callback;
        ChangeState(immediate ? States.WaitToRoll : States.ReadyToRoll);
    }

    // state logic

    void ReadyToRoll_Update()
    {
        if(Input.GetMouseButtonUp(0))
        {
            ChangeState(States.WaitToRoll);
        }
    }

    void WaitToRoll_Enter()
    {
        // Clears settle flags, bump count and the skip flag so a new roll starts fresh.
        ResetRollState();
        GM .S.PlayEffectOnce(shakeDiceSound, 1.0f);
        _rollingDelayTimer = 0.5f;
    }

    void WaitToRoll_Update()
    {
        _rollingDelayTimer -= Time.deltaTime;
        if(_rollingDelayTimer <= 0)
        {
            ChangeState(States.Rolling);
        }
    }

    void ResetRollState()
    {
        _d1Sleep = false;
        _d2Sleep = false;

        _frameSkipped = false;
        _bumpCount = 0;
    }

    void Rolling_Enter()
    {
        RollDie(_dice1, _d1Pos, _d1Sounds);
        RollDie(_dice2, _d2Pos, _d2Sounds);
        _d1Timeout = _d2Timeout = ROLL_TIMEOUT;
    }

    private Vector3 DiceWorldPos(Transform diceTransform)
    {
        // Viewport position from the dice camera is re-projected through the main camera at depth
        // 10, giving a main-camera world point that shows where the die appears on screen.
        Vector3 viewportPos = _diceCam.WorldToViewportPoint(diceTransform.position);
        viewportPos.z = 10.0f;
        return Camera.main.ViewportToWorldPoint(viewportPos);
    }

    void Rolling_Exit()
    {
        d1WorldPos = DiceWorldPos(_dice1.transform);
        d2WorldPos = DiceWorldPos(_dice2.transform);

        // Cleared after firing so each StartRoll gets at most one result callback.
        if(_rollCallback != null) {
            _rollCallback(_d1Res, _d2Res);
            _rollCallback = null;
        }

    }

    void Rolling_FixedUpdate()
    {
        if(!_frameSkipped)
        {
            _frameSkipped = true;
            return;
        }

        // check die conditions...
        if(_dice1.IsSleeping())
        {
            // A resting die is evaluated once, on the step it first comes to rest: a readable face
            // freezes it via isKinematic and stores the value, otherwise it is bumped.
            if(!_d1Sleep)
            {
                _r = CheckDiceDirection(_dice1);
                if(_r > 0)
                {
                    _d1Sleep = true;
                    _dice1.isKinematic = true;
                    _d1Res = _r;
                }
                else
                {
                    BumpDie(_dice1);
                }
            }
        }
        else
        {
            // Motion clears the settle flag; the timer counts down only while moving. Example:
            // after 3 s of motion it bumps, then every further 1 s of motion.
            _d1Sleep = false;
            _d1Timeout -= Time.deltaTime;
            if(_d1Timeout <= 0)
            {
                _d1Timeout = BUMP_TIMEOUT;
                BumpDie(_dice1);
            }
        }

        if(_dice2.IsSleeping())
        {
            if(!_d2Sleep)
            {
                _r = CheckDiceDirection(_dice2);
                if(_r > 0)
                {
                    _d2Sleep = true;
                    _dice2.isKinematic = true;
                    _d2Res = _r;
                }
                else
                {
                    BumpDie(_dice2);
                }
            }
        }
        else
        {
            _d2Sleep = false;
            _d2Timeout -= Time.deltaTime;
            if(_d2Timeout <= 0)
            {
                _d2Timeout = BUMP_TIMEOUT;
                BumpDie(_dice2);
            }
        }

        // The roll ends only when both dice are settled in the same step.
        if(_d1Sleep && _d2Sleep)
        {
            ChangeState(States.Inactive);
        }
    }

    void RollDie(Rigidbody d, Vector3 dpos, DiceBounceSounds diceSounds)
    {
        d.gameObject.SetActive(true);
        // Undoes the kinematic freeze from a previous settle.
        d.isKinematic = false;
        d.transform.position = dpos;
        d.transform.rotation = Random.rotationUniform;
        d.velocity = Vector3.forward * 25.0f;
        // Unity's default angular velocity cap is lower than 20, so it is raised here before the
        // spin is applied.
        d.maxAngularVelocity = 20.0f;
        d.angularVelocity = -diceSpawn.right * 20.0f;

        diceSounds.BounceSound();
    }

    void BumpDie(Rigidbody d)
    {
        // do not bump too many times;
        // too many bumps probably means the die is stuck, so re-roll

        if (_bumpCount > BUMP_LIMIT) {
            // Relaunch resets the bump count and both settle flags and throws both dice again,
            // even one that had already settled, without leaving the Rolling state.
            ResetRollState();
            Rolling_Enter();
        } else {
            // The random direction is scaled by mass, so every die gets the same acceleration from
            // the push.
            d.AddForce (Random.onUnitSphere.normalized * d.mass * 500.0f);
            _bumpCount++;
        }
    }

    public void HideDice()
    {
        // Rolling_Exit leaves the dice visible; this is the call that hides them.
        _dice1.gameObject.SetActive(false);
        _dice2.gameObject.SetActive(false);
    }

    int CheckDiceDirection(Rigidbody d)
    {
        // The first local axis within the threshold of world up wins: up 1, down 6, left 4, right
        // 3, forward 5, back 2, so opposite faces sum to 7; a die tilted past the threshold on all
        // axes returns 0 and gets bumped.
        Quaternion q = d.transform.rotation;

        // Dot product of directions of die to world up vector with world up vector
        // if result is 1 or close to 1, then we're looking directly up
        // each side hopefully provides distinct direction

        if(Vector3.Dot(q * Vector3.up, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 1;
        }
        if(Vector3.Dot(q * Vector3.down, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 6;
        }
        if(Vector3.Dot(q * Vector3.left, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 4;
        }
        if(Vector3.Dot(q * Vector3.right, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 3;
        }
        if(Vector3.Dot(q * Vector3.forward, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 5;
        }
        if(Vector3.Dot(q * Vector3.back, Vector3.up) > SIDE_DOTP_THRESH)
        {
            return 2;
        }

        return 0;
    }
}
