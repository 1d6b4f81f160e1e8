// Stand-in for 2D Toolkit's zoomable camera (2D Toolkit is not on this machine): maths only; the Camera beside it
// gets orthographicSize = CameraSettings.orthographicSize / ZoomFactor whenever the camera matrix is updated.
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
    // 0 means "take the Camera's own orthographicSize when the tk2dCamera wakes".
    public float orthographicSize;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();
    public float zoomFactor = 1f;

    // Takes effect at the next UpdateCameraMatrix (called by the game, and each frame as rendering would).
    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = Mathf.Max(0.01f, value); }
    }

    public void Awake()
    {
        if (CameraSettings.orthographicSize <= 0f && camera != null)
            CameraSettings.orthographicSize = camera.orthographicSize;
        UpdateCameraMatrix();
    }

    public void LateUpdate()
    {
        UpdateCameraMatrix();
    }

    public void UpdateCameraMatrix()
    {
        Camera cam = camera;
        if (cam == null || CameraSettings.orthographicSize <= 0f)
            return;
        cam.orthographicSize = CameraSettings.orthographicSize / ZoomFactor;
    }
}
