/*
 * Runs the map screen's card hand and its surrounding controls, passing buy, skip, card and dice
 * actions on to MapManager. AddCardUI parents each card under cardContainer with a sibling index
 * equal to its list position, and RepositionCards fans the hand out, each card re-enabling itself
 * when its tween ends. Awake builds two cards, takes them out of the list, and reuses them as the
 * large detail view that ShowCardDetail fills from one hovered card at a time. DrawCardAnim turns
 * a new card from the deck face up at the centre and then calls back, and card-select mode dims
 * every card that is not selectable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapUI : MonoBehaviour {
	public Text diceResultText;
	public Text bossDistanceText;
	public Text statusText;
	public BannerUI bannerUI;
	public DiceUI diceUI;
	public Image cardSelectOverlay;
	public Image cardDropAreaImage;
	public MapCardUI cardUI_ActionMove_Prefab;
	public MapCardUI cardUI_Event_Prefab;
	public RectTransform cardWindow;
	public RectTransform cardContainer;
	public RectTransform cardDeckPanelPos;
	public RectTransform cardDeckImagePos;
	private Vector2 _cardWindowPos;
	/// <summary>
	/// Hand cards in display order; the index is both the sibling index and the fan slot in
	/// RepositionCards. The two detail cards are not kept here.
	/// </summary>
	private readonly List<MapCardUI> _cardUIList = new List<MapCardUI>(10);

	public MapCardSpec defaultActionCardSpec;
	public MapCardSpec defaultEventCardSpec;

	/// <summary>
	/// Whichever detail card is showing, or null; while set it blocks ShowCardDetail so only one
	/// detail is open.
	/// </summary>
	private MapCardUI _displayCard;
	private MapCardUI _displayActionCard;
	private MapCardUI _displayEventCard;

	public Button buyButton;
	public GameObject buyButtonImage;
	public GameObject skipButton;

	public Image statusManOverboardImage;
	public Image statusSirensImage;

	public ConfirmUI confirmUIPrefab;
	ConfirmUI _confirmUI;

	[Header("Dice Values")]
	public Sprite[] dice1ValueSprites;
	public Sprite[] dice2ValueSprites;

	[Header("Sounds")]
	public AudioClip skipClickSnd;

	public void Awake() {
		buyButton.enabled = false;
		buyButtonImage.SetActive(false);
		skipButton.SetActive(false);
		cardDropAreaImage.gameObject.SetActive(false);
		cardSelectOverlay.gameObject.SetActive(false);
		// Shown position; HideCards slides down from it and ShowCards returns to it.
		_cardWindowPos = cardWindow.anchoredPosition;

		// create default cards
		
		// action card
		AddCardUI(new MapCard(defaultActionCardSpec));
		// AddCardUI builds the card through the normal path; it is then moved under cardWindow and
		// dropped from the list so hand layout and select mode skip it, and blocksRaycasts is off
		// so it does not catch the pointer meant for hand cards.
		_displayActionCard = _cardUIList.Last1();
		_displayActionCard.rectTr.SetParent(cardWindow, false);
		_displayActionCard.Interactable = false;
		_displayActionCard.cardCanvasGroup.blocksRaycasts = false;
		_cardUIList.Remove(_displayActionCard);

		// event card
		AddCardUI(new MapCard(defaultEventCardSpec));
		_displayEventCard = _cardUIList.Last1();
		_displayEventCard.rectTr.SetParent(cardWindow, false);
		_displayEventCard.Interactable = false;
		_displayEventCard.cardCanvasGroup.blocksRaycasts = false;
		_cardUIList.Remove(_displayEventCard);

		_displayActionCard.gameObject.SetActive(false);
		_displayEventCard.gameObject.SetActive(false);

		_confirmUI = Instantiate(confirmUIPrefab);
		_confirmUI.transform.SetParent(this.transform, false);
	}

	public void Start() {
		diceUI.clickAction = MapManager.I.ClickDice;
	}

	public void SetStatus(string statusMessage) {
		statusText.text = statusMessage;
	}

	public void HideStatus() {
		statusText.text = string.Empty;
	}

	public void ShowBuy() {
		buyButton.enabled = true;
		buyButtonImage.SetActive(true);
	}

	public void HideBuy() {
		buyButton.enabled = false;
		buyButtonImage.SetActive(false);
	}

	public void ClickBuy() {
		MapManager.I.BuyCard();
	}

	public void ShowSkip() {
		skipButton.SetActive(true);
	}

	public void HideSkip() {
		skipButton.SetActive(false);
	}

	public void ClickSkip() {
		GM.S.PlayEffectOnce(skipClickSnd);

		MapManager.I.UseCard(null);
	}

	/// <summary>
	/// d1Num and d2Num index the sprite arrays directly and must lie within each array.
	/// </summary>
	public void ShowDiceValues(int d1Num, int d2Num) {
		diceUI.ShowDice(dice1ValueSprites[d1Num], dice2ValueSprites[d2Num]);
	}

	public void SetBossDistance(int dist) {
		// Negative distances are shown as 0.
		if (dist < 0) { 
			dist = 0;
		}

		bossDistanceText.text = GM.L._("Map.Status.BossDistance") + " " + dist;
	}

	public void ShowCards() {
		cardWindow.DOAnchorPos(_cardWindowPos, 0.5f);
	}

	public void HideCards() {
		// Slides the window down by 30% of its height: a 400-unit-tall window moves 120 units
		// below its shown position.
		cardWindow.DOAnchorPos(new Vector2(_cardWindowPos.x, _cardWindowPos.y - (cardWindow.rect.height * 0.3f)), 0.5f);
	}

	public void ShowCardDetail(MapCardUI cardUI) {
		if (_displayCard != null) {
			return; // don't show card UI when another card UI is displayed
		}

		// get the display card
		_displayCard = cardUI.card.spec.IsActionCard ? _displayActionCard : _displayEventCard;

		_displayCard.AssignCard(cardUI.card, false);
		_displayCard.rectTr.anchoredPosition = new Vector2(cardUI.rectTr.anchoredPosition.x, 800);
		_displayCard.gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes whatever detail is open whatever card is passed, which lets StartDrag clear the view
	/// before dragging.
	/// </summary>
	public void HideCardDetail(MapCardUI cardUI) {
		if (_displayCard == null) {
			return;
		}

		_displayCard.gameObject.SetActive(false);
		_displayCard = null;
	}

	/// <summary>
	/// Affects only hand cards in _cardUIList, never the two detail cards.
	/// </summary>
	public bool CardsInteractable {
		set {
			foreach (var cardUI in _cardUIList) {
				cardUI.Interactable = value;
			}
		}
	}

	public bool CardsSelectable {
		set {
			foreach (var cardUI in _cardUIList) {
				cardUI.Selectable = value;
			}
		}
	}

	public void SetCardsSelectableByType(MapCard.Type type, bool value) {
		foreach (var cardUI in _cardUIList) {
			if (cardUI.card.spec.type == type) {
				cardUI.Selectable = value;
			}
		}
	}

	/// <summary>
	/// Event, Battle and Explore cards use the event prefab; every other type uses the action/move
	/// prefab.
	/// </summary>
	private MapCardUI CardUIPrefabFromType(MapCard card)
	{
		return card.spec.type == MapCard.Type.Event || card.spec.type == MapCard.Type.Battle || card.spec.type == MapCard.Type.Explore ? cardUI_Event_Prefab : cardUI_ActionMove_Prefab;
	}

	public delegate void DrawCardAnimCallback(MapCard card);
	/// <summary>
	/// The card is placed face down on the deck slot, rotated 180 degrees about Y and 270 about Z
	/// at deck scale, then reparented here keeping its world pose. Over one second it eases to (0,
	/// 150) at full scale with zero rotation while checkFlip turns it face up midway; then it moves
	/// to sibling 0 and plays its sound. It is not added to the hand list here.
	/// </summary>
	public void DrawCardAnim(MapCard card, DrawCardAnimCallback callback = null) {
		var cardUI = Instantiate(CardUIPrefabFromType(card));
		cardUI.name = card.spec.name + "_UI";
		cardUI.AssignCard(card);
		cardUI.rectTr.SetParent(cardDeckPanelPos, false);
		cardUI.rectTr.anchoredPosition = cardDeckImagePos.anchoredPosition + new Vector2(-10, 20);
		cardUI.rectTr.eulerAngles = new Vector3(0,180, 270);
		cardUI.rectTr.localScale = MapCardUI.ON_DECK_SIZE;
		cardUI.Flip();
		cardUI.rectTr.SetParent(transform, true);

		cardUI.Interactable = false;
		cardUI.checkFlip = true;

		// Tied to the whole sequence, so the callback fires after the one-second hold appended
		// below, not when the movement ends.
		var s = DOTween.Sequence().OnComplete(()=> {
			if (callback != null) {
				callback(card);
			}
		});
		// add to the sequence the animations
		s.Append(cardUI.rectTr.DOAnchorPos(new Vector2(0,150), 1f).SetEase(Ease.OutCubic));
		s.Join(cardUI.rectTr.DOScale(MapCardUI.VIEWING_SIZE, 1));
		s.Join(cardUI.rectTr.DORotate(Vector3.zero, 1));
		
		s.AppendCallback(()=> {
			cardUI.rectTr.SetSiblingIndex(0);
			cardUI.checkFlip = false;
			GM.S.PlayEffectOnce(card.spec.sound);
		});
		s.AppendInterval(1f);
		s.Play();
	}

	/// <summary>
	/// Dims cards by their current Selectable state, so selectability has to be set before this
	/// call.
	/// </summary>
	public void StartCardSelect() {
		cardSelectOverlay.gameObject.SetActive(true);

		foreach (var cardUI in _cardUIList) {
			cardUI.Disabled = !cardUI.Selectable;
		}
	}

	public void EndCardSelect() {
		cardSelectOverlay.gameObject.SetActive(false);

		foreach (var cardUI in _cardUIList) {
			cardUI.Disabled = false;
		}
	}

	public bool IsMouseOverDropArea() {
		// Maps the mouse position into the drop image's local space and tests it against the
		// image's rect.
		var mousePos = (Vector2)cardDropAreaImage.rectTransform.InverseTransformPoint(Input.mousePosition);
		return cardDropAreaImage.rectTransform.rect.Contains(mousePos);
	}
	
	public void ShowDropArea() {
		cardDropAreaImage.color = Color.white;
		cardDropAreaImage.gameObject.SetActive(true);

		// The tutorial hint is hidden during the drag and shown again in HideDropArea.
		if (TutorialUI.CheckWaitFor("mapcard")) {
			TutorialUI.I.TempHide();
		}
	}

	public void HideDropArea() {
		cardDropAreaImage.gameObject.SetActive(false);

		if (TutorialUI.CheckWaitFor("mapcard")) {
			TutorialUI.I.TempShow();
		}
	}

	public void AddCardUI(MapCard card) {
		var cardUI = Instantiate(CardUIPrefabFromType(card));
		cardUI.name = card.spec.name + "_UI";

		cardUI.AssignCard(card);
		
		AddCardUI(cardUI);
	}

	/// <summary>
	/// The new card goes at the end, with sibling index equal to the list count before the add;
	/// layout is left to RepositionCards.
	/// </summary>
	public void AddCardUI(MapCardUI cardUI, bool worldPositionStays = false) {
		cardUI.mapUI = this;
		cardUI.transform.SetParent(cardContainer, worldPositionStays);
		cardUI.SetZPosition(_cardUIList.Count);
		_cardUIList.Add(cardUI);
	}

	public void RemoveCardUI(MapCardUI cardUI) {
		// The list entry is removed at once while the object is destroyed after a 0.2-second fade,
		// so the remaining cards reflow straight away.
		cardUI.cardCanvasGroup.DOFade(0, 0.2f).OnComplete(()=>Destroy(cardUI.gameObject));
		_cardUIList.Remove(cardUI);

		RepositionCards();
	}

	/// <summary>
	/// Unlike RemoveCardUI, no reposition follows.
	/// </summary>
	public void RemoveAllCardUIs() {
		while (_cardUIList.Count > 0) {
			var cardUI = _cardUIList.Last1();
			_cardUIList.Remove(cardUI);
			cardUI.cardCanvasGroup.DOFade(0, 0.2f).OnComplete(()=>Destroy(cardUI.gameObject));
		}
	}
	
	/// <summary>
	/// Centres the fan on 0: with 4 cards idx runs -1.5, -0.5, 0.5, 1.5, giving x = -180, -60, 60,
	/// 180, y = -15, -5, -5, -15 and rotation 6, 2, -2, -6 degrees. Cards stay non-interactable
	/// until each position tween calls RepositionFinished.
	/// </summary>
	public void RepositionCards() {		
		CardsInteractable = false;
		
		float idx = (_cardUIList.Count-1) / -2f;

		for (int i = 0; i < _cardUIList.Count; ++i) {
			var cardUI = _cardUIList[i];
			cardUI.SetZPosition(i);
			cardUI.rectTr.DOAnchorPos(new Vector3(120*idx, -10 * Mathf.Abs(idx), 0), 0.5f).SetDelay(0.1f).OnComplete(cardUI.RepositionFinished);
			cardUI.rectTr.DOLocalRotate(new Vector3(0, 0, -4*idx), 0.5f).SetDelay(0.1f);
			if (cardUI.rectTr.localScale.magnitude > 0.5f) {
				cardUI.rectTr.DOScale(MapCardUI.IN_HAND_SIZE, 0.5f).SetDelay(0.1f);
			}
			idx += 1;
		}
	}

	public void ShopConfirm(Action<bool> confirmCallback) {
		// The first-visit text is used until the tutorial has shown Shop.Intro; only that call
		// passes true as the last argument.
		bool firstVisit = !TutorialUI.DidShow("Shop.Intro");

		if (firstVisit) {
			_confirmUI.Show(GM.L._("Shop.VisitShopFirstTime"), string.Empty, confirmCallback, true);
		} else {
			_confirmUI.Show(GM.L._("Shop.VisitShop"), string.Empty, confirmCallback, false);
		}
	}
}
