using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A message that fades in across the screen, stays a moment and fades out; a newer message
/// replaces the one showing.
/// </summary>
public class BannerUI : MonoBehaviour {
	const float FADE_TIME = 0.3f;
	const float SHOW_TIME = 1.2f;

	public CanvasGroup bannerCanvas;
	public Text bannerText;
	public Text diceBonusText;

	Sequence _showTween;

	public void Awake() {
		bannerCanvas.alpha = 0f;
		diceBonusText.gameObject.SetActive(false);
	}

	public void Show(string message) {
		ShowWithDiceBonus(message, null);
	}

	public void ShowWithDiceBonus(string message, string diceBonusMessage) {
		bannerText.text = message;
		diceBonusText.gameObject.SetActive(!string.IsNullOrEmpty(diceBonusMessage));
		diceBonusText.text = diceBonusMessage;
		_showTween.Kill();
		_showTween = DOTween.Sequence()
			.Append(bannerCanvas.DOFade(1f, FADE_TIME))
			.AppendInterval(SHOW_TIME)
			.Append(bannerCanvas.DOFade(0f, FADE_TIME));
	}
}
