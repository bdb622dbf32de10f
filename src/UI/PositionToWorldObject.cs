/*
 * Pins a UI element to a world object's spot on screen. Each time the component is enabled it
 * starts a UniRx micro coroutine. While the component is active, that coroutine converts the
 * object's world position to canvas coordinates every frame and applies the result as the anchored
 * position.
 */
using UnityEngine;
using UniRx;
using Utility;
using Utility.Attributes;

namespace UI {
    public class PositionToWorldObject : MonoBehaviour {
        public Transform WorldObject;
        [FoldOutStart("Components", 5, 0)]
        public Canvas ParentCanvas;
        public Camera ViewCamera;
        [SerializeField][RootOnly(true)][FoldOutEnd] private RectTransform _rectTransform;

        private void OnEnable() {
            MainThreadDispatcher.StartUpdateMicroCoroutine(UpdateCoroutine());
        }

        private System.Collections.IEnumerator UpdateCoroutine() {
            while (this.IsActive()) {
                Reposition();
                yield return null;
            }
        }

        private void Reposition() {
            var posOnCanvas = ParentCanvas.WorldToCanvas(WorldObject.position, ViewCamera);
            _rectTransform.anchoredPosition = posOnCanvas;
        }
    }
}
