/*
 * Tracks whether a pointer is currently held down on this element, exposed read-only through
 * Active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SliderZone : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{ 
    private bool _active;

    public bool Active { get { return _active; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        _active = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _active = false;
    }
}
