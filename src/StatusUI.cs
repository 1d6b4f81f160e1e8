using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// The heroes' status rows (health, XP bar, level) and the gold counter, shown over any scene.
/// </summary>
public class StatusUI : MonoBehaviour {
	public static StatusUI I;

	const float FADE_TIME = 0.25f;
	const float XP_BAR_TIME = 0.5f;

	public CanvasGroup characterStatusGroup;
	public CharacterStatusUI[] characterStatusUIs;
	public CanvasGroup goldGroup;
	public Text goldText;
	public RectTransform goldIcon;

	public Vector3 goldIconWorldPos { get; private set; }

	Sequence _goldShowTween;

	public void Awake() {
		I = this;
		for (int i = 0; i < GM.CHARACTERS.Length; i++) {
			SGCharacter sgCharacter = GM.SG.characters[GM.CHARACTERS[i]];
			characterStatusUIs[i].SetHealth(sgCharacter.BaseHealth + sgCharacter.bonusStats[GM.STAT_COURAGE], sgCharacter.BaseHealth + sgCharacter.bonusStats[GM.STAT_COURAGE]);
			characterStatusUIs[i].SetXP(sgCharacter.xp, sgCharacter.NextLevelXP);
			characterStatusUIs[i].SetLevel(sgCharacter.level);
		}
		HideCharacterStatusInstant();
		goldGroup.alpha = 0f;
		UpdateGold(false);
		goldIconWorldPos = Camera.main.ScreenToWorldPoint(goldIcon.position);
	}

	public void OnDestroy() {
		I = null;
	}

	CharacterStatusUI Row(string charName) {
		return characterStatusUIs[System.Array.IndexOf(GM.CHARACTERS, charName)];
	}

	public IEnumerator ShowCharacterStatus() {
		characterStatusGroup.gameObject.SetActive(true);
		yield return characterStatusGroup.DOFade(1f, FADE_TIME).SetUpdate(true).WaitForCompletion();
	}

	public IEnumerator HideCharacterStatus() {
		yield return characterStatusGroup.DOFade(0f, FADE_TIME).SetUpdate(true).WaitForCompletion();
		characterStatusGroup.gameObject.SetActive(false);
	}

	public void ShowCharacterStatusInstant() {
		characterStatusGroup.gameObject.SetActive(true);
		characterStatusGroup.alpha = 1f;
	}

	public void HideCharacterStatusInstant() {
		characterStatusGroup.alpha = 0f;
		characterStatusGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the hero's XP bar from oldXP up to its XP now, full at most.
	/// </summary>
	public IEnumerator UpdateXP(SGCharacter sgCharacter, int oldXP) {
		CharacterStatusUI row = Row(sgCharacter.name);
		int maxXP = sgCharacter.NextLevelXP;
		float xp = oldXP;
		yield return DOTween.To(() => xp, value => { xp = value; row.SetXP(Mathf.RoundToInt(xp), maxXP); }, Mathf.Min(sgCharacter.xp, maxXP), XP_BAR_TIME).SetEase(Ease.Linear).WaitForCompletion();
	}

	public IEnumerator UpdateXP(SGCharacter sgCharacter) {
		yield return StartCoroutine(UpdateXP(sgCharacter, 0));
	}

	public void UpdateLevel(SGCharacter sgCharacter) {
		CharacterStatusUI row = Row(sgCharacter.name);
		row.SetLevel(sgCharacter.level);
		row.FlashXPBar();
	}

	public void SetHealth(string charName, int currentHealth, int maxHealth) {
		Row(charName).SetHealth(currentHealth, maxHealth);
	}

	/// <summary>
	/// Shows the saved gold and, when asked, tells the shop (in the Shop scene), which then lists
	/// what the gold buys.
	/// </summary>
	public void UpdateGold(bool tellShopkeeper) {
		goldText.text = GM.SG.gold.ToString();
		if (tellShopkeeper && ShopUI.I != null) {
			ShopUI.I.ListItems();
		}
	}

	/// <summary>
	/// Shows the gold counter for the given time, then fades it out.
	/// </summary>
	public void ShowGoldUI(float duration) {
		_goldShowTween.Kill();
		_goldShowTween = DOTween.Sequence()
			.Append(goldGroup.DOFade(1f, FADE_TIME))
			.AppendInterval(duration)
			.Append(goldGroup.DOFade(0f, FADE_TIME));
	}
}
