/*
 * Tile marker whose Die waits fadeDelay seconds in a coroutine before destroying its GameObject.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SkeletonAnimation))]
public class ClarenceForksTileEffectMarker : BattleTileEffectMarker
{
	public float fadeDelay;

	public override void Die()
	{
		StartCoroutine(DelayedDestroy());
	}

	private IEnumerator DelayedDestroy()
	{
		yield return new WaitForSeconds(fadeDelay);
		Destroy(gameObject);
	}
}
