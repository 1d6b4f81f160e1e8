using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Shop scene: skill and stat upgrades bought with the saved gold, and the way back to the
/// voyage.
/// </summary>
public class ShopUI : MonoBehaviour {
	public static ShopUI I;

	public ShopItemSpec[] items;
	public Button itemPrefab;
	public VerticalLayoutGroup itemList;

	public void Awake() {
		I = this;
	}

	public void Start() {
		StatusUI.I.goldGroup.alpha = 1f;
		TutorialUI.I.Show("Shop.Intro");
		ListItems();
	}

	public void OnDestroy() {
		I = null;
	}

	/// <summary>
	/// A row for each item on offer: a skill upgrade while its skill is unlocked and not yet
	/// upgraded, and every stat upgrade. A row takes a click only while the gold covers its cost.
	/// </summary>
	public void ListItems() {
		for (int i = itemList.transform.childCount - 1; i >= 0; i--) {
			Destroy(itemList.transform.GetChild(i).gameObject);
		}

		foreach (ShopItemSpec item in items) {
			if (item.skill != null && (!item.skill.Unlocked || item.skill.Upgraded)) {
				continue;
			}

			ShopItemSpec localItem = item;     // Need local copy because of closure
			Button row = Instantiate(itemPrefab);
			row.transform.Find("Name").GetComponent<Text>().text = GM.L._(item.itemName);
			row.transform.Find("Description").GetComponent<Text>().text = GM.L._(item.itemDescription);
			row.transform.Find("Cost").GetComponent<Text>().text = item.itemCost.ToString();
			row.interactable = GM.SG.gold >= item.itemCost;
			row.transform.SetParent(itemList.transform, false);
			row.onClick.AddListener(delegate() {
				Buy(localItem);
			});
		}
	}

	/// <summary>
	/// A skill item upgrades its skill; a stat item raises that stat of every hero.
	/// </summary>
	void Buy(ShopItemSpec item) {
		GM.S.PlayClick();
		GM.SG.gold -= item.itemCost;
		if (item.skill != null) {
			item.skill.Upgrade();
		} else {
			foreach (SGCharacter sgCharacter in GM.SG.characters.Values) {
				sgCharacter.bonusStats[(int)item.stat] += item.statAmount;
				StatusUI.I.SetHealth(sgCharacter.name, sgCharacter.BaseHealth + sgCharacter.bonusStats[GM.STAT_COURAGE], sgCharacter.BaseHealth + sgCharacter.bonusStats[GM.STAT_COURAGE]);
			}
		}
		GM.SG.SaveToDisk();
		StatusUI.I.UpdateGold(true);
	}

	public void MapClick() {
		GM.AM.LoadLevel("Map");
	}
}
