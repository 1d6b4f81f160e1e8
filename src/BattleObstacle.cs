/*
 * A battle entity that sits on a tile but ignores damage, healing, status effects and status
 * display. It leaves the battle only through Die.
 */
using static Level;
using UnityEngine;

public class BattleObstacle : BattleEntity
{
    /// <summary>
    /// All obstacles share this single spec instance.
    /// </summary>
    private static readonly BattleEntitySpec _defaultObstacleSpec = new BattleObstacleSpec();
    public override Entity.Type entityType
    {
        get { return Entity.Type.Obstacle; }
    }

    public override string entityName
    {
        // Uses the current sprite's name, or an empty string when there is no sprite.
        get { return entitySprite != null ? entitySprite.CurrentSprite.name : string.Empty; }
    }

    public override BattleEntitySpec entitySpec { get { return _defaultObstacleSpec; } }
    
    public override void AssignStatusUI (BattleEntityStatusUI statusUI)
    {
        // nothing
    }
    
    protected override void UpdateStatusUIDamageTextPos () 
    {
        // nothing
    }
    
    protected override Vector3 TransformPositionAtTile (BattleTile tile)
    {
        // Placed one unit along negative z from the tile.
        return tile.transform.position + Vector3.back;
    }
    
    /// <summary>
    /// Damage is ignored, so an obstacle cannot die from hits.
    /// </summary>
    public override void Damage(int dmg, bool crit, bool poison = false, bool animate = true)
    {
        // invincible obstacle
    }

    public override void Heal(int healAmount)
    {
        // nothing
    }

    public override void StatusEffectChanged(BattleEntityStatus.Effect effect, StatusEffectParams effectParams, int applied)
    {

    }

    public override void ShowStatus(bool briefly)
    {
        // nothing
    }

    public override void HideStatus()
    {
        // nothing
    }

    public override void Die()
    {
        // leaveRoster: false is passed on removal, and the GameObject is destroyed afterward.
        BattleManager.I.RemoveEntity(this, leaveRoster: false);
        Destroy(gameObject);
    }
}
