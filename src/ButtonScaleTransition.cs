/*
 * Scales a button toward a set factor while a pointer is held on it and back on release, but only
 * while the button is interactable. The tween is built once from the scale at Awake and uses
 * unscaled time, so it still runs when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Serialization;

[RequireComponent(typeof(Button))]
public class ButtonScaleTransition : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public float transitionScale;
    public float transitionTime;
    Button _btn;

    Tweener _transitionTween;
    public void Awake() {
        _btn = GetComponent<Button>();
		_transitionTween = transform.DOScale(transform.localScale * transitionScale, transitionTime).SetUpdate(true).SetAutoKill(false).Pause();
    }

    public void OnEnable() {
        // Re-enabling resets the tween to its start, so a button disabled mid-press does not come
        // back scaled.
        _transitionTween.fullPosition = 0f;
        _transitionTween.Pause();
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (_btn.IsInteractable()) {
            _transitionTween.PlayForward();
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (_btn.IsInteractable()) {
            _transitionTween.PlayBackwards();
        }
    }
}
