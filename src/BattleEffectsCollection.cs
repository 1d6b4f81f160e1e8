using UnityEngine;

/// <summary>
/// The sounds and effect settings that battle entities share; an enemy spec may bring its own.
/// </summary>
public class BattleEffectsCollection : ScriptableObject {
	/// <summary>
	/// Indexes sneezeSounds and forksSounds.
	/// </summary>
	public enum VoiceType {
		Low,
		Medium,
		High
	}

	public AudioClip[] sneezeSounds;
	public AudioClip[] forksSounds;
	public AudioClip poisonSound;
	public AudioClip critSound;
	public AudioClip dieSound;
	public AudioClip barrelBreakSound;
	public AudioClip barrelImmuneSound;
	public AudioClip hypnotizeImmuneSound;
	public AudioClip[] barrelImmuneVOSounds;
	public AudioClip[] hypnotizeImmuneVOSounds;
	public float barrelImmuneFXDelay;
	public Vector3 barrelImmuneFXOffset;
}
