/*
 * One clickable skill slot in the battle skill bar. It shows the skill's sprite and cost, grays
 * out when AP is short, and flips to a back face showing the cooldown while the skill is
 * recharging. SetSkill links the slot and the BattleSkill both ways through skill.ui, and
 * ClearSkill removes that link. Hovering fills in and positions the shared detail panel, and
 * leaving it starts the panel's hide delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleSkillUI : MonoBehaviour {
    public Image skillHighlight;
    public Image skillBack;
    public Image skillImage;
    public Image skillCost;
    public Text skillCostText;
    public Text skillCooldownText;
    BattleSkillDetailUI _skillDetailUI;
    RectTransform _rectTransform;
    public Color selectedColor;
    public Color noApTextColor;
    BattleSkill _skill;
    bool _flipped;

    public void Awake() {
        _rectTransform = (RectTransform)transform;
    }

    public void SetSkill(BattleSkill skill, BattleSkillDetailUI skillDetailUI, bool enoughAP) {
        _skillDetailUI = skillDetailUI;
        _skill = skill;
        // The skill keeps a back-reference to this slot until ClearSkill removes it.
        _skill.ui = this;

        skillImage.sprite = skill.spec.sprite;
        skillCostText.text = skill.spec.Cost.ToString();
        SetEnoughAP(enoughAP);
        SetCooldown(_skill.cooldownLeft);
    }

    public void ClearSkill() {
        _skill.ui = null;
    }

    public void Click() {
        BattleManager.I.SelectSkill(_skill);
    }

    public void Select() {
        skillHighlight.color = selectedColor;
        skillHighlight.transform.localScale = Vector3.one * 1.1f;
    }

    public void Deselect() {
        skillHighlight.color = Color.white;
        skillHighlight.transform.localScale = Vector3.one;
    }

    public void MouseOver() {
        _skillDetailUI.SetSkillSpec(_skill.spec, _skill.owner.entitySpec.ScaledPower);
        // The panel is placed 25 units right of this slot, keeping its own vertical position.
        _skillDetailUI.rectTransform.anchoredPosition = new Vector3(_rectTransform.anchoredPosition.x + 25, _skillDetailUI.rectTransform.anchoredPosition.y);
        // Only the slot at sibling index 5 is checked for overflow. The screen's bottom-right
        // corner is converted into the panel's local space, and if less than 340 units remain, the
        // panel is moved left by the shortfall; for example, a local x of 300 shifts it 40 units
        // left.
        if (_rectTransform.GetSiblingIndex() == 5) {
            Vector2 localpoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_skillDetailUI.rectTransform, new Vector2(Screen.width, 0f), null, out localpoint);
            if (localpoint.x < 340f) {
                _skillDetailUI.rectTransform.anchoredPosition -= Vector2.right * (340f - localpoint.x);
            }
        }
        _skillDetailUI.Show(false);
    }

    public void MouseOut() {
        _skillDetailUI.DoneShow();
    }

    public void Flip() {
        _flipped = !_flipped;
        // The cost badge and the back face are mutually exclusive. _flipped records which one is
        // visible.
        skillCost.gameObject.SetActive(!_flipped);
        skillBack.gameObject.SetActive(_flipped);
    }

    public void SetEnoughAP(bool enoughAp) {
        if (enoughAp) {
            skillImage.color = Color.white;
            skillCostText.color = Color.white;
        } else {
            skillImage.color = Color.gray;
            skillCostText.color = noApTextColor;
        }
    }

    public void SetCooldown(int cd) {
        // Flips only when the cooldown state and the face disagree. For example, cd 2 on the cost
        // face flips to the back, and cd 0 on the back flips to the cost. The text is only
        // rewritten for a positive cooldown.
        if ((cd > 0) != _flipped) {
            Flip();
        }
        if (cd > 0) {
            skillCooldownText.text = cd.ToString();
        }
    }
}
