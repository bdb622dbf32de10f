// Stand-in for EZCameraShake.CameraShakeInstance / CameraShakeState: one shake that fades in, then out, over scaled time.
using System;
using UnityEngine;

namespace EZCameraShake
{
    /// <summary>
    /// No Sustained state here, unlike EZCameraShake's enum; a shake starts fading out as soon as
    /// it has faded in.
    /// </summary>
    public enum CameraShakeState { FadingIn, FadingOut, Inactive }

    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;

        private readonly float _fadeInDuration;
        private readonly float _fadeOutDuration;
        private float _fade;                 // 0..1 amplitude factor
        private bool _fadingIn;
        private bool _inactive;
        private float _tick;
        private readonly Vector3 _phase;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            _fadeInDuration = fadeInTime;
            _fadeOutDuration = fadeOutTime;
            _fadingIn = fadeInTime > 0f;
            _fade = _fadingIn ? 0f : 1f;
            _phase = new Vector3(UnityEngine.Random.Range(0f, 6.283f), UnityEngine.Random.Range(0f, 6.283f), UnityEngine.Random.Range(0f, 6.283f));
        }

        public CameraShakeState CurrentState =>
            _inactive ? CameraShakeState.Inactive : _fadingIn ? CameraShakeState.FadingIn : CameraShakeState.FadingOut;

        internal void Stop() { _inactive = true; _fade = 0f; }

        /// <summary>Advances the fade by dt; gives this frame's position and rotation (Euler) offsets.
        /// The offsets are 0 once the shake has faded out (then Inactive).</summary>
        internal void Advance(float dt, out Vector3 position, out Vector3 rotation)
        {
            if (!_inactive)
            {
                if (_fadingIn)
                {
                    _fade += dt / _fadeInDuration;
                    if (_fade >= 1f) { _fade = 1f; _fadingIn = false; }
                }
                else
                {
                    _fade = _fadeOutDuration > 0f ? _fade - dt / _fadeOutDuration : 0f;
                    if (_fade <= 0f) Stop();
                }
            }
            _tick += dt * Roughness;
            float a = Magnitude * _fade;
            // Sine waves with a random phase per axis take the place of the Perlin noise that
            // EZCameraShake samples, so the motion here is smooth and periodic rather than
            // irregular.
            Vector3 n = new Vector3(MathF.Sin(_tick + _phase.x) * a, MathF.Sin(_tick * 1.3f + _phase.y) * a, MathF.Sin(_tick * 0.7f + _phase.z) * a);
            position = new Vector3(n.x * PositionInfluence.x, n.y * PositionInfluence.y, n.z * PositionInfluence.z);
            rotation = new Vector3(n.x * RotationInfluence.x, n.y * RotationInfluence.y, n.z * RotationInfluence.z);
        }
    }
}
