using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Small helpers shared by the game's classes. Random picks use UnityEngine.Random, so a seeded
/// game picks the same again.
/// </summary>
public static class ClassUtils {
	public static T PickRandom<T>(this IList<T> list) {
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static void Shuffle<T>(this IList<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static T Last1<T>(this List<T> list) {
		return list[list.Count - 1];
	}

	public static float NextFloat(System.Random rnd, float min, float max) {
		return min + (float)rnd.NextDouble() * (max - min);
	}

	public static T ParseEnum<T>(string value) {
		return (T)Enum.Parse(typeof(T), value, true);
	}

	/// <summary>
	/// Puts the language's font and line spacing back on a text whose content changed, for the
	/// languages whose font settings need it.
	/// </summary>
	public static void ResetFont(Text text) {
		LanguageManager.FontSettings fs = GM.L.localizedFontSettings;
		if (fs.needsReset) {
			text.font = fs.font;
			text.lineSpacing = fs.lineSpacing;
		}
	}
}
