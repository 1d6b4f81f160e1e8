/*
 * A board space that caches its collider and sprite in Awake and, unless AssignType ran first,
 * rolls a random type in Start. AssignType stores the type, sets the matching sprite and marks the
 * node so the roll is skipped.
 */
using System;
using UnityEngine;

public class MapNode : MonoBehaviour
{
    public AudioClip passedThroughSound;

    [HideInInspector]
    public Collider2D nodeCollider;
    [HideInInspector]
    public tk2dSprite nodeSprite;
    public bool onLand;
    public Type type;
    bool _typeAlreadyAssigned;

    public void Awake()
    {
        nodeCollider = GetComponent<Collider2D>();
        nodeSprite = GetComponent<tk2dSprite>();
    }

    public void Start()
    {
        // Keeps a type set by AssignType before Start from being replaced by the roll.
        if(_typeAlreadyAssigned) return;

        // assign random type based on percentages
        int roll = MapGen.rnd.Next(0, 10);
        if(roll < 2) AssignType(Type.Treasure);
        else if(roll < 4) AssignType(Type.Battle);
        else if(roll < 6) AssignType(onLand ? Type.Repair : Type.Shark);
        else AssignType(Type.Normal);
    }

    public void AssignType(Type newType)
    {
        type = newType;
        // Relies on nodeSprite cached in Awake; Explore has no case, so its sprite is left
        // unchanged.
        switch(newType)
        {
            case Type.Normal:
                nodeSprite.SetSprite("space_normal");
            break;
            case Type.Battle:
                nodeSprite.SetSprite("space_battle");
            break;
            case Type.Boss:
                nodeSprite.SetSprite("space_boss");
            break;
            case Type.Treasure:
                nodeSprite.SetSprite("space_treasure");
            break;
            case Type.Shark:
                nodeSprite.SetSprite("space_sharks");
            break;
            case Type.Repair:
                nodeSprite.SetSprite("space_repair");
            break;
            case Type.Shop:
                nodeSprite.SetSprite("space_shop");
            break;
        }

        _typeAlreadyAssigned = true;
    }

    /// <summary>
    /// Explore is neither rolled nor given a sprite here.
    /// </summary>
    public enum Type
    {
        Normal, Battle, Explore, Treasure, Shark, Repair, Shop, Boss
    }

    public void ShipPassedThrough()
    {
        GM.S.PlayEffectOnce(passedThroughSound);
    }
}
