/*
 * Runs the dialog screen: it slides a speech bubble and two character portraits in and out with
 * DOTween, types each text line character by character, and plays sounds, shakes and background
 * swaps between lines. ShowDialog stores a dialog id and a follow-up scene in static fields, then
 * loads the Dialog scene, where Start reads them and calls Show. Show opens the bubble and starts
 * NextLine, which runs non-text steps until a text line starts typing. Update then types
 * characters and turns clicks into speed-ups or the next NextLine. When the lines run out or skip
 * is pressed, DialogComplete sets GM.paused to false and loads the follow-up scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DialogUI : MonoBehaviour {
    /// <summary>
    /// Seconds per character; a value of 0 types a whole line in one frame, because Update's loop
    /// never pushes the timer above zero.
    /// </summary>
    private const float TYPE_TIME_INSTANT = 0f;
    private const float TYPE_TIME_FAST = 0.001f;
    private const float TYPE_TIME_NORMAL = 0.02f;

    /// <summary>
    /// Static so the values set by ShowDialog are still there for Start after the Dialog scene
    /// loads.
    /// </summary>
    private static string _dialogToPlay = string.Empty;
    private static string _nextScene = string.Empty;
    private static MusicPlayer _musicPlayer = null;

    public Image fadeImage;
    public RectTransform dialogBubble;
    public RectTransform characterLeft;
    public RectTransform characterRight;
    public Image background;
    public Image dialogIndicator;
    public Image dialogArrowLeft;
    public Image dialogArrowRight;
    public Image dialogPortraitLeft;
    public Image dialogPortraitRight;
    public Image dialogExpressionLeft;
    public Image dialogExpressionRight;
    public Text dialogCharacterName;
    public Text dialogText;

    private Sequence _dialogTween;
    private Tweener _characterLeftTween;
    private Tweener _characterRightTween;
    private Sequence _dialogIndicatorSequence;

    private string _currentText = string.Empty;
    private static Dialog _currentDialog = null;

    private int _currentChar = 0;
    private bool _hidden = false;
    private bool _typing = false;
    /// <summary>
    /// Set by SkipPressed and handled on the next Update, so the skip runs inside the frame loop.
    /// </summary>
    private bool _skipPressed = false;

    /// <summary>
    /// Clicks are ignored while this is above zero; Show and NextLine set it to 5 to block input
    /// until a text line clears it.
    /// </summary>
    private float _delayTimer = 0f;
    private float _typeTime = TYPE_TIME_NORMAL;
    private float _typeTimer = 0f;

    private AudioSource _typingSrc;
    private AudioClip _typingSnd;

    private AudioSource _realWorldSrc;
    private AudioClip _realWorldMusic;

    public static void ShowDialog(string dialog, string nextScene){
        _dialogToPlay = dialog;
        _nextScene = nextScene;

        //See if there's some music playing and, if so, make it persist
        _musicPlayer = FindObjectOfType<MusicPlayer>();
        // Keeps any playing MusicPlayer alive across the scene load; DialogComplete destroys it.
        if(_musicPlayer != null) DontDestroyOnLoad(_musicPlayer.gameObject);

        GM.AM.LoadLevel("Dialog");
    }

    public static bool DidShow(string dialog){
        // True once Show has set the event flag for this dialog id.
        return GM.SG.GetEvent("Dialog." + dialog);
    }

    public void Awake(){
        _typingSnd = Resources.Load<AudioClip>("Effects/dialog_typing");
        _typingSrc = gameObject.AddComponent<AudioSource>();
        _typingSrc.clip = _typingSnd;
        _typingSrc.loop = true;
        _typingSrc.playOnAwake = false;
        _typingSrc.volume = SoundManager.EffectVolume;

        _realWorldMusic = Resources.Load<AudioClip>("Music/Music_Reality");
        _realWorldSrc = gameObject.AddComponent<AudioSource>();
        _realWorldSrc.clip = _realWorldMusic;
        _realWorldSrc.loop = true;
        _realWorldSrc.playOnAwake = false;
        _realWorldSrc.volume = SoundManager.MusicVolume;

        _hidden = true;
        _typing = false;
        _delayTimer = 0;
        _typeTimer = _typeTime;

        Vector2 pos;

        pos = dialogBubble.anchoredPosition;

        // Not auto-killed, so it can be played forward to open and backward to close; reaching
        // either end calls TweenEnd, which finishes the dialog only when _hidden is set.
        _dialogTween = DOTween.Sequence().SetAutoKill(false)
            .OnComplete(TweenEnd)
            .OnRewind(TweenEnd);

        _dialogTween.Append(fadeImage.DOFade(0, 0.2f));

        // The bubble starts at y 800 and slides back to its layout position after the fade image
        // goes transparent.
        dialogBubble.anchoredPosition = new Vector2(dialogBubble.anchoredPosition.x, 800);
        _dialogTween.Append(dialogBubble.DOAnchorPos(pos, 0.2f));

        _dialogTween.Pause();

        pos = characterLeft.anchoredPosition;
        // Characters start 3000 units off screen to the left or right, so tween position 0 means
        // hidden and the tween's end means shown.
        characterLeft.anchoredPosition = new Vector2(-3000, characterLeft.anchoredPosition.y);
        _characterLeftTween = characterLeft.DOAnchorPos(pos, 0.2f).SetAutoKill(false);
        _characterLeftTween.Pause();

        pos = characterRight.anchoredPosition;
        characterRight.anchoredPosition = new Vector2(3000, characterRight.anchoredPosition.y);
        _characterRightTween = characterRight.DOAnchorPos(pos, 0.2f).SetAutoKill(false);
        _characterRightTween.Pause();

        // Loops forever: the indicator is shown for 0.5 s, then hidden for 0.2 s.
        _dialogIndicatorSequence = DOTween.Sequence().SetLoops(-1).SetAutoKill(false);
        _dialogIndicatorSequence.Append(dialogIndicator.DOFade(1, 0));
        _dialogIndicatorSequence.AppendInterval(0.5f);
        _dialogIndicatorSequence.Append(dialogIndicator.DOFade(0, 0));
        _dialogIndicatorSequence.AppendInterval(0.2f);
        _dialogIndicatorSequence.Pause();
        dialogIndicator.gameObject.SetActive(false);
    }

    public void Start(){
        // Nothing plays unless ShowDialog has set an id.
        if(_dialogToPlay != string.Empty){
            GM.S.DialogStart();
            StartCoroutine(Show(new Dialog(_dialogToPlay)));
        }
    }

    private void Update(){
        if(_skipPressed){
            _skipPressed = false;
            StopAllCoroutines();
            // Stops pending step and typing coroutines, then finishes the dialog at once; the 10 s
            // delay holds off clicks.
            _delayTimer = 10f;
            DialogComplete();
            return;
        }

        if(_delayTimer > 0) _delayTimer -= Time.deltaTime;

        if(_typing){
            // Counting down and typing happen on different frames. At 0.02 s per character, a
            // timer at 0.01 and a 0.05 s frame leave -0.04, and the next frame types three
            // characters, ending at 0.02.
            if(_typeTimer > 0){
                _typeTimer -= Time.deltaTime;
            }
            else{
                while(_typing && _typeTimer <= 0){
                    NextChar();
                    _typeTimer += _typeTime;
                }

                // Blocks clicks for 0.2 s after the line finishes.
                if(!_typing){
                    //Just wait a sec
                    _delayTimer = 0.2f;
                }
            }
        }

        // Clicks count only while the bubble is open and not tweening; the first click during
        // typing switches to fast typing, and a later click moves to the next step.
        if(!_hidden && Input.GetMouseButton(0) && _delayTimer <= 0 && !_dialogTween.IsPlaying()){
            if(_typing){
                _typeTime = TYPE_TIME_FAST;
                _delayTimer = 0.2f;
            }
            else{
                StartCoroutine(NextLine());
            }
        }
    }

    public IEnumerator Show(Dialog dlg){
        if(!_hidden) yield break;

        _hidden = false;
        gameObject.SetActive(true);

        _currentDialog = dlg;
        GM.paused = true;
        _delayTimer = 5;

        GM.SG.SetEvent("Dialog." + _currentDialog.id, true);

        // backgrounds[0] is the dialog's own background attribute.
        background.sprite = _currentDialog.spriteLookup[_currentDialog.backgrounds[0]];

        dialogArrowLeft.gameObject.SetActive(false);
        dialogArrowRight.gameObject.SetActive(false);

        yield return StartCoroutine(HideCharacter(-1, true));
        yield return StartCoroutine(HideCharacter(1, true));

        dialogCharacterName.text = string.Empty;
        dialogText.text = string.Empty;

        _currentDialog.Reset();
        _typing = false;

        _dialogTween.PlayForward();
        // An instant first line skips the opening animation; TweenEnd does nothing here because
        // _hidden is false.
        if(_currentDialog.PeekNextLine().instant){
            _dialogTween.Complete();
            TweenEnd();
        }
        else yield return _dialogTween.WaitForCompletion();

        StartCoroutine(NextLine());
    }

    private IEnumerator NextLine(){
        // Runs steps in order until a text line starts typing or the dialog runs out; the 5 s
        // delay blocks input meanwhile.
        Dialog.Line line = _currentDialog.NextLine();
        _delayTimer = 5;
        _typingSrc.Pause();

        while(line != null){
            switch(line.type){
                case Dialog.Line.Type.Text:
                    _currentText = GM.L._(line.content);
                    // Set to -1 so that the first NextChar shows position 0.
                    _currentChar = -1;
                    dialogIndicator.gameObject.SetActive(false);
                    _dialogIndicatorSequence.Pause();
                    _typeTime = line.instant ? TYPE_TIME_INSTANT : TYPE_TIME_NORMAL;
                    _typeTimer = 0;

                    yield return StartCoroutine(SetLine(line.portrait, line.expression, GM.L._(line.name), string.Empty, line.side));

                    _typing = true;
                    _delayTimer = 0;

                    // Voice clips play once; without one, the looping typing sound plays and
                    // NextChar pauses it when typing ends.
                    if(line.vo != null){
                        _typingSrc.loop = false;
                        _typingSrc.volume = SoundManager.VOEnabled ? 1f : 0;
                        _typingSrc.clip = line.vo;
                    }
                    else{
                        _typingSrc.loop = true;
                        _typingSrc.volume = SoundManager.EffectVolume * 0.6f;
                        _typingSrc.clip = _typingSnd;
                    }

                    _typingSrc.Play();
                    yield break;

                case Dialog.Line.Type.Hide:
                    yield return StartCoroutine(HideCharacter(line.side, false));
                break;

                case Dialog.Line.Type.Sound:
                    GM.S.PlayEffectOnce(_currentDialog.audioClips[line.content], 1f);
                break;

                case Dialog.Line.Type.Animation:
                    // Only shake is handled; other animation types are passed over.
                    if(line.content == "shake"){
                        RectTransform currentCharacter = line.side == 1 ? characterRight : characterLeft;

                        currentCharacter.DOPunchAnchorPos(Vector2.right * 30, 0.3f, 20);
                        Tweener bubbleShake = dialogBubble.DOPunchAnchorPos(Vector2.right * 30, 0.3f, 20);
                        if(!line.instant) yield return bubbleShake.WaitForCompletion();
                    }
                break;

                case Dialog.Line.Type.SwapBackground:
                    yield return StartCoroutine(SwapBackground(line.content));
                break;
            }

            line = _currentDialog.NextLine();
        }

        // Out of lines, so the bubble closes; its rewind calls TweenEnd and then DialogComplete.
        Hide(false);
    }

    private void NextChar()
    {
        _currentChar++;

        //Colour
        if (_currentChar < _currentText.Length && _currentText[_currentChar] == '[')
        {
            // A '[' at the position starts a tag that is jumped over: three characters when ']' is
            // two ahead, otherwise eight. With '[' at 4 and ']' at 6, the position becomes 7.
            if (_currentText[_currentChar + 2] == ']')
            {
                //Escape
                _currentChar = _currentChar + 3;
            }
            else
            {
                //Color
                _currentChar = _currentChar + 8;
            }
        }

        // Characters before the position show as they are and the rest is wrapped in a color tag;
        // for text of length 5, positions 0 to 5 render and position 6 ends typing.
        if (_currentChar <= _currentText.Length)
        {
            SetText(_currentText.Substring(0, _currentChar) + "<color=#fce26c>" + _currentText.Substring(_currentChar) + "</color>");
        }
        else
        {
            _typing = false;

            dialogIndicator.gameObject.SetActive(true);
            _dialogIndicatorSequence.Restart(true);
            _dialogIndicatorSequence.PlayForward();

            // A voice clip is left to play to its end.
            if (_typingSrc.loop) _typingSrc.Pause();
        }
    }

    private IEnumerator HideCharacter(int side, bool instant){
        Image currentPortrait = side == 1 ? dialogPortraitRight : dialogPortraitLeft;
        Image currentExpression = side == 1 ? dialogExpressionRight : dialogExpressionLeft;
        Tweener currentCharTweener = side == 1 ? _characterRightTween : _characterLeftTween;

        if(instant){
            currentCharTweener.Goto(0);
        }
        else if(currentCharTweener.fullPosition > 0){
            // Rewinds only if the character has moved in, so a side that is already hidden is not
            // animated.
            currentCharTweener.PlayBackwards();
            yield return currentCharTweener.WaitForRewind();
        }

        currentPortrait.gameObject.SetActive(false);
        currentExpression.gameObject.SetActive(false);
    }

    private IEnumerator ShowCharacter(string portrait, string expression, int side){
        Image currentPortrait = side == 1 ? dialogPortraitRight : dialogPortraitLeft;
        Image currentExpression = side == 1 ? dialogExpressionRight : dialogExpressionLeft;
        Tweener currentCharTweener = side == 1 ? _characterRightTween : _characterLeftTween;

        // A different portrait on a side that is already shown first slides the old one out.
        if (portrait != string.Empty && currentPortrait.gameObject.activeSelf && (currentPortrait.sprite == null || currentPortrait.sprite.name != portrait))
        {
            currentCharTweener.PlayBackwards();
            yield return currentCharTweener.WaitForRewind();
            currentPortrait.gameObject.SetActive(false);
        }

        if(expression != string.Empty){
            currentExpression.gameObject.SetActive(true);
            // blank, or a name missing from spriteLookup, leaves a cleared, transparent image.
            if(expression == "blank"){
                currentExpression.sprite = null;
                currentExpression.color = Color.clear;
            }
            else{
                Sprite expressionSp;
                if(_currentDialog.spriteLookup.TryGetValue(expression, out expressionSp)){
                    currentExpression.sprite = expressionSp;
                    currentExpression.color = Color.white;
                }
                else{
                    currentExpression.sprite = null;
                    currentExpression.color = Color.clear;
                    Debug.LogError("Missing Expression: " + expression);
                }
            }
        }

        // The slide-in runs only when the portrait was hidden, which includes right after the
        // slide-out above.
        if(portrait != string.Empty && !currentPortrait.gameObject.activeSelf){
            currentPortrait.gameObject.SetActive(true);
            if(portrait == "blank"){
                currentPortrait.sprite = null;
                currentPortrait.color = Color.clear;
            }
            else{
                Sprite portraitSp;
                if(_currentDialog.spriteLookup.TryGetValue(portrait, out portraitSp)){
                    currentPortrait.sprite = portraitSp;
                    currentPortrait.color = Color.white;
                }
                else{
                    currentPortrait.sprite = null;
                    currentPortrait.color = Color.clear;
                    Debug.LogError("Missing Portrait: " + portrait);
                }
            }

            currentCharTweener.PlayForward();
            yield return currentCharTweener.WaitForCompletion();
        }
    }

    private IEnumerator SetLine(string portrait, string expression, string cname, string text, int side){
        dialogArrowLeft.gameObject.SetActive(side < 0);
        dialogArrowRight.gameObject.SetActive(side > 0);

        if(cname != string.Empty){
            dialogCharacterName.text = cname.ToUpper() + ":";
            ClassUtils.ResetFont(dialogCharacterName);
        }
        else dialogCharacterName.text = string.Empty;

        // ResetFont runs while the box holds the full line; the box is then set to text, which
        // NextLine passes as empty before typing fills it.
        dialogText.text = _currentText;
        ClassUtils.ResetFont(dialogText);
        dialogText.text = text;

        yield return StartCoroutine(ShowCharacter(portrait, expression, side));
    }

    private void SetText(string text){
        dialogText.text = text;
    }

    public IEnumerator SwapBackground(string newBackground){
        // Both characters slide out before the screen fades.
        yield return StartCoroutine(HideCharacter(-1, false));
        yield return StartCoroutine(HideCharacter(1, false));

        // RealWorld brings in the reality music at a quarter of music volume over 0.5 s; any other
        // background fades that music out and stops it.
        if(newBackground == "RealWorld"){
            GM.S.FadeMusicOut();
            _realWorldSrc.Play();
            _realWorldSrc.volume = 0f;
            _realWorldSrc.DOFade(SoundManager.MusicVolume * 0.25f, 0.5f);    
        }
        else{
            GM.S.FadeMusicIn();
            _realWorldSrc.DOFade(0, 0.5f).OnComplete(_realWorldSrc.Stop);
        }

        // Fades to opaque, swaps the sprite and clears the bubble while the screen is covered,
        // then fades back over 0.5 s.
        Tweener fade = fadeImage.DOFade(1, 0.5f).SetRecyclable(true);
        yield return fade.WaitForCompletion();

        background.sprite = _currentDialog.spriteLookup[newBackground];

        dialogArrowLeft.gameObject.SetActive(false);
        dialogArrowRight.gameObject.SetActive(false);
        _dialogIndicatorSequence.Pause();
        dialogIndicator.gameObject.SetActive(false);

        dialogCharacterName.text = string.Empty;
        SetText(string.Empty);

        fade = fadeImage.DOFade(0, 0.5f).SetRecyclable(true);
        yield return fade.WaitForCompletion();
    }

    //Hide stuff
    private void Hide(bool instant = false){
        // instant jumps the bubble tween to its start and finishes at once; otherwise the rewind's
        // OnRewind callback finishes it.
        if(!_hidden){
            _hidden = true;
            if(instant){
                _dialogTween.Goto(0);
                TweenEnd();
            }
            else _dialogTween.PlayBackwards();
        }
    }

    private void TweenEnd(){
        // Both tween ends land here; only a close, with _hidden set, completes the dialog.
        if(_hidden){
            DialogComplete();
        }
    }

    private void DialogComplete(){
        GM.paused = false;

        _currentDialog = null;
        _dialogToPlay = string.Empty;

        // Clears the sprite on every child Image, including the portraits and the background.
        Image[] images = GetComponentsInChildren<Image>();
        foreach(Image img in images){
            img.sprite = null;
        }

        if(_musicPlayer != null) Destroy(_musicPlayer.gameObject);

        GM.S.DialogComplete();

        // _nextScene is cleared before loading so the follow-up scene loads only once.
        if(_nextScene != string.Empty){
            string next = _nextScene;
            _nextScene = string.Empty;
            GM.AM.LoadLevel(next);
        }
    }

    public void SkipPressed(){
        _skipPressed = true;
    }

    public void OnDestroy(){
        // These tweens were made without auto-kill, so they are killed here.
        _dialogTween.Kill();
        _characterLeftTween.Kill();
        _characterRightTween.Kill();
        _dialogIndicatorSequence.Kill();
    }
}
