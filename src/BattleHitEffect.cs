/*
 * Base for battle hit visuals: FlipX mirrors by replacing the whole local scale with (-1,1,1) or
 * one, SortingOrder sets the renderer's order, and ProjectileLaunch is an empty hook for
 * subclasses.
 */
using UnityEngine;

public class BattleHitEffect : MonoBehaviour
{
    private bool _flipped;

    public virtual bool FlipX
    {
        get
        {
            return _flipped;
        }
        set
        {
            _flipped = value;
            transform.localScale = (value) ? new Vector3(-1, 1, 1) : Vector3.one;
        }
    }

    public virtual int SortingOrder
    {
        set
        {
            renderer.sortingOrder = value;
        }
    }

    public virtual void ProjectileLaunch(BattleTile sourceTile, BattleTile hitTile, float duration)
    {
    }
}
