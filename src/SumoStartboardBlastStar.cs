using UnityEngine;

public class SumoStartboardBlastStar : MonoBehaviour
{
	public float speed;
	public float rotateSpeed;
	
	[HideInInspector]
	public Vector3 travelDirection;
	
	private float _lifeTimer;
	
	public void Init(Vector3 position, Vector3 direction)
	{
		_lifeTimer = 2; //Should be more than enough but might have false destruction of other stars at times.
		
		transform.position = position;
		
		travelDirection = direction;
		
		gameObject.SetActive(true);
	}
	
	public void Update()
	{
		if (_lifeTimer <= 0)
			return;
		
		transform.position += travelDirection*speed*Time.deltaTime;
		transform.Rotate(Vector3.forward, rotateSpeed);
		
		_lifeTimer -= Time.deltaTime;
		
		// These stars are created fresh for each blast, so they are destroyed rather than pooled.
		if (_lifeTimer <= 0)
			Destroy(gameObject);
	}
}
