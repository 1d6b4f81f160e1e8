/*
 * An enemy whose visible height is a stack of sprites that hides upper tiers as its health drops.
 * Its starting level is the last character of the spec name.
 */
using UnityEngine;

public class BattleEnemy_Totem : BattleEnemy {
	public tk2dSprite[] totemLevels;

	public override void Awake() {
		base.Awake();
		// Parses only the final character, so the spec name must end in a single digit.
		int startLevel = int.Parse(enemySpec.name[enemySpec.name.Length - 1].ToString());
		InitTotemLevel(startLevel);
	}

	public void InitTotemLevel(int level) {
		// Uses the unscaled base health, which replaces the scaled value set by base.Awake.
		health = enemySpec.health;
		SetTotemLevel(level);
	}

	public override void Damage(int dmg, bool crit, bool poison = false, bool animate = true) {
		// Always passes false for crit.
		base.Damage(dmg, false, poison, animate);
		// Health doubles as the tier count: below 3 the top sprite hides, below 2 the middle one
		// does.
		SetTotemLevel(health);
	}

	protected override int SortingOrder {
		set {
			base.SortingOrder = value;
			for(int i = 0; i < totemLevels.Length; i++) {
				// Each tier sits one step above the previous, so higher tiers draw over lower
				// ones.
				totemLevels[i].SortingOrder = base.SortingOrder + i;
			}
		}
	}

	public void SetTotemLevel(int level) {
		if(level < 3) {
			totemLevels[2].gameObject.SetActive(false);
		}
		if(level < 2) {
			totemLevels[1].gameObject.SetActive(false);
		}
	}
}
