/*
 * A hero on the battle grid: Awake gives it full health and a BattleSkill for each unlocked skill
 * of its spec, with the manager's shared effects. Damage and Heal pass amounts through its status,
 * clamp health to 0..ScaledHealth and update its bar on the grid. Its own-named object also
 * updates the shared StatusUI. Death takes it off the board through BattleManager.RemoveEntity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero on the battle grid, with a skill for each skill of its spec that has been unlocked.
/// </summary>
public class BattleCharacter : BattleEntity {
	public BattleCharacterSpec charSpec;

	public override Level.Entity.Type entityType { get { return Level.Entity.Type.Character; } }
	public override string entityName { get { return charSpec.name; } }
	public override BattleEntitySpec entitySpec { get { return charSpec; } }
	public List<BattleSkill> skills { get; private set; }

	/// <summary>
	/// Needs BattleManager.I already awake, since the shared effects come from it.
	/// </summary>
	public override void Awake() {
		base.Awake();

		entityEffects = BattleManager.I.defaultBattleEffects;
		health = charSpec.ScaledHealth;

		skills = new List<BattleSkill>();
		foreach( BattleSkillSpec skillSpec in charSpec.skills ) {
			if( !skillSpec.Unlocked ) {
				continue;
			}
			BattleSkill skill = gameObject.AddComponent<BattleSkill>();
			skill.owner = this;
			skill.spec = skillSpec;
			skills.Add(skill);
		}
	}

	protected override void UpdateStatusUIDamageTextPos() {
		statusUI.damageTextStartPos = Vector3.up * renderer.bounds.size.y;
	}

	protected override Vector3 TransformPositionAtTile(BattleTile tile) {
		return tile.transform.position + BattleTileUtils.characterTileOffset;
	}

	public override void AssignStatusUI(BattleEntityStatusUI newStatusUI) {
		base.AssignStatusUI(newStatusUI);
		statusUI.SetHealth(health, charSpec.ScaledHealth, false);
	}

	public override void Damage(int dmg, bool crit, bool poison = false, bool animate = true) {
		int dmgBeforeStatus = dmg;
		dmg = status.DamageAfterStatus(dmg);
		// Example: health 10, 4 damage left after status gives 6; 12 would give 0, never negative.
		health = Mathf.Max(0, health - dmg);

		if( poison ) {
			GM.S.PlayEffectOnce(entityEffects.poisonSound, 1);
		} else if( crit ) {
			GM.S.PlayEffectOnce(entityEffects.critSound, 1);
		}
		if( animate ) {
			PlayAnimation("hit", false);
		}

		UpdateStatusUIDamageTextPos();
		// The number pops only for a nonzero hit before status, so a hit the status cuts to 0
		// still shows 0.
		if( dmgBeforeStatus != 0 ) {
			statusUI.Damage(dmg, crit, poison);
		}
		statusUI.SetHealth(health, charSpec.ScaledHealth, true);
		// Only the object named exactly as its spec updates the shared status bar; any other
		// object using this spec changes only its own bar.
		if( name == charSpec.name ) {
			StatusUI.I.SetHealth(charSpec.name, health, charSpec.ScaledHealth);
		}
		justDamaged = true;

		if( health <= 0 && !isDead ) {
			Die();
		}
	}

	public override void Heal(int healAmount) {
		healAmount = status.HealAfterStatus(healAmount);
		int healthBefore = health;
		// Example: health 9 of 10, healing 3 gives 10, and the popup shows +1, the health actually
		// gained.
		health = Mathf.Min(health + healAmount, charSpec.ScaledHealth);

		UpdateStatusUIDamageTextPos();
		statusUI.Heal(health - healthBefore);
		statusUI.SetHealth(health, charSpec.ScaledHealth, true);
		if( name == charSpec.name ) {
			StatusUI.I.SetHealth(charSpec.name, health, charSpec.ScaledHealth);
		}
	}

	public override void Die() {
		// Statuses are cleared before RemoveEntity, so a dying paused hero is not kept in its away
		// list.
		status.ClearAll();
		ClearOutline();
		statusUI.Hide();
		BattleManager.I.RemoveEntity(this);
		isDead = true;
		GM.S.PlayEffectOnce(entityEffects.dieSound, 1);
		PlayAnimation("die", false, string.Empty, null);
	}

	public override void EndTurn() {
		base.EndTurn();
		// A paused hero's cooldowns don't count down.
		if( !status.Has(BattleEntityStatus.Effect.Paused) ) {
			foreach( BattleSkill skill in skills ) {
				skill.TickDown();
			}
		}
	}

	public override void StatusEffectChanged(BattleEntityStatus.Effect effect, StatusEffectParams effectParams, int applied) {
		if( effect >= BattleEntityStatus.Effect.Statup ) {
			return;
		}
		// 0 means the effect didn't take; 1 means it was just applied.
		if( applied == 0 ) {
			statusUI.Immune();
		} else {
			if( applied == 1 && effect <= BattleEntityStatus.Effect.LowLuckPowerHealthManaPoison ) {
				statusUI.ShowStatus(effect);
			}
			if( effectParams.effectMarker != null ) {
				if( applied == 1 ) {
					// The marker sits 0.71 units above the hero's position; reassigning
					// SortingOrder runs the setter again now that the marker is in
					// effectsContainer.
					effectParams.effectMarker.transform.position = transform.position + new Vector3(0, 1.31f - .6f, 0);
					effectParams.effectMarker.transform.SetParent(effectsContainer);
					SortingOrder = SortingOrder;
				} else {
					Destroy(effectParams.effectMarker);
				}
			}
		}
		statusUI.ShowBriefly();
	}
}
