/*
 * Tracks timed status effects for one battle entity in a dictionary keyed by effect, where an
 * entry counts as active only while its duration is positive. Apply filters by entity type and
 * immunity, then keeps whichever of the old and new entries lasts longer. TickDown runs
 * end-of-turn poison damage and then counts durations down, and Clear zeroes a duration rather
 * than removing the entry. Each gain, loss or blocked application is reported to the owning entity
 * through StatusEffectChanged. Movement, skill use and incoming damage are then gated by queries
 * over the active set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Level;
using UnityEngine;

/// <summary>
/// Keeps track of the status effects (stuns/charms/traps/cold) that are applied to a battle entity
/// </summary>
public class BattleEntityStatus
{
    /// <summary>
    /// Battle status effects
    /// </summary>
    public enum Effect
    {
        // debuffs
        Stun,
        Stuck,
        Lure,
        Poison,
        Shield,
        Charm,
        DeathTimer,
        Paused,
        
        // special
        RedbeardFrenzy=50,


        // immunities
        DamageImmune=100,
        CharmImmune,
        StunImmune,
        KnockbackImmune,
        PoisonImmune,
        StuckImmune,

        TotemDamageReduce=300,
        DamageImmuneNotAlone=301,

        // a status icon up to here; no reaction from Statup on (BattleEnemy.StatusEffectChanged)
        LowLuckPowerHealthManaPoison=Charm,
        Statup=RedbeardFrenzy+1
    }

    /// <summary>
    /// Only six effects have text here, so indexing it with any other effect throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Effect, string> STATUS_TEXT_LOOKUP = new Dictionary<Effect, string>
    {
        {Effect.Stun, "Battle.Status.StunU"},
        {Effect.Stuck, "Battle.Status.StuckU"},
        {Effect.Lure, "Battle.Status.LureU"},
        {Effect.Poison, "Battle.Status.PoisonU"},
        {Effect.Shield, "Battle.Status.ShieldU"},
        {Effect.Charm, "Battle.Status.CharmU"},
    };
    
    private BattleEntity _owner;
    /// <summary>
    /// Entries are never removed; a duration of zero marks an entry inactive.
    /// </summary>
    private readonly Dictionary<Effect, StatusEffectParams> _statusEffects = new Dictionary<Effect, StatusEffectParams>();

    public BattleEntityStatus (BattleEntity owner)
    {
        _owner = owner;
    }

    public void TickDown(BattleEntity entity)
    {
        // The keys are copied first so the loop keeps working if a callback adds an entry to the
        // dictionary.
        var effects = _statusEffects.Keys.ToList();
        foreach (var s in effects)
        {
            // tick down all status effects with duration
            var p = _statusEffects[s];
            // Cleared or expired entries stay in the dictionary with duration 0 and are skipped
            // here.
            if (p.duration <= 0) continue;
            
            // special case end of turn effects
            OnTurnEndStatusEffect(s, p, entity);

            // Permanent effects still run their end-of-turn handler but never count down.
            if (p.IsPermanent) continue; // special case for permanent status effects
            
            var current = _statusEffects[s];
            // Only positive durations reach this line, so the count lands exactly on 0; e.g.
            // Poison with duration 2 deals intParam damage on two ticks and reports removal on the
            // second.
            if (--current.duration == 0)
            {
                // Notifications go to the owner, while damage and death go to the entity argument.
                _owner.StatusEffectChanged(s, p, -1);
                // special case expired effects
                OnExpiredStatusEffect(s, p, entity);

            }
        }
    }

    private bool ImmuneCheck(Effect effect)
    {
        switch (effect)
        {
            case Effect.Lure:
            case Effect.Charm:
                // Charm immunity also blocks Lure; effects not listed here have no matching
                // immunity.
                return Has(Effect.CharmImmune);
            case Effect.Stun:
                return Has(Effect.StunImmune);
            case Effect.Poison:
                return Has(Effect.PoisonImmune);
            case Effect.Stuck:
                return Has(Effect.StuckImmune);
        }

        return false;
    }
    
    public void Apply(Effect effect, StatusEffectParams newParams)
    {
        // Effects that do not apply to the owner's entity type are dropped without any
        // notification.
        if (!newParams.CheckAffected(_owner.entityType))
        {
            return;
        }
        
        if (ImmuneCheck(effect))
        {
            // immune to this 
            UnityEngine.Object.Destroy(newParams.effectMarker);
            // The 0 tells the owner that an application was blocked, as against 1 for applied and
            // -1 for removed.
            _owner.StatusEffectChanged(effect, newParams, 0);
            return;    // can't get status effects - fail silently
        }
        
        StatusEffectParams oldEffect;
        if (_statusEffects.TryGetValue(effect, out oldEffect))
        {
            // status already exists, make sure replacement has a higher duration
            if (newParams.duration < oldEffect.duration)
            {
                // destroy this graphic since we don't need it
                UnityEngine.Object.Destroy(newParams.effectMarker);
                return;
            }
            
            UnityEngine.Object.Destroy(oldEffect.effectMarker);
        }

        _statusEffects[effect] = newParams;
        _owner.StatusEffectChanged(effect, newParams, 1);
    }

    /// <summary>
    /// Clear the given status
    /// </summary>
    public void Clear(Effect effect)
    {
        var param = Get(effect);
        // The entry is kept with its duration zeroed, so a second Clear sends no further
        // notification.
        if (param == null || param.duration <= 0) return;
        param.duration = 0;
        _owner.StatusEffectChanged(effect, param, -1);
    }

    public bool Has(Effect effect)
    {
        StatusEffectParams param;
        // Only a positive duration counts as active, here and in Get.
        return _statusEffects.TryGetValue(effect, out param) && param.duration > 0;
    }
    
    public StatusEffectParams Get(Effect effect)
    {
        StatusEffectParams param;
        return _statusEffects.TryGetValue(effect, out param) && param.duration > 0 ? param : null;
    }

    private void OnTurnEndStatusEffect(Effect e, StatusEffectParams effectParams, BattleEntity entity)
    {
        if (e == Effect.Poison)
        {
            entity.Damage(effectParams.intParam, false, poison: true);
        }
    }

    private void OnExpiredStatusEffect(Effect e, StatusEffectParams effectParams, BattleEntity entity)
    {
        // An expiring death timer kills the entity unless the owner is already dead.
        if (e == Effect.DeathTimer && !_owner.isDead)
        {
            entity.Die();
            return; // entity died, no further effects count
        }
     
        
    }

    // whether we can move this turn
    public bool CanMoveWithStatus()
    {
        // Stuck blocks movement only and Lure blocks skills only, while Stun, Paused and
        // RedbeardFrenzy block both.
        return !(_owner.isDead || Has(Effect.Stun) || Has(Effect.Paused) || Has(Effect.Stuck) || Has(Effect.RedbeardFrenzy));
    }

    public bool CanUseSkillsWithStatus()
    {
        return !(_owner.isDead || Has(Effect.Stun) || Has(Effect.Paused) || Has(Effect.Lure) || Has(Effect.RedbeardFrenzy));
    }

    public int DamageAfterStatus(int damage)
    {
        // damage reduction, etc
        var shield = Get(Effect.Shield);
        // The checks run in order and the first match wins, so a shield uses up a charge even when
        // another immunity would also have stopped the hit.
        if (shield!= null)
        {
            // Shield's intParam counts the hits it can absorb: with 2, two hits deal 0 and the
            // second one clears the shield.
            if (--shield.intParam <= 0) Clear(Effect.Shield);
            return 0;    // no damage for shield
        }
        
        if (Has(Effect.DamageImmune))
        {
            return 0;
        }

        // This immunity holds only while other enemies remain.
        if (Has(Effect.DamageImmuneNotAlone) && !BattleManager.I.IsEnemyAlone())
        {
            return 0;
        }
        
        if (Has(Effect.TotemDamageReduce))
        {
            // Caps any hit at 1: 7 becomes 1, and 0 stays 0.
            return Mathf.Min(damage, 1);
        }
        
        return damage;
    }

    public int HealAfterStatus(int heal)
    {
        // increases/decreases due to heal
        return heal;
    }

    public void ClearAll()
    {
        // Each active effect is reported as removed, and Clear skips inactive ones.
        foreach (var e in _statusEffects.Keys.ToList())
        {
            Clear(e);
        }
    }
}
