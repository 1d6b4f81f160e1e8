/*
 * Base tile marker: SortingOrder sets the renderer's order, and Die destroys the GameObject at
 * once.
 */
using UnityEngine;

public class BattleTileEffectMarker : MonoBehaviour
{
	public virtual int SortingOrder
	{
		set
		{
			renderer.sortingOrder = value;
		}
	}

	public virtual void Die()
	{
		Destroy(gameObject);
	}
}
