/*
 * Pooled star projectile. Init places it, sets its direction, activates it and gives it a
 * two-second life. Update moves it speed units per second, spins it by a fixed amount each frame,
 * and deactivates it when its life runs out.
 */
using UnityEngine;


public class BossRedbeardFrenzyStar : MonoBehaviour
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

        if (_lifeTimer < 0)
            gameObject.SetActive(false);
    }
}
