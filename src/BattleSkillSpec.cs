/*
 * Data asset for one battle skill, with enums for its special effects, upgrade kinds, area rules,
 * targeting, tile patterns and hit visuals. The upgrade-aware properties read the raw inspector
 * values and change them only when Upgraded is true. Upgraded and Unlocked both come from a
 * per-skill count fetched by the asset's name. GetTargets and GetHits turn a tile pattern into
 * board coordinates. The pattern is chosen from the spec and its upgrade, then filtered by
 * direction for LocalDir skills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public enum BattleSkillSpecial
{
	None,
	Heal,
	Drain,
	Shield,
	Summon,
	ChangeHitTiles,
	RemoveTargetTileEffects,
	ChangeHitTilesRandom,
	AdjustCooldowns,

	DamageModifier,
	DropModifier,
	DefenseModifier,
	JinxModifier,

	SpecialTileEffect,
    Push,
    Knockback,
    Stun,
    Poison,
    DamageTrap,
    StuckTrap,
    Lure,
    Charm,
    Teleport,
    Split,
    BillyBonesVanish,
    RedbeardFrenzy,
    RedbeardVanish,
};

public enum BattleSkillUpgrade
{
    None,
    Cost,
    Cooldown,
    SpecialEffect,
    SpecialDuration,

    BaitAndTackleRange,
    BlunderBassRange,
    Power,
    LureSteal,
    KnockbackEnable,
    PoisonEnable,
    TeleportDecoy
};

public enum BattleSkillAoEType
{
	Hit,
	Special,
	Both,
	Simultaneous,
	LeftToRight,
	RightToLeft,
	Centered
};

public enum BattleTargetType
{
	Local,
	Remote,
    LocalDir,
	Entity,
	Tile,
	Self
};

public enum BattleTilePattern
{
	Single,
	Plus,
	X,
	All,
	Multiple,
    HorizontalConeThree,
    HorizontalConeFour,
	HorizontalConeInf,
    ColumnAbove,
	Stationary,
	Global,
	StarOne,
	StarTwo,
	StarThree,
	SquareOne,
	SquareTwo,
	SquareThree,
	HorizontalInf,
	VerticalInf,
	PlusTwo,
	PlusInf,
	DiagonalTwo,
	DiagonalInf,
	HorizontalThreeInf,
	HorizontalTwo,
	CrabZillaSlam,
	CrabzillaCharge
};

public enum BattleHitEffectType
{
	Spine,
    MultipleSpineRandomPattern,
	Marker,
	Particle,
	ProjectileFlying,
    ProjectileAppearInPlace,
	None,
	Animation,
	PrefabOnTile,
	PrefabOnEntity,
	PrefabOnSrcTile,
	PrefabOnSrcAndHitTile,
	PrefabProjectile,
};

[System.Serializable]
public class BattleSkillSpec : ScriptableObject
{
	[Header("Description")]
	public string skillName;
    public string skillDescription;
    public string skillUpgradeDescription;
	public Sprite sprite;
	
	[Header("Stats")]
	public bool characterSkill;
	public int cost;
	public int damage;
	public float damagePowerMultiplier;
    [Range(1, 6)]
    public int cooldown;

    [Header("Upgrade")]
    public BattleSkillUpgrade upgradeType;
    public int upgradeIntParam = 0;

    [Header("Specials")]
    public BattleSkillSpecial special;
    public int specialIntEffectParam = 0;
    public int specialIntDurationParam = 0;
    public string specialStringParam;
    public AudioClip specialExpireSound;

    [Header("Targeting")]
	public BattleTarget target;
	public BattleTargetType targetType;
	public BattleTilePattern targetPattern;
	public BattleTilePattern hitPattern;
	public BattleSkillAoEType aoeType;

    [Header("Visuals and Effects")]
	public float animationDelay = 0;
	public string animationName;
	public BattleHitEffectType hitEffectType;
	public GameObject hitEffectPrefabParam;
	public string hitEffectAnimationParam;
	public float hitDelay;
	[UnityEngine.Serialization.FormerlySerializedAsAttribute("specialTileStatusEffect")] public GameObject specialStatusEffect;
	
	[Header("Audio"), UnityEngine.Serialization.FormerlySerializedAsAttribute("sound")] 
	public AudioClip useSound;
	public AudioClip[] useVOSounds;
	public AudioClip hitSound;
	public AudioClip[] critVOSounds;

    /// <summary>
    /// Only Heal and Shield count as helpful; Drain and the other specials do not.
    /// </summary>
    public bool Helpful { get { return special == BattleSkillSpecial.Heal || special == BattleSkillSpecial.Shield; } }

    /// <summary>
    /// The upgrade cut is floored at 1, e.g. cost 3 with upgradeIntParam 5 gives Max(1, -2) = 1;
    /// unupgraded or other upgrade types return the raw cost.
    /// </summary>
    public int Cost { get { return (upgradeType == BattleSkillUpgrade.Cost && Upgraded) ? Mathf.Max(1, cost - upgradeIntParam) : cost; } }
    /// <summary>
    /// Same floor as Cost: cooldown 4 with upgradeIntParam 1 gives 3, and it never goes below 1.
    /// </summary>
    public int Cooldown { get { return (upgradeType == BattleSkillUpgrade.Cooldown && Upgraded) ? Mathf.Max(1, cooldown - upgradeIntParam) : cooldown; } }
    /// <summary>
    /// Effect and duration upgrades add upgradeIntParam with no cap, e.g. 2 + 1 = 3.
    /// </summary>
    public int SpecialIntEffectParam { get { return (upgradeType == BattleSkillUpgrade.SpecialEffect && Upgraded) ? specialIntEffectParam + upgradeIntParam : specialIntEffectParam; } }
    public int SpecialIntDurationParam { get { return (upgradeType == BattleSkillUpgrade.SpecialDuration && Upgraded) ? specialIntDurationParam + upgradeIntParam : specialIntDurationParam; } }

    /// <summary>
    /// The stored count is 0 when locked, 1 when unlocked and 2 when upgraded; non-character skills
    /// always read as locked, so none of their upgrades ever apply.
    /// </summary>
    public bool Unlocked { get { return characterSkill && GM.SG.GetSkillItem(name) > 0; } }
    public void Unlock()
    {
        if (!Unlocked)
            GM.SG.SetSkillItem(name, 1);
    }

    public bool Upgraded { get { return characterSkill && GM.SG.GetSkillItem(name) > 1; } }
    /// <summary>
    /// Writing 2 also makes Unlocked true, so a skill can be upgraded without first calling Unlock.
    /// </summary>
    public void Upgrade()
    {
        if (!Upgraded)
            GM.SG.SetSkillItem(name, 2);
    }

    public bool IsAoE { get { return hitPattern != BattleTilePattern.Single; } }
    public bool IsLocal { get { return targetType == BattleTargetType.Local || targetType == BattleTargetType.LocalDir; } }

    /// <summary>
    /// Range upgrades replace the target pattern: the BaitAndTackle upgrade widens it to an endless
    /// cone, and the BlunderBass upgrade sets a four-tile cone.
    /// </summary>
    public List<Coord> GetTargets(Coord startPos)
    {
        BattleTilePattern pattern = targetPattern;
        if (upgradeType == BattleSkillUpgrade.BaitAndTackleRange && Upgraded) pattern = BattleTilePattern.HorizontalConeInf;
        if (upgradeType == BattleSkillUpgrade.BlunderBassRange && Upgraded) pattern = BattleTilePattern.HorizontalConeFour;

        return BattleTileUtils.GetTilePatternDelegate(pattern)(startPos);
    }

	/// <summary>
	/// Local skills centre the hit pattern on the source tile. Other skills centre it on the chosen
	/// target and also add that target tile to the list.
	/// </summary>
	public List<Coord> GetHits(Coord sourcePos, Coord targetPos)
	{
        BattleTilePattern pattern = hitPattern;
        if (upgradeType == BattleSkillUpgrade.BlunderBassRange && Upgraded) pattern = BattleTilePattern.HorizontalConeFour;

        List<Coord> result = BattleTileUtils.GetTilePatternDelegate(pattern)(IsLocal ? sourcePos : targetPos);
		if (!IsLocal)
			result.Add(targetPos);

        // LocalDir keeps only the hits on the side the player aimed at. With offset (1,0), only
        // hits with x greater than the source's x survive, and y is not checked because offset.y
        // is 0. With offset (1,1), the hit needs both a larger x and a larger y.
        if (targetType == BattleTargetType.LocalDir)
        {
            Coord offset = targetPos - sourcePos;
            result = result.FindAll(hit =>
                {
                    Coord hitOffset = hit - sourcePos;
                    if (offset.x > 0 && hitOffset.x <= 0) return false;
                    if (offset.x < 0 && hitOffset.x >= 0) return false;
                    // For horizontal cone patterns only the x side is checked, so the cone keeps
                    // its full vertical spread.
                    if (hitPattern == BattleTilePattern.HorizontalConeThree || hitPattern == BattleTilePattern.HorizontalConeFour || hitPattern == BattleTilePattern.HorizontalConeInf) return true;
                    if (offset.y > 0 && hitOffset.y <= 0) return false;
                    if (offset.y < 0 && hitOffset.y >= 0) return false;
                    return true;
                });
        }

        if (special == BattleSkillSpecial.Summon)
        {
            result.Shuffle();
        }

        return result;
	}
}
