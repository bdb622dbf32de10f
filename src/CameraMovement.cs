using UnityEngine;

/// <summary>
/// The player's camera control. Sits on the camera, whose parent is the camera pivot in the middle of
/// the field. While CameraRotationActivated, a one-finger sideways drag turns the pivot round the
/// field; while CameraZoomActivated, a two-finger pinch moves the camera nearer or farther.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public bool CameraRotationActivated = true;
    public bool CameraZoomActivated = true;

    [SerializeField] private float rotationSpeed = 0.2f; //degrees per pixel of drag
    [SerializeField] private float zoomSpeed = 0.002f;   //zoom change per pixel of pinch
    [SerializeField] private float minZoom = 0.6f;       //camera distance, as a share of the start distance
    [SerializeField] private float maxZoom = 1.4f;

    private Vector3 _startLocalPosition;
    private float _zoom = 1f;
    private int _previousTouchCount;
    private float _previousX;
    private float _previousPinch;

    private void Start()
    {
        _startLocalPosition = transform.localPosition;
    }

    private void Update()
    {
        int touchCount = Input.touchCount;

        if (touchCount == 1 && CameraRotationActivated)
        {
            float x = Input.GetTouch(0).position.x;
            // The first frame of a drag only records where the finger is.
            if (_previousTouchCount == 1)
                transform.parent.RotateAround(transform.parent.position, Vector3.up, (x - _previousX) * rotationSpeed);
            _previousX = x;
        }
        else if (touchCount == 2 && CameraZoomActivated)
        {
            Vector2 a = Input.GetTouch(0).position, b = Input.GetTouch(1).position;
            float pinch = (float)System.Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
            // Fingers moving apart bring the camera nearer.
            if (_previousTouchCount == 2)
            {
                _zoom = Mathf.Clamp(_zoom - (pinch - _previousPinch) * zoomSpeed, minZoom, maxZoom);
                transform.localPosition = _startLocalPosition * _zoom;
            }
            _previousPinch = pinch;
        }
        else touchCount = 0;

        _previousTouchCount = touchCount;
    }
}
