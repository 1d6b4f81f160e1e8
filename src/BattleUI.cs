/*
 * Battle HUD controller. It shows dice faces, the AP counter with a pulse and sound, a screen
 * flash, banners, and the end-turn button. It also fills and empties the skill grid with
 * BattleSkillUI slots. Awake creates a single BattleSkillDetailUI that every slot shares, builds
 * the reusable tweens, and records a world position for the AP icon. ShowSkills and ClearSkills
 * run as a pair each time the skill grid is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BattleUI : MonoBehaviour {
    public Transform d1, d2;
    public Image d1Value, d2Value;
    public Text resultText;
    public Image resultBG;
    public Vector3 apIconWorldPos { get; private set; }
    public Button endTurnButton;
    public CanvasGroup endTurnButtonCanvas;
    public Text endTurnButtonText;
    public BannerUI bannerUI;
    public DiceUI diceUI;
    public Image flashImage;
    public BattleSkillUI skillPrefab;
    public BattleSkillDetailUI skillDetailPrefab;
    BattleSkillDetailUI _skillDetailUI;
    public RectTransform skillGrid;
    public AudioClip endTurnSound;
    public AudioClip apGemCountSound;

    [Header("Dice Bonus UI")]
    public Image d1BonusValue, d2BonusValue;

    [Header("Dice Values")]
    public Sprite[] dice1ValueSprites;
    public Sprite[] dice2ValueSprites;

    Sequence _flashTween;
    Tween _gemPulseTween;

    public void Awake() {
        _skillDetailUI = Object.Instantiate(skillDetailPrefab);
        // The detail panel is parented to the grid's parent, not the grid itself. It therefore
        // never shows up among skillGrid's children, which ClearSkills destroys and whose sibling
        // indices the slots use for positioning.
        _skillDetailUI.transform.SetParent(skillGrid.transform.parent, false);
        _skillDetailUI.rectTransform.anchoredPosition = new Vector2(0f, 155f);
        _skillDetailUI.Hide();
        EndTurnInteractable = false;
        // The flash goes to full alpha in 0.1 s, then back out in 0.3 s, and is kept so Flash can
        // restart it.
        _flashTween = DOTween.Sequence().Append(flashImage.DOFade(1f, 0.1f)).Append(flashImage.DOFade(0f, 0.3f)).SetAutoKill(false).Pause();
        _gemPulseTween = resultBG.transform.DOScale(1.2f, 0.1f).SetAutoKill(false).Pause();
        // The UI element's position is passed to ScreenToWorldPoint as a screen point, and
        // Camera.main must exist at Awake.
        apIconWorldPos = Camera.main.ScreenToWorldPoint(resultBG.transform.position);
    }

    public void ShowBanner(string bannerMessage) {
        bannerUI.Show(bannerMessage);
    }

    public void ShowBannerWithDiceBonus(string bannerMessage, string diceBonusMessage) {
        bannerUI.ShowWithDiceBonus(bannerMessage, diceBonusMessage);
    }

    public void Flash() {
        _flashTween.Restart(true);
    }

    public void UpdateAP(int newAP, bool apGained) {
        resultText.text = newAP.ToString();
        if (apGained) {
            GM.S.PlayEffectOnce(apGemCountSound);
            // The pulse alternates direction. When fully grown to 1.2 it shrinks back, and
            // otherwise it grows, so each AP gain toggles the gem's size.
            if (_gemPulseTween.IsComplete()) {
                _gemPulseTween.PlayBackwards();
            } else {
                _gemPulseTween.PlayForward();
            }
        }
    }

    public void HideDice() {
        d1.gameObject.SetActive(false);
        d2.gameObject.SetActive(false);
    }

    public void ShowDiceValues(int d1Num, int d2Num) {
        d1.gameObject.SetActive(true);
        d2.gameObject.SetActive(true);
        // Each number is used directly as an index into its sprite array. The bonus image is given
        // the same sprite as the main die.
        d1BonusValue.sprite = d1Value.sprite = dice1ValueSprites[d1Num];
        d2BonusValue.sprite = d2Value.sprite = dice2ValueSprites[d2Num];
    }

    public void ShowSkills(BattleCharacter character, int availableAP) {
        foreach (var skill in character.skills) {
            if (skill.hidden)
                continue;
            BattleSkillUI ui = Object.Instantiate(skillPrefab);
            ui.name = skill.spec.name + "_UI";
            // A slot is marked affordable when the cost is at most the available AP. Skills
            // flagged hidden get no slot at all.
            ui.SetSkill(skill, _skillDetailUI, skill.spec.Cost <= availableAP);
            ui.transform.SetParent(skillGrid, false);
        }

        _skillDetailUI.Hide();
    }

    public void ClearSkills() {
        // For each slot, the shared panel's hide delay is started and the skill's back-reference
        // is cleared before the slot object is destroyed.
        for (int i = skillGrid.childCount - 1; i >= 0; i--) {
            var skillUI = skillGrid.GetChild(i).GetComponent<BattleSkillUI>();
            skillUI.MouseOut();
            skillUI.ClearSkill();
            Object.Destroy(skillUI.gameObject);
        }
    }

    public bool EndTurnInteractable {
        get {
            return endTurnButton.interactable;
        }
        set {
            endTurnButton.interactable = value;
            // A non-interactable button is drawn at half alpha.
            endTurnButtonCanvas.alpha = value ? 1f : 0.5f;
        }
    }

    public void EndTurnClick() {
        if (GM.paused) {
            return;
        }
        GM.S.PlayEffectOnce(endTurnSound);
        BattleManager.I.EndTurn();
        endTurnButtonCanvas.alpha = 1f;
        // The button spins +360° while its label spins -360° over the same 0.5 s, so the label's
        // net rotation stays unchanged. The button shows full alpha during the spin and drops to
        // half when it ends.
        endTurnButton.transform.DOBlendableLocalRotateBy(new Vector3(0f, 0f, 360f), 0.5f, RotateMode.LocalAxisAdd).
            OnComplete(() => endTurnButtonCanvas.alpha = 0.5f);
        endTurnButtonText.transform.DOBlendableLocalRotateBy(new Vector3(0f, 0f, -360f), 0.5f, RotateMode.LocalAxisAdd);
    }
}
