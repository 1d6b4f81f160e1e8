/*
 * Arcing projectile. ProjectileLaunch starts a coroutine that moves the sprite from just above the
 * source tile to the hit tile over duration, adds a rise-then-fall arc, and destroys the object on
 * arrival.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FlyingProjectileHitEffect : BattleHitEffect
{
	private tk2dSprite _sp;
	
	public void Awake()
	{
		_sp = GetComponent<tk2dSprite>();
	}

	public override int SortingOrder
	{
		set
		{
			_sp.SortingOrder = value;
		}
	}
	
	public override void ProjectileLaunch(BattleTile sourceTile, BattleTile hitTile, float duration)
	{
		StartCoroutine(ProjectileFly(sourceTile, hitTile, duration));
	}
	
	private IEnumerator ProjectileFly(BattleTile sourceTile, BattleTile hitTile, float duration)
	{
		transform.position = sourceTile.transform.position + Vector3.up * 0.5f;
		// Blendable moves add together, so this linear travel and the arc tweens below run on the
		// same transform at once. The rise and fall cancel out, so the projectile ends exactly on
		// the hit tile.
		transform.DOBlendableMoveBy(hitTile.transform.position - transform.position, duration).SetEase(Ease.Linear);
		
		// up
		Tweener upDownMotion = transform.DOBlendableMoveBy(Vector3.up * BattleTile.TILE_HEIGHT * 1.5f, duration / 2).SetEase(Ease.OutSine);
		// Each half of the arc takes duration/2, so landing coincides with the end of the linear
		// travel.
		yield return upDownMotion.WaitForCompletion();
		
		// down
		upDownMotion = transform.DOBlendableMoveBy(Vector3.down * BattleTile.TILE_HEIGHT * 1.5f, duration / 2).SetEase(Ease.InSine);
		yield return upDownMotion.WaitForCompletion();
		
		ProjectileHit();
	}
	
	private void ProjectileHit()
	{
		Destroy(gameObject);
	}
}
