/*
 * Asset data for a passive skill: its name, plus one status effect and that effect's parameters.
 */
using System;
using UnityEngine;

[Serializable]
public class BattlePassiveSkillSpec : ScriptableObject
{
    [Header("Description")]
    public string skillName;
    
    [Header("Stats")]
    public BattleEntityStatus.Effect statusEffect;
    public int effectIntParam;
    public string effectStringParam;
}
