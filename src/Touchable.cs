using UnityEngine;

/// <summary>
/// The raycast target of a map card; the card reads and sets whether it takes input.
/// </summary>
public class Touchable : MonoBehaviour {
	public bool interactable = true;
}
