/*
 * Runs one battle skill from start to end: it checks which tiles count as valid targets, computes
 * damage from the spec and a power value, and plays the use as a chain of coroutines. Use sets the
 * cooldown, rolls a crit once, plays sounds and the owner's animation, then starts DoHitAndEffect
 * for each affected tile. Each DoHitAndEffect shows effects, waits hitDelay, calls DoHit, then
 * runs post-hit specials. DoHit deals damage or healing, then dispatches to the special methods,
 * which apply status effects to entities or tiles. The per-use fields are reset inside Use or
 * DoHitAndEffect, so overlapping coroutines of one skill share them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class BattleSkill: MonoBehaviour {
	/// <summary>
	/// Scales the whole damage sum, not just the power part: with damage 4 and
	/// damagePowerMultiplier*power of 6, a crit gives 10*1.5 = 15.
	/// </summary>
	const float CRIT_MULTIPLIER = 1.5f;


	/// <summary>
	/// The int is the number of tiles Use counted as hits, read from hits[0] when the callback
	/// runs.
	/// </summary>
	public delegate void SkillUseCallback( BattleSkill skill, int hits );

	/// <summary>
	/// Optional; Use updates its cooldown display only when it is set.
	/// </summary>
	[HideInInspector]
	public BattleSkillUI ui;

	public BattleSkillSpec spec;


	[HideInInspector]
	public BattleEntity owner;

	[HideInInspector]
	public bool hidden;

	/// <summary>
	/// When set, CheckHit swaps the Character and Enemy target rules, so the skill hits the other
	/// side.
	/// </summary>
	[HideInInspector]
	public bool charmed;

	/// <summary>
	/// Set to spec.Cooldown by Use and lowered by TickDown, which stops at zero.
	/// </summary>
	[HideInInspector]
	public int cooldownLeft;


	/// <summary>
	/// Reset from SpecialIntEffectParam at each Use and lowered once per summon in DoHit, which
	/// caps how many summons one use can make across all its tiles.
	/// </summary>
	int _specialSummonCount;
	/// <summary>
	/// Reset to zero by every DoHitAndEffect and set by the Teleport special, so a coroutine waits
	/// for the teleport animation before its post-hit step; concurrent hit coroutines share the
	/// value.
	/// </summary>
	float _postHitDelay;

	/// <summary>
	/// Entities already damaged or healed in the current use; Use clears it, and DoHit skips the
	/// damage step for anyone listed, projectiles included.
	/// </summary>
	readonly List<BattleEntity> _alreadyHit = new List<BattleEntity>();



	/// <summary>
	/// Entity-type skills use the full CheckHit rules, Tile-type skills reject only obstacle tiles,
	/// and every other target type accepts any tile.
	/// </summary>
	public bool CheckTarget( BattleTile targetTile ) {
		if ( spec.targetType == BattleTargetType.Entity ) {
			return CheckHit( targetTile );
		}
		else if ( spec.targetType == BattleTargetType.Tile ) {
			// An empty tile also passes, because a null entity cast to BattleObstacle is null.
			return targetTile.currentEntity as BattleObstacle == null;
		}
		else {
			return true;
		}
	}


	/// <summary>
	/// Decides whether one tile counts as a hit for this skill. It is used both for choosing a
	/// target and for each tile of an area of effect.
	/// </summary>
	public bool CheckHit( BattleTile hitTile ) {
		// Heal specfic hack
		if ( spec.special == BattleSkillSpecial.Heal && spec.specialStringParam != string.Empty ) {
			// A Heal with a name in specialStringParam skips the target switch and accepts only an
			// entity with exactly that name.
			return hitTile.currentEntity != null && hitTile.currentEntity.entityName == spec.specialStringParam;
		}
		// Teleport specfic hack
		if ( spec.special == BattleSkillSpecial.Teleport && !BattleManager.I.IsTileWalkable( hitTile.gridPos ) ) {
				// Teleport rejects tiles that are not walkable, then still has to pass the target
				// switch below.
				return false;
		}
		switch ( spec.target ) {
			case BattleTarget.Empty:
				return hitTile.currentEntity == null;
			case BattleTarget.Character:
				// With charmed false this wants a BattleCharacter; when charmed it wants a
				// BattleEnemy instead.
				return charmed ? hitTile.currentEntity as BattleEnemy != null : hitTile.currentEntity as BattleCharacter != null;
			case BattleTarget.Enemy:
				return charmed ? hitTile.currentEntity as BattleCharacter != null : hitTile.currentEntity as BattleEnemy != null;
			case BattleTarget.Entity:
				// Rejects any entity that shares the owner's entitySpec, so entities of the
				// caster's own kind are excluded.
				if ( hitTile.currentEntity != null && owner.entitySpec == hitTile.currentEntity.entitySpec ) {
					return false;
				}
				else {
					// An empty tile fails here, since both casts of a null entity are null.
					return hitTile.currentEntity as BattleEnemy != null || hitTile.currentEntity as BattleCharacter != null;
				}
				
			case BattleTarget.Any:
				// Accepts empty tiles and any entity except obstacles.
				return hitTile.currentEntity as BattleObstacle == null;
			default:
				return false;
		}
	}


	/// <summary>
	/// Damage is damage plus damagePowerMultiplier*power, times 1.5 on a crit, rounded. For
	/// example, damage 2, multiplier 1.5, power 4 and a crit give (2+6)*1.5 = 12. A LureSteal skill
	/// deals nothing until it is upgraded.
	/// </summary>
	public static int GetDamage( BattleSkillSpec skillSpec, int power, bool crit ) {
		if ( skillSpec.upgradeType == BattleSkillUpgrade.LureSteal && !skillSpec.Upgraded ) {
			return 0;
		}
		if ( skillSpec.upgradeType == BattleSkillUpgrade.Power && skillSpec.Upgraded ) {
			// A Power upgrade raises the power before the multiplier applies: power 4 with
			// upgradeIntParam 2 counts as 6.
			power = power + skillSpec.upgradeIntParam;
		}
		if ( skillSpec.Helpful ) {
			// Helpful skills such as heals never get the crit bonus.
			crit = false;
		}
		return Mathf.RoundToInt( ( skillSpec.damage + skillSpec.damagePowerMultiplier*power ) * ( crit ? CRIT_MULTIPLIER: 1f ) );
	}


	/// <summary>
	/// Same formula as GetDamage, but with SpecialIntEffectParam as the base and no LureSteal or
	/// Helpful checks. For example, base 2, multiplier 1, power 2 and a crit give (2+2)*1.5 = 6.
	/// </summary>
	public static int GetSpecialDamage( BattleSkillSpec skillSpec, int power, bool crit ) {
		if ( skillSpec.upgradeType == BattleSkillUpgrade.Power && skillSpec.Upgraded ) {
			power = power + skillSpec.upgradeIntParam;
		}
		return Mathf.RoundToInt( ( skillSpec.SpecialIntEffectParam + skillSpec.damagePowerMultiplier*power ) * ( crit ? CRIT_MULTIPLIER: 1f ) );
	}


	/// <summary>
	/// Coroutine for a single use of the skill. It returns once hit coroutines are started and a
	/// short delay has passed, while those hits may still be running.
	/// </summary>
	public IEnumerator Use( BattleTile sourceTile, BattleTile targetTile, int power, SkillUseCallback callback = null ) {
		// The cooldown is set before anything waits, so it is already in place while the animation
		// plays.
		cooldownLeft = spec.Cooldown;
		
		_specialSummonCount = spec.SpecialIntEffectParam;


		if ( ui != null ) {
			ui.SetCooldown( cooldownLeft );
		}

		if ( targetTile.currentEntity != null ) {
			targetTile.currentEntity.ShowStatus( true );
		}
		// Roll crit
		bool crit = owner.RollCrit();
		
		// Clearing here lets each use damage each entity once again.
		_alreadyHit.Clear();

		// A one-element array shared with the animation-end delegate, which reads hits[0] later,
		// after the hit loop below has counted.
		int[] hits = new int[1];

		GM.S.PlayEffectOnce( spec.useSound, 1f );
		GM.S.PlayVOOnce( spec.useVOSounds, 1f );


		if ( spec.special == BattleSkillSpecial.RedbeardFrenzy ) {
			// Frenzy plays no animation; it puts a status on the owner and waits animationDelay.
			owner.status.Apply( BattleEntityStatus.Effect.RedbeardFrenzy, new StatusEffectParams( Level.Entity.Type.None, spec.SpecialIntDurationParam ) );
			yield return new WaitForSeconds( spec.animationDelay );
		}
		else if ( spec.special == BattleSkillSpecial.RedbeardVanish ) {
			// Vector3.back places the effect in front of the tile, and the sorting order is
			// computed from the source tile's grid position.
			GameObject effectGO = GameObject.Instantiate( spec.specialStatusEffect, sourceTile.transform.position + Vector3.back, Quaternion.identity );
			effectGO.renderer.sortingOrder = BattleTileUtils.CalcSortingOrder( sourceTile.gridPos, BattleTileUtils.SortingOrderLayer.HitEffect );
			
			yield return new WaitForSeconds( 0.2f );
		}
		else if ( !string.IsNullOrEmpty( spec.animationName ) ) {
			// The position used for facing; a LocalDir skill faces its first hit coordinate
			// instead of the clicked tile.
			Coord targetPos = targetTile.gridPos;
			if ( spec.targetType == BattleTargetType.LocalDir ) {
				targetPos = spec.GetHits( sourceTile.gridPos, targetTile.gridPos )[0];
			}
			if ( sourceTile.gridPos.x != targetPos.x ) {
				bool flip = sourceTile.gridPos.x > targetPos.x;
				// Characters face left when the target is to their left; other entity types use
				// the opposite flip value.
				flip = ( owner.entityType == Level.Entity.Type.Character ? flip: !flip );
				owner.flipX = flip;
			}

			// The callback moves into the animation-end delegate, which resets flipX and reports
			// hits[0], so the callback runs only once, when the animation ends.
			SkillUseCallback animCallback = callback;
			owner.PlayAnimation( spec.animationName, false, delegate( Spine.AnimationState state, int index ) {
				owner.flipX = false;

				if ( animCallback != null ) {
					animCallback( this, hits[0] );
				}
			} );
			callback = null;		// handle this in animation end callback instead of below

			yield return new WaitForSeconds( spec.animationDelay );
		}


		// Flash and star are skipped when the hit effect type is Animation.
		if ( spec.hitEffectType != BattleHitEffectType.Animation ) {
			if ( spec.hitEffectAnimationParam == "flash" ) {
				BattleManager.I.battleUI.Flash();
			}
			else if ( spec.hitEffectAnimationParam == "star" ) {
				// The star direction defaults to left and stays left when source and target are
				// the same tile.
				Vector3 dir = Vector3.left;
				if ( targetTile.gridPos.x < sourceTile.gridPos.x ) {
					dir = Vector3.left;
				}
				else if ( targetTile.gridPos.x > sourceTile.gridPos.x ) {
					dir = Vector3.right;
				}
				else if ( targetTile.gridPos.y < sourceTile.gridPos.y ) {
					dir = Vector3.up;
				}
				else if ( targetTile.gridPos.y > sourceTile.gridPos.y ) {
					dir = Vector3.down;
				}
				owner.SendMessage( "ThrowStar", dir );
			}
		}


		// Every tile in the area of effect gets DoHitAndEffect, even tiles that fail CheckHit;
		// those get hit=false, so only effects play and hits does not count them.
		if ( spec.IsAoE ) {
			List<Coord> hitList = spec.GetHits( sourceTile.gridPos, targetTile.gridPos );
			foreach( Coord pos in hitList ) {
				BattleTile hitTile = BattleManager.I.GetTile( pos );
				bool hit = false;
				if ( CheckHit( hitTile ) ) {
					hits[0]++;
					hit = true;
				}

				// targetTile becomes the reference for DoHitAndEffect's stagger. Simultaneous uses
				// the hit tile itself, so there is no delay. LeftToRight uses column 0 of that
				// row, so x=3 waits 0.1*(3-1) = 0.2s. RightToLeft uses column 7. Centered keeps
				// the original target tile.
				switch ( spec.aoeType ) {
					case BattleSkillAoEType.Simultaneous:
						targetTile = hitTile;
						break;
					case BattleSkillAoEType.LeftToRight:
						Coord ltrTargetPos = new Coord( 0, hitTile.gridPos.y );
						targetTile = BattleManager.I.GetTile( ltrTargetPos );
						break;
					case BattleSkillAoEType.RightToLeft:
						Coord rtlTargetPos = new Coord( 7, hitTile.gridPos.y );
						targetTile = BattleManager.I.GetTile( rtlTargetPos );
						break;
					case BattleSkillAoEType.Centered:
						// nothing to do
						break;
				}

				StartCoroutine( DoHitAndEffect( sourceTile, targetTile, hitTile, power, hit, crit ) );
			}
		}
		else {
			// A single-target hit that needs an entity moves to the tile at the entity's own
			// gridPos when it differs from the chosen tile; this reads currentEntity, so such a
			// target tile must hold one.
			if ( spec.target != BattleTarget.Empty && spec.target != BattleTarget.Any && targetTile.gridPos != targetTile.currentEntity.gridPos ) {
				targetTile = BattleManager.I.GetTile( targetTile.currentEntity.gridPos );
			}
			hits[0]++;
			// A single target always counts one hit and is passed hit=true without calling
			// CheckHit.
			StartCoroutine( DoHitAndEffect( sourceTile, targetTile, targetTile, power, true, crit ) );
		}
		
		// return a bit earlier in case of special hit actions
		yield return new WaitForSeconds( Mathf.Max( spec.hitDelay+0.1f, 0.5f) );


		// Still set only when no animation took over the callback above.
		if ( callback != null ) {
			callback( this, hits[0] );
		}
	}


	/// <summary>
	/// Runs one tile's share of a use: the stagger, effects shown before the hit, the damage, then
	/// specials that follow the hit.
	/// </summary>
	IEnumerator DoHitAndEffect( BattleTile sourceTile, BattleTile targetTile, BattleTile hitTile, int power, bool hit, bool crit ) {
		// Stagger enemy hits
		if ( hitTile != targetTile ) {
			// Only the x distance counts, and the first step has no delay: distance 1 waits 0s and
			// distance 3 waits 0.2s.
			int distance = Math.Abs( hitTile.gridPos.x - targetTile.gridPos.x );
			if ( distance > 0 ) {
				yield return new WaitForSeconds( 0.1f * (distance-1) );
			}
		}

		float hitDelay = spec.hitDelay;
		// Reset before the hit so only a Teleport special in this hit's DoHit can lengthen the
		// wait below.
		_postHitDelay = 0f;

		// show any effect on target before hit is actually given
		if ( spec.hitEffectType == BattleHitEffectType.None || ( spec.hitEffectType == BattleHitEffectType.PrefabOnEntity && !hit ) ) {
			// skip
		}
		else {
			// PrefabOnSrcTile shows only on the source tile, PrefabOnSrcAndHitTile on both tiles,
			// and every other type on the hit tile.
			if ( spec.hitEffectType != BattleHitEffectType.PrefabOnSrcTile ) {
				DoEffect( sourceTile, hitTile );
			}
			if ( spec.hitEffectType == BattleHitEffectType.PrefabOnSrcAndHitTile || spec.hitEffectType == BattleHitEffectType.PrefabOnSrcTile ) {
				DoEffect( sourceTile, sourceTile );
			}
		}

		yield return new WaitForSeconds( hitDelay );

		// note: "hit" could become stale while using this coroutine; watch out
		if ( hit ) {
			DoHit( sourceTile, hitTile, power, crit );
		}

		// Read after DoHit, so a teleport animation delay set there is waited out here.
		yield return new WaitForSeconds( _postHitDelay );



		// These specials run after the hit whether or not it landed. Split runs here only. Frenzy
		// runs here on a miss, while a landed hit already applied it in DoHit.
		switch ( spec.special ) {
			case BattleSkillSpecial.Split:
				StartCoroutine( DoSplitSpecial( hitTile, power, crit ) );
				break;
				
			case BattleSkillSpecial.RedbeardFrenzy:
				if ( !hit ) {
					DoSpecialRedbeardFrenzy( sourceTile, hitTile, power, crit );
				}
				break;
		}		
	}


	/// <summary>
	/// Starts four projectiles, one in each direction from the hit tile, at half power rounded down
	/// (power 5 becomes 2), and never as crits.
	/// </summary>
	IEnumerator DoSplitSpecial( BattleTile hitTile, int power, bool crit ) {
		Coord direction;
		
		direction.x = 1;
		direction.y = 0;
		StartCoroutine( DoProjectile( hitTile, direction, power/2, false ) );

		direction.x = -1;
		direction.y = 0;
		StartCoroutine( DoProjectile( hitTile, direction, power/2, false ) );

		direction.x = 0;
		direction.y = 1;
		StartCoroutine( DoProjectile( hitTile, direction, power/2, false ) );

		direction.x = 0;
		direction.y = -1;
		StartCoroutine( DoProjectile( hitTile, direction, power/2, false ) );

		yield break;
	}


	/// <summary>
	/// Moves one tile every 0.06s until it leaves the board, hitting every tile on the way that
	/// passes CheckHit rather than stopping at the first one.
	/// </summary>
	IEnumerator DoProjectile( BattleTile sourceTile, Coord direction, int power, bool crit ) {
		Coord targetPos = sourceTile.gridPos + direction;

		while ( BattleTileUtils.IsValidPos( targetPos ) ) {

			yield return new WaitForSeconds( 0.06f );

			BattleTile hitTile = BattleManager.I.GetTile( targetPos );
			if ( CheckHit( hitTile ) ) {
				// Projectile hits show specialStatusEffect on the entity instead of the spec's
				// usual hit prefab.
				DoEffect( sourceTile, hitTile, BattleHitEffectType.PrefabOnEntity, spec.specialStatusEffect );

				DoHit( sourceTile, hitTile, power, crit );
			}

			targetPos += direction;
		}
	}


	/// <summary>
	/// Applies one landed hit: sounds, damage or healing, then this skill's special effect.
	/// </summary>
	void DoHit( BattleTile sourceTile, BattleTile hitTile, int power, bool crit ) {
		GM.S.PlayEffectOnce( spec.hitSound, 1f );
		if ( crit ) {
			GM.S.PlayVOOnce( spec.critVOSounds, 1f );
		}

		// skip damage if hit empty target
		if ( spec.target != BattleTarget.Empty && spec.target != BattleTarget.Any ) {
			// An entity already hit in this use keeps its special effects but takes no further
			// damage.
			if ( !_alreadyHit.Contains( hitTile.currentEntity ) ) {
				int dmg = GetDamage( spec, power, crit );
				if ( spec.special == BattleSkillSpecial.Heal ) {
					// Heal uses the GetDamage value as the amount healed.
					hitTile.currentEntity.Heal( Mathf.RoundToInt( dmg ) );
				}
				else if ( spec.special == BattleSkillSpecial.Shield ) {
					// no-op
				}
				else {
					// The last argument is true unless the hit effect is an Animation.
					hitTile.currentEntity.Damage( Mathf.RoundToInt( dmg ), crit, false, spec.hitEffectType != BattleHitEffectType.Animation );
				}
				_alreadyHit.Add( hitTile.currentEntity );
			}

			// hit killed the entity, so don't process further special behaviours
			if ( hitTile.currentEntity == null || hitTile.currentEntity.isDead ) {
				// RedbeardFrenzy still places its tile effect even when the target died.
				if ( spec.special != BattleSkillSpecial.RedbeardFrenzy ) {
					return;
				}
			}
		}

		// process special effects
		switch ( spec.special ) {
			case BattleSkillSpecial.Knockback:
				DoSpecialKnockback( sourceTile, hitTile );
				break;
				
			case BattleSkillSpecial.Stun:
				DoSpecialStun( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.Poison:
				DoSpecialPoison( sourceTile, hitTile, power, crit );
				break;

			case BattleSkillSpecial.Shield:
				DoSpecialShield( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.DamageTrap:
				DoSpecialDamageTrap( sourceTile, hitTile, power, crit );
				break;

			case BattleSkillSpecial.StuckTrap:
				DoSpecialStuckTrap( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.Summon:
				// Each use summons at most SpecialIntEffectParam times, even across many tiles.
				if ( _specialSummonCount > 0 ) {
					DoSpecialSummon( hitTile );
					_specialSummonCount--;
				}
				break;

			case BattleSkillSpecial.Lure:
				DoSpecialLure( sourceTile, hitTile, power, crit );
				break;

			case BattleSkillSpecial.Charm:
				DoSpecialCharm( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.Teleport:
				DoSpecialTeleport( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.BillyBonesVanish:
				DoSpecialBillyBonesVanish( sourceTile, hitTile );
				break;

			case BattleSkillSpecial.RedbeardFrenzy:
				DoSpecialRedbeardFrenzy( sourceTile, hitTile, power, crit );
				break;
		}
	}


	/// <summary>
	/// Pushes the hit entity away from the source unless it is immune or the knockback upgrade is
	/// still locked.
	/// </summary>
	void DoSpecialKnockback( BattleTile sourceTile, BattleTile hitTile ) {
		if ( hitTile.currentEntity == null || hitTile.currentEntity.status.Has( BattleEntityStatus.Effect.KnockbackImmune ) ) {
			return;
		}

		if ( spec.upgradeType == BattleSkillUpgrade.KnockbackEnable && !spec.Upgraded ) {
			return;
		}

		int dx = hitTile.gridPos.x - sourceTile.gridPos.x;
		int dy = hitTile.gridPos.y - sourceTile.gridPos.y;
		// zero out the axis that doesn't match the other
		while ( Math.Abs(dx) > 1 || Math.Abs(dy) > 1 ) {
			if ( dx != 0 ) {
				if ( dx > 0 ) {
					dx--;
				}
				else {
					dx++;
				}
			}
			if ( dy != 0 ) {
				if ( dy > 0 ) {
					dy--;
				}
				else {
					dy++;
				}
			}
		}

		Coord targetPos = hitTile.currentEntity.gridPos;
		int travelCount = 0;
		int maxTravel = Math.Abs( spec.SpecialIntEffectParam );

		// A positive SpecialIntEffectParam pushes along that fixed unit direction for up to that
		// many tiles, stopping at the first invalid or unwalkable tile.
		if ( spec.SpecialIntEffectParam > 0 ) {
			Coord dir = new Coord( dx, dy );
			while ( travelCount < maxTravel ) {
				if ( BattleTileUtils.IsValidPos( targetPos + dir ) && BattleManager.I.IsTileWalkable( targetPos + dir ) ) {
					targetPos += dir;
					travelCount++;
				}
				else {
					break;
				}
			}
		}
		else {
			// A negative value re-aims each step along the axis where the entity is farther from
			// the source; a tie moves along y. For example, source (2,2) and target (5,3) give
			// relativePos (-3,-1), so the entity steps to (6,3).
			Coord sourcePos = sourceTile.gridPos;
			while ( travelCount < maxTravel ) {
				Coord relativePos = sourcePos - targetPos;

				// push away from the direction offset already has 
				Coord nextCandidate = targetPos;
				if ( Mathf.Abs( relativePos.x ) > Mathf.Abs( relativePos.y ) ) {
					nextCandidate.x = nextCandidate.x + (relativePos.x > 0 ? -1 : 1);
				}
				else {
					nextCandidate.y = nextCandidate.y + (relativePos.y > 0 ? -1 : 1);
				}

				if ( BattleTileUtils.IsValidPos( nextCandidate ) && BattleManager.I.IsTileWalkable( nextCandidate ) ) {
					targetPos = nextCandidate;
					travelCount++;
				}
				else {
					break;
				}
			}
		}
		// Called even when no step succeeded, in which case the target position is the entity's
		// current position.
		BattleManager.I.MoveEntity( hitTile.currentEntity, targetPos, BattleManager.MoveType.Knockback );
	}


	void DoSpecialStun( BattleTile sourceTile, BattleTile stunTile ) {
		if ( stunTile.currentEntity == null ) {
			return;
		}

		// A positive parameter is a percent chance: Random.Range(1,100) returns 1 to 99, so a
		// value of 30 stuns on rolls 1 to 30. A zero or negative value always stuns.
		if ( spec.SpecialIntEffectParam > 0 && UnityEngine.Random.Range( 1,100 ) > spec.SpecialIntEffectParam ) {
			return;
		}

		StatusEffectParams effectParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		effectParams.effectExpiredSound = spec.specialExpireSound;
		stunTile.currentEntity.status.Apply( BattleEntityStatus.Effect.Stun, effectParams );
	}


	void DoSpecialPoison( BattleTile sourceTile, BattleTile poisonTile, int power, bool crit ) {
		if ( poisonTile.currentEntity == null ) {
			return;
		}

		if ( spec.upgradeType == BattleSkillUpgrade.PoisonEnable && !spec.Upgraded ) {
			return;
		}

		StatusEffectParams effectParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		// Power is divided by the duration before the special formula runs: power 6 over 3 turns
		// is computed as power 2, never as a crit.
		effectParams.intParam = GetSpecialDamage( spec, power/spec.SpecialIntDurationParam, false );
		effectParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		effectParams.effectExpiredSound = spec.specialExpireSound;
		poisonTile.currentEntity.status.Apply( BattleEntityStatus.Effect.Poison, effectParams );
	}


	void DoSpecialShield( BattleTile sourceTile, BattleTile shieldTile ) {
		StatusEffectParams effectParams = new StatusEffectParams( Level.Entity.Type.None, spec.SpecialIntDurationParam );
		// The shield strength is SpecialIntEffectParam, with no power scaling.
		effectParams.intParam = spec.SpecialIntEffectParam;
		effectParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		effectParams.effectExpiredSound = spec.specialExpireSound;
		shieldTile.currentEntity.status.Apply( BattleEntityStatus.Effect.Shield, effectParams );
	}


	void DoSpecialDamageTrap( BattleTile sourceTile, BattleTile trapTile, int power, bool crit ) {
		StatusEffectParams tileEffectParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		// Unlike poison, trap damage uses the full power and can crit.
		tileEffectParams.intParam = GetSpecialDamage( spec,  power, crit );
		tileEffectParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		tileEffectParams.effectExpiredSound = spec.specialExpireSound;
		trapTile.status.Apply( BattleTileStatus.Effect.DamageTrap, tileEffectParams );
	}


	void DoSpecialStuckTrap( BattleTile sourceTile, BattleTile trapTile ) {
		StatusEffectParams tileEffectParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		tileEffectParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		tileEffectParams.effectExpiredSound = spec.specialExpireSound;
		trapTile.status.Apply( BattleTileStatus.Effect.StuckTrap, tileEffectParams );
	}

	void DoSpecialSummon( BattleTile summonTile ) {
		// specialStringParam holds a comma-separated list of entity names, and one is picked at
		// random.
		List<string> entityNames = new List<string>( spec.specialStringParam.Split( ',' ) );
		BattleManager.I.SpawnEntity( ClassUtils.PickRandom( entityNames ), summonTile );
	}


	void DoSpecialLure( BattleTile sourceTile, BattleTile lureTile, int power, bool crit ) {
		// Lures the nearest enemy that is not immune to charm toward the lure tile. The tile
		// status still records the enemy even when none is found.
		BattleEnemy enemy = BattleManager.I.FindNearestEnemy( lureTile.gridPos, delegate(BattleEntity entity) {
			return !entity.status.Has( BattleEntityStatus.Effect.CharmImmune );
		} );
		if ( enemy != null ) {
			enemy.ApplyLure( sourceTile.currentEntity, lureTile, spec.SpecialIntDurationParam );
		}

		StatusEffectParams lureParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		lureParams.entityParam = enemy;
		lureParams.effectExpiredSound = spec.specialExpireSound;
		// upgrade helpers
		if ( spec.upgradeType == BattleSkillUpgrade.LureSteal && spec.Upgraded ) {
			lureParams.intParam = GetSpecialDamage( spec, power, crit );
			lureParams.stringParam = owner.entityName;
		}
		else {
			lureParams.intParam = 0;
			lureParams.stringParam = string.Empty;
		}
		lureParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		lureTile.status.Apply( BattleTileStatus.Effect.Lure, lureParams );
	}


	void DoSpecialCharm( BattleTile sourceTile, BattleTile charmTile ) {
		StatusEffectParams effectParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );
		effectParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		effectParams.effectExpiredSound = spec.specialExpireSound;
		charmTile.currentEntity.status.Apply( BattleEntityStatus.Effect.Charm, effectParams );
	}


	void DoSpecialTeleport( BattleTile sourceTile, BattleTile teleportTile ) {
		// CheckHit already required the destination to be walkable.
		BattleManager.I.MoveEntity( sourceTile.currentEntity, teleportTile, BattleManager.MoveType.Instant );

		if ( spec.upgradeType == BattleSkillUpgrade.TeleportDecoy && spec.Upgraded ) {
			// The decoy spawns on the tile the caster just left. The next lines read
			// sourceTile.currentEntity, so they give DeathTimer to whatever stands there after the
			// spawn.
			BattleManager.I.SpawnEntity( spec.specialStringParam, sourceTile );
			StatusEffectParams decoyParams = new StatusEffectParams( Level.Entity.Type.None, spec.SpecialIntDurationParam );
			decoyParams.effectExpiredSound = spec.specialExpireSound;
			sourceTile.currentEntity.status.Apply( BattleEntityStatus.Effect.DeathTimer, decoyParams );
		}

		if ( spec.hitEffectType == BattleHitEffectType.Animation ) {
			owner.PlayAnimation( spec.hitEffectAnimationParam, false );
			// Makes this hit's DoHitAndEffect wait for the animation before its post-hit step.
			_postHitDelay = spec.animationDelay;
		}
	}


	void DoSpecialBillyBonesVanish( BattleTile sourceTile, BattleTile reappearTile ) {
		BattleEntity billyBones = sourceTile.currentEntity;

		GameObject effectGO = GameObject.Instantiate( spec.hitEffectPrefabParam );
		// The reappear marker starts inactive; the BillyBonesReappear tile status holds it
		// together with the entity.
		effectGO.SetActive( false );
		reappearTile.status.Apply( BattleTileStatus.Effect.BillyBonesReappear, new StatusEffectParams( billyBones.entityType, spec.SpecialIntDurationParam ) { entityParam = billyBones, effectMarker = effectGO } );


		// temp place ourself offgrid
		billyBones.transform.position = Vector3.right * BattleTile.TILE_WIDTH * 20f;
		billyBones.status.Apply( BattleEntityStatus.Effect.Paused, new StatusEffectParams( Level.Entity.Type.None ) );
		// The entity is moved twenty tile widths to the right, paused and removed from the grid,
		// while gridPos already points at the reappear tile.
		BattleManager.I.RemoveEntity( billyBones, true );

		billyBones.gridPos = reappearTile.gridPos;

		// The tile left behind gets a MrSpooks effect lasting 3 turns, its damage based on the
		// game's enemy bonus power rather than the skill's power.
		StatusEffectParams spookParams = new StatusEffectParams( billyBones.entityType, 3 );
		spookParams.intParam = GetSpecialDamage( spec, GM.SG.EnemyBonusPower, false );
		spookParams.effectMarker = GameObject.Instantiate( spec.specialStatusEffect );
		spookParams.effectExpiredSound = spec.specialExpireSound;
		sourceTile.status.Apply( BattleTileStatus.Effect.MrSpooks, spookParams );
	}


	void DoSpecialRedbeardFrenzy( BattleTile sourceTile, BattleTile hitTile, int power, bool crit ) {
		StatusEffectParams chargeParams = new StatusEffectParams( sourceTile.currentEntity.entityType, spec.SpecialIntDurationParam );

		chargeParams.intParam = GetSpecialDamage( spec, power, crit );
		chargeParams.coordParam = sourceTile.gridPos;
		chargeParams.effectExpiredSound = spec.specialExpireSound;
		// Marks the hit tile with the charge damage and the source coordinate.
		hitTile.status.Apply( BattleTileStatus.Effect.RedbeardFrenzyUnwalkable, chargeParams );
	}


	void DoEffect( BattleTile sourceTile, BattleTile hitTile ) {
		DoEffect( sourceTile, hitTile, spec.hitEffectType, spec.hitEffectPrefabParam );
	}


	/// <summary>
	/// Every prefab type places the prefab at the hit tile, in front of it along Vector3.back. A
	/// null prefab shows nothing.
	/// </summary>
	void DoEffect( BattleTile sourceTile, BattleTile hitTile, BattleHitEffectType effectType, GameObject effectPrefab ) {
		switch ( effectType ) {
			case BattleHitEffectType.PrefabOnTile:
			case BattleHitEffectType.PrefabOnEntity:
			case BattleHitEffectType.PrefabOnSrcAndHitTile:
			case BattleHitEffectType.PrefabProjectile:
			case BattleHitEffectType.PrefabOnSrcTile:
				if ( effectPrefab != null ) {
					GameObject newEffectGO = GameObject.Instantiate( effectPrefab, hitTile.transform.position + Vector3.back, Quaternion.identity );

					BattleHitEffect effect = newEffectGO.GetComponent<BattleHitEffect>();
					int sortingOrder = BattleTileUtils.CalcSortingOrder( hitTile.gridPos, BattleTileUtils.SortingOrderLayer.HitEffect );
					if ( effect != null ) {
						// A BattleHitEffect component receives the sorting order and the owner's
						// facing; without the component, the renderer's sortingOrder is set
						// directly.
						effect.SortingOrder = sortingOrder;
						effect.FlipX = owner.flipX;
						if ( effectType == BattleHitEffectType.PrefabProjectile ) {
							// Projectiles fly from the source to the hit tile over hitDelay, so
							// they arrive as DoHitAndEffect deals the hit.
							effect.ProjectileLaunch( sourceTile, hitTile, spec.hitDelay );
						}
					}
					else {
						newEffectGO.renderer.sortingOrder = sortingOrder;
					}
				}
				break;

			case BattleHitEffectType.Animation:
				// Plays the hit animation on the struck entity, turned toward the source, unless
				// the skill targets empty tiles or no animation name is set.
				if ( effectType == BattleHitEffectType.Animation && !string.IsNullOrEmpty( spec.hitEffectAnimationParam ) && spec.target != BattleTarget.Empty ) {
					if ( sourceTile.gridPos.x != hitTile.gridPos.x ) {
						hitTile.currentEntity.flipX = sourceTile.gridPos.x > hitTile.gridPos.x;
					}

					hitTile.currentEntity.PlayAnimation( spec.hitEffectAnimationParam, false );
				}
				break;
		}
	}


	/*
	 *  Cooldown inspection and management 
	 */


	public void TickDown() {
		// Stopping at zero means extra calls never push the cooldown below zero.
		if ( cooldownLeft > 0 ) {
			cooldownLeft--;
		}
	}

}
