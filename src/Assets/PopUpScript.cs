/*
 * Deactivates its own game object once AnimationEnded is called, hiding it.
 */
using UnityEngine;

namespace Assets {
    public class PopUpScript : MonoBehaviour {
        public void AnimationEnded() {
            gameObject.SetActive(false);
        }
    }
}
