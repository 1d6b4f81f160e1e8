// Stand-in for 2D Toolkit's zoomable camera (2D Toolkit is not on this machine): maths only; the Camera beside it
// gets orthographicSize = its size on waking / ZoomFactor whenever the camera matrix is updated.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    float _orthographicSize;

    // Takes effect at the next UpdateCameraMatrix (called by the game, and each frame as rendering would).
    public float ZoomFactor { get; set; } = 1f;

    public void Awake()
    {
        _orthographicSize = camera.orthographicSize;
        UpdateCameraMatrix();
    }

    public void LateUpdate()
    {
        UpdateCameraMatrix();
    }

    public void UpdateCameraMatrix()
    {
        camera.orthographicSize = _orthographicSize / ZoomFactor;
    }
}
