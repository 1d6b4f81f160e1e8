/*
 * Asset describing one map card: display text, image and sound, its MapCard.Type, and three
 * general-purpose parameters.
 */
using System;
using UnityEngine;

[Serializable]
public class MapCardSpec : ScriptableObject
{
    public string path;

    [Header("Description")]
    public string cardName;
    public string cardDescription;
    public Sprite image;
    public AudioClip sound;

    [Header("Stats")]
    public MapCard.Type type;

    public int intParam;
    public string stringParam;
    public string boardIdParam;

    /// <summary>
    /// True only for Movement and the three Response types.
    /// </summary>
    public bool IsActionCard { get { return type == MapCard.Type.Movement || type == MapCard.Type.ResponseAny || type == MapCard.Type.ResponseBattle || type == MapCard.Type.ResponseSingle; } }
}
