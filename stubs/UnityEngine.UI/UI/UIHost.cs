// Stand-in host helper (not part of Unity UI): taps and pointer presses for the player and the tests.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        /// <summary>A pointer click on go, as ExecuteEvents sends it. True if a click handler ran; a
        /// Button counts only if its onClick fired (false when inactive, disabled or not interactable).</summary>
        public static bool Tap(GameObject go)
        {
            bool fired = false;
            ExecuteEvents.Execute<IPointerClickHandler>(go, new PointerEventData(EventSystem.current), (h, e) =>
            {
                if (h is Button b) fired |= b.Press();
                else { h.OnPointerClick((PointerEventData)e); fired = true; }
            });
            return fired;
        }
    }
}
