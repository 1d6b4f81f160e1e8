/*
 * Shows two dice and plays a looping bounce animation that invites a click. Awake builds one
 * paused, reusable DOTween sequence. ShowDiceAnimated restarts it, ClickDice rewinds it and calls
 * the outside clickAction, and OnDestroy kills it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DiceUI : MonoBehaviour {
	
	// References
	public RectTransform d1;
	public Image d1Value;
	public RectTransform d2;
	public Image d2Value;
	private Sequence _diceBounceSequence;

	// The external action to call when clicked
	public System.Action clickAction;

	public void Awake()
	{
		// Setup dice animation
		_diceBounceSequence = DOTween.Sequence();
		// Auto-kill is off so that the same sequence can be restarted and rewound on every throw.
		_diceBounceSequence.SetAutoKill(false);
		_diceBounceSequence.SetLoops(-1);
		_diceBounceSequence.Append( d2.DOPunchAnchorPos( Vector2.up * d2.rect.height * 0.2f, 0.5f) );
		// The second die bounces 0.2s after the first one starts, so the two punches overlap, then
		// 0.5s of rest follows.
		_diceBounceSequence.Insert( 0.2f, d1.DOPunchAnchorPos( Vector2.up * d1.rect.height * 0.2f, 0.5f) );
		_diceBounceSequence.AppendInterval( 0.5f );
		_diceBounceSequence.Pause();

		// Start hidden
		HideDice();
	}

	public void OnDestroy()
	{
		_diceBounceSequence.Kill();
	}

	public void HideDice()
	{
		d1.gameObject.SetActive(false);
		d2.gameObject.SetActive(false);
	}

	public void ShowDice(Sprite d1Sprite, Sprite d2Sprite)
	{
		d1.gameObject.SetActive(true);
		d2.gameObject.SetActive(true);
		d1Value.sprite = d1Sprite;
		d2Value.sprite = d2Sprite;
	}

	public void ShowDiceAnimated()
	{
		d1.gameObject.SetActive(true);
		d2.gameObject.SetActive(true);
		_diceBounceSequence.SetLoops(-1);
		_diceBounceSequence.Restart(true);
	}

	public void ClickDice()
	{
		// While the game is paused, a click only counts when a tutorial is waiting for
		// "clickdice".
		if (GM.paused && !TutorialUI.CheckWaitFor("clickdice")) return;

		_diceBounceSequence.Rewind(true);
		clickAction();
	}
}
