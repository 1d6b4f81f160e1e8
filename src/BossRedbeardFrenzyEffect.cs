/*
 * Boss effect that fires star projectiles from a fixed pool created in Awake. StartFrenzy turns on
 * a timer in Update that fires volleys in four directions until StopFrenzy. ThrowStar fires one
 * star in a given direction. Both draw stars through GetNext, which cycles through the pool and
 * prefers inactive stars.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRedbeardFrenzyEffect : MonoBehaviour
{
    /// <summary>
    /// Each star lives 2 seconds. A frenzy fires 4 stars every 0.2 seconds, so about 40 stars would
    /// be alive at once against 24 slots, and GetNext must recycle stars that are still flying.
    /// </summary>
    private const int POOL_SIZE = 24;


    public BossRedbeardFrenzyStar starProjectilePrefab;
    public Vector3 leftStarOffset;
    public Vector3 rightStarOffset;
    public Vector3 upStarOffset;
    public Vector3 downStarOffset;

    /// <summary>
    /// Stars are instantiated once and reused by toggling their active state, never destroyed here.
    /// </summary>
    private List<BossRedbeardFrenzyStar> _pool;
    private int _current;
    private int _nextCounter;

    private bool _frenzy;
    private float _frenzyTimer;


    public void Awake()
    {
        _current = 0;
        _pool = new List<BossRedbeardFrenzyStar>(POOL_SIZE);

        for (int i = 0; i < POOL_SIZE; i++)
        {
            BossRedbeardFrenzyStar star = Instantiate(starProjectilePrefab, transform.position, Quaternion.identity);
            star.gameObject.SetActive(false);
            star.name = starProjectilePrefab.name + "_" + i;
            _pool.Add(star);
        }
    }

    private void Next()
    {
        _current++;
        _current = _current%POOL_SIZE;
    }
    
    /// <summary>
    /// Takes the star at _current and advances. While that star is active, it tries up to 24
    /// further slots. If every star is busy, it deactivates the last one checked and returns it,
    /// and Init turns it back on.
    /// </summary>
    private BossRedbeardFrenzyStar GetNext()
    {
        BossRedbeardFrenzyStar outStar = _pool[_current];
        Next();
        _nextCounter = 0;
        while ( outStar.gameObject.activeSelf && _nextCounter < POOL_SIZE )
        {
            
            outStar = _pool[_current];
            Next();
            _nextCounter++;
        }

        if (outStar.gameObject.activeSelf)
        {
           outStar.gameObject.SetActive(false);
        }

        return outStar;
    }

    public void Update()
    {
        if (!_frenzy)
            return;


        // The first volley comes 0.5 s after StartFrenzy. Adding 0.2 rather than resetting keeps
        // an even cadence, but at most one volley fires per frame even after a long frame.
        _frenzyTimer -= Time.deltaTime;
        if (_frenzyTimer > 0)
            return;

        Vector3 position = transform.position;
        GetNext().Init(position + leftStarOffset, Vector3.left);
        GetNext().Init(position + rightStarOffset, Vector3.right);
        GetNext().Init(position + upStarOffset, Vector3.up);
        GetNext().Init(position + downStarOffset, Vector3.down);
        _frenzyTimer += 0.2f;
    }

    public void StartFrenzy()
    {
        _frenzy = true;
        _frenzyTimer = 0.5f;
    }

    public void StopFrenzy()
    {
        _frenzy = false;
    }

    public void ThrowStar(Vector3 direction)
    {
        Vector3 position = transform.position;

        // Horizontal direction takes priority over vertical; a zero vector falls back to the left
        // offset.
        Vector3 startOffset = leftStarOffset;
        if (direction.x < 0) startOffset = leftStarOffset;
        else if (direction.x > 0) startOffset = rightStarOffset;
        else if (direction.y > 0) startOffset = upStarOffset;
        else if (direction.y < 0) startOffset = downStarOffset;


        GetNext().Init(position + startOffset, direction);
    }

    /// <summary>
    /// Only the left and right spawn offsets are drawn in the editor.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position + leftStarOffset, 0.5f);
        Gizmos.DrawSphere(transform.position + rightStarOffset, 0.5f);
    }
}
