/*
 * Tile marker for tk2d sprites: Awake caches the sprite that SortingOrder writes to, and Die
 * destroys the object.
 */
using UnityEngine;

public class BattleTileEffectMarkerTK2DSprite : MonoBehaviour
{
	private tk2dSprite _sp;
	
	public void Awake()
	{
		_sp = GetComponent<tk2dSprite>();
	}
	
	public virtual int SortingOrder
	{
		set
		{
			_sp.SortingOrder = value;
		}
	}
	
	public virtual void Die()
	{
		Destroy(gameObject);
	}
}
