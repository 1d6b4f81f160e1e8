/*
 * Spinning projectile that tweens linearly from the source to the hit tile. On arrival it releases
 * four stars, one per cardinal direction, from its final position and then destroys itself.
 */
using UnityEngine;
using DG.Tweening;

public class SumoStarboardBlastHitEffect : BattleHitEffect
{
	public float rotateSpeed;
	public SumoStartboardBlastStar starPrefab;
	
	private SumoStartboardBlastStar[] _stars;
	
	public override int SortingOrder
	{
		set
		{
			renderer.sortingOrder = value;
		}
	}

	public void Update()
	{
		// Rotation is a fixed amount per frame, not scaled by frame time.
		transform.Rotate(Vector3.forward, rotateSpeed);
	}

	public override void ProjectileLaunch(BattleTile sourceTile, BattleTile hitTile, float duration)
	{
		transform.position = sourceTile.transform.position;
		transform.DOMove(hitTile.transform.position, duration).SetEase(Ease.Linear).OnComplete(ProjectileDestroy);

		// The stars are created inactive at launch and sit as separate objects, so they outlive
		// this projectile once it is destroyed.
		_stars = new SumoStartboardBlastStar[4];
		for (int i = 0; i < _stars.Length; ++i)
		{
			_stars[i] = Instantiate(starPrefab);
			_stars[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs when the tween completes. Each star is placed and activated before the projectile is
	/// removed.
	/// </summary>
	private void ProjectileDestroy()
	{
		Vector3 position = transform.position;
		_stars[0].Init(position, Vector3.up);
		_stars[1].Init(position, Vector3.down);
		_stars[2].Init(position, Vector3.left);
		_stars[3].Init(position, Vector3.right);

		Destroy(gameObject);
	}
}
