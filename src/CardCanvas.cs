/*
 * Animates a map card being drawn. DrawAnim shows the card back, fills the matching MapCardUI,
 * slides the card to the draw position, plays the card's sound and then runs the callback. Update
 * swaps the visible face as the card turns, and Fade hides the front before Reset returns position
 * and panels to their start.
 */
using UnityEngine;
using DG.Tweening;

public class CardCanvas : MonoBehaviour
{
	public RectTransform cardTransform;
	public RectTransform cardDrawPositionTransform;
	public CanvasGroup front;
	public CanvasGroup back;
	public MapCardUI actionMoveCardUI;
	public MapCardUI eventCardUI;

	private Vector2 _origPos;
	private bool _flipped;

	public void Awake()
	{
		_origPos = cardTransform.anchoredPosition;
		Reset();
	}

	public void Update()
	{
		// Flips only when the facing sign disagrees with _flipped: turning away past 90 degrees
		// shows the front, and facing forward shows the back.
		float dot = Vector3.Dot(cardTransform.forward, Vector3.forward);
		if (_flipped && dot > 0f)
			Flip();
		else if (!_flipped && dot < 0f)
			Flip();
	}

	public void Fade()
	{
		DOTween.To(() => front.alpha, value => front.alpha = value, 0f, 0.5f).OnComplete(Reset);
	}

	private void Reset()
	{
		if (!_flipped)
			Flip();
		back.alpha = 0f;
		front.alpha = 0f;
		cardTransform.anchoredPosition = _origPos;
		actionMoveCardUI.gameObject.SetActive(false);
		eventCardUI.gameObject.SetActive(false);
	}

	public void DrawAnim(MapCard card, TweenCallback callback = null)
	{
		// Event, Battle and Explore cards use the event layout; all other types use the action and
		// move layout.
		MapCardUI cardUI = (card.spec.type == MapCard.Type.Event || card.spec.type == MapCard.Type.Battle || card.spec.type == MapCard.Type.Explore) ? eventCardUI : actionMoveCardUI;

		back.alpha = 1f;
		front.alpha = 0f;
		cardUI.gameObject.SetActive(true);
		cardUI.AssignCard(card, true);

		// This sets DOTween's global default ease, so later tweens created anywhere are affected
		// too.
		DOTween.defaultEaseType = Ease.Linear;
		Sequence seq = DOTween.Sequence().OnComplete(callback);
		seq.Append(cardTransform.DOAnchorPos(cardDrawPositionTransform.anchoredPosition, 0.4f));
		seq.AppendCallback(() =>
		{
			GM.S.PlayEffectOnce(card.spec.sound);
		});
		seq.Play();
	}

	private void Flip()
	{
		_flipped = !_flipped;
		if (_flipped)
		{
			back.alpha = 0f;
			front.alpha = 1f;
		}
		else
		{
			back.alpha = 1f;
			front.alpha = 0f;
		}
	}
}
