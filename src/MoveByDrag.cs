/*
 * Pans the object it is attached to, in two modes switched by SetActive. While active, a
 * one-finger touch drag moves it opposite to the finger's world-space movement, unless the press
 * began over a UI element. While inactive, holding the pointer near a screen edge scrolls it by
 * one unit per second times speed. After either move the position is clamped to the rectangle
 * given to SetBounds, if one was set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MoveByDrag : MonoBehaviour
{
    private bool _isActive = true;
    /// <summary>
    /// Set when a press starts and kept for that whole press, so a drag that begins on UI never
    /// pans, even after leaving it.
    /// </summary>
    private bool _touchCollidedWithUI;

	public float speed = 1.0f;

    private Vector2 _boundsBottomLeft;
    private Vector2 _boundsTopRight;
    private Transform _tr;
    private bool _hasBounds;
    /// <summary>
    /// Downward edge scrolling waits until the pointer has risen above 20% of the screen height. A
    /// pointer resting at the bottom when inactive mode begins therefore does not scroll at once,
    /// and SetActive resets the flag.
    /// </summary>
    private bool _leaveStartDragArea;

    private void Start()
    {
        _tr = transform;
        Debug.Log("Camera = " + Camera.main.pixelWidth + " " + Camera.main.pixelHeight);
    }

    void Update()
    {
        if (!_isActive)
        {
            var offset = Vector2.zero;
            // Equals mousePosition.x divided by pixelWidth, the pointer's fraction across the
            // view. For example, x 50 on a view 1000 pixels wide gives 0.05, which is under 0.17,
            // so it scrolls left.
            var mouseRelativeX = 1 - (Camera.main.pixelWidth - Input.mousePosition.x) / Camera.main.pixelWidth;
            var mouseRelativeY = 1 - (Camera.main.pixelHeight - Input.mousePosition.y) / Camera.main.pixelHeight;
            if (mouseRelativeX < 0.17f)
            {
                // Offsets are per second through deltaTime; MoveByVector then scales them by
                // speed.
                offset += new Vector2(-1 * Time.deltaTime, 0);
            }
            else if (mouseRelativeX > 0.83f)
            {
                offset += new Vector2(1 * Time.deltaTime, 0);
            }

            if (!_leaveStartDragArea && mouseRelativeY > 0.2f)
            {
                _leaveStartDragArea = true;
            }
            if (_leaveStartDragArea && mouseRelativeY < 0.1f)
            {
                offset += new Vector2(0, -1 * Time.deltaTime);
            }
            else if (mouseRelativeY > 0.66f)
            {
                offset += new Vector2(0, 1 * Time.deltaTime);
            }
            MoveByVector(offset);
            CheckBounds();
            return;
        }

        if (Input.GetMouseButtonDown(0))
            _touchCollidedWithUI = IsPointerOverUIObject();

        if (_touchCollidedWithUI)
            return;

        // A desktop holds the mouse with no touch; only a touch drags.
        if (_isActive && Input.GetMouseButton(0) && Input.touchCount > 0)
        {
			Touch touch = Input.GetTouch(0);

			// Mapping the current and previous screen positions to world space turns the finger's
			// pixel movement into world units; translating by the negative keeps the same world
			// point under the finger.
			Vector3 touchPosWorld = Camera.main.ScreenToWorldPoint(touch.position);
			Vector3 previousTouchPosWorld = Camera.main.ScreenToWorldPoint(touch.position - touch.deltaPosition);

			Vector3 moveDistance = touchPosWorld - previousTouchPosWorld;

			_tr.Translate(-moveDistance.x * speed, -moveDistance.y * speed, 0);
        }

        CheckBounds();
    }

    private void CheckBounds() {
        if (_hasBounds)
        {
            // Clamps x and y between the two corners and keeps z; nothing is clamped until
            // SetBounds has been called.
            _tr.position = new Vector3(
                Mathf.Min(Mathf.Max(_tr.position.x, _boundsBottomLeft.x), _boundsTopRight.x),
                Mathf.Min(Mathf.Max(_tr.position.y, _boundsBottomLeft.y), _boundsTopRight.y),
                _tr.position.z);
        }
    }

    public void SetActive(bool isActive)
    {
        _isActive = isActive;
        _leaveStartDragArea = false;
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        // A hit from any raycaster of the current EventSystem counts as UI.
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public void SetBounds(Vector2 bottomLeft, Vector2 topRight)
    {
        _hasBounds = true;
        _boundsBottomLeft = bottomLeft;
        _boundsTopRight = topRight;
    }

    public void MoveByVector(Vector2 moveVector)
    {
        // Translate with three floats moves along the transform's local axes.
        _tr.Translate(moveVector.x * speed, moveVector.y * speed, 0);
    }
}
