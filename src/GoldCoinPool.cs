using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out gold coins, reusing the ones that have landed and hidden themselves.
/// </summary>
public class GoldCoinPool : MonoBehaviour {
	public static GoldCoinPool I;

	public BattleGoldCoin coinPrefab;

	List<BattleGoldCoin> _coins = new List<BattleGoldCoin>();

	void Awake() {
		I = this;
	}

	public BattleGoldCoin SpawnNext(Vector3 pos) {
		BattleGoldCoin coin = _coins.Find(c => !c.gameObject.activeSelf);
		if (coin == null) {
			coin = Instantiate(coinPrefab);
			coin.transform.SetParent(transform, false);
			_coins.Add(coin);
		}
		coin.transform.position = pos;
		coin.gameObject.SetActive(true);
		return coin;
	}
}
