/*
 * Places and turns a 3D ship model seen by the camera tagged BoatCamera so it sits over a point
 * given in the main camera's world, recomputing each frame as either camera may move.
 */
using UnityEngine;

public class MapShip3D : MonoBehaviour
{
    public static Vector3 shipNodeOffset = Vector3.back;

    Camera _mainCam;
    Camera _boatCam;

    Vector3 _mainCamPosition;
    public Vector3 MainCamPosition { set { _mainCamPosition = value; UpdateCamPosition(); } }

    public Vector2 FacingDirection { set
        {
            // Angle from +x; cross z is the y component, so upward directions map to 180..360,
            // e.g. (0,1) gives 270 and a z rotation of -270, under a fixed 50 degree tilt.
            float angle = Vector2.Angle(Vector2.right, value);
            Vector3 cross = Vector3.Cross(Vector2.right, value);
            if (cross.z > 0)
                angle = 360f - angle;

            transform.localEulerAngles = new Vector3(50f, 0, -angle);
        } }

    public void Awake()
    {
        _mainCam = Camera.main;
        _boatCam = GameObject.FindGameObjectWithTag("BoatCamera").GetComponent<Camera>();
    }

    public void Update()
    {
        UpdateCamPosition();
    }

    void UpdateCamPosition()
    {
        Vector3 vpPosition = _mainCam.WorldToViewportPoint(_mainCamPosition);
        // Viewing depth is the negated boat camera z, e.g. 10 for a camera at z = -10.
        vpPosition.z = -_boatCam.transform.position.z;
        vpPosition = _boatCam.ViewportToWorldPoint(vpPosition);

        transform.position = vpPosition;
    }
}
