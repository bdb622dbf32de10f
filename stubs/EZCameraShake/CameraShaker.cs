// Stand-in for EZCameraShake.CameraShaker (with the game's local patch ReturnCameraToStartPositionAndRotation):
// moves its transform by the sum of the active shakes each frame, on top of whatever else moves it.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1f, 1f, 1f);

        private readonly List<CameraShakeInstance> _shakes = new List<CameraShakeInstance>();
        private Vector3 _startPosition;
        private Quaternion _startRotation;
        private Vector3 _appliedPosition;   // offsets currently added to the transform
        private Vector3 _appliedRotation;

        private void Awake()
        {
            Instance = this;
            _startPosition = transform.localPosition;
            _startRotation = transform.localRotation;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime)
            {
                PositionInfluence = DefaultPosInfluence,
                RotationInfluence = DefaultRotInfluence
            };
            _shakes.Add(shake);
            return shake;
        }

        /// <summary>Local patch: stops every shake and puts the transform back at its pose from Awake.</summary>
        public void ReturnCameraToStartPositionAndRotation()
        {
            foreach (CameraShakeInstance s in _shakes) s.Stop();
            _shakes.Clear();
            _appliedPosition = Vector3.zero;
            _appliedRotation = Vector3.zero;
            transform.localPosition = _startPosition;
            transform.localRotation = _startRotation;
        }

        private void Update()
        {
            if (_shakes.Count == 0 && _appliedPosition == Vector3.zero && _appliedRotation == Vector3.zero) return;
            Vector3 position = Vector3.zero, rotation = Vector3.zero;
            for (int i = _shakes.Count - 1; i >= 0; i--)
            {
                _shakes[i].Advance(Time.deltaTime, out Vector3 p, out Vector3 r);
                position += p;
                rotation += r;
                if (_shakes[i].CurrentState == CameraShakeState.Inactive) _shakes.RemoveAt(i);
            }
            // Replace last frame's offsets with this frame's; they are zero once every shake has ended.
            transform.localPosition += position - _appliedPosition;
            transform.localRotation = transform.localRotation * Quaternion.Inverse(Quaternion.Euler(_appliedRotation)) * Quaternion.Euler(rotation);
            _appliedPosition = position;
            _appliedRotation = rotation;
        }
    }
}
