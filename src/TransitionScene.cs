using UnityEngine;
using System.Collections;

/// <summary>
/// The Transition scene's script: once the previous scene is gone, loads the scene asked for.
/// </summary>
public class TransitionScene : MonoBehaviour {
	public static string SceneToLoad;

	IEnumerator Start() {
		yield return null;
		Application.LoadLevel(SceneToLoad);
	}
}
