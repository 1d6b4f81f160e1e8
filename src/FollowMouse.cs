/*
 * Moves this object to the mouse's screen position every frame, after all Update calls.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
	void LateUpdate () {
		this.transform.position = Input.mousePosition;
	}
}
