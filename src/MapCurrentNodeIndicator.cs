/*
 * Marks the ship's current node with a bubble showing that node's type icon, growing it with a
 * reusable DOTween scale tween and shrinking it on Hide. Awake must run before Show or Hide, since
 * both drive the tween it builds.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class MapCurrentNodeIndicator : MonoBehaviour
{
    public tk2dSprite bubbleSprite;
    public tk2dSprite currentNodeIconSprite;

    Tweener _bubbleTween;
    public void Awake()
    {
		// AutoKill off keeps the tween for reuse; completing and then pausing leaves the bubble at
		// scale zero, hidden, from the start.
		_bubbleTween = transform.DOScale(Vector3.zero, 0.2f).SetAutoKill(false);
		_bubbleTween.SetEase(Ease.InBack);
		_bubbleTween.Complete();
		_bubbleTween.Pause();
    }

    public void Show(MapNode node, Vector2 facingDirection)
    {
        if (node.type == MapNode.Type.Normal || node.type == MapNode.Type.Boss)
            return;

        // True when both components share a sign, e.g. (1,1) or (-1,-1), which flips the icon
        // horizontally; (1,-1) leaves it unflipped.
        bool mirrored = (facingDirection.x > 0) == (facingDirection.y > 0);

        // Explore has no case, so the icon keeps the sprite it last showed.
        switch (node.type)
        {
            case MapNode.Type.Battle:
                currentNodeIconSprite.SetSprite("current_space_battle");
            break;

            case MapNode.Type.Treasure:
                currentNodeIconSprite.SetSprite("current_space_treasure");
            break;

            case MapNode.Type.Shark:
                currentNodeIconSprite.SetSprite("current_space_sharks");
            break;

            case MapNode.Type.Repair:
                currentNodeIconSprite.SetSprite("current_space_repair");
            break;

            case MapNode.Type.Shop:
                currentNodeIconSprite.SetSprite("current_space_shop");
            break;
        }

        transform.position = node.transform.position;

        Vector3 currentScale = (mirrored) ? new Vector3(-1f, 1f, 1f) : Vector3.one;
        currentNodeIconSprite.transform.localScale = currentScale;

        // The start value becomes the current scale; completing jumps to scale zero, and playing
        // backwards grows the bubble from zero to that scale.
        _bubbleTween.ChangeStartValue(currentScale, -1f);
        _bubbleTween.Complete();
        _bubbleTween.PlayBackwards();
    }

    public void Hide()
    {
        _bubbleTween.PlayForward();
    }
}
