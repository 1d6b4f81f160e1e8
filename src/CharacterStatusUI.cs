/*
 * Shows a character's icon, health bar and text, XP bar and level label. It also has a one-shot
 * white flash on the XP fill.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterStatusUI : MonoBehaviour {
    public RectTransform rectTr;
    public Image characterIcon;
    public Image healthIcon;
    public Slider healthSlider;
    public Text healthText;
    public Slider xpSlider;
    public Image xpSliderFill;
    public Text levelText;
    Sequence xpSliderFlashTween;

    public void Awake() {
        // The fill colour is captured here, so the flash returns to the colour set before Awake:
        // white in 0.1 s, a 0.2 s hold, then back in 0.2 s. The sequence does not loop, and
        // FlashXPBar restarts it from the beginning.
        Color xpBarDefaultFillColor = xpSliderFill.color;
        xpSliderFlashTween = DOTween.Sequence().SetAutoKill(false);
        xpSliderFlashTween.Append(xpSliderFill.DOColor(Color.white, 0.1f).SetEase(Ease.InCubic));
        xpSliderFlashTween.AppendInterval(0.2f);
        xpSliderFlashTween.Append(xpSliderFill.DOColor(xpBarDefaultFillColor, 0.2f).SetEase(Ease.Linear));
        xpSliderFlashTween.Pause();
    }

    public void SetHealth(int currentHealth, int maxHealth) {
        healthSlider.value = (float)currentHealth / maxHealth;
        healthText.text = string.Format("{0}/{1}", currentHealth, maxHealth);
    }

    public void SetXP(int currentXP, int maxXP) {
        // The slider gets the plain ratio; for example, 30 of 120 XP gives 0.25.
        xpSlider.value = ((float)currentXP / maxXP);
    }

    public void SetLevel(int lvl) {
        levelText.text = GM.L._("LevelUp.LevelU") + " " + lvl;
    }

    public void FlashXPBar() {
        xpSliderFlashTween.Restart(true);
    }
}
