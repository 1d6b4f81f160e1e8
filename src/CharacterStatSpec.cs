/*
 * Asset holding a stat's name and description keys, plus a main sprite and a small icon.
 */
using UnityEngine;
using System;
[Serializable]
public class CharacterStatSpec : ScriptableObject {

    [Header("Description")]
    public string statName;
    public string statDescription;

    public Sprite sprite;
    public Sprite icon;
}
