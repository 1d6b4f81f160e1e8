using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Map scene's controller; MapGen hands it the route and activates it.
/// </summary>
public class MapManager : MonoBehaviour {
	public static MapManager I;

	public MapPath path;
	public MapBoardSpec mapBoard;
	public bool newBoard;

	public void ClickDice() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void UseCard(MapCard card) {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void BuyCard() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void SaveCards() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public IEnumerator MapAddXP(int xp) {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void DebugBattle() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void DebugExplore() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void DebugShop() {
		throw new NotImplementedException("issue 6: Map voyage");
	}

	public void DebugSkipToBoss() {
		throw new NotImplementedException("issue 6: Map voyage");
	}
}
