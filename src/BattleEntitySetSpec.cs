/*
 * Stores entity names with parallel counts and draws one at random, weighted by those counts. The
 * total is summed when the asset is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Serialization = UnityEngine.Serialization;

[System.Serializable]
public class BattleEntitySetSpec : ScriptableObject {
	/// <summary>
	/// Entries in entities and count pair up by index.
	/// </summary>
	[HideInInspector, Serialization.FormerlySerializedAs("enemies")] public List<string> entities;
	[HideInInspector] public List<int> count;

	public int countTotal { get; private set; }

	public void OnEnable() {
		countTotal = 0;
		for(int i = 0;  i < count.Count;  i++) {
			countTotal += count[i];
		}
	}

	public string PickRandom() {
		// Each name is repeated by its count; for A with count 2 and B with count 1, the array is
		// [A, A, B].
		string[] pickArr = new string[countTotal];

		int j = 0;
		for(int i = 0; i < entities.Count; i++) {
			for(int k = 0; k < count[i]; k++) {
				pickArr[j] = entities[i];
				j++;
			}
		}
		return pickArr.PickRandom();
	}
}
