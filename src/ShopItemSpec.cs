/*
 * Asset data for one shop item: name, description, cost and icons, plus a skill and a stat with an
 * amount.
 */
using UnityEngine;

[System.Serializable]
public class ShopItemSpec : ScriptableObject {
	[Header("Description")]
	public string itemName;
	public string itemDescription;
	public int itemCost = 0;
    public Sprite itemIcon;
    public Sprite itemBigIcon;

    [Header("Skill Upgrade")]
    public BattleSkillSpec skill;

	[Header("Stat Upgrade")]
	public GM.STAT stat;
	public int statAmount;

}
