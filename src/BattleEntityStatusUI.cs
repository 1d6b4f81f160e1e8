/*
 * Drives the floating status display above one battle entity: a health bar that fades in and out,
 * pop-up numbers for damage and healing, pop-up status words, and a flashing fill when health is
 * low. Awake builds every tween once, paused and with auto-kill off, and the public methods only
 * reset text, colour and position before restarting them. Damage and heal numbers share one
 * sequence, while crit, immune and status effects share another. Show and Hide pin the health bar
 * on or off, while ShowBriefly fades it in and lets Update count down until it fades out again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BattleEntityStatusUI : MonoBehaviour {
    public Slider healthSlider;
    public Image sliderFillArea;
    public Text healthText;
    public Text damageText;
    public Text statusText;

    public static Vector3 statusUIcharOffset = Vector3.down * 0.3f;

    public Vector3 damageTextStartPos;
    public Color damageColor;
    public Color critColor;
    public Color immuneColor;
    public Color poisonColor;
    public Color healColor;
    bool _isEnemy;
    Tween _healthFadeTween;
    float _healthFadeTimer;
    bool _showing;
    Sequence _damageSeq;
    Sequence _statusSeq;
    Sequence _lowHealthFlashTween;

    /// <summary>
    /// Write-only property. For enemies it turns the fill red and kills the low-health flash;
    /// SetHealth then skips the flash logic because _isEnemy is set.
    /// </summary>
    public bool IsEnemy {
        set {
            _isEnemy = value;
            if (_isEnemy) {
                // colors
                sliderFillArea.color = Color.red;
                _lowHealthFlashTween.Kill();
            }
        }
    }

    public void Awake() {
        CanvasGroup healthCanvasGroup = healthSlider.GetComponent<CanvasGroup>();
        // Fading to alpha 0 and completing at once leaves the bar hidden. From then on,
        // PlayBackwards fades it in and PlayForward fades it out.
        _healthFadeTween = healthCanvasGroup.DOFade(0f, 0.25f).SetAutoKill(false);
        _healthFadeTween.Complete();
        _healthFadeTween.Pause();

        _damageSeq = DOTween.Sequence().SetAutoKill(false);
        // Both tweens start together. The text fades out over 0.6 s while it drifts 0.3 units up
        // over 1 s, relative to wherever it was placed before the restart.
        _damageSeq.Insert(0f, damageText.DOFade(0f, 0.6f).SetEase(Ease.InExpo));
        _damageSeq.Insert(0f, damageText.transform.DOLocalMoveY(0.3f, 1f).SetRelative().SetEase(Ease.Linear));
        _damageSeq.Pause();

        _statusSeq = DOTween.Sequence().SetAutoKill(false);
        _statusSeq.Insert(0f, statusText.DOFade(0f, 0.6f).SetEase(Ease.InExpo));
        _statusSeq.Insert(0f, statusText.transform.DOLocalMoveY(0.3f, 1f).SetRelative().SetEase(Ease.Linear));
        _statusSeq.Pause();

        Color normalColor = sliderFillArea.color;
        // One cycle goes to red in 0.1 s, holds 0.1 s, returns to the fill colour captured above
        // in 0.1 s, then holds 0.1 s: 0.4 s per loop, repeated forever.
        _lowHealthFlashTween = DOTween.Sequence().SetAutoKill(false);
        _lowHealthFlashTween.Append(sliderFillArea.DOColor(Color.red, 0.1f).SetEase(Ease.InCubic));
        _lowHealthFlashTween.AppendInterval(0.1f);
        _lowHealthFlashTween.Append(sliderFillArea.DOColor(normalColor, 0.1f).SetEase(Ease.OutCubic));
        _lowHealthFlashTween.AppendInterval(0.1f);
        _lowHealthFlashTween.SetLoops(-1);
        _lowHealthFlashTween.Pause();
    }

    public void Update() {
        // Counts down only while ShowBriefly has armed the timer. Show and Hide zero it, so a
        // pinned state is never faded out from here.
        if (_healthFadeTimer > 0f) {
            _healthFadeTimer -= Time.deltaTime;
            if (_healthFadeTimer <= 0f) {
                _healthFadeTween.PlayForward();
            }
        }
    }

    public void Heal(int health) {
        damageText.text = health.ToString();
        damageText.color = healColor;
        damageText.transform.localPosition = damageTextStartPos;
        // The position is reset before the restart because the sequence moves the text relative to
        // its current spot.
        _damageSeq.Restart(true);
    }
	
    public void Damage(int dmg, bool crit, bool poison) {
        damageText.text = dmg.ToString();
        if (crit) {
            damageText.color = critColor;
            // A crit also plays the status pop-up, so a crit shows both the number and a word.
            Crit();
        } else {
            damageText.color = poison ? poisonColor : damageColor;
        }
        damageText.transform.localPosition = damageTextStartPos;
        _damageSeq.Restart(true);
    }

    public void ShowBriefly() {
        // While pinned by Show, a brief show does nothing, so the bar is not faded out later.
        if (_showing)
            return;

        _healthFadeTween.PlayBackwards();
        // The timer covers the fade-in plus one second of full visibility: 0.25 + 1 = 1.25 s
        // before Update starts the fade-out.
        _healthFadeTimer = 1f + _healthFadeTween.Duration(true);
    }

    public void Show() {
        _showing = true;
        _healthFadeTimer = 0f;
        _healthFadeTween.PlayBackwards();
    }

    public void Hide() {
        _showing = false;
        _healthFadeTimer = 0f;
        _healthFadeTween.PlayForward();
    }
	
    public void SetHealth(int currentHealth, int maxHealth, bool showUI = true) {
        healthSlider.value = ((float)currentHealth / maxHealth);
        healthText.text = string.Format("{0}/{1}", currentHealth, maxHealth);
        if (!_isEnemy) {
            // Health flashes only when it is above zero and strictly under a third of max, rounded
            // up. For example, maxHealth 10 gives ceil(3.33) = 4, so values 1 to 3 flash.
            if (currentHealth > 0 && currentHealth < Mathf.CeilToInt(maxHealth / 3f)) {
                if (!_lowHealthFlashTween.IsPlaying()) {
                    _lowHealthFlashTween.Play();
                }
            } else {
                // Rewinding after the pause puts the fill back to its colour at the start of the
                // sequence, so a flash stopped mid-red does not stay red.
                _lowHealthFlashTween.Pause();
                _lowHealthFlashTween.Rewind(true);
            }
        }
        if (showUI) {
            ShowBriefly();
        }
    }

    public void Immune() {
        statusText.text = GM.L._("Battle.ImmuneU");
        statusText.color = immuneColor;
        statusText.transform.localPosition = damageTextStartPos + Vector3.down * 0.4f;
        _statusSeq.Restart(true);
    }

    void Crit() {
        statusText.text = GM.L._("Battle.CritU");
        statusText.color = critColor;
        statusText.transform.localPosition = damageTextStartPos + Vector3.down * 0.4f;
        _statusSeq.Restart(true);
    }

    public void ShowStatus(BattleEntityStatus.Effect effect) {
        // A crit or immune word already on screen is not overwritten by a status effect.
        if (_statusSeq.IsPlaying()) {
            return;
        }
        // Poison uses the poison colour and Shield uses the heal colour. Any other effect falls
        // back to the immune colour.
        statusText.text = GM.L._(BattleEntityStatus.STATUS_TEXT_LOOKUP[effect]);

        if (effect == BattleEntityStatus.Effect.Poison) {
            statusText.color = poisonColor;
        } else if (effect == BattleEntityStatus.Effect.Shield) {
            statusText.color = healColor;
        } else {
            statusText.color = immuneColor;
        }
        statusText.transform.localPosition = damageTextStartPos + Vector3.down * 0.4f;
        _statusSeq.Restart(true);
    }
}
