/*
 * Plunger projectile trailing a rope. ProjectileLaunch records the mirrored launch point and
 * tweens the plunger to the hit tile. While it flies, Update re-aims and stretches the rope back
 * to that point. After arrival, DelayedDeath holds the rope for 0.3 s and then destroys the
 * object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SumoPlungerHitEffect : BattleHitEffect
{
	public tk2dSprite plungerSprite;
	public tk2dTiledSprite ropeSprite;

	private Vector3 _origPos;
	private bool _shooting = false;

	public override int SortingOrder
	{
		set
		{
			plungerSprite.SortingOrder = value;
			ropeSprite.SortingOrder = value;
		}
	}
	
	public void Update()
	{
		if (_shooting)
		{
			UpdateRope();
		}
	}
	
	private void UpdateRope()
	{
		// The rope is rotated to point back at the launch point, with the angle mirrored when
		// flipped. Its tiled length is 100 times the world distance.
		Vector3 dir = _origPos - ropeSprite.transform.position;
		float angle = Mathf.Atan2(FlipX ? -dir.y : dir.y, dir.x) * Mathf.Rad2Deg;
		ropeSprite.transform.rotation = Quaternion.Euler(0, 0, angle + (FlipX ? 0 : 180));
		ropeSprite.dimensions = new Vector2(dir.magnitude * 100, ropeSprite.dimensions.y);
	}

    public override void ProjectileLaunch(BattleTile sourceTile, BattleTile hitTile, float duration)
    {
		_shooting = true;
		// The launch point sits 0.34 units toward the facing side and 0.25 up from the source
		// tile.
		transform.position = _origPos = sourceTile.transform.position + new Vector3(FlipX ? -0.34f : 0.34f, 0.25f, 0);
		// Travel takes duration minus 0.3 s and the death delay adds 0.3 s, so the effect lasts
		// exactly duration.
		transform.DOMove(hitTile.transform.position, duration - 0.3f).SetEase(Ease.Linear).OnComplete
		(
			delegate()
			{
				StartCoroutine(DelayedDeath());
			}
		);
	}

	private IEnumerator DelayedDeath()
	{
		// Clearing the flag stops per-frame updates; one last update fits the rope to the final
		// position.
		_shooting = false;
		UpdateRope();
		yield return new WaitForSeconds(0.3f);
		Destroy(gameObject);
	}
}
