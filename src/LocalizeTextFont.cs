using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Applies the current language's font settings to every Text under this object, once.
/// </summary>
public class LocalizeTextFont : MonoBehaviour {
	void Start() {
		LanguageManager.FontSettings fs = GM.L.localizedFontSettings;
		foreach (Text text in GetComponentsInChildren<Text>(true)) {
			if (fs.font != null) {
				text.font = fs.font;
			}
			text.fontSize = Mathf.RoundToInt(text.fontSize * fs.fontSize);
			text.lineSpacing = fs.lineSpacing;
		}
	}
}
