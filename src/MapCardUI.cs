/*
 * Displays one map card in the hand and turns pointer input into hover, drag and play actions.
 * AssignCard fills text, art and type styling from the card's spec, and MapUI calls
 * RepositionFinished after layout to record the resting pose that hover and cancelled drags return
 * to. BeginDragDetect arms detection, and once the pointer has moved far enough Update makes the
 * card follow the mouse. Drag tints the card when it is over MapUI's drop area, and EndDrag either
 * fades it out and hands it to MapManager.UseCard or tweens it back. A static flag shared by every
 * instance blocks hover on all cards while one is being dragged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class MapCardUI : MonoBehaviour {
	public Sprite moveCardBackground;
	public Sprite defendCardBackground;
	public Sprite eventCardBackground;
	public CanvasGroup cardCanvasGroup;
	public Touchable cardTouchable;
	public Image cardHighlight;
	public Image cardBackground;
	public Text cardText;
	public Image cardTypeBackground;
	public Text cardTypeText;
	public Image cardImage;
	public Image cardSpecialImage;
	
	public Text cardDetailText;
	public Image cardBackImage;

	/// <summary>
	/// DEFEND_COLOR is also the tint Drag applies when the card is over the drop area.
	/// </summary>
	static readonly Color DEFEND_COLOR = new Color(1f, 0.576f, 0.231f);
	static readonly Color MOVEMENT_COLOR = new Color(0.56f, 0.223f, 0.917f);
	static readonly Color EVENT_COLOR = new Color(0.4f, 0.334f, 0.227f);
	static readonly Color BATTLE_COLOR = new Color(0.65f, 0.17f, 0.184f);
	static readonly Color EXPLORE_COLOR = new Color(0.184f, 0.82f, 0.44f);
	static readonly Color DISABLED_COLOR = new Color(0f,0f,0f,0.5f);

	/// <summary>
	/// Scales for a card at full size, in the hand and lying on the deck; MapUI uses all three
	/// while drawing and laying out cards.
	/// </summary>
	public static readonly Vector3 VIEWING_SIZE = new Vector3(1,1,1);
	public static readonly Vector3 IN_HAND_SIZE = new Vector3(0.4f, 0.4f, 1f);
	public static readonly Vector3 ON_DECK_SIZE = new Vector3(0.28f, 0.28f, 1f);

	/// <summary>
	/// True while any card follows the mouse, so MouseOver and MouseOut on every card return early;
	/// the Awake of any new instance clears it.
	/// </summary>
	static bool _cardDragging = false;

	public AudioClip mouseOver;

	private bool _flipped;
	/// <summary>
	/// While set, the gesture is not yet a drag: Drag does nothing and EndDrag only clears it.
	/// </summary>
	private bool _dragDetection;
	private float _dragDetectionDistance;
	private Vector2 _dragDetectionMousePos;
	private bool _dragSelected;
	private bool _mouseFollow;
	private bool _mouseOver;

	private Vector3 _mouseFollowVel;

	/// <summary>
	/// Hand order to restore in EndDrag, because StartDrag moves the card to the last sibling so it
	/// draws on top.
	/// </summary>
	private int _siblingIndex;

	/// <summary>
	/// Resting pose captured by RepositionFinished; hover offsets from it and a cancelled drag
	/// tweens back to it.
	/// </summary>
	private Vector2 _storedAnchoredPos;
	private Vector3 _storedRot;
	private Vector3 _storedScale;
	
	public MapUI mapUI { private get; set; }
	public RectTransform rectTr { get; private set; }
	/// <summary>
	/// While true and not following the mouse, Update turns a face-down card face up once it has
	/// rotated to face forward.
	/// </summary>
	public bool checkFlip { private get; set; }

	public MapCard card { get; private set; }

	/// <summary>
	/// Selectability is stored as the highlight's active state; setting it also resets the tint
	/// that Drag may have changed.
	/// </summary>
	public bool Selectable {
		get {
			return cardHighlight.gameObject.activeSelf; 
		}
		set {
			cardHighlight.gameObject.SetActive(value);
			cardHighlight.color = Color.white;
		}
	}

	/// <summary>
	/// When interaction is turned off during a hover, MouseOut must run before the flag changes,
	/// because MouseOut returns early once the card is not interactable.
	/// </summary>
	public bool Interactable {
		private get {
			return cardTouchable.interactable;
		}
		set {
			if (!value && _mouseOver) {
				MouseOut();
			}
			cardTouchable.interactable = value;
		}
	}
	
	/// <summary>
	/// Reuses the back image with a half-transparent black tint as a dim overlay; clearing it hides
	/// the back and restores white.
	/// </summary>
	public bool Disabled {
		set {
			cardBackImage.gameObject.SetActive(value);
			cardBackImage.color = value ? DISABLED_COLOR : Color.white;
		}
	}

	public void Awake() {
		rectTr = (RectTransform)transform;
		_cardDragging = false;
		cardBackImage.gameObject.SetActive(false);
		if (cardSpecialImage != null) {
			cardSpecialImage.gameObject.SetActive(false);
		}

		// On a 1080-pixel-high screen the pointer must travel more than 54 pixels before a drag
		// begins.
		_dragDetectionDistance = Screen.height * 0.05f; // 5% of height
		Selectable = false;
	}

	public void Update() {
		if (_dragDetection && Vector2.Distance(Input.mousePosition, _dragDetectionMousePos) > _dragDetectionDistance) {
			StartDrag();
			_dragDetection = false;
		}

		if (_mouseFollow) {
			rectTr.position = Vector3.SmoothDamp(rectTr.position, Input.mousePosition, ref _mouseFollowVel, 0.03f);
			// Tilts the card against its horizontal offset: at anchored x = 768 the angle is 768 /
			// 1536 * -10 = -5 degrees.
			rectTr.localEulerAngles = new Vector3(0, 0, rectTr.anchoredPosition.x / 1536f * -10f);
		} else if (checkFlip) {
			// A drawn card starts rotated 180 degrees about Y, so the dot is negative; once the
			// rotation back passes 90 degrees the dot turns positive and Flip removes the back.
			float viewingDot = Vector3.Dot(rectTr.forward, Vector3.forward);
			if (_flipped && viewingDot > 0)
				Flip();
		}
	}

	public void Start() {
		_siblingIndex = transform.GetSiblingIndex();
	}

	public void Fade() {
		cardCanvasGroup.DOFade(0, 0.5f).OnComplete(() => Destroy(gameObject));
	}

	/// <summary>
	/// With assignUI false the card's contents are shown without pointing card.ui here; MapUI's
	/// detail cards use this so card.ui stays on the hand card.
	/// </summary>
	public void AssignCard(MapCard assignedCard, bool assignUI = true)
	{
		card = assignedCard;
		if (assignUI)
			card.ui = this;

		cardText.text = GM.L._(assignedCard.spec.cardName);
		cardDetailText.text = GM.L._(assignedCard.spec.cardDescription);
		cardImage.sprite = assignedCard.spec.image;
		cardTypeText.color = Color.white;
		if (cardSpecialImage != null) {
			cardSpecialImage.gameObject.SetActive(false);
		}
		// Battle and Explore reuse the event background with their own band colour; any type not
		// listed gets the defend styling.
		switch (assignedCard.spec.type) {
			case MapCard.Type.Movement:
				cardTypeBackground.color = MOVEMENT_COLOR;
				cardTypeText.text = GM.L._("MapCard.MovementU");
				cardBackground.sprite = moveCardBackground;
				break;
			case MapCard.Type.Event:
				cardTypeBackground.color = EVENT_COLOR;
				cardTypeText.text = GM.L._("MapCard.EventU");
				cardBackground.sprite = eventCardBackground;
				break;
			case MapCard.Type.Battle:
				cardTypeBackground.color = BATTLE_COLOR;
				cardTypeText.text = GM.L._("MapCard.BattleU");
				cardBackground.sprite = eventCardBackground;
				break;
			case MapCard.Type.Explore:
				cardTypeBackground.color = EXPLORE_COLOR;
				cardTypeText.text = GM.L._("MapCard.ExploreU");
				cardBackground.sprite = eventCardBackground;
				break;
			// ResponseAny uses a clear band, text coloured like the card name, and shows the
			// special image.
			case MapCard.Type.ResponseAny:
				cardTypeBackground.color = Color.clear;
				cardTypeText.text = GM.L._("MapCard.DefendU");
				cardTypeText.color = cardText.color;
				cardBackground.sprite = defendCardBackground;
				cardSpecialImage.gameObject.SetActive(true);
				break;
			default:
				cardTypeBackground.color = DEFEND_COLOR;
				cardTypeText.text = GM.L._("MapCard.DefendU");
				cardBackground.sprite = defendCardBackground;
				break;
		}
	}

	public void Flip() {
		_flipped = !_flipped;
		cardBackImage.gameObject.SetActive(_flipped);
	}

	/// <summary>
	/// Keeps the stored index in step with the real sibling order so EndDrag can restore it.
	/// </summary>
	public void SetZPosition(int p) {
		_siblingIndex = p;
		rectTr.SetSiblingIndex(p);
	}

	public void ClearCard() {
		card.ui = null;
	}
	
	/// <summary>
	/// Called when MapUI's layout tween ends; interaction comes back only after the settled pose is
	/// stored, since RepositionCards turned it off.
	/// </summary>
	public void RepositionFinished() {
		_storedAnchoredPos = rectTr.anchoredPosition;
		_storedRot = rectTr.localEulerAngles;
		_storedScale = rectTr.localScale;
		Interactable = true;
	}

	public void BeginDragDetect() {
		if (!Selectable) {
			return;
		}

		_dragDetection = true;
		_dragDetectionMousePos = Input.mousePosition;
	}

	private void StartDrag() {
		if (!Selectable) {
			return;
		}

		// MouseOut runs before _cardDragging is set, because it ignores calls while any card is
		// dragging and the hover lift and detail view must be undone first.
		MouseOut();

		rectTr.SetAsLastSibling();

		_dragSelected = false;
		_cardDragging = true;

		_mouseFollow = true;

		mapUI.ShowDropArea();

		rectTr.DOScale(VIEWING_SIZE, 0.3f);

		mapUI.HideCardDetail(this);
	}

	public void Drag() {
		if (!Selectable || _dragDetection) {
			return; // do nothing if not selectable or drag not started yet
		}

		// Recomputed on every call; the last value decides in EndDrag whether the card is played.
		_dragSelected = mapUI.IsMouseOverDropArea();
		Image backLight = mapUI.cardDropAreaImage;

		Color color = _dragSelected ? DEFEND_COLOR : Color.white;
		cardHighlight.color = color;
		backLight.color = color;
	}

	public void EndDrag() {
		
		// A release before the threshold only cancels detection; the card never left its place.
		if (!Selectable || _dragDetection) {
			_dragDetection = false;
			return; // do nothing if not selectable or drag not started yet
		}

		rectTr.SetSiblingIndex(_siblingIndex);
		
		_mouseFollow = false;
		_cardDragging = false;
		mapUI.HideDropArea();
		
		// Played only when dropped on the area while the game is not paused, or when
		// TutorialUI.CheckWaitFor("mapcard") holds.
		if (_dragSelected && (!GM.paused || TutorialUI.CheckWaitFor("mapcard"))) {
			// used card!
			Interactable = false;

			cardHighlight.color = Color.white;
			// Interaction goes off first so no hover fires during the fade; MapManager.UseCard
			// runs only after the fade completes.
			cardCanvasGroup.DOFade(0, 0.5f).OnComplete(DragSelect);
		} else {
			// Otherwise tween back to the pose stored by RepositionFinished.
			rectTr.DOAnchorPos(_storedAnchoredPos, 0.3f);
			rectTr.DOLocalRotate(_storedRot, 0.3f);
			rectTr.DOScale(_storedScale, 0.3f);
		}
	}

	private void DragSelect() {
		MapManager.I.UseCard(this.card);
	}

	public void MouseOver() {
		if (_cardDragging || !Interactable) {
			return;
		}

		GM.S.PlayEffectOnce(mouseOver);

		// Lifts the card 80 units along its own rotated up axis, so a tilted hand card slides out
		// along its tilt; an unrotated card moves straight up by 80.
		rectTr.anchoredPosition = _storedAnchoredPos + (Vector2)(rectTr.rotation * Vector3.up * 80);
		
		mapUI.ShowCardDetail(this);

		_mouseOver = true;
	}

	public void MouseOut() {
		if (_cardDragging || !Interactable) {
			return;
		}

		rectTr.anchoredPosition = _storedAnchoredPos;
		
		mapUI.HideCardDetail(this);

		_mouseOver = false;
	}
}
