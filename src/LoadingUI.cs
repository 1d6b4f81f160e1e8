/*
 * Keeps a hidden scene instance that Show reveals once, then clears so later calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour {
	public static LoadingUI I;

	public void Awake() {
		I = this;
		gameObject.SetActive(false);
	}

	public static void Show() {
		if (I != null) {
			I.gameObject.SetActive(true);
			I = null;
		}
	}
	
	public void OnDestroy() {
		I = null;
	}
}
