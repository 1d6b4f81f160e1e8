/*
 * Settings for one status effect: source type, duration, marker object and optional entity,
 * coordinate, int, string and expiry sound parameters. The one-argument constructor makes it
 * permanent.
 */
using UnityEngine;


public class StatusEffectParams
{
	public const int PERMANENT_DURATION = 100;
	
	public readonly Level.Entity.Type sourceType;
	public int duration;
	public GameObject effectMarker;
	public BattleEntity entityParam;	
	public Coord coordParam;
    public int intParam;
    public string stringParam;
    public AudioClip effectExpiredSound;
	
	public StatusEffectParams(Level.Entity.Type source)
	{
		sourceType = source;
		duration = PERMANENT_DURATION;
	}
	
	public StatusEffectParams(Level.Entity.Type source, int duration)
	{
		sourceType = source;
		this.duration = duration;
	}

	/// <summary>
	/// Any duration equal to 100 counts as permanent, so a timed effect set to exactly 100 is
	/// treated the same way.
	/// </summary>
	public bool IsPermanent { get { return (duration == PERMANENT_DURATION); } }
	
	/// <summary>
	/// A None source affects every type. Otherwise only other types are affected, e.g. a source of
	/// type A does not affect type A.
	/// </summary>
	public bool CheckAffected(Level.Entity.Type targetType) { return sourceType == Level.Entity.Type.None || sourceType != targetType; }
}
