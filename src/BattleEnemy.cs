using DG.Tweening;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleEnemy : BattleEntity {

	public enum AIType {
		Melee,
		Ranged,
		Healer,
		Reckless,
		Special
	}

	public BattleEnemySpec enemySpec;

	private Color _origColor;


	public override Level.Entity.Type entityType { get { return Level.Entity.Type.Enemy; } }
	public override string entityName { get { return enemySpec.name; } }
	public override BattleEntitySpec entitySpec { get { return enemySpec; } }
	public List<BattleSkill> skills { get; private set; }
	public bool moved { get; set; }
	public bool skillUsed { get; set; }
	public BattleTile priorityMoveTarget { get; private set; }
	public int timesProcessed { get; set; }


	public override void Awake() {
		base.Awake();

		// A spec with its own effect collection replaces the shared defaults entirely; nothing is
		// merged from the defaults.
		entityEffects = enemySpec.overrideEffectCollection ?? BattleManager.I.defaultBattleEffects;

		health = enemySpec.ScaledHealth;
		damageTrapHitInsteadOfForks = enemySpec.critter;
		isLarge = enemySpec.IsLarge();

		skills = new List<BattleSkill>();
		foreach( BattleSkillSpec mSkillSpec in enemySpec.skills ) {
			BattleSkill mSkill = gameObject.AddComponent<BattleSkill>();
			mSkill.owner = this;
			mSkill.spec = mSkillSpec;
			skills.Add(mSkill);
			// Cooldown starts one turn short of full, so with a cooldown of 3 the skill is ready
			// after two end-of-turn ticks rather than three.
			mSkill.cooldownLeft = mSkill.spec.Cooldown - 1;
		}
		foreach( BattlePassiveSkillSpec mPassiveSkillSpec in enemySpec.passiveSkills ) {
			// Passive skills become status effects applied once at spawn, with a source type of
			// None.
			status.Apply(mPassiveSkillSpec.statusEffect, new StatusEffectParams(Level.Entity.Type.None));
		}

		// Set the original color so we can return to it after having set the color to red
		if( entitySprite != null ) {
			_origColor = entitySprite.color;
		}
	}

	public IEnumerator Start() {
		// Tentacles play their spawn animation when they appear
		if( enemySpec.name == "Boss_DougKraken_Tentacle" ) {
			PlayAnimation("spawn", false);
		}
		// Waits one frame so the status UI can be assigned before its damage text position is set
		// from the renderer bounds.
		yield return 0;

		// If the health digits floater UI has already been instantiated, set its position to spawn above the top of the enemy sprite
		UpdateStatusUIDamageTextPos();
	}

	protected override void UpdateStatusUIDamageTextPos() {
		// If the enemy has large size then start the damage/status UI higher than normal so it doesn't overlap the entity
		statusUI.damageTextStartPos = Vector3.up * renderer.bounds.size.y * (isLarge ? 1.05f : 0.55f);
	}

	public override void AssignStatusUI(BattleEntityStatusUI newStatusUI) {
		base.AssignStatusUI(newStatusUI);

		statusUI.IsEnemy = true;
		// Assign the enemy's health
		statusUI.SetHealth(health, enemySpec.ScaledHealth, false);
	}

	public override void AssignOutline(tk2dSprite[] outline) {
		base.AssignOutline(outline);
		SetOutline(false);
	}

	public override void PlayAnimation(string anim, bool loop, Spine.AnimationState.StartEndDelegate callback = null) {
		// Play the corresponding sound immediately for the sneeze/forks animation for the enemy's voice type
		if( anim == "sneeze" ) {
			// The sound arrays are indexed by voice type, so every voiceType value needs an entry
			// in both sneezeSounds and forksSounds.
			GM.S.PlayEffectOnce(entityEffects.sneezeSounds[(int)enemySpec.voiceType], 1);
		} else if( anim == "forks" ) {
			GM.S.PlayEffectOnce(entityEffects.forksSounds[(int)enemySpec.voiceType], 1);
		}

		base.PlayAnimation(anim, loop, callback);
	}

	public override List<Coord> FootprintAtPos(Coord startPos) {
		// A 1x1 enemy keeps the base single-tile footprint; larger sizes cover size.x by size.y
		// tiles counted from startPos.
		if( enemySpec.size == BattleEnemySpec.defaultSize ) {
			return base.FootprintAtPos(startPos);
		}

		List<Coord> footprint = new List<Coord>();
		for( int x = 0; x < enemySpec.size.x; x++ ) {
			for( int y = 0; y < enemySpec.size.y; y++ ) {
				footprint.Add(new Coord(startPos.x + x, startPos.y + y));
			}
		}
		return footprint;
	}

	protected override Vector3 TransformPositionAtTile(BattleTile tile) {
		if( enemySpec.IsLarge() ) {
			// Large enemies are placed at the average of their footprint tile positions; for
			// example a 2x2 enemy sits at the centre of its four tiles.
			Vector3 footprintPos = Vector3.zero;
			int numPositions = 0;
			foreach( Coord footprintCoord in FootprintAtPos(tile.gridPos) ) {
				// Each footprint coordinate must resolve to a tile, so a large enemy must never be
				// placed where its footprint runs off the grid.
				footprintPos += BattleManager.I.GetTile(footprintCoord).transform.position;
				numPositions++;
			}
			footprintPos /= numPositions;
			return footprintPos + BattleTileUtils.characterTileOffset;
		}
		return tile.transform.position + BattleTileUtils.characterTileOffset;
	}

	public override void Damage(int dmg, bool crit, bool poison = false, bool animate = true) {
		// A boss loses the Red Beard Frenzy status when it takes damage that is not poison
		if( enemySpec.boss && poison == false ) {
			status.Clear(BattleEntityStatus.Effect.RedbeardFrenzy);
		}

		// The raw amount is kept so a hit fully absorbed by a status, such as a shield, still
		// shows its number, while a hit that was zero to begin with shows nothing.
		int dmgBeforeStatus = dmg;

		// Check the incoming damage and change it based on certain statuses, like Helium Shield
		dmg = status.DamageAfterStatus(dmg);

		// Take damage after considering status process
		health -= dmg;

		// If health drops to less than 0, set it back to 0 for benefit of the health bar UI
		if( health < 0 ) {
			health = 0;
		}

		// Play the proper sound for whether the damage was poison or not
		if( poison ) {
			GM.S.PlayEffectOnce(entityEffects.poisonSound, 1);
		} else if( crit ) {
			GM.S.PlayEffectOnce(entityEffects.critSound, 1);
		}

		// Play the hit animation
		if( animate ) {
			PlayAnimation("hit", false);
		}

		UpdateStatusUIDamageTextPos();

		// Show the damage unless the incoming damage was zero
		if( dmgBeforeStatus != 0 ) {
			statusUI.Damage(dmg, crit, poison);
		}

		// Update the health bar UI
		statusUI.SetHealth(health, enemySpec.ScaledHealth, true);

		// Mark that this entity was just damaged
		justDamaged = true;

		// If this puts the target to 0 health or less, die
		if( health <= 0 ) {
			// Die runs every time health is 0 or less after a hit, so a second hit on a dead enemy
			// runs Die again.
			Die();
		}
	}

	public override void Heal(int healAmount) {
		// Check status to see if healing amount should be changed
		healAmount = status.HealAfterStatus(healAmount);

		// Save the health amount before healing
		int healthBefore = health;

		// Heal amount
		health += healAmount;

		// If health exceeds maximum enemy health amount then set it to the maximum health value
		if( health > enemySpec.ScaledHealth ) {
			health = enemySpec.ScaledHealth;
		}

		UpdateStatusUIDamageTextPos();
		statusUI.Heal(health - healthBefore);

		// Set the health bar to the new health amount
		statusUI.SetHealth(health, enemySpec.ScaledHealth, true);
	}

	public override void Die() {
		// Clear status effects, if any still active.
		status.ClearAll();

		// Clear the outline
		ClearOutline();

		// Hide the status icon bar
		statusUI.Hide();

		// Remove enemy from the level
		BattleManager.I.RemoveEntity(this);

		// Mark the entity for damage detection purposes
		isDead = true;

		// Play the enemy's death sound
		GM.S.PlayEffectOnce(entityEffects.dieSound, 1);

		// A boss plays "defeated" and then loops "defeated_idle"; every other enemy plays "die"
		// with no follow-up animation.
		PlayAnimation(enemySpec.boss ? "defeated" : "die", false, enemySpec.boss ? "defeated_idle" : string.Empty, DieFinish);
	}

	void DieFinish(Spine.AnimationState state, int trackindex) {
		// Only non-boss enemies spawn the death effect and get destroyed; a boss stays in the
		// scene in its defeated pose.
		if( !enemySpec.boss ) {
			GameObject effect = Instantiate(BattleManager.I.dieEffectPrefab, transform.position + new Vector3(0, 2.5f, 0), Quaternion.identity);
			effect.renderer.sortingOrder = BattleTileUtils.CalcSortingOrder(gridPos, BattleTileUtils.SortingOrderLayer.HitEffect);
			Destroy(gameObject);
		}
	}

	public override void EndTurn() {
		base.EndTurn();

		moved = false;
		skillUsed = false;
		timesProcessed = 0;

		// While Paused, skill cooldowns are frozen, but the moved and skillUsed flags are still
		// reset.
		if( !status.Has(BattleEntityStatus.Effect.Paused) ) {
			foreach( BattleSkill skil in skills ) {
				skil.TickDown();
			}
		}
	}

	public void ApplyLure(BattleEntity sourceEntity, BattleTile lureTarget, int duration) {
		priorityMoveTarget = lureTarget;
		status.Apply(BattleEntityStatus.Effect.Lure, new StatusEffectParams(sourceEntity.entityType, duration));
	}

	public override void StatusEffectChanged(BattleEntityStatus.Effect effect, StatusEffectParams effectParams, int applied) {
		// Effects at or above Statup in the enum get no UI, sound or animation reaction here, so
		// this check depends on the enum's ordering.
		if( effect >= BattleEntityStatus.Effect.Statup ) {
			return;
		}
		// "applied" is 1 when an effect is gained, -1 when it is lost, and 0 when the enemy was
		// immune.
		if( applied != 0 ) {
			if( effect == BattleEntityStatus.Effect.Charm ) {
				foreach( BattleSkill skill in skills )
					skill.charmed = (applied == 1);
			}
		}

		if( applied != 0 ) {
			// Losing the lure clears the forced move target
			switch( effect ) {
			case BattleEntityStatus.Effect.Lure:
				if( applied == -1 ) {
					priorityMoveTarget = null;
				}
				break;
			}
			// Only effects up to LowLuckPowerHealthManaPoison in the enum get a status icon, so
			// new effects must be placed in the enum with this in mind.
			if( applied == 1 && effect <= BattleEntityStatus.Effect.LowLuckPowerHealthManaPoison ) {
				statusUI.ShowStatus(effect);
			}
			
			if( effectParams.effectMarker != null ) {
				if(applied == 1) {
					// The marker is placed 0.71 units above the enemy and parented under the
					// effects container so that it flips with the entity.
					effectParams.effectMarker.transform.position = transform.position + new Vector3(0, 1.31f - .6f, 0);
					effectParams.effectMarker.transform.rotation = Quaternion.identity;
					effectParams.effectMarker.transform.SetParent(effectsContainer);
					// Reassigning the sorting order copies the entity's order, plus one, onto the
					// newly parented marker renderers.
					SortingOrder = SortingOrder;
				} else {
					Destroy(effectParams.effectMarker);
				}
			}
		} else {
			switch( effect ) {
			case BattleEntityStatus.Effect.Stun:
				StartCoroutine(GM.S.PlayDelayedEffectOnce(entityEffects.barrelImmuneVOSounds, 0.5f));
				break;
			case BattleEntityStatus.Effect.Charm:
				StartCoroutine(GM.S.PlayDelayedEffectOnce(entityEffects.hypnotizeImmuneVOSounds, 0.5f));
				break;
			}

			statusUI.Immune();
		}

		EffectAnimations(effect, applied);
		statusUI.ShowBriefly();
	}

	void EffectAnimations(BattleEntityStatus.Effect effect, int applied) {
		if( applied == 1 ) {
			switch( effect ) {
			case BattleEntityStatus.Effect.Stun:
				PlayAnimation("barrel_trap", false, string.Empty, null);
				// Further animations are blocked so that the barrel-trap pose holds until the stun
				// is removed.
				animationsEnabled = false;
				break;

			case BattleEntityStatus.Effect.RedbeardFrenzy:
				PlayAnimation("frenzy_start", false, "frenzy_loop");
				SendMessage("StartFrenzy");
				animationsEnabled = false;
				break;
			}
		} else if( applied == -1 ) {
			switch( effect ) {
			case BattleEntityStatus.Effect.Stun:
				// This must be re-enabled before barrel_break plays, because PlayAnimation ignores
				// every call while animations are disabled.
				animationsEnabled = true;
				PlayAnimation("barrel_break", false, null);
				StartCoroutine(BarrelBreakRoutine());
				break;
			case BattleEntityStatus.Effect.RedbeardFrenzy:
				BattleManager.I.ClearAllFrenzyUnwalkable();
				SendMessage("StopFrenzy");

				animationsEnabled = true;
				// Revert back to normal animations once status has worn off
				PlayAnimation("idle", true, null);
				break;
			}
		} else {
			switch( effect ) {
			case BattleEntityStatus.Effect.Charm:
				// The tentacle gets no immune animation or sound; the voice line is still played
				// from StatusEffectChanged.
				if( enemySpec.name != "Boss_DougKraken_Tentacle" ) {
					GM.S.PlayEffectOnce(entityEffects.hypnotizeImmuneSound, 1);
					PlayAnimation("hypnotize_immune", false, null);
				}
				break;
			case BattleEntityStatus.Effect.Stun:
				if( enemySpec.name != "Boss_DougKraken_Tentacle" ) {
					GM.S.PlayEffectOnce(entityEffects.barrelImmuneSound, 1);
					PlayAnimation("barrel_immune", false, null);
					StartCoroutine(BarrelBreakRoutine());
				}
				break;
			}
		}
	}

	public void SetHighlight() {
		if( entitySprite != null ) {
			entitySprite.color = Color.red;
		}
	}

	public void ClearHighlight() {
		if( entitySprite != null ) {
			entitySprite.color = _origColor;
		}
	}
}
