/*
 * Shows one shared tooltip panel with the name, description, icons, cost, cooldown and power of a
 * battle skill, or a reduced version for a character stat. The panel fades through a canvas-group
 * tween built in Awake. Show activates and fades it in, DoneShow arms a short delay, and Update
 * then fades it out once the panel is fully visible and the delay has run out. Hide completes the
 * fade and deactivates the object straight away.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;

public class BattleSkillDetailUI : MonoBehaviour {
    public CanvasGroup canvasGroup;
    public Image skillImage;
    public Image skillCooldownIcon;
    public Text skillCooldownText;
    public Image skillHealIcon;
    public Image skillPowerIcon;
    public Text skillPowerText;
    public Text skillNameText;
    public Image skillCostIcon;
    public Text skillCostText;
    public Text skillDescriptionText;
    [HideInInspector]
    public RectTransform rectTransform;

    BattleSkillSpec _prevSkill;
    Tweener _hideTween;
    float _hideTimer;
    Sprite _costIcon;

    public void Awake() {
        rectTransform = (RectTransform)transform;
        // The original cost sprite is kept so SetSkillSpec can restore it after SetStatSpec has
        // swapped in a stat icon.
        _costIcon = skillCostIcon.sprite;
        _hideTween = canvasGroup.DOFade(0f, 0.2f).SetAutoKill(false);
        _hideTween.Complete();
    }

    public void Update() {
        // The timer only runs while the fade sits at its start, that is, while the panel is fully
        // shown. A fade-in still in progress holds the countdown back.
        if (_hideTimer > 0f && _hideTween.fullPosition < 0.01f) {
            _hideTimer -= Time.deltaTime;
            if (_hideTimer <= 0f) {
                _hideTween.PlayForward();
            }
        }
    }

    public void SetSkillSpec(BattleSkillSpec skillSpec, int power) {
        // Switching to a different skill hides the panel at once, so the next Show fades it in
        // from transparent. Hovering the same skill again keeps its current state.
        if (_prevSkill != skillSpec) {
            Hide();
        }
        skillNameText.text = GM.L._(skillSpec.skillName);
        if (skillSpec.Upgraded) {
            // Upgraded skills get the base description, a line break, then the upgrade text
            // wrapped in a rich-text colour tag.
            var sb = new StringBuilder(GM.L._(skillSpec.skillDescription));
            sb.AppendLine();
            sb.Append("<color=#6cb780ff>");
            sb.Append(GM.L._(skillSpec.skillUpgradeDescription));
            sb.Append("</color>");
            skillDescriptionText.text = sb.ToString();
        } else {
            skillDescriptionText.text = GM.L._(skillSpec.skillDescription);
        }
        skillImage.sprite = skillSpec.sprite;
        skillCostIcon.sprite = _costIcon;
        skillCostText.text = skillSpec.Cost.ToString();
        skillCooldownIcon.gameObject.SetActive(true);
        skillCooldownText.text = skillSpec.Cooldown.ToString();

        // The same computed value is shown for helpful and harmful skills. Only the icon beside it
        // changes.
        int damage = BattleSkill.GetDamage(skillSpec, power, false);
        if (skillSpec.Helpful) {
            skillHealIcon.gameObject.SetActive(true);
            skillPowerIcon.gameObject.SetActive(false);
        } else {
            skillHealIcon.gameObject.SetActive(false);
            skillPowerIcon.gameObject.SetActive(true);
        }
        skillPowerText.text = damage.ToString();
        _prevSkill = skillSpec;
    }

    public void SetStatSpec(CharacterStatSpec statSpec) {
        skillNameText.text = GM.L._(statSpec.statName);
        // Stats have no cost, cooldown or power, so those texts are cleared and their icons
        // hidden. _prevSkill is left unchanged, so a later SetSkillSpec with the last skill shown
        // does not hide the panel first.
        skillDescriptionText.text = "\n" + GM.L._(statSpec.statDescription);
        skillImage.sprite = statSpec.sprite;
        skillCostIcon.sprite = statSpec.icon;
        skillCostText.text = string.Empty;
        skillCooldownIcon.gameObject.SetActive(false);
        skillCooldownText.text = string.Empty;
        skillHealIcon.gameObject.SetActive(false);
        skillPowerText.text = string.Empty;
        skillPowerIcon.gameObject.SetActive(false);
    }

    public void Show(bool instant) {
        this.gameObject.SetActive(true);

        if (instant) {
            // Rewind puts the fade at its start, making the panel fully opaque at once without
            // animating.
            _hideTween.Rewind(true);
        } else {
            _hideTween.PlayBackwards();
        }
        _hideTimer = 0f;
    }

    public void DoneShow() {
        if (this.gameObject.activeSelf) {
            // Only an active panel gets the 0.2 s delay. A hidden panel stays hidden without a
            // pending timer.
            _hideTimer = 0.2f;
        }
    }

    public void Hide() {
        _hideTween.Complete();
        this.gameObject.SetActive(false);
    }
}
