/*
 * Keeps a tk2dCamera rig centred on followTarget while keeping the view inside a BoxCollider2D
 * found under boundsParent. Start fixes the zoom and builds two clamping rectangles, one per zoom
 * level, by insetting the box by half the visible area. Update clamps against the rectangle for
 * the current zoom state and, when zoomed out, adds a mouse-drag offset. ZoomToggle flips the zoom
 * and runs Update at once.
 */
using UnityEngine;

public class MapCameraFollow : MonoBehaviour
{
    [HideInInspector]
    public Transform followTarget;
    public Transform boundsParent;
    private BoxCollider2D boundsCollider;
    Rect _normalBounds;
    Rect _zoomedOutBounds;
    Vector3 _offset = Vector3.zero;
    tk2dCamera _cam;
    bool _zoomedOut;
    Vector3 _pos;

    public const float DEFAULT_ZOOM = 0.8f;
    public const float ZOOM_FACTOR = 0.5f;

    public void Start()
    {
        // Only z is kept from here; Update overwrites x and y, so the rig's depth never changes.
        _pos = transform.position;
        _cam = GetComponentInChildren<tk2dCamera>();
        _cam.ZoomFactor = DEFAULT_ZOOM;
        _cam.UpdateCameraMatrix();
        transform.position = new Vector3(0f, 0f, _pos.z);

        // set up bounds
        Bounds boundsBounds = boundsParent.GetComponentInChildren<BoxCollider2D>().bounds;
        // With the rig at the origin, the top-right viewport corner gives the view's half-width
        // and half-height in world units, so a centre inside the inset rectangle shows only the
        // box; e.g. a box from -20 to 20 with half-width 5 gives x limits -15 to 15.
        Vector3 viewport = _cam.camera.ViewportToWorldPoint(Vector3.one);
        _normalBounds.xMin = boundsBounds.min.x + viewport.x;
        _normalBounds.xMax = boundsBounds.max.x - viewport.x;
        _normalBounds.yMin = boundsBounds.min.y + viewport.y;
        _normalBounds.yMax = boundsBounds.max.y - viewport.y;

        // The inset grows for the zoomed-out camera as its view does.
        float zoomOutScale = DEFAULT_ZOOM / ZOOM_FACTOR;
        // Example: the scale is 0.8 / 0.5 = 1.6, so a half-width of 5 becomes an inset of 8 and a
        // box from -20 to 20 clamps x to -12..12.
        _zoomedOutBounds.xMin = boundsBounds.min.x + viewport.x * zoomOutScale;
        _zoomedOutBounds.xMax = boundsBounds.max.x - viewport.x * zoomOutScale;
        _zoomedOutBounds.yMin = boundsBounds.min.y + viewport.y * zoomOutScale;
        _zoomedOutBounds.yMax = boundsBounds.max.y - viewport.y * zoomOutScale;
    }

    public void Update()
    {
        if (followTarget != null)
        {
            // if we're zoomed out, support dragging
            if (_zoomedOut)
            {
                // drag
                if (Input.GetMouseButtonDown(0))
                {
                    _dragging = true;
                    _dragOrig = Input.mousePosition;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _dragging = false;
                    _offset = Vector3.zero;
                }

                if (_dragging)
                {
                    // Screen-pixel drag divided by 10, running opposite to the mouse: a 100-pixel
                    // drag to the right gives -10 on x.
                    _offset = (_dragOrig - Input.mousePosition) / 10f;
                }

                // The target is clamped first and the offset result clamped again, so dragging can
                // never carry the view past the zoomed-out rectangle.
                _pos.x = Mathf.Clamp(followTarget.position.x, _zoomedOutBounds.xMin, _zoomedOutBounds.xMax);
                _pos.y = Mathf.Clamp(followTarget.position.y, _zoomedOutBounds.yMin, _zoomedOutBounds.yMax);

                _pos.x = Mathf.Clamp(_pos.x + _offset.x, _zoomedOutBounds.xMin, _zoomedOutBounds.xMax);
                _pos.y = Mathf.Clamp(_pos.y + _offset.y, _zoomedOutBounds.yMin, _zoomedOutBounds.yMax);
            }
            // otherwise, be normal
            else
            {
                // stop dragging
                if (_dragging)
                {
                    // Clearing the offset here stops a stale drag offset from reappearing on the
                    // next zoom-out, since that branch only rewrites it while dragging.
                    _dragging = false;
                    _offset = Vector3.zero;
                }

                _pos.x = Mathf.Clamp(followTarget.position.x, _normalBounds.xMin, _normalBounds.xMax);
                _pos.y = Mathf.Clamp(followTarget.position.y, _normalBounds.yMin, _normalBounds.yMax);
            }

            transform.position = _pos;
        }
    }

    /// <summary>
    /// Unlike ZoomToggle, this neither refreshes the camera matrix nor changes the zoomed-out flag,
    /// so Update keeps using the current mode's bounds.
    /// </summary>
    public float ZoomFactor
    {
        get
        {
            return _cam.ZoomFactor;

        }
        set
        {
            _cam.ZoomFactor = value;
        }
    }

    /// <summary>
    /// Zoom toggle public method
    /// </summary>
    public void ZoomToggle()
    {
        // toggle zoom states
        if (_zoomedOut)
        {
            _cam.ZoomFactor = DEFAULT_ZOOM;
            _cam.UpdateCameraMatrix();
            _zoomedOut = false;
            // Calling Update directly applies the new rectangle in this frame instead of the next.
            Update();
        }
        else
        {
            _cam.ZoomFactor = ZOOM_FACTOR;
            _cam.UpdateCameraMatrix();
            _zoomedOut = true;
            Update();
        }
    }

    /// <summary>
    /// _dragOrig is the mouse position when the button went down; it is read only while _dragging
    /// holds.
    /// </summary>
    bool _dragging;
    Vector3 _dragOrig;
}
