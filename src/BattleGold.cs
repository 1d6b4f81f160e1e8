/*
 * A gold drop that sets its sort order, plays a spawn sound and has the coin pool release
 * GoldValue coins one by one, each worth 1. GoldValue and SortingOrder must be set before Start
 * runs, because Start reads them once.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BattleGold : MonoBehaviour
{
    public static Vector3 goldTileOffset = new Vector3(0.1f, 0.6f);

    /// <summary>
    /// Offset from the jittered position to where coins appear.
    /// </summary>
    public Vector3 goldSpawnPos;
    
    public AudioClip goldSpawnSound;
    private tk2dSprite _sp;
    private tk2dSpriteAnimator _spAnim;
    public int GoldValue { private get; set; }
    public int SortingOrder { private get; set; }

    public void Start()
    {
        // Random jitter of up to 0.2 units, so drops on the same spot don't overlap exactly.
        transform.position += (Vector3) UnityEngine.Random.insideUnitCircle * 0.2f;
        _sp = GetComponent<tk2dSprite>();
        _spAnim = GetComponent<tk2dSpriteAnimator>();
        // The object destroys itself when its sprite animation finishes. The coin coroutine runs
        // on the pool, which outlives it.
        _spAnim.AnimationCompleted = AnimFinished;

        _sp.SortingOrder = SortingOrder;
        GM.S.PlayEffectOnce(goldSpawnSound);
        GoldCoinPool.I.StartCoroutine(SpawnCoins(transform.position + goldSpawnPos, GoldValue));
    }

    private void AnimFinished(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
    {
        Destroy(gameObject);
    }

    public static IEnumerator SpawnCoins(Vector3 spawnPos, int numCoins)
    {
        // A short wait before the first coin appears.
        yield return new WaitForSeconds(0.1f);
        for (var i = 0; i < numCoins; i++)
        {
            var coin = GoldCoinPool.I.SpawnNext(spawnPos + (Vector3)UnityEngine.Random.insideUnitCircle * 0.2f);


            coin.Spawn(1);
            // The coins spread over about 0.8 s in total: 4 coins come 0.2 s apart. With 0 coins
            // the loop never runs, so nothing is divided by zero.
            yield return new WaitForSeconds(0.8f / numCoins);
        }
    }
}
