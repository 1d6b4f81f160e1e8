/*
 * Asset holding two parallel arrays, where the name at index i labels the sprite at the same
 * index.
 */
using UnityEngine;

[System.Serializable]
public class DialogSpriteLibrary : ScriptableObject {
	public string[] spriteNames;
	public Sprite[] sprites;
}
