/*
 * Arcing Spine projectile. ProjectileLaunch starts a coroutine that moves it from the source tile
 * to the hit tile with a rise-then-fall arc. On landing it plays a hit animation and destroys
 * itself when that animation completes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SumoPoopDeckHitEffect : BattleHitEffect
{
	private SkeletonAnimation _anim;
	
	public void Awake()
	{
		_anim = GetComponent<SkeletonAnimation>();
	}

    public override int SortingOrder
    {
        set
        {
            renderer.sortingOrder = value;
        }
    }

    public override void ProjectileLaunch(BattleTile sourceTile, BattleTile hitTile, float duration)
    {
		StartCoroutine(ProjectileFly(sourceTile, hitTile, duration));
	}

	private IEnumerator ProjectileFly(BattleTile sourceTile, BattleTile hitTile, float duration)
	{
		transform.position = sourceTile.transform.position;
		// Blendable moves sum, so this linear travel and the two arc tweens act together. The
		// arc's rise and fall cancel, leaving the object on the hit tile.
		transform.DOBlendableMoveBy(hitTile.transform.position - transform.position, duration).SetEase(Ease.Linear);
		
		Tweener upDownMotion = transform.DOBlendableMoveBy(Vector3.up * BattleTile.TILE_HEIGHT * 1.5f, duration / 2).SetEase(Ease.OutSine);
		yield return upDownMotion.WaitForCompletion();
		
		upDownMotion = transform.DOBlendableMoveBy(Vector3.down * BattleTile.TILE_HEIGHT * 1.5f, duration / 2).SetEase(Ease.InSine);
		yield return upDownMotion.WaitForCompletion();
		
		ProjectileHit();
	}

	private void ProjectileHit()
	{
		// The hit animation plays once on track 0 and replaces whatever was playing.
		_anim.state.SetAnimation(0, "TP Hit", false);
		// Destruction is tied to the state's Complete event, which fires when the hit animation
		// finishes.
		_anim.state.Complete += ProjectileDestroy;
	}
	
	private void ProjectileDestroy(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Destroy(gameObject);
	}
}
