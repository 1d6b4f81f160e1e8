/*
 * Spine-driven tile marker. Awake caches the SkeletonAnimation and Start plays the start animation
 * once, then loops the idle animation. Die plays the death animation and destroys the object when
 * it completes.
 */
using UnityEngine;
using Spine;

[RequireComponent(typeof(SkeletonAnimation))]
public class BattleTileEffectMarkerSpine : BattleTileEffectMarker
{
	public string startAnim;
	public string idleAnim;
	public string deathAnim;

	private SkeletonAnimation _anim;

	public void Awake()
	{
		_anim = GetComponent<SkeletonAnimation>();
	}

	public void Start()
	{
		_anim.state.SetAnimation(0, startAnim, false);
		// A delay of 0 queues the looping idle to begin as soon as the start animation finishes.
		if (!string.IsNullOrEmpty(idleAnim))
			_anim.state.AddAnimation(0, idleAnim, true, 0);
	}

	/// <summary>
	/// Only plays the death animation when one exists; otherwise the marker is destroyed at once.
	/// </summary>
	public override void Die()
	{
		if (!string.IsNullOrEmpty(deathAnim))
		{
			_anim.state.SetAnimation(0, deathAnim, false);
			// The handler is attached after SetAnimation, so destruction waits for the death
			// animation's completion event.
			_anim.state.Complete += DeathAnimationCompleted;
		}
		else
			DeathAnimationCompleted(null, 0, 0);
	}
	
	private void DeathAnimationCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Destroy(gameObject);
	}
}
