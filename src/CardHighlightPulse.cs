/*
 * Pulses scale along a sine wave each frame, x twice as much as y, restarting the phase on enable.
 */
using UnityEngine;

public class CardHighlightPulse : MonoBehaviour
{
	public void OnEnable()
	{
		_pulseTimer = 0f;
	}

	public void Update()
	{
		_pulseTimer += Time.deltaTime;
		transform.localScale = Vector3.one + (_scaleRatio * (0.01f + Mathf.Sin(_pulseTimer * 5f) * 0.015f));
	}

	// PRIVATE

	private float _pulseTimer;
	private readonly Vector3 _scaleRatio = new Vector3(1f, 0.5f, 0f);
}
