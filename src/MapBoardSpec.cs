/*
 * Asset holding one map board's music, ambience, battle card deck, water prefab and island prefabs
 * as inspector-set references.
 */
using System;
using UnityEngine;

[Serializable]
public class MapBoardSpec : ScriptableObject
{
    [Header("Music")]
    public AudioClip mapMusic;
    public AudioClip mapAmbience;

    [Header("Cards")]
    public MapCardDeckSpec battleCardsDeck;

    [Header("Water")]
    public GameObject water;

    [Header("Islands")]
    public GameObject[] islands;
}
