/*
 * Shared base for battle units, drawn either by a sprite or by a Spine skeleton. It keeps health,
 * grid position, status, outline and status UI. Subclasses supply the footprint placement, damage,
 * healing, death and status reactions. Moves are tweened first, and then PerformMove commits the
 * grid position and sorting order. StartWalk and EndWalk bracket a walk, hiding the outline during
 * it and restoring it afterwards.
 */
using DG.Tweening;
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class BattleEntity : MonoBehaviour {
	/// <summary>
	/// Seconds per unit of grid distance in WalkAnim. It is also the gap between the barrel sound
	/// and its visual effect.
	/// </summary>
	private const float WALK_SPEED = 0.3f;
	/// <summary>
	/// Seconds per unit of distance in KnockbackAnim. It is also the duration of the outline fade.
	/// </summary>
	private const float KNOCKBACK_SPEED = 0.1f;

	private int _health;
	private bool _flipped;

	protected tk2dSprite entitySprite;
	protected SkeletonAnimation entitySkeleton;
	protected Transform flipContainer;
	protected Transform effectsContainer;

	private BattleEntityStatus _status;
	protected BattleEntityStatusUI statusUI;

	private Spine.Animation _walkStartAnim;
	private Spine.Animation _walkCycleAnim;
	private Spine.Animation _walkEndAnim;

	private tk2dSprite[] _outlineSprites;
	private Tweener _outlineFadeTween;
	private bool _outlined;


	public BattleEffectsCollection entityEffects { get; protected set; }
	public bool damageTrapHitInsteadOfForks { get; protected set; }
	public bool isLarge { get; protected set; }
	public bool isDead { get; protected set; }

	public bool isWalking { get; protected set; }
	public bool justDamaged { get; set; }

	/// <summary>
	/// (-1, -1) marks an entity that has not been placed by PerformMove.
	/// </summary>
	private Coord _gridPos = new Coord(-1, -1);
	public Coord gridPos {
		get { return _gridPos; }
		set { _gridPos = value; }
	}
	/// <summary>
	/// Rebuilt on every read from the current gridPos.
	/// </summary>
	public List<Coord> footprint { get { return FootprintAtPos(gridPos); } }

	public abstract Level.Entity.Type entityType { get; }
	public abstract string entityName { get; }
	public abstract BattleEntitySpec entitySpec { get; }

	public int health {
		get { return _health; }
		set { _health = value; }
	}

	public bool flipX {
		get { return _flipped; }
		set {
			_flipped = value;
			// The flag is still stored, so flipX reports the request even though nothing is
			// mirrored.
			if( entitySpec.IgnoreFlip ) {
				return;
			}
			if( entitySprite != null ) {
				entitySprite.FlipX = value;
			} else {
				// For skeleton entities, mirroring both the root and flipContainer cancels out for
				// flipContainer's children. This keeps the status UI and effect markers
				// unmirrored.
				transform.localScale = value ? new Vector3(-1, 1, 1) : Vector3.one;
				flipContainer.localScale = value ? new Vector3(-1, 1, 1) : Vector3.one;
			}
		}
	}

	public bool animationsEnabled { get; set; }

	public BattleEntityStatus status { get { return _status; } }

	public virtual void Awake() {
		_status = new BattleEntityStatus(this);

		entitySprite = GetComponentInChildren<tk2dSprite>();
		entitySkeleton = GetComponentInChildren<SkeletonAnimation>();
		if( entitySkeleton != null ) {
			// If walk_start exists, a three-part start/cycle/end walk is used. Otherwise a single
			// looping "walk" is used and no end animation plays.
			_walkStartAnim = entitySkeleton.state.Data.SkeletonData.FindAnimation("walk_start");
			if( _walkStartAnim != null ) {
				_walkCycleAnim = entitySkeleton.state.Data.SkeletonData.FindAnimation("walk_cycle");
				_walkEndAnim = entitySkeleton.state.Data.SkeletonData.FindAnimation("walk_end");
			} else {
				_walkCycleAnim = entitySkeleton.state.Data.SkeletonData.FindAnimation("walk");
			}
		}

		flipContainer = new GameObject("FlipContainer").transform;
		flipContainer.SetParent(transform, false);

		effectsContainer = new GameObject("EffectsContainer").transform;
		// Effects sit under flipContainer, so they share the status UI's unmirrored frame.
		effectsContainer.SetParent(flipContainer, false);


		if( entitySkeleton != null ) {
			entitySkeleton.state.Complete += SkeletonAnimComplete;
			entitySkeleton.state.Start += SkeletonAnimStart;
		}
		// Starts enabled; PlayAnimation ignores every request while this is false.
		animationsEnabled = true;
	}

	public virtual List<Coord> FootprintAtPos(Coord startPos) {
		List<Coord> footprint = new List<Coord>();
		footprint.Add(startPos);
		return footprint;
	}

	protected virtual int SortingOrder {
		// A sprite takes precedence over the skeleton's renderer.
		get { return entitySprite != null ? entitySprite.SortingOrder : entitySkeleton.renderer.sortingOrder; }
		set {
			if( entitySprite != null ) {
				entitySprite.SortingOrder = value;
			} else {
				entitySkeleton.renderer.sortingOrder = value;
			}

			foreach( Renderer renderer in effectsContainer.GetComponentsInChildren<Renderer>() ) {
				// Effect renderers are kept one above the body, so markers draw in front of it.
				renderer.sortingOrder = value + 1;
			}
		}
	}

	public void PerformMove(BattleTile tile) {
		// Called after a move tween ends; it snaps the transform and replaces any temporary
		// sorting offset from WalkAnim or KnockbackAnim.
		gridPos = tile.gridPos;

		// Update the sorting order for the new tile
		SortingOrder = BattleTileUtils.CalcSortingOrder(tile.gridPos, BattleTileUtils.SortingOrderLayer.Entity);

		transform.position = TransformPositionAtTile(tile);

		UpdateStatusUIDamageTextPos();
	}

	protected abstract void UpdateStatusUIDamageTextPos();

	protected abstract Vector3 TransformPositionAtTile(BattleTile tile);

	public abstract void Damage(int dmg, bool crit, bool poison = false, bool animate = true);
	public abstract void Heal(int healAmount);
	public abstract void Die();
	public abstract void StatusEffectChanged(BattleEntityStatus.Effect effect, StatusEffectParams effectParams, int applied);

	/// <summary>
	/// Random.Range on ints excludes the upper bound, so the roll is 0 to 49; with luck 5, rolls 0
	/// to 4 crit, a 10% chance.
	/// </summary>
	public virtual bool RollCrit() { return Random.Range(0, 50) < entitySpec.ScaledLuck; }

	public virtual void EndTurn() {
		status.TickDown(this);
	}

	void SkeletonAnimStart(Spine.AnimationState state, int trackIndex) {
		// Need to keep the pose coordinates intact while playing the barrel break anim
		if( state.GetCurrent(trackIndex).animation.name != "barrel_break" ) {
			entitySkeleton.skeleton.SetToSetupPose();
		}
	}

	void SkeletonAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
	}

	public virtual void PlayAnimation(string anim, bool loop, Spine.AnimationState.StartEndDelegate callback = null) {
		PlayAnimation(anim, loop, "idle", callback);
	}

	public virtual void PlayAnimation(string anim, bool loop, string revertAnim, Spine.AnimationState.StartEndDelegate callback = null) {
		// When disabled, the callback is also never invoked.
		if( !animationsEnabled ) {
			return;
		}
		if( entitySkeleton != null ) {
			entitySkeleton.loop = loop;
			TrackEntry currentAnim = entitySkeleton.state.SetAnimation(0, anim, loop);
			currentAnim.End += callback;

			// A non-looping clip is followed by revertAnim looping. Passing string.Empty leaves
			// the entity on the clip's last frame.
			if( !loop && revertAnim != string.Empty  ) {
				entitySkeleton.state.AddAnimation(0, revertAnim, true, 0f);
			}

		}
		// If no skeleton animation then just fire callback immediately
		else if(callback != null) {
			// Sprite-only entities get the callback at once with a null state and track 0.
			callback(null, 0);
		}
	}

	public IEnumerator WalkAnim(BattleTile targetTile) {
		if( targetTile.gridPos.y > gridPos.y ) {
			// Moving to a higher row raises the order by 50 for the duration of the tween, and
			// moving to a lower row drops it; PerformMove then sets the final value.
			SortingOrder += 50;
		} else if( targetTile.gridPos.y < gridPos.y ) {
			SortingOrder -= 50;
		}
		if( targetTile.gridPos.x != gridPos.x ) {
			bool flip = targetTile.gridPos.x < gridPos.x;
			// Characters flip when moving left, while every other entity type flips when moving
			// right.
			flip = entityType == Level.Entity.Type.Character ? flip : !flip;

			flipX = flip;
		}

		float dist = Coord.EuclidDistance(gridPos, targetTile.gridPos);
		// Linear motion lasting WALK_SPEED times the distance, e.g. a distance of 2 takes 0.6 s.
		Tweener moveTween = transform.DOMove(TransformPositionAtTile(targetTile), WALK_SPEED * dist).SetEase(Ease.Linear);

		yield return moveTween.WaitForCompletion();

		PerformMove(targetTile);
	}

	public IEnumerator KnockbackAnim(BattleTile targetTile) {
		if( targetTile.gridPos.y > gridPos.y ) {
			SortingOrder += 50;
		} else if( targetTile.gridPos.y < gridPos.y ) {
			SortingOrder -= 50;
		}

		float dist = Coord.EuclidDistance(gridPos, targetTile.gridPos);
		// A distance of 2 takes 0.2 s, easing out sharply so the hit feels abrupt.
		Tweener moveTween = transform.DOMove(TransformPositionAtTile(targetTile), dist * KNOCKBACK_SPEED).SetEase(Ease.OutQuart);

		yield return moveTween.WaitForCompletion();

		PerformMove(targetTile);
	}

	protected IEnumerator BarrelBreakRoutine() {
		// The sound plays WALK_SPEED before the break effect spawns, so the effect appears
		// barrelImmuneFXDelay seconds after the start.
		yield return new WaitForSeconds(entityEffects.barrelImmuneFXDelay - WALK_SPEED);
		GM.S.PlayEffectOnce(entityEffects.barrelBreakSound, 1);

		yield return new WaitForSeconds(WALK_SPEED);
		GameObject breakFX = Instantiate(BattleManager.I.barrelBreakPrefab);
		breakFX.transform.position = transform.position + entityEffects.barrelImmuneFXOffset;
		breakFX.renderer.sortingOrder = BattleTileUtils.CalcSortingOrder(gridPos, BattleTileUtils.SortingOrderLayer.HitEffect);
	}

	/// <summary>
	/// Requires a skeleton, since entitySkeleton is used without a null check.
	/// </summary>
	public virtual IEnumerator StartWalk() {
		isWalking = true;

		if( _walkStartAnim != null ) {
			entitySkeleton.state.SetAnimation(0, _walkStartAnim, false);
			entitySkeleton.state.AddAnimation(0, _walkCycleAnim, true, 0f);

			// Waits only for the start clip; the cycle is already queued to follow it.
			yield return new WaitForSeconds(_walkStartAnim.Duration);
		} else {
			entitySkeleton.state.SetAnimation(0, _walkCycleAnim, true);
		}

		entitySkeleton.state.TimeScale = 1.5f;

		// ClearOutline resets _outlined, so it is set back to true and EndWalk knows to restore
		// the outline.
		if( _outlined ) { ClearOutline(); _outlined = true; }
	}

	public virtual IEnumerator EndWalk(bool interrupted) {
		isWalking = false;

		if( _outlined ) {
			SetOutline();
		}
		// Facing is reset to unflipped at the end of every walk.
		flipX = false;
		entitySkeleton.state.TimeScale = 1f;

		// A dead or interrupted walk skips the end clip, so a death animation is not overridden.
		if( isDead || interrupted ) {
			yield break;
		}

		if( _walkEndAnim != null ) {
			entitySkeleton.state.SetAnimation(0, _walkEndAnim, false);
			entitySkeleton.state.AddAnimation(0, "idle", true, 0f);

			yield return new WaitForSeconds(_walkEndAnim.Duration);
		} else {
			entitySkeleton.state.SetAnimation(0, "idle", true);
		}
	}

	public void SetOutline(bool instant = false) {
		// The fade tween runs from visible to alpha 0, so playing it backwards fades in and
		// position 0 is fully visible.
		_outlined = true;
		if( instant ) { _outlineFadeTween.fullPosition = 0; }
		else { _outlineFadeTween.PlayBackwards(); }
	}

	public void ClearOutline(bool instant = false) {
		_outlined = false;
		// Complete jumps straight to alpha 0.
		if( instant ) { _outlineFadeTween.Complete(); }
		else { _outlineFadeTween.PlayForward(); }
	}

	public virtual void ShowStatus(bool briefly) {
		if(briefly) {
			statusUI.ShowBriefly();
		} else {
			statusUI.Show();
		}
	}

	public virtual void HideStatus() {
		statusUI.Hide();
	}

	public virtual void AssignStatusUI(BattleEntityStatusUI ui) {
		statusUI = ui;
		statusUI.transform.SetParent(flipContainer, false);
		statusUI.transform.localPosition = BattleEntityStatusUI.statusUIcharOffset;
	}

	public virtual void AssignOutline(tk2dSprite[] outline) {
		_outlineSprites = outline;
		// Fades every outline sprite together, driven by the alpha of the first sprite.
		_outlineFadeTween = DOTween.ToAlpha(() => _outlineSprites[0].color, (value) => {
			for (int i = 0; i < _outlineSprites.Length; i++)
				_outlineSprites[i].color = value;
			}, 0, KNOCKBACK_SPEED).
			SetAutoKill(false);
		_outlineFadeTween.Complete();
		// Leaves the outline hidden and paused; this must run before SetOutline or ClearOutline.
		_outlineFadeTween.Pause();
	}
}
