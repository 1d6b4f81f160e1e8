using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class LevelUpUI : MonoBehaviour {

    public static LevelUpUI I;

    // References
    private CanvasGroup group;
    public Image portraitImage;
    public Text nameText;
    public RectTransform upgradeSelectionGrid;
    public Text upgradeText;
    public Text powerText;
    public Text courageText;
    public Text luckText;
    public Text levelText;

    // Resources
    public Sprite[] characterPortraits;
    public BattleCharacterSpec[] characterSpecList;
    private System.Collections.Generic.Dictionary<string, BattleCharacterSpec> _characterSpecs;
    public CharacterStatSpec[] statSpecList;
    public BattleSkillDetailUI skillDetailPrefab;
    public AudioClip levelUpSnd;

    // State
    private bool _choiceMade;

    public void Awake()
    {
        I = this;
        // Looks up specs by name, which must match SGCharacter.name. A repeated name keeps the
        // later spec.
        _characterSpecs = new System.Collections.Generic.Dictionary<string, BattleCharacterSpec>(characterSpecList.Length);
        foreach (BattleCharacterSpec charSpec in characterSpecList) {
            _characterSpecs[charSpec.name] = charSpec;
        }
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;
        // Starts hidden and inactive. AddXP turns it on, and LevelUp fades the alpha in and out.
        gameObject.SetActive(false);
    }

	public IEnumerator AddXP(int xp)
	{
		gameObject.SetActive(true);
        // Activation has to come first, because a coroutine cannot start on an inactive object.
        yield return StartCoroutine(StatusUI.I.ShowCharacterStatus());

		foreach (SGCharacter sgCharacter in GM.SG.characters.Values) 
        {
            // Max level?
            if (sgCharacter.level == GM.CHARACTER_MAX_LEVEL) continue;

            // The old value lets UpdateXP animate from the previous amount.
            int oldXP = sgCharacter.xp;
            sgCharacter.xp += xp;
            yield return StartCoroutine(StatusUI.I.UpdateXP(sgCharacter, oldXP));

            // LEVEL UP
            while (sgCharacter.xp >= sgCharacter.NextLevelXP && sgCharacter.level < GM.CHARACTER_MAX_LEVEL) {

                // Temporary update the level for all animations to be visible
                sgCharacter.level++;
                // Raising the level only around UpdateLevel shows the new level while the saved
                // level stays the same until a choice is made.
                StatusUI.I.UpdateLevel(sgCharacter);
                sgCharacter.level--;

                GM.S.PlayEffectOnce(levelUpSnd, 1f);
                yield return new WaitForSeconds(1f);
                yield return StartCoroutine(LevelUp(sgCharacter, _characterSpecs[sgCharacter.name], sgCharacter.level + 1));
                // Subtracts the threshold that was read at the old level, then raises the level.
                // Example: threshold 100 and xp 250 leave 150. The loop runs again if 150 still
                // meets the new threshold.
                sgCharacter.xp -= sgCharacter.NextLevelXP;
                sgCharacter.level++;
                // Saves after each level, so every completed level-up is kept.
                GM.SG.SaveToDisk();

                yield return new WaitForSeconds(0.5f);

                // Update visual but not when max level
                if (sgCharacter.level != GM.CHARACTER_MAX_LEVEL) {
                    yield return StartCoroutine(StatusUI.I.UpdateXP(sgCharacter));
                }
                // Set to max visually
                else {
                    // At max level the XP is pinned to the threshold so that the bar looks full,
                    // and the loop ends on its level check.
                    sgCharacter.xp = sgCharacter.NextLevelXP;
                }

                // Re-loop? More room for level ups if enough XP was added
            }
        }

        // Runs once, after every character is processed.
        CheckMaxLevelAchievement();

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(StatusUI.I.HideCharacterStatus());
        // Deactivated again, which is the same state Awake sets.
        gameObject.SetActive(false);
	}

    private IEnumerator LevelUp(SGCharacter sgCharacter, BattleCharacterSpec charSpec, int newLevel)
    {
        // Stats
        courageText.text = charSpec.ScaledHealth.ToString();
        powerText.text = charSpec.ScaledPower.ToString();
        luckText.text = charSpec.ScaledLuck.ToString();
        levelText.text = GM.L._("LevelUp.LevelU") + newLevel;

        // Title
        nameText.text = GM.L._("Name." + charSpec.name) + " | " + GM.L._(charSpec.charAltName);
        // The portrait is taken by the spec's index, so characterPortraits must follow the order
        // of characterSpecList.
        portraitImage.sprite = characterPortraits[System.Array.IndexOf(characterSpecList, charSpec)];

        // Bounce the selection
        Sequence buttonPulse = DOTween.Sequence();
        // Loops forever. Each choice appended below grows and then shrinks for 0.4s each, so the
        // choices pulse one after another.
        buttonPulse.SetLoops(-1);

        // Generate choices
        _choiceMade = false;
        int skillsToUnlock = 0;
        // Skills are offered only when the new level is in the skill-acquire list.
        if (System.Array.IndexOf(GM.CHARACTER_SKILLACQUIRE_LEVELS, newLevel) > -1)
        {
            upgradeText.text = GM.L._("LevelUp.ChooseSkillU");
            int[] choices = new int[2];

            // Pick a random valid
            int skillInd = 0;
            // Scans from index 0 and offers the first two locked skills. One locked skill gives
            // one choice. None leaves skillsToUnlock at 0, and stat choices replace the skill
            // choices.
            while (skillInd < GM.CHARACTER_SKILL_COUNT)
            {
                // Not unlocked, add to pool
                if (!charSpec.skills[skillInd].Unlocked)
                {
                    // Add to pool
                    BattleSkillDetailUI skillDetailUI = Instantiate(skillDetailPrefab);
                    skillDetailUI.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    skillDetailUI.transform.SetParent(upgradeSelectionGrid, false);
                    skillDetailUI.SetSkillSpec(charSpec.skills[skillInd], charSpec.ScaledPower);
                    skillDetailUI.Show(true);

                    // Wiggle it
                    buttonPulse.Append(skillDetailUI.transform.DOBlendableScaleBy(Vector3.one * 0.04f, 0.4f).SetEase(Ease.OutSine));
                    buttonPulse.Append(skillDetailUI.transform.DOBlendableScaleBy(Vector3.one * -0.04f, 0.4f).SetEase(Ease.InSine));

                    // Store the index
                    choices[skillsToUnlock] = skillInd;

                    // Add the delegate
                    if (skillsToUnlock == 0) {
                        // Both listeners read the shared choices array, which is filled before any
                        // click. The _choiceMade guard ignores every click after the first.
                        Button btn = skillDetailUI.GetComponent<Button>();
                        btn.interactable = true;
                        btn.onClick.AddListener( 
                            delegate() {

                                // Already selected?
                                if (_choiceMade) return;

                                // Unlock chosen skill
                                charSpec.skills[choices[0]].Unlock();

                                // Done playing
                                _choiceMade = true;
                            }
                        );
                    }
                    else {
                        Button btn = skillDetailUI.GetComponent<Button>();
                        btn.interactable = true;
                        btn.onClick.AddListener( 
                            delegate() {

                                // Already selected?
                                if (_choiceMade) return;

                                // Unlock chosen skill
                                charSpec.skills[choices[1]].Unlock();

                                // Done playing
                                _choiceMade = true;
                            }
                        );
                    }

                    // Another unlock
                    skillsToUnlock++;
                }

                // Choices generated
                if (skillsToUnlock >= 2) break;
                skillInd++;
            }
        }

        // No skills to unlock, generate 2 stat choices
        if (skillsToUnlock == 0)
        {
            // Show and set stat choices
            upgradeText.text = GM.L._("LevelUp.ChooseUpgradeU");

            // Grab the lowest stat and it's index
            int lowestStat = Mathf.Min(sgCharacter.bonusStats);
            // The stats are checked in the order courage, power, luck. The first one equal to the
            // minimum becomes choice 0. Example: if courage and power tie for lowest, courage is
            // choice 0 and the second choice is power or luck at 50% each.
            int[] choices = new int[2];

            // Health lowest
            if (sgCharacter.bonusStats[GM.STAT_COURAGE] == lowestStat) {
                choices[0] = GM.STAT_COURAGE;
                choices[1] = Random.value < 0.5f ? GM.STAT_POWER : GM.STAT_LUCK;
            }
            // Power lowest
            else if (sgCharacter.bonusStats[GM.STAT_POWER] == lowestStat) {
                choices[0] = GM.STAT_POWER;
                choices[1] = Random.value < 0.5f ? GM.STAT_COURAGE : GM.STAT_LUCK;
            }
            // Luck
            else if (sgCharacter.bonusStats[GM.STAT_LUCK] == lowestStat) {
                choices[0] = GM.STAT_LUCK;
                choices[1] = Random.value < 0.5f ? GM.STAT_POWER : GM.STAT_COURAGE;
            }

            int choiceInd = 0;
            while (choiceInd < choices.Length)
            {
                int statChoice = choices[choiceInd];

                // Add to pool
                BattleSkillDetailUI skillDetailUI = Instantiate(skillDetailPrefab);
                skillDetailUI.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                skillDetailUI.transform.SetParent(upgradeSelectionGrid, false);
                // statSpecList is indexed by the GM stat constants.
                skillDetailUI.SetStatSpec(statSpecList[statChoice]);
                skillDetailUI.Show(true);

                // Wiggle it
                buttonPulse.Append(skillDetailUI.transform.DOBlendableScaleBy(Vector3.one * 0.04f, 0.4f).SetEase(Ease.OutSine));
                buttonPulse.Append(skillDetailUI.transform.DOBlendableScaleBy(Vector3.one * -0.04f, 0.4f).SetEase(Ease.InSine));

                // Add the delegate
                if (choiceInd == 0) {
                    Button btn = skillDetailUI.GetComponent<Button>();
                    btn.interactable = true;
                    btn.onClick.AddListener( 
                        delegate() {

                            // Already selected?
                            if (_choiceMade) return;

                            // Upgrade chosen stat
                            sgCharacter.bonusStats[choices[0]]++;

                            // Done playing
                            _choiceMade = true;
                        }
                    );
                }
                else {
                    Button btn = skillDetailUI.GetComponent<Button>();
                    btn.interactable = true;
                    btn.onClick.AddListener( 
                        delegate() {

                            // Already selected?
                            if (_choiceMade) return;

                            // Upgrade chosen stat
                            sgCharacter.bonusStats[choices[1]]++;

                            // Done playing
                            _choiceMade = true;
                        }
                    );
                }

                choiceInd = choiceInd + 1;
            }
        }

        // Show
        group.DOFade(1f, 0.1f);
        // Waits for the 0.1s fade-in to finish.
        yield return new WaitForSeconds(0.1f);

        // Intro dialog
        if (TutorialUI.I.Show("Battle.LevelUp")) {

            // If a tutorial opens, this waits for it to unpause the game, then pauses again to
            // hold play until a choice is made.
            while(GM.paused) {
                
                yield return 0;
            }
            GM.paused = true;
        }

        // Wait for user to select
        while(!_choiceMade) {
            // Polls each frame until a listener sets _choiceMade.
            yield return 0;
        }
        // Clears the pause set above, whether or not a tutorial was shown.
        GM.paused = false;

        GM.S.PlayClick();

        // Update the stat display
        StatusUI.I.SetHealth(sgCharacter.name, charSpec.ScaledHealth, charSpec.ScaledHealth);

        // Kill the scale
        buttonPulse.Kill(true);

        // Fades out before the choice widgets are removed.
        group.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.1f);

        // Destroy level up options
        for (int i = upgradeSelectionGrid.childCount - 1; i >= 0; i--) {
            // Empties the grid so the next level-up starts with no old choices.
            Destroy(upgradeSelectionGrid.GetChild(i).gameObject);
        }
    }

	private void CheckMaxLevelAchievement()
	{
	}

    public void OnDestroy()
    {
        // Clears the static so nothing keeps a reference to a destroyed panel.
        I = null;
    }
}
