/*
 * Models one cell of the battle board. It shows move and attack highlights on an overlay sprite,
 * records which entity stands on it, and owns a BattleTileStatus holding timed tile effects.
 * BattleTileStatus.Apply, Clear and TickDownEffect call back into StatusEffectChanged, which
 * places or removes effect markers and, for some effects, edits the Level grid or moves the
 * occupant. Entering the tile, or applying a non-objective effect while it is occupied, runs
 * OnEntityVisitedStatusEffect, which fires lures, traps and other one-shot effects on that entity.
 * EndTurn ticks the effects down once per turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class BattleTile : MonoBehaviour
{
	public const float TILE_WIDTH = 2.22f;
	public const float TILE_HEIGHT = 2.13f;

	public LayerMask tileLayerMask;
	public ParticleSystem objectiveMarkerPrefab;

	private ParticleSystem _objectiveMarker;
	private BattleTileStatus _status;
	public BattleTileStatus status { get { return _status; } }

	public tk2dSprite attackMoveSprite;

	[HideInInspector]
	public Coord gridPos = new Coord(-1, -1);
	[HideInInspector]
	public int moveCost = -1;
	[HideInInspector]
	public tk2dSprite tileSprite;
	[HideInInspector]
	public BattleEntity currentEntity;
	[HideInInspector]
	public List<Coord> movablePath;
	[HideInInspector]
	public bool targetable;

	private int _moveSprite;
	private int _attackSprite;

	private Tweener _attackMoveFadeTween;

	public void Awake()
	{
		_status = new BattleTileStatus(this);

		tileSprite = GetComponent<tk2dSprite>();

		_moveSprite = tileSprite.GetSpriteIdByName("grid_move");
		_attackSprite = tileSprite.GetSpriteIdByName("grid_attack");

		// A reusable alpha tween on the overlay, from its current alpha to 0 over 0.1 s. AutoKill
		// is off so it can be replayed both ways: PlayBackwards fades the overlay in and
		// PlayForward fades it out. Complete then Pause leave it hidden at the end state.
		_attackMoveFadeTween = DOTween.ToAlpha(() => attackMoveSprite.color, value => attackMoveSprite.color = value, 0f, 0.1f).SetAutoKill(false);
		_attackMoveFadeTween.Complete();
		_attackMoveFadeTween.Pause();
	}

	public void SetMovable(List<Coord> path, bool freeMove = false)
	{
		// Only empty tiles become movable; an occupied tile keeps its previous highlight and
		// moveCost.
		if (currentEntity == null)
		{
			attackMoveSprite.SetSprite(_moveSprite);
			_attackMoveFadeTween.PlayBackwards();
			movablePath = path;
			// A non-empty path gives 1, an empty one -1, and freeMove turns 1 into 0. Example: a
			// 3-step path with freeMove true gives 0. An empty path still stores a non-null
			// movablePath, so ClearMovable will still fade it out.
			moveCost = path.Count > 0 ? 1 : -1;
			if (freeMove && moveCost > 0)
				moveCost = 0;
		}
	}

	public void ClearMovable()
	{
		if (movablePath != null)
		{
			_attackMoveFadeTween.PlayForward();
			moveCost = -1;
			movablePath = null;
		}
	}

	public void SetTargetable()
	{
		attackMoveSprite.SetSprite(_attackSprite);
		_attackMoveFadeTween.PlayBackwards();
		targetable = true;
	}

	public void ClearTargetable()
	{
		_attackMoveFadeTween.PlayForward();
		targetable = false;
	}

	public void SetAttackMoveHighlight(bool aoe = false)
	{
		// For an AOE preview on a tile not already targetable, the attack sprite is set and the
		// tween is snapped to its start so the overlay is visible.
		if (aoe && !targetable)
		{
			attackMoveSprite.SetSprite(_attackSprite);
			_attackMoveFadeTween.fullPosition = 0f;
		}
		// Doubles the current alpha, and ClearAttackMoveHighlight halves it, so calls must come in
		// pairs. Example: 0.4 becomes 0.8 and returns to 0.4.
		attackMoveSprite.color = new Color(1f, 1f, 1f, attackMoveSprite.color.a * 2f);
	}

	public void ClearAttackMoveHighlight(bool aoe = false)
	{
		// Jumping the tween to its end sets alpha to 0, so the halving below leaves it hidden.
		if (aoe && !targetable)
			_attackMoveFadeTween.Complete();
		attackMoveSprite.color = new Color(1f, 1f, 1f, attackMoveSprite.color.a / 2f);
	}

	public void SetEntity(BattleEntity entity)
	{
		currentEntity = entity;
	}

	public void ClearEntity()
	{
		currentEntity = null;
	}

	public void SetObjective()
	{
		// Each call creates a new marker at the tile; CompleteObjective uses the most recent one
		// and needs this to have run first.
		_objectiveMarker = Instantiate(objectiveMarkerPrefab, transform.position, Quaternion.identity);
	}

	public void CompleteObjective()
	{
		// Bursts 50 green particles, then restores the start color so later emission uses the
		// original color.
		Color origColor = _objectiveMarker.startColor;
		_objectiveMarker.startColor = Color.green;
		_objectiveMarker.Emit(50);
		_objectiveMarker.startColor = origColor;
		_objectiveMarker.Play();
	}

	public void StatusEffectChanged(BattleTileStatus.Effect effect, StatusEffectParams effectParams, bool applied)
	{
		// IslandsVisited shows the objective marker instead of positioning an effect marker.
		if (effect == BattleTileStatus.Effect.IslandsVisited && applied)
		{
			SetObjective();
		}
		else if (applied)
		{
			if (effectParams.effectMarker != null)
			{
				effectParams.effectMarker.transform.position = transform.position;
				effectParams.effectMarker.transform.rotation = Quaternion.identity;

				BattleTileEffectMarker marker = effectParams.effectMarker.GetComponent<BattleTileEffectMarker>();

				// The Tile layer always yields sorting order 0, whatever the row.
				int sortingOrder = BattleTileUtils.CalcSortingOrder(gridPos, BattleTileUtils.SortingOrderLayer.Tile);
				if (marker != null)
					marker.SortingOrder = sortingOrder;
				else
					effectParams.effectMarker.renderer.sortingOrder = sortingOrder;
			}
		}
		else
		{
			// On removal the Billy Bones marker is shown at this tile as a hit effect, and its
			// reference is dropped so the block below does not destroy it.
			if (effect == BattleTileStatus.Effect.BillyBonesReappear)
			{
				effectParams.effectMarker.transform.position = transform.position;
				effectParams.effectMarker.transform.rotation = Quaternion.identity;
				effectParams.effectMarker.renderer.sortingOrder = BattleTileUtils.CalcSortingOrder(gridPos, BattleTileUtils.SortingOrderLayer.HitEffect);
				effectParams.effectMarker.SetActive(true);
				effectParams.effectMarker = null;
			}

			// Other markers are retired through the marker's Die when the component exists,
			// otherwise destroyed, and the reference is cleared.
			if (effectParams.effectMarker != null)
			{
				BattleTileEffectMarker marker = effectParams.effectMarker.GetComponent<BattleTileEffectMarker>();
				if (marker != null)
					marker.Die();
				else
					Destroy(effectParams.effectMarker);
				effectParams.effectMarker = null;
			}

			if (effectParams.effectExpiredSound != null)
			{
				GM.S.PlayEffectOnce(effectParams.effectExpiredSound);
			}
		}

		// Applying the effect to an empty tile adds an obstacle to the Level. A non-obstacle
		// occupant is first knocked to a free cell and the obstacle is added when that move
		// completes; an obstacle occupant leaves the tile as it is.
		if (effect == BattleTileStatus.Effect.RedbeardFrenzyUnwalkable)
		{
			if (applied)
			{
				Level Lvl = BattleManager.I.Lvl;

				if (currentEntity == null)
					Lvl.SetEntity(gridPos, new Level.Entity(Level.Entity.Type.Obstacle, "RedbeardFrenzy"));
				else if (currentEntity.entityType != Level.Entity.Type.Obstacle)
				{
					// When the source shares this tile's column, the search steps along x with y
					// offsets 0, -1, +1; otherwise it steps along y with x offsets.
					bool checkRow = effectParams.coordParam.x == gridPos.x;

					int[] rightAngleOffset = new int[] { 0, -1, 1 };

					bool foundPos = false;
					Coord pos = gridPos;

					// Distances 1 to 4 are tried, the positive side before the negative, and the
					// first valid walkable cell wins. Example at (3,2) with checkRow true: (4,2),
					// (4,1), (4,3), (2,2), (2,1), (2,3), then (5,2).
					for (int i = 1; i < 5 && !foundPos; i++)
					{
						for (int j = 0; j < rightAngleOffset.Length && !foundPos; j++)
						{
							Coord posOffset = (checkRow ? new Coord(i, rightAngleOffset[j]) : new Coord(rightAngleOffset[j], i));
							pos = gridPos + posOffset;
							if (BattleTileUtils.IsValidPos(pos) && Lvl.IsWalkable(pos, false))
								foundPos = true;
						}
						for (int j = 0; j < rightAngleOffset.Length && !foundPos; j++)
						{
							Coord posOffset = (checkRow ? new Coord(-i, rightAngleOffset[j]) : new Coord(rightAngleOffset[j], -i));
							pos = gridPos + posOffset;
							if (BattleTileUtils.IsValidPos(pos) && Lvl.IsWalkable(pos, false))
								foundPos = true;
						}
					}
					// Fallback scan over the whole board, x 0..7 and y 0..4. If nothing is
					// walkable, pos keeps the last tried value.
					if (!foundPos)
					{
						for (int j = 0; j < Level.WIDTH && !foundPos; j++)
						{
							for (int i = 0; i < Level.HEIGHT && !foundPos; i++)
							{
								pos = new Coord(j, i);
								if (BattleTileUtils.IsValidPos(pos) && Lvl.IsWalkable(pos, false))
									foundPos = true;
							}
						}
					}

					BattleManager.I.MoveEntity(currentEntity, pos, BattleManager.MoveType.Knockback, () => Lvl.SetEntity(gridPos, new Level.Entity(Level.Entity.Type.Obstacle, "RedbeardFrenzy")));
				}
			}
			else if (currentEntity == null || currentEntity.entityType != Level.Entity.Type.Obstacle)
			{
				BattleManager.I.Lvl.RemoveEntity(gridPos);
			}
		}

		// Applying an effect to an occupied tile fires visit effects immediately, except for the
		// objective marker.
		if (applied && currentEntity != null && effect != BattleTileStatus.Effect.IslandsVisited)
		{
			status.OnEntityVisitedStatusEffect(currentEntity);
		}
	}

	public void EntityVisited(BattleEntity entity)
	{
		status.OnEntityVisitedStatusEffect(entity);
	}

	public void EndTurn()
	{
		status.TickDown();
	}

}

public class BattleTileStatus
{
	public enum Effect
	{
		// Ordinary status
		Stun,
		Lure,
		DamageTrap,
		StuckTrap,
		
		// Island walk status
		IslandsVisited = 100,
		
		// Skeleton Island status
		CrabTrap = 110,
	
		// Big Fog Island
		BillyBonesReappear = 200,
		MrSpooks,
		RedbeardFrenzyUnwalkable,
	}

	/// <summary>
	/// At most one entry per effect. Expired or cleared entries stay with duration 0, and Has and
	/// Get treat them as absent.
	/// </summary>
	private readonly Dictionary<Effect, StatusEffectParams> _statusEffects = new Dictionary<Effect, StatusEffectParams>();
	private BattleTile _owner;

	public BattleTileStatus(BattleTile owner)
	{
		_owner = owner;
	}

	public void TickDown()
	{
		// Iterates a copy of the keys so the dictionary can change during callbacks without
		// breaking enumeration.
		foreach (var e in _statusEffects.Keys.ToList())
		{
			// BillyBonesReappear is not counted down here; it needs a direct TickDownEffect or
			// Clear.
			if (e != Effect.BillyBonesReappear)
				TickDownEffect(e);
		}
	}

	public void TickDownEffect(Effect e)
	{
		// The indexer throws if the effect was never applied.
		var effectParams = _statusEffects[e];

		if (effectParams.duration <= 0)
			return;

		OnEndTurnStatusEffect(e, effectParams, _owner);

		if (effectParams.IsPermanent == false)
		{
			// Permanent effects never count down. Others fire removal on reaching exactly 0:
			// duration 2 survives one tick and expires on the second.
			if (--_statusEffects[e].duration == 0)
			{
				_owner.StatusEffectChanged(e, effectParams, false);
				OnExpiredStatusEffect(e, effectParams, _owner);
			}
		}
	}

	public void Apply(Effect effect, StatusEffectParams newParams)
	{
		StatusEffectParams oldParams;
		// An existing entry, even an expired one, is replaced unless the new duration is shorter.
		// In that case the new marker is destroyed and the new params are dropped. Equal durations
		// replace.
		if (_statusEffects.TryGetValue(effect, out oldParams))
		{
			if (newParams.duration < oldParams.duration)
			{
				GameObject.Destroy(newParams.effectMarker);
				return;
			}
			else
				GameObject.Destroy(oldParams.effectMarker);
		}
		_statusEffects[effect] = newParams;
		_owner.StatusEffectChanged(effect, newParams, true);
	}

	public void Clear(Effect effect)
	{
		StatusEffectParams effectParams = Get(effect);
		if (effectParams != null)
		{
			// Zeroing the duration instead of removing the entry makes Has and Get report it gone.
			// Clearing an expired effect does nothing.
			effectParams.duration = 0;
			_owner.StatusEffectChanged(effect, effectParams, false);
		}
	}

	public bool Has(Effect effect)
	{
		StatusEffectParams effectParams;
		return _statusEffects.TryGetValue(effect, out effectParams) && effectParams.duration > 0;
	}

	public StatusEffectParams Get(Effect effect)
	{
		StatusEffectParams effectParams;
		return _statusEffects.TryGetValue(effect, out effectParams) && effectParams.duration > 0 ? effectParams : null;
	}

	private void OnEndTurnStatusEffect(Effect e, StatusEffectParams effectParams, BattleTile tile)
	{
	}

	private void OnExpiredStatusEffect(Effect e, StatusEffectParams effectParams, BattleTile tile)
	{
		// If the tile is occupied, the occupant moves instantly to the first empty cell among the
		// shuffled neighbours, staying put if none is empty. The paused entity is then placed here
		// and unpaused.
		if (e == Effect.BillyBonesReappear)
		{
			if (tile.currentEntity != null)
			{
				var nearbyTiles = BattleTileUtils.GetTilePatternDelegate(BattleTilePattern.SquareOne).Invoke(tile.gridPos);
				ClassUtils.Shuffle(nearbyTiles);
				foreach (var pos in nearbyTiles)
				{
					var newTile = BattleManager.I.GetTile(pos);
					if (newTile.currentEntity == null)
					{
						BattleManager.I.MoveEntity(tile.currentEntity, newTile, BattleManager.MoveType.Instant);
						break;
					}
				}
			}

			BattleManager.I.SetEntity(effectParams.entityParam, tile, true);
			effectParams.entityParam.status.Clear(BattleEntityStatus.Effect.Paused);
		}
	}

	/// <summary>
	/// Effects are checked in a fixed order. An active IslandsVisited restarts the islands and
	/// returns early, so CrabTrap and MrSpooks are not checked.
	/// </summary>
	public void OnEntityVisitedStatusEffect(BattleEntity currentEntity)
	{
		StatusEffectParams tempParams = Get(Effect.Lure);
		
		// The lure clears its source's Lure status and damages the visitor by intParam when that
		// is positive. It is then consumed.
		if (tempParams != null && tempParams.CheckAffected(currentEntity.entityType))
		{
			if (tempParams.entityParam != null)
			{
				tempParams.entityParam.status.Clear(BattleEntityStatus.Effect.Lure);
			}

			if (tempParams.intParam > 0)
				currentEntity.Damage(tempParams.intParam, false, false, true);
			if (tempParams.stringParam != string.Empty)
				BattleManager.I.HealEntity(tempParams.stringParam, tempParams.intParam);

			Clear(Effect.Lure);
		}

		tempParams = Get(Effect.DamageTrap);
		if (tempParams != null && tempParams.CheckAffected(currentEntity.entityType))
		{
			// A large entity gets DamageImmune for the Damage call, and it is cleared right after.
			// Only a non-large survivor plays the hit or forks animation.
			if (currentEntity.isLarge)
			{
				currentEntity.status.Apply(BattleEntityStatus.Effect.DamageImmune, new StatusEffectParams(Level.Entity.Type.None, 1));
			}

			currentEntity.Damage(tempParams.intParam, false, false, false);
			if (!currentEntity.isLarge)
			{
				if (!currentEntity.isDead)
				{
					if (currentEntity.damageTrapHitInsteadOfForks)
						currentEntity.PlayAnimation("hit", false);
					else
						currentEntity.PlayAnimation("forks", false);
				}
			}
			else
			{
				currentEntity.status.Clear(BattleEntityStatus.Effect.DamageImmune);
			}

			Clear(Effect.DamageTrap);
		}

		tempParams = Get(Effect.StuckTrap);
		if (tempParams != null)
		{
			// StuckTrap has no type check and is not consumed, so every visitor gets Stuck for the
			// trap's remaining duration.
			currentEntity.status.Apply(BattleEntityStatus.Effect.Stuck, new StatusEffectParams(tempParams.sourceType, tempParams.duration));
		}

		if (Has(Effect.IslandsVisited))
		{
			BattleManager.I.IslandsRestart();
			return;
		}

		tempParams = Get(Effect.CrabTrap);
		if (tempParams != null && currentEntity.entityName == "Enemy_Crab")
		{
			currentEntity.status.Apply(BattleEntityStatus.Effect.Stuck, new StatusEffectParams(tempParams.sourceType));
		}

		tempParams = Get(Effect.MrSpooks);
		// One character stepping here heals all characters by intParam, and the effect is
		// consumed.
		if (tempParams != null && currentEntity.entityType == Level.Entity.Type.Character)
		{
			BattleManager.I.HealAllCharacters(tempParams.intParam);
			Clear(Effect.MrSpooks);
		}
	}
	
}
